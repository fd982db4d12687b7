/*
 * Renders a numeric input as a horizontal WPF Slider inside a Grid. Widget properties and style
 * entries are tied to slider dependency properties through a list of BoundProperty objects, which
 * GenericClientSupportMethods turns into live bindings. Render fills the shared fields, places the
 * Grid into the target element and then listens for value changes, which it reports through the
 * widget's "action" behavior. RenderToBase64EncodedBitmap reuses Render, forces a layout pass and
 * returns the slider as a base64 PNG inside a render-response event. Dispose reads
 * _boundProperties, _elementGrid and _wpfElementArgs, so Render must have completed first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Globalization;

using UIProtocol.Client;
using UIProtocol.UiClientCore.Managers;
using UIProtocol.Client.ConcreteElements;
using UIProtocol.Client.WPF.Support;
using UIProtocol.iOS.Client.Interfaces;
using UIProtocol.iOS.Client.Interfaces.Concrete;
using EventProtocolCommunicator;

using UIProtocol.dotNET.GenericClient.Support;
using UIProtocol.dotNET.GenericClient.Converters;

namespace UIProtocol.dotNet.DesktopClientElements.Widgets
{
    class InputNumber : IConcreteWidget
    {
        IWidget _widget;
        ClientManager _clientManagerReference;
        /// <summary>
        /// Holds a private copy of the widget's behaviors, taken during Render. The value-changed
        /// handler checks this field for null before sending anything.
        /// </summary>
        Hashtable _behaviors;
        /// <summary>
        /// Holds the last PNG encoding produced by RenderToBase64EncodedBitmap; Render itself never
        /// writes it.
        /// </summary>
        string _base64String = "";
        Grid _elementGrid;
        List<BoundProperty> _boundProperties;
        /// <summary>
        /// Both Render and RenderToBase64EncodedBitmap set this, and Dispose reads it again because
        /// it needs TargetElement to detach the Grid.
        /// </summary>
        WPFElementRenderArgs _wpfElementArgs;
        Slider _slider;

        public string Class
        {
            get { return "public.input.number"; }
        }

        /// <summary>
        /// When args is not a WPFElementRenderArgs, this builds nothing and does not even store the
        /// widget; the bitmap path throws in that case instead.
        /// </summary>
        public void Render(IWidget widget, Object args)
        {

            if (args is WPFElementRenderArgs)
            {
                _wpfElementArgs = (WPFElementRenderArgs)args;
            }
            else
            {
                return;
            }
            _elementGrid = new Grid();
            _clientManagerReference = _wpfElementArgs.Renderer.ModelManagerReference.ClientManagerReference;
            _widget = widget;
            // When the widget has no behaviors, the field keeps its previous value, which is null
            // on a fresh instance.
            if (_widget.Behaviors != null)
                _behaviors = new Hashtable(_widget.Behaviors);
            _boundProperties = new List<BoundProperty>();
            _slider = new Slider();

            _slider.Orientation = System.Windows.Controls.Orientation.Horizontal;

            _boundProperties.Add(
                    new BoundProperty(
                        _slider,
                        (UiTv.Renderer.Property)_widget.Properties["text"],
                        ContentControl.ContentProperty));

            // A widget that arrives without a position gets a 200 by 20 box at the origin. A style
            // font size then overrides that box, but only if the widget's own Properties carry no
            // "height". The check reads Properties, while the computed values are written into
            // Position.Properties.
            if (_widget.Position == null)
            {
                _widget.Position = new UIProtocol.ClientCore.Renderer.Position(0, 0, 200, 20);
                if (widget.Style["font.size"] != null)
                {
                    if (!_widget.Properties.ContainsKey("height"))
                    {
                        // Example: font.size 12 gives height ceil(12*1.7)=21 and width
                        // ceil(12*25)=300; a non-integer size like "12.5" is rounded up to 13 first.
                        int fontSize = (int)Math.Ceiling(
                            double.Parse(((UiTv.Renderer.Property)widget.Style["font.size"]).Value.ToString(), CultureInfo.InvariantCulture));
                        ((UiTv.Renderer.Property)_widget.Position.Properties["height"]).Value =
                            ((int)Math.Ceiling(fontSize * 1.7)).ToString(CultureInfo.GetCultureInfo("en-US").NumberFormat);
                        ((UiTv.Renderer.Property)_widget.Position.Properties["width"]).Value =
                            ((int)Math.Ceiling(fontSize * 25.0)).ToString(CultureInfo.GetCultureInfo("en-US").NumberFormat);
                    }
                }
            }

            // These string defaults go into the widget's Properties, not its Position, and only
            // when the key is absent, so values sent with the widget are never overwritten.
            if (!_widget.Properties.ContainsKey("width"))
            {
                _widget.Properties.Add("width", new UiTv.Renderer.Property("width", "200"));
            }
            if (!_widget.Properties.ContainsKey("height"))
            {
                _widget.Properties.Add("height", new UiTv.Renderer.Property("height", "20"));
            }
            if (_widget.Position != null)
            {
                // Width and height are bound from Position, so the font-based size computed above
                // reaches the slider through these bindings as doubles.
                _boundProperties.Add(
                    new BoundProperty(
                        _slider,
                        (UiTv.Renderer.Property)_widget.Position.Properties["width"],
                        FrameworkElement.WidthProperty,
                        new StringToDoubleConverter()));
                _boundProperties.Add(
                    new BoundProperty(
                        _slider,
                        (UiTv.Renderer.Property)_widget.Position.Properties["height"],
                        FrameworkElement.HeightProperty,
                        new StringToDoubleConverter()));
            }

            // Style entries pass through converters that turn the protocol's strings into WPF
            // types: a font family, a double size, and solid color brushes for foreground and
            // background.
            _boundProperties.Add(
                new BoundProperty(
                    _slider,
                    (UiTv.Renderer.Property)widget.Style["font.family"],
                    Slider.FontFamilyProperty,
                    new StringToFontFamilyConverter()));

            _boundProperties.Add(
                new BoundProperty(
                    _slider,
                    (UiTv.Renderer.Property)widget.Style["font.size"],
                    Slider.FontSizeProperty,
                    new StringToDoubleConverter()));

            _boundProperties.Add(
                new BoundProperty(
                    _slider,
                    (UiTv.Renderer.Property)widget.Style["font.color"],
                    Slider.ForegroundProperty,
                    new StringToSolidColorBrushConverter()));

            _boundProperties.Add(
                new BoundProperty(
                    _slider,
                    (UiTv.Renderer.Property)widget.Style["background.color"],
                    Slider.BackgroundProperty,
                    new StringToSolidColorBrushConverter()));
            
            _boundProperties.Add(
                new BoundProperty(
                    _slider,
                    (UiTv.Renderer.Property)widget.Properties["text"],
                    TextBox.TextProperty));

            _boundProperties.Add(
                new BoundProperty(
                    _slider,
                    (UiTv.Renderer.Property)widget.Properties["value.min"],
                    RangeBase.MinimumProperty,
                    new StringToDoubleConverter()));

            _boundProperties.Add(
                new BoundProperty(
                    _slider,
                    (UiTv.Renderer.Property)widget.Properties["value.max"],
                    RangeBase.MaximumProperty,
                    new StringToDoubleConverter()));

            // "value", "value.min" and "value.max" arrive as strings and become doubles through
            // StringToDoubleConverter before reaching the RangeBase properties.
            _boundProperties.Add(
                new BoundProperty(
                    _slider,
                    (UiTv.Renderer.Property)widget.Properties["value"],
                    RangeBase.ValueProperty,
                    new StringToDoubleConverter()));

            _boundProperties.Add(
                new BoundProperty(
                    _slider,
                    (UiTv.Renderer.Property)widget.Properties["value.step"],
                    Slider.TickFrequencyProperty,
                    new StringToDoubleConverter()));

            // With snapping on, the thumb rests only on Minimum plus whole multiples of the
            // "value.step" tick frequency. For example, with min 0 and step 5, a drag to 7.3
            // settles at 5 and a drag to 8 settles at 10.
            _slider.IsSnapToTickEnabled = true;

            // Bindings are applied in one pass after the list is complete, so a BoundProperty
            // added later in Render would stay unbound.
            GenericClientSupportMethods.SetBindingToBoundProperties(_boundProperties, _wpfElementArgs.Renderer.ModelManagerReference);

            _elementGrid.Children.Add(_slider);

            // What gets positioned in the target element is the Grid, not the slider, using the
            // widget's Position and the layout from args.
            GenericClientSupportMethods.PlaceWidget(
                _elementGrid,
                _wpfElementArgs.TargetElement,
                _widget.Position,
                _wpfElementArgs.Layout,
                _wpfElementArgs.Renderer.ModelManagerReference);

            // The handler is attached last, after bindings are set. If binding setup assigns the
            // value immediately, that change is not forwarded as an action.
            _slider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(_slider_ValueChanged);

        }

        /// <summary>
        /// Runs for every change of the slider value, including each snap while dragging. It sends
        /// nothing unless the widget declared an "action" behavior.
        /// </summary>
        void _slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_behaviors != null && _behaviors.Contains("action"))
            {
                
                // A new Behavior is constructed from the stored one on each change, and the new
                // value is added to that instance as "text".
                UiTv.Renderer.Behavior behavior = 
                    new UiTv.Renderer.Behavior((UiTv.Renderer.Behavior)_behaviors["action"]);
                // Invariant formatting keeps a dot as the decimal separator whatever the machine
                // culture, so 2.5 is sent as "2.5", not "2,5".
                behavior.Properties.Add(new UiTv.Renderer.Property("text", e.NewValue.ToString(CultureInfo.InvariantCulture)));
                GenericClientSupportMethods.ManageBehaviour(behavior, _widget, _clientManagerReference);
            }
        }

        public Object RenderToBase64EncodedBitmap(IWidget widget, Object args)
        {

            if (args is WPFElementRenderArgs)
            {
                _wpfElementArgs = (WPFElementRenderArgs)args;
            }
            else
            {
                throw new Exception("Wrong parameters");
            }

            this.Render(widget, _wpfElementArgs);
            // ActualWidth and ActualHeight are only filled in by a layout pass, so Measure,
            // Arrange and UpdateLayout must run before the bitmap is sized.
            _elementGrid.Measure(_elementGrid.DesiredSize);
            _elementGrid.Arrange(new Rect(_elementGrid.DesiredSize));
            _elementGrid.UpdateLayout();

            // At 96 DPI one pixel equals one device-independent unit. The casts truncate, so an
            // ActualWidth of 200.6 gives a bitmap 200 pixels wide, while the response reports
            // "200.6".
            RenderTargetBitmap renderBitmap = new RenderTargetBitmap((int)_slider.ActualWidth, (int)_slider.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            renderBitmap.Render(_slider);
            PngBitmapEncoder pngImage = new PngBitmapEncoder();
            pngImage.Interlace = PngInterlaceOption.On;

            pngImage.Frames.Add(BitmapFrame.Create(renderBitmap));
            MemoryStream ms = new MemoryStream();
            pngImage.Save(ms);
            Byte[] byteArray = ms.ToArray();
            _base64String = Convert.ToBase64String(byteArray);

            // The reply carries the image and the untruncated slider size as invariant-culture
            // strings.
            EventProtocolCommunicator.UIPEvent eventResponse = new UIPEvent("public.element.render.response");
            eventResponse.AddProperty("base64content", _base64String);
            eventResponse.AddProperty("width", _slider.ActualWidth.ToString(CultureInfo.InvariantCulture));
            eventResponse.AddProperty("height", _slider.ActualHeight.ToString(CultureInfo.InvariantCulture));
            return eventResponse;
        }

        public IWidget Widget
        {
            get { return _widget;  }
        }

        public void Dispose()
        {
            // Bindings are cleared before the Grid is detached from the TargetElement captured by
            // the last render call.
            GenericClientSupportMethods.ClearBinding(_boundProperties);
            GenericClientSupportMethods.RemoveWidget(_elementGrid, _wpfElementArgs.TargetElement);
        }

    }
}

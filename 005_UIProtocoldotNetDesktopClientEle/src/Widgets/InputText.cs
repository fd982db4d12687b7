/*
 * Renders a text input as a WPF TextBox inside a StackPanel and reports edits back through the
 * widget's behaviours. Render must run first, because it fills every field that the lost-focus
 * handler, the bitmap export and Dispose use. RenderToBase64EncodedBitmap reuses Render, lays the
 * panel out off screen and returns the text box as a PNG in a render-response event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using EventProtocolCommunicator;
using UIProtocol.Client;
using UIProtocol.Client.WPF.Support;
using UIProtocol.dotNET.GenericClient.Converters;
using UIProtocol.dotNET.GenericClient.Support;
using UIProtocol.Client.ConcreteElements;
using UIProtocol.UiClientCore.Managers;

namespace UIProtocol.dotNet.DesktopClientElements.Widgets
{
    /// <summary>
    /// "public.input.text": a TextBox in a StackPanel, bound to the widget's text, size and
    /// style; losing the focus sends a copy of the "input" behaviour with the text as "text".
    /// </summary>
    class InputText : IConcreteWidget
    {
        protected WPFElementRenderArgs _wpfElementArgs;
        protected Panel _elementGrid;
        protected ClientManager _clientManagerReference;
        protected IWidget _widget;
        /// <summary>
        /// A copy of the widget's behaviours made at render time. It stays null when the widget has
        /// none, and losing focus then sends nothing.
        /// </summary>
        protected Hashtable _behaviors;
        protected List<BoundProperty> _boundProperties;
        protected TextBox _textBox;
        protected string _base64String;

        /// <summary>
        /// Set when the text box has loaded.
        /// </summary>
        public static AutoResetEvent LoadedWaitHandle;

        public virtual string Class
        {
            get { return "public.input.text"; }
        }

        public virtual void Render(IWidget widget, Object args)
        {
            _wpfElementArgs = args as WPFElementRenderArgs;
            if (_wpfElementArgs == null) return;
            _elementGrid = new StackPanel();
            _clientManagerReference = _wpfElementArgs.Renderer.ModelManagerReference.ClientManagerReference;
            _widget = widget;
            if (_widget.Behaviors != null) _behaviors = new Hashtable(_widget.Behaviors);
            // A widget without a position gets 200 by 20 at the origin, written into the widget
            // itself. RenderToBase64EncodedBitmap checks the position before this runs to tell
            // whether a size was asked for.
            if (_widget.Position == null) _widget.Position = new UIProtocol.ClientCore.Renderer.Position(0, 0, 200, 20);
            _textBox = new TextBox();
            // Each entry ties one value from the widget's position, properties or style to a text
            // box property. A converter turns the string into a double, a font family or a brush;
            // the text needs no converter.
            _boundProperties = new List<BoundProperty>
            {
                new BoundProperty(_textBox, _widget.Position.Properties["width"], FrameworkElement.WidthProperty, new StringToDoubleConverter()),
                new BoundProperty(_textBox, _widget.Position.Properties["height"], FrameworkElement.HeightProperty, new StringToDoubleConverter()),
                new BoundProperty(_textBox, _widget.Properties["text"], TextBox.TextProperty),
                new BoundProperty(_textBox, _widget.Style["font.family"], Control.FontFamilyProperty, new StringToFontFamilyConverter()),
                new BoundProperty(_textBox, _widget.Style["font.size"], Control.FontSizeProperty, new StringToDoubleConverter()),
                new BoundProperty(_textBox, _widget.Style["font.color"], Control.ForegroundProperty, new StringToSolidColorBrushConverter()),
                new BoundProperty(_textBox, _widget.Style["border.color"], Control.BorderBrushProperty, new StringToSolidColorBrushConverter()),
                new BoundProperty(_textBox, _widget.Properties["notify"], Control.BorderBrushProperty, new StringToNotifyConverter())
            };
            GenericClientSupportMethods.SetBindingToBoundProperties(_boundProperties, _wpfElementArgs.Renderer.ModelManagerReference);
            _elementGrid.Children.Add(_textBox);
            GenericClientSupportMethods.PlaceWidget(_elementGrid, _wpfElementArgs.TargetElement, _widget.Position,
                _wpfElementArgs.Layout, _wpfElementArgs.Renderer.ModelManagerReference);
            // The handle is static, so every InputText shares it, and each load sets it if a
            // caller has assigned one.
            _textBox.Loaded += (sender, e) => { if (LoadedWaitHandle != null) LoadedWaitHandle.Set(); };
            _textBox.LostFocus += TextBoxLostFocus;
        }

        private void TextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            if (_behaviors != null && _behaviors.Contains("input"))
            {
                // A new behaviour is built from the stored one, and the current text is added to
                // it as "text" before it is handed on.
                UiTv.Renderer.Behavior behavior = new UiTv.Renderer.Behavior((UiTv.Renderer.Behavior)_behaviors["input"]);
                behavior.Properties.Add(new UiTv.Renderer.Property("text", _textBox.Text));
                GenericClientSupportMethods.ManageBehaviour(behavior, _widget, _clientManagerReference);
            }
        }

        /// <summary>
        /// Renders the text box and answers its PNG, width and height (invariant culture). With no
        /// size asked, the text box takes the size of its text in the asked font.
        /// </summary>
        public virtual Object RenderToBase64EncodedBitmap(IWidget widget, Object args)
        {
            if (!(args is WPFElementRenderArgs)) throw new Exception("Wrong parameters");
            // Read before Render, which would fill in the default position.
            bool sizeAsked = widget.Position != null;
            Render(widget, args);
            if (!sizeAsked)
            {
                // With no size requested, the width and height are cleared, so the measure below
                // gives the size the text needs in its font rather than 200 by 20.
                _textBox.ClearValue(FrameworkElement.WidthProperty);
                _textBox.ClearValue(FrameworkElement.HeightProperty);
            }
            // Measuring with unbounded space, arranging at the desired size and updating the
            // layout gives the text box its actual size without putting it on screen. The bitmap
            // below is sized from that.
            _elementGrid.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            _elementGrid.Arrange(new Rect(_elementGrid.DesiredSize));
            _elementGrid.UpdateLayout();

            // Sizes are rounded up to whole pixels at 96 dpi, one pixel per device-independent
            // unit: an actual width of 120.4 gives 121 pixels.
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Math.Ceiling(_textBox.ActualWidth), (int)Math.Ceiling(_textBox.ActualHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(_textBox);
            PngBitmapEncoder png = new PngBitmapEncoder();
            png.Frames.Add(BitmapFrame.Create(bitmap));
            using (MemoryStream stream = new MemoryStream())
            {
                png.Save(stream);
                _base64String = Convert.ToBase64String(stream.ToArray());
            }

            UIPEvent response = new UIPEvent("public.element.render.response");
            response.AddProperty("base64content", _base64String);
            // The reported size is the unrounded actual size in invariant form, so 120.4 is sent
            // as "120.4", not "120,4".
            response.AddProperty("width", _textBox.ActualWidth.ToString(CultureInfo.InvariantCulture));
            response.AddProperty("height", _textBox.ActualHeight.ToString(CultureInfo.InvariantCulture));
            return response;
        }

        public IWidget Widget
        {
            get { return _widget; }
        }

        public void Dispose()
        {
            GenericClientSupportMethods.ClearBinding(_boundProperties);
            GenericClientSupportMethods.RemoveWidget(_elementGrid, _wpfElementArgs.TargetElement);
        }
    }
}

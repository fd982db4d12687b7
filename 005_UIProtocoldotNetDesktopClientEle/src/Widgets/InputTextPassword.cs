/*
 * Renders a password field as a WPF PasswordBox inside a StackPanel. It reuses the fields
 * inherited from InputText for the panel, binding list, behaviors and render arguments. Render
 * binds size, font, border color and the "notify" property to the box and places the panel in the
 * target element. When the box loses focus, it sends the typed password through the widget's
 * "input" behavior as "text". RenderToBase64EncodedBitmap takes a different route: it runs
 * InputText's own Render through base, then snapshots the inherited _textBox sized to its text
 * extent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using System.Globalization;

using UIProtocol.Client;
using UIProtocol.UiClientCore.Managers;
using UIProtocol.Client.ConcreteElements;
using UIProtocol.Client.WPF.Support;
using UIProtocol.iOS.Client.Interfaces;
using UIProtocol.iOS.Client.Interfaces.Concrete;
using EventProtocolCommunicator;

using System.Collections.Generic;
using UIProtocol.dotNET.GenericClient.Support;
using UIProtocol.dotNET.GenericClient.Converters;
using System.IO;

namespace UIProtocol.dotNet.DesktopClientElements.Widgets
{
    class InputTextPassword : InputText, IConcreteWidget
    {
            /// <summary>
            /// This is the only control the class adds; every other field it uses is inherited from
            /// InputText.
            /// </summary>
            PasswordBox _passwordBox;

            public override string Class
            {
                get { return "public.input.text.password"; }
            }

            /// <summary>
            /// Replaces InputText's rendering entirely. It returns without building anything when
            /// args is not a WPFElementRenderArgs.
            /// </summary>
            public override void Render(IWidget widget, Object args)
            {

                if (args is WPFElementRenderArgs)
                {
                    _wpfElementArgs = (WPFElementRenderArgs)args;
                }
                else
                {
                    return;
                }
                // Here the inherited _elementGrid field holds a StackPanel.
                _elementGrid = new StackPanel();
                _clientManagerReference = _wpfElementArgs.Renderer.ModelManagerReference.ClientManagerReference;
                _widget = widget;
                if (_widget.Behaviors != null)
                    _behaviors = new Hashtable(_widget.Behaviors);
                _boundProperties = new List<BoundProperty>();
                _passwordBox = new PasswordBox();
               

                // Unlike the numeric input, no size is derived from font.size; a missing position
                // simply becomes 200 by 20 at the origin.
                if (_widget.Position == null)
                {
                    _widget.Position = new UIProtocol.ClientCore.Renderer.Position(0, 0, 200, 20);
                }

                // Defaults go into the widget's Properties only when the key is missing, so values
                // sent with the widget are left untouched.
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
                    _boundProperties.Add(
                        new BoundProperty(
                            _passwordBox,
                            (UiTv.Renderer.Property)_widget.Position.Properties["width"],
                            PasswordBox.WidthProperty,
                            new StringToDoubleConverter()));
                    _boundProperties.Add(
                        new BoundProperty(
                            _passwordBox,
                            (UiTv.Renderer.Property)_widget.Position.Properties["height"],
                            PasswordBox.HeightProperty,
                            new StringToDoubleConverter()));
                }

                _boundProperties.Add(
                    new BoundProperty(
                        _passwordBox,
                        (UiTv.Renderer.Property)widget.Style["font.family"],
                        PasswordBox.FontFamilyProperty,
                        new StringToFontFamilyConverter()));

                _boundProperties.Add(
                    new BoundProperty(
                        _passwordBox,
                        (UiTv.Renderer.Property)widget.Style["font.size"],
                        PasswordBox.FontSizeProperty,
                        new StringToDoubleConverter()));

                _boundProperties.Add(
                    new BoundProperty(
                        _passwordBox,
                        (UiTv.Renderer.Property)widget.Style["font.color"],
                        PasswordBox.ForegroundProperty,
                        new StringToSolidColorBrushConverter()));

                _boundProperties.Add(
                    new BoundProperty(
                        _passwordBox,
                        (UiTv.Renderer.Property)widget.Style["border.color"],
                        PasswordBox.BorderBrushProperty,
                        new StringToSolidColorBrushConverter()));

                // "border.color" above and "notify" here both target BorderBrushProperty. The
                // notify value goes through StringToNotifyConverter rather than the plain color
                // converter.
                _boundProperties.Add(
                    new BoundProperty(
                        _passwordBox,
                        (UiTv.Renderer.Property)widget.Properties["notify"],
                        PasswordBox.BorderBrushProperty,
                        new StringToNotifyConverter()));

                // All bindings are set in one call once the list is complete.
                GenericClientSupportMethods.SetBindingToBoundProperties(_boundProperties, _wpfElementArgs.Renderer.ModelManagerReference);

                _elementGrid.Children.Add(_passwordBox);

                GenericClientSupportMethods.PlaceWidget(
                    _elementGrid,
                    _wpfElementArgs.TargetElement,
                    _widget.Position,
                    _wpfElementArgs.Layout,
                    _wpfElementArgs.Renderer.ModelManagerReference);

                
                _passwordBox.LostFocus += new RoutedEventHandler(_passwordBox_LostFocus);

            }

            /// <summary>
            /// The password is reported only when focus leaves the box, not on each keystroke, and
            /// only if an "input" behavior exists. The current Password value is added unchanged as
            /// "text" to a new Behavior built from the stored one.
            /// </summary>
            void _passwordBox_LostFocus(object sender, RoutedEventArgs e)
            {
                if (_behaviors != null && _behaviors.Contains("input"))
                {

                    UiTv.Renderer.Behavior behavior =
                        new UiTv.Renderer.Behavior((UiTv.Renderer.Behavior)_behaviors["input"]);

                    string value = ((PasswordBox)sender).Password;
                    behavior.Properties.Add(new UiTv.Renderer.Property("text", value));
                    GenericClientSupportMethods.ManageBehaviour(behavior, _widget, _clientManagerReference);
                }
            }

            /// <summary>
            /// Throws instead of returning quietly when args has the wrong type.
            /// </summary>
            public override Object RenderToBase64EncodedBitmap(IWidget widget, Object args)
            {
                if (args is WPFElementRenderArgs)
                {
                    _wpfElementArgs = (WPFElementRenderArgs)args;
                }
                else
                {
                    throw new Exception("Wrong parameters");
                }

                // LoadedWaitHandle is static on InputText. This line replaces it for every
                // InputText instance with a fresh AutoResetEvent that starts unsignalled, before
                // the base render runs.
                InputText.LoadedWaitHandle = new AutoResetEvent(false);

                // base.Render calls InputText's implementation, not the override above. The panel
                // measured here therefore holds the inherited _textBox, not a PasswordBox.
                base.Render(widget, _wpfElementArgs);
                _elementGrid.Measure(_elementGrid.DesiredSize);
                _elementGrid.Arrange(new Rect(_elementGrid.DesiredSize));

                _elementGrid.UpdateLayout();

                // Turning on wrapping and sizing the box to ExtentWidth and ExtentHeight makes it
                // as large as its laid-out text, so the bitmap covers the whole content.
                _textBox.TextWrapping = TextWrapping.WrapWithOverflow;
                _textBox.Width = _textBox.ExtentWidth;
                _textBox.Height = _textBox.ExtentHeight;

                
                // The casts truncate: an extent of 153.4 by 18.6 gives a 153 by 18 pixel bitmap at
                // 96 DPI, while the response reports "153.4" and "18.6".
                RenderTargetBitmap renderBitmap = new RenderTargetBitmap((int)_textBox.ExtentWidth, (int)_textBox.ExtentHeight, 96, 96, PixelFormats.Pbgra32);
                renderBitmap.Render(_textBox);
                PngBitmapEncoder pngImage = new PngBitmapEncoder();
                pngImage.Interlace = PngInterlaceOption.On;

                pngImage.Frames.Add(BitmapFrame.Create(renderBitmap));
                MemoryStream ms = new MemoryStream();
                pngImage.Save(ms);
                Byte[] byteArray = ms.ToArray();
                _base64String = Convert.ToBase64String(byteArray);

                EventProtocolCommunicator.UIPEvent eventResponse = new UIPEvent("public.element.render.response");
                eventResponse.AddProperty("base64content", _base64String);
                // The en-US number format writes a dot as the decimal separator regardless of the
                // machine culture.
                eventResponse.AddProperty("width", _textBox.ExtentWidth.ToString(CultureInfo.GetCultureInfo("en-US").NumberFormat));
                eventResponse.AddProperty("height", _textBox.ExtentHeight.ToString(CultureInfo.GetCultureInfo("en-US").NumberFormat));
                return eventResponse;
            }
    }
}

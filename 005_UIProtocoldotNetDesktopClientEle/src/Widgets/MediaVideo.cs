/*
 * Shows a video from the widget's "source" property in a WPF MediaElement, which starts playing on
 * its own once loaded. Render binds source, visibility, opacity and, when a position exists, width
 * and height. It then places the element directly into the target element, with no wrapping panel.
 * The MediaOpened and MediaEnded handlers have empty bodies, and no behavior is ever sent back.
 * RenderToBase64EncodedBitmap lays out the target element and captures a PNG of the video element,
 * logging any capture error and still returning a render-response event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Timers;
using System.Runtime.CompilerServices;
using System.Globalization;

using System.Windows;
using System.Windows.Controls;

using UIProtocol.Client;
using UIProtocol.Client.ConcreteElements;
using UIProtocol.Client.WPF.Support;
using UIProtocol.dotNET.GenericClient.Converters;

using UIProtocol.dotNET.GenericClient.Support;

namespace UIProtocol.dotNet.DesktopClientElements.Widgets
{
    class MediaVideo : IConcreteWidget
    {
        IWidget _widget;
        MediaElement _frameworkMediaElement;
        List<BoundProperty> _boundProperties;
        WPFElementRenderArgs _wpfElementArgs;

        public string Class
        {
            get { return "public.media.video"; }
        }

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
            _widget = widget;
            _frameworkMediaElement = new MediaElement();
            _boundProperties = new List<BoundProperty>();

            // The source string passes through StringToSourceURIConverter, which is constructed
            // with the client manager reference taken from args.
            _boundProperties.Add(
                new BoundProperty(
                    _frameworkMediaElement, 
                    (UIProtocol.IUIProtocolClientRenderer.IProperty)_widget.Properties["source"], 
                    MediaElement.SourceProperty,
                    new StringToSourceURIConverter(_wpfElementArgs.Renderer.ModelManagerReference.ClientManagerReference)));

            _boundProperties.Add(
                new BoundProperty(
                    _frameworkMediaElement,
                    (UIProtocol.IUIProtocolClientRenderer.IProperty)_widget.Properties["visible"], 
                    MediaElement.VisibilityProperty,
                    new StringToVisibilityConverter()));

            // Opacity is read from Style, while source and visibility come from Properties.
            _boundProperties.Add(
                new BoundProperty(
                    _frameworkMediaElement,
                    (UIProtocol.IUIProtocolClientRenderer.IProperty)_widget.Style["opacity"],
                    MediaElement.OpacityProperty,
                    new StringToDoubleConverter()));

            // Without a position, no size bindings are made and no default position is created, so
            // PlaceWidget receives a null position.
            if (_widget.Position != null)
            {

                _boundProperties.Add(
                    new BoundProperty(
                        _frameworkMediaElement,
                        (UIProtocol.IUIProtocolClientRenderer.IProperty)_widget.Position.Properties["width"],
                        MediaElement.WidthProperty,
                        new StringToDoubleConverter()));
                _boundProperties.Add(
                    new BoundProperty(
                        _frameworkMediaElement,
                        (UIProtocol.IUIProtocolClientRenderer.IProperty)_widget.Position.Properties["height"],
                        MediaElement.HeightProperty,
                        new StringToDoubleConverter()));
            }


            _frameworkMediaElement.MediaOpened += new RoutedEventHandler(_frameworkMediaElement_MediaOpened);
            // MediaState.Play makes WPF start playback as soon as the element is loaded, with no
            // explicit Play call.
            _frameworkMediaElement.LoadedBehavior = MediaState.Play;
            _frameworkMediaElement.MediaEnded += new RoutedEventHandler(_frameworkMediaElement_MediaEnded);


            
            // Bindings are set before the element is placed in the target element.
            GenericClientSupportMethods.SetBindingToBoundProperties(_boundProperties, _wpfElementArgs.Renderer.ModelManagerReference);

            GenericClientSupportMethods.PlaceWidget(
                _frameworkMediaElement,
                _wpfElementArgs.TargetElement,
                _widget.Position,
                _wpfElementArgs.Layout,
                _wpfElementArgs.Renderer.ModelManagerReference);
        }

        void _frameworkMediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
        }

        void _frameworkMediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Throws instead of returning quietly when args has the wrong type.
        /// </summary>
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
            // The layout pass runs on the whole target element rather than on the media element
            // alone, so ActualWidth and ActualHeight are set before the bitmap is sized.
            _wpfElementArgs.TargetElement.Measure(_wpfElementArgs.TargetElement.DesiredSize);
            _wpfElementArgs.TargetElement.Arrange(new Rect(_wpfElementArgs.TargetElement.DesiredSize));
            _wpfElementArgs.TargetElement.UpdateLayout();

            System.Windows.Media.Imaging.PngBitmapEncoder encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
            encoder.Interlace = System.Windows.Media.Imaging.PngInterlaceOption.On;
            MemoryStream ms = new MemoryStream();
            // Capture failures are logged and swallowed. The stream then holds whatever was
            // written before the failure, possibly nothing, and that is what gets encoded.
            try
            {
                System.Windows.Media.Imaging.RenderTargetBitmap rtb = new System.Windows.Media.Imaging.RenderTargetBitmap((int)_frameworkMediaElement.ActualWidth, (int)_frameworkMediaElement.ActualHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
                rtb.Render(_frameworkMediaElement);
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(rtb));
                encoder.Save(ms);
            }
            catch (Exception exc)
            {
                UiTv.Utils.Log.WriteException(exc);
            }
            // An empty stream gives an empty base64content; the event still carries the element's
            // actual size.
            string base64String = Convert.ToBase64String(ms.ToArray());
            EventProtocolCommunicator.UIPEvent eventResponse = new EventProtocolCommunicator.UIPEvent("public.element.render.response");
            eventResponse.AddProperty("base64content", base64String);
            // The en-US number format keeps a dot as the decimal separator in the reported width
            // and height.
            eventResponse.AddProperty("width", _frameworkMediaElement.ActualWidth.ToString(CultureInfo.GetCultureInfo("en-US").NumberFormat));
            eventResponse.AddProperty("height", _frameworkMediaElement.ActualHeight.ToString(CultureInfo.GetCultureInfo("en-US").NumberFormat));
            return eventResponse;
        }

        public IWidget Widget
        {
            get { return _widget; }
        }

        public void Dispose()
        {
            // Uses the binding list and TargetElement from the last render, so a render call must
            // have completed first.
            GenericClientSupportMethods.ClearBinding(_boundProperties);
            GenericClientSupportMethods.RemoveWidget(_frameworkMediaElement, _wpfElementArgs.TargetElement);
        }
    }
}

/*
 * Renders a container as a WPF GroupBox with a header, and places the container's children in a
 * Grid inside it. Render keeps the render arguments and the container, and collects BoundProperty
 * entries that tie model values to the group box's size, header, font size, border and background.
 * It then places the group box in the parent's target element and passes each child back to the
 * shared renderer, aimed at the inner grid. Bindings are turned on only at the end of Render.
 * Dispose reads the fields that Render fills in, so it clears those bindings and removes the group
 * box from that same target.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using UIProtocol.Client;
using UIProtocol.Client.ConcreteElements;
using UIProtocol.Client.WPF.Support;
using UIProtocol.dotNET.GenericClient.Converters;
using UIProtocol.dotNET.GenericClient.Support;
using UIProtocol.iOS.Client.Interfaces;
using UIProtocol.iOS.Client.Interfaces.Concrete;
using UIProtocol.IUIProtocolClientRenderer;
using UIProtocol.ClientCore.Renderer;
using UIProtocol.iOS.ClientCore.Renderer;

namespace UIProtocol.dotNet.DesktopClientElements.Containers
{
    internal class Frame : IConcreteContainer
    {
        private IContainer _container;
        private GroupBox _groupBox;
        private List<BoundProperty> _boundProperties;
        private WPFElementRenderArgs _wpfContainerRenderArgs;

        public string Class { get { return "public.frame"; } }
        public void Render(IContainer container, object args)
        {
            //bind args
            if (args is WPFElementRenderArgs)
            {
                _wpfContainerRenderArgs = (WPFElementRenderArgs)args; 
            }
            else
            {
                return;
            }

            _container = container;
            _groupBox = new GroupBox();
            
            Grid grid = new Grid();

            _boundProperties = new List<BoundProperty>();
            // A given position binds width and height through string-to-double conversion; with no
            // position, a zero Position is written back onto the container, so later code always
            // has a non-null position to pass along.
            if (_container.Position != null)
            {
                _boundProperties.Add(new BoundProperty(_groupBox, _container.Position.Properties["width"],
                                                       FrameworkElement.WidthProperty,
                                                       new StringToDoubleConverter()));
                _boundProperties.Add(new BoundProperty(_groupBox, _container.Position.Properties["height"],
                                                       FrameworkElement.HeightProperty,
                                                       new StringToDoubleConverter()));

            }
            else
            {
                _container.Position = new Position(0, 0, 0, 0);
            }
            
            // Header text and font size are each bound twice onto the same dependency property,
            // once from the container's properties and once from its style.
            _boundProperties.Add(new BoundProperty(_groupBox, _container.Properties["text"], HeaderedContentControl.HeaderProperty));
            _boundProperties.Add(new BoundProperty(_groupBox, _container.Properties["font.size"], TextBlock.FontSizeProperty,
                                                   new StringToDoubleConverter()));
            _boundProperties.Add(new BoundProperty(_groupBox, _container.Style["text"], HeaderedContentControl.HeaderProperty));
            _boundProperties.Add(new BoundProperty(_groupBox, _container.Style["font.size"], TextBlock.FontSizeProperty,
                                                   new StringToDoubleConverter()));
            

            // The border.width string becomes a Thickness that is the same on all four sides.
            _boundProperties.Add(new BoundProperty(_groupBox, _container.Style["border.width"], Border.BorderThicknessProperty,
                                                   new StringToUniformThicknessConverter()));
            
            _boundProperties.Add(new BoundProperty(_groupBox, _container.Style["background.color"], Border.BackgroundProperty,
                                                   new StringToSolidColorBrushConverter()));

            // The group box goes into the parent's target element, using the parent's layout,
            // before any child is rendered.
            GenericClientSupportMethods.PlaceWidget(_groupBox, _wpfContainerRenderArgs.TargetElement,
                                                    container.Position, _wpfContainerRenderArgs.Layout, _wpfContainerRenderArgs.Renderer.ModelManagerReference);
            
            // Each child gets new args whose target is the inner grid and whose layout and parent
            // position are this container's; an Element with ContentInterface goes to Render,
            // otherwise one with ContentWidget goes to RenderWidget, and any other element is
            // skipped.
            foreach (var element in container.Elements)
            {
                WPFElementRenderArgs childArgs = new WPFElementRenderArgs(grid, container.Layout, _container.Position,_wpfContainerRenderArgs.Renderer);
                
                if (element is Element)
                {
                    if (((Element) element).ContentInterface != null)
                    {
                        _wpfContainerRenderArgs.Renderer.Render(((Element) element).ContentInterface, childArgs);
                    }
                    else if (((Element) element).ContentWidget != null)
                    {
                        _wpfContainerRenderArgs.Renderer.RenderWidget(((Element) element).ContentWidget, childArgs);
                    }
                }
                else if (element is IContainer)
                {
                    _wpfContainerRenderArgs.Renderer.RenderContainer((IContainer)element, childArgs);
                }
            }

            // The grid becomes the group box content only after all children have been added to
            // it.
            _groupBox.Content = grid;
            // Binding happens last, once every BoundProperty has been collected.
            GenericClientSupportMethods.SetBindingToBoundProperties(_boundProperties, _wpfContainerRenderArgs.Renderer.ModelManagerReference);
        }

        public IContainer Container
        {
            get { return _container; }
        }

        /// <summary>
        /// Clears the bindings first, then removes the group box from the target element that
        /// Render recorded.
        /// </summary>
        public void Dispose()
        {
            GenericClientSupportMethods.ClearBinding(_boundProperties);
            GenericClientSupportMethods.RemoveWidget(_groupBox, _wpfContainerRenderArgs.TargetElement);
        }
    }
}

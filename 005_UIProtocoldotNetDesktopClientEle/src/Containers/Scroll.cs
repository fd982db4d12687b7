/*
 * Renders a container as a WPF ScrollViewer with automatic horizontal and vertical scroll bars.
 * The panel inside it depends on the container's layout class: a Grid with auto-sized rows and
 * columns for "public.grid", a WrapPanel whose orientation is bound to the layout's "axis" for
 * "public.flow", and a plain Grid for any other class. Size, background and opacity are bound to
 * model values, and the viewer is placed in the parent's target element. Each child is then handed
 * to the shared renderer aimed at the chosen panel, and bindings are turned on last. Dispose
 * clears those bindings and removes the viewer from the target that Render recorded.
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
using Property = UiTv.Renderer.Property;

namespace UIProtocol.dotNet.DesktopClientElements.Containers
{
    internal class Scroll : IConcreteContainer
    {
        private IContainer _container;
        private ScrollViewer _scrollViewer;
        private List<BoundProperty> _boundProperties;
        private WPFElementRenderArgs _wpfContainerRenderArgs;
        /// <summary>
        /// Holds the container's layout, read once at the start of Render to choose the inner
        /// panel.
        /// </summary>
        private ILayout _layout;

        public string Class { get { return "public.scroll"; } }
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
            _layout = container.Layout;
            _scrollViewer = new ScrollViewer();
            _scrollViewer.CanContentScroll = true;
            _scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            _scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            Grid grid = new Grid();

            // The grid starts out as both the scroll content and the target for children; the flow
            // branch below replaces both.
            _scrollViewer.Content = grid;
            Panel containerPanel = grid;
            _boundProperties = new List<BoundProperty>();
            // With no position, a zero Position is assigned to the container so that placement and
            // the child args always get one.
            if (_container.Position != null)
            {
                _boundProperties.Add(new BoundProperty(_scrollViewer, _container.Position.Properties["width"],
                                                       FrameworkElement.WidthProperty,
                                                       new StringToDoubleConverter()));
                _boundProperties.Add(new BoundProperty(_scrollViewer, _container.Position.Properties["height"],
                                                       FrameworkElement.HeightProperty,
                                                       new StringToDoubleConverter()));

            }
            else
            {
                _container.Position = new Position(0, 0, 0, 0);
            }
            
            _boundProperties.Add(new BoundProperty(_scrollViewer, _container.Style["background.color"], Border.BackgroundProperty,
                                                                        new StringToSolidColorBrushConverter()));
            _boundProperties.Add(new BoundProperty(_scrollViewer, _container.Style["opacity"], UIElement.OpacityProperty,
                                                                        new StringToDoubleConverter()));
            
            GenericClientSupportMethods.PlaceWidget(_scrollViewer, _wpfContainerRenderArgs.TargetElement,
                                                    container.Position, _wpfContainerRenderArgs.Layout, _wpfContainerRenderArgs.Renderer.ModelManagerReference);

            // A missing "columns" or "rows" key defaults to 1, and values are read with int.Parse,
            // so a non-numeric string throws FormatException; for example, columns "3" with no
            // rows key gives three Auto columns and one Auto row, and "0" adds no definitions,
            // which leaves WPF's single implicit cell.
            if (_layout.Class == "public.grid")
            {
                int columns = 1;
                if(_layout.Properties.ContainsKey("columns")){
                    columns = int.Parse(((Property)_layout.Properties["columns"]).Value.ToString());
                }

                int rows = 1;
                if (_layout.Properties.ContainsKey("rows"))
                {
                    rows = int.Parse(((Property)_layout.Properties["rows"]).Value.ToString());
                }

                for (int i = 0; i < columns; i++ )
                {
                    ColumnDefinition columnDefinition = new ColumnDefinition();
                    // Auto makes each column as wide as its content.
                    columnDefinition.Width = GridLength.Auto;
                    grid.ColumnDefinitions.Add(columnDefinition);
                }

                for (int i = 0; i < rows; i++)
                {
                    RowDefinition rowDefinition = new RowDefinition();
                    rowDefinition.Height = GridLength.Auto;

                    grid.RowDefinitions.Add(rowDefinition);
                }
            }
            // For a flow layout a WrapPanel takes over from the grid, both as the scroll content
            // and as the panel that children are placed in.
            if (_layout.Class == "public.flow")
            {
                WrapPanel innerPanel = new WrapPanel();

                // The axis string is converted to an Orientation; this binding is added to the
                // same list, so it is turned on with the others at the end.
                _boundProperties.Add(new BoundProperty(innerPanel, _container.Layout.Properties["axis"], WrapPanel.OrientationProperty,
                                                        new StringToOrientationConverter()));

                innerPanel.Margin = new Thickness(0);

                _scrollViewer.Content = innerPanel;
                
                containerPanel = innerPanel;
            }
            
            foreach (var element in container.Elements)
            {
                // Children are rendered into containerPanel, which is the grid or the WrapPanel,
                // with this container's layout and position as their parent context.
                WPFElementRenderArgs childArgs = new WPFElementRenderArgs(containerPanel, container.Layout, _container.Position, _wpfContainerRenderArgs.Renderer);

                if (element is Element)
                {
                    if (((Element)element).ContentInterface != null)
                    {
                        _wpfContainerRenderArgs.Renderer.Render(((Element)element).ContentInterface, childArgs);
                    }
                    else if (((Element)element).ContentWidget != null)
                    {
                        _wpfContainerRenderArgs.Renderer.RenderWidget(((Element)element).ContentWidget, childArgs);
                    }
                }
                else if (element is IContainer)
                {
                    _wpfContainerRenderArgs.Renderer.RenderContainer((IContainer)element, childArgs);
                }
            }

            // Turned on after the flow branch so that the axis binding is included.
            GenericClientSupportMethods.SetBindingToBoundProperties(_boundProperties, _wpfContainerRenderArgs.Renderer.ModelManagerReference);
        }

        public IContainer Container
        {
            get { return _container; }
        }

        /// <summary>
        /// Clears the bindings first, then removes the scroll viewer from the target element that
        /// Render recorded.
        /// </summary>
        public void Dispose()
        {
            GenericClientSupportMethods.ClearBinding(_boundProperties);
            GenericClientSupportMethods.RemoveWidget(_scrollViewer, _wpfContainerRenderArgs.TargetElement);
        }
    }
}

using System.Windows;
using UIProtocol.dotNET.GenericClient;
using UIProtocol.iOS.Client.Interfaces;

namespace UIProtocol.Client.WPF.Support
{
    /// <summary>
    /// Where a node is rendered: the WPF element it goes into, with the layout and position of
    /// the container it belongs to, and the renderer that renders its children.
    /// </summary>
    public class WPFElementRenderArgs
    {
        private readonly UIElement _targetElement;
        private readonly ILayout _layout;
        private readonly IPosition _position;
        private readonly Renderer _renderer;

        public WPFElementRenderArgs(UIElement targetElement, ILayout layout, IPosition position, Renderer renderer)
        {
            _targetElement = targetElement;
            _layout = layout;
            _position = position;
            _renderer = renderer;
        }

        public UIElement TargetElement
        {
            get { return _targetElement; }
        }

        public ILayout Layout
        {
            get { return _layout; }
        }

        public IPosition Position
        {
            get { return _position; }
        }

        public Renderer Renderer
        {
            get { return _renderer; }
        }
    }
}

using UIProtocol.Client;
using UIProtocol.Client.WPF.Support;
using UIProtocol.Client.ConcreteElements;
using UIProtocol.iOS.ClientCore.Renderer;

namespace UIProtocol.IUIProtocolClientRenderer.Generic
{
    /// <summary>
    /// The container for a class the element set has none for: it has no element of its own and
    /// renders the children straight into its target, with its layout and position.
    /// </summary>
    public class GenericContainer : IConcreteContainer
    {
        private IContainer _container;

        public string Class
        {
            get { return _container == null ? null : _container.Class; }
        }

        public IContainer Container
        {
            get { return _container; }
        }

        public void Render(IContainer container, object args)
        {
            WPFElementRenderArgs targetArgs = args as WPFElementRenderArgs;
            if (targetArgs == null) return;
            _container = container;
            foreach (InterfaceNode node in container.Elements)
            {
                WPFElementRenderArgs childArgs = new WPFElementRenderArgs(targetArgs.TargetElement, container.Layout, container.Position, targetArgs.Renderer);
                Element element = node as Element;
                if (element != null && element.ContentInterface != null)
                {
                    targetArgs.Renderer.Render(element.ContentInterface, childArgs);
                }
                else if (element != null && element.ContentWidget != null)
                {
                    targetArgs.Renderer.RenderWidget(element.ContentWidget, childArgs);
                }
                else if (node is IContainer)
                {
                    targetArgs.Renderer.RenderContainer((IContainer)node, childArgs);
                }
            }
        }

        /// <summary>
        /// The children remove what they rendered when their nodes are disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

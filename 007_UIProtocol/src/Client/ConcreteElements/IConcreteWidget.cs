using UIProtocol.Client;
using UIProtocol.iOS.Client.Interfaces.Concrete;

namespace UIProtocol.Client.ConcreteElements
{
    /// <summary>
    /// A platform widget that renders a widget node, on screen or to a bitmap.
    /// </summary>
    public interface IConcreteWidget : IConcreteElement
    {
        void Render(IWidget widget, object args);
        object RenderToBase64EncodedBitmap(IWidget widget, object args);
        IWidget Widget { get; }
    }
}

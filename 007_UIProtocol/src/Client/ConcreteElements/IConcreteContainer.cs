using UIProtocol.Client;
using UIProtocol.iOS.Client.Interfaces.Concrete;

namespace UIProtocol.Client.ConcreteElements
{
    /// <summary>
    /// A platform container that renders a container node and its children.
    /// </summary>
    public interface IConcreteContainer : IConcreteElement
    {
        void Render(IContainer container, object args);
        IContainer Container { get; }
    }
}

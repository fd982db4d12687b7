using UIProtocol.Client.ConcreteElements;

namespace UIProtocol.IUIProtocolClientRenderer
{
    /// <summary>
    /// Hands out the platform's concrete widgets and containers by class.
    /// </summary>
    public interface IElementProvider
    {
        IConcreteWidget GetWidget(string clazz);
        IConcreteContainer GetContainer(string clazz);
        string GetAvailableElements(string clientClass);
    }
}

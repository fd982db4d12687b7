/*
 * Contracts for handlers of client protocol events. Each handler exposes a Class string and
 * handles a command for one client. The derived interface also receives model item updates by id.
 */
using UIProtocolServer.UIProtocolServer;
using garrovex.UCH.UIProtocolUIPM.UIProtocolServer;
using garrovex.UCH.UIProtocolUIPM.ModelHandling;

namespace UIProtocolServer.UIEventHandling
{
    public interface IUIProtocolEventHandler
    {
        string Class { get; }
        void HandleEvent(CommandItem ci, XmlClient xmlClient, Gal galReference);
    }

    public interface IUIProtocolModelUpdateEventHandler : IUIProtocolEventHandler
    {
        void HandleModelUpdateEvent(string id, XmlClient xmlClient, ModelItem modelItem);
    }
}

/*
 * Connects an externally supplied C# event handler to the UI protocol server's event and
 * model-update interfaces. The constructor reads the handler's Class and builds one CSharpServer
 * over the Gal. Each incoming event wraps the calling XmlClient in a new CSharpClient, stored in
 * _client and replaced on every call. The event's data is packed into a CSharpEvent and passed on.
 * Exceptions thrown by the handler are logged and not passed to the caller.
 */
using System;
using garrovex.UCH.UIProtocolUIPM.UIProtocolServer;
using garrovex.UCH.UIProtocolUIPM.ModelHandling;
using ICSharpEventHandler;
using UIProtocolServer.UIEventHandling;
using UIProtocolServer.Utils;
using UIProtocolServer.UIProtocolServer;
using UIProtocolServer.UIEventHandling.CSharp;

namespace garrovex.UCH.UIProtocolUIPM.UIEventHandling.CSharp
{

    public class CSharpEventHandler : IUIProtocolModelUpdateEventHandler, IUIProtocolEventHandler
    {
        private readonly string _class;
        private readonly Gal _galReference;
        private readonly ICSharpEventHandler.ICSharpEventHandler _eventHandler;
        private CSharpClient _client;
        private readonly CSharpServer _server;

        public CSharpEventHandler(ICSharpEventHandler.ICSharpEventHandler eventHandler, Gal galReference)
        {
            _eventHandler = eventHandler;
            _galReference = galReference;
            // Class is read once here, so the Class property keeps reporting this value even if
            // the wrapped handler's Class changes later.
            _class = _eventHandler.Class;
            // One server object is created per handler and shared by all its events. Each client
            // wrapper is built per call instead.
            _server = new CSharpServer(galReference);
        }

        public void HandleEvent(CommandItem ci, XmlClient xmlClient, Gal galReference)
        {
            // The client wrapper uses the Gal passed with this event. The shared server keeps the
            // Gal given to the constructor.
            _client = new CSharpClient(xmlClient, galReference);
            CSharpEvent ev = new CSharpEvent(ci);

            try
            {
                _eventHandler.HandleEvent(ev, _client, _server);
            }
            catch (Exception ex)
            {
                // Any failure in the external handler is logged at Info level and stops here, so
                // one faulty script cannot end the XmlClient receive loop that called it.
                Log.Write(SeverityEnum.Info, string.Format("Exception in CSharp event handler; {0}, Stack trace: {1}", ex.Message, ex.StackTrace));
            }
        }

        public void HandleModelUpdateEvent(string id, XmlClient xmlClient, ModelItem modelItem)
        {
            _client = new CSharpClient(xmlClient, _galReference);

            try
            {
                CSharpEvent ev = new CSharpEvent();
                ev.properties.Add("model.name", modelItem.Name);
                ev.properties.Add("model.key", modelItem.Key);
                // A null Value throws here inside the try, so it is logged like a handler
                // exception and the handler is not called.
                ev.properties.Add("model.value", modelItem.Value.ToString());
                _eventHandler.HandleEvent(ev, _client, _server);
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.Info, string.Format("Exception in CSharp event handler; {0}, Stack trace: {1}", ex.Message, ex.StackTrace));
            }
        }

        #region IUIProtocolEventHandler Members

        public string Class
        {
            get { return _class; }
        }

        #endregion

    }

}

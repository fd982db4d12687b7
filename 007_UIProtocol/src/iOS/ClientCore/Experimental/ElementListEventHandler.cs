/*
 * Answers events with id "public.element.list". It asks the renderer's element provider for the
 * available elements and returns a "public.element.list.response" event whose single "elementList"
 * property holds that string, serialized with GetConcreteContent. Nothing from the incoming event
 * is read.
 */
using EventProtocolCommunicator.EventHandlingAPI;
using EventProtocolCommunicator;
using EventProtocolCommunicator.EventHandlingObjects;
using UIProtocol.UiClientCore.Managers;

namespace UIProtocol.iOS.ClientCore.Experimental
{
    class ElementListEventHandler : IEventHandler
    {
        private const string _id = "public.element.list";
        private ClientManager _clientManager;

        public ElementListEventHandler(ClientManager clientManager)
        {
            this._clientManager = clientManager;
        }

        #region IEventHandler Members

        public string getId()
        {
            return _id;
        }

        public string handleEvent(Event @event)
        {
            UIPEvent response = new UIPEvent("public.element.list.response");

            string elementList = this._clientManager.Renderer.ElementProvider.GetAvailableElements(null);
            Property prop = new Property("elementList", null, elementList);
            // The property is keyed by its own name, so the receiver finds it under "elementList".
            response.Properties.Add(prop.Name, prop);
            return response.GetConcreteContent();
        }
        #endregion
    }
}

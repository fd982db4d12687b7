/*
 * Answers events with id "public.element.render" by handing the whole incoming event to the
 * renderer's RenderElementBitmap and returning the serialized result. When the renderer returns
 * null, each property of the incoming event is written to the console so the request can be
 * inspected.
 */
using System;
using System.Collections.Generic;
using EventProtocolCommunicator.EventHandlingAPI;
using EventProtocolCommunicator.EventHandlingObjects;
using EventProtocolCommunicator;
using UIProtocol.UiClientCore.Managers;

namespace UIProtocol.iOS.ClientCore.Experimental
{
    class RenderElementEventHandler : IEventHandler
    {
        private const string _id = "public.element.render";
        private ClientManager _clientManager;

        public RenderElementEventHandler(ClientManager clientManager)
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
            // The cast throws InvalidCastException if the renderer returns a non-null object that
            // is not a UIPEvent.
            UIPEvent response = (UIPEvent)_clientManager.Renderer.RenderElementBitmap(@event);
            if (response == null)
            {
                Console.WriteLine("Can not handle event, event properties");
                // This cast assumes getProperties returns a Dictionary<string, string>; any other
                // type throws here.
                foreach(KeyValuePair<string, string> property in (Dictionary<string, string>)@event.getProperties())
                {
                    Console.WriteLine(String.Format("Property: {0} - {1}", property.Key, property.Value));
                }
            }
            // When response is null the properties are logged above and the reply is empty, which the
            // asking side reads as no reply.
            return response != null ? response.GetConcreteContent() : null;
        }

        #endregion
    }
}

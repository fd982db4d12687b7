/*
 * Routes each incoming UIPEvent to the handler registered under its id and returns that handler's
 * string result. Unknown ids are answered with the content of a public.error.notSupported event.
 */
using EventProtocolCommunicator.EventHandlingAPI;
using EventProtocolCommunicator.EventHandlingObjects;

namespace EventProtocolCommunicator
{
    public class EventManager
    {
        #region private fields

        //maps all inserted EventHandler with their corresponding eventIds
        private readonly System.Collections.Hashtable _eventHandlers;

        #endregion private fields

        #region methodes

        public EventManager()
        {
            _eventHandlers = new System.Collections.Hashtable();
        }

        public void RegisterEventHandler(IEventHandler eventHandler)
        {
            // Hashtable.Add throws ArgumentException when a handler with the same id is already
            // registered.
            _eventHandlers.Add(eventHandler.getId(), eventHandler);
        }

        public string HandleEvent(UIPEvent uipEvent)
        {
            if(_eventHandlers.ContainsKey(uipEvent.Id))
            {
                Event commonEvent = new Event(uipEvent);
                // A fresh Event wraps the request's properties for the handler, and the handler's
                // string is returned as the response text.
                return ((IEventHandler)_eventHandlers[uipEvent.Id]).handleEvent(commonEvent);
            }
            else //not supported
            {
                UIPEvent notSupported = new UIPEvent("public.error.notSupported");
                return notSupported.GetConcreteContent();
            }
        }

        #endregion methodes
    }
}

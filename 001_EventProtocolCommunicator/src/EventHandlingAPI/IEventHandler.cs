/*
 * Handler contract: getId supplies the registration key, and handleEvent returns a string.
 */
using EventProtocolCommunicator.EventHandlingObjects;

namespace EventProtocolCommunicator.EventHandlingAPI
{
    public interface IEventHandler
    {
        string getId();
        string handleEvent(Event @event);
    }
}

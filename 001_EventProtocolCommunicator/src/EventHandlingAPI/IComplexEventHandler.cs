/*
 * Adds to the event handler contract a handleEvent that also receives a client and server.
 */
using EventProtocolCommunicator.EventHandlingObjects;

namespace EventProtocolCommunicator.EventHandlingAPI
{
    public interface IComplexEventHandler : IEventHandler
    {
        string handleEvent(Event @event, Client client, Server server);
    }
}

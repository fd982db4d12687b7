using EventProtocolCommunicator.EventHandlingAPI;

namespace EventProtocolCommunicator.EventHandlingObjects
{
    public partial class Client : IClient
    {
    }
}

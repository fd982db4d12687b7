using System.Net;
using System.Net.Sockets;
using EventProtocolCommunicator;
using EventProtocolCommunicator.EventHandlingAPI;
using EventProtocolCommunicator.EventHandlingObjects;
using Xunit;

namespace UIProtocol.Tests
{
    public class EventProtocolTests
    {
        private class EchoHandler : IEventHandler
        {
            public string getId()
            {
                return "test.echo";
            }

            public string handleEvent(Event @event)
            {
                UIPEvent reply = new UIPEvent("test.echo.response");
                reply.AddProperty("echo", @event.getProperties()["text"]);
                return reply.GetConcreteContent();
            }
        }

        internal static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static UIPEvent Send(int port, UIPEvent request)
        {
            return new EventProtocolClient("127.0.0.1", port).SendEvent(request);
        }

        [Fact]
        public void RegisteredHandlerAnswersAndUnknownIdIsNotSupported()
        {
            EventManager manager = new EventManager();
            manager.RegisterEventHandler(new EchoHandler());
            int port = FreePort();
            EventProtocolServer server = new EventProtocolServer(port, manager);
            try
            {
                UIPEvent request = new UIPEvent("test.echo");
                request.AddProperty("text", "hello over loopback");
                UIPEvent reply = Send(port, request);
                Assert.Equal("test.echo.response", reply.Id);
                Assert.Equal("hello over loopback", ((Property)reply.Properties["echo"]).Value);

                UIPEvent unknown = Send(port, new UIPEvent("test.nobody.listens"));
                Assert.Equal("public.error.notSupported", unknown.Id);
                Assert.Empty(unknown.Properties);
            }
            finally
            {
                server.Dispose();
            }
        }
    }
}

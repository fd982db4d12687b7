/*
 * Tests host an EventProtocolServer in-process on a free loopback port, with an EventManager
 * holding one echo handler, and talk to it through EventProtocolClient or a raw socket. Raw
 * requests are UIProtocol XML documents each ended by a NUL character, sent as UTF-8 in two parts
 * with a pause between them, so the server has to join split messages and separate joined ones.
 * Replies are counted by substring. Each test disposes the server in a finally block so its port
 * is released even when an assertion fails.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EventProtocolCommunicator;
using EventProtocolCommunicator.EventHandlingAPI;
using EventProtocolCommunicator.EventHandlingObjects;
using Xunit;

namespace UIProtocol.Tests
{
    public class EventProtocolTests
    {
        /// <summary>
        /// Answers an event with id "test.echo" with a test.echo.response event whose echo property
        /// copies the request's text value.
        /// </summary>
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
            // Port 0 lets the system choose a free port, which is read back and released for the
            // server to bind.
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

        /// <summary>
        /// The closing NUL ends the message; é takes two bytes in UTF-8, which the split test uses.
        /// </summary>
        private const string EchoRequest = "<UIProtocol version=\"1.0\"><events><event id=\"test.echo\"><property name=\"text\" value=\"caf\u00e9\"/></event></events></UIProtocol>\0";

        /// <summary>
        /// Sends the text over one connection, the bytes from splitAt on after a pause, and
        /// returns all that comes back until the server closes.
        /// </summary>
        private static string SendRaw(int port, string text, int splitAt)
        {
            // Encoded first so splitAt and the send lengths count bytes, not characters.
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                socket.Connect(new IPEndPoint(IPAddress.Loopback, port));
                // A Receive that waits longer than ten seconds throws instead of blocking the
                // test.
                socket.ReceiveTimeout = 10000;
                socket.Send(bytes, 0, splitAt, SocketFlags.None);
                // The pause lets the server read the first part on its own before the rest
                // arrives.
                Thread.Sleep(300);
                socket.Send(bytes, splitAt, bytes.Length - splitAt, SocketFlags.None);
                MemoryStream reply = new MemoryStream();
                byte[] buffer = new byte[4096];
                int received;
                // Receive returns 0 once the server closes the connection, which ends the loop.
                while ((received = socket.Receive(buffer)) > 0)
                {
                    reply.Write(buffer, 0, received);
                }
                return Encoding.UTF8.GetString(reply.ToArray());
            }
        }

        private static int Count(string text, string part)
        {
            // Splitting yields one piece more than there are matches: "a\0b\0" split on "\0" gives
            // three pieces, so 2.
            return text.Split(new[] { part }, System.StringSplitOptions.None).Length - 1;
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
                // An id no handler claims is answered with a notSupported error that carries no
                // properties.
                Assert.Equal("public.error.notSupported", unknown.Id);
                Assert.Empty(unknown.Properties);
            }
            finally
            {
                server.Dispose();
            }
        }

        [Fact]
        public void OneClientSendsSeveralEventsAndLongNonAsciiTextComesBackWhole()
        {
            EventManager manager = new EventManager();
            manager.RegisterEventHandler(new EchoHandler());
            int port = FreePort();
            EventProtocolServer server = new EventProtocolServer(port, manager);
            try
            {
                // One client is reused, so both events must be answered in turn.
                EventProtocolClient client = new EventProtocolClient("127.0.0.1", port);
                UIPEvent first = new UIPEvent("test.echo");
                first.AddProperty("text", "first");
                Assert.Equal("first", ((Property)client.SendEvent(first).Properties["echo"]).Value);

                // Request and reply are longer than one 32768-byte receive.
                string text = "x" + new string('\u00e9', 40000);
                UIPEvent second = new UIPEvent("test.echo");
                second.AddProperty("text", text);
                UIPEvent reply = client.SendEvent(second);
                Assert.Equal(text, ((Property)reply.Properties["echo"]).Value);
            }
            finally
            {
                server.Dispose();
            }
        }

        [Fact]
        public void SplitRequestAndTwoRequestsInOneBufferAreAnswered()
        {
            EventManager manager = new EventManager();
            manager.RegisterEventHandler(new EchoHandler());
            int port = FreePort();
            EventProtocolServer server = new EventProtocolServer(port, manager);
            try
            {
                // Split inside the two bytes of the last letter.
                int split = Encoding.UTF8.GetByteCount(EchoRequest.Substring(0, EchoRequest.IndexOf('\u00e9'))) + 1;
                string reply = SendRaw(port, EchoRequest, split);
                Assert.Equal(1, Count(reply, "value=\"caf\u00e9\""));

                // Both documents go out in one stream, split after 10 bytes, so each must be
                // answered once, each reply ended by its own NUL.
                string two = SendRaw(port, EchoRequest + EchoRequest.Replace("caf", "tea"), 10);
                Assert.Equal(1, Count(two, "value=\"caf\u00e9\""));
                Assert.Equal(1, Count(two, "value=\"tea\u00e9\""));
                Assert.Equal(2, Count(two, "\0"));
            }
            finally
            {
                server.Dispose();
            }
        }

        [Fact]
        public void DocumentThatIsNoEventClosesItsConnectionAndServerGoesOn()
        {
            EventManager manager = new EventManager();
            manager.RegisterEventHandler(new EchoHandler());
            int port = FreePort();
            EventProtocolServer server = new EventProtocolServer(port, manager);
            try
            {
                // A document with no events, an event whose property has lost its name, and an
                // event with text given twice.
                string[] requests =
                {
                    "<UIProtocol version=\"1.0\"/>\0",
                    EchoRequest.Replace("name=\"text\" ", ""),
                    EchoRequest.Replace("</event>", "<property name=\"text\" value=\"again\"/></event>")
                };
                foreach (string request in requests)
                {
                    // Each of these must end with the connection closed and no bytes sent back.
                    Assert.Equal("", SendRaw(port, request, 10));
                }
                // A normal request after them is still answered, so the server keeps accepting
                // connections.
                Assert.Equal(1, Count(SendRaw(port, EchoRequest, 10), "value=\"caf\u00e9\""));
            }
            finally
            {
                server.Dispose();
            }
        }
    }
}

/*
 * Starts a server process and checks its first run and the connect handshake of its XML protocol.
 * A fresh directory gets a settings file with ports 5678 and 4567, both ports accept TCP, and the
 * data folder exists. Logging in answers a server.properties model, while a bad connect gets
 * BadConnectionData. A wrong password for an account in the settings gets BadPassword and the
 * connection is closed. Malformed XML gets an XmlException error and the connection carries on,
 * while an event with no id drops only that connection.
 */
using System.IO;
using System.Net.Sockets;
using Xunit;

namespace UIProtocol.Tests
{
    public class ServerStartTests
    {
        [Fact]
        public void FirstStartWritesDefaultSettingsAndListensOnBothPorts()
        {
            using (ServerProcess server = new ServerProcess(useDefaultSettings: true))
            {
                string settings = File.ReadAllText(Path.Combine(server.WorkingDirectory, "settings.xml"));
                Assert.Contains("<XmlServerPort>5678</XmlServerPort>", settings);
                Assert.Contains("<HttpServerPort>4567</HttpServerPort>", settings);
                // Opening a TCP client on each port throws a SocketException, failing the test, if
                // either port refuses connections.
                using (new TcpClient("127.0.0.1", 5678))
                using (new TcpClient("127.0.0.1", 4567))
                {
                }
                Assert.True(Directory.Exists(Path.Combine(server.WorkingDirectory, "Applications", "interfaces", "data")));
            }
        }

        [Fact]
        public void ConnectAnswersServerPropertiesOrBadConnectionData()
        {
            using (ServerProcess server = new ServerProcess())
            using (UipConnection client = server.Connect())
            {
                string properties = client.Login("test.client");
                Assert.Contains("<model id=\"server.properties\"", properties);
                // The properties must carry the same HTTP port that the harness reports for this
                // server.
                Assert.Contains("name=\"http.port\" value=\"" + server.HttpPort + "\"", properties);

                // This connect event names only an unknown user, with no client class.
                client.Send(UipConnection.Event("public.connection.connect", "user.username", "nobody"));
                string error = client.Receive();
                Assert.Contains("<model id=\"public.error\"", error);
                Assert.Contains("error.login.BadConnectionData", error);
            }
        }

        [Fact]
        public void ConnectWithAnAccountInTheSettingsTakesOnlyItsNameAndPassword()
        {
            // The callback reads the settings file it edits, so that file must already exist when
            // it runs; the account goes in just before the closing SettingsData tag.
            using (ServerProcess server = new ServerProcess(dir => File.WriteAllText(Path.Combine(dir, "settings.xml"),
                File.ReadAllText(Path.Combine(dir, "settings.xml")).Replace("</SettingsData>", "<UserName>admin</UserName><UserPassword>secret</UserPassword></SettingsData>"))))
            {
                using (UipConnection client = server.Connect())
                {
                    client.Send(UipConnection.Event("public.connection.connect", "client.class", "test.client", "user.username", "admin", "user.password", "wrong"));
                    Assert.Contains("error.login.BadPassword", client.Receive());
                    // After the wrong password the server closes the connection, so the next read
                    // fails.
                    Assert.Throws<IOException>(() => client.Receive());
                }
                // A new connection is needed because the previous one was closed.
                using (UipConnection client = server.Connect())
                {
                    Assert.Contains("server.properties", client.Login("test.client", "user.username", "admin", "user.password", "secret"));
                }
            }
        }

        [Fact]
        public void MalformedXmlGetsXmlExceptionAndTheConnectionGoesOn()
        {
            using (ServerProcess server = new ServerProcess())
            using (UipConnection client = server.Connect())
            {
                // The document stops after the events tag, so parsing fails.
                client.Send("<UIProtocol version=\"1.0\"><events>");
                string error = client.Receive();
                Assert.Contains("<model id=\"public.error\"", error);
                Assert.Contains("XmlException", error);

                // The same connection still accepts a login after the parse error.
                Assert.Contains("server.properties", client.Login("test.client"));

                // An event without id ends this connection, not the server.
                client.Send("<UIProtocol version=\"1.0\"><events><event/></events></UIProtocol>");
                Assert.Throws<IOException>(() => client.Receive());
                using (UipConnection other = server.Connect())
                {
                    Assert.Contains("server.properties", other.Login("test.client"));
                }
            }
        }
    }
}

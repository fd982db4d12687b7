using System;
using System.IO;
using System.Net.Sockets;
using ConsoleClient;
using UIProtocol.Client;
using UIProtocol.iOS.ClientCore.Renderer;
using UIProtocol.UiClientCore.Managers;
using UIProtocol.UiClientCore.Renderer;
using UiTv.Renderer;
using UiTv.Renderer.ModelManager;
using Xunit;

namespace UIProtocol.Tests
{
    /// <summary>
    /// The client core (007) against the started server, with the console example's renderer as
    /// the caller's part. Its settings.xml lies in the test's working folder, so these tests share
    /// the collection of the other tests that use the client device port.
    /// </summary>
    [Collection("ClientDevice")]
    public class ClientCoreTests
    {
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        internal static ServerProcess StartServer()
        {
            return new ServerProcess(prepare: dir =>
            {
                ServingTests.CopyDirectory(Path.Combine(Data, "client"), Path.Combine(dir, "Applications", "interfaces"));
                Directory.CreateDirectory(Path.Combine(dir, "Applications", "abstractInterfaces"));
                File.Copy(Path.Combine(Data, "generated.uipa.xml"), Path.Combine(dir, "Applications", "abstractInterfaces", "generated.uipa.xml"));
            });
        }

        /// <summary>
        /// A client manager whose settings.xml names the given XML port, with the console renderer.
        /// </summary>
        internal static ClientManager CreateClient(int xmlPort, TextWriter output, bool startEventServer = false)
        {
            File.WriteAllText("settings.xml", string.Format("<SettingsData><XmlServerPort>{0}</XmlServerPort></SettingsData>", xmlPort));
            ClientManager clientManager = new ClientManager(startEventServer);
            clientManager.Renderer = new ConsoleRenderer(clientManager, output);
            return clientManager;
        }

        [Fact]
        public void ConnectLogsInWithTheClientInfoAndTakesTheHttpPortAndAServerNotListeningThrows()
        {
            using (ServerProcess server = StartServer())
            using (ClientManager client = CreateClient(server.XmlPort, new StringWriter()))
            {
                client.Connect("client.test", "localhost", 640, 480, "0");
                Assert.Equal("127.0.0.1", client.ServerProperties.Address);
                Assert.Equal(server.HttpPort, client.ServerProperties.HttpPort);
                Assert.Equal("public.text public.button public.input.text public.input.number", client.ClientInfo.SupportedElements);

                // The server writes the connect data into igs.client.<class> when it generates an
                // interface for the client.
                client.InterfaceManager.GetInterface("demo.form", false);
                Model clientModel = client.ModelManager["igs.client.client.test"];
                Assert.Equal("640", clientModel["screen_width"]);
                Assert.Equal("480", clientModel["screen_height"]);
                Assert.Equal(client.ClientInfo.SupportedElements, clientModel["supported_elements"]);
            }
            using (ClientManager client = CreateClient(EventProtocolTests.FreePort(), new StringWriter()))
            {
                Assert.ThrowsAny<SocketException>(() => client.Connect("client.test", "127.0.0.1", 640, 480, "0"));
                Assert.Null(client.UiProtocolServerCommManager);
            }
        }
    
        [Fact]
        public void RootInterfaceIsTheApplicationRootBuiltIntoATreeWithNestedInterfacesAndAnUnknownRootIsNull()
        {
            using (ServerProcess server = StartServer())
            {
                StringWriter output = new StringWriter();
                using (ClientManager client = CreateClient(server.XmlPort, output))
                {
                    client.Connect("client.test", "127.0.0.1", 640, 480, "0");
                    Interface root = client.GetRootInterface();
                    Assert.Equal("client.root", root.Class);
                    root.Build(client.Renderer.ElementProvider);
                    client.Renderer.Render(root, "");

                    Container container = (Container)root.RootNode;
                    Assert.Equal("public.container", container.Class);
                    Assert.Equal("640", ((Property)root.Position.Properties["width"]).Value);
                    Assert.Equal("public.grid", container.Layout.Class);
                    Assert.Equal("3", ((Property)container.Layout.Properties["rows"]).Value);
                    Assert.Equal("#ffffff", ((Property)container.Style["background.color"]).Value);
                    Assert.Equal(3, container.Nodes.Count);

                    Element text = (Element)container.Nodes[0];
                    Assert.NotNull(text.ContentWidget);
                    Assert.Equal("client.data:title", ((Property)text.Properties["text"]).Key);

                    Element button = (Element)container.Nodes[1];
                    Assert.Equal("public.button", button.ContentWidget.Class);
                    Assert.Equal("40", ((Property)button.Position.Properties["y"]).Value);
                    Assert.Equal("12", ((Property)button.Style["font.size"]).Value);
                    Assert.Equal("OK", ((Property)button.Properties["text"]).Value);
                    Assert.Equal("ok.button", ((Property)button.Properties["info"]).Value);
                    Behavior behavior = (Behavior)button.Behaviors["action"];
                    Assert.Equal("client.ok", behavior.Action);
                    Assert.Equal("client.data:title", behavior.Properties[0].Key);

                    Element nested = (Element)container.Nodes[2];
                    Assert.Null(nested.ContentWidget);
                    Assert.Equal("client.nested", nested.ContentInterface.Class);
                    Assert.Equal("public.input.text", ((InterfaceNode)((Container)nested.ContentInterface.RootNode).Nodes[0]).Class);

                    Assert.Equal(string.Join(Environment.NewLine, "public.container", "  public.text \"Hello\"", "  public.button \"OK\"",
                        "  client.nested", "    public.container", "      public.input.text \"nested\"", ""), output.ToString());
                    Assert.Contains("<property name=\"widthAvailable\" value=\"300\" />", server.Output);
                }
                using (ClientManager client = CreateClient(server.XmlPort, output))
                {
                    client.Connect("client.unknown", "127.0.0.1", 640, 480, "0");
                    Assert.Null(client.GetRootInterface());
                }
            }
        }

        [Fact]
        public void ModelRequestReturnsTheServersModelAndModelKeysResolveToItsValues()
        {
            using (ServerProcess server = StartServer())
            using (ClientManager client = CreateClient(server.XmlPort, new StringWriter()))
            {
                client.Connect("client.test", "127.0.0.1", 640, 480, "0");
                Assert.False(client.ModelManager.Contains("client.data"));
                Model model = client.ModelManager["client.data"];
                Assert.Equal("Hello", model["title"]);
                Assert.Equal("Hello", client.ModelManager.ResolveModelKey("client.data:title"));
                Assert.Null(client.ModelManager.ResolveModelKey("client.data:none"));
                Assert.Equal("client.root", client.ModelManager["public.application"].GetValueAsModelItemCopy("root").Key);
            }
        }
    }
}

/*
 * Integration tests that start a real server process per test and point a client manager at its
 * XML port through a freshly written settings.xml. They cover connecting, building and printing
 * the root interface, model requests and pushed updates, behaviours reaching server handlers,
 * reloading a changed interface file, the client's device port, and window resize. Helpers connect
 * and render, send events from name/value pairs, and search a container tree. Because updates
 * arrive on other threads, tests poll with server.WaitFor instead of asserting at once.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using EventProtocolCommunicator;
using ConsoleClient;
using UIProtocol.Client;
using UIProtocol.iOS.ClientCore.Renderer;
using UIProtocol.UiClientCore.Managers;
using UIProtocol.UiClientCore.Renderer;
using UiTv.Renderer;
using UiTv.Renderer.ModelManager;
using Property = UiTv.Renderer.Property;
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
        /// <summary>
        /// Test data lies next to the test binaries; StartServer copies from here into each
        /// server's working folder.
        /// </summary>
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        /// <summary>
        /// A server with the client test interfaces, models and handlers, the abstract interface
        /// and the test package.
        /// </summary>
        internal static ServerProcess StartServer()
        {
            // The prepare callback fills the working folder before the server starts. It copies
            // interfaces and handlers under Applications, the abstract interface under
            // abstractInterfaces, and the package folder zipped as test.uipapp.
            return new ServerProcess(prepare: dir =>
            {
                ServingTests.CopyDirectory(Path.Combine(Data, "client", "interfaces"), Path.Combine(dir, "Applications", "interfaces"));
                ServingTests.CopyDirectory(Path.Combine(Data, "client", "handlers"), Path.Combine(dir, "Applications", "handlers"));
                Directory.CreateDirectory(Path.Combine(dir, "Applications", "abstractInterfaces"));
                File.Copy(Path.Combine(Data, "generated.uipa.xml"), Path.Combine(dir, "Applications", "abstractInterfaces", "generated.uipa.xml"));
                // The package ships zipped; the reload test later finds its extracted interface
                // file under the server's temp folder.
                ZipFile.CreateFromDirectory(Path.Combine(Data, "package"), Path.Combine(dir, "Applications", "test.uipapp"));
            });
        }

        /// <summary>
        /// A client manager whose settings.xml names the given XML port, with the console renderer.
        /// </summary>
        internal static ClientManager CreateClient(int xmlPort, TextWriter output, bool startEventServer = false)
        {
            // This is written before the client manager is created, so the client uses this
            // server's XML port.
            File.WriteAllText("settings.xml", string.Format("<SettingsData><XmlServerPort>{0}</XmlServerPort></SettingsData>", xmlPort));
            ClientManager clientManager = new ClientManager(startEventServer);
            // The renderer writes to the same writer the test later reads to check what was
            // printed.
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
                // The address given as localhost comes back as the resolved IPv4 address, and the
                // HTTP port is the one the server reports.
                Assert.Equal("127.0.0.1", client.ServerProperties.Address);
                Assert.Equal(server.HttpPort, client.ServerProperties.HttpPort);
                // The console renderer's four widget classes, joined by spaces in its array order.
                Assert.Equal("public.text public.button public.input.text public.input.number", client.ClientInfo.SupportedElements);

                // The server writes the connect data into igs.client.<class> when it generates an
                // interface for the client.
                client.InterfaceManager.GetInterface("demo.form", false);
                Model clientModel = client.ModelManager["igs.client.client.test"];
                // Model values read back as text: the ints 640 and 480 passed to Connect appear as
                // "640" and "480".
                Assert.Equal("640", clientModel["screen_width"]);
                Assert.Equal("480", clientModel["screen_height"]);
                Assert.Equal(client.ClientInfo.SupportedElements, clientModel["supported_elements"]);
            }
            // A free port has nothing listening on it.
            using (ClientManager client = CreateClient(EventProtocolTests.FreePort(), new StringWriter()))
            {
                Assert.ThrowsAny<SocketException>(() => client.Connect("client.test", "127.0.0.1", 640, 480, "0"));
                // A failed Connect leaves no communication manager set.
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
                    // This is the root named for client.test by the server's application model,
                    // which the model test reads as public.application's root key.
                    Assert.Equal("client.root", root.Class);
                    // Build asks the element provider for a widget per element; Render then prints
                    // the tree into output.
                    root.Build(client.Renderer.ElementProvider);
                    client.Renderer.Render(root, "");

                    Container container = (Container)root.RootNode;
                    Assert.Equal("public.container", container.Class);
                    Assert.Equal("640", ((Property)root.Position.Properties["width"]).Value);
                    Assert.Equal("public.grid", container.Layout.Class);
                    Assert.Equal("3", ((Property)container.Layout.Properties["rows"]).Value);
                    Assert.Equal("#ffffff", ((Property)container.Style["background.color"]).Value);
                    // The four children are a text, a button, an element bound only by key, and an
                    // element holding a nested interface.
                    Assert.Equal(4, container.Nodes.Count);

                    Element text = (Element)container.Nodes[0];
                    // A widget exists because public.text is one of the console renderer's
                    // classes; GetWidget gives null for any other class.
                    Assert.NotNull(text.ContentWidget);
                    // The key stays on the property as "model:item"; the printed "Hello" comes
                    // from resolving it when the text is printed.
                    Assert.Equal("client.data:title", ((Property)text.Properties["text"]).Key);

                    Element button = (Element)container.Nodes[1];
                    Assert.Equal("public.button", button.ContentWidget.Class);
                    Assert.Equal("40", ((Property)button.Position.Properties["y"]).Value);
                    Assert.Equal("12", ((Property)button.Style["font.size"]).Value);
                    Assert.Equal("OK", ((Property)button.Properties["text"]).Value);
                    Assert.Equal("ok.button", ((Property)button.Properties["info"]).Value);
                    Behavior behavior = (Behavior)button.Behaviors["action"];
                    Assert.Equal("client.ok", behavior.Action);
                    // The behaviour's first property carries a model key rather than a literal
                    // value, which is resolved when the behaviour fires.
                    Assert.Equal("client.data:title", behavior.Properties[0].Key);

                    Element bound = (Element)container.Nodes[2];
                    Assert.Equal("client.data:title", ((Property)bound.Properties["title"]).Key);

                    Element nested = (Element)container.Nodes[3];
                    // An element whose class names an interface gets no widget and holds that
                    // interface as its content instead.
                    Assert.Null(nested.ContentWidget);
                    Assert.Equal("client.nested", nested.ContentInterface.Class);
                    Assert.Equal("public.input.text", ((InterfaceNode)((Container)nested.ContentInterface.RootNode).Nodes[0]).Class);

                    // Each level adds two spaces. The nested interface prints at its element's
                    // child indent ("      interface client.nested"), with its nodes two spaces
                    // deeper. The bound element shows no text because it has a title property, not
                    // a text property.
                    Assert.Equal(string.Join(Environment.NewLine, "interface client.root", "  public.container", "    public.text \"Hello\"",
                        "    public.button \"OK\"", "    public.text", "    client.nested", "      interface client.nested", "        public.container",
                        "          public.input.text \"nested\"", ""), output.ToString());
                    // The server's output must contain this property element, showing the exchange
                    // carried an available width of 300.
                    Assert.Contains("<property name=\"widthAvailable\" value=\"300\" />", server.Output);
                }
                // A second client on the same server, writing to the same output.
                using (ClientManager client = CreateClient(server.XmlPort, output))
                {
                    client.Connect("client.unknown", "127.0.0.1", 640, 480, "0");
                    // A client class with no root interface yields null rather than throwing.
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
                // The model is not held until asked for; the indexer below then obtains it from
                // the server.
                Assert.False(client.ModelManager.Contains("client.data"));
                Model model = client.ModelManager["client.data"];
                Assert.Equal("Hello", model["title"]);
                Assert.Equal("Hello", client.ModelManager.ResolveModelKey("client.data:title"));
                // A missing item resolves to null rather than throwing.
                Assert.Null(client.ModelManager.ResolveModelKey("client.data:none"));
                // The copy keeps the item's key, which here is the root interface class.
                Assert.Equal("client.root", client.ModelManager["public.application"].GetValueAsModelItemCopy("root").Key);
                // The two-argument indexer reads one item of a model: root_interface of the
                // igs.client model for client.pair.
                Assert.Equal("client.pair", client.ModelManager["igs.client.client.pair", "root_interface"]);
            }
        }

        /// <summary>
        /// The caller's client class must have a root interface; a null root would throw
        /// NullReferenceException at Build.
        /// </summary>
        private static Interface ConnectAndRender(ClientManager client, string clientClass)
        {
            client.Connect(clientClass, "127.0.0.1", 640, 480, "0");
            Interface root = client.GetRootInterface();
            root.Build(client.Renderer.ElementProvider);
            client.Renderer.Render(root, "");
            return root;
        }

        private static void Send(ClientManager client, string eventId, params string[] namesAndValues)
        {
            List<KeyValuePair<string, string>> properties = new List<KeyValuePair<string, string>>();
            // Names and values are read in pairs, so namesAndValues must have even length, or the
            // last name throws IndexOutOfRangeException.
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                properties.Add(new KeyValuePair<string, string>(namesAndValues[i], namesAndValues[i + 1]));
            }
            client.UIEventManager.Send(eventId, properties);
        }

        [Fact]
        public void PushedModelUpdatesChangeTheModelReachBoundElementsAndCompleteAndInvalidateApply()
        {
            using (ServerProcess server = StartServer())
            {
                StringWriter output = new StringWriter();
                using (ClientManager client = CreateClient(server.XmlPort, output))
                {
                    Interface root = ConnectAndRender(client, "client.test");
                    Element bound = (Element)((Container)root.RootNode).Nodes[2];
                    List<string> changed = new List<string>();
                    // These handlers run on the client's receiving thread, so each list is locked
                    // on both sides.
                    client.ModelManager.PropertyChanged += (sender, e) => { lock (changed) changed.Add(e.PropertyName); };
                    List<NotifyCollectionChangedAction> collection = new List<NotifyCollectionChangedAction>();
                    client.ModelManager.CollectionChanged += (sender, e) => { lock (collection) collection.Add(e.Action); };

                    Send(client, "client.update", "model", "client.data", "name", "subtitle", "value", "Sub", "type", "partial");
                    // The partial update adds subtitle and leaves title in place, as the next
                    // assertion checks.
                    server.WaitFor(() => client.ModelManager["client.data"]["subtitle"] == "Sub", "the partial update");
                    server.WaitFor(() => { lock (collection) return collection.Contains(NotifyCollectionChangedAction.Replace); }, "the collection change");
                    Assert.Equal("Hello", client.ModelManager["client.data"]["title"]);
                    // One "Model" for the one item, though the model has been updated before.
                    lock (changed) Assert.Single(changed, "Model");
                    // Item-level changes are reported as Model[model][item].
                    lock (changed) Assert.Contains("Model[client.data][subtitle]", changed);
                    // The bound element gains a subtitle property keyed to the new item, so an
                    // element bound to a model follows items added after it was built.
                    Assert.Equal("client.data:subtitle", ((Property)bound.Properties["subtitle"]).Key);

                    Send(client, "client.update", "model", "client.data", "name", "only", "value", "1", "type", "complete");
                    server.WaitFor(() => client.ModelManager["client.data"]["only"] == "1", "the complete update");
                    // A complete update replaces the whole model, so only the one item sent
                    // remains.
                    Assert.Single(client.ModelManager["client.data"].Values);

                    Send(client, "client.update", "model", "public.welnetec", "name", "working", "value", "true", "type", "partial");
                    // The working item drives the renderer's working overlay; the bool prints as
                    // True.
                    server.WaitFor(() => output.ToString().Contains("working: True"), "the working overlay");

                    // Invalidating another model leaves the bound element's properties.
                    Send(client, "client.update", "model", "public.welnetec", "name", "working", "value", "", "type", "invalidate");
                    // Invalidation removes the model from the manager.
                    server.WaitFor(() => !client.ModelManager.Contains("public.welnetec"), "the other invalidation");
                    Assert.True(bound.Properties.ContainsKey("subtitle"));

                    Send(client, "client.update", "model", "client.data", "name", "only", "value", "", "type", "invalidate");
                    server.WaitFor(() => !client.ModelManager.Contains("client.data"), "the invalidation");
                    // Once the model is invalidated, keys into it resolve to null.
                    Assert.Null(client.ModelManager.ResolveModelKey("client.data:title"));

                    // The root built again binds its element to no model; the old, disposed element
                    // no longer follows the model.
                    Send(client, "public.window.resize", "root", "client.root", "width", "800", "height", "600");
                    // The rebuilt text element finds nothing to resolve, so it prints empty quotes
                    // at the four-space child indent.
                    server.WaitFor(() => output.ToString().Contains("    public.text \"\""), "the root rendered again");
                    Send(client, "client.update", "model", "client.data", "name", "later", "value", "L", "type", "partial");
                    server.WaitFor(() => { lock (changed) return changed.Contains("Model[client.data][later]"); }, "the later update");
                    // The old element, replaced by the rebuild, gets no property for an item added
                    // later, although the model change itself was seen.
                    Assert.False(bound.Properties.ContainsKey("later"));
                }
            }
        }

        [Fact]
        public void BehaviourSendsItsEventWithResolvedPropertiesAndTheHandlersReplyLandsInTheModel()
        {
            using (ServerProcess server = StartServer())
            using (ClientManager client = CreateClient(server.XmlPort, new StringWriter()))
            {
                Element button = (Element)((Container)ConnectAndRender(client, "client.test").RootNode).Nodes[1];
                // This fires the button's behaviour directly, as a press would; its model-keyed
                // property is resolved before the event is sent.
                SupportMethods.ManageInternalBehaviour((Behavior)button.Behaviors["action"], button.ContentWidget, client);
                server.WaitFor(() => client.ModelManager.Contains("client.reply"), "the handler's reply");
                // The expected text is composed by the test handler on the server from the event
                // it received, and is compared as a whole.
                Assert.Equal("public.button Hello MODEL_FAIL", client.ModelManager["client.reply"]["text"]);
            }
        }

        [Fact]
        public void ChangedInterfaceFileIsBuiltAndRenderedInPlaceOfTheOldOne()
        {
            using (ServerProcess server = StartServer())
            {
                StringWriter output = new StringWriter();
                using (ClientManager client = CreateClient(server.XmlPort, output))
                {
                    Interface old = ConnectAndRender(client, "client.package");
                    Assert.Equal("test.package", old.Class);

                    // The server extracts the package under its temp folder; editing the extracted
                    // file makes the server send the interface again.
                    string extracted = Directory.GetFiles(Path.Combine(server.WorkingDirectory, "temp"), "test.package.uip.xml", SearchOption.AllDirectories)[0];
                    File.WriteAllText(extracted, File.ReadAllText(extracted).Replace("Packaged", "Reloaded"));

                    // This polls until the manager's entry for the class is a different object
                    // from the first interface.
                    server.WaitFor(() => client.InterfaceManager.Interfaces["test.package"] != old, "the new interface");
                    Interface updated = (Interface)client.InterfaceManager.Interfaces["test.package"];
                    // The new interface is rendered with the first render's arguments, the empty
                    // indent, which ConsoleRenderer.Render stores in RenderArgs.
                    Assert.Equal("", updated.RenderArgs);
                    Assert.Equal("Reloaded", ((Property)((InterfaceNode)((Container)updated.RootNode).Nodes[0]).Properties["text"]).Value);
                    // The assertion is EndsWith because output still holds the first print; the
                    // last lines are the second print.
                    Assert.EndsWith(string.Join(Environment.NewLine, "interface test.package", "  unknown", "    public.button \"Reloaded\"", ""), output.ToString());
                }
            }
        }

        [Fact]
        public void DevicePortAnswersTheGeneratorsSizeRequestsAndTheElementListThroughTheRenderer()
        {
            using (ServerProcess server = StartServer())
            using (ClientManager client = CreateClient(server.XmlPort, new StringWriter(), true))
            {
                // The generator reads the shipped igs.client model of this class.
                client.Connect("cz.brabevo.uip.client.wpf.desktop", "127.0.0.1", 640, 480, "0");
                Interface generated = client.InterfaceManager.GetInterface("demo.form", false);
                generated.Build(client.Renderer.ElementProvider);
                Element input = FindElement((Container)generated.RootNode, "public.input.text");
                // The generator asks for "mmmmmmmmmmmmmmmm": 16 characters at 8 px, and adds 5 px to the height.
                Assert.Equal("128", ((Property)input.Position.Properties["width"]).Value);
                // The renderer answers 20 px when no height is asked, and 20 plus the generator's
                // 5 gives 25.
                Assert.Equal("25", ((Property)input.Position.Properties["height"]).Value);

                // A class the renderer does not render gets an empty reply, read as none.
                UIPEvent render = new UIPEvent("public.element.render");
                render.AddProperty("element.class", "public.unknown");
                // Port 6789 is the client's device port, started by the true flag. For an unknown
                // class RenderElementBitmap returns null, and the empty reply reads as null.
                Assert.Null(new EventProtocolClient("127.0.0.1", 6789).SendEvent(render));

                // The element list comes from the renderer's GetAvailableElements, the same text
                // sent at connect.
                UIPEvent list = new EventProtocolClient("127.0.0.1", 6789).SendEvent(new UIPEvent("public.element.list"));
                Assert.Equal("public.element.list.response", list.Id);
                Assert.Equal(client.ClientInfo.SupportedElements, ((EventProtocolCommunicator.Property)list.Properties["elementList"]).Value);
            }
        }

        [Fact]
        public void WindowResizeRendersTheRootAgainWithTheChildrenOfAllItsContainersAndTheNextGenerationUsesTheNewSize()
        {
            using (ServerProcess server = StartServer())
            {
                // This writer can be made to throw, to check that a failing render does not leave
                // the model manager locked.
                FailingWriter output = new FailingWriter();
                using (ClientManager client = CreateClient(server.XmlPort, output))
                {
                    ConnectAndRender(client, "client.pair");
                    // Each container's children print under it, two spaces deeper; the root node
                    // prints its class as unknown.
                    string rendered = string.Join(Environment.NewLine, "interface client.pair", "  unknown", "    public.container",
                        "      public.text \"Left\"", "    public.container", "      public.button \"Right\"", "");
                    Assert.Equal(rendered, output.ToString());

                    Send(client, "public.window.resize", "root", "client.pair", "width", "800", "height", "600");
                    // Output only grows, so reaching twice the first print's length means the
                    // second print has been written.
                    server.WaitFor(() => output.ToString().Length >= 2 * rendered.Length, "the root rendered again");
                    Assert.Equal(rendered + rendered, output.ToString());

                    // Requesting an interface makes the server generate again, which stores the
                    // resized screen in the client's igs.client model.
                    client.InterfaceManager.GetInterface("demo.form", false);
                    Assert.Equal("800", client.ModelManager["igs.client.client.pair"]["screen_width"]);
                    Assert.Equal("600", client.ModelManager["igs.client.client.pair"]["screen_height"]);

                    // A render that fails releases the model manager's lock.
                    output.Fail = true;
                    Send(client, "public.window.resize", "root", "client.pair", "width", "640", "height", "480");
                    server.WaitFor(() => output.Failed, "the failed render");
                    // Monitor.TryEnter from the test thread succeeds only if no other thread still
                    // holds the manager, so the render thread must have released it after the
                    // exception.
                    Assert.True(Monitor.TryEnter(client.ModelManager, 5000));
                    // The lock is released at once, so the client's own threads can take it again.
                    Monitor.Exit(client.ModelManager);
                }
            }
        }

        /// <summary>
        /// Console output that fails once Fail is set.
        /// </summary>
        private sealed class FailingWriter : StringWriter
        {
            /// <summary>
            /// These are volatile because the test thread sets Fail and reads Failed while the
            /// rendering thread does the reverse.
            /// </summary>
            public volatile bool Fail, Failed;

            /// <summary>
            /// Only this two-argument overload is overridden; it is the one ConsoleRenderer.Render
            /// uses for its "interface" line, so a failing render stops at its first line.
            /// </summary>
            public override void WriteLine(string format, object arg0, object arg1)
            {
                if (Fail)
                {
                    Failed = true;
                    throw new IOException("The output is closed");
                }
                base.WriteLine(format, arg0, arg1);
            }
        }

        [Fact]
        public void SupportMethodsKeepTheLiteralForAKeyWithoutAColonOrAModelNotHeld()
        {
            using (ClientManager client = CreateClient(EventProtocolTests.FreePort(), new StringWriter()))
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml("<container><property name=\"text\" value=\"Hi\" key=\"title\"/><element class=\"public.text\">" +
                    "<property name=\"text\" value=\"Hi\" key=\"title\"/><property name=\"other\" value=\"Yo\" key=\"client.data:title\"/></element></container>");
                // The container is built straight from XML without connecting; the free port in
                // settings.xml means no server is reached.
                Container container = new Container(document.DocumentElement, client.InterfaceManager, client.Renderer.ElementProvider);
                Element element = (Element)container.Nodes[0];
                // A key without a colon names no model, so the literal value is returned.
                Assert.Equal("Hi", SupportMethods.GetProperty("text", element, client.ModelManager));
                Assert.Equal("Hi", SupportMethods.GetContainerProperty("text", container, client.ModelManager));
                // For a key without a colon, the model part is the empty string.
                Assert.Equal("", SupportMethods.GetPropertyModel((Property)element.Properties["text"]));
                // A key into a model the client does not hold also falls back to the literal
                // value.
                Assert.Equal("Yo", SupportMethods.GetProperty("other", element, client.ModelManager));
            }
        }

        /// <summary>
        /// A depth-first search in node order that returns the first element of the class, or null
        /// when there is none.
        /// </summary>
        private static Element FindElement(Container container, string elementClass)
        {
            foreach (InterfaceNode node in container.Nodes)
            {
                Element element = node as Element;
                if (element != null && element.Class == elementClass) return element;
                // Only containers are descended, so an element is returned without searching
                // anything nested in it.
                Element found = node is Container ? FindElement((Container)node, elementClass) : null;
                if (found != null) return found;
            }
            return null;
        }
    }
}

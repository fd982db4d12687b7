/*
 * Tests run a server process whose working folder is filled by a delegate from Install, connect a
 * client to it, log in, send events and check substrings of the XML that comes back. Install picks
 * each file's target subfolder by its extension, so handler scripts, the example DLL and model
 * data land in different places. Update pairs a send with a read for a model update. One test
 * drives the interface builders directly with no server. The persistence test starts a second
 * server on the first one's working directory to check what the first left on disk.
 */
using System;
using System.IO;
using ICSharpEventHandler.Interfaces;
using UIProtocolServer.UIEventHandling;
using Xunit;

namespace UIProtocol.Tests
{
    /// <summary>
    /// Handlers run in the started server: files from Handlers/ (and the example handler DLL) are
    /// put under Applications/ of its working folder, and a client talks to it over TCP.
    /// </summary>
    [Collection("ClientDevice")]
    public class EventHandlerTests
    {
        /// <summary>
        /// The copying is deferred: the returned delegate does it only when invoked with a target
        /// folder. For example "echo.value.js" comes from BaseDirectory/Handlers and goes to
        /// dir/Applications/handlers/echo.value.js. File.Copy does not overwrite, so a name given
        /// twice throws.
        /// </summary>
        private static Action<string> Install(params string[] files)
        {
            return dir =>
            {
                foreach (string file in files)
                {
                    string folder = file.EndsWith(".xml") ? "Applications/interfaces/data" : "Applications/handlers";
                    // A .dll is taken from the test output folder itself; scripts and XML come
                    // from its Handlers subfolder.
                    string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file.EndsWith(".dll") ? "" : "Handlers", file);
                    // CreateDirectory does nothing if the folder exists, so several files can
                    // share a target folder.
                    Directory.CreateDirectory(Path.Combine(dir, folder));
                    File.Copy(source, Path.Combine(dir, folder, file));
                }
            };
        }

        /// <summary>
        /// namesAndValues alternates property names and values, such as "value", "Hi"; with none,
        /// the event is sent without properties.
        /// </summary>
        private static string Update(UipConnection client, string eventId, params string[] namesAndValues)
        {
            client.Send(UipConnection.Event(eventId, namesAndValues));
            return client.ReceiveContaining("update=");
        }

        [Fact]
        public void CSharpHandlerDllUpdatesTheClientModel()
        {
            using (ServerProcess server = new ServerProcess(Install("ExampleHandler.uip.dll")))
            using (UipConnection client = server.Connect())
            {
                client.Login("demo.client");
                string update = Update(client, "example.hello", "value", "Hi");
                // The handler's reply must arrive as a partial update of model "example" carrying
                // the sent value as its text item.
                Assert.Contains("<model id=\"example\" update=\"partial\">", update);
                Assert.Contains("name=\"text\" value=\"Hi\"", update);
            }
        }

        [Fact]
        public void JavaScriptHandlerGetsEventPropertiesAndDefaultForAnAbsentOne()
        {
            using (ServerProcess server = new ServerProcess(Install("echo.value.js")))
            using (UipConnection client = server.Connect())
            {
                client.Login("demo.client");
                Assert.Contains("name=\"value\" value=\"Hi\"", Update(client, "echo.value", "value", "Hi"));
                // No value property is sent here, so the expected "absent" is the handler's own
                // default.
                Assert.Contains("name=\"value\" value=\"absent\"", Update(client, "echo.value"));
            }
        }

        [Fact]
        public void ModelUpdateRunsItsHandlerAndInitHandlerRunsAtStart()
        {
            using (ServerProcess server = new ServerProcess(Install("set.model.js", "m.item.js", "init.boot.js")))
            {
                // Connecting only after the init handler's output line appears shows it ran at
                // server start, before any client existed.
                server.WaitFor(() => server.Output.Contains("init.boot done"), "the init handler");
                using (UipConnection client = server.Connect())
                {
                    client.Login("demo.client");
                    // Model "boot" is only asked for, never set by the client, so its ready=yes
                    // must come from the init handler.
                    client.Send(UipConnection.Event("public.request.model", "id", "boot"));
                    Assert.Contains("name=\"ready\" value=\"yes\"", client.ReceiveContaining("\"boot\""));

                    client.Send(UipConnection.Event("set.model", "name", "item", "value", "v1"));
                    // The "seen" model must hold the item name and value joined by "=", reported
                    // after the set.model event changed item.
                    Assert.Contains("value=\"item=v1\"", client.ReceiveContaining("\"seen\""));
                }
            }
        }

        [Fact]
        public void ModelUpdateOfAnIndexedOrDeeperItemFallsBackToTheShorterHandlerName()
        {
            using (ServerProcess server = new ServerProcess(Install("set.model.js", "m.item.js")))
            using (UipConnection client = server.Connect())
            {
                client.Login("demo.client");
                // Only a handler for "item" is installed, so both an indexed path and a slash path
                // must fall back to it while the full name still reaches it.
                client.Send(UipConnection.Event("set.model", "name", "item[2].x", "value", "v2"));
                Assert.Contains("value=\"item[2].x=v2\"", client.ReceiveContaining("\"seen\""));
                client.Send(UipConnection.Event("set.model", "name", "item/sub", "value", "v3"));
                Assert.Contains("value=\"item/sub=v3\"", client.ReceiveContaining("\"seen\""));
            }
        }

        [Fact]
        public void InterfaceBuilderSendsTheBuiltInterfaceToTheClient()
        {
            using (ServerProcess server = new ServerProcess(Install("build.ui.js")))
            using (UipConnection client = server.Connect())
            {
                client.Login("demo.client");
                client.Send(UipConnection.Event("build.ui"));
                // The checks are substring checks, so they prove each piece is present but not how
                // the pieces nest or in what order.
                string ui = client.ReceiveContaining("<interfaces>");
                Assert.Contains("<interface class=\"demo.built\">", ui);
                Assert.Contains("<layout class=\"public.grid\">", ui);
                Assert.Contains("<property name=\"rows\" value=\"2\" />", ui);
                Assert.Contains("<layout class=\"public.absolute\" />", ui);
                Assert.Contains("<property name=\"spread.x\" value=\"1\" />", ui);
                Assert.Contains("<element id=\"ok\" class=\"public.button\">", ui);
                Assert.Contains("<behavior trigger=\"action\" action=\"demo.ok\" />", ui);
                Assert.Contains("<property name=\"text\" value=\"Hello\" />", ui);
                // Unlike the value properties above, this one carries a key reference instead of a
                // literal text.
                Assert.Contains("<property name=\"text\" key=\"demo:status\" />", ui);
                Assert.Contains("<property name=\"font.color\" value=\"#ff0000\" />", ui);
            }
        }

        [Fact]
        public void BuildersLoadedFromXmlAddUnderItsInterface()
        {
            const string xml = "<UIProtocol version=\"1.0\"><interfaces><interface class=\"demo.loaded\" /></interfaces></UIProtocol>";
            // The concrete builder's introduceContainer takes an id and a class; the abstract one
            // takes only a class.
            IBuilder[] builders = { new BuildersFactory().createInterfaceBuilder(), new BuildersFactory().createAbstractInterfaceBuilder() };
            ((IInterfaceBuilder)builders[0]).initializeInterfaceFromXml(xml, null, null);
            ((IInterfaceBuilder)builders[0]).introduceContainer("added", "public.container");
            ((IAbstractInterfaceBuilder)builders[1]).initializeInterfaceFromXml(xml, null, null);
            ((IAbstractInterfaceBuilder)builders[1]).introduceContainer("public.container");
            foreach (IBuilder builder in builders)
            {
                // The XPath needs the new container to sit directly in the interface loaded from
                // xml, not in a new interface.
                Assert.NotNull(builder.GetRootElement().SelectSingleNode("interfaces/interface[@class='demo.loaded']/container[@class='public.container']"));
            }
        }

        [Fact]
        public void AbstractBuilderSentToTheClientGetsTheGeneratedRootInterface()
        {
            using (ServerProcess server = new ServerProcess(Install("build.abstract.js", "igs.models.xml")))
            using (UipConnection client = server.Connect())
            {
                client.Login("demo.client", "protocol.elements", "public.text public.container");
                client.Send(UipConnection.Event("public.request.model", "id", "public.application"));
                // Before anything is built, the application model already refers to demo.root by
                // key.
                Assert.Contains("key=\"demo.root\"", client.ReceiveContaining("public.application"));

                client.Send(UipConnection.Event("build.abstract", "class", "demo.root", "text", "Generated"));
                string ui = client.ReceiveContaining("<interfaces>");
                Assert.Contains("<interface class=\"demo.root\">", ui);
                Assert.Contains("<property name=\"text\" value=\"Generated\" />", ui);
            }
        }

        [Fact]
        public void AbstractBuilderSentToTheServerIsGeneratedOnRequest()
        {
            using (ServerProcess server = new ServerProcess(Install("build.abstract.js", "igs.models.xml")))
            using (UipConnection client = server.Connect())
            {
                client.Login("demo.client", "protocol.elements", "public.text public.container");
                // The extra "to"/"server" pair is the only difference from the previous test's
                // build event; the interface then has to be asked for explicitly.
                client.Send(UipConnection.Event("build.abstract", "class", "demo.added", "text", "Added", "to", "server"));
                client.Send(UipConnection.Event("public.request.interface", "class", "demo.added"));
                Assert.Contains("<interface class=\"demo.added\">", client.ReceiveContaining("<interfaces>"));
            }
        }

        [Fact]
        public void PersistentUpdatesAreSavedAndServedAfterRestart()
        {
            // Declared outside the first using so the restarted server can reuse the same folder.
            string dir;
            using (ServerProcess server = new ServerProcess(Install("save.values.js")))
            {
                dir = server.WorkingDirectory;
                using (UipConnection client = server.Connect())
                {
                    client.Login("demo.client");
                    client.Send(UipConnection.Event("save.values", "value", "kept"));
                    Assert.Contains("update=\"persistent\"", client.ReceiveContaining("\"saved.client\""));
                }
                // The server-side model is checked as a file in the data folder while the first
                // server still runs.
                Assert.True(File.Exists(Path.Combine(dir, "Applications/interfaces/data/saved.server.xml")));
                // Stopped before the restart so the second process is the only one on that folder.
                server.Stop();
                // No Install here: the restarted server sees only what the first run wrote.
                using (ServerProcess restarted = new ServerProcess(workingDirectory: dir))
                using (UipConnection client = restarted.Connect())
                {
                    client.Login("demo.client");
                    // Both ids must serve the saved value after the restart, one stored by the
                    // server and the other marked persistent for the client.
                    foreach (string id in new[] { "saved.server", "saved.client" })
                    {
                        client.Send(UipConnection.Event("public.request.model", "id", id));
                        Assert.Contains("name=\"value\" value=\"kept\"", client.ReceiveContaining("\"" + id + "\""));
                    }
                }
            }
        }

        [Fact]
        public void DisconnectHandlerRunsWhenAClientClosesOrItsConnectionBreaks()
        {
            using (ServerProcess server = new ServerProcess(Install("public.client.disconnected.js")))
            using (UipConnection watcher = server.Connect())
            {
                watcher.Login("watcher");
                using (UipConnection closer = server.Connect())
                {
                    // Leaving this using closes the closer's connection normally.
                    closer.Login("closer");
                }
                Assert.Contains("value=\"closer\"", watcher.ReceiveContaining("\"clients\""));

                // Not wrapped in using, so its connection ends through Break rather than a normal
                // close.
                UipConnection breaker = server.Connect();
                breaker.Login("breaker");
                breaker.Break();
                Assert.Contains("value=\"breaker\"", watcher.ReceiveContaining("\"clients\""));
            }
        }
    }
}

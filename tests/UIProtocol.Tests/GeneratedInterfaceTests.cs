/*
 * Runs each fact against a real server process, with an event server on port 6789 playing the
 * client device. Run opens the device first, starts the server with two abstract interface
 * definitions copied in, logs a client in with a supported element list and a 640 by 480 screen,
 * and then hands the connection to the test body. The device's RenderHandler answers the server's
 * measurement requests with a width and height, or with whatever reply the test passes in.
 * RequestInterface sends an interface request and returns the first interface element of the
 * answer. Position turns a node's position values into four integers, which the assertions read as
 * x, y, width and height.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using EventProtocolCommunicator;
using EventProtocolCommunicator.EventHandlingAPI;
using EventProtocolCommunicator.EventHandlingObjects;
using Xunit;

namespace UIProtocol.Tests
{
    /// <summary>
    /// The server generates concrete interfaces from abstract ones and measures widgets on the
    /// client device (port 6789), which these tests play with the project's own 001 classes.
    /// </summary>
    [Collection("ClientDevice")]
    public class GeneratedInterfaceTests
    {
        /// <summary>
        /// Answers public.element.render requests from the server through Reply, which by default
        /// gives every element 80 by 20; a test can swap Reply to vary sizes, send an empty answer
        /// or send an error.
        /// </summary>
        private class RenderHandler : IEventHandler
        {
            public Func<Event, string> Reply = e => Size("80", "20");

            public string getId()
            {
                return "public.element.render";
            }

            public string handleEvent(Event @event)
            {
                return Reply(@event);
            }
        }

        /// <summary>
        /// Builds a render event with width and height as strings and returns its concrete text,
        /// the form in which the device sends back a measurement.
        /// </summary>
        private static string Size(string width, string height)
        {
            UIPEvent reply = new UIPEvent("public.element.render");
            reply.AddProperty("width", width);
            reply.AddProperty("height", height);
            return reply.GetConcreteContent();
        }

        /// <summary>
        /// An error event sent as the device's answer in place of a size, so a test can check that
        /// generation still succeeds without a measurement.
        /// </summary>
        private static readonly string NotSupported = new UIPEvent("public.error.notSupported").GetConcreteContent();

        /// <summary>
        /// The using blocks nest in this order so the device is listening before the server starts,
        /// and they dispose in reverse: client first, then the server, then the device.
        /// </summary>
        internal static void Run(string elements, Action<UipConnection> job, Func<Event, string> reply = null,
            string clientClass = "cz.brabevo.uip.client.wpf.desktop")
        {
            EventManager manager = new EventManager();
            RenderHandler handler = new RenderHandler();
            // A null reply keeps the handler's default 80 by 20 answer.
            handler.Reply = reply ?? handler.Reply;
            manager.RegisterEventHandler(handler);
            using (EventProtocolServer device = new EventProtocolServer(6789, manager))
            using (ServerProcess server = new ServerProcess(prepare: dir =>
            {
                // These copies happen inside prepare, which runs before the server process is
                // launched, so the server finds both definitions at start.
                Directory.CreateDirectory(Path.Combine(dir, "Applications", "abstractInterfaces"));
                foreach (string file in new[] { "generated.uipa.xml", "generator.uipa.xml" })
                {
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", file),
                        Path.Combine(dir, "Applications", "abstractInterfaces", file));
                }
            }))
            using (UipConnection client = server.Connect())
            {
                // The element list is one space-separated string; the first fact checks that a
                // root requested with no available size takes exactly this 640 by 480 screen.
                client.Login(clientClass, "protocol.elements", elements,
                    "device.screen.width", "640", "device.screen.height", "480");
                job(client);
            }
        }

        /// <summary>
        /// Returns the generated interface, or null when the server answers with an error.
        /// </summary>
        internal static XmlElement RequestInterface(UipConnection client, params string[] properties)
        {
            client.Send(UipConnection.Event("public.request.interface", properties));
            string message;
            // Skips any other messages until one holds an interfaces list or a public.error event;
            // if neither arrives, the connection's 60 s receive timeout ends the wait with an
            // exception.
            do
            {
                message = client.Receive();
            }
            while (!message.Contains("<interfaces>") && !message.Contains("\"public.error\""));
            XmlDocument document = new XmlDocument();
            document.LoadXml(message);
            // An error reply has no interface element, so this returns null.
            return (XmlElement)document.SelectSingleNode("//interface");
        }

        internal static int[] Position(XmlNode node)
        {
            // For example, a values attribute of "0,0,640,480" gives {0, 0, 640, 480}; a node
            // without a position/properties child throws.
            return node.SelectSingleNode("position/properties").Attributes["values"].Value.Split(',').Select(int.Parse).ToArray();
        }

        [Fact]
        public void TriggerInputAndDisplayBecomeButtonLabelledTextInputAndTextWithinTheAvailableSize()
        {
            // Requests demo.form once with the screen only and once within 300 by 200; both
            // results must hold the same button, text input and texts.
            Run("public.text public.button public.input.text", client =>
            {
                XmlElement screen = RequestInterface(client, "class", "demo.form");
                Assert.Equal(new[] { 0, 0, 640, 480 }, Position(screen));
                foreach (XmlElement generated in new[] { screen,
                    RequestInterface(client, "class", "demo.form", "widthAvailable", "300", "heightAvailable", "200") })
                {
                    Assert.Equal("demo.form", generated.GetAttribute("class"));
                    int[] size = Position(generated);
                    Assert.Equal("Send", generated.SelectSingleNode("//element[@class='public.button']/property[@name='text']/@value").Value);
                    Assert.NotNull(generated.SelectSingleNode("//element[@class='public.button']/behavior[@trigger='mouse.up'][@action='demo.send']"));
                    Assert.NotNull(generated.SelectSingleNode("//element[@class='public.input.text']"));
                    Assert.Null(generated.SelectSingleNode("//element[@class='public.input.text.password']"));
                    string[] texts = generated.SelectNodes("//element[@class='public.text']/property[@name='text']/@value").Cast<XmlNode>().Select(n => n.Value).ToArray();
                    Assert.Contains("Welcome", texts);
                    Assert.Contains("Name", texts);
                    foreach (XmlNode element in generated.SelectNodes("//element"))
                    {
                        int[] position = Position(element);
                        // Each element must start at or after 0,0 and end inside the interface's
                        // own width and height; e.g. within 300 wide, an element at x 250 with
                        // width 60 fails because 310 > 300.
                        Assert.True(position[0] >= 0 && position[1] >= 0 && position[0] + position[2] <= size[2] && position[1] + position[3] <= size[3], element.OuterXml);
                    }
                }
            });
        }

        [Fact]
        public void UnsupportedElementsTakeAnotherMappingOrAreLeftOut()
        {
            // public.input.text is not in the supported list, so the text input must be absent
            // from the result.
            Run("public.text public.button public.input.choice", client =>
            {
                XmlElement generated = RequestInterface(client, "class", "demo.choice");
                Assert.Null(generated.SelectSingleNode("//element[@class='public.input.text']"));
                // The text element with the value Name must be left out along with the input.
                Assert.Null(generated.SelectSingleNode("//element[@class='public.text']/property[@value='Name']"));
                Assert.Null(generated.SelectSingleNode("//element[@class='public.input.choice.segmented']"));
                // The segmented variant is absent, so the choice is expected as plain
                // public.input.choice, with Red as its first option.
                Assert.Equal("Red", generated.SelectSingleNode("//element[@class='public.input.choice']/property[@name='option.0']/@value").Value);

                int[] choice = Position(generated.SelectSingleNode("//element[@class='public.input.choice']"));
                XmlNode fill = generated.SelectSingleNode("//container[element/property[@value='Side']]");
                // The container holding the Side text must start at or to the right of the
                // choice's right edge, its x plus its width.
                Assert.True(Position(fill)[0] >= choice[0] + choice[2], fill.OuterXml);
            });
        }

        [Fact]
        public void DeviceRepliesWithoutASizeAndMissingLabelsStillGiveTheInterface()
        {
            // Runs once with an empty answer and once with the error answer, each in a fresh
            // server and device.
            foreach (string reply in new[] { "", NotSupported })
            {
                Run("public.text public.button public.g2d.line", client =>
                {
                    XmlElement generated = RequestInterface(client, "class", "demo.unmeasured");
                    Assert.NotNull(generated.SelectSingleNode("//element[@class='public.button']/behavior[@action='demo.go']"));
                    Assert.NotNull(generated.SelectSingleNode("//element[@class='public.g2d.line']"));
                    Assert.NotNull(generated.SelectSingleNode("//element[@class='public.text']"));
                }, e => reply);
            }
            // A separate run under the other client class, where every measurement is answered
            // with the error.
            Run("public.text public.input.text public.table", client =>
            {
                XmlElement phone = RequestInterface(client, "class", "demo.phone", "widthAvailable", "160", "heightAvailable", "300");
                // Within a width of 160, the text value is expected to be shortened to exactly
                // this string.
                Assert.Equal("Twenty characters..", phone.SelectSingleNode("//element[@class='public.text']/property[@name='text']/@value").Value);
                XmlElement table = RequestInterface(client, "class", "demo.table");
                Assert.NotNull(table.SelectSingleNode("//container[@class='public.table']//element[@class='public.input.text']"));
            }, e => NotSupported, "cz.brabevo.uip.client.ios.iphone");
        }

        [Fact]
        public void MeasuredSizesAndResolvedLabelTextsReachTheDeviceAndTheLayout()
        {
            // The device handler adds to this list and the test body reads it, so both accesses
            // take a lock on it.
            List<Dictionary<string, string>> requests = new List<Dictionary<string, string>>();
            Run("public.text public.input.option", client =>
            {
                XmlElement generated = RequestInterface(client, "class", "demo.measured");
                // Skip(2) keeps width and height, which must equal the 80 by 20 the handler
                // returns for every class other than public.text.
                Assert.Equal(new[] { 80, 20 }, Position(generated.SelectSingleNode("//element[@class='public.input.option']")).Skip(2));
                lock (requests)
                {
                    // At least one request must carry position.width together with the text q001,
                    // which shows that the label text reached the device.
                    Assert.Contains(requests, r => r.ContainsKey("position.width") && r.ContainsKey("text") && r["text"] == "q001");
                }
            }, e =>
            {
                lock (requests) requests.Add(new Dictionary<string, string>(e.getProperties()));
                // Text elements measure 500 wide and all others 80, each 20 high.
                return Size(e.getProperties()["element.class"] == "public.text" ? "500" : "80", "20");
            });
        }

        [Fact]
        public void AnInterfaceThatCannotFitIsGeneratedAlikeBeforeAndAfterOneThatFits()
        {
            Run("public.text public.media.still", client =>
            {
                // A 10 by 10 area, which cannot hold the 200 by 200 still image the device
                // reports.
                string[] tiny = { "class", "demo.pair", "widthAvailable", "10", "heightAvailable", "10" };
                string first = RequestInterface(client, tiny).OuterXml;
                XmlElement fitting = RequestInterface(client, "class", "demo.pair", "widthAvailable", "300", "heightAvailable", "200");
                Assert.Equal(2, fitting.SelectNodes("//element[@class='public.text']").Count);
                // The tiny request made after the fitting one must give the same XML as the one
                // made before it, so a successful run leaves nothing behind that alters a later
                // failing one.
                Assert.Equal(first, RequestInterface(client, tiny).OuterXml);
            }, e => e.getProperties()["element.class"] == "public.media.still" ? Size("200", "200") : Size("80", "80"));
        }
    }
}

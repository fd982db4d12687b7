using System;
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
        private class RenderHandler : IEventHandler
        {
            public string getId()
            {
                return "public.element.render";
            }

            public string handleEvent(Event @event)
            {
                UIPEvent reply = new UIPEvent("public.element.render");
                reply.AddProperty("width", "80");
                reply.AddProperty("height", "20");
                return reply.GetConcreteContent();
            }
        }

        internal static void Run(string elements, Action<UipConnection> job)
        {
            EventManager manager = new EventManager();
            manager.RegisterEventHandler(new RenderHandler());
            using (EventProtocolServer device = new EventProtocolServer(6789, manager))
            using (ServerProcess server = new ServerProcess(prepare: dir =>
            {
                Directory.CreateDirectory(Path.Combine(dir, "Applications", "abstractInterfaces"));
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "generated.uipa.xml"),
                    Path.Combine(dir, "Applications", "abstractInterfaces", "generated.uipa.xml"));
            }))
            using (UipConnection client = server.Connect())
            {
                client.Login("cz.brabevo.uip.client.wpf.desktop", "protocol.elements", elements,
                    "device.screen.width", "640", "device.screen.height", "480");
                job(client);
            }
        }

        internal static XmlElement RequestInterface(UipConnection client, params string[] properties)
        {
            client.Send(UipConnection.Event("public.request.interface", properties));
            XmlDocument document = new XmlDocument();
            document.LoadXml(client.ReceiveContaining("<interfaces>"));
            return (XmlElement)document.SelectSingleNode("//interface");
        }

        internal static int[] Position(XmlNode node)
        {
            return node.SelectSingleNode("position/properties").Attributes["values"].Value.Split(',').Select(int.Parse).ToArray();
        }

        [Fact]
        public void TriggerInputAndDisplayBecomeButtonLabelledTextInputAndTextWithinTheAvailableSize()
        {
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
                        Assert.True(position[0] >= 0 && position[1] >= 0 && position[0] + position[2] <= size[2] && position[1] + position[3] <= size[3], element.OuterXml);
                    }
                }
            });
        }

        [Fact]
        public void UnsupportedElementsTakeAnotherMappingOrAreLeftOut()
        {
            Run("public.text public.button public.input.choice", client =>
            {
                XmlElement generated = RequestInterface(client, "class", "demo.choice");
                Assert.Null(generated.SelectSingleNode("//element[@class='public.input.text']"));
                Assert.Null(generated.SelectSingleNode("//element[@class='public.text']/property[@value='Name']"));
                Assert.Null(generated.SelectSingleNode("//element[@class='public.input.choice.segmented']"));
                Assert.Equal("Red", generated.SelectSingleNode("//element[@class='public.input.choice']/property[@name='option.0']/@value").Value);

                int[] choice = Position(generated.SelectSingleNode("//element[@class='public.input.choice']"));
                XmlNode fill = generated.SelectSingleNode("//container[element/property[@value='Side']]");
                Assert.True(Position(fill)[0] >= choice[0] + choice[2], fill.OuterXml);
            });
        }
    }
}

using System;
using System.Globalization;
using System.IO;
using System.Text;
using EventProtocolCommunicator;
using EventProtocolCommunicator.EventHandlingAPI;
using EventProtocolCommunicator.EventHandlingObjects;
using UIProtocol.Client;
using UIProtocol.Client.ConcreteElements;
using UIProtocol.iOS.ClientCore.Renderer;
using UIProtocol.IUIProtocolClientRenderer;
using UIProtocol.UiClientCore.Managers;
using UIProtocol.UiClientCore.Renderer;
using Property = UiTv.Renderer.Property;

namespace ConsoleClient
{
    /// <summary>
    /// The caller's part for a console: an element provider that knows a few widget classes, and
    /// a renderer that prints an interface tree with its texts resolved through the model.
    /// </summary>
    public class ConsoleRenderer : UIProtocol.Client.IUIProtocolClientRenderer, IElementProvider
    {
        private static readonly string[] WidgetClasses = { "public.text", "public.button", "public.input.text", "public.input.number" };
        private readonly ClientManager _clientManager;
        private readonly TextWriter _output;
        private readonly object _printing = new object();

        public ConsoleRenderer(ClientManager clientManager, TextWriter output)
        {
            _clientManager = clientManager;
            _output = output;
        }

        public IElementProvider ElementProvider
        {
            get { return this; }
        }

        public IConcreteWidget GetWidget(string clazz)
        {
            return Array.IndexOf(WidgetClasses, clazz) >= 0 ? new TextWidget(clazz) : null;
        }

        public IConcreteContainer GetContainer(string clazz)
        {
            return null;
        }

        public string GetAvailableElements(string clientClass)
        {
            return string.Join(" ", WidgetClasses);
        }

        /// <summary>
        /// Prints the interface, indented by the text given as the render arguments; an
        /// interface the server sends again is printed again with its first arguments.
        /// </summary>
        public void Render(IUIProtocolInterface uiprotocolInterface, object args)
        {
            uiprotocolInterface.RenderArgs = args;
            lock (_printing)
            {
                _output.WriteLine("{0}interface {1}", args, ((Interface)uiprotocolInterface).Class);
                Print(uiprotocolInterface.RootNode, args + "  ");
            }
        }

        private void Print(InterfaceNode node, string indent)
        {
            _output.WriteLine("{0}{1}{2}", indent, node.Class, Text(node));
            IContainer container = node as IContainer;
            if (container != null)
            {
                foreach (InterfaceNode child in container.Nodes)
                {
                    Print(child, indent + "  ");
                }
            }
            Element element = node as Element;
            if (element != null && element.ContentInterface != null)
            {
                Render(element.ContentInterface, indent + "  ");
            }
        }

        /// <summary>
        /// The "text" property, read from the model when it names a model key.
        /// </summary>
        private string Text(InterfaceNode node)
        {
            Property text = node.Properties == null ? null : (Property)node.Properties["text"];
            if (text == null) return "";
            object value = string.IsNullOrEmpty(text.Key) ? text.Value : _clientManager.ModelManager.ResolveModelKey(text.Key);
            return string.Format(" \"{0}\"", value);
        }

        public void SetWorkingOverlay(bool working)
        {
            _output.WriteLine("working: {0}", working);
        }

        /// <summary>
        /// Answers the server's size request (public.element.render) for a widget class it knows:
        /// a line of its text, 8 px a character and 20 px high, or the size asked for; the
        /// content is that line.
        /// </summary>
        public object RenderElementBitmap(object requestObj)
        {
            Map<string, string> request = ((Event)requestObj).getProperties();
            string text;
            if (GetWidget(request["element.class"]) == null) return null;
            request.TryGetValue("text", out text);
            text = text ?? "";
            string width, height;
            if (!request.TryGetValue("position.width", out width)) width = (8 * text.Length).ToString(CultureInfo.InvariantCulture);
            if (!request.TryGetValue("position.height", out height)) height = "20";
            UIPEvent response = new UIPEvent("public.element.render.response");
            response.AddProperty("width", width);
            response.AddProperty("height", height);
            response.AddProperty("base64content", Convert.ToBase64String(Encoding.UTF8.GetBytes(text)));
            return response;
        }

        /// <summary>
        /// Marks a widget class as supported; the tree is printed by the renderer.
        /// </summary>
        private class TextWidget : IConcreteWidget
        {
            private readonly string _class;

            public TextWidget(string clazz)
            {
                _class = clazz;
            }

            public string Class
            {
                get { return _class; }
            }

            public IWidget Widget
            {
                get { return null; }
            }

            public void Render(IWidget widget, object args)
            {
            }

            public object RenderToBase64EncodedBitmap(IWidget widget, object args)
            {
                return null;
            }

            public void Dispose()
            {
            }
        }
    }
}

/*
 * An interactive console client. It creates a client manager with its event server and plugs in
 * the console renderer. It subscribes to model events before connecting, so models pushed during
 * the connect are printed. It then builds and prints the root interface and turns each typed line
 * into a sent event until input ends. The using block disposes the manager after the last line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UIProtocol.UiClientCore.Managers;
using UIProtocol.UiClientCore.Renderer;
using UiTv.Renderer.ModelManager;

namespace ConsoleClient
{
    /// <summary>
    /// Connects to the server named on the command line, prints the root interface, then sends
    /// each line typed ("id name=value ...") as an event and prints the model updates that come
    /// back. It listens on port 6789 and answers the server's size requests with its renderer.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: ConsoleClient.exe <server> [client class]");
                return 1;
            }
            // Passing true starts the client's event server; the tests name this flag
            // startEventServer.
            using (ClientManager clientManager = new ClientManager(true))
            {
                ConsoleRenderer renderer = new ConsoleRenderer(clientManager, Console.Out);
                // This must come before Connect: the supported-elements list sent when connecting
                // comes from this renderer.
                clientManager.Renderer = renderer;
                clientManager.ModelManager.ModelAdded += (sender, e) =>
                {
                    Model model = clientManager.ModelManager[e.ModelId];
                    // Each item prints as name=value, with its key in parentheses when it has one.
                    // For example, item title with value Hello and key client.data:title prints
                    // "model client.data: title=Hello (client.data:title)".
                    Console.WriteLine("model {0}: {1}", e.ModelId, string.Join(", ",
                        model.Values.Values.Cast<ModelItem>().Select(item =>
                        string.IsNullOrEmpty(item.Key) ? item.Name + "=" + item.Value : item.Name + "=" + item.Value + " (" + item.Key + ")")));
                };
                clientManager.ModelManager.PropertyChanged += (sender, e) =>
                {
                    // Only invalidation notices are printed; per-item change names are ignored.
                    if (e.PropertyName.StartsWith("invalidate")) Console.WriteLine("model {0}", e.PropertyName);
                };
                // A second argument overrides the client class; 640 by 480 is the screen size
                // reported to the server.
                clientManager.Connect(args.Length > 1 ? args[1] : TVController.Settings.Class, args[0], 640, 480, "0");

                Interface root = clientManager.GetRootInterface();
                // A client class with no root interface on the server gives null here.
                if (root == null)
                {
                    Console.WriteLine("The server sent no root interface.");
                }
                else
                {
                    // Build must run before Render, because it creates the nodes and widgets that
                    // the printing walks; the empty string is the starting indent.
                    root.Build(renderer.ElementProvider);
                    renderer.Render(root, "");
                }

                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    // For example, "client.update model=client.data value=Hi" sends client.update
                    // with two properties. A word without '=' becomes a property with an empty
                    // value, and "a=b=c" splits at the first '=' into a and "b=c".
                    string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // Blank or all-space lines send nothing.
                    if (words.Length == 0) continue;
                    List<KeyValuePair<string, string>> properties = new List<KeyValuePair<string, string>>();
                    foreach (string word in words.Skip(1))
                    {
                        int equals = word.IndexOf('=');
                        properties.Add(equals < 0
                            ? new KeyValuePair<string, string>(word, "")
                            : new KeyValuePair<string, string>(word.Substring(0, equals), word.Substring(equals + 1)));
                    }
                    clientManager.UIEventManager.Send(words[0], properties);
                }
            }
            return 0;
        }
    }
}

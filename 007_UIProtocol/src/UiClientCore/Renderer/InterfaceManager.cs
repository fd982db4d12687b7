/*
 * Keeps a cache of UI interfaces keyed by class name and turns incoming interface XML into entries
 * of it. AddInterface reads each interface element of a message. A class seen for the first time
 * is stored as it is; a known class is disposed, rebuilt and re-rendered in place. Render serves
 * from the cache and, on a miss, asks the server and then polls until the entry appears, for
 * example through AddInterface. GetInterface instead passes the request to the communication
 * manager. InteractiveElement is a small pair of a name and an id.
 */
using System;
using System.Collections;
using UIProtocol.Client;
using UIProtocol.iOS.ClientCore.Renderer.ModelManager;
using UIProtocol.UiClientCore.Managers;
using System.Xml;
using UiTv.Renderer;
using UiTv.Utils;
using Log = UiTv.Utils.Log;

namespace UIProtocol.UiClientCore.Renderer
{
    /// <summary>
    /// Pairs an element name, which can be changed, with an id that is fixed at construction.
    /// </summary>
    public class InteractiveElement
    {
        private string elementName;

        public string ElementName
        {
            get { return elementName; }
            set { elementName = value; }
        }
        private readonly string elementId;
        public string ElementId
        {
            get { return elementId; }
        }

        public InteractiveElement(string elementName, string elementId)
        {
            this.elementName = elementName;
            this.elementId = elementId;
        }
    }

    /// <summary>
    /// Class provede vytvoreni interface node na zaklade nactenic xml elementu
    /// </summary>
    public class InterfaceManager
    {

        #region Evidence nactenych Interfaces
        /// <summary>
        /// Maps interface class name to Interface; the Interfaces getter returns this same table,
        /// not a copy, so outside writers share it.
        /// </summary>
        private readonly Hashtable _interfaces = new Hashtable();
        readonly ClientManager _clientManagerReference;
        readonly ModelManager _modelManagerReference;

        /// <summary>
        /// Both support tables start empty in the constructor, and their getters return the tables
        /// themselves, so callers fill and read them directly.
        /// </summary>
        private readonly Hashtable _supportedWidgets;
        private readonly Hashtable _supportedContainers;

        public Hashtable SupportedWidgets
        {
            get { return _supportedWidgets; }
        }

        public Hashtable SupportedContainers
        {
            get { return _supportedContainers; }            
        }

        public ClientManager ClientManagerReference
        {
            get
            {
                return _clientManagerReference;
            }
            
        }
        public InterfaceManager(ClientManager clientManagerReference, ModelManager modelManagerReference)
        {
            _clientManagerReference = clientManagerReference;
            _modelManagerReference = modelManagerReference;
            _supportedWidgets = new Hashtable();
            _supportedContainers = new Hashtable();
        }

        public void AddInterface(XmlElement rootNode)
        {
            // Expects an interfaces child under rootNode, and every interface child in it must
            // carry a class attribute.
            XmlNode interfacesNode = rootNode.SelectSingleNode("interfaces");
            foreach (XmlNode interfaceNode in interfacesNode.SelectNodes("interface"))
            {
                string interfaceClass = interfaceNode.Attributes["class"].Value;

                // An Interface is built for every node, even when it is then dropped because its
                // class is cached and marked empty or is still building.
                Interface newInterface = new Interface(interfaceNode, this);
                if (!_interfaces.Contains(interfaceClass))
                {
                    _interfaces.Add(interfaceClass, newInterface);
                    Log.Write(SeverityEnum.Notice, String.Format("Interface for class {0} has been added to the interface cache", interfaceClass));
                }
                else
                {
                    // An empty attribute, whatever its value, leaves the cached interface
                    // untouched.
                    if (interfaceNode.Attributes["empty"] == null)
                    {
                        Interface old = (Interface)_interfaces[interfaceClass];
                        try
                        {
                            // The order matters. The old interface is disposed, the new one is
                            // built with the renderer's element provider and rendered with the old
                            // one's RenderArgs, and only then does it replace the cache entry. If
                            // building or rendering throws, the exception is logged and the cache
                            // keeps the disposed old interface.
                            if (!old.Building)
                            {
                                old.Dispose();
                                newInterface.Build(_clientManagerReference.Renderer.ElementProvider);
                                _clientManagerReference.Renderer.Render(newInterface, old.RenderArgs);
                                Log.WriteSpecial("Interface rendering (stop) ...", 1);                                
                                _interfaces[interfaceClass] = newInterface;
                            }
                            else
                                Log.WriteSpecial("Attempt to rebuild building interface!", 1);

                            
                        }
                        catch (Exception e)
                        {
                            Log.WriteException(e);
                        }
                    }
                }
            }
        }

        public Interface GetInterface(String interfaceClass, bool async, IPosition position)
        {
            // Strips everything up to the first colon, so "public.interfaces:main" becomes "main";
            // with no colon, IndexOf gives -1 and Substring(0) leaves the name whole.
            if (interfaceClass.StartsWith("public.interfaces"))
                interfaceClass = interfaceClass.Substring(interfaceClass.IndexOf(":")+1);

            return _clientManagerReference.UiProtocolServerCommManager.InterfaceRequest(interfaceClass, async, position);
        }

        public Interface GetInterface(String interfaceClass, bool async)
        {
            // Same prefix handling as the overload above, without a position.
            if (interfaceClass.StartsWith("public.interfaces"))
                interfaceClass = interfaceClass.Substring(interfaceClass.IndexOf(":")+1);

            return _clientManagerReference.UiProtocolServerCommManager.InterfaceRequest(interfaceClass, async);
        }

        [STAThread()]
        public Interface Render(String interfaceClass)
        {
            // A cached interface is returned at once, without contacting the server.
            if (_interfaces.Contains(interfaceClass))
            {
                return (Interface)_interfaces[interfaceClass];
            }
            else
            {
                // On a miss the request goes out with async false. The loop then checks the shared
                // table every 100 ms, up to 50 times, so the caller is blocked for about 5 seconds
                // at most.
                _clientManagerReference.UiProtocolServerCommManager.UIProtocolServerClient.InterfaceRequest(interfaceClass, false);

                for (int i = 0; !_interfaces.Contains(interfaceClass) && i < 50; i++)
                {
                    System.Threading.Thread.Sleep(100);
                }
                if (_interfaces.Contains(interfaceClass))
                {
                    return (Interface)_interfaces[interfaceClass];
                }
                else
                {
                    // Null means the class did not arrive within the polling window.
                    return null;
                }
            }
        }

        /// <summary>
        /// Property pro pristup k interfaces
        /// </summary>
        public Hashtable Interfaces
        {
            get { return _interfaces; }
        }
        #endregion

        public ModelManager ModelManagerReference
        {
            get { return _modelManagerReference; }
            
        }
    }
}

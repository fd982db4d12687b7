/*
 * Coordinates a UI protocol client. The constructor loads settings, opens the log and creates the
 * model, interface and UI event managers, and can also start an event protocol server with two
 * registered handlers. Connect resolves the server address, builds the client description and the
 * server communication manager, then asks for the "public.application" model. When models change,
 * ModelUpdated either toggles the renderer's busy overlay or swaps rendered interfaces for rebuilt
 * ones, writing the result back into the model. The renderer must be assigned through Renderer
 * before model updates or events arrive, because those paths call it without a null check.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;

using UIProtocol.iOS.ClientCore.Experimental;
using UIProtocol.iOS.ClientCore.Renderer.ModelManager;
using UIProtocol.iOS.ClientCore.Utils;
using UIProtocol.iOS.ClientCore.Communication;
using UIProtocol.iOS.ClientCore.Managers;


using UIProtocol.UiClientCore.Communication;
using UIProtocol.UiClientCore.Renderer;
using UIProtocol.Client;
using UiTv.Renderer.ModelManager;
using UiTv.Utils;

using EventProtocolCommunicator;
using EventProtocolCommunicator.EventHandlingAPI;


namespace UIProtocol.UiClientCore.Managers

{
    public class ClientManager : IDisposable
    {
        /// <summary>
        /// Created by Connect, so it stays null before the first connection; Connected uses it
        /// without a check, while Dispose skips it when null.
        /// </summary>
        private UIProtocolServerCommManager _uIProtocolServerCommManager;
        private readonly ModelManager _modelManager;
        private readonly InterfaceManager _interfaceManager;
        private readonly UIEventManager _uiEventManager;

        /// <summary>
        /// Built in the constructor with the ports from the loaded settings; its Address is filled
        /// in later by Connect with the resolved destination.
        /// </summary>
        private readonly ServerProperties _serverProperties;
        /// <summary>
        /// Used only for experimental renderering. Normal situation the renderer comes as parameter of event call
        /// </summary>
        private UIProtocol.Client.IUIProtocolClientRenderer _renderer;

        /// <summary>
        /// Set by Connect and null before the first connection.
        /// </summary>
        private ClientInfo _clientInfo;

        private readonly EventManager _eventManager;
        /// <summary>
        /// Stays null when the constructor is told not to start the server or when starting it
        /// throws, which is why Dispose checks it.
        /// </summary>
        private readonly EventProtocolServer _eventProtocolServer;

        public UIEventManager UIEventManager
        {
            get { return _uiEventManager; }
        }





        public ServerProperties ServerProperties
        {
            get { return _serverProperties;  }
        }

        /// <summary>
        /// Settings are loaded first because the server ports here and the client id used in
        /// Connect both come from them. The managers are created in dependency order: the interface
        /// manager takes the model manager, so the model manager must already exist.
        /// </summary>
        public ClientManager(bool startEventServer)
        {
           _serverProperties = new ServerProperties();
           
           TVController.Settings.Load();
           _serverProperties.XmlPort = TVController.Settings.XmlServerPort;
           _serverProperties.HttpPort = TVController.Settings.HttpServerPort;
            Log.Open();
            Log.Write(SeverityEnum.Error, "Log opened");
            Log.Write(SeverityEnum.Debug, "ClientManager - starting");

            _modelManager = new ModelManager(this);
            _interfaceManager = new InterfaceManager(this, _modelManager);
            _uiEventManager = new UIEventManager(this);
            Log.Write(SeverityEnum.Error, "model, interface nad event manager started");

            // Created even when no server is started; handlers below are registered through the
            // server's EventManager property, not on this field directly.
            _eventManager = new EventManager();

            if (startEventServer)
            {
                try
                {
                    // The server is created with the fixed value 6789 instead of a setting. Any
                    // failure here or during handler registration is logged and swallowed, so
                    // construction still succeeds without an event server.
                    _eventProtocolServer = new EventProtocolServer(6789, _eventManager);
                    Log.Write(SeverityEnum.Error, "event protocol server started");

                    var renderElementEventHandler = new RenderElementEventHandler(this);
                    var elementListEventHandler = new ElementListEventHandler(this);
                    
                    Log.Write(SeverityEnum.Error, "event handlers started");


                    _eventProtocolServer.EventManager.RegisterEventHandler(renderElementEventHandler);
                    _eventProtocolServer.EventManager.RegisterEventHandler(elementListEventHandler);
                    Log.Write(SeverityEnum.Error, "event handlers registerd");
                }
                catch (Exception e)
                {
                    Log.Write(SeverityEnum.Error, "Event protocol server failed to start. " + e.Message);
                }
            }
        }

        /// <summary>
        /// Name resolution is best effort: if the DNS lookup throws, the message is printed and the
        /// destination is used as given. Any later failure is logged and rethrown to the caller,
        /// with the server address possibly already changed.
        /// </summary>
        public void Connect(string clientClass, string destination, int screenWidth, int screenHeight, string user)
        {

            Console.WriteLine(String.Format("cclass {0}, destination {1}, swidth {2}, sheight {3}, user {4}",clientClass,destination,screenWidth,screenHeight,user));
            try
            {
                try
                {
                        // try to resolve into IP address
                        System.Net.IPHostEntry hostEntry = System.Net.Dns.GetHostEntry(destination);
                        // Each IPv4 address overwrites destination in turn, so the last IPv4 entry
                        // wins; a host with only IPv6 addresses keeps its name. For a list of A
                        // (IPv6), B and C (IPv4), destination ends as C.
                        if (hostEntry.AddressList.Length > 0)
                            foreach (System.Net.IPAddress ip in hostEntry.AddressList)
                            {
                                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                {
                                    destination = ip.ToString();
                                }
                            }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }

                _serverProperties.Address = destination;
                String elements =  "";
                // Without a renderer assigned before Connect, the client sends an empty element
                // list.
                if (_renderer != null)
                {
                    elements = _renderer.ElementProvider.GetAvailableElements(clientClass);
                }
                // Screen size comes from the caller and the client id from the settings loaded in
                // the constructor.
                _clientInfo = new ClientInfo(screenWidth, screenHeight, 150, elements, TVController.Settings.Id);

                // The communication manager must exist before Connected runs, since the first
                // model request goes through it.
                _uIProtocolServerCommManager = new UIProtocolServerCommManager(this, clientClass, destination, user);

                Connected();

            }
            catch (Exception e)
            {
                Log.Write(SeverityEnum.Error, String.Format("Can not connect to the server, aborting ... {0}", e.Message));
                throw e;

            }
            
        }


        /// <summary>
        /// Defaults to 1024x768; a client class containing the case-sensitive substring "iphone",
        /// such as "iphone-main", gets 360x460. The user is always "0".
        /// </summary>
        public void Connect(string clientClass, string destination)
        {
            int screenWidth = 1024;
            int screenHeight = 768;
            if (clientClass.Contains("iphone"))
            {
                screenWidth = 360;
                screenHeight = 460;
            }
            Connect(clientClass,destination,screenWidth,screenHeight,"0");
        }

        /// <summary>
        /// Requests the model whose "root" item GetRootInterface later reads. Called before
        /// Connect, it throws because the communication manager is still null.
        /// </summary>
        public void Connected()
        {


            _uIProtocolServerCommManager.UIProtocolServerClient.ModelRequest("public.application");
        }

        public Interface GetRootInterface()
        {
            // The root item's Key, not its Value, names the interface; a null Key means no root is
            // known yet, and null is returned.
            object rootInterface = _modelManager.Model["public.application"].GetValueAsModelItemCopy("root").Key;
            if (rootInterface != null)
            {
                String rootInterfaceName = rootInterface.ToString();

                return _interfaceManager.GetInterface(rootInterfaceName,false);
            }
            return null;
        }

        public delegate Interface GetInterfaceAsyncCallback(String interfaceName);
        

        



        /// <summary>
        /// Handles two models: "public.welnetec" toggles the busy overlay, and "public.interfaces"
        /// rebuilds and redraws interfaces that are already on screen. Each pair holds the old item
        /// first and the new item second.
        /// </summary>
        public void ModelUpdated(Model updatedModel, List<KeyValuePair<ModelItem, ModelItem>> updatedItems)
        {
            // Only the new item of each pair is checked, by its string form, so any value other
            // than "true" or "false" leaves the overlay as it is.
            if (updatedModel.Id == "public.welnetec")
            {
                foreach (KeyValuePair<ModelItem, ModelItem> pair in updatedItems)
                {
                    ModelItem item = pair.Value;
                    if (item.Name == "working" && item.Value.ToString() == "true")
                    {
                        _renderer.SetWorkingOverlay(true);
                    }
                    if (item.Name == "working" && item.Value.ToString() == "false")
                    {
                        _renderer.SetWorkingOverlay(false);
                    }
                }
            }

            if (updatedModel.Id == "public.interfaces")
            {
                
                // Each pair is handled on its own: a failure for one interface is logged and
                // rolled back without stopping the remaining pairs.
                foreach (KeyValuePair<ModelItem, ModelItem> pair in updatedItems)
                {
                    
                    ModelItem oldModelItem = pair.Key;

                    try
                    {
                        ModelItem updatedModelItem = pair.Value;
                        String id = updatedModelItem.Key;
                        // Keeps the text after the first colon, so "public.interfaces:main"
                        // becomes "main"; keys without that prefix are used unchanged.
                        if (id.StartsWith("public.interfaces"))
                            id = id.Substring(id.IndexOf(":") + 1);

                        Interface oldInterface = null;

                        if (oldModelItem != null)
                        {
                            if (!string.IsNullOrEmpty(oldModelItem.Key))
                            {
                                String oldKey = oldModelItem.Key;
                                // With no colon, IndexOf returns -1 and the whole key becomes the
                                // name.
                                String oldInterfaceName = oldKey.Substring(oldKey.IndexOf(":") + 1);
                                // The old interface is looked up in the interface manager by name,
                                // not taken from the old item's value.
                                oldInterface = (Interface) _interfaceManager.Interfaces[oldInterfaceName];
                            }
                            else // no old interface, probably root element
                            {
                                if (oldModelItem.Value != null)
                                    oldInterface = (Interface) oldModelItem.Value;
                            }
                        }
                        else
                        {
                            // A missing old item counts as an error and goes to the rollback in
                            // the catch below.
                            throw new Exception("Empty old model value");
                        }

                    

                        if (updatedModelItem.Value.ToString() == "null")
                        {
                            
                        }

                        // When the interface manager returns null for the new name, the old item's
                        // name, key and value are written back instead of the update.
                        Interface newInterface = _interfaceManager.GetInterface(id, false);
                        if (newInterface != null)
                        {
                            
                            // this interface is alredy rendered
                            if (oldInterface != null)
                            {
                                // Holds the model manager lock while the old interface is torn
                                // down and the new one is built and rendered; it is released
                                // even if Build or Render throws.
                                Monitor.Enter(_modelManager);
                                try
                                {
                                    Log.WriteSpecial(String.Format("Interface rendering (start) {0}", newInterface.Class), SignalSeverityEnum.MutaMonitor);
                                
                                    try
                                    {
                                        // Disposal errors are only logged, so building and
                                        // rendering the replacement still goes ahead.
                                        oldInterface.Dispose();
                                    }
                                    catch (Exception e)
                                    {
                                        Log.WriteException(e);
                                    }
                                
                                    // Build needs the renderer's element provider, so a renderer
                                    // must be assigned by now.
                                    newInterface.Build(_renderer.ElementProvider);

                                    // The new interface is rendered with the old interface's
                                    // RenderArgs, read after the old interface was disposed.
                                    _renderer.Render(newInterface, oldInterface.RenderArgs);
                                }
                                finally
                                {
                                    Monitor.Exit(_modelManager);
                                }
                            }
                            else
                            {
                                // root element should arrive first time, so do not do anything
                            }
                            // The model value becomes the Interface object itself, which is what
                            // the cast on a later update expects to find as the old value. This
                            // also runs when there was no old interface.
                            updatedModel.UpdateValue(updatedModelItem.Name, updatedModelItem.Key, newInterface, null, 0);
                        }
                        else
                        {
                            updatedModel.UpdateValue(oldModelItem.Name, oldModelItem.Key, oldModelItem.Value, null, 0);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Write(SeverityEnum.Error, String.Format("ClientManager: Exception in interface: {0}", e.Message));
                        try
                        {
                            // Rollback restores the old item's name, key and value; a failure here
                            // is only logged.
                            updatedModel.UpdateValue(oldModelItem.Name, oldModelItem.Key, oldModelItem.Value, null, 0);
                        }
                        catch(Exception e1)
                        {
                            Log.Write(SeverityEnum.Error, String.Format("ClientManager: Exception while trying to rollback chages after unsuccessfull interface update: {0}, {1}", e.Message, e1.Message));
                        }
                    }
                }
            }
            
            
        }

       

        public ModelManager ModelManager
        {
            get { return _modelManager; }
        }

        public InterfaceManager InterfaceManager
        {
            get { return _interfaceManager; }
        }

        public UIProtocolServerCommManager UiProtocolServerCommManager
        {
            get { return _uIProtocolServerCommManager; }
        }

        public UIProtocol.Client.IUIProtocolClientRenderer Renderer
        {
            get { return _renderer; }
            set { _renderer = value; }
        }

        public ClientInfo ClientInfo
        {
            get { return _clientInfo; }
        }

        /// <summary>
        /// Only the communication manager and the event protocol server are released; either may be
        /// null if Connect never ran or the server was not started.
        /// </summary>
        public void Dispose()
        {
            if(_uIProtocolServerCommManager!=null)
                _uIProtocolServerCommManager.Dispose();

            if(_eventProtocolServer!=null)
                _eventProtocolServer.Dispose();
        }

        /// <summary>
        /// Only the first element named "event" anywhere under root is used. Any event id other
        /// than "public.element.render" is ignored, and render events need the renderer to be set.
        /// </summary>
        public void EventReceived(XmlElement root)
        {
            XmlElement eventElement = (XmlElement) root.GetElementsByTagName("event")[0];
            UIEvent ev = new UIEvent(eventElement);

            if (ev.Id == "public.element.render")
            {
                UIEvent eventResponse = (UIEvent)_renderer.RenderElementBitmap(ev);
            }
        }
    }
}

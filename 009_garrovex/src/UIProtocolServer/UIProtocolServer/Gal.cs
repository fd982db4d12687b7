/*
 * Loads the server's applications at construction, then routes each client command to the
 * interface, model or UI event managers. The constructor extracts every uipapp package under the
 * applications root and adds a launcher application built from handler assemblies and scripts. It
 * then opens the cache with this instance and only afterwards creates the three managers, each
 * given this instance. HandleEvent dispatches each command item by its id under a lock on the
 * client. A connect item runs ClientConnected, which fills ClientInfo from the item's properties,
 * authorizes the user and replies with server properties.
 */
namespace UIProtocolServer.UIProtocolServer
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Net.Sockets;
    using garrovex.UCH.UIProtocolUIPM.InterfaceFactory;
    using garrovex.UCH.UIProtocolUIPM.ModelHandling;
    using garrovex.UCH.UIProtocolUIPM.UIEventHandling;
    using WelneTec.TelnoVan.TelnoVan;
    using UIProtocol;
    using garrovex.UCH.UIProtocolUIPM.UIProtocolServer;
    using global::UIProtocolServer.UIEventHandling;
    using global::UIProtocolServer.UIPApplication;
    using global::UIProtocolServer.Utils;

    #endregion

    /// <summary>
    /// General Abstraction Layer
    /// </summary>
    public class Gal : IDisposable
    {
        /// <summary>
        /// Assigned once in the constructor and exposed read-only through the properties below.
        /// </summary>
        private readonly XmlServer xmlServer;
        private Hashtable translationTable;
        private readonly UIProtocol.UIProtocolServer uipm;
        private readonly UIEventManager uIEventManager;
        private readonly InterfaceManager ifManager;
        private readonly ModelManager modelManager;

        /// <summary>
        /// Gets the UIProtocol Manager.
        /// </summary>
        /// <value>The UIProtocol Manager.</value>
        public UIProtocol.UIProtocolServer UIPM
        {
            get { return uipm; }
        }

        /// <summary>
        /// Gets the UIEvent manager
        /// </summary>
        public UIEventManager UIEventManager
        {
            get { return uIEventManager; }
        }

        /// <summary>
        /// Gets the Model manager
        /// </summary>
        public ModelManager ModelManager
        {
            get { return modelManager; }
        }

        /// <summary>
        /// Gets the XmlServer
        /// </summary>
        public XmlServer XmlServer
        {
            get { return xmlServer; }
        }

        /// <summary>
        /// Gets the interface manager
        /// </summary>
        public InterfaceManager InterfaceManager
        {
            get { return ifManager; }
        }

        /// <summary>
        /// One entry per extracted package, followed last by the launcher application.
        /// </summary>
        private readonly List<UIPApplication> _uipApplications;

        public List<UIPApplication> UIPApplications
        {
            get { return _uipApplications; }
        }

        public Gal(XmlServer xmlServer, UIProtocol.UIProtocolServer uipm)
        {
            try
            {
                _uipApplications = new List<UIPApplication>();

                // CreateDirectory creates the root if it is missing and returns it, so an absent
                // folder gives no packages instead of throwing.
                foreach (FileInfo file in Directory.CreateDirectory(Settings.ApplicationsRoot).GetFiles())
                {
                    // The test is on the end of the full path with no dot, so "demo.uipapp"
                    // matches and so would "demouipapp".
                    if (file.FullName.EndsWith("uipapp"))
                    {
                        _uipApplications.Add(new UIPApplication(file));
                    }
                }

                List<FileInfo> handlerAssemblies = new List<FileInfo>();
                
                foreach (FileInfo assemblyFile in UIPApplication.GetFilesRecursively(Settings.HandlersRoot, "dll"))
                {
                    // The recursive search matches names ending in "dll" and is narrowed here:
                    // "menu.uip.dll" is kept, "helper.dll" is dropped.
                    if (assemblyFile.Name.EndsWith("uip.dll"))
                    {
                        handlerAssemblies.Add(assemblyFile);
                    }
                }

                List<FileInfo> handlerScripts = new List<FileInfo>();
                foreach(FileInfo handlerScriptFile in UIPApplication.GetFilesRecursively(Settings.HandlersRoot, "js"))
                {
                    handlerScripts.Add(handlerScriptFile);
                }
                // The parameterless constructor leaves the launcher without a package path, so its
                // interface, model and action lists stay empty and it only carries handlers and
                // the cache root as media path.
                UIPApplication launcherApp = new UIPApplication();
                launcherApp.DotNetEventHandlers = handlerAssemblies.ToArray();
                launcherApp.JScriptEventHandlers = handlerScripts.ToArray();
                launcherApp.MediaPath = Settings.CacheRoot;

                _uipApplications.Add(launcherApp);

                // Cache.Open gets this instance before the server, uipm and manager fields below
                // are assigned, so those properties still return null during that call.
                Cache.Open(this);

                this.xmlServer = xmlServer;
                this.uipm = uipm;
                this.uIEventManager = new UIEventManager(this);
                this.modelManager = new ModelManager(this);
                this.ifManager = new InterfaceManager(this);

                Log.Write(SeverityEnum.Info, "Gal", "Gal(const)", string.Format(CultureInfo.CurrentCulture, "Gal successfully intialized{0}", string.Empty));
            }
            catch (SocketException se)
            {
                // Only SocketException is turned into ManagerStartException; other failures, such
                // as package extraction errors, propagate unchanged to UIProtocolServer.Start,
                // which logs, stops and rethrows.
                Log.Write(SeverityEnum.Fatal, string.Format(CultureInfo.CurrentCulture, "GAL client exception: {0}", se.Message));
                throw new ManagerStartException(string.Format("Could not connect to GAL {0}", string.Empty));
            }
        }

        /// <summary>
        /// Handle command send by the client and also return response if available.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="xmlClient"></param>
        public void HandleEvent(Command command, XmlClient xmlClient)
        {
            //UIP is asynchronious but for every command it is important that data will be send over the wire
            //therefore due to optimization reasons a list is passed.
            foreach (CommandItem cItem in command.Items)
            {
                // The id attribute alone selects the handler below.
                string ev_id = cItem.Attributes["id"];
                Log.WriteDebug(String.Format("___Handle Event called, event id: {0}", ev_id));

                try
                {
                    // Locking on the client lets only one thread at a time run handlers for the
                    // same client.
                    lock (xmlClient)
                    {
                        switch (ev_id)
                        {
                            // Interface and model requests go only to their managers; connect and
                            // resize get special handling and then also reach the event manager;
                            // any other id goes only to the event manager.
                            case "public.request.interface":
                                ifManager.HandleInterfaceRequest(cItem, xmlClient);
                                break;
                            case "public.request.model":
                                modelManager.HandleModelRequest(cItem, xmlClient);
                                break;
                            case "public.connection.connect":
                                ClientConnected(cItem, xmlClient);
                                // Runs even when ClientConnected rejected the user, in which case
                                // ClientInfo is null and the socket has been shut down.
                                uIEventManager.HandleEvent(cItem, xmlClient);
                                break;
                            case "public.window.resize":
                                ifManager.HandleClientUpdatedRequest(cItem, xmlClient);
                                uIEventManager.HandleEvent(cItem, xmlClient);
                                break;

                            default:
                                uIEventManager.HandleEvent(cItem, xmlClient);
                                break;
                        }
                    }
                }
            catch (Exception ex)
            {
                        // Failures are logged per item and the loop moves on, so one bad item does
                        // not stop the items after it.
                        Log.Write(SeverityEnum.Fatal, string.Format(CultureInfo.CurrentCulture, "___General Error while handling event: {0}. Msg {1}, ST: {2}", ev_id, ex.Message, ex.StackTrace));
                    }
                }
        }

        /// <summary>
        /// Retrieves property entry, if not defined returns default value
        /// </summary>
        /// <param name="cItem"></param>
        /// <param name="propertyName"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        private static string GetValueFromProperty(CommandItem cItem, string propertyName, string defaultValue)
        {
            // A missing key returns the default, but a key that is present with an empty value
            // returns that empty value.
            if (cItem.Properties.ContainsKey(propertyName)) return cItem.Properties[propertyName].Value;
            return defaultValue;
        }

        /// <summary>
        /// Performs client connected method according to provided client connected event properties
        /// </summary>
        /// <param name="item"></param>
        /// <param name="xmlClient"></param>
        private void ClientConnected(CommandItem item, XmlClient xmlClient)
        {try
            {
                // The indexer on "client.class" throws KeyNotFoundException when the property is
                // absent, which the catch below answers with BadConnectionData.
                Log.WriteDebug("___ClientConnected method start");
                //mandatory properties in connection
                string clientClass = item.Properties["client.class"].Value;

                // The new ClientInfo replaces any earlier one on this client, so a repeated
                // connect starts from fresh state.
                xmlClient.ClientInfo = new ClientInfo(clientClass, modelManager);

                //need for ID
                foreach (KeyValuePair<string, PropertyEntry> entry in item.Properties)
                {
                    // Copies every connect property as a string before the typed fields below are
                    // set.
                    xmlClient.ClientInfo.SetProperty(entry.Key, entry.Value.Value.ToString());
                }
                // Set early so the read at the later protocol.elements line has a fallback; with
                // no protocol.elements property both reads give
                // "public.text,public.button,public.container,public.media.image".
                xmlClient.ClientInfo.Elements = GetValueFromProperty(item, "protocol.elements", "public.text,public.button,public.container,public.media.image");

                //fetching user data parameters if any
                string username = GetValueFromProperty(item, "user.username", "");
                string password = GetValueFromProperty(item, "user.password", "");

                // On failure ClientInfo is cleared, an error is sent, the socket is closed both
                // ways, and the return skips the server properties.
                bool userAuthorized = xmlClient.ClientInfo.Authorize(username, password);

                if (!userAuthorized)
                {
                    Log.Write(SeverityEnum.Warning, "Gal", "ClientConnected", "User was not successfully authorized and is rejected");
                    xmlClient.ClientInfo = null;
                    xmlClient.SendErrorResponse("error.login.BadPassword", "Error", "User name or password does not fit");
                    xmlClient.Socket.Shutdown(SocketShutdown.Both);
                    return;
                }

                xmlClient.ClientInfo.UserName = username;
                xmlClient.ClientInfo.UserPassword = password;

                //optionals in connects
                xmlClient.ClientInfo.Id = GetValueFromProperty(item, "id", "0");
                // Absent values default to 800 by 600 at 150 dpi; a non-numeric value makes
                // int.Parse throw FormatException, which the catch here does not handle, so it
                // reaches HandleEvent's log and no server properties are sent.
                xmlClient.ClientInfo.Screen_width = int.Parse(GetValueFromProperty(item, "device.screen.width", "800"));
                xmlClient.ClientInfo.Screen_height = int.Parse(GetValueFromProperty(item, "device.screen.height", "600"));
                xmlClient.ClientInfo.Screen_Dpi = int.Parse(GetValueFromProperty(item, "device.screen.dpi", "150"));

                //into these properties are stored abstract names, corresponding to languages
                xmlClient.ClientInfo.Containers = GetValueFromProperty(item, "protocol.containers", "");
                xmlClient.ClientInfo.Elements = GetValueFromProperty(item, "protocol.elements", xmlClient.ClientInfo.Elements);
                xmlClient.ClientInfo.Layouts = GetValueFromProperty(item, "protocol.layouts", "public.absolute,public.grid");
                xmlClient.ClientInfo.Interpolators = GetValueFromProperty(item, "protocol.interpolations", "");
                xmlClient.ClientInfo.Animations = GetValueFromProperty(item, "protocol.animations", "");
            }
            catch (KeyNotFoundException knfe)
            {
                // A missing mandatory property ends the connect after an error response, so the
                // server properties below are not sent.
                Log.Write(SeverityEnum.Fatal, "XmlClient", "ClientConnected", String.Format("Exception: {0}", knfe.Message));
                xmlClient.SendErrorResponse("error.login.BadConnectionData", "Error",
                                            "Client class and version are required parameters");
                return;
            }

            // Reached only when every property was present and the user was authorized.
            SendServerProperties(item, xmlClient);
        }

        /// <summary>
        /// When the client info is available this method will update the client model
        /// </summary>
        private void UpdateClientModelFromClientInfo(XmlClient xmlClient)
        {
            // The model name joins "igs.client" and the client class, so class "phone" gives
            // "igs.client.phone".
            string modelName = string.Format("{0}.{1}",
                                             "igs.client",
                                             xmlClient.ClientInfo.ClientClass);
            // Update igs.client properties:
            List<ModelItem> properties = new List<ModelItem>();
            properties.Add(new ModelItem("screen_width", null, xmlClient.ClientInfo.Screen_width));
            properties.Add(new ModelItem("screen_height", null, xmlClient.ClientInfo.Screen_height));
            properties.Add(new ModelItem("screen_dpi", null, xmlClient.ClientInfo.Screen_Dpi));
            properties.Add(new ModelItem("supported_elements", null, xmlClient.ClientInfo.Elements));

            modelManager.UpdateModel(modelName, properties, ModelUpdateType.complete, xmlClient, 0, null);
        }

        /// <summary>
        /// Notifies event handlers that client disconnected or connection was lost.
        /// </summary>
        /// <param name="client">Reference to a client that disconnected or connection with it is lost.</param>
        public void ClientDisconnected(XmlClient client)
        {
            // A synthetic item with only an id attribute and no properties stands in for the
            // disconnect event.
            CommandItem citem = new CommandItem();
            citem.Attributes["id"] = "public.client.disconnected";
            uIEventManager.HandleEvent(citem, client);
        }

        /// <summary>
        /// Sends server properties to client that just connected.
        /// </summary>
        public void SendServerProperties(CommandItem citem, XmlClient xmlClient)
        {
            //This information should be part of igs.client - the problem is that there is no way to
            // reconnect based on what is in the igs.client properties.
            Command message = new Command(CommandType.Model, 0);
            // A single-item Model command carrying the HTTP port formatted with the invariant
            // culture, so 8080 is sent as "8080" with no group separators.
            CommandItem item = new CommandItem();
            item.Attributes.Add("id", "server.properties");
            item.Properties.Add("http.port", new PropertyEntry("http.port", Settings.HttpServerPort.ToString(CultureInfo.InvariantCulture)));
            message.Items.Add(item);
            xmlClient.SendResponse(message);                        
        }

        /// <summary>
        /// Called from UIProtocolServer.Stop; it releases nothing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

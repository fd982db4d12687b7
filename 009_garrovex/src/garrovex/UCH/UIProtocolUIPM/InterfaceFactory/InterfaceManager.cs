/*
 * Keeps a table of UI interface documents keyed by their interface class and serves them to
 * protocol clients. At construction it reads each concrete interface file of every application and
 * every file in the interfaces root. It also starts file watchers, so later edits to matching
 * files are reparsed and replace the stored entry. When a replaced class was already known, the
 * new document is pushed to every connected client. Requests for a class that is not stored are
 * answered by building a user and client context from the model manager and asking the TelnoVan
 * builder for a generated interface. Resize notifications update client screen data and the
 * public.interfaces model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UIProtocolServer.Core.Common;
using UIProtocolServer.UIPApplication;
using UIProtocolServer.UIProtocolServer;
using System.IO;
using System.Xml;
using garrovex.UCH.UIProtocolUIPM.UIProtocolServer;
using UIProtocolServer.Utils;
using garrovex.UCH.UIProtocolUIPM.UIEventHandling;
using WelneTec.TelnoVan.TelnoVan.Context;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using UIProtocolServer.Core.Interfaces;
using garrovex.UCH.UIProtocolUIPM.ModelHandling;

namespace garrovex.UCH.UIProtocolUIPM.InterfaceFactory
{
    public class InterfaceManager
    {
        /// <summary>
        /// Maps an interface class string to its Interface. LoadInterfaces and
        /// UpdateInterfaceFromContent fill it, and GetInterface, GetInterfaceClass and the
        /// broadcast read it. A class is held at most once, and a later document for the same class
        /// replaces the earlier one.
        /// </summary>
        private readonly Hashtable interfaces;
        /// <summary>
        /// Source of the applications, the model manager, the connected clients and the TelnoVan
        /// builder used by every method here.
        /// </summary>
        private readonly Gal galReference;

        public InterfaceManager(Gal galReference)
        {
            this.galReference = galReference;
            this.interfaces = new Hashtable();
            // Runs last, after the table exists, so files are loaded and watchers started during
            // construction. A failure other than bad XML or a missing class is rethrown out of the
            // constructor.
            LoadInterfaces();
        }

        #region LoadInterfaces
        private void LoadInterfaces()
        {
            List<FileInfo> fileInfoAll = new List<FileInfo>();

            // Gathers each application's listed concrete interface files and sets up a watcher for
            // each of its interface directories.
            foreach (UIPApplication application in galReference.UIPApplications)
            {
                fileInfoAll.AddRange(application.ConcreteInterfaces);

                List<DirectoryInfo> directories = application.GetConcreteInterfaceDirectories();
                foreach (DirectoryInfo uipInterfaceDirectory in directories)
                {
                    // Each watcher reacts only to last-write changes on file names containing
                    // uip.xml, so an edit to main.uip.xml or its backup main.uip.xml~ reaches
                    // OnChanged. The 64 KB buffer holds more pending notifications before they
                    // overflow. Watchers start before the initial files are parsed.
                    FileSystemWatcher watcher = new FileSystemWatcher();
                    watcher.Path = uipInterfaceDirectory.FullName;
                    watcher.NotifyFilter = NotifyFilters.LastWrite;
                    watcher.Filter = "*uip.xml*";
                    watcher.InternalBufferSize = 65536;

                    watcher.Changed += new FileSystemEventHandler(OnChanged);

                    // Begin watching.
                    watcher.EnableRaisingEvents = true;
                }
            }

            // Creates the interfaces root if it is missing and adds every file in it, whatever its
            // name.
            DirectoryInfo unknownInterfacesDir = Directory.CreateDirectory(Settings.InterfacesRoot);
            foreach (FileInfo unknownInterfaceFile in unknownInterfacesDir.GetFiles())
            {
                fileInfoAll.Add(unknownInterfaceFile);
            }

            foreach (FileInfo uipInterfaceFile in fileInfoAll)
            {
                string content;

                // The raw UTF-8 text is what gets stored and sent to clients; the XmlDocument
                // below is used only to find the class.
                using (StreamReader sr = new StreamReader(uipInterfaceFile.FullName, System.Text.Encoding.UTF8))
                {
                    content = sr.ReadToEnd();
                }

                XmlDocument doc = new XmlDocument();
                // With no resolver, external entities and DTDs referenced by the file are not
                // fetched while it loads.
                doc.XmlResolver = null;

                try
                {
                    doc.Load(uipInterfaceFile.FullName);

                    string interfaceClass = null;
                    // If several interface elements exist, the class of the last one wins. A
                    // document with no such element leaves the class null.
                    foreach (XmlNode node in doc.GetElementsByTagName("interface"))
                    {
                        interfaceClass = node.Attributes["class"].Value;
                    }

                    //interface class must be non-null
                    if (interfaceClass != null)
                    {

                        Interface uipInterface = new Interface(interfaceClass, content, new Uri(uipInterfaceFile.FullName));
                        // The file URI is stored with the entry so UpdateInterfaceFromSourceFile
                        // can re-read it later. A later file with the same class overwrites this
                        // entry.
                        interfaces[interfaceClass] = uipInterface;
                    }
                    else
                    {
                        //throw Exception if interface class is null
                        Log.Write(SeverityEnum.ERROR, "InterfaceBuilder", "InteraceManager", "Can not get interface class from interface document => traying to build interface manully");
                        throw new InterfaceBuilderNoInterfaceClassException("cannot find interface class");
                    }

                }
                catch (XmlException xmle)
                {
                    // Malformed XML and a missing class are only logged, and loading goes on with
                    // the next file.
                    Log.Write(SeverityEnum.ERROR, "InterfaceBuilder", "InteraceManager", String.Format("XMLException: {0}, file: {1}", xmle.Message, uipInterfaceFile.FullName));
                }
                catch (InterfaceBuilderNoInterfaceClassException ibe)
                {
                    Log.Write(SeverityEnum.ERROR, "InterfaceBuilder", "InteraceManager", String.Format("Cannot find interface class in file {0} , exception message {1}", uipInterfaceFile.FullName, ibe.Message));
                }
                catch (Exception e)
                {
                    // Any other failure is logged as fatal and rethrown, which ends the loop and
                    // the constructor.
                    Log.Write(SeverityEnum.FATAL, "InterfaceBuilder", "InteraceManager", String.Format("Cannot find interface class in file {0} , exception message {1}", uipInterfaceFile.FullName, e.Message));
                    throw;
                }

            }

        }

        #endregion

        #region UpdateInterface
        /// <summary>
        /// Watcher callback that cuts the path at the first tilde, so a write to main.uip.xml~
        /// reloads main.uip.xml. It then logs the change type and reloads the file.
        /// </summary>
        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            WatcherChangeTypes type = e.ChangeType;
            string filename = e.FullPath;

            // Workaround for Vim ~ backup files
            try
            {
                if (filename.Contains("~"))
                {
                    Log.WriteDebug(String.Format("Interface update tilda workaround: {0}, change type: {1}", filename, type));
                    filename = filename.Substring(0, filename.IndexOf('~'));
                }
            }
            catch (Exception)
            {
                // Do nothing
            }
            // End workaround for Vim ~ baclup files

            Log.WriteDebug(String.Format("Interface update detected: {0}, change type: {1}", filename, type));

            UpdateInterface(filename);
        }

        /// <summary>
        /// Parses the content to find the class, then replaces or adds the table entry. The source
        /// URI is carried over from the existing entry, or is null for a class not seen before.
        /// </summary>
        public void UpdateInterfaceFromContent(string content)
        {
            XmlReader reader = XmlReader.Create(new StringReader(content));
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);

            string interfaceClass = null;
            foreach (XmlNode node in doc.GetElementsByTagName("interface"))
            {
                interfaceClass = node.Attributes["class"].Value;
            }

            if (interfaceClass != null)
            {
                Interface uipInterface = new Interface(interfaceClass, content, interfaces.ContainsKey(interfaceClass) ? ((Interface)interfaces[interfaceClass]).SourceFileUri : null);
                // Only the replacement of a known class is broadcast to clients; a newly added
                // class is just stored.
                if (interfaces.ContainsKey(interfaceClass))
                {
                    interfaces[interfaceClass] = uipInterface;
                    SendUpdatedInterfaceToAllClients(interfaceClass);
                }
                else
                {
                    interfaces.Add(interfaceClass, uipInterface);
                }

            }
            else
            {
                Log.Write(SeverityEnum.ERROR, "InterfaceBuilder", "InteraceManager", "Can not get interface class from interface document => traying to build interface manully");
                // UpdateInterface swallows this exception, while other callers receive it.
                throw new InterfaceBuilderNoInterfaceClassException("cannot find interface class");
            }

        }

        /// <summary>
        /// Sends the whole stored document as a text response to each client in the server's client
        /// list, with no filtering by client.
        /// </summary>
        private void SendUpdatedInterfaceToAllClients(string interfaceClass)
        {
              List<XmlClient> xmlClients = this.galReference.XmlServer.Clients;
                 string interfaceContent = ((Interface)interfaces[interfaceClass]).Content;
                foreach (XmlClient client in xmlClients)
                {
                        client.SendTextResponse(interfaceContent);
                }
             
        }

        /// <summary>
        /// Reads the file as UTF-8 and applies it. Any exception, whether from a missing file, bad
        /// XML or no class, is discarded, so the caller never sees an error.
        /// </summary>
        public void UpdateInterface(string filename)
        {
            try
            {
                string content;

                using (StreamReader sr = new StreamReader(filename, System.Text.Encoding.UTF8))
                {
                    content = sr.ReadToEnd();
                }

                UpdateInterfaceFromContent(content);
            }
            catch (Exception)
            {
                // Do nothing
            }
        }

        #endregion

        #region UpdateInterfaceFromSourceFile
        /// <summary>
        /// Re-reads the file recorded for a class and applies it through
        /// UpdateInterfaceFromContent, which also broadcasts it. The class must already be in the
        /// table, because GetInterface is called here with no client and needs one to generate an
        /// interface.
        /// </summary>
        public void UpdateInterfaceFromSourceFile(string @class)
        {
            Interface @interface = GetInterface(@class, null);
            Uri sourceFileUri = @interface.SourceFileUri;

            string content;
            using (StreamReader sr = new StreamReader(sourceFileUri.LocalPath, System.Text.Encoding.UTF8))
            {
                content = sr.ReadToEnd();
            }

            UpdateInterfaceFromContent(content);
        }

        #endregion

        #region GetInterface

        /// <summary>
        /// Gets interface based on given class and xml client (used for creation of context)
        /// </summary>
        /// <param name="class"></param>
        /// <param name="xmlClient"></param>
        /// <returns></returns>
        public Interface GetInterface(string @class, XmlClient xmlClient)
        {
            return GetInterface(@class, xmlClient, null);
        }

        /// <summary>
        /// Gets interface based on given class and xml client (used for creation of context)
        /// </summary>
        /// <param name="class"></param>
        /// <param name="xmlClient"></param>
        /// <param name="availableSpace"></param>
        /// <returns></returns>
        public Interface GetInterface(string @class, XmlClient xmlClient, Position availableSpace)
        {
            // A null class gives null. A prefixed class such as public.interfaces:main is cut
            // after the first colon, giving main, before the lookup.
            if (@class != null)
            {
                if (@class.StartsWith("public.interfaces:"))
                {
                    @class = @class.Substring(@class.IndexOf(":") + 1);
                }

                // A stored interface is returned as is; availableSpace only matters when an
                // interface is generated.
                if (interfaces.ContainsKey(@class))
                {
                    return (Interface)interfaces[@class];
                }
                else
                {
                    int newUserInt;
                    // If the user name is numeric, current.id in igs.user is set to q00 followed
                    // by that number plus one. For example, user name 4 gives q005. A non-numeric
                    // name leaves current.id unchanged.
                    if (Int32.TryParse(xmlClient.ClientInfo.UserName,out newUserInt))
                    {
                        List<ModelItem> update = new List<ModelItem>();
                        update.Add(new ModelItem("current.id", null, "q00" + (newUserInt + 1)));
                        this.galReference.ModelManager.UpdateModel("igs.user", update, ModelUpdateType.partial, xmlClient, 0, null);
                    }
                     string currentID = this.galReference.ModelManager.GetModel("igs.user").GetModelItem("current.id").Value.ToString();
                     

                     // The client model is refreshed from the client's reported screen data before
                     // it is read. This way the context sees current values, such as a width
                     // changed by a resize.
                     this.UpdateClientModelFromClientInfo(xmlClient.ClientInfo);
                     IModel userModel = galReference.ModelManager.GetModel("igs.user." + currentID);
                     IModel clientModel = galReference.ModelManager.GetModel("igs.client." + xmlClient.ClientInfo.ClientClass);
                     
                    // does model exist
                    if (userModel == null)
                    {
                        // A user id that has no model falls back to igs.user.q001.
                        userModel = galReference.ModelManager.GetModel("igs.user.q001");
                    }

                    ClientProperties clientProperties = new ClientProperties(clientModel);

                    UserProperties userProperties = new UserProperties(userModel);
                    WelneTec.TelnoVan.TelnoVan.Context.Context context = new WelneTec.TelnoVan.TelnoVan.Context.Context(clientProperties, userProperties, null, xmlClient, galReference.ModelManager);

                    // The generated result is not added to the table, so every request for an
                    // unstored class builds it again with the current context.
                    Interface @interface = galReference.UIPM.TelnoVan.GetInterface(@class, context, availableSpace);
                    return @interface;
                }
            }
            else return null;
        }
        #endregion


        /// <summary>
        /// Writes the client's screen width, height, dpi and supported elements as a partial update
        /// to igs.client.&lt;ClientClass&gt;, passing no client.
        /// </summary>
        public void UpdateClientModelFromClientInfo(ClientInfo clientInfo)
        {
            string modelID = string.Format("{0}.{1}", "igs.client", clientInfo.ClientClass);

            List<ModelItem> update = new List<ModelItem>();
            update.Add(new ModelItem("screen_width", null, clientInfo.Screen_width));
            update.Add(new ModelItem("screen_height", null, clientInfo.Screen_height));
            update.Add(new ModelItem("screen_dpi", null, clientInfo.Screen_Dpi));
            update.Add(new ModelItem("supported_elements", null, clientInfo.Elements));

            galReference.ModelManager.UpdateModel(modelID, update, ModelUpdateType.partial, null, 0, null);           

        }



        /// <summary>
        /// Returns the Class of the entry stored under id, or an empty string when there is none.
        /// </summary>
        public string GetInterfaceClass(string id, ClientContext cc)
        {
            if (interfaces.Contains(id))
                return ((Interface)interfaces[id]).Class;
            else
                return "";
        }
         

        /// <summary>
        /// Answers an interface request either with the document text or with an error response.
        /// Every exception becomes an error response plus a log entry, so nothing propagates to the
        /// caller.
        /// </summary>
        public void HandleInterfaceRequest(CommandItem ci, XmlClient xmlClient)
        {
            try
            {
                string @class = ci.Properties["class"].Value;
                Log.Write(SeverityEnum.DEBUG, "InterfaceBuilder", "HandleInterfaceRequest", String.Format("!!!Interface requst for {0} called.", @class));

                Log.Write(SeverityEnum.DEBUG, "InterfaceBuilder", "HandleInterfaceRequest", String.Format("Requested IF class: {0}", @class));

                Interface @interface = null;

                // Available space is passed only when both size properties are present. For
                // example, 800 and 600 give Position(0, 0, 800, 600). Text that is not an integer
                // throws FormatException, which the general catch reports as ClassMissing.
                if (ci.Properties.ContainsKey("widthAvailable")
                    && ci.Properties.ContainsKey("heightAvailable"))
                {
                    int widthAvailable = int.Parse(ci.Properties["widthAvailable"].Value);
                    int heightAvailable = int.Parse(ci.Properties["heightAvailable"].Value);

                    Position availableSpace = new Position(0, 0, widthAvailable, heightAvailable);
                    @interface = GetInterface(@class, xmlClient, availableSpace);
                }
                else
                {
                    @interface = GetInterface(@class, xmlClient);
                }
                if (@interface != null)
                {

                    xmlClient.SendTextResponse(@interface.Content);
                }
                else
                {
                    // With no interface found, a matching public.interfaces model update counts as
                    // an answer; otherwise the client gets InterfaceNotFound.
                    bool isInterfaceAvailable = SendPublicInterfacesModelUpdate(@class, xmlClient);
                    if (!isInterfaceAvailable)
                    {
                        string errMsg = String.Format("Interface of class {0} was not found.", @class);
                        xmlClient.SendErrorResponse("error.interfaces.InterfaceNotFound", "Error", errMsg);
                        Log.Write(SeverityEnum.ERROR, "InterfaceBuilder", "HandleInterfaceRequest", errMsg);
                    }
                }
            }
            catch (KeyNotFoundException knfe)
            {
                // Reached when the request has no class property.
                string errMsg = String.Format("Request message for interface must contain interface class as a property. Ex: {0}", knfe.Message);
                xmlClient.SendErrorResponse("error.interfaces.ClassMissing", "Error", errMsg);
                Log.Write(SeverityEnum.ERROR,"InterfaceBuilder", "HandleInterfaceRequest", errMsg);
            }
            catch (Exception e)
            {
                string errMsg = String.Format("Request message for interface must contain interface class as a property. Ex: {0}", e.Message);
                xmlClient.SendErrorResponse("error.interfaces.ClassMissing", "Error", errMsg);
                Log.Write(SeverityEnum.ERROR, "InterfaceBuilder", "HandleInterfaceRequest", errMsg);
            }
        }

        #region Interface ID comparator
        /// <summary>
        /// Looks up the class in a table of per-device defaults. On a hit it sends the client a
        /// partial public.interfaces update carrying that default and returns true; otherwise it
        /// returns false.
        /// </summary>
        private bool SendPublicInterfacesModelUpdate(string interfaceClass, XmlClient xmlClient)
        {
            Hashtable defaultInterfacesForDevices = new Hashtable();

            bool isInterfaceAvailable = false;
            if (defaultInterfacesForDevices.ContainsKey(interfaceClass))
            {
                List<ModelItem> update = new List<ModelItem>();
                update.Add(new ModelItem(interfaceClass, defaultInterfacesForDevices[interfaceClass].ToString(), null));

                galReference.ModelManager.UpdateModel("public.interfaces", update, ModelUpdateType.partial, xmlClient, 0, null);

                isInterfaceAvailable = true;
            }
            return isInterfaceAvailable;
        }
        #endregion

        #region HandleClientUpdatedRequest

        /// <summary>
        /// Acts only on the id public.window.resize. It stores the new width and height in the
        /// client's info, which UpdateClientModelFromClientInfo copies to the client model on the
        /// next generated interface request. It then updates public.interfaces with an item named
        /// by the root class that carries public.interfaces:&lt;root&gt;, the prefix GetInterface
        /// strips.
        /// </summary>
        public void HandleClientUpdatedRequest(CommandItem ci, XmlClient xmlClient)
        {
            if (ci.Attributes["id"] == "public.window.resize")
            {
                string modelID = "igs.client." + xmlClient.ClientInfo.ClientClass;
                // A missing or non-numeric property throws out of this method, since nothing here
                // catches it.
                xmlClient.ClientInfo.Screen_width = int.Parse(ci.Properties["width"].Value);
                xmlClient.ClientInfo.Screen_height = int.Parse(ci.Properties["height"].Value);

                string rootClass = ci.Properties["root"].Value;

                List<ModelItem> update = new List<ModelItem>();
                update.Add(new ModelItem(rootClass, "public.interfaces:" + rootClass, ""));

                galReference.ModelManager.UpdateModel("public.interfaces", update, ModelUpdateType.partial, xmlClient, 0, null);
            }
        }
        #endregion
    }
}

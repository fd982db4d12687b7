/*
 * Keeps every model in memory, loads them from XML files at start-up, applies updates and pushes
 * each change to connected clients as XML model commands. The constructor gathers the data, style
 * and text folders plus each application's model files, and ParseModelsXML files every model under
 * its id in a variant container, so one id can hold several variant models. Reads and updates
 * always act on the container's default-variant model. The full UpdateModel overload is the hub:
 * it merges or creates the model, notifies clients for each alias, raises model-update events,
 * reapplies variants when the language or variant model changes, and saves persistent updates
 * inside the data folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using EventProtocolCommunicator.EventHandlingAPI;
using ModelUpdateType = garrovex.UCH.UIProtocolUIPM.UIEventHandling.ModelUpdateType;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using UIProtocolServer.Core.Interfaces;
using UIProtocolServer.ModelHandling;
using UIProtocolServer.UIPApplication;
using UIProtocolServer.UIProtocolServer;
using garrovex.UCH.UIProtocolUIPM.UIProtocolServer;
using ModelVariant = UIProtocolServer.ModelHandling.ModelVariant;
using garrovex.UCH.UIProtocolUIPM.UIEventHandling;
using UIProtocolServer.Utils;

namespace garrovex.UCH.UIProtocolUIPM.ModelHandling
{
    /// <summary>
    /// Event handler that only writes incoming URC value updates to the console; it holds the
    /// manager reference but does not use it to change any model.
    /// </summary>
    class UpdateURCModelEventHandler : IEventHandler
    {
        private ModelManager _modelManagerReference;

        public UpdateURCModelEventHandler(ModelManager modelManager)
        {
            _modelManagerReference = modelManager;
        }

        /// <summary>
        /// The event id this handler answers to.
        /// </summary>
        public string getId()
        {
            return "public.URC.updateValues";
        }


        /// <summary>
        /// Prints the event's socket.name, key and value properties as "socket - key: value" and
        /// returns an empty string as its result.
        /// </summary>
        public string handleEvent(EventProtocolCommunicator.EventHandlingObjects.Event e)
        {
            Console.WriteLine(
                string.Format("{0} - {1}: {2}", e.getProperties()["socket.name"], e.getProperties()["key"],
                              e.getProperties()["value"]));
            return "";
        }
    }

    /// <summary>
    /// Manages all client models (adding, updating, deleting).
    /// </summary>
    public class ModelManager : IModelManager
    {
        /// <summary>
        /// The owning Gal, used for the application list, the XML server's clients and the UI event
        /// manager.
        /// </summary>
        public Gal GalReference
        {
            get { return _galReference; }
        }
        /// <summary>
        /// Stores pair modelId (string), model object
        /// </summary>
        private readonly Hashtable _models;

        private readonly Gal _galReference;

        /// <summary>
        /// Returns every file in the directory, and with useSubdirectories set, every file below it
        /// through recursion, with no filter on name or extension.
        /// </summary>
        private List<FileInfo> GetModelFiles(DirectoryInfo directory, bool useSubdirectories)
        {
            var fileList = new List<FileInfo>(directory.GetFiles());

            if (useSubdirectories)
            {
                foreach (var dir in directory.GetDirectories())
                {
                    fileList.AddRange(GetModelFiles(dir, useSubdirectories));
                }
            }
            return fileList;
        }

        /// <summary>
        /// Loads common models
        /// </summary>
        public ModelManager(Gal galReference)
        {
            // Must be set first, because the application loop below reads its UIPApplications.
            this._galReference = galReference;

            // Wrapped as synchronized because models are read and updated from client handlers as
            // well as during loading.
            this._models = Hashtable.Synchronized(new Hashtable());

            // CreateDirectory returns the folder and creates it when absent, so a missing folder
            // adds no files instead of throwing; data is searched recursively.
            var dataModelFiles = GetModelFiles(Directory.CreateDirectory(Settings.InterfacesRoot + "data/"), true);
                                 
            // Style and text folders are read only at their top level.
            dataModelFiles.AddRange(
                Directory.CreateDirectory(Settings.InterfacesRoot + "style/").GetFiles());
            dataModelFiles.AddRange(
                Directory.CreateDirectory(Settings.InterfacesRoot + "text/").GetFiles());

            foreach (UIPApplication application in this._galReference.UIPApplications)
            {
                dataModelFiles.AddRange(application.Models);
            }

            // Files are parsed in list order, so when two files define the same id, the model read
            // first ends up first in that id's container.
            foreach (var file in dataModelFiles)
            {
                string data;
                using (
                    StreamReader reader = new StreamReader(file.FullName, Encoding.UTF8))
                {
                    data = reader.ReadToEnd();
                }
                ParseModelsXML(data);
            }
        }

        /// <summary>
        /// Chooses the user's language by numeric priority and writes it into the default variant
        /// model, which in turn triggers variant reapplication for all clients.
        /// </summary>
        private void SetModelVariantByUserProperties(UserProperties userProperties)
        {
            List<Property> programLanguage = userProperties.GetProperties("language");
            if (programLanguage.Count > 0)
            {
                Property userLocale = programLanguage[0];
                foreach (Property language in programLanguage)
                {
                    // Values are parsed with the invariant culture, so "0.8" works on any server
                    // locale; a value that is not a number makes double.Parse throw. Example:
                    // igs.de at 0.8 and igs.en at 0.5 selects igs.de.
                    if (double.Parse(language.Value, NumberStyles.Any, NumberFormatInfo.InvariantInfo) > double.Parse(userLocale.Value, NumberStyles.Any, NumberFormatInfo.InvariantInfo))
                    {
                        userLocale = language;//choose higher priority
                    }
                }

                // Keeps the text after the first dot, so "igs.de" becomes "de"; a name without a
                // dot is kept whole because IndexOf returns -1.
                string locale = userLocale.Name.Substring(userLocale.Name.IndexOf(".") + 1);//trim owner (e.g. igs)

                List<ModelItem> update = new List<ModelItem>();
                update.Add(new ModelItem("language", null, locale));

                // Sent with no client, so every connected client receives the new language.
                UpdateModel("public.model.variant.default", update, ModelUpdateType.complete, null, 0, "");

            }
        }

        /// <summary>
        /// If any values to update not found inside model, they are added to the model.
        /// </summary>
        /// <param name="modelId"></param>
        /// <param name="valuesToUpdate"></param>
        public List<ModelItem> UpdateModel(string modelId, ModelUpdateOrigin modelUpdateOrigin, List<ModelItem> valuesToUpdate, 
            ModelUpdateType modelUpdateType)
        {
            // A known id keeps the type of its default variant; an unknown id, or a container
            // without a default model, is created as a Server model.
            ModelType modelType = ModelType.Server;
            if (this._models.ContainsKey(modelId))
            {
                var container = (ModelVariantCollectionContainer)this._models[modelId];
                var model = container.GetModelForDefaultVariant();
                if(model != null)
                    modelType = model.ModelType;
            }

            // Sends to all clients with no duration or interpolation.
            return UpdateModel(modelId, modelUpdateOrigin, modelType, valuesToUpdate, modelUpdateType, null, 0, null);
        }

        /// <summary>
        /// Update coming from a client request: origin is Unknown and a model created here is typed
        /// Client; xmlClient limits the notification to one client, or null sends it to all.
        /// </summary>
        public List<ModelItem> UpdateModel(string id, List<ModelItem> valuesToUpdate, ModelUpdateType updateType, XmlClient xmlClient, int duration, string interpolation)
        {
            return UpdateModel(id, ModelUpdateOrigin.Unknown, ModelType.Client, valuesToUpdate, updateType, xmlClient, duration, interpolation);
        }

        /// <summary>
        /// Sets a single named value with its key as a complete update sent to all clients.
        /// </summary>
        public void UpdateModel(string modelId, string name, string value, string key)
        {

            List<ModelItem> valuesToUpdate = new List<ModelItem>();
            valuesToUpdate.Add(new ModelItem(name, key, value));

            UpdateModel(modelId, ModelUpdateOrigin.Unknown, ModelType.Client, valuesToUpdate, ModelUpdateType.complete, null, 0, null);
        }

        /// <summary>
        /// Only the default variant of an existing id is changed; other variants keep their values.
        /// </summary>
        public List<ModelItem> UpdateModel(string id, ModelUpdateOrigin modelUpdateOrigin, ModelType modelType, List<ModelItem> valuesToUpdate, ModelUpdateType updateType, XmlClient xmlClient, int duration, string interpolation)
        {
            Model model = null;

            if (this._models.ContainsKey(id))
            {
                var container = (ModelVariantCollectionContainer)this._models[id];
                model = container.GetModelForDefaultVariant();
                if (model != null)
                {
                    foreach (ModelItem item in valuesToUpdate)
                    {
                        bool added = false;

                        try
                        {
                            // Every item with a matching name is overwritten, including
                            // duplicates, and both value and key are replaced, so an update
                            // without a key clears a stored key.
                            foreach (ModelItem modelItem in model.Values)
                            {
                                if (item.Name == modelItem.Name)
                                {
                                    modelItem.Value = item.Value;
                                    modelItem.Key = item.Key;
                                    added = true;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An error while matching is logged and the item is still appended
                            // below if no match was recorded.
                            Log.Write(SeverityEnum.ERROR, ex.Message + ex.StackTrace);
                        }

                        // Names not found are appended, so a complete update never removes existing
                        // items.
                        if (added == false)
                        {
                            model.Values.Add(item);
                        }
                    }
                }
            }
            else
            {
                // create new model
                var container = new ModelVariantCollectionContainer(id, this);
                // Model copies the items into its own list, but the ModelItem objects themselves
                // are shared with valuesToUpdate.
                var newModel = new Model(this, id, valuesToUpdate, modelType);
                container.Models.Add(newModel);
                this._models.Add(id, container);
                model = newModel;
            }

            // Notify client about the change
            if (model != null)
            {
                // Locking the model serializes notifications for the same model across threads.
                lock (model)
                {
                    foreach (string alias in model.Aliases)
                    {
                        // Only the changed items are sent, not the full model, once for each
                        // alias; a new model has its id as its only alias.
                        NotifyClientAboutModelUpdate(alias, valuesToUpdate, xmlClient, updateType, duration, interpolation);
                    }
                }
            }

            // Handle model update events
            _galReference.UIEventManager.HandleModelUpdateEvent(id, xmlClient, valuesToUpdate);

            // A change to igs.user reads current.id, loads the model igs.user.<id> and derives the
            // language from it; both models and current.id must exist for this step.
            if (id == "igs.user")
            {
                string userId = GetModel("igs.user").GetModelItem("current.id").Value.ToString();
                IModel userModel = GetModel(string.Format("igs.user.{0}", userId));

                SetModelVariantByUserProperties(new UserProperties(userModel));
            }

            // The default variant model decides which variant each container serves, so a change
            // here must resend all multi-variant models.
            if (id == "public.model.variant.default")
            {
                this.UpdateDefaultModelVariant(id, valuesToUpdate, xmlClient);
            }

            if (updateType == ModelUpdateType.persistent)
            {
                if (model != null)
                {
                    // Both paths are made absolute so relative parts like ".." are resolved before
                    // comparing. Example: root /ui and id "a.b" give /ui/data/a.b.xml, which
                    // starts with /ui/data/ and is saved; an id resolving above data is logged
                    // instead.
                    string dataFolder = Path.GetFullPath(string.Format("{0}/data/", Settings.InterfacesRoot));
                    string modelPath = Path.GetFullPath(string.Format("{0}/data/{1}.xml", Settings.InterfacesRoot, model.Id));
                    if (modelPath.StartsWith(dataFolder, StringComparison.OrdinalIgnoreCase))
                    {
                        // Saves the whole current model content, not only the changed items.
                        model.Save(modelPath);
                    }
                    else
                    {
                        Log.Write(SeverityEnum.ERROR, "ModelManager", "UpdateModel",
                                  string.Format("Model {0} cannot be stored outside of the data folder.", model.Id));
                    }
                }
            }

            // Returns the same list that was passed in, whose items may now be held by the model.
            return valuesToUpdate;
        }


        /// <summary>
        /// Resends the current default-variant values of every container holding more than one
        /// variant, as a partial update, so clients switch to the variant just selected;
        /// single-model containers are skipped.
        /// </summary>
        private void UpdateDefaultModelVariant(string id, List<ModelItem> valuesToUpdate, XmlClient xmlClient)
        {

            foreach (object entry in this._models.Values)
            {
                if (entry is ModelVariantCollectionContainer)
                {
                    var container = (ModelVariantCollectionContainer)entry;
                    if (container.Models.Count > 1)
                    {
                        Model model = container.GetModelForDefaultVariant();

                        NotifyClientAboutModelUpdate(model.Id, model.Values, xmlClient, ModelUpdateType.partial, 0, null);//force to reapply new variant
                    }
                }
            }
        }

        /// <summary>
        /// Builds one model command with one item carrying id, update type and the optional
        /// duration and interpolation, adds one property per changed item, then sends it.
        /// </summary>
        private void NotifyClientAboutModelUpdate(string id, List<ModelItem> valuesToUpdate, XmlClient xmlClient, ModelUpdateType updateType,
                                                int duration, string interpolation)
        {
            Command userModelCommand = new Command(CommandType.Model, 1);
            userModelCommand.Items[0].Attributes.Add("id", id);
            userModelCommand.Items[0].Attributes.Add("update", updateType.ToString());
            if (duration > 0)
            {
                // Duration is written with the invariant culture and only when positive; zero
                // means no duration attribute.
                userModelCommand.Items[0].Attributes.Add("duration", duration.ToString(CultureInfo.InvariantCulture));
            }
            if (interpolation != null)
            {
                userModelCommand.Items[0].Attributes.Add("interpolation", interpolation);
            }

            var sockets = new List<KeyValuePair<string, string>>();

            foreach (ModelItem modelItem in valuesToUpdate)
            {
                // socket name - trim '/' char from beginning of string
                var socketName = modelItem.Name;
                // Items must carry a non-empty name; on a null or empty name the method returns
                // before anything is sent for the whole batch.
                if (socketName == null) return;
                if (socketName == "") return;
                // A leading slash is dropped, so "/power" is sent as "power".
                if (socketName.Substring(0, 1) == "/")
                    socketName = socketName.Substring(1);

                // socket value
                string socketValue = null;
                if (modelItem.Value != null)
                    socketValue = modelItem.Value.ToString();
                // socket key
                var socketKey = modelItem.Key;
                
                // add model item to the list of model,socketname,value
                sockets.Add(new KeyValuePair<string, string>(socketName, socketValue));

                // add model item to the outgoing XML command
                try
                {
                    // Properties are keyed by socket name, so a second item with the same name
                    // throws ArgumentException; it is logged and the first entry is kept.
                    userModelCommand.Items[0].Properties.Add(socketName, new PropertyEntry(socketName, socketKey, socketValue));
                }
                catch (ArgumentException ex)
                {
                    string message = string.Format(
                        "Duplicate socket element update for socket: {0}, socket element name {1}, socket element value {2}. The exception meesage: {3}",
                        id, socketName, socketValue, ex.Message);
                    Log.Write(SeverityEnum.ERROR, "Gal", "UpdateClinet", message);
                }
            }

            // send model to client
            if (xmlClient == null)
            {
                // No target client means broadcast to every client connected to the XML server.
                foreach (XmlClient client in _galReference.XmlServer.Clients)
                {
                    client.SendResponse(userModelCommand);
                }
            }
            else
            {
                xmlClient.SendResponse(userModelCommand);
            }
        }

        /// <summary>
        /// Returns model value as a string. If model or value is not found, null is returned.
        /// </summary>
        /// <param name="modelId"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetModelValue(string modelId, string name)
        {
            try
            {
                Model model = GetModel(modelId);

                if (model != null)
                {
                    ModelItem modelItem = model.GetModelItem(name);

                    if (modelItem != null)
                    {
                        // An item present with a null value also yields null, so callers cannot
                        // tell it from a missing item.
                        if (modelItem.Value != null)
                        {
                            return modelItem.Value.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.ERROR, ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Returns model key. If model or value is not found, null is returned.
        /// </summary>
        /// <param name="modelId"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetModelKey(string modelId, string name)
        {
            try
            {
                Model model = GetModel(modelId);

                if (model != null)
                {
                    ModelItem modelItem = model.GetModelItem(name);

                    if (modelItem != null)
                    {
                        return modelItem.Key;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.ERROR, ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Returns the default-variant model for the id, or null when the id was never loaded or
        /// created.
        /// </summary>
        public Model GetModel(string id)
        {
            if (this._models.ContainsKey(id))
            {
                var container = (ModelVariantCollectionContainer)this._models[id];

                return container.GetModelForDefaultVariant();
            }
            else
                return null;
        }

        /// <summary>
        /// Sends public.application model to client.
        /// </summary>
        /// <param name="xmlClient"></param>
        public void SendApplicationModel(XmlClient xmlClient)
        {
            List<ModelItem> sockets = new List<ModelItem>();
            // The root value comes from the requesting client's root interface class, so each
            // client gets its own public.application content.
            sockets.Add(new ModelItem("root", xmlClient.ClientInfo.RootInterfaceClass, null));
            // Sent only to this client; the first call creates the public.application model as a
            // Client model.
            UpdateModel("public.application", sockets, ModelUpdateType.complete, xmlClient, 0, null);
        }

        /// <summary>
        /// Answers a client's request for a model by id.
        /// </summary>
        public void HandleModelRequest(CommandItem ci, XmlClient xmlClient)
        {
            try
            {
                string modelId = ci.Properties["id"].Value;
                Model model = GetModel(modelId);

                // filter public.application, no need to save it.
                if (model != null && modelId != "public.application")
                {
                    // The requested id is passed as the alias written into the XML, so the reply
                    // carries the id the client asked for.
                    xmlClient.SendTextResponse(model.GetXmlContent(modelId));
                }
                else
                {
                    switch (modelId)
                    {
                        // public.application is always rebuilt for the asking client instead of
                        // returning the stored copy, since its content depends on that client.
                        case "public.application":
                            {
                                SendApplicationModel(xmlClient);
                            }
                            break;
                        // public.interfaces gets no reply here when no such model exists.
                        case "public.interfaces":
                            {
                            }
                            break;
                        default:
                            {
                                string message = string.Format("Model with id {0} was not found.", modelId);
                                xmlClient.SendErrorResponse("error.model.notFound", "Error", message);
                                Log.Write(SeverityEnum.ERROR, "Gal", "HandleModelRequest", message);
                            }
                            break;
                    }

                }
            }
            // Execption of ci.Properties["id"], model without id.
            catch (KeyNotFoundException ex)
            {
                // Reached when the request has no id property; reported to the client and logged
                // at debug level.
                string message = string.Format("Model request must contain id as a property, message: {0}", ex.Message);
                xmlClient.SendErrorResponse("error.interfaces.ClassMissing", "Error", message);
                Log.Write(SeverityEnum.DEBUG, "ModelManager", "HandleModelRequest", message);
            }
        }

        /// <summary>
        /// Reads every models element and each direct model child, building a Server-type model
        /// from its property elements and optional variant element.
        /// </summary>
        private void ParseModelsXML(string modelXML)
        {
            XmlReader reader = XmlReader.Create(new StringReader(modelXML));
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);

            foreach (XmlNode modelsNode in doc.GetElementsByTagName("models"))
            {
                //Iterate through all interfaces nodes.
                foreach (XmlNode modelNode in modelsNode.SelectNodes("model"))
                {
                    // Each model element is expected to have an id attribute.
                    string modelId = modelNode.Attributes["id"].Value;
                    List<ModelItem> modelItems = new List<ModelItem>();

                    foreach (XmlNode xProperty in modelNode.SelectNodes("./property"))
                    {
                        XmlAttribute propertyName = xProperty.Attributes["name"];
                        XmlAttribute propertyValue = xProperty.Attributes["value"];
                        XmlAttribute propertyKey = null;
                        propertyKey = xProperty.Attributes["key"];

                        // Properties without a name are logged and skipped; a missing key or value
                        // becomes an empty string, not null.
                        if (propertyName != null)
                        {
                            string key = "";
                            if (propertyKey != null)
                                key = propertyKey.Value;

                            string value = "";
                            if (propertyValue != null)
                                value = propertyValue.Value;

                            ModelItem modelItem = new ModelItem(propertyName.Value, key, value);
                            modelItems.Add(modelItem);
                        }
                        else
                        {
                            Log.Write(SeverityEnum.ERROR, "ModelManager", "ParseModelsXML", string.Format("Bad Model Property. Atributes id and name are mandatory"));
                        }
                    }

                    var model = new Model(this, modelId, modelItems, ModelType.Server);

                    // variant information
                    XmlNode variantNode = modelNode.SelectSingleNode("variant");
                    {
                        if (variantNode != null)
                        {
                            // Variant data is read from the model's variant child element.
                            model.Variant = new ModelVariant(variantNode);
                        }
                    }



                    // A repeated id does not replace the existing model; it adds another variant
                    // to the same container.
                    if (!this._models.ContainsKey(modelId))
                    {
                        var container = new ModelVariantCollectionContainer(modelId, this);
                        container.Models.Add(model);
                        this._models.Add(modelId, container);
                    }
                    else
                    {
                        // add model to the collection of defined variant models
                        var container = (ModelVariantCollectionContainer)this._models[modelId];
                        container.Models.Add(model);
                    }



                }
            }
        }

        /// <summary>
        /// Invalidates the model once per connected client; the values are cleared on each pass,
        /// which has no further effect after the first.
        /// </summary>
        public void InvalidateModel(string modelId)
        {
            foreach (XmlClient client in _galReference.XmlServer.Clients)
            {
                InvalidateModel(modelId, client);
            }
        }


        /// <summary>
        /// The model id must be registered; the cast container is used directly.
        /// </summary>
        public void InvalidateModel(string modelId, XmlClient xmlClient)
        {
            // clear out the models
            foreach (Model model in ((ModelVariantCollectionContainer) this._models[modelId]).Models)
            {
                // Clears the values of every variant of the id, not only the default one, so later
                // reads see empty models until updated.
                model.Values.Clear();
            }

            Command invalidateModelCommand = new Command(CommandType.Model, 0);
            CommandItem ci = new CommandItem();
            ci.Attributes.Add("id", modelId);
            ci.Attributes.Add("update", "invalidate");
            invalidateModelCommand.Items.Add(ci);
            // Sends an empty model item with update="invalidate" to the one given client.
            xmlClient.SendResponse(invalidateModelCommand);
        }


        /// <summary>
        /// Resolves a "modelId:property" key by reading that property from the named model's
        /// default variant.
        /// </summary>
        public string ResolveKeyValue(string modelKey)
        {
            // Empty or null keys and keys without a colon resolve to null.
            if(string.IsNullOrEmpty(modelKey)) return null;
            if (!modelKey.Contains(":")) return null;

            // example of the key: 
            // urc.channel:current.channel
            string modelKeyId = modelKey.Substring(0, modelKey.IndexOf(":"));
            // Splits at the first colon, so "urc.channel:current.channel" gives model urc.channel
            // and property current.channel.
            string modelKeyProperty = modelKey.Substring(modelKey.IndexOf(":") + 1);

            // The model before the colon must be registered; Model.GetModelValue follows the
            // target item's own key in turn, so chained keys resolve step by step.
            return ((ModelVariantCollectionContainer)this._models[modelKeyId])
                .GetModelForDefaultVariant().GetModelValue(modelKeyProperty);
        }

        /// <summary>
        /// Prefers the value a property's key points to, and falls back to the property's own value
        /// when the key is null or empty.
        /// </summary>
        public string GetResolvedModelValue(string modelId, string propertyName)
        {
            string modelKey = GetModelKey(modelId, propertyName);
            if (!string.IsNullOrEmpty(modelKey))
            {
                return ResolveKeyValue(modelKey);
            }
            // fallback
            return GetModelValue(modelId, propertyName);
        }
    }
}

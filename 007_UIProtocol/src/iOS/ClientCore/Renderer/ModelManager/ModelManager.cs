/*
 * Holds the client's models by id and applies updates to them, either from a server XML message or
 * from single-value calls. A "models" message is applied model by model. The update type decides
 * whether values are merged or cleared first, or whether the model is invalidated. The model is
 * then stored, the ClientManager gets old and new items, and PropertyChanged and CollectionChanged
 * fire per item with ids such as "Model[menu][title]". The indexers ask the server once for a
 * missing model and store an empty placeholder; invalidation clears and drops a model and
 * announces "invalidate[id]".
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml;
using UIProtocol.Client;
using UIProtocol.UiClientCore.Managers;
using UIProtocol.UiClientCore.Renderer;
using UiTv.Renderer;
using UiTv.Renderer.ModelManager;
using UiTv.Utils;

#endregion

namespace UIProtocol.iOS.ClientCore.Renderer.ModelManager
{
    public class ModelManager : INotifyPropertyChanged, INotifyCollectionChanged
    {
        private readonly ClientManager _clientManagerReference;

        /// <summary>
        /// Maps model id to Model. Entries are removed only by InvalidateModel.
        /// </summary>
        private readonly Hashtable _models;

        /// <summary>
        /// Holds the ids for which a ModelRequest was sent. No entry is ever removed, so once a
        /// requested model has been invalidated, later indexer lookups of that id return null
        /// instead of requesting it again.
        /// </summary>
        private readonly Hashtable _requests;

        /// <summary>
        /// Numbers each XML update in the log only. Post-increment makes the first update 0, and it
        /// advances even when the message has no models node.
        /// </summary>
        private int _modelUpdateId = 0;

        public ModelManager(ClientManager clientManagerReference)
        {
            _clientManagerReference = clientManagerReference;
            _models = new Hashtable();
            _requests = new Hashtable();
        }

        private void UpdateModel(Model model)
        {
            if (_models.Contains(model.Id))
            {
                _models[model.Id] = model;
            }
            else
            {
                _models.Add(model.Id, model);
            }
        }

        public void UpdateModel(XmlNode rootNode)
        {
            var updateId = _modelUpdateId++;
            Log.WriteSpecial(String.Format("Parsing model update {0} (start) ...", updateId), 2);
            var modelsNode = rootNode.SelectSingleNode("models");
            if (modelsNode == null)
                return;

            foreach (XmlNode modelNode in modelsNode.SelectNodes("model"))
            {
                var modelId = modelNode.Attributes["id"].Value;
                Log.WriteSpecial(String.Format("Parsing model {0} -> update id ({1})", modelId, updateId), 3);
                Model newModel;

                // An existing model is updated in place. A new one is stored only when the update
                // type is partial, complete or persistent; for "invalidate" or an unknown type it
                // is not stored.
                if (_models.Contains(modelId))
                {
                    Log.WriteSpecial(String.Format("Model {0} already exists -> update ({1})", modelId, updateId), 2);
                    newModel = (Model) _models[modelId];
                }
                else
                {
                    Log.WriteSpecial(String.Format("Model {0} is new -> adding ({1})", modelId, updateId), 2);
                    newModel = new Model(modelId, this);
                }

                PerformModelUpdate(newModel, modelNode, false);
            }
        }

        private void PerformModelUpdate(Model newModel, XmlNode modelNode, bool waiting)
        {
            var modelId = modelNode.Attributes["id"].Value;

            // When attributes are absent, the defaults are a "partial" merge, no interpolation and
            // duration 0. A duration that does not parse also ends as 0, since TryParse sets its
            // out value to 0 on failure.
            var updateType = "partial";
            if (modelNode.Attributes["update"] != null)
            {
                updateType = modelNode.Attributes["update"].Value;
            }
            string interpolation = null;
            if (modelNode.Attributes["interpolation"] != null)
            {
                interpolation = modelNode.Attributes["interpolation"].Value;
            }

            var duration = 0;
            if (modelNode.Attributes["duration"] != null)
            {
                int.TryParse(modelNode.Attributes["duration"].Value, out duration);
            }

            // A "complete" update discards all current values first, so items missing from the
            // message disappear. "persistent" only warns and is then applied like "partial".
            if (updateType == "complete")
            {
                newModel.Values.Clear();
            }
            if (updateType == "persistent")
            {
                Log.Write(SeverityEnum.Warning, "Persistent updates currently not supported by UiTv");
            }

            if (modelNode != null)
            {
                List<KeyValuePair<ModelItem, ModelItem>> updatedValues;
                switch (updateType)
                {
                    case "persistent":
                    case "complete":
                    case "partial":
                        updatedValues = new List<KeyValuePair<ModelItem, ModelItem>>();

                        var props = SupportMethods.ParseProperties(modelNode);
                        foreach (DictionaryEntry entry in props)
                        {
                            var itemName = ((Property) entry.Value).Name;
                            var itemKey = ((Property) entry.Value).Key;
                            var itemValue = ((Property) entry.Value).Value;
                            // Null keys and values are stored as empty strings, so neither the
                            // model nor the ModelItem pairs carry null for them.
                            if (itemKey == null) itemKey = "";
                            if (itemValue == null) itemValue = "";

                            // Taken before UpdateValue, so each pair holds the item as it was and
                            // a fresh ModelItem built from the incoming values.
                            var previousModelItem = newModel.GetValueAsModelItemCopy(itemName);
                            // Removed first, so the model holds one subscription however often it
                            // is updated.
                            newModel.PropertyChanged -= ModelPropertyChanged;
                            newModel.PropertyChanged += ModelPropertyChanged;
                            newModel.UpdateValue(itemName, itemKey, itemValue, interpolation, duration);

                            updatedValues.Add(new KeyValuePair<ModelItem, ModelItem>(previousModelItem,
                                new ModelItem(newModel, itemName, itemKey, itemValue, interpolation, duration)));
                        }
                        break;
                    case "invalidate":
                        if (_models.Contains(modelId))
                        {
                            // Only a held model is invalidated; the properties of an invalidate
                            // update are not read.
                            InvalidateModel(modelId);
                        }
                        return;
                    default:
                        return;
                }
                // For "server.properties" the HTTP port is copied into the client's server
                // properties before any listener hears of the update.
                if (modelId == "server.properties") UpdateServerInfo(newModel);
                UpdateModel(newModel);

                // The ClientManager is told first; then each item raises its events. For model
                // "menu" item "title" the ids are "Model[menu][title]" and "Model[menu,title]",
                // the latter passed as both new and old item of a Replace.
                _clientManagerReference.ModelUpdated(newModel, updatedValues);

                foreach (var entry in updatedValues)
                {
                    if (PropertyChanged != null)
                    {
                        // The same "Model[menu][title]" form as the string overload raises, which
                        // bound elements read.
                        string propId = string.Format("Model[{0}][{1}]", modelId, entry.Value.Name);
                        PropertyChanged(this, new PropertyChangedEventArgs(propId));
                    }
                    if (CollectionChanged != null)
                    {
                        string collId = string.Format("Model[{0},{1}]", modelId, entry.Value.Name);
                        CollectionChanged(this,
                            new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, collId, collId));
                    }
                }

                // The model was stored just above, so unless a handler removed it meanwhile,
                // ModelAdded fires on every applied update, including updates to models that
                // already existed.
                if (_models.Contains(modelId))
                    if (ModelAdded != null) ModelAdded(this, new ModelAddedEventHandlerArgs(modelId));
            }
        }

        private void UpdateServerInfo(Model serverInfoModel)
        {
            foreach (object o in serverInfoModel.Values.Values)
            {
                if (o is ModelItem)
                {
                    switch (((ModelItem) o).Name)
                    {
                        // Only "http.port" is read. A value that does not parse as an int is
                        // ignored, and the previous port is kept.
                        case "http.port":
                            try
                            {
                                _clientManagerReference.ServerProperties.HttpPort =
                                    int.Parse(((ModelItem) o).Value.ToString());
                            }
                            catch
                            {
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Any change inside a model is passed on as the bare name "Model", which carries no id, so
        /// bound elements ignore it.
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs ea)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Model"));
            }
        }

        public void UpdateModel(string modelId, string name, string key, object value)
        {
            UpdateModel(modelId, name, key, value, null, 0);
        }

        /// <summary>
        /// A held model is updated and announced with "Model[id][name]" and then "Model". An
        /// unknown id creates and stores the model without raising any event.
        /// </summary>
        public void UpdateModel(string modelId, string name, string key, object value, string interpolation,
            int duration)
        {
            if (_models.Contains(modelId))
            {
                ((Model) _models[modelId]).UpdateValue(name, key, value, interpolation, duration);

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(string.Format("Model[{0}][{1}]", modelId, name)));
                    PropertyChanged(this, new PropertyChangedEventArgs("Model"));
                }
            }
            else
            {
                var newModel = new Model(modelId, this);
                newModel.UpdateValue(name, key, value, interpolation, duration);
                _models.Add(modelId, newModel);
            }
        }

        /// <summary>
        /// Checks only the stored models and, unlike the indexers, never asks the server.
        /// </summary>
        public bool Contains(string modelId)
        {
            return _models.Contains(modelId);
        }

        /// <summary>
        /// Returns the manager itself, so Model[id] inside this class goes through the indexer
        /// below and can send a model request.
        /// </summary>
        public ModelManager Model
        {
            get { return this; }
        }

        /// <summary>
        /// An unknown id with a server connection sends one request and reads the model it brings,
        /// or stores an empty placeholder model when none came. Without a connection it yields null
        /// and stores nothing. The setter does nothing.
        /// </summary>
        public object this[string modelIndex, string keyIndex]
        {
            get
            {
                Model model = null;
                if (_models.Contains(modelIndex))
                {
                    model = (Model) _models[modelIndex];
                }
                else
                {
                    if (_clientManagerReference.UiProtocolServerCommManager != null)
                    {
                        // After a request the getter always stores a model, so an id that was
                        // requested yet is not held has since been removed by InvalidateModel.
                        if (_requests.ContainsKey(modelIndex))
                        {
                            //wait for an model update
                            return null;
                        }
                        _requests.Add(modelIndex, 1);

                        _clientManagerReference.UiProtocolServerCommManager.UIProtocolServerClient.ModelRequest(
                            modelIndex);
                        if (_models.Contains(modelIndex))
                        {
                            model = (Model) _models[modelIndex];
                        }
                        else
                        {
                            var newModel = new Model(modelIndex, this);
                            _models.Add(modelIndex, newModel);
                            model = newModel;
                        }
                    }
                }

                if (model != null)
                {
                    return model[keyIndex];
                }
                else return null;
            }
            set { }
        }

        /// <summary>
        /// Does the same lookup as the two-key indexer but returns the Model itself. A held model
        /// comes back directly; an unknown id with a server connection sends one request and
        /// returns the model it brought or a new empty placeholder. It returns null without a
        /// connection, or when the id was requested before and is no longer held.
        /// </summary>
        public Model this[string index]
        {
            get
            {
                if (_models.Contains(index))
                {
                    return (Model) _models[index];
                }
                else if (_clientManagerReference.UiProtocolServerCommManager != null)
                {
                    if (_requests.ContainsKey(index))
                    {
                        //wait for an model update
                        return null;
                    }
                    _requests.Add(index, 1);
                    _clientManagerReference.UiProtocolServerCommManager.UIProtocolServerClient.ModelRequest(index);

                    if (_models.Contains(index))
                    {
                        return (Model) _models[index];
                    }
                    var newModel = new Model(index, this);
                    _models.Add(index, newModel);
                    return newModel;
                }
                return null;
            }
            set { }
        }

        /// <summary>
        /// "menu:title" resolves to item "title" of model "menu". The split is at the first colon,
        /// so "a:b:c" means model "a", item "b:c". A null key, one without a colon or a model that
        /// is not held (see the indexer) yields null.
        /// </summary>
        public object ResolveModelKey(string modelKey)
        {
            if (modelKey == null) return null;
            if (!modelKey.Contains(":")) return null;
            var modelId = modelKey.Substring(0, modelKey.IndexOf(":"));
            var modelSubKey = modelKey.Substring(modelKey.IndexOf(":") + 1);
            var model = Model[modelId];
            var modelItem = model != null ? (ModelItem) model.Values[modelSubKey] : null;
            if (modelItem != null) return modelItem.Value;
            return null;
        }

        public ClientManager ClientManagerReference
        {
            get { return _clientManagerReference; }
        }

        #region Nested type: ModelAddedEventHandler

        public delegate void ModelAddedEventHandler(object sender, ModelAddedEventHandlerArgs args);

        public event ModelAddedEventHandler ModelAdded;

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Clears the values before announcing and then drops the model. The event's sender is the
        /// model rather than the manager, and its name, such as "invalidate[menu]", is what bound
        /// elements split to find the id.
        /// </summary>
        public void InvalidateModel(string modelName)
        {
            var model = Model[modelName];
            model.Values.Clear();
            if (PropertyChanged != null)
                PropertyChanged(model, new PropertyChangedEventArgs(string.Format("invalidate[{0}]", modelName)));
            _models.Remove(modelName);
        }

        #region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion
    }
}

/*
 * Gives callers access to the server's model and interface managers on behalf of one client. The
 * update methods wrap a single name, key and value in a ModelItem list and pass it to
 * ModelManager.UpdateModel with this client as sender. They return the resulting items as a
 * name-to-value dictionary, or null after logging any exception. The read methods look a model up
 * by id and return a value, a key or a prefix-filtered set, logging a missing model.
 * sendCreatedObjects and prepareCreatedObjects take a finished builder and either run its tree
 * through TelnoVan with user and client context or register its text directly.
 */
using System;

using System.Collections.Generic;

using System.Web;

using ICSharpEventHandler;
using ICSharpEventHandler.Interfaces;

using garrovex.UCH.UIProtocolUIPM.ModelHandling;
using garrovex.UCH.UIProtocolUIPM.UIEventHandling;
using garrovex.UCH.UIProtocolUIPM.UIProtocolServer;

using UIProtocolServer.UIProtocolServer;
using UIProtocolServer.UIEventHandling;
using UIProtocolServer.Utils;

using UIProtocolServer.Core;
using UIProtocolServer.Core.Interfaces;

using Jint;
using Jint.Native;
using Jint.Runtime;
using WelneTec.TelnoVan.TelnoVan.Context;

namespace UIProtocolServer.UIEventHandling.JScript
{
    public class JScriptClient : IClient
    {
        /// <summary>
        /// Shared object whose ModelManager, InterfaceManager and UIPM every call goes through.
        /// </summary>
        protected readonly Gal _galReference;
        protected readonly XmlClient _clientReference;

        public JScriptClient(XmlClient clientReference, Gal galReference)
        {
            _galReference = galReference;
            _clientReference = clientReference;
        }

        public JScriptClient(Gal galReference)
        {
            _galReference = galReference;
            _clientReference = null;
        }

        public Dictionary<string, object> updateModel(string modelId, Dictionary<string, string> modelVariant, string name, string key, object value)
        {
            // Reorders name and key to match the (modelId, key, name, value) signature of the
            // overload below.
            return updateModel(modelId, key, name, value);
        }

        public Dictionary<string, object> updateModel(string modelId, string key, string name, object value)
        {
            try
            {
                List<ModelItem> valuesToUpdate = new List<ModelItem>() { new ModelItem(name, key, value) };
                // Always a partial update with zero duration and no interpolation.
                List<ModelItem> newValues = _galReference.ModelManager.UpdateModel(modelId, valuesToUpdate, ModelUpdateType.partial, _clientReference, 0, null);

                Dictionary<string, object> newValuesForScript = new Dictionary<string, object>();

                foreach (ModelItem item in newValues)
                {
                    // Dictionary.Add throws on a repeated name; the catch turns that into a logged
                    // warning and a null result.
                    newValuesForScript.Add(item.Name, item.Value);
                }

                return newValuesForScript;

            }
            catch (Exception e)
            {
                Log.Write(SeverityEnum.Warn, e.Message);
                return null;
            }
        }

        /// <summary>
        /// The caller picks update type, duration and interpolation. Here name comes before key,
        /// unlike the overload above.
        /// </summary>
        public Dictionary<string, object> updateModel(string modelId, string name, string key, object value, int duration, string interpolation, ModelUpdateType modelUpdateType)
        {
            try
            {
                List<ModelItem> valuesToUpdate = new List<ModelItem>() { new ModelItem(name, key, value) };
                List<ModelItem> newValues = _galReference.ModelManager.UpdateModel(modelId, valuesToUpdate, modelUpdateType, _clientReference, duration, interpolation);

                Dictionary<string, object> newValuesForScript = new Dictionary<string, object>();

                foreach (ModelItem item in newValues)
                {
                    newValuesForScript.Add(item.Name, item.Value);
                }

                return newValuesForScript;

            }
            catch (Exception e)
            {
                Log.Write(SeverityEnum.Warn, e.Message);
                return null;
            }
        }

        public Dictionary<string, object> updateModel(string modelId, string name, object value)
        {
            try
            {
                // No key is given, so the item is addressed by name alone.
                List<ModelItem> valuesToUpdate = new List<ModelItem>() { new ModelItem(name, null, value) };
                List<ModelItem> newValues = _galReference.ModelManager.UpdateModel(modelId, valuesToUpdate, ModelUpdateType.partial, _clientReference, 0, null);

                Dictionary<string, object> newValuesForScript = new Dictionary<string, object>();

                foreach (ModelItem item in newValues)
                {
                    newValuesForScript.Add(item.Name, item.Value);
                }

                return newValuesForScript;

            }
            catch (Exception e)
            {
                Log.Write(SeverityEnum.Warn, e.Message);
                return null;
            }
        }

        public Dictionary<string, object> updateModelAllVariants(string modelId, string name, string key, object value)
        {
            // Forwards to the four-argument updateModel, which performs a single partial update.
            return updateModel(modelId, key, name, value);
        }

        /// <summary>
        /// Returns the item's value as a string. A missing model or a null value is logged, while a
        /// missing item is not; all three cases give null, so the result alone cannot tell them
        /// apart.
        /// </summary>
        public object getModelValue(string modelId, string name)
        {
            try
            {
                Model model = _galReference.ModelManager.GetModel(modelId);

                if (model != null)
                {
                    ModelItem modelItem = model.GetModelItem(name);

                    if (modelItem != null)
                    {
                        object retVal = modelItem.Value;

                        if (retVal != null)
                        {
                            return retVal.ToString();
                        }
                        else
                        {
                            Log.Write(SeverityEnum.Warn, "JavaScriptListener", "GetModelValue", "Can not return null value");
                        }
                    }
                }
                else
                {
                    Log.Write(SeverityEnum.Warn, "JavaScriptListener", "GetModelValue", string.Format("Desired model {0} not found", modelId));
                }
            }
            catch (Exception e)
            {
                Log.Write(SeverityEnum.Warn, e.Message);
            }

            return null;
        }

        public object getModelValue(string modelId, string modelVariant, string name)
        {
            return getModelValue(modelId, name);
        }

        /// <summary>
        /// Returns the item's key without converting it. As in getModelValue, a missing item yields
        /// null without a log entry.
        /// </summary>
        public object getModelKey(string modelId, string name)
        {
            try
            {
                Model model = _galReference.ModelManager.GetModel(modelId);

                if (model != null)
                {
                    ModelItem modelItem = model.GetModelItem(name);

                    if (modelItem != null)
                    {
                        return modelItem.Key;
                    }
                }
                else
                {
                    Log.Write(SeverityEnum.Warn, "JavaScriptListener", "GetModelValue", string.Format("Desired model {0} not found", modelId));
                }
            }
            catch (Exception e)
            {
                Log.Write(SeverityEnum.Warn, e.Message);
            }

            return null;
        }

        /// <summary>
        /// Collects each item whose name starts with namePrefix, with values turned into strings;
        /// an empty prefix matches all items. A null Value makes ToString throw, and a null prefix
        /// makes StartsWith throw. In both cases the catch logs the failure and returns whatever
        /// was gathered so far.
        /// </summary>
        public Dictionary<string, object> getModelValues(string modelId, Dictionary<string, string> modelVariant, string namePrefix)
        {
            Dictionary<string, object> retVal = new Dictionary<string, object>();

            try
            {
                Model model = _galReference.ModelManager.GetModel(modelId);
                if (model != null)
                {
                    foreach (ModelItem item in model.Values)
                    {
                        if (item.Name.StartsWith(namePrefix))
                        {
                            retVal.Add(item.Name, item.Value.ToString());
                        }
                    }

                }
                else
                {
                    Log.Write(SeverityEnum.Warn, "JavaScriptListener", "GetModelValue", string.Format("Desired model {0} not found", modelId));
                }
            }
            catch (Exception e)
            {
                Log.Write(SeverityEnum.Warn, e.Message);
            }

            return retVal;
        }

        public void invalidateModel(string modelName)
        {
            try
            {
                InvalidateModel(modelName, _clientReference);
            }
            catch (Exception e)
            {
                Log.Write(SeverityEnum.Warn, e.Message);
            }
        }

        /// <summary>
        /// Fetches the interface of the given class for this client and sends its content. A null
        /// result sends nothing.
        /// </summary>
        public void refreshInteface(string interfaceClass)
        {
            Core.Common.Interface intf = _galReference.InterfaceManager.GetInterface(interfaceClass, _clientReference);

            if (intf != null) _clientReference.SendTextResponse(intf.Content);
        }

        /// <summary>
        /// Takes an explicit client rather than the stored one. Any failure from
        /// ModelManager.InvalidateModel is logged and swallowed here.
        /// </summary>
        public void InvalidateModel(string modelName, XmlClient client)
        {
            try
            {
                _galReference.ModelManager.InvalidateModel(modelName, client);
            }
            catch (Exception e)
            {
                Log.Write(SeverityEnum.Warn, e.Message);
            }
        }

        public string clientClass()
        {
            return _clientReference.ClientInfo.ClientClass;
        }

        public string @class
        {
            get { return _clientReference.ClientInfo.ClientClass; }
        }

        public Dictionary<string, string> properties
        {
            get { return _clientReference.ClientInfo.Properties; }
        }

        public void sendCreatedObjects(ICSharpEventHandler.Interfaces.IBuilder builder)
        {
            string content = builder.GetStringConent();

            // An AbstractInterfaceBuilder tree is transformed with user and client context before
            // sending. Any other builder's text is registered and sent as it is.
            if (builder is AbstractInterfaceBuilder)
            {
                // The current user id comes from the current.id item of the igs.user model. A
                // missing model or item throws here, and nothing in this method catches it.
                string idString = _galReference.ModelManager.GetModel("igs.user").GetModelItem("current.id").Value.ToString();
                // Refreshes the client model from ClientInfo before igs.client.<class> is fetched
                // below.
                _galReference.InterfaceManager.UpdateClientModelFromClientInfo(_clientReference.ClientInfo);

                // The per-user model is named by the id, so id 7 gives igs.user.7. The client
                // model is likewise named by the client class.
                IModel userModel = _galReference.ModelManager.GetModel(string.Format("igs.user.{0}", idString));
                IModel clientModel = _galReference.ModelManager.GetModel(string.Format("igs.client.{0}", _clientReference.ClientInfo.ClientClass));

                // When no model exists for the current id, a fixed fallback user model is used
                // instead.
                if (userModel == null)
                {
                    userModel = _galReference.ModelManager.GetModel(string.Format("igs.user.q{0}", "001"));
                }

                ClientProperties clientProperties = new ClientProperties(clientModel);
                UserProperties userProperties = new UserProperties(userModel);

                WelneTec.TelnoVan.TelnoVan.Context.Context context = new WelneTec.TelnoVan.TelnoVan.Context.Context(clientProperties, userProperties, null, _clientReference, _galReference.ModelManager);
                // The transformation reads the builder's root element. The interface it produces,
                // not the builder text, is what gets registered and sent.
                Core.Common.Interface interface_ = _galReference.UIPM.TelnoVan.UpdateAbstractInterface(builder.GetRootElement(), context);

                _galReference.InterfaceManager.UpdateInterfaceFromContent(interface_.Content);

                _clientReference.SendTextResponse(interface_.Content);
            }
            else
            {
                _galReference.InterfaceManager.UpdateInterfaceFromContent(content);

                _clientReference.SendTextResponse(content);
            }

        }

        /// <summary>
        /// Runs the same steps as sendCreatedObjects but sends nothing. The abstract branch calls
        /// PrepareAbstractInterface and neither stores nor sends an interface; the other branch
        /// only registers the builder text.
        /// </summary>
        public void prepareCreatedObjects(ICSharpEventHandler.Interfaces.IBuilder builder)
        {
            string content = builder.GetStringConent();

            if (builder is AbstractInterfaceBuilder)
            {
                string idString = _galReference.ModelManager.GetModel("igs.user").GetModelItem("current.id").Value.ToString();
                _galReference.InterfaceManager.UpdateClientModelFromClientInfo(_clientReference.ClientInfo);

                IModel userModel = _galReference.ModelManager.GetModel(String.Format("igs.user.{0}", idString));
                IModel clientModel = _galReference.ModelManager.GetModel(String.Format("igs.client.{0}", _clientReference.ClientInfo.ClientClass));

                if (userModel == null)
                {
                    userModel = _galReference.ModelManager.GetModel(String.Format("igs.user.q{0}", "001"));
                }

                ClientProperties clientProperties = new ClientProperties(clientModel);
                UserProperties userProperties = new UserProperties(userModel);

                WelneTec.TelnoVan.TelnoVan.Context.Context context = new WelneTec.TelnoVan.TelnoVan.Context.Context(clientProperties, userProperties, null, _clientReference, _galReference.ModelManager);
                _galReference.UIPM.TelnoVan.PrepareAbstractInterface(builder.GetRootElement(), context);
            }
            else
            {
                _galReference.InterfaceManager.UpdateInterfaceFromContent(content);
            }

        }

    }
}

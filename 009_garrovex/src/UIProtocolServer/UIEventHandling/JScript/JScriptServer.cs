/*
 * Exposes server-side operations to handler scripts: selecting connected clients, logging, reading
 * and updating models in the Gal's ModelManager, registering files with Cache, and passing built
 * interface XML to the UIPM. Client and model calls go through the Gal reference fixed at
 * construction, and the instance holds no other state. The model read and update methods catch any
 * exception and log it at DEBUG. They then return null, or for getModelValues the dictionary built
 * so far, so a failing call never reaches the script as an exception.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using UIProtocolServer.Utils;

namespace UIProtocolServer.UIEventHandling.JScript {
    
    
    /// <summary>
    /// JScriptServer
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("ICsharpCode.TextTemplating", "2.0.0.0")]
    public class JScriptServer : ICSharpEventHandler.IServer {
        
        /// <summary>
        /// Supplies the XML server's client list, the ModelManager and the UIPM. It is set once and
        /// handed to every JScriptClient that selectClients creates.
        /// </summary>
        private readonly global::UIProtocolServer.UIProtocolServer.Gal _galReference;        
        /// <summary>
        /// Constructor
        /// </summary>
        public JScriptServer(global::UIProtocolServer.UIProtocolServer.Gal galReference) {
            this._galReference = galReference;
        }
        
        /// <summary>
        /// select Clients
        /// </summary>
        /// <param name="filter" type="System.String"></param>
        /// <returns name="System.Collections.Generic.Dictionary<System.String, ICSharpEventHandler.IClient>"></returns>
        public System.Collections.Generic.Dictionary<string, ICSharpEventHandler.IClient> selectClients(string filter) {
            
                System.Collections.Generic.List<garrovex.UCH.UIProtocolUIPM.UIProtocolServer.XmlClient> clients = this._galReference.XmlServer.Clients;
                
                System.Collections.Generic.List<garrovex.UCH.UIProtocolUIPM.UIProtocolServer.XmlClient> selectedClientList = new System.Collections.Generic.List<garrovex.UCH.UIProtocolUIPM.UIProtocolServer.XmlClient>();
                
                foreach (garrovex.UCH.UIProtocolUIPM.UIProtocolServer.XmlClient client in clients) {
                    
                        // Prefix match on the client class. An empty filter selects every client,
                        // and "tv" selects both a "tv" and a "tv2" class.
                        if (client.ClientInfo.ClientClass.StartsWith(filter))
                        {
                            selectedClientList.Add(client);
                        }
                        
                }
                
                System.Collections.Generic.Dictionary<string, ICSharpEventHandler.IClient> selectedClients=new System.Collections.Generic.Dictionary<string, ICSharpEventHandler.IClient>();
                
                foreach (garrovex.UCH.UIProtocolUIPM.UIProtocolServer.XmlClient client in selectedClientList) {
                    
                        // The key is class, dot and id; class "tv" with id "3" gives "tv.3". Two
                        // selected clients with the same class and id make Add throw, and nothing
                        // here catches it. Each call builds new JScriptClient wrappers.
                        selectedClients.Add(string.Format("{0}.{1}", client.ClientInfo.ClientClass, client.ClientInfo.Id), new global::UIProtocolServer.UIEventHandling.JScript.JScriptClient(client, this._galReference));
                        
                }
                
                return selectedClients;

        }
        
        /// <summary>
        /// log Message
        /// </summary>
        /// <param name="message" type="System.String"></param>
        public void logMessage(string message) {
            
                try
                {
                    // Script messages are written at ERROR severity with the prefix
                    // "JScriptHandlerMessage: ". For example, "done" is logged as
                    // "JScriptHandlerMessage: done".
                    global::UIProtocolServer.Utils.Log.Write(global::UIProtocolServer.Utils.SeverityEnum.ERROR, string.Format("{0}: {1}", "JScriptHandlerMessage", message));
                }
                catch (Exception ex)
                {
                    // A failure of the logger itself is reported again at DEBUG and is not passed
                    // on to the script.
                    global::UIProtocolServer.Utils.Log.Write(global::UIProtocolServer.Utils.SeverityEnum.DEBUG, ex.Message);
                }

        }
        
        /// <summary>
        /// update Model
        /// </summary>
        /// <param name="modelId" type="System.String"></param>
        /// <param name="name" type="System.String"></param>
        /// <param name="value" type="System.Object"></param>
        /// <returns name="System.Collections.Generic.Dictionary<System.String, System.Object>"></returns>
        public System.Collections.Generic.Dictionary<string, object> updateModel(string modelId, string name, object value) {
            
                try
                {
                    // The single item carries only the name and the value; its middle argument is
                    // null.
                    List<garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelItem> valuesToUpdate = new List<garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelItem>() { new garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelItem(name, null, value) };
                    // The origin is marked as EventHandler and the update type is fixed to
                    // partial.
                    List<garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelItem> updatedModel = _galReference.ModelManager.UpdateModel(modelId, garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelUpdateOrigin.EventHandler, valuesToUpdate, garrovex.UCH.UIProtocolUIPM.UIEventHandling.ModelUpdateType.partial);
                    Dictionary<string, object> result = new Dictionary<string, object>();
                    foreach (garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelItem mItem in updatedModel)
                    {
                        // Maps each returned item's name to its value. If two returned items share
                        // a name, Add throws, the catch below logs it, and the method returns null
                        // instead of a partial result.
                        result.Add(mItem.Name, mItem.Value);
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    Log.Write(SeverityEnum.DEBUG, ex.Message);
                }
                // Reached only after an exception. On failure callers get null, never an empty
                // dictionary.
                return null;

        }
        
        /// <summary>
        /// update Model
        /// </summary>
        /// <param name="modelId" type="System.String"></param>
        /// <param name="name" type="System.String"></param>
        /// <param name="value" type="System.Object"></param>
        /// <param name="modelUpdateType" type="garrovex.UCH.UIProtocolUIPM.UIEventHandling.ModelUpdateType"></param>
        /// <returns name="System.Collections.Generic.Dictionary<System.String, System.Object>"></returns>
        public System.Collections.Generic.Dictionary<string, object> updateModel(string modelId, string name, object value, garrovex.UCH.UIProtocolUIPM.UIEventHandling.ModelUpdateType modelUpdateType) {
            
                // Same as the overload above, but the caller picks the update type instead of
                // partial.
                try
                {
                    List<garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelItem> mItems = new List<garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelItem>() { new garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelItem(name, null, value) };
                    List<garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelItem> updatedModel = _galReference.ModelManager.UpdateModel(modelId, garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelUpdateOrigin.EventHandler, mItems, modelUpdateType);
                    Dictionary<string, object> result = new Dictionary<string, object>();
                    foreach (garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelItem mItem in updatedModel)
                    {
                        // Same name-to-value mapping as the first overload; a duplicate name or
                        // any failure in UpdateModel ends in null.
                        result.Add(mItem.Name, mItem.Value);
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    Log.Write(SeverityEnum.DEBUG, ex.Message);
                }
                return null;

        }
        
        /// <summary>
        /// get Model Value
        /// </summary>
        /// <param name="modelId" type="System.String"></param>
        /// <param name="name" type="System.String"></param>
        /// <returns name="System.Object"></returns>
        public object getModelValue(string modelId, string name) {
            
                try
                {
                    // Null comes back in four cases: no such model, no such item, an item whose
                    // value is null, or an exception. All of these are logged except a missing
                    // item.
                    garrovex.UCH.UIProtocolUIPM.ModelHandling.Model model = _galReference.ModelManager.GetModel(modelId);
                    if (model != null)
                    {

                        garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelItem modelItem = model.GetModelItem(name);
                        if (modelItem != null)
                        {
                            object value = modelItem.Value;
                            if (value != null)
                            {
                                // Returned as a string, not as the stored object; an int 5 reaches
                                // the script as "5".
                                return value.ToString();
                            }
                            else
                            {
                                Log.Write(SeverityEnum.DEBUG, "JavaScriptListener", "GetModelValue", "Can not return null value");

                            }
                        }
                    }
                    else
                    {
                        Log.Write(SeverityEnum.DEBUG, "JavaScriptListener", "GetModelValue", string.Format("Desired model {0} not found", modelId));

                    }
                }
                catch (Exception ex)
                {
                    Log.Write(SeverityEnum.DEBUG, ex.Message);
                }
                return null;

        }
        
        /// <summary>
        /// get Model Key
        /// </summary>
        /// <param name="modelId" type="System.String"></param>
        /// <param name="name" type="System.String"></param>
        /// <returns name="System.Object"></returns>
        public object getModelKey(string modelId, string name) {
            
                try
                {
                    garrovex.UCH.UIProtocolUIPM.ModelHandling.Model model = _galReference.ModelManager.GetModel(modelId);
                    if (model != null)
                    {

                        garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelItem modelItem = model.GetModelItem(name);
                        if (modelItem != null)
                        {
                            // Unlike getModelValue, the key is returned as stored, with no
                            // ToString and no null check.
                            return modelItem.Key;
                        }
                    }
                    else
                    {
                        Log.Write(SeverityEnum.DEBUG, "JavaScriptListener", "GetModelValue", string.Format("Desired model {0} not found", modelId));

                    }
                }
                catch (Exception ex)
                {
                    Log.Write(SeverityEnum.DEBUG, ex.Message);
                }
                return null;

        }
        
        /// <summary>
        /// get Model Values
        /// </summary>
        /// <param name="modelId" type="System.String"></param>
        /// <param name="namePrefix" type="System.String"></param>
        /// <returns name="System.Collections.Generic.Dictionary<System.String, System.Object>"></returns>
        public System.Collections.Generic.Dictionary<string, object> getModelValues(string modelId, string namePrefix) {
            
                // Created before the try so callers always get a dictionary. It is empty when the
                // model is missing, and it keeps the items already added if an exception stops the
                // loop.
                Dictionary<string, object> result = new Dictionary<string, object>();
            try
            {
                garrovex.UCH.UIProtocolUIPM.ModelHandling.Model model = _galReference.ModelManager.GetModel(modelId);
                if (model != null)
                {
                    foreach (garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelItem modelItem in model.Values)
                    {
                        // Prefix match on item names. An empty prefix returns every item, and a
                        // null prefix throws on the first item, leaving the result empty.
                        if (modelItem.Name.StartsWith(namePrefix))
                        {
                            // Values are turned into strings as in getModelValue, but a null value
                            // is kept as a null entry instead of being left out.
                            result.Add(modelItem.Name, modelItem.Value != null ? modelItem.Value.ToString() : null);
                        }
                    }
                }
                else
                {
                    Log.Write(SeverityEnum.DEBUG, "JavaScriptListener", "GetModelValue", string.Format("Desired model {0} not found", modelId));

                }
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.DEBUG, ex.Message);
            }
            return result;

        }
        
        /// <summary>
        /// invalidate Model
        /// </summary>
        // invalidateModel
        public void invalidateModel(string modelId) {
            
        }
        
        /// <summary>
        /// The server's properties, as a connecting client receives them in server.properties.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> properties {
            get {
                // Built anew on each read, so a script that changes the returned dictionary does
                // not alter the settings. The port is formatted with the invariant culture, so the
                // server's culture does not affect it.
                return new System.Collections.Generic.Dictionary<string, string> { { "http.port", global::UIProtocolServer.UIProtocolServer.Settings.HttpServerPort.ToString(System.Globalization.CultureInfo.InvariantCulture) } };
            }
        }
        
        /// <summary>
        /// add File To HTTPCache
        /// </summary>
        /// <param name="path" type="System.String"></param>
        public void addFileToHTTPCache(string path) {
            
            // Registered under the bare file name, so a later Cache.LoadFile for that name opens
            // this path. An earlier entry with the same name is replaced.
            garrovex.UCH.UIProtocolUIPM.UIProtocolServer.Cache.Add(path);
            
        }
        
        /// <summary>
        /// send Created Objects
        /// </summary>
        /// <param name="builder" type="ICSharpEventHandler.Interfaces.IBuilder"></param>
        public void sendCreatedObjects(ICSharpEventHandler.Interfaces.IBuilder builder) {
            string content = builder.GetStringConent();
            // The interface element is passed on, found as UpdateAbstractInterface finds it; the
            // string content fetched on the line above is not used.
            this._galReference.UIPM.TelnoVan.AddAbstractInterface((System.Xml.XmlElement)builder.GetRootElement().SelectSingleNode("//interface"));
        }
    }
}

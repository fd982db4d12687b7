/*
 * Lists the abstract members a concrete server must supply: choosing clients by a filter string,
 * logging, model writes with an optional update type, reads, invalidation, its properties, and
 * sending an action or an interface. Each model operation appears once without and once with a map
 * of model variants.
 */
using System.Collections.Generic;
using EventProtocolCommunicator.EventHandlingAPI;

namespace EventProtocolCommunicator.EventHandlingObjects
{
    /// <summary>
    /// Left abstract: whoever hands a server to an IComplexEventHandler supplies the model back end.
    /// </summary>
    public abstract partial class Server
    {
        public abstract List<IClient> selectClients(string filter);
        public abstract void logMessage(string message);
        public abstract Map<string, object> updateModel(string modelId, string name, string value);
        public abstract Map<string, object> updateModel(string modelId, string name, string value, ModelUpdateType updateType);
        /// <summary>
        /// Reads here return string, where the client's matching reads return object.
        /// </summary>
        public abstract string getModelValue(string modelId, string name);
        public abstract string getModelKey(string modelId, string name);
        public abstract Map<string, object> getModelValues(string modelId, string namePrefix);
        public abstract void invalidateModel(string modelId);
        public abstract Map<string, object> updateModel(string modelId, Map<string, string> modelVariants, string name, string value);
        public abstract Map<string, object> updateModel(string modelId, Map<string, string> modelVariants, string name, string value, ModelUpdateType updateType);
        public abstract string getModelValue(string modelId, Map<string, string> modelVariants, string name);
        public abstract string getModelKey(string modelId, Map<string, string> modelVariants, string name);
        public abstract Map<string, object> getModelValues(string modelId, Map<string, string> modelVariants, string namePrefix);
        public abstract void invalidateModel(string modelId, Map<string, string> modelVariants);
        /// <summary>
        /// On the server getProperties is an abstract read-only property, while the client declares
        /// the same name as a method, so the two overrides take different forms.
        /// </summary>
        public abstract Map<string, string> getProperties { get; }
        public abstract bool sendAction(string actionId);
        public abstract bool sendInterface(string interfaceClass);
    }
}

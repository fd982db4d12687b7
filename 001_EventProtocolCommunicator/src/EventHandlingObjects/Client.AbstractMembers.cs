/*
 * Declares, as abstract, every member a concrete client must supply: model writes, reads of a
 * value, a key or a group of values, invalidation, the client's class and properties, and sending
 * an action or an interface. Because the class is abstract, no client can be created until a
 * subclass overrides all of them.
 */
using EventProtocolCommunicator.EventHandlingAPI;

namespace EventProtocolCommunicator.EventHandlingObjects
{
    /// <summary>
    /// Left abstract: whoever hands a client to an IComplexEventHandler supplies the model back end.
    /// </summary>
    public abstract partial class Client
    {
        public abstract Map<string, object> updateModel(string modelId, string name, string key, string value);
        public abstract Map<string, object> updateModel(string modelId, string name, string key, string value, int duration, string interpolation, ModelUpdateType updateType);
        public abstract Map<string, object> updateModel(string modelId, string name, string value);
        /// <summary>
        /// Each model operation comes in one form without and one form with a model variant map,
        /// and an override has to handle both.
        /// </summary>
        public abstract Map<string, object> updateModel(string modelId, Map<string, string> modelVariant, string name, string key, string value);
        /// <summary>
        /// Unlike the matching overload without a variant, which takes a string, this one takes the
        /// value as object, so a non-string value can only be passed where a variant is given.
        /// </summary>
        public abstract Map<string, object> updateModel(string modelId, Map<string, string> modelVariant, string name, object value, int duration, string interpolation, ModelUpdateType updateType);
        public abstract Map<string, object> updateModel(string modelId, Map<string, string> modelVariant, string name, string value);
        public abstract object getModelValue(string modelId, string name);
        public abstract object getModelValue(string modelId, Map<string, string> modelVariant, string name);
        public abstract object getModelKey(string modelId, string name);
        public abstract object getModelKey(string modelId, Map<string, string> modelVariant, string name);
        public abstract Map<string, object> getModelValues(string modelId, string namePrefix);
        public abstract Map<string, object> getModelValues(string modelId, Map<string, string> modelVariant, string namePrefix);
        public abstract void invalidateModel(string modelId);
        public abstract void invalidateModel(string modelId, Map<string, string> modelVariant);
        public abstract string getClientClass();
        public abstract Map<string, string> getProperties();
        public abstract bool sendAction(string actionId);
        public abstract bool sendInterface(string interfaceClass);
    }
}

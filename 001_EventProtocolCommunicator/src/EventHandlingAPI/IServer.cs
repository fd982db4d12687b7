/*
 * Declares the server side of the model interface: selecting clients by a filter string, logging,
 * and reading, updating and invalidating model variables by model id and name. Each of these comes
 * with an overload scoped by a variant map, and updates can also take a ModelUpdateType. It also
 * declares server properties, actions and interface descriptions.
 */
using System;
using System.Collections.Generic;
using EventProtocolCommunicator.EventHandlingObjects;

namespace EventProtocolCommunicator.EventHandlingAPI
{
    public interface IServer
    {
        List<IClient> selectClients(String filter);

        void logMessage(string message);

        Map<string, object> updateModel(string modelId, string name, string value);

        Map<string, object> updateModel(string modelId, string name, string value, ModelUpdateType updateType);

        /// <summary>
        /// Returns string here, while IClient's getModelValue returns object.
        /// </summary>
        string getModelValue(string modelId, string name);

        string getModelKey(string modelId, string name);

        Map<string, object> getModelValues(string modelId, string namePrefix);

        void invalidateModel(string modelId);

        Map<string, object> updateModel(string modelId, Map<string, string> modelVariants, string name, string value);

        Map<string, object> updateModel(string modelId, Map<string, string> modelVariants, string name, string value, ModelUpdateType updateType);

        string getModelValue(string modelId, Map<string, string> modelVariants, string name);

        string getModelKey(string modelId, Map<string, string> modelVariants, string name);

        Map<string, object> getModelValues(string modelId, Map<string, string> modelVariants, string namePrefix);

        void invalidateModel(string modelId, Map<string, string> modelVariants);

        /// <summary>
        /// This is a property named getProperties, not a method as in IClient, so callers read it
        /// without parentheses.
        /// </summary>
        Map<string, string> getProperties { get; }

        bool sendAction(string actionId);

        bool sendInterface(string interfaceClass);
    }
}

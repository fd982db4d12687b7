/*
 * Declares the contract between an event handler and its host. A handler exposes a Class string
 * and receives each event through HandleEvent, together with an IClient and an IServer. IEvent
 * carries string properties. IClient offers per-client model reads, writes and invalidation.
 * IServer offers the same model operations plus client selection, logging and an HTTP cache entry.
 * Both IClient and IServer accept an IBuilder in sendCreatedObjects, which links the builder
 * interfaces declared alongside to the host.
 */
using System.Collections.Generic;
using garrovex.UCH.UIProtocolUIPM.UIEventHandling;
using ICSharpEventHandler.Interfaces;

namespace ICSharpEventHandler {

    public interface ICSharpEventHandler {

        string Class { get; }

        /// <summary>
        /// Each call receives the client and the server as arguments, so a handler needs no stored
        /// reference to either.
        /// </summary>
        void HandleEvent(IEvent @event, IClient client, IServer server);

    }

    public interface IEvent {

        /// <summary>
        /// Uses the project's DefaultableDictionary rather than the plain Dictionary used by the
        /// IClient and IServer properties.
        /// </summary>
        Interfaces.custom.DefaultableDictionary<string, string> properties {
            get;
        }

        object getProperties {
            get;
        }
    }

    public interface IClient {

        string @class {
            get; 
        }

        Dictionary<string, string> properties {
            get;
        }

        // model

        Dictionary<string, object> updateModel(string modelId, Dictionary<string, string> modelVariant, string name, string key, object value);

        /// <summary>
        /// Takes key before name, the reverse of the other four-argument overloads, so arguments
        /// must follow this signature's order.
        /// </summary>
        Dictionary<string, object> updateModel(string modelId, string key, string name, object value);

        /// <summary>
        /// The only IClient overload that takes a duration, an interpolation name and a
        /// ModelUpdateType.
        /// </summary>
        Dictionary<string, object> updateModel(string modelId, string name, string key, object value, int duration, string interpolation, ModelUpdateType updateType);

        Dictionary<string, object> updateModel(string modelId, string name, object value);

        Dictionary<string, object> updateModelAllVariants(string modelId, string name, string key, object value);

        object getModelValue(string modelId, string name);

        object getModelValue(string modelId, string modelVariant, string name);

        object getModelKey(string modelId, string name);

        Dictionary<string, object> getModelValues(string modelId, Dictionary<string, string> modelVariant, string namePrefix);

        void invalidateModel(string modelId);

        // interface

        void refreshInteface(string interfaceClass);

        void sendCreatedObjects(IBuilder builder);

        /// <summary>
        /// Declared only on IClient; IServer has sendCreatedObjects but no prepare counterpart.
        /// </summary>
        void prepareCreatedObjects(IBuilder builder);

    }

    public interface IServer {

        Dictionary<string, IClient> selectClients(string filter);

        void logMessage(string message);

        Dictionary<string, object> updateModel(string modelId, string name, object value);

        /// <summary>
        /// Unlike the three-argument overload, lets the caller choose a ModelUpdateType.
        /// </summary>
        Dictionary<string, object> updateModel(string modelId, string name, object value, ModelUpdateType updateType);

        object getModelValue(string modelId, string name);

        object getModelKey(string modelId, string name);

        Dictionary<string, object> getModelValues(string modelId, string namePrefix);

        void invalidateModel(string modelId);

        Dictionary<string, string> properties {
            get;
        }

        void addFileToHTTPCache(string path);

        void sendCreatedObjects(IBuilder builder);

    }

}

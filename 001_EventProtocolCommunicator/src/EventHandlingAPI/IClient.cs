using System;
using EventProtocolCommunicator.EventHandlingObjects;

namespace EventProtocolCommunicator.EventHandlingAPI
{
    /// <summary>
    /// Model access and actions a handler can use on a connected client.
    /// </summary>
    public interface IClient
    {
        /**
     * Updates the value and/or the key. Either keyValue or binValue must be null. If keyValue is
     * null binValue is don't touch, otherwise keyValue is don't touch.
     *
     * @param modelId The modelID to be updated
     * @param name the variable to be updated
     * @param key Either the new key as string or null
     * @param value Either the new binary value or null
     * @return a Map containing the changed values
     */
        Map<String, Object> updateModel(String modelId, String name, String key, String value);

        /**
         * Updates the value and/or the key. Either keyValue or binValue must be null. If keyValue is
         * null binValue is don't touch, otherwise keyValue is don't touch.
         *
         * @param modelId The modelID to be updated
         * @param name the variable to be updated
         * @param key Either the new key as string or null
         * @param value Either the new binary value or null
         * @param duration The duration of the interpolation
         * @param interpolation Either null or the interpolation type
         * @param updateType The update type
         * @return a Map containing the changed values
         */
        Map<String, Object> updateModel(String modelId, String name, String key, String value, int duration, String interpolation, ModelUpdateType updateType);

        /**
         * Updates the value, when updating a key you must use updateModel(modelId, name, key, value)
         * @param modelId The modelID to be updated
         * @param name the variable to be updated
         * @param value The new binary value or null
         * @return a Map containing the changed values
         */
        Map<String, Object> updateModel(String modelId, String name, String value);

        /**
         * Updates the value and/or the key. Either keyValue or binValue must be null. If keyValue is
         * null binValue is don't touch, otherwise keyValue is don't touch.
         *
         * @param modelId The modelID to be updated
         * @param modelVariant the variant
         * @param name the variable to be updated
         * @param key Either the new key as string or null
         * @param value Either the new binary value or null
         * @return a Map containing the changed values
         */
        Map<String, Object> updateModel(String modelId, Map<string, string> modelVariant, String name, String key, String value);

        /**
         * Updates the value.
         *
         * @param modelId The modelID to be updated
         * @param modelVariant the variant
         * @param name the variable to be updated
         * @param value Either the new binary value or null
         * @param duration The duration of the interpolation
         * @param interpolation Either null or the interpolation type
         * @param updateType The update type
         * @return a Map containing the changed values
         */
        Map<String, Object> updateModel(String modelId, Map<String, String> modelVariant, String name, Object value, int duration, String interpolation, ModelUpdateType updateType);

        /**
         * Updates the value, when updating a key you must use updateModel(modelId, modelVariant, name, key, value)
         * @param modelId The modelID to be updated
         * @param modelVariant the variant
         * @param name the variable to be updated
         * @param value The new binary value or null
         * @return a Map containing the changed values
         */
        Map<String, Object> updateModel(String modelId, Map<String, String> modelVariant, String name, String value);

        /*
        * Gets the value as object.
        * @param modelId The modelId
        * @param name The name of the variable
        * @return the value if variable exists otherwise null
        */
        object getModelValue(string modelId, string name);

        /*
        * Gets the value as key
        * @param modelId The modelId
        * @param name The name of the variable
        * @return the key if variable exists and has key otherwise null
        */
        object getModelKey(string modelId, string name);

        /*
        * Gets the values as Map. The key of the values are the name without the prefix.
        * @param modelId The modelId
        * @param namePrefix The prefix of the variable
        * @return a map containing the values, key = variablename without prefix
        */
        Map<String, Object> getModelValues(string modelId, string namePrefix);

        /*
        * Gets the value (variable might contain variants)
        * @param modelId The modelId
        * @param modelVariants The map of the variants
        * @param name The name of the variable
        * @return the value if variable exists otherwise null
        */
        object getModelValue(String modelId, Map<String, String> modelVariants, String name);

        /*
         * Gets the key (variable might contain variants)
         * @param modelId The modelId
         * @param modelVariants The map of the variants
         * @param name The name of the variable
         * @return the key if variable exists otherwise null
         */
        object getModelKey(String modelId, Map<String, String> modelVariants, String name);


        /*
         * Gets the values as Map. The key of the values are the name without the prefix.
         * @param modelId The modelId
         * @param modelVariants The map of the variants
         * @param namePrefix The prefix of the variable
         * @return a map containing the values, key = variablename without prefix
         */
        Map<String, Object> getModelValues(String modelId, Map<String, String> modelVariants, String namePrefix);

        /*
         * Invalidates a model. This invalidate all variants of this model!
         *
         * @param modelId The id of the model
         */
        void invalidateModel(string modelId);

        /*
         * Invalidates a modelvariant.
         *
         * @param modelId The id of the model
         * @param modelVariants The variant to invalidate
         */
        void invalidateModel(String modelId, Map<String, String> modelVariants);

        /*
         * The class of the client like web, openhab, ...
         * @return client class
         */
        string getClientClass();

        /*
         * Contains all properties of the client, where no information is approx. ""
         * @return All client properties
         */
        Map<string, string> getProperties();

        /*
         * Invokes the action on the client
         * @param actionId The action which to trigger
         * @return true if the client supports the action, otherwise false
         */
        bool sendAction(String actionId);

        /*
         * Sends a interface description in form of a class name
         * @return true if the client supports the interface class, otherwise false
         */
        bool sendInterface(String interfaceClass);
    }

}

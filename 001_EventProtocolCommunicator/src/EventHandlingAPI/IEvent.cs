/*
 * Declares reading an event's string properties and turning a parameter map into a variant map.
 */
using System;

namespace EventProtocolCommunicator.EventHandlingAPI
{
    public interface IEvent
    {
        Map<String, String> getProperties();
        Map<String, String> prepareVariantMap(Map<String, String> parameters);
    }
}

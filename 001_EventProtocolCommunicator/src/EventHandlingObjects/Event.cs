/*
 * Copies a received UIPEvent's properties into a name-to-value map, which handlers read and use to
 * fill variant maps.
 */
using EventProtocolCommunicator.EventHandlingAPI;

namespace EventProtocolCommunicator.EventHandlingObjects
{
    public partial class Event : IEvent
    {


        private readonly Map<string, string> _properties;

        public Event(UIPEvent uipEvent)
        {
            _properties = new Map<string, string>();
            //write content
            foreach (Property prop in uipEvent.Properties.Values)
            {
                // Add throws ArgumentException on a repeated name, and on a null name. Only the
                // name and value are copied, so a property's key is dropped.
                _properties.Add(prop.Name, prop.Value);
            }
        }

        public Event()
        {
            _properties = new Map<string, string>();
        }

        public Map<string, string> getProperties()
        {
            // Returns the field itself, so changes made by a caller alter this event.
            return _properties;
        }

        /// <summary>
        /// Fills each variant name with this event's property of that name, or keeps the given value.
        /// </summary>
        public Map<string, string> prepareVariantMap(Map<string, string> parameters)
        {
            Map<string, string> variantMap = new Map<string, string>();
            foreach (var parameter in parameters)
            {
                // With parameters {room: default} and an event property room=kitchen, the result
                // holds room=kitchen; a name with no such property keeps default.
                variantMap.Add(parameter.Key, _properties.ContainsKey(parameter.Key) ? _properties[parameter.Key] : parameter.Value);
            }
            return variantMap;
        }
    }
}

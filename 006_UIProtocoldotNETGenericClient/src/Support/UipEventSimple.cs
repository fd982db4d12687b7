using System.Collections;
using System.Collections.Generic;
using PropertySimple = EventProtocolCommunicator.Property;

namespace UIProtocol.dotNET.GenericClient.Support
{
    /// <summary>
    /// Item for event transfer.
    /// </summary>
    public class UipEventSimple
    {
        /// <summary>
        /// Local key.
        /// </summary>
        private readonly string _id;

        /// <summary>
        /// List of properties bound with this event.
        /// </summary>
        private readonly List<PropertySimple> _properties;


        /// <summary>
        /// Simple constructor.
        /// </summary>
        /// <param name="id">Event's id.</param>
        public UipEventSimple(string id)
        {
            // The id is stored as given; null or duplicate ids are not checked here.
            _id = id;
            _properties = new List<PropertySimple>();
        }

        /// <summary>
        /// Returns the event's id.
        /// </summary>
        public string Id
        {
            get { return _id; }
        }
        
        /// <summary>
        /// Method for adding property to event.
        /// </summary>
        /// <param name="name">Name of property.</param>
        /// <param name="value">Value of property.</param>
        public void AddProperty(string name, string value)
        {
            // The second constructor argument is always null for event properties; duplicate names
            // are kept as separate entries.
            _properties.Add(new PropertySimple(name, null, value));
        }

        /// <summary>
        /// Returns all event properties.
        /// </summary>
        public IEnumerable Properties
        {
            // Exposes the live list, so callers see properties added later.
            get { return _properties; }
        }
    }
}

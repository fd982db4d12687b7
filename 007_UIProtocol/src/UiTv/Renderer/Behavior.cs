using System.Collections.Generic;
using System.Xml;

namespace UiTv.Renderer
{
    /// <summary>
    /// A "behavior" node: the trigger that fires it, the event id sent as its action, and the
    /// properties sent with that event.
    /// </summary>
    public class Behavior
    {
        private readonly string _trigger;
        private readonly string _action;
        private readonly List<Property> _properties = new List<Property>();

        public Behavior(XmlNode behaviorNode)
        {
            if (behaviorNode.Attributes["trigger"] != null) _trigger = behaviorNode.Attributes["trigger"].Value;
            if (behaviorNode.Attributes["action"] != null) _action = behaviorNode.Attributes["action"].Value;
            foreach (XmlNode propertyNode in behaviorNode.SelectNodes("property"))
            {
                _properties.Add(new Property(propertyNode));
            }
        }

        /// <summary>
        /// A copy whose property list can be extended without changing the original.
        /// </summary>
        public Behavior(Behavior behavior)
        {
            _trigger = behavior.Trigger;
            _action = behavior.Action;
            _properties.AddRange(behavior.Properties);
        }

        public string Trigger
        {
            get { return _trigger; }
        }

        public string Action
        {
            get { return _action; }
        }

        public List<Property> Properties
        {
            get { return _properties; }
        }
    }
}

using System.Xml;
using UIProtocol.IUIProtocolClientRenderer;

namespace UiTv.Renderer
{
    /// <summary>
    /// One named value of an interface, model or event, with an optional model key of the form
    /// "model:item".
    /// </summary>
    public class Property : IProperty
    {
        private readonly string _name;
        private readonly string _key;

        /// <summary>
        /// Reads the name, value and key attributes; each missing one stays null.
        /// </summary>
        public Property(XmlNode propertyNode)
        {
            if (propertyNode.Attributes["name"] != null) _name = propertyNode.Attributes["name"].Value;
            if (propertyNode.Attributes["value"] != null) Value = propertyNode.Attributes["value"].Value;
            if (propertyNode.Attributes["key"] != null) _key = propertyNode.Attributes["key"].Value;
        }

        public Property(string name, object value)
            : this(name, value, null, null)
        {
        }

        /// <summary>
        /// The interpolation is accepted as the protocol carries it; the client does not animate.
        /// </summary>
        public Property(string name, object value, string key, string interpolation)
        {
            _name = name;
            _key = key;
            Value = value;
        }

        public string Name
        {
            get { return _name; }
        }

        public string Key
        {
            get { return _key; }
        }

        public object Value { get; set; }
    }
}

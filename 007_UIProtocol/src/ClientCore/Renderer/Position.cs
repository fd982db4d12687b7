/*
 * Stores a position as a Hashtable of Property objects keyed by name, filled from one of three
 * sources: the properties parsed from an XML node, a sequence of ready Property objects, or four
 * numbers.
 */
using System.Globalization;

namespace UIProtocol.ClientCore.Renderer
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;
    using UIProtocol.Client;
    using UIProtocol.UiClientCore.Renderer;
    using UiTv.Renderer;

    public class Position : IPosition
    {
        private readonly Hashtable properties;

        public Position(XmlNode positionRootNode)
        {
            properties = new Hashtable();
            // A null node leaves the table empty rather than failing.
            if (positionRootNode != null)
            {
                properties = SupportMethods.ParseProperties(positionRootNode);
            }
        }

        public Position(IEnumerable<Property> _properties)
        {
            properties = new Hashtable();
            foreach (var property in _properties)
            {
                // Hashtable.Add throws on a repeated key, so two properties with the same name
                // make this constructor fail.
                properties.Add(property.Name, property);
            }
        }

        public Position(double x, double y, double width, double height)
        {
            properties = new Hashtable();
            // Invariant culture keeps the decimal point fixed, so 1.5 is stored as "1.5" even
            // where the current culture writes "1,5".
            properties.Add("x", new Property("x", x.ToString(CultureInfo.InvariantCulture)));
            properties.Add("y", new Property("y", y.ToString(CultureInfo.InvariantCulture)));
            properties.Add("width", new Property("width", width.ToString(CultureInfo.InvariantCulture)));
            properties.Add("height", new Property("height", height.ToString(CultureInfo.InvariantCulture)));
        }

        public Hashtable Properties
        {
            get
            {
                return properties;
            }
        }
    }
}

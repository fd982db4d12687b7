/*
 * A named key/value pair that can be read from a property XML node and written back as a
 * "property" element. Name and Key are fixed once built; only Value can change afterwards.
 */
using System.Xml;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces
{
    public class Property
    {
        public Property(string name, string key, string value)
        {
            _name = name;
            _value = value;
            _key = key;
        }
        /// <summary>
        /// Each missing name, value or key attribute leaves the matching field null.
        /// </summary>
        public Property(XmlNode propertyNode)
        {
            XmlAttribute nameAtt = propertyNode.Attributes["name"];
            if (nameAtt != null)
            {
                _name = nameAtt.Value;
            }
            XmlAttribute valueAtt = propertyNode.Attributes["value"];
            if (valueAtt!= null)
            {
                _value = valueAtt.Value;
            }
            XmlAttribute keyAtt = propertyNode.Attributes["key"];
            if (keyAtt != null)
            {
                _key = keyAtt.Value;
            }
        }

        private readonly string _name;
        public string Name
        {
            get { return _name; }
        }
        private readonly string _key;
        public string Key
        {
            get { return _key; }
        }
        private string _value;
        public string Value
        {
            get{ return _value;}
            set{ _value = value;}
        }

        /// <summary>
        /// Key and value attributes are written only when non-empty. So Property("text", null, "")
        /// becomes &lt;property name="text"/&gt;, and when read back through the XmlNode
        /// constructor it has a null Value. Nothing is appended when the element has no owner
        /// document.
        /// </summary>
        public void AppendConcreteContent(System.Xml.XmlElement element)
        {
            if (element.OwnerDocument != null)
            {
                System.Xml.XmlElement propertyNode = element.OwnerDocument.CreateElement("property");
                propertyNode.SetAttribute("name", this.Name);
                if (!string.IsNullOrEmpty(this.Key)) propertyNode.SetAttribute("key", this.Key);
                if (!string.IsNullOrEmpty(this.Value)) propertyNode.SetAttribute("value", this.Value);
                element.AppendChild(propertyNode);
            }
        }

        /// <summary>
        /// Produces the same output as the other overload, but under propertyName instead of Name,
        /// so one key/value pair can be emitted under a different name.
        /// </summary>
        public void AppendConcreteContent(string propertyName, System.Xml.XmlElement element)
        {
            if (element.OwnerDocument != null)
            {
                System.Xml.XmlElement propertyNode = element.OwnerDocument.CreateElement("property");
                propertyNode.SetAttribute("name", propertyName);
                if (!string.IsNullOrEmpty(this.Key)) propertyNode.SetAttribute("key", Key);
                if (!string.IsNullOrEmpty(this.Value)) propertyNode.SetAttribute("value", Value);
                element.AppendChild(propertyNode);
            }
        }

    }
}

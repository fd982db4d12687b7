/*
 * Holds one event property, a name with an optional key and value, taken from a property XML
 * node's attributes or given directly. It writes itself back as a property element. Name and key
 * are fixed after construction; only the value can change.
 */
using System;
using System.Xml;

namespace EventProtocolCommunicator
{
    public class Property
    {
        private readonly string _name;
        private readonly string _key;
        private string _value;

        #region methodes
        public Property(String name, String key, String value)
        {
            _name = name;
            _value = value;
            _key = key;
        }

        public Property(XmlNode propertyNode)
        {
            
            // get name
            XmlAttribute nameAttrib = propertyNode.Attributes["name"];
            // A missing attribute leaves the field null; the same holds for value and key below.
            if (nameAttrib != null) _name = nameAttrib.Value;

            // get value
            XmlAttribute valueAttrib = propertyNode.Attributes["value"];
            if (valueAttrib != null) { _value = valueAttrib.Value;}
            
            // get key
            XmlAttribute keyAttrib = propertyNode.Attributes["key"];
            if(keyAttrib!=null) {_key = keyAttrib.Value;}
        }

        public string Name { get { return _name; } }

        public string Key { get { return _key; } }

        public string Value { get { return _value;} set { _value = value; } }
  
        /// <summary>
        /// Appends a property element under element and leaves out key and value when they are null
        /// or empty, so an empty value is written the same as no value.
        /// </summary>
        public void AppendConcreteContent(System.Xml.XmlElement element)
        {
            // An owner document is needed to create the child element; an element without one gets
            // nothing.
            if (element.OwnerDocument != null)
            {
                System.Xml.XmlElement xmlProperty = element.OwnerDocument.CreateElement("property");

                xmlProperty.SetAttribute("name", Name);
                if (!String.IsNullOrEmpty(Key)){
                    xmlProperty.SetAttribute("key", Key);
                }
                
                if (!String.IsNullOrEmpty(Value))
                {
                    xmlProperty.SetAttribute("value", Value);
                }
                element.AppendChild(xmlProperty);
            }
        }

        /// <summary>
        /// Works like the other overload, but the name attribute comes from propertyName, so a
        /// stored property can be answered under another name.
        /// </summary>
        public void AppendConcreteContent(string propertyName, System.Xml.XmlElement element)
        {
            if (element.OwnerDocument != null)
            {
                System.Xml.XmlElement xmlProperty = element.OwnerDocument.CreateElement("property");

                //set propertyname to the given one. Propertyname of the Property is only important in the request
                xmlProperty.SetAttribute("name", propertyName);
                if (!String.IsNullOrEmpty(Key))
                {
                    xmlProperty.SetAttribute("key", Key);
                }

                if (!String.IsNullOrEmpty(Value))
                {
                    xmlProperty.SetAttribute("value", Value);
                }
                element.AppendChild(xmlProperty);
            }
        }
        #endregion methodes
    }
}

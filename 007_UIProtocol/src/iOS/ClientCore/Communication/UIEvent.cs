/*
 * Holds an event id and a PropertiesCollection, either created empty from an id and filled through
 * AddProperty, or parsed from an XML element.
 */
using System.Xml;
using UiTv.Renderer;

namespace UIProtocol.iOS.ClientCore.Communication
{
    public class UIEvent
    {
        private readonly string _id;
        private readonly PropertiesCollection _properties;

        public UIEvent(string id)
        {
            this._id = id;
            this._properties = new PropertiesCollection();
        }

        public UIEvent(XmlElement xmlElement)
        {
            // An element without an "id" attribute makes the indexer return null, and reading
            // Value then throws.
            this._id = xmlElement.Attributes["id"].Value;
            this._properties = new PropertiesCollection();

            // GetElementsByTagName searches all descendants, so "property" elements nested at any
            // depth are collected, not only direct children.
            foreach (XmlElement element in xmlElement.GetElementsByTagName("property"))
            {
                Property prop = new Property(element);
                this._properties.Add(prop);
            }
        }

        public string Id
        {
            get { return this._id; }
        }

        public void AddProperty(string name, string value)
        {
            this._properties.Add(new Property(name, value));
        }

        public PropertiesCollection Properties
        {
            get { return this._properties; }
        }
    }
}

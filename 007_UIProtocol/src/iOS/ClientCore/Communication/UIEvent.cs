using System.Xml;
using UiTv.Renderer;

namespace UIProtocol.iOS.ClientCore.Communication
{
    /// <summary>
    /// Event with an id and a list of properties, built empty or from an XML element.
    /// </summary>
    public class UIEvent
    {
        private readonly string _id;
        private readonly PropertiesColection _properties;

        public UIEvent(string id)
        {
            this._id = id;
            this._properties = new PropertiesColection();
        }

        public UIEvent(XmlElement xmlElement)
        {
            // The element must carry an id attribute or this throws.
            this._id = xmlElement.Attributes["id"].Value;
            this._properties = new PropertiesColection();

            // GetElementsByTagName matches descendants at any depth, so nested property elements
            // are collected too, in document order.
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

        public PropertiesColection Properties
        {
            get { return this._properties; }
        }
    }
}

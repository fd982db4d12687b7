/*
 * Reads a layout's class name and properties from an XML node. A null node leaves an empty class
 * string and an empty property table.
 */
using System.Collections;
using UIProtocol.iOS.Client.Interfaces;
using UIProtocol.iOS.Client.Interfaces.Concrete;
using System.Xml;
using UIProtocol.UiClientCore.Renderer;

namespace UIProtocol.iOS.ClientCore.Renderer
{
    class Layout : ILayout
    {
        private readonly Hashtable _properties;
        private readonly string _class = "";

        public Layout(XmlNode layoutRootNode)
        {
            _properties = new Hashtable();
            if (layoutRootNode != null)
            {
                // A node without a "class" attribute makes the indexer return null, and reading
                // Value then throws.
                _class = layoutRootNode.Attributes["class"].Value;
                _properties = SupportMethods.ParseProperties(layoutRootNode);
            }
        }   

        #region ILayout Members

        public string Class
        {
            get { return _class; }
        }

        public Hashtable Properties
        {
            get { return _properties; }
        }

        #endregion
    }
}

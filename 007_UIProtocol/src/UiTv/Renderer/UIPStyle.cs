using System.Collections;
using System.Xml;
using UIProtocol.UiClientCore.Renderer;

namespace UiTv.Renderer
{
    /// <summary>
    /// The properties of a "style" node; without a node the table is empty.
    /// </summary>
    public class UIPStyle
    {
        private readonly Hashtable _properties = new Hashtable();

        public UIPStyle()
        {
        }

        public UIPStyle(XmlNode styleNode)
        {
            if (styleNode != null)
            {
                _properties = SupportMethods.ParseProperties(styleNode);
            }
        }

        public Hashtable Properties
        {
            get { return _properties; }
        }
    }
}

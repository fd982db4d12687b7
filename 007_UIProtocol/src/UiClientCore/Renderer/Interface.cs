/*
 * Holds one interface definition received as XML and builds its node tree on demand. The
 * constructor only records the root node, its class and the interface manager. Build later turns
 * the container children into a Container root, wrapping several containers in a synthetic
 * container element, and then passes the interface to the model manager. Position, RootNode and
 * ToString reflect the last Build, and Dispose releases the root tree.
 */
using System.Xml;
using UiTv.Utils;
using UIProtocol.Client;
using UIProtocol.ClientCore.Renderer;
using UIProtocol.IUIProtocolClientRenderer;

namespace UIProtocol.UiClientCore.Renderer
{
    public class Interface : IUIProtocolInterface
    {
        private InterfaceNode _root;
        private readonly string _class;
        private UIProtocol.ClientCore.Renderer.Position _position;
        private object _renderArgs = null;
        
        private readonly XmlNode _interfaceRootNode;
        private readonly InterfaceManager _interfaceManagerReference;
        /// <summary>
        /// True while Build runs; it is set back to false only at the end of the try block.
        /// </summary>
        public bool Building = false;
       

        public Interface(XmlNode interfaceRootNode, InterfaceManager interfaceManagerReference)
        {
            this._class = interfaceRootNode.Attributes["class"].Value;
            this._interfaceRootNode = interfaceRootNode;
            this._interfaceManagerReference = interfaceManagerReference;
        }

        /// <summary>
        /// Each call builds a new root tree from the stored XML and the given element provider, and
        /// stores it in place of the previous one.
        /// </summary>
        public void Build(IElementProvider elementProvider)
        {
            try
            {
                Building = true;
                Log.WriteSpecial(string.Format("Starting building interface class: {0}",_class),1);

                XmlNodeList childContainers = _interfaceRootNode.SelectNodes("container");
                // With exactly one container, that container becomes the root and its position
                // element supplies the interface position.
                if (childContainers.Count == 1)
                {
                    XmlNode childContainer = childContainers[0];
                    _position = new UIProtocol.ClientCore.Renderer.Position(childContainer.SelectSingleNode("position"));
                    _root = new UiClientCore.Renderer.Container(childContainer, _interfaceManagerReference, elementProvider);
                }
                else
                {
                    // For zero or several containers, a new empty container element is created in
                    // the same document but not attached to it, and _position keeps its earlier
                    // value. For example, three containers become the three children of one root
                    // container.
                    XmlNode virtualChildContainer = _interfaceRootNode.OwnerDocument.CreateElement("container");
                    foreach (XmlNode childContainer in childContainers)
                    {
                        // A copy of each container goes into the synthetic wrapper, so that every
                        // later Build of this interface reads the same received document.
                        virtualChildContainer.AppendChild(childContainer.CloneNode(true));
                    }
                    _root = new UiClientCore.Renderer.Container(virtualChildContainer, _interfaceManagerReference, elementProvider);
                }
                // Once the tree is built, the interface itself is passed to the model manager's
                // UpdateModel along with the "public.interfaces" name and its class.
                _interfaceManagerReference.ModelManagerReference.UpdateModel("public.interfaces", _class, "", this);
                Log.WriteSpecial(string.Format("Finished building interface class: {0}", _class), 1);
                Building = false;
            }
            catch (XmlException e)
            {
                // Only XmlException is caught here; it is logged, and Building is left true.
                Log.WriteException(e);
            }
        }

        public string Class
        {
            get { return _class; }
        }

        public InterfaceNode RootNode
        {
            get { return _root; }
        }

        public void Dispose()
        {
            if (this._root != null)
                this._root.Dispose();
        }

        public UIProtocol.ClientCore.Renderer.Position Position
        {
            get { return _position; }
        }

        /// <summary>
        /// RenderArgs is stored and returned exactly as given; nothing in this class reads it.
        /// </summary>
        public object RenderArgs
        {
            get { return this._renderArgs; }
            set { this._renderArgs = value; }
        }

        public override string ToString()
        {
            // The header line is followed by the root container's own text, which includes all its
            // sub-elements.
            if (this._root != null)
            {
                return string.Format("IF: {0}{1}└--{2}", this._class,System.Environment.NewLine, this._root);
            }
            else
            {
                return string.Format("IF: {0}{1}, Root container missing!", this._class, System.Environment.NewLine);
            }
        }
    }
}

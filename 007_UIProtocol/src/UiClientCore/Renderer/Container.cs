/*
 * Builds an in-memory tree node from a container XML element. The constructor reads the optional
 * model binding, the class, position, layout, style, properties and behaviours. It then turns each
 * interface, element or container child into a child node, recursing into nested containers. Nodes
 * and Elements both return that same child list. Dispose walks the tree depth-first, disposing
 * children before the container's own concrete element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using UiTv.Renderer.ModelManager;
using UiTv.Renderer;
using UiTv.Utils;
using UIProtocol.Client;
using UIProtocol.iOS.Client.Interfaces;
using UIProtocol.iOS.ClientCore.Renderer;
using UIProtocol.iOS.Client.Interfaces.Concrete;
using UIProtocol.IUIProtocolClientRenderer;

namespace UIProtocol.UiClientCore.Renderer
{
    public class Container : UIProtocol.Client.IContainer
    {
        private readonly string _class;

        /// <summary>
        /// Child nodes in document order. Nodes and Elements both return this list, so a caller
        /// that changes it also changes what Dispose and ToString walk.
        /// </summary>
        private readonly List<UIProtocol.Client.InterfaceNode> _nodes;
        private UIProtocol.Client.IPosition _position;
        private UIProtocol.iOS.Client.Interfaces.ILayout _layout;
        private readonly Hashtable _properties;
        private UiTv.Renderer.ModelManager.Model _boundModel;
        private UIPStyle _style;
        private Hashtable _behaviours;

        /// <summary>
        /// With a null root the constructor returns at once, leaving the node list, class and
        /// parsed parts unset.
        /// </summary>
        public Container(XmlNode containerRootNode, InterfaceManager interfaceManagerReference, IUIProtocolClientRenderer.IElementProvider elementProvider)
        {
            if (containerRootNode == null)
                return;

            if (containerRootNode.Attributes != null)
            {
                if (containerRootNode.Attributes["model"] != null)
                {
                    string id = containerRootNode.Attributes["model"].Value;
                    // The bound model is found through the interface manager's model manager,
                    // using the id from the model attribute.
                    this._boundModel = interfaceManagerReference.ModelManagerReference[id];
                }
            }
            _nodes = new List<InterfaceNode>();
            
            if (containerRootNode.Attributes["class"] != null)
            {
                _class = containerRootNode.Attributes["class"].Value;
            }
            else
            {
                // When no class attribute is present, "unknown" is stored, so Class and ToString
                // still show a name.
                _class = "unknown";
            }

            _position = new UIProtocol.ClientCore.Renderer.Position(containerRootNode.SelectSingleNode("position"));
            _layout = new UIProtocol.iOS.ClientCore.Renderer.Layout(containerRootNode.SelectSingleNode("layout"));
            _style = new UiTv.Renderer.UIPStyle(containerRootNode.SelectSingleNode("style"));
            _properties = SupportMethods.ParseProperties(containerRootNode);
            _behaviours = SupportMethods.ParseBehaviours(containerRootNode);

            // The XPath union selects the direct children of the three kinds in document order.
            // For example, element, container, element yields three nodes in that order. Other
            // child tags such as position or style are not picked up here because they were parsed
            // above.
            foreach (XmlNode itemNode in containerRootNode.SelectNodes(String.Format("{0}|{1}|{2}", "interface", "element", "container")))
            {
                switch (itemNode.Name)
                {
                    // An interface child is built as a nested Container, exactly like a container
                    // child, not as an Interface.
                    case "interface":
                        _nodes.Add(new UiClientCore.Renderer.Container(itemNode, interfaceManagerReference, elementProvider));
                        break;
                    case "element":
                        _nodes.Add(new UIProtocol.iOS.ClientCore.Renderer.Element(itemNode, interfaceManagerReference, elementProvider));
                        break;
                    case "container":
                        _nodes.Add(new UiClientCore.Renderer.Container(itemNode, interfaceManagerReference, elementProvider));
                        break;
                }
            }
        }

        public Hashtable Style
        {
            get { return _style.Properties; }
        }

        public INotifyPropertyChanged BoundModel
        {
            get { return _boundModel; }
            // Any value that is not a Model, including null, is ignored, so the current binding is
            // kept.
            set { if (value is UiTv.Renderer.ModelManager.Model) _boundModel = (UiTv.Renderer.ModelManager.Model) value; }
        }

        public string Class
        {
            get { return _class; }
        }

        public event PropertiesChangedDelegate PropertiesChanged;
      
        public UIProtocol.Client.IPosition Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public IConcreteElement ConcreteElement { get; set; }

        public Hashtable Properties
        {
            get { return _properties; }
        }

        public List<UIProtocol.Client.InterfaceNode> Nodes 
        {
            get { return _nodes; }
        }
 
        /// <summary>
        /// Children are disposed first, in list order, and then the concrete element, if one was
        /// attached.
        /// </summary>
        public void Dispose()
        {
            foreach (InterfaceNode node in this._nodes)
            {
                node.Dispose();
            }
            if (ConcreteElement != null)
                ConcreteElement.Dispose();
        }

        public List<InterfaceNode> Elements
        {
            get { return _nodes; }
        }

        public UIProtocol.iOS.Client.Interfaces.ILayout Layout
        {
            get { return _layout; }
        }

        /// <summary>
        /// Each child's text is appended without a separator after the header. For example, class
        /// "menu" with two children gives "CONT: menu, 2 sub-elements", a newline, then both
        /// children's text.
        /// </summary>
        public override string ToString()
        {
            string output = "";
            foreach (InterfaceNode node in _nodes)
            {
                output += node.ToString();
            }
            return String.Format("CONT: {0}, {1} sub-elements{2}{3}", _class, _nodes.Count,Environment.NewLine,output);
        }

        public Hashtable Behaviors
        {
            get { return this._behaviours; }
        }
    }
}

/*
 * Holds one abstract interface parsed from an interface XML node: its class, its properties and a
 * tree of abstract elements under a root container. SimpleLayout hands a position and a context to
 * the root container and keeps both. GetConcreteInterface then writes the laid-out tree into a
 * UIProtocol XML document, so layout has to run first. ComputeAvailableMappings is simply
 * forwarded to the root container.
 */
using System;
using System.Text;
using System.Xml;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Containers;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Labels;
using WelneTec.TelnoVan.TelnoVan.Support;
using WelneTec.TelnoVan.TelnoVan.Interfaces;
using System.Collections;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements;
using System.IO;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using UIProtocolServer.Core.Common;


namespace WelneTec.TelnoVan.TelnoVan.AbstractInterfaces
{
    public class AbstractInterface : IAbstractInterface
    {
        #region Internals

        private readonly string _class;
        private readonly Hashtable _properties;
        private IAbstractContainer _rootContainer;
        private readonly AbstractInterfaceProvider _abstractInterfaceProviderReference;
        /// <summary>
        /// Parent link; AbstractInterfaceProvider.GetRootInterface follows it until it reaches an
        /// interface whose link is null.
        /// </summary>
        private AbstractInterface _rootAbstractInterface;

        private Position _position;
        /// <summary>
        /// Set only by SimpleLayout. GetConcreteInterface reads its ClientProperties, so it stays
        /// null until a layout has run.
        /// </summary>
        private Context.Context _context;
        private XmlNode _source;
        #endregion

        /// <summary>
        /// Shares the source node, class, provider and the very same Properties table as input, and
        /// starts from an empty Position. RootContainer stays unset until it is assigned through
        /// its setter.
        /// </summary>
        public AbstractInterface(AbstractInterface input)
        {
            _source = input.Source;
            _class = input.Class;
            _abstractInterfaceProviderReference = input.AbstractInterfaceProvider;
            _properties = input.Properties;
            _position = new Position();
        }

        /// <summary>
        /// Reads the class attribute; a missing attribute throws a NullReferenceException. Collects
        /// properties from the node and builds the element tree from the node's first child named
        /// container, passing itself in as owner.
        /// </summary>
        public AbstractInterface(XmlNode abstractInterfaceRootNode, AbstractInterfaceProvider abstractInterfaceProviderReference)
        {
            _source = abstractInterfaceRootNode;

            _class = abstractInterfaceRootNode.Attributes["class"].Value;
            _abstractInterfaceProviderReference = abstractInterfaceProviderReference;

            _properties = SupportMethods.GetPropertiesFromXml(abstractInterfaceRootNode);
            _position = new Position();

            _rootContainer = new GenericAbstractContainer(abstractInterfaceRootNode.SelectSingleNode("container"), abstractInterfaceProviderReference, this);
        }

        public AbstractInterface RootInterface
        {
            get
            {
                return _rootAbstractInterface;
            }
            set
            {
                _rootAbstractInterface = value;
            }
        }
        public XmlNode Source
        {
            get { return _source; }
        }
        public AbstractInterfaceProvider AbstractInterfaceProvider
        {
            get
            {
                return _abstractInterfaceProviderReference;
            }
        }

        public AbstractLabel Label
        {
            get { throw new NotImplementedException(); }
        }
        public double Importance
        {
            get { throw new NotImplementedException(); }
        }
        public string Class
        {
            get
            {
                return _class;
            }
        }

        public IAbstractContainer RootContainer
        {
            get
            {
                return _rootContainer;
            }
            set
            {
                _rootContainer = value;
            }
        }

        public Hashtable Properties
        {
            get
            {
                return _properties;
            }
        }
        public Position Position
        {
            get { return _position; }
            set
            {
                _position = value;
            }
        }

        public void ComputeAvailableMappings(MappingsProvider mappingsProvider)
        {
            _rootContainer.ComputeAvailableMappings(mappingsProvider);
        }

        /// <summary>
        /// Must follow SimpleLayout, since it uses the context and positions stored there. Builds
        /// UIProtocol version 1.0 containing interfaces and then one interface carrying this class
        /// and position. Inside that is a container holding the platform background, followed by
        /// whatever the root container writes.
        /// </summary>
        public Interface GetConcreteInterface()
        {
            XmlDocument concreteInterface = new XmlDocument();

            XmlDeclaration xmldecl;

            xmldecl = concreteInterface.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement root = concreteInterface.CreateElement("UIProtocol");
            root.SetAttribute("version", "1.0");

            XmlElement interfaces = concreteInterface.CreateElement("interfaces");

            XmlElement @interface = concreteInterface.CreateElement("interface");
            @interface.SetAttribute("class", string.Format("{0}", _class));
            _position.AppendConcreteContent(@interface);

            XmlElement container = concreteInterface.CreateElement("container");
            
            SupportMethods.AddPlatformSpecificRootInterfaceBackGround(container, _context.ClientProperties);

            _rootContainer.AppendConcreteContent(container);
            @interface.AppendChild(container);

            interfaces.AppendChild(@interface);

            root.AppendChild(interfaces);

            // The declaration is appended before the root element because it has to be the
            // document's first node.
            concreteInterface.AppendChild(xmldecl);
            concreteInterface.AppendChild(root);

            // Serialises the document with indentation into a string; that text becomes the markup
            // of the returned Interface.
            StringBuilder sb = new StringBuilder();
            TextWriter tw = new StringWriter(sb);
            XmlTextWriter xtw = new XmlTextWriter(tw);
            xtw.Formatting = Formatting.Indented;

            concreteInterface.WriteTo(xtw);

            return new Interface(_class, sb.ToString(), null);
        }

        //This method is just for layouting an abstract interface to have a concrete representation of it
        public Position SimpleLayout(Position position, Context.Context context, bool final)
        {
            // The context is later read by GetConcreteInterface, and the position becomes this
            // interface's own X, Y and size in that output.
            _context = context;
            _position = position;

            // No parent container is passed for the root. The returned position is what the root
            // container measured, which can differ from the position stored above.
            return _rootContainer.Layout(position, context, final, null);
        }
    }
}

/*
 * Builds a UIProtocol abstract interface as an XML document through a cursor API.
 * initializeInterface or initializeInterfaceFromXml creates the document and points the cursor at
 * the interface node. Each introduce call appends a child under the cursor and moves into it, and
 * each finalize call moves back to the parent. Properties and restriction properties attach to the
 * element under the cursor without moving it. GetStringConent serializes the result.
 */
using System;
using System.Text;
using System.IO;
using ICSharpEventHandler.Interfaces;
using System.Xml;

namespace UIProtocolServer.UIEventHandling
{
    public class BuildersFactory
    {
        /// <summary>
        /// Each call returns a new builder, so callers never share builder state.
        /// </summary>
        public IInterfaceBuilder createInterfaceBuilder()
        {
            return new InterfaceBuilder();
        }

        public IAbstractInterfaceBuilder createAbstractInterfaceBuilder()
        {
            return new AbstractInterfaceBuilder();
        }
    }

    public class AbstractInterfaceBuilder : IAbstractInterfaceBuilder
    {

        /// <summary>
        /// Both fields stay null until an initialize method runs; every other method dereferences
        /// them, so one of those must be called first.
        /// </summary>
        private XmlDocument _document;
        private XmlElement _currentElement;

        /// <summary>
        /// Produces &lt;UIProtocol version="1.0"&gt;&lt;interfaces&gt;&lt;interface
        /// class="..."/&gt;&lt;/interfaces&gt;&lt;/UIProtocol&gt; with the cursor on interface;
        /// calling it again discards the previous document.
        /// </summary>
        public void initializeInterface(string interfaceClass)
        {
            _document = new XmlDocument();

            XmlDeclaration decl = _document.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement root = _document.CreateElement("UIProtocol");
            root.SetAttribute("version", "1.0");

            XmlElement interfaces = _document.CreateElement("interfaces");
            XmlElement elInterface = _document.CreateElement("interface");
            elInterface.SetAttribute("class", string.Format("{0}", interfaceClass));
            _currentElement = elInterface;

            root.AppendChild(interfaces);
            interfaces.AppendChild(elInterface);

            _document.AppendChild(decl);
            _document.AppendChild(root);
        }

        /// <summary>
        /// A null or empty clazz leaves out the class attribute rather than writing an empty one.
        /// </summary>
        public void introduceContainer(string clazz)
        {
            XmlElement container = _document.CreateElement("container");

            if (!String.IsNullOrEmpty(clazz)) {
                container.SetAttribute("class", clazz);
            }

            _currentElement.AppendChild(container);
            _currentElement = container;
        }

        public void finalizeContainer()
        {
            // Every finalize method pops exactly one level whatever the current element is, so
            // only balanced calls matter, not matching kinds; one finalize too many at the root
            // fails the cast because the root's parent is the XmlDocument.
            _currentElement = (XmlElement)_currentElement.ParentNode;
        }

        public void introduceLabel()
        {
            XmlElement label = _document.CreateElement("label");
            _currentElement.AppendChild(label);
            _currentElement = label;
        }

        /// <summary>
        /// Only null skips a property here, unlike the IsNullOrEmpty checks elsewhere;
        /// introduceLabel("Hi", "", null) yields a title property and a description property with
        /// an empty value.
        /// </summary>
        public void introduceLabel(string title, string description, string icon)
        {
            XmlElement label = _document.CreateElement("label");

            if(title != null) {
                XmlElement propertyTitle = _document.CreateElement("property");
                propertyTitle.SetAttribute("name", "title");
                propertyTitle.SetAttribute("value", string.Format("{0}", title));
                label.AppendChild(propertyTitle);
            }

            if(description != null) {
                XmlElement propertyDesc = _document.CreateElement("property");
                propertyDesc.SetAttribute("name", "description");
                propertyDesc.SetAttribute("value", string.Format("{0}", description));
                label.AppendChild(propertyDesc);
            }

            if(icon != null) {
                XmlElement propertyMedia = _document.CreateElement("property");
                propertyMedia.SetAttribute("name", "icon");
                propertyMedia.SetAttribute("value", string.Format("{0}", icon));
                label.AppendChild(propertyMedia);
            }

            _currentElement.AppendChild(label);
            _currentElement = label;
        }

        public void finalizeLabel()
        {
            _currentElement = (XmlElement)_currentElement.ParentNode;
        }

        public void introduceElement(string clazz)
        {
            XmlElement element = _document.CreateElement("element");

            if (!String.IsNullOrEmpty(clazz)) {
                element.SetAttribute("class", clazz);
            }

            _currentElement.AppendChild(element);
            _currentElement = element;
        }

        public void finalizeElement()
        {
            _currentElement = (XmlElement)_currentElement.ParentNode;
        }

        public void introduceBehaviour(string trigger, string action)
        {
            // The element is written as "behavior" whatever the method is called; an empty or null
            // trigger or action is left out.
            XmlElement behaviour = _document.CreateElement("behavior");

            if (!String.IsNullOrEmpty(trigger)) {
                behaviour.SetAttribute("trigger", trigger);
            }

            if (!String.IsNullOrEmpty(action)) {
                behaviour.SetAttribute("action", action);
            }

            _currentElement.AppendChild(behaviour);
            _currentElement = behaviour;
        }

        public void finalizeBehaviour()
        {
            _currentElement = (XmlElement)_currentElement.ParentNode;
        }

        public void createProperties(string values, string names, string domain, string keys, string separator)
        {
            throw new NotSupportedException();
        }

        public void createProperty(string value, string name, string key, string converter)
        {
            // Appends to the cursor element without moving into it, so several properties in a row
            // become siblings.
            XmlElement property = _document.CreateElement("property");
            property.SetAttribute("name", name);
            if(value != null) property.SetAttribute("value", string.Format("{0}", value));
            if(key != null) property.SetAttribute("key", string.Format("{0}", key));
            _currentElement.AppendChild(property);
        }

        public void createRestrictions(string values, string names, string domain, string keys, string separator)
        {
            throw new NotSupportedException();
        }

        public void createRestrictionProperty(string value, string name, string key, string converter)
        {
            // The restrictions wrapper is reused: the first call on an element creates it, and
            // later calls find it on the child axis, so two calls give one restrictions node with
            // two properties.
            XmlNode node = _currentElement.SelectSingleNode("child::restrictions");

            if (node == null) {
                node = _document.CreateElement("restrictions");
                _currentElement.AppendChild(node);
            }

            XmlElement property = _document.CreateElement("property");
            property.SetAttribute("name", name);
            if (value != null) property.SetAttribute("value", string.Format("{0}", value));
            if (key != null) property.SetAttribute("key", string.Format("{0}", key));

            node.AppendChild(property);
        }

        public void initializeInterfaceFromXml(string interfaceOutText, string textModelOutText, string styleModelOutText)
        {
            XmlReader xtr = XmlReader.Create(new StringReader(interfaceOutText));
            _document = new XmlDocument();
            _document.Load(xtr);
            // The cursor goes to the first interface under /UIProtocol/interfaces; if the loaded
            // text has none, the cursor is null and later introduce calls fail.
            _currentElement = (XmlElement)_document.SelectSingleNode("/UIProtocol/interfaces/interface");
        }

        public string GetStringConent()
        {
            // Writes into a StringBuilder through an indented XmlTextWriter, so the returned
            // string carries the declaration and nested indentation.
            StringBuilder sb = new StringBuilder();
            XmlTextWriter txw = new XmlTextWriter(new StringWriter(sb));
            txw.Formatting = Formatting.Indented;
            _document.WriteTo(txw);
            return sb.ToString();
        }

        public XmlElement GetRootElement()
        {
            // Returns the live root element, so changes made through it appear in later
            // serialization.
            return _document.DocumentElement;
        }
    }
}

/*
 * Builds a UIProtocol interface as an XmlDocument, using a cursor (_currentElement) that marks
 * where the next node goes. initializeInterface or initializeInterfaceFromXml must run first: each
 * creates or loads the document and puts the cursor on the interface element. Every introduce
 * method appends a child at the cursor and moves the cursor into it, and every finalize method
 * moves the cursor back to the parent. Each create method appends a finished subtree and leaves
 * the cursor where it was. The result is read afterwards as indented text through GetStringConent
 * or as a tree through GetRootElement.
 */
using System.Xml;
using System.Text;
using System.IO;

using ICSharpEventHandler.Interfaces;

namespace UIProtocolServer.UIEventHandling
{
    public partial class InterfaceBuilder : IInterfaceBuilder
    {
        /// <summary>
        /// Replaced whole by initializeInterface and initializeInterfaceFromXml. It is null until
        /// one of them runs, so any other builder call made first throws NullReferenceException.
        /// </summary>
        private XmlDocument _document = null;
        /// <summary>
        /// Cursor: the element that receives the next appended node. Introduce and finalize calls
        /// must pair up so that the cursor is back on the interface element when the tree is done.
        /// </summary>
        private XmlElement _currentElement = null;

        public void initializeInterface(string interfaceClass)
        {
            // Starts a fresh document and discards any tree built before. The result is a
            // declaration, then UIProtocol version 1.0, then interfaces, then interface.
            _document = new XmlDocument();
            XmlDeclaration xmldecl = _document.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement uipElement = _document.CreateElement("UIProtocol");
            uipElement.SetAttribute("version", "1.0");
            XmlElement interfacesElement = _document.CreateElement("interfaces");
            XmlElement interfaceElement = _document.CreateElement("interface");
            // string.Format turns a null class into an empty string, so the class attribute is
            // always written.
            interfaceElement.SetAttribute("class", string.Format("{0}", interfaceClass));
            // The cursor starts on the interface element rather than the root, so top-level
            // containers become children of interface.
            _currentElement = interfaceElement;
            uipElement.AppendChild(interfacesElement);
            interfacesElement.AppendChild(interfaceElement);
            // The declaration goes in before the root element because XmlDocument accepts it only
            // as the first node.
            _document.AppendChild(xmldecl);
            _document.AppendChild(uipElement);
        }

        /// <summary>
        /// A null or empty id or class leaves that attribute out. The cursor moves into the new
        /// container until finalizeContainer.
        /// </summary>
        public void introduceContainer(string id, string clazz)
        {
            XmlElement containerElement = _document.CreateElement("container");
            if (!string.IsNullOrEmpty(id))
            {
                containerElement.SetAttribute("id", id);
            }
            if (!string.IsNullOrEmpty(clazz))
            {
                containerElement.SetAttribute("class", clazz);
            }
            _currentElement.AppendChild(containerElement);
            _currentElement = containerElement;
        }

        public void finalizeContainer()
        {
            // Moves up one level without checking the element's name, so any finalize method
            // closes whatever was opened last. Stepping above the UIProtocol element reaches the
            // XmlDocument itself, and the cast then throws InvalidCastException.
            _currentElement = (XmlElement)_currentElement.ParentNode;
        }

        /// <summary>
        /// For a layout that carries standard properties and needs no closing, createFlowLayout,
        /// createAbsoluteLayout or createGridLayout is used instead.
        /// </summary>
        public void introduceLayout(string clazz, string model)
        {
            XmlElement layoutElement = _document.CreateElement("layout");
            if (!string.IsNullOrEmpty(clazz))
            {
                layoutElement.SetAttribute("class", clazz);
            }
            _currentElement.AppendChild(layoutElement);
            _currentElement = layoutElement;
        }

        public void finalizeLayout()
        {
            _currentElement = (XmlElement)_currentElement.ParentNode;
        }


        /// <summary>
        /// The label and button helpers below build on this call and leave the cursor inside the
        /// new element.
        /// </summary>
        public void introduceElement(string id, string clazz, string model)
        {
            XmlElement elementElement = _document.CreateElement("element");
            if (!string.IsNullOrEmpty(id))
            {
                elementElement.SetAttribute("id", id);
            }
            if (!string.IsNullOrEmpty(clazz))
            {
                elementElement.SetAttribute("class", clazz);
            }
            _currentElement.AppendChild(elementElement);
            _currentElement = elementElement;
        }

        public void finalizeElement()
        {
            _currentElement = (XmlElement)_currentElement.ParentNode;
        }

        public void introduceBehaviour(string trigger, string action, bool @implicit)
        {
            // The element name is spelled behavior, without the u of the method name.
            XmlElement behaviorElement = _document.CreateElement("behavior");
            if (!string.IsNullOrEmpty(trigger))
            {
                behaviorElement.SetAttribute("trigger", trigger);
            }
            if (!string.IsNullOrEmpty(action))
            {
                behaviorElement.SetAttribute("action", action);
            }
            _currentElement.AppendChild(behaviorElement);
            _currentElement = behaviorElement;
        }

        public void finalizeBehaviour()
        {
            _currentElement = (XmlElement)_currentElement.ParentNode;
        }

        /// <summary>
        /// createAbsolutePosition instead writes a position with fixed properties and neither of
        /// these attributes.
        /// </summary>
        public void introducePosition(string model, string layout)
        {
            XmlElement positionElement = _document.CreateElement("position");
            if (!string.IsNullOrEmpty(model))
            {
                positionElement.SetAttribute("model", model);
            }
            if (!string.IsNullOrEmpty(layout))
            {
                positionElement.SetAttribute("layout", layout);
            }
            _currentElement.AppendChild(positionElement);
            _currentElement = positionElement;
        }

        public void finalizePosition()
        {
            _currentElement = (XmlElement)_currentElement.ParentNode;
        }

        public void introduceStyle(string model, string layout)
        {
            // Opens an empty style element whose content comes from later createProperty calls, as
            // AppendFontStyle does.
            XmlElement styleElement = _document.CreateElement("style");
            _currentElement.AppendChild(styleElement);
            _currentElement = styleElement;
        }

        public void finalizeStyle()
        {
            _currentElement = (XmlElement)_currentElement.ParentNode;
        }


        /// <summary>
        /// Appends a leaf without moving the cursor. Attributes come out in the order names, keys,
        /// values, separator, whatever the parameter order, and empty ones are left out.
        /// </summary>
        public void createProperties(string values, string names, string domain, string keys, string separator)
        {
            XmlElement propertiesElement = _document.CreateElement("properties");
            if (!string.IsNullOrEmpty(names))
            {
                propertiesElement.SetAttribute("names", names);
            }
            if (!string.IsNullOrEmpty(keys))
            {
                propertiesElement.SetAttribute("keys", keys);
            }
            if (!string.IsNullOrEmpty(values))
            {
                propertiesElement.SetAttribute("values", values);
            }
            if (!string.IsNullOrEmpty(separator))
            {
                propertiesElement.SetAttribute("separator", separator);
            }
            _currentElement.AppendChild(propertiesElement);
        }

        /// <summary>
        /// Appends one leaf at the cursor without moving it. Value and key are independent:
        /// introduceStaticLabel sets value and introduceDynamicLabel sets key. An empty value, key,
        /// name or converter is omitted, so a property may carry only its name.
        /// </summary>
        public void createProperty(string value, string name, string key, string converter)
        {
            XmlElement propertyElement = _document.CreateElement("property");
            if (!string.IsNullOrEmpty(name))
            {
                propertyElement.SetAttribute("name", name);
            }
            if (!string.IsNullOrEmpty(key))
            {
                propertyElement.SetAttribute("key", key);
            }
            if (!string.IsNullOrEmpty(value))
            {
                propertyElement.SetAttribute("value", value);
            }
            if (!string.IsNullOrEmpty(converter))
            {
                propertyElement.SetAttribute("converter", converter);
            }
            _currentElement.AppendChild(propertyElement);
        }

        /// <summary>
        /// Appends a complete public.flow layout at the cursor without moving it. Axis and
        /// direction are added only when non-empty.
        /// </summary>
        public void createFlowLayout(string axis, string direction, bool wrap)
        {
            XmlElement layoutElement = _document.CreateElement("layout");
            layoutElement.SetAttribute("class", "public.flow");
            if (!string.IsNullOrEmpty(axis))
            {
                XmlElement axisProperty = _document.CreateElement("property");
                axisProperty.SetAttribute("name", "axis");
                axisProperty.SetAttribute("value", axis);
                layoutElement.AppendChild(axisProperty);
            }
            if (!string.IsNullOrEmpty(direction))
            {
                XmlElement directionProperty = _document.CreateElement("property");
                directionProperty.SetAttribute("name", "direction");
                directionProperty.SetAttribute("value", direction);
                layoutElement.AppendChild(directionProperty);
            }
            // wrap is always written, in bool.ToString form: true becomes "True" and false becomes
            // "False".
            XmlElement wrapProperty = _document.CreateElement("property");
            wrapProperty.SetAttribute("name", "wrap");
            wrapProperty.SetAttribute("value", wrap.ToString());
            layoutElement.AppendChild(wrapProperty);
            _currentElement.AppendChild(layoutElement);
        }

        /// <summary>
        /// Adds a public.absolute layout as a leaf and leaves the cursor in place.
        /// </summary>
        public void createAbsoluteLayout()
        {
            XmlElement layoutElement = _document.CreateElement("layout");
            layoutElement.SetAttribute("class", "public.absolute");
            _currentElement.AppendChild(layoutElement);
        }

        /// <summary>
        /// Adds a complete public.grid layout as a leaf and leaves the cursor in place.
        /// </summary>
        public void createGridLayout(int rows, int columns, int minWidth, int minHeight, int prefWidth, int prefHeight, int maxWidth, int maxHeight, int growWidth, int growHeight, int overWidth, int overHeight)
        {
            XmlElement layoutElement = _document.CreateElement("layout");
            layoutElement.SetAttribute("class", "public.grid");
            // All twelve properties are written in this fixed order, even when zero. For example,
            // rows 2 gives a property named rows with value "2".
            AppendProperty(layoutElement, "rows", rows.ToString());
            AppendProperty(layoutElement, "columns", columns.ToString());
            AppendProperty(layoutElement, "min.width", minWidth.ToString());
            AppendProperty(layoutElement, "min.height", minHeight.ToString());
            AppendProperty(layoutElement, "pref.width", prefWidth.ToString());
            AppendProperty(layoutElement, "pref.height", prefHeight.ToString());
            AppendProperty(layoutElement, "max.width", maxWidth.ToString());
            AppendProperty(layoutElement, "max.height", maxHeight.ToString());
            AppendProperty(layoutElement, "grow.width", growWidth.ToString());
            AppendProperty(layoutElement, "grow.height", growHeight.ToString());
            AppendProperty(layoutElement, "over.width", overWidth.ToString());
            AppendProperty(layoutElement, "over.height", overHeight.ToString());
            _currentElement.AppendChild(layoutElement);
        }

        /// <summary>
        /// Adds a complete position as a leaf and leaves the cursor in place.
        /// </summary>
        public void createAbsolutePosition(int row, int column, int width, int height, int spreadX, int spreadY)
        {
            // Unlike introducePosition, no model or layout attribute is set; only the six
            // properties are written, each one even when zero.
            XmlElement positionElement = _document.CreateElement("position");
            AppendProperty(positionElement, "row", row.ToString());
            AppendProperty(positionElement, "column", column.ToString());
            AppendProperty(positionElement, "width", width.ToString());
            AppendProperty(positionElement, "height", height.ToString());
            AppendProperty(positionElement, "spread.x", spreadX.ToString());
            AppendProperty(positionElement, "spread.y", spreadY.ToString());
            _currentElement.AppendChild(positionElement);
        }

        /// <summary>
        /// Introduces a public.button with its text, font style and action; finalizeElement closes it.
        /// </summary>
        public void introduceButton(string id, string label, string fontColor, string fontSize, string handler)
        {
            // Builds the whole label first. introduceStaticLabel leaves the cursor on the new
            // element, so the next line rewrites its class from public.text to public.button.
            introduceStaticLabel(id, label, fontColor, fontSize);
            _currentElement.SetAttribute("class", "public.button");
            // The behavior is opened and closed at once, which leaves the cursor on the button for
            // finalizeElement. An empty handler gives a behavior with only its trigger.
            introduceBehaviour("action", handler, false);
            finalizeBehaviour();
        }

        /// <summary>
        /// Introduces a public.text showing the given text; finalizeElement closes it.
        /// </summary>
        public void introduceStaticLabel(string id, string label, string fontColor, string fontSize)
        {
            introduceElement(id, "public.text", null);
            // The label goes into the value attribute, so the text is fixed. An empty label yields
            // a text property with only its name.
            createProperty(label, "text", null, null);
            AppendFontStyle(fontColor, fontSize);
        }

        /// <summary>
        /// Introduces a public.text bound to the given model key; finalizeElement closes it.
        /// </summary>
        public void introduceDynamicLabel(string id, string bind, string fontColor, string fontSize)
        {
            introduceElement(id, "public.text", null);
            // bind goes into key instead of value, which ties the text to a model entry rather
            // than to a fixed string.
            createProperty(null, "text", bind, null);
            AppendFontStyle(fontColor, fontSize);
        }

        /// <summary>
        /// Adds a style child holding font.color and font.size, then returns the cursor to the
        /// element. The style is added even when both values are empty; each property then has only
        /// its name.
        /// </summary>
        private void AppendFontStyle(string fontColor, string fontSize)
        {
            introduceStyle(null, null);
            createProperty(fontColor, "font.color", null, null);
            createProperty(fontSize, "font.size", null, null);
            finalizeStyle();
        }

        /// <summary>
        /// Writes both attributes unconditionally and appends to the given parent rather than to
        /// the cursor. This lets a subtree be filled before it is attached.
        /// </summary>
        private void AppendProperty(XmlElement parent, string name, string value)
        {
            XmlElement child = _document.CreateElement("property");
            child.SetAttribute("name", name);
            child.SetAttribute("value", value);
            parent.AppendChild(child);
        }

        /// <summary>
        /// Replaces the document with the parsed text and puts the cursor on its interface, as
        /// initializeInterface does; the two model texts are ignored.
        /// </summary>
        public void initializeInterfaceFromXml(string interfaceOutText, string textModelOutText, string styleModelOutText)
        {
            XmlReader reader = XmlReader.Create(new StringReader(interfaceOutText));
            // The new empty document is assigned before Load. If parsing throws, _document is
            // already replaced while the cursor still points into the previous tree.
            _document = new XmlDocument();
            _document.Load(reader);
            // If the text has no /UIProtocol/interfaces/interface node, the lookup returns null
            // and so does the cursor. The next introduce or create call then throws
            // NullReferenceException.
            _currentElement = (XmlElement)_document.SelectSingleNode("/UIProtocol/interfaces/interface");
        }

        public string GetStringConent()
        {
            StringBuilder sb = new StringBuilder();
            // Indented formatting puts each element on its own indented line.
            var xtw = new XmlTextWriter(new StringWriter(sb))
            {
                Formatting = Formatting.Indented
            };

            // WriteTo writes the whole document, declaration included, not just the subtree at the
            // cursor.
            _document.WriteTo(xtw);
            return sb.ToString();
        }

        public XmlElement GetRootElement()
        {
            // Returns the UIProtocol root, not the cursor; JScriptClient hands this element to
            // TelnoVan's UpdateAbstractInterface and PrepareAbstractInterface.
            return _document.DocumentElement;
        }
    }
}

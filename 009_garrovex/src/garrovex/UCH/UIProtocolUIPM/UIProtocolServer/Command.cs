using System;
using System.Collections.Generic;
using System.Xml;
using UIProtocolServer.UIProtocolServer;
using Exception=System.Exception;

namespace garrovex.UCH.UIProtocolUIPM.UIProtocolServer {
    /// <summary>
    /// Item of a single line
    /// </summary>
    public class Command : IDisposable {
        /// <summary>
        /// The type of the commands
        /// </summary>
        private readonly CommandType type;

        /// <summary>
        /// The rows
        /// </summary>
        private List<CommandItem> items;

        /// <summary>
        /// Gets the list with all commands
        /// </summary>
        public List<CommandItem> Items {
            get { return items; }
        }

        /// <summary>
        /// Gets the type of the Commands
        /// </summary>
        public CommandType Type {
            get { return type; }
        }

        /// <summary>
        /// Generates a empty list of commands for a claerly set type
        /// </summary>
        /// <param name="type">Type of the commands</param>
        /// <param name="itemCount">Count of the rows.</param>
        public Command(CommandType type, int itemCount) {
            // itemCount must not be negative, because the List constructor rejects it. Zero gives
            // an empty but non-null list.
            this.type = type;
            items = new List<CommandItem>(itemCount);
            for (int i = 0; i < itemCount; i++) {
                items.Add(new CommandItem());
            }
        }

        /// <summary>
        /// Generate a model with an event as text.
        /// </summary>
        /// <param name="eventValue">The event</param>
        public Command(string eventValue) {
            type = CommandType.Model;

            // add a row
            items = new List<CommandItem>(1);
            CommandItem item = new CommandItem();
            // The event text goes into an attribute only; no properties are added.
            item.Attributes.Add("event", eventValue);
            items.Add(item);
        }

        /// <summary>
        /// Generate a model with an event und a few parameter as text.
        /// </summary>
        /// <param name="eventValue">the event itself</param>
        /// <param name="severity">severity</param>
        /// <param name="description">Decription</param>
        public Command(string eventValue, string severity, string description) {
            type = CommandType.Model;

            // add a row
            items = new List<CommandItem>(1);
            CommandItem item = new CommandItem();
            // Error messages are identified by this id. The event text, severity and description
            // are carried as keyless properties.
            item.Attributes.Add("id", "public.error");
            item.Properties.Add("error", new PropertyEntry("error", eventValue));
            item.Properties.Add("severity", new PropertyEntry("severity", severity));
            item.Properties.Add("destription", new PropertyEntry("destription", description));
            items.Add(item);
        }

        /// <summary>
        /// Generates a list from a single node / a single command
        /// </summary>
        /// <param name="rootNode"></param>
        public Command(XmlNode rootNode) {
            XmlNode commandRootNode;
            XmlNodeList commandNodes;

            #region Type

            // Checked in this order: events, then models, then elements. If a message holds more
            // than one, only the first one found is read.
            commandRootNode = rootNode.SelectSingleNode("events");
            if (commandRootNode != null) {
                type = CommandType.Event;
                commandNodes = commandRootNode.SelectNodes("event");
            } else {
                commandRootNode = rootNode.SelectSingleNode("models");
                if (commandRootNode != null) {
                    type = CommandType.Model;
                    commandNodes = commandRootNode.SelectNodes("model");
                } else {
                    commandRootNode = rootNode.SelectSingleNode("elements");
                    if (commandRootNode != null) {
                        type = CommandType.Interface;
                        commandNodes = commandRootNode.SelectNodes("element");
                    } else {
                        type = CommandType.Unknown;
                        // Returns early, so items stays null. Items then returns null, and
                        // WriteXmlTo writes only the root element.
                        return;
                    }
                }
            }

            #endregion Type

            items = new List<CommandItem>(commandNodes.Count);
            foreach (XmlNode commandNode in commandNodes) {
                CommandItem item = new CommandItem();
                XmlAttributeCollection attributes = commandNode.Attributes;

                #region Attributes
                foreach (XmlAttribute attribute in attributes) {
                    item.Attributes.Add(attribute.Name, attribute.Value);
                }
                #endregion Attributes

                #region Properties
                XmlNodeList properties = commandNode.SelectNodes("./property");
                foreach (XmlNode property in properties) {
                    string name = null;
                    if (property.Attributes["name"] != null) {
                        name = property.Attributes["name"].Value;
                    }
                    string key = null;
                    if (property.Attributes["key"] != null) {
                        key = property.Attributes["key"].Value;
                    }
                    string value = null;
                    if (property.Attributes["value"] != null) {
                        value = property.Attributes["value"].Value;
                    }
                    // When a key is present, a missing value becomes "", so it is written back as
                    // value="". Without a key, a missing value stays null and no value attribute
                    // is written.
                    if (key != null) {
                        if (value == null) value = "";
                        item.Properties.Add(name, new PropertyEntry(name, key, value));
                    } else {
                        item.Properties.Add(name, new PropertyEntry(name, value));
                    }
                }
                #endregion Properties
                items.Add(item);
            }
        }

        /// <summary>
        /// Write to an xml writer
        /// </summary>
        /// <param name="xw"></param>
        public void WriteXmlTo(XmlWriter xw) {
            string firstNode;
            string innerNode;

            #region Type

            switch (type) {
                case CommandType.Model:
                    firstNode = "models";
                    innerNode = "model";
                    break;
                case CommandType.Interface:
                    firstNode = "interfaces";
                    innerNode = "interface";
                    break;
                case CommandType.Event:
                    firstNode = "events";
                    innerNode = "event";
                    break;
                default:
                    firstNode = string.Empty;
                    innerNode = string.Empty;
                    break;
            }

            // A new document is built on every call; nothing is cached between writes.
            XmlDocument doc = new XmlDocument();
            XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement root = doc.CreateElement("UIProtocol");
            root.SetAttribute("version", "1.0");

            #endregion Type

            // items is null only for the Unknown type or after Dispose.
            if (items != null) {
                XmlElement commandNode = doc.CreateElement(firstNode);

                #region Write Commands and props to the elements

                foreach (CommandItem item in items) {
                    XmlElement element = doc.CreateElement(innerNode);
                    
                    #region Attributes

                    foreach (KeyValuePair<string, string> pair in item.Attributes) {
                        element.SetAttribute(pair.Key, pair.Value);
                    }

                    #endregion Attributes

                    #region Props

                    foreach (KeyValuePair<string, PropertyEntry> pair in item.Properties) {
                        XmlElement propset = doc.CreateElement("property");
                        propset.SetAttribute("name", pair.Key);
                        // This checks the raw field, not the Value property. Value turns null into
                        // "", which would always emit a value attribute.
                        if (pair.Value.value != null)
                            propset.SetAttribute("value", pair.Value.Value);
                        // An empty key, as set by the two-argument PropertyEntry constructor,
                        // means "no key", so the attribute is left out.
                        if (pair.Value.Key != "")
                            propset.SetAttribute("key", pair.Value.Key);
                        element.AppendChild(propset);
                    }
                    commandNode.AppendChild(element);
                }
                #endregion Props
                #endregion Write Commands and props to the elements

                root.AppendChild(commandNode);
            }
            // The declaration has to be appended before the root. XmlDocument only accepts a
            // declaration as its first node.
            doc.AppendChild(xmldecl);
            doc.AppendChild(root);
            doc.WriteTo(xw);
        }

        /// <summary>
        /// Dispose the object
        /// </summary>
        public void Dispose() {
            if (items != null) {
                foreach (CommandItem item in items) {
                    item.Dispose();
                }
                items.Clear();
                // Setting items to null makes a second Dispose do nothing and later writes produce
                // an empty root.
                items = null;
            }
        }
    }

    /// <summary>
    /// Generates a propertyentry
    /// </summary>
    public class PropertyEntry {
        /// <summary>
        /// the name of the property
        /// </summary>
        private readonly string name;

        /// <summary>
        /// the key. Field can be null in that special case
        /// </summary>
        private readonly string key;

        /// <summary>
        /// The value. Can be null
        /// </summary>
        public readonly object value;

        /// <summary>
        /// Generates a new propertyentry
        /// </summary>
        /// <param name="name"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public PropertyEntry(string name, string key, object value) {
            this.name = name;
            // Stored as an object and only turned into a string when Value is read.
            this.value = value;
            this.key = key;
        }

        /// <summary>
        /// Generates a new property which can by parsed on client side
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public PropertyEntry(string name, string value) {
            this.name = name;
            this.value = value;
            // An empty string, not null, marks a keyless property. The writer tests for exactly
            // "".
            this.key = "";
        }

        /// <summary>
        /// Returns the name of the property
        /// </summary>
        public string Name {
            get { return name; }
        }

        /// <summary>
        /// Returns the key. Property can be null.
        /// </summary>
        public string Key {
            get { return key; }
        }

        /// <summary>
        /// Returns the value. Can be null. If not null, returns the object as string.
        /// </summary>
        public string Value {
            get {
                if (value != null) {
                    return value.ToString();
                } else {
                    // A null value reads as "", so callers of Value cannot tell a missing value
                    // from an empty one. The public field still shows the difference.
                    return "";
                }
            }
        }
    }
}

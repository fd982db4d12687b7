/*
 * Serializes UI events into UIProtocol XML messages and sends them to the server through the
 * client manager's communication manager. Callers pass either a ready UIEvent or an id with name
 * and value pairs, which are first gathered into a UIEvent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UIProtocol.Client;
using UIProtocol.iOS.ClientCore.Renderer.ModelManager;
using UiTv.Renderer;
using UIProtocol.UiClientCore.Managers;
using System.Xml;

namespace UIProtocol.iOS.ClientCore.Communication
{
    public class UIEventManager
    {
        readonly ClientManager _clientManagerReference;

        public UIEventManager(ClientManager clientManagerReference)
        {
            _clientManagerReference = clientManagerReference;
        }

        /// <summary>
        /// Builds a UIEvent from the pairs through AddProperty and hands it to the other overload.
        /// </summary>
        public void Send(string eventId, List<KeyValuePair<string, string>> properties) {
            UIEvent evnt = new UIEvent(eventId);
            foreach(KeyValuePair<string, string> item in properties) {
                evnt.AddProperty(item.Key, item.Value);
            }
            Send(evnt);
        }

        public void Send(UIEvent evnt)
        {            
            // Writes indented XML: an XML declaration, then a UIProtocol root with version 1.0, an
            // events element and one event element carrying the id, with a property child holding
            // name and value for each event property.
            StringBuilder sb = new StringBuilder();
            XmlTextWriter writer = new XmlTextWriter(new System.IO.StringWriter(sb));
            writer.Formatting = Formatting.Indented;
            XmlDocument doc = new XmlDocument();
            XmlDeclaration docNode = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement rootNode = doc.CreateElement("UIProtocol");
            rootNode.SetAttribute("version", "1.0");


            XmlElement eventsNode = doc.CreateElement("events");
            XmlElement eventNode = doc.CreateElement("event");
            eventNode.SetAttribute("id", evnt.Id);
            foreach (Property prop in evnt.Properties.Values)
            {                
                XmlElement propertyNode = doc.CreateElement("property");
                propertyNode.SetAttribute("name", prop.Name);
                propertyNode.SetAttribute("value", prop.Value.ToString());
                eventNode.AppendChild(propertyNode);
            }
            eventsNode.AppendChild(eventNode);
            rootNode.AppendChild(eventsNode);
            doc.AppendChild(docNode);
            doc.AppendChild(rootNode);
            doc.WriteTo(writer);
            String xml = sb.ToString();
            // Without a communication manager, the built message is dropped without notice.
            if (_clientManagerReference.UiProtocolServerCommManager != null)
            {
                _clientManagerReference.UiProtocolServerCommManager.UIProtocolServerClient.SendTextResponse(xml);
            }
        }
        
    }
}

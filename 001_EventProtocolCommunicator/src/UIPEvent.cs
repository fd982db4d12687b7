/*
 * Holds an event id and a table of named Property objects, either built empty from an id and
 * filled through AddProperty or read from a UIProtocol XML element. GetConcreteContent writes the
 * id and properties back into an indented UIProtocol document, and GetContentHash runs that text
 * through MD5 into a lowercase hex string. The hash therefore changes with the id, the values and
 * the order in which the table enumerates its entries.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace EventProtocolCommunicator
{
    public class UIPEvent
    {
        private readonly string _id;
        private readonly Hashtable _properties;

        #region Protocol

        public UIPEvent(string id)
        {
            _id = id;
            _properties = new Hashtable();
        }

        public UIPEvent(XmlElement uiProtocolElement)
        {
            // Only the first "event" inside the first "events" child is read and any others are
            // ignored; if either element or the id attribute is absent, this chain throws.
            XmlElement eventElement = (XmlElement) uiProtocolElement.SelectNodes("events")[0].SelectNodes("event")[0];
            _id = eventElement.Attributes["id"].Value;

            _properties = new Hashtable();
            foreach (XmlElement property in eventElement.GetElementsByTagName("property"))
            {
                Property p = new Property(property);
                // Hashtable.Add throws on a repeated key, so two properties with the same name
                // abort construction.
                _properties.Add(p.Name, p);
            }
        }

        public string Id
        {
            get { return _id; }
        }

        #endregion

        #region Properties

        public void AddProperty(string name, string value)
        {
            // Same duplicate rule as parsing: adding an existing name throws instead of replacing
            // it.
            _properties.Add(name, new Property(name, null, value));
        }

        public Hashtable Properties
        {
            get { return _properties; }
        }
        #endregion

        public string GetContentHash()
        {
            using (MD5 md5Hash = MD5.Create())
            {
                return GetMd5Hash(md5Hash, GetConcreteContent());
            }
        }

        static string GetMd5Hash(MD5 md5Hash, string input)
        {
            // Convert the input string to a byte array and compute the hash. 
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // "x2" writes each byte as two lowercase hex digits, e.g. 10 becomes "0a", so the
                // 16-byte MD5 becomes 32 characters.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        public string GetConcreteContent()
        {
            var sb = new StringBuilder();
            var writer = new XmlTextWriter(new StringWriter(sb))
            {
                Formatting = Formatting.Indented
            };
            var doc = new XmlDocument();

            XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement root = doc.CreateElement("UIProtocol");

            doc.AppendChild(xmldecl);

            root.SetAttribute("version", "1.0");
            XmlElement events = doc.CreateElement("events");
            root.AppendChild(events);
            XmlElement uiEvent = doc.CreateElement("event");
            events.AppendChild(uiEvent);
            uiEvent.SetAttribute("id", _id);

            foreach (DictionaryEntry p in Properties)
            {
                XmlElement property = doc.CreateElement("property");
                property.SetAttribute("name", p.Key.ToString());
                property.SetAttribute("value", ((Property) p.Value).Value);
                uiEvent.AppendChild(property);
            }
            // Appending the root after the declaration keeps the declaration first in the output.
            doc.AppendChild(root);
            doc.WriteTo(writer);
            return sb.ToString();
        }
    }
}

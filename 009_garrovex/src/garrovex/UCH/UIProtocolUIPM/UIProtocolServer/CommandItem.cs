/*
 * Holds one protocol event message as two maps, attributes and properties. Dispose clears both and
 * sets them to null, so the getters return null afterwards, and a second Dispose does nothing.
 */
using System;
using System.Collections.Generic;
using UIProtocolServer.UIProtocolServer;
using garrovex.BRABEVO.Consts;

namespace garrovex.UCH.UIProtocolUIPM.UIProtocolServer
{
    /// <summary>
    /// Repräsentiert eine Protocol-Event-Nachricht.
    /// </summary>
	public class CommandItem: IDisposable
    {
        private Dictionary<string, string> attributes;
        private Dictionary<string, PropertyEntry> properties;

        public Dictionary<string, string> Attributes
        {
            get { return attributes; }
        }

        public Dictionary<string, PropertyEntry> Properties
        {
            get { return properties; }
        }

        public CommandItem()
        {
            // The Consts values only set the initial capacity; more entries than that are still
            // accepted.
            properties = new Dictionary<string, PropertyEntry>(Consts.XmlProtocolMaxProperties);
            attributes = new Dictionary<string, string>(Consts.XmlProtocolMaxAttributes);
        }



        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            if (properties != null)
            {
                properties.Clear();
                properties = null;
            }
            if (attributes != null)
            {
                attributes.Clear();
                attributes = null;
            }

        }
    }
}

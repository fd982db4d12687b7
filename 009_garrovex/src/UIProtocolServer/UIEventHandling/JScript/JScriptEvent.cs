/*
 * Holds an event's properties in a DefaultableDictionary of strings, created with null as its
 * second argument. The CommandItem constructor copies the Value of each property entry under that
 * entry's key. The parameterless constructor starts with an empty dictionary. properties and
 * getProperties return the same dictionary, the latter typed as object.
 */
using ICSharpEventHandler;

using garrovex.UCH.UIProtocolUIPM.UIProtocolServer;
using ICSharpEventHandler.Interfaces.custom;


namespace UIProtocolServer.UIEventHandling.JScript
{
    public class JScriptEvent : IEvent
    {
        private readonly DefaultableDictionary<string, string> _properties;

        public JScriptEvent (CommandItem ci)
        {
            _properties = new DefaultableDictionary<string, string>(new System.Collections.Generic.Dictionary<string, string>(), null);
            
            foreach (System.Collections.Generic.KeyValuePair<string, garrovex.UCH.UIProtocolUIPM.UIProtocolServer.PropertyEntry> pair in ci.Properties)
            {
                _properties.Add(pair.Key, pair.Value.Value);       
            }
        }

        public JScriptEvent()
        {
            _properties = new DefaultableDictionary<string, string>(new System.Collections.Generic.Dictionary<string, string>(), null);
        }
 
        public DefaultableDictionary<string, string> properties
        {
            get { return _properties; }
        }

        public object getProperties
        {
            get { return this.properties; }
        }
    }
}

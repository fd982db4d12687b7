/*
 * Event object for C# handlers: a string-to-string property map that is either copied from a
 * CommandItem or starts empty.
 */
#pragma warning disable 1591

namespace UIProtocolServer.UIEventHandling.CSharp {
    
    
    /// <summary>
    /// CSharpEvent
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("ICsharpCode.TextTemplating", "2.0.0.0")]
    public class CSharpEvent : ICSharpEventHandler.IEvent {
        
        private readonly ICSharpEventHandler.Interfaces.custom.DefaultableDictionary<string, string> _properties;        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ci" type="garrovex.UCH.UIProtocolUIPM.UIProtocolServer.CommandItem"></param>
        public CSharpEvent(garrovex.UCH.UIProtocolUIPM.UIProtocolServer.CommandItem ci) {
            // Both constructors build the map the same way, over a new Dictionary with null as the
            // second argument.
            this._properties=new ICSharpEventHandler.Interfaces.custom.DefaultableDictionary<string, string>(new System.Collections.Generic.Dictionary<string, string>(), null);
            
                System.Collections.Generic.Dictionary<string, garrovex.UCH.UIProtocolUIPM.UIProtocolServer.PropertyEntry>.Enumerator enumerator = ci.Properties.GetEnumerator();
                System.Collections.Generic.KeyValuePair<string, garrovex.UCH.UIProtocolUIPM.UIProtocolServer.PropertyEntry> pair;
                while(enumerator.MoveNext()) {
                    pair = enumerator.Current;
                     // Stores each PropertyEntry's Value under the same key. The map is a separate
                     // dictionary, so adding to it later leaves ci.Properties unchanged.
                     _properties.Add(pair.Key, pair.Value.Value); 
                }

        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        public CSharpEvent() {
            this._properties=new ICSharpEventHandler.Interfaces.custom.DefaultableDictionary<string, string>(new System.Collections.Generic.Dictionary<string, string>(), null);
        }
        
        /// <summary>
        /// properties
        /// </summary>
        // properties
        public ICSharpEventHandler.Interfaces.custom.DefaultableDictionary<string, string> properties {
            get {
                return this._properties;
            }
        }
        
        /// <summary>
        /// getProperties
        /// </summary>
        // getProperties
        public object getProperties {
            get {
                // Returns the same map as properties, typed as object.
                return this._properties;
            }
        }
    }
}

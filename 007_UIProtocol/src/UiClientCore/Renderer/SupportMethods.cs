/*
 * Helpers used by renderer elements. They resolve the display values of element and container
 * properties against the model manager, split model:key strings, parse property and behaviour
 * definitions from XML, and turn behaviours into UI events. Property values follow one rule
 * throughout: a model binding that resolves wins over the literal Value. Parsed properties and
 * behaviours are stored in Hashtables keyed by name or by trigger, and ManageBehaviour later looks
 * them up by trigger. Each event sender ends in the client manager's UIEventManager.Send, which
 * serializes the event.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using UiTv.Renderer;
using UiTv.Utils;
using UIProtocol.Client;
using UIProtocol.iOS.ClientCore.Renderer;
using UIProtocol.iOS.ClientCore.Renderer.ModelManager;
using UIProtocol.UiClientCore.Managers;
using System.Xml;
using UIProtocol.iOS.ClientCore.Communication;
using System.Collections.Generic;


namespace UIProtocol.UiClientCore.Renderer
{
    /// <summary>
    /// Class provadi vypocty a vybery uzitecnych dat
    /// </summary>
    public class SupportMethods
    {

        #region Metody vracejici data pro vykresleni elementu
        /// <summary>
        /// A model binding in Key ("model:key") takes priority over the literal Value; the split is
        /// at the last colon. For example, "a:b:c" gives model "a:b" and key "c". A Key without a
        /// colon, or a model that is not held, leaves the literal Value.
        /// </summary>
        public static string GetProperty(string propertyName, Element elementReference, ModelManager modelManagerReference)
        {
            // Stays the empty string when the element has no property of that name.
            string result = "";
            if (elementReference.Properties[propertyName] != null)
            {
                object value = ((Property)elementReference.Properties[propertyName]).Value;
                if (value != null)
                    result = ((Property)elementReference.Properties[propertyName]).Value.ToString();
                
                String modelKey = ((Property)elementReference.Properties[propertyName]).Key;
                if (modelKey != null && modelKey.Contains(":"))
                {
                    String model = modelKey.Substring(0, modelKey.LastIndexOf(":"));
                    String key = modelKey.Substring(modelKey.LastIndexOf(":") + 1);
                    UiTv.Renderer.ModelManager.Model boundModel = modelManagerReference[model];
                    // Replaces the literal with whatever the bound model returns for the key.
                    if (boundModel != null) result = boundModel[key];
                }
            }
            return result;
        }

        /// <summary>
        /// Method return model from model:key property
        /// </summary>
        /// <param name="mainProperty"></param>
        /// <returns></returns>
        public static string GetPropertyModel(Property mainProperty)
        {
            String modelKey = mainProperty.Key;
            // The model is everything before the last colon; "ui:user:name" gives "ui:user", and a
            // Key without a colon (a key alone, see GetPropertyKey) gives "".
            if (modelKey != null)
                return modelKey.Substring(0, Math.Max(modelKey.LastIndexOf(":"), 0));
            else return "";
        }
        /// <summary>
        /// Method return key from model:key property
        /// </summary>
        /// <param name="mainProperty"></param>
        /// <returns></returns>
        public static string GetPropertyKey(Property mainProperty)
        {
            String modelKey = mainProperty.Key;
            // The key is everything after the last colon: "ui:user:name" gives "name". With no
            // colon, LastIndexOf is -1, so the whole Key is returned.
            if (modelKey != null)
                return modelKey.Substring(modelKey.LastIndexOf(":") + 1);
            else return "";
        }

        /// <summary>
        /// Same resolution as GetProperty, applied to a Container's Properties. The literal Value
        /// is used unless Key holds a colon and names a model that is held; in that case the
        /// model's value for the key wins.
        /// </summary>
        public static string GetContainerProperty(string propertyName,
                                         Container containerReference,
                                         ModelManager modelManagerReference)
        {
            string result = "";
            if (containerReference.Properties[propertyName] != null)
            {
                object value = ((Property)containerReference.Properties[propertyName]).Value;
                if (value != null)
                    result = ((Property)containerReference.Properties[propertyName]).Value.ToString();
                String modelKey = ((Property)containerReference.Properties[propertyName]).Key;
                if (modelKey != null && modelKey.Contains(":"))
                {
                    String model = modelKey.Substring(0, modelKey.LastIndexOf(":"));
                    String key = modelKey.Substring(modelKey.LastIndexOf(":") + 1);
                    UiTv.Renderer.ModelManager.Model boundModel = modelManagerReference[model];
                    if (boundModel != null) result = boundModel[key];
                }
            }
            return result;
        }
        #endregion

        #region String vypocty
        private static readonly Random _random = new Random();
        /// <summary>
        /// Each pass floors 26*x+65, where x is NextDouble in [0,1), to a code from 65 through 90,
        /// so the result is size uppercase Latin letters. A size of zero or less gives an empty
        /// string.
        /// </summary>
        public static string RandomString(int size)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < size; i++)
            {
                builder.Append(Convert.ToChar(Convert.ToInt32(Math.Floor(26 * _random.NextDouble() + 65))));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Method parses Properties from rootNode and send Properties HashTable
        /// </summary>
        /// <param name="rootNode"></param>
        /// <returns></returns>
        public static Hashtable ParseProperties(XmlNode rootNode)
        {
            // Single property elements are keyed by their Name. Hashtable.Add throws
            // ArgumentException on a repeated name, including a name also listed in a properties
            // group.
            Hashtable properties = new Hashtable();
            foreach (XmlNode propertyXml in rootNode.SelectNodes("./property"))
            {
                Property prop = new Property(propertyXml);
                properties.Add(prop.Name, prop);
            }

            foreach(XmlNode propertyXml in rootNode.SelectNodes("./properties")) {
                // A properties element packs several properties into parallel lists. The names and
                // values attributes are required; keys and separator are optional, and the
                // separator defaults to a comma.
                String names = propertyXml.Attributes["names"].Value;
                String values = propertyXml.Attributes["values"].Value;
                String keys = "";
                XmlAttribute keyAttr = propertyXml.Attributes["keys"];
                if (keyAttr!=null)
                    keys = keyAttr.Value;
                
                String separator = ",";
                XmlAttribute sepAttr = propertyXml.Attributes["separator"];
                if (sepAttr!=null)
                    separator = sepAttr.Value;

                // The separator is used as a regular expression pattern, so characters such as |
                // or . take their regex meaning instead of a literal one.
                Regex reg = new Regex(String.Format("{0}",separator));
                String[] nameItems = reg.Split(names);
                // An empty keys string splits into a single empty item, so every property in the
                // group gets an empty key.
                String[] keyItems = reg.Split(keys);
                String[] valueItems = reg.Split(values);

                // Keys are matched by position and may be fewer than names. For example, names
                // "a,b", values "1,2" and keys "m:x" give a with key "m:x" and b with key "". If
                // the name and value counts differ, the whole group is skipped with a warning.
                if(nameItems.Length == valueItems.Length) {
                    for(int i=0; i<nameItems.Length; i++) {
                        String key = "";
                        if (i < keyItems.Length)
                            key = keyItems[i];
                        properties.Add(nameItems[i], new Property(nameItems[i], valueItems[i], key, ""));
                    }
                } else {
                    Log.Write(SeverityEnum.Warning, "SupportMethods::ParseProperties The count of names must correspond with caunt of values");
                }
            }

            return properties;
        }

        public static Hashtable ParseBehaviours(XmlNode node)
        {
            Hashtable behaviours = new Hashtable();
            foreach (XmlNode behaviorNode in node.SelectNodes("behavior"))
            {
                Behavior behavior = new Behavior(behaviorNode);
                // Behaviours without a trigger are skipped, and when a trigger repeats, the first
                // behaviour in document order is kept.
                if (behavior.Trigger != null && !behaviours.ContainsKey(behavior.Trigger))
                {
                    behaviours.Add(behavior.Trigger, behavior);
                }
            }
            return behaviours;
        }
        #endregion

        public static bool ManageBehaviour(string behaviorTrigger, IWidget widgetReference, ClientManager clientManagerReference)
        {
            // widgetReference must be an InterfaceNode, or the cast throws InvalidCastException.
            // If no behaviour matches the trigger, nothing is sent and false is returned.
            if (((InterfaceNode)widgetReference).Behaviors.ContainsKey(behaviorTrigger))
            {
                Behavior behaviorFound = (Behavior)((InterfaceNode)widgetReference).Behaviors[behaviorTrigger];
                UIProtocol.iOS.ClientCore.Communication.UIEvent behaviorEvent = new UIEvent(behaviorFound.Action);
                // Each event first carries an element property holding the widget's Class,
                // followed by the behaviour's own properties.
                behaviorEvent.Properties.Add(new Property("element", ((InterfaceNode)widgetReference).Class));
                foreach (Property item in behaviorFound.Properties)
                {
                    // MODEL_FAIL is sent when a property has neither a literal Value nor a model
                    // key that resolves.
                    string valueResolved = "MODEL_FAIL";
                    if (item.Value != null)
                    {
                        valueResolved = item.Value.ToString();
                    }
                    //key can be string value:model:key(property) resolvation is from model manager
                    object modelResolved = clientManagerReference.ModelManager.ResolveModelKey(item.Key);
                    // A resolved model value overrides the literal one.
                    if (modelResolved != null)
                    {
                        valueResolved = modelResolved.ToString();
                    }                    
                    behaviorEvent.Properties.Add(new Property(item.Name, valueResolved));
                }
                clientManagerReference.UIEventManager.Send(behaviorEvent);
                return true;         
            }
            return false;
        }


        /// <summary>
        /// Method sends the event of the given behavior and returns true
        /// </summary>
        /// <param name="behavior"></param>
        /// <param name="widgetReference"></param>
        /// <param name="clientManagerReference"></param>
        /// <returns></returns>
        public static bool ManageInternalBehaviour(Behavior behavior, IWidget widgetReference, ClientManager clientManagerReference)
        {
            // Builds the event the same way as ManageBehaviour, but the behaviour is passed in
            // directly, so there is no trigger lookup and true is always returned.
            UIProtocol.iOS.ClientCore.Communication.UIEvent behaviorEvent = new UIEvent(behavior.Action);
            behaviorEvent.Properties.Add(new Property("element", ((InterfaceNode)widgetReference).Class));
            foreach (Property item in behavior.Properties)
            {
                string valueResolved = "MODEL_FAIL";
                if (item.Value != null)
                {
                    valueResolved = item.Value.ToString();
                }
                object modelResolved = clientManagerReference.ModelManager.ResolveModelKey(item.Key);
                if (modelResolved != null)
                {
                    valueResolved = modelResolved.ToString();
                }                
                behaviorEvent.Properties.Add(new Property(item.Name, valueResolved));
            }
            clientManagerReference.UIEventManager.Send(behaviorEvent);
            return true;
        }

        /// <summary>
        /// Unlike the behaviour methods, this adds no element property and resolves no model keys;
        /// each property is passed on as given.
        /// </summary>
        public static void SendEvent(String eventName, List<Property> properties, ClientManager clientManagerReference)
        {
            UIProtocol.iOS.ClientCore.Communication.UIEvent behaviorEvent = new UIEvent(eventName);
            foreach (Property item in properties)
            {
                behaviorEvent.Properties.Add(item);
            }
            clientManagerReference.UIEventManager.Send(behaviorEvent);
        }
    }
}

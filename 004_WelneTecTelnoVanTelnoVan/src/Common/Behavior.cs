/*
 * Holds one behaviour read from XML: an abstract trigger, an action name and its properties.
 * AppendConcreteContent writes it out as a concrete behavior element only for the triggers action
 * and input. In that output, the abstract trigger is replaced by a trigger name supplied by the
 * caller.
 */
using System;
using System.Xml;
using WelneTec.TelnoVan.TelnoVan.Support;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using System.Collections;


namespace WelneTec.TelnoVan.TelnoVan.Common
{
    public class Behavior
    {
        #region Internals

        private readonly string _trigger;
        private readonly string _action;
        private readonly Hashtable _properties;
        #endregion


        /// <summary>
        /// A null node gives null trigger and action and an empty property table. Missing
        /// attributes likewise stay null.
        /// </summary>
        public Behavior(XmlNode behaviourRootNode)
        {
            _properties = new Hashtable();

            if (behaviourRootNode != null)
            {
                if (behaviourRootNode.Attributes["trigger"] != null)
                    _trigger = behaviourRootNode.Attributes["trigger"].Value;

                if (behaviourRootNode.Attributes["action"] != null)
                    _action = behaviourRootNode.Attributes["action"].Value;

                _properties = SupportMethods.GetPropertiesFromXml(behaviourRootNode);
            }
        }

        public string Trigger { get { return _trigger; } }
        public string Action { get { return _action; } }
        public Hashtable Properties { get { return _properties; } }

        public void AppendConcreteContent(XmlElement element, string concreteTrigger)
        {
            if (element.OwnerDocument != null)
            {
                // Any other trigger, including null, adds nothing; so does an element that has no
                // owner document.
                switch (_trigger)
                {
                    case "action":
                    case "input":
                        {
                            XmlElement behaviourElement = element.OwnerDocument.CreateElement("behavior");
                            behaviourElement.SetAttribute("trigger", concreteTrigger);
                            behaviourElement.SetAttribute("action", Action);

                            // Every value in Properties is cast to Property here, so the table
                            // must hold only Property objects.
                            foreach (Property property in Properties.Values)
                            {
                                property.AppendConcreteContent(behaviourElement);
                            }

                            element.AppendChild(behaviourElement);
                        }
                        break;
                }
            }
        }
    }
}

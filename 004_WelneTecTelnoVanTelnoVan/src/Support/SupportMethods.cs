using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Common;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using UIProtocolServer.Utils;

namespace WelneTec.TelnoVan.TelnoVan.Support
{
    /// <summary>
    /// A static class providing support methods. 
    /// </summary>
    public static class SupportMethods
    {
        /// <summary>
        /// A method used to obtain the list of properties defined in xml element.
        /// Properties may be defined in ways:
        ///     using one property element, where name of the propety must be defined by event attribute "name". Optionaly, also a value can be defined using "value" attribute and a new key using "key" attribute. 
        ///     using one properties element, where names, and possibly values and natural keys are defined by event attributes "values", "names" and "keys" respectively. Multiple properties divided by unique character. 
        /// </summary>
        /// <param name="rootNode">The element to parse</param>
        /// <returns></returns>
        public static Hashtable GetPropertiesFromXml(XmlNode rootNode)
        {
            Hashtable properties = new Hashtable();
            // A null node gives an empty table, so callers need no null check.
            if (rootNode == null)
            {
                return properties;
            }
            //Properties defined in the tag <property> </property>
            foreach (XmlNode propertyNode in rootNode.SelectNodes("./property"))
            {
                string name = null;
                string key = null;
                string value = null;
                //Attribute name must be.
                name = propertyNode.Attributes["name"].Value;
                if (propertyNode.Attributes["key"] != null)
                {
                    key = propertyNode.Attributes["key"].Value;
                }
                if (propertyNode.Attributes["value"] != null)
                {
                    value = propertyNode.Attributes["value"].Value;
                }
                WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property property = new WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property(name, key, value);
                properties.Add(property.Name, property);
            }

            //Properties defined in the tag <properties> </properties>
            foreach (XmlNode propertiesNode in rootNode.SelectNodes("./properties"))
            {
                string propertyNames = propertiesNode.Attributes["names"].Value;
                string propertyValues = propertiesNode.Attributes["values"].Value;
                string propertyKeys = "";
                XmlAttribute xmlAttribute = propertiesNode.Attributes["keys"];
                if (xmlAttribute != null)
                {
                    propertyKeys = xmlAttribute.Value;
                }
                string separator = ",";
                XmlAttribute separatorAttribute = propertiesNode.Attributes["separator"];
                if (separatorAttribute != null)
                {
                    separator = separatorAttribute.Value;
                }
                // The separator is used as a regular expression, so characters such as "|" or "."
                // act as regex syntax, not as literal characters.
                System.Text.RegularExpressions.Regex regexSeparator = new System.Text.RegularExpressions.Regex(string.Format("{0}", separator));
                string[] names = regexSeparator.Split(propertyNames);
                // A missing keys attribute splits to one empty string, so every property gets an
                // empty key.
                string[] keys = regexSeparator.Split(propertyKeys);
                string[] values = regexSeparator.Split(propertyValues);
                // Names and values must match one to one, e.g. "x,y" with "1,2". If the counts
                // differ, the whole properties element is logged and skipped, not truncated.
                if (names.Length == values.Length)
                {
                    for (int i = 0; i < names.Length; i++)
                    {
                        string key = "";
                        if (i < keys.Length)
                        {
                            key = keys[i];
                        }
                        properties.Add(names[i], new WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property(names[i], key, values[i]));
                    }
                }
                else
                {
                    Log.Write(SeverityEnum.Error, "SupportMethods::ParseProperties The count of names must correspond with caunt of values");
                }
            }
            return properties;
        }


        public static Hashtable GetBehaviorsFromXml(XmlNode widgetNode)
        {
            Hashtable behaviors = new Hashtable();
            foreach (XmlNode behaviorNode in widgetNode.SelectNodes("behavior"))
            {
                Behavior behavior = new Behavior(behaviorNode);
                // Behaviors without a trigger are dropped. A duplicate trigger throws in
                // Hashtable.Add.
                if (behavior.Trigger != null)
                {
                    behaviors.Add(behavior.Trigger, behavior);
                }
            }
            return behaviors;
        }

        /// <summary>
        /// A support method used for heuristics estimating the conveniency of the UI for the client.
        /// </summary>
        /// <param name="supportedElements">Full list of supported ui components. However always some subset is reqired.</param>
        /// <param name="targetElements">A set of supported, or mapped element for the case under the evaluation.</param>
        /// <returns>
        /// true if all target elements are supported by the client.
        /// false if there is no corespondence between ui components required and ui components supported.
        /// </returns>
        public static bool VerifyClientConveniency(List<string> supportedElements, List<IConcreteElement> targetElements)
        {
            foreach (IConcreteElement concreteElement in targetElements)
            {
                // Elements with an empty class count as supported, so they never make the client
                // check fail.
                if (!supportedElements.Contains(concreteElement.Class) && concreteElement.Class != "")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// This method adds the PIM component, which must be the parent for all concrete PSM components. An instance is a container relying on the layout designed for the client device. 
        /// </summary>
        /// <param name="rootContainerElement"></param>
        /// <param name="clientProperties"></param>
        public static void AddPlatformSpecificRootInterfaceBackGround(XmlElement rootContainerElement, ClientProperties clientProperties)
        {
            XmlDocument xmlDocument = rootContainerElement.OwnerDocument;
            // The background is added only for this one client id, with a fixed 1024x768 size at
            // 0,0.
            if (xmlDocument != null && clientProperties.Id == "cz.brabevo.uip.client.wpf.touchscreen")
            {
                XmlElement backgroundElement = xmlDocument.CreateElement("element");
                backgroundElement.SetAttribute("class", "public.media.still");
                XmlElement sourcePropertyElement = xmlDocument.CreateElement("property");
                sourcePropertyElement.SetAttribute("name", "source");
                sourcePropertyElement.SetAttribute("value", "igs_mainTerminal_background.png");
                backgroundElement.AppendChild(sourcePropertyElement);
                XmlElement positionElement = xmlDocument.CreateElement("position");
                XmlElement propertiesElement = xmlDocument.CreateElement("properties");
                propertiesElement.SetAttribute("names", "x,y,width,height");
                propertiesElement.SetAttribute("values", "0,0,1024,768");
                positionElement.AppendChild(propertiesElement);
                backgroundElement.AppendChild(positionElement);
                rootContainerElement.AppendChild(backgroundElement);
            }
        }

        public static void AppendBehaviors(Hashtable behaviors, string concreteTrigger, XmlElement element)
        {
            foreach (Behavior behavior in behaviors.Values)
            {
                behavior.AppendConcreteContent(element, concreteTrigger);
            }
        }

        public static bool CheckUsersInformationProcessingCapacity(IAbstractElement abstractElement, Context.Context context)
        {
            // If the element has no "welnetec.ic" restriction, it always passes. When present, the
            // value is parsed with the current culture, so a malformed or differently formatted
            // number throws.
            if(abstractElement.Restrictions.ContainsKey("welnetec.ic"))
            {
                double required = Double.Parse(((ConcreteInterfaces.Property)abstractElement.Restrictions["welnetec.ic"]).Value);
                double given = context.UserProperties.ICQuotient;
                if (required > given)
                {
                    return false;
                }
            }
            return true;
        }

        public static bool ResolveTargetMapping(IAbstractElement abstractElementReference, string targetElement)
        {
            // The element must carry a "welnetec.target" restriction, otherwise the cast or the Value
            // access fails.
            ConcreteInterfaces.Property propertyWithTargetElementName = (ConcreteInterfaces.Property)abstractElementReference.Restrictions["welnetec.target"];
            string value = propertyWithTargetElementName.Value;
            if (value == targetElement)
                    return true;
            return false;
        }
    }
}

/*
 * Turns a two-level container tree into table XML. Layout lays out only the grandchildren under
 * child containers that have mappings, and it returns the offered space unchanged.
 * AppendConcreteContent builds one row per grandchild from its label, description, input
 * restrictions or trigger class, and tags each part with an "ios.table.purpose" property. Both
 * methods need AssignAbstractElement to have been given a GenericAbstractContainer first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Containers;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.Support;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Containers
{
    /// <summary>
    /// Concrete container that renders a container's children as a "public.table" with one
    /// "public.table.group" cell per child; it matches only generic abstract containers by exact type.
    /// </summary>
    public class TableContainer : IConcreteContainer
    {
        private readonly List<Type> _compliesTo;
        private IAbstractElement _correspondingAbstractElement;
        private Position _position;

        public TableContainer()
        {
            _compliesTo = new List<Type> {typeof (GenericAbstractContainer)};
            _position = new Position();
        }

        #region IConcreteElement Members

        public string Class
        {
            get { return "public.table"; }
        }

        public Position Position
        {
            get { return _position; }
            set{ _position = value;}
        }

        /// <summary>
        /// Gives each grandchild of a mapped child container the full offered width and a fixed
        /// height of 100 at the origin, and ignores their results. Children without mappings, and
        /// children that are not containers, are not laid out.
        /// </summary>
        public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
        {
            var pos = new Position();
            pos.X = 0;
            pos.Y = 0;

            var size = (int) Math.Ceiling(context.ClientProperties.KeySize*context.UserProperties.KeySize);
            foreach (IAbstractElement element in ((GenericAbstractContainer) _correspondingAbstractElement).Elements)
            {
                if (element.Mappings.Count > 0)
                {
                    // This is test accepts subclasses of GenericAbstractContainer, while
                    // CompliesToAbstractElement accepts only the exact type.
                    if (element is GenericAbstractContainer)
                    {
                        foreach (IAbstractElement subElement in ((GenericAbstractContainer) element).Elements)
                        {
                            subElement.Layout(new Position(0, 0, available.Width, 100), context, final, this);
                        }
                    }

                }
               
            }

            return available;
        }

        public Hashtable Properties { get; private set; }

        /// <summary>
        /// Children are emitted in list order whether or not they have mappings, unlike in Layout.
        /// </summary>
        public void AppendConcreteContent(System.Xml.XmlElement element)
        {
            System.Xml.XmlElement tableElement = element.OwnerDocument.CreateElement("container");
            tableElement.SetAttribute("class", Class);
            foreach (IAbstractElement childElement in ((GenericAbstractContainer)_correspondingAbstractElement).Elements)
            {
                System.Xml.XmlElement cellElement = tableElement.OwnerDocument.CreateElement("container");
                cellElement.SetAttribute("class", "public.table.group");
                // A child container becomes a group of rows titled by its label text; any other
                // child writes its own content into the cell.
                if (childElement is IAbstractContainer)
                {
                    if (childElement.Label != null && childElement.Label.Text != null)
                    {
                        // The group title is a "text" property carrying the label text's key and
                        // value; it is skipped when the label or its text is null.
                        Property titleProp = new Property("text", childElement.Label.Text.Key, childElement.Label.Text.Value);
                        titleProp.AppendConcreteContent(cellElement);
                    }
                    IAbstractContainer groupElem = ((IAbstractContainer)childElement);
                    // The group must be a GenericAbstractContainer for this cast to succeed. Each
                    // grandchild gets one row container, which is appended even when none of the
                    // parts below apply.
                    foreach (IAbstractElement aElement in ((GenericAbstractContainer)groupElem).Elements)
                        {


                            System.Xml.XmlElement containerElement = element.OwnerDocument.CreateElement("container");
                            System.Xml.XmlElement elemContainer = element.OwnerDocument.CreateElement("element");

                            // The label part needs Label.Text, but the subtitle part needs only a
                            // "description" entry in the label's properties, so a label can yield
                            // a subtitle without a title.
                            if (aElement.Label != null)
                            {
                                if (aElement.Label.Text != null)
                                {
                                    elemContainer.SetAttribute("class", "public.text");
                                    Property labelProp = new Property("ios.table.purpose", null, "label");
                                    labelProp.AppendConcreteContent(elemContainer);
                                    // Besides the label text's own content, its key and value are
                                    // also written as a property named "text".
                                    aElement.Label.Text.AppendConcreteContent(elemContainer);
                                    Property labelTextProp = new Property("text", aElement.Label.Text.Key, aElement.Label.Text.Value);
                                    labelTextProp.AppendConcreteContent(elemContainer);
                                    containerElement.AppendChild(elemContainer);
                                }

                                if (aElement.Label.Properties.ContainsKey("description"))
                                {
                                    System.Xml.XmlElement subtitleContainer = element.OwnerDocument.CreateElement("element");
                                    subtitleContainer.SetAttribute("class", "public.text");
                                    Property subtitleProp = new Property("ios.table.purpose", null, "subtitle");
                                    subtitleProp.AppendConcreteContent(subtitleContainer);
                                    // The description entry must be a Property; its key and value
                                    // are copied under the name "text".
                                    Property description = (Property) aElement.Label.Properties["description"];
                                    Property subtitleTextProp = new Property("text", description.Key, description.Value);
                                    subtitleTextProp.AppendConcreteContent(subtitleContainer);
                                    containerElement.AppendChild(subtitleContainer);
                                }
                            }

                            // Any class starting with public.input gets an input part; whether an
                            // "option.0" restriction exists decides between a free text field and
                            // a choice.
                            if (aElement.Class.StartsWith("public.input"))
                            {
                                // Both restrictions are optional; a missing key leaves its local
                                // null.
                                Property isPasswordProp = null;
                                if (aElement.Restrictions.ContainsKey("isPassword"))
                                {
                                    isPasswordProp = (Property) aElement.Restrictions["isPassword"];
                                }
                                Property optionProp = null;
                                if (aElement.Restrictions.ContainsKey("option.0"))
                                {
                                    optionProp = (Property) aElement.Restrictions["option.0"];
                                }


                                if (optionProp == null)
                                {
                                    System.Xml.XmlElement widgetContainer = element.OwnerDocument.CreateElement("element");
                                    String purpose = "input.text";
                                    // Only the exact string "true" marks a password field, so
                                    // "True" or "1" gives plain input.text.
                                    if (isPasswordProp != null && isPasswordProp.Value == "true")
                                    {
                                        purpose = "input.text.password";
                                    }
                                    widgetContainer.SetAttribute("class", "public.input.text");
                                    Property purposeProp = new Property("ios.table.purpose", null, purpose);
                                    purposeProp.AppendConcreteContent(widgetContainer);
                                    // The element must be an IAbstractWidget here; its Behaviors
                                    // are appended to the widget by SupportMethods.AppendBehaviors
                                    // with "input".
                                    SupportMethods.AppendBehaviors(((IAbstractWidget) aElement).Behaviors, "input", widgetContainer);
                                    containerElement.AppendChild(widgetContainer);

                                    // The validation warning takes its text from the label's
                                    // "validation" and its visibility from the element's
                                    // "validation.notify" property; either is left out when absent.
                                    System.Xml.XmlElement validationErrorContainer = element.OwnerDocument.CreateElement("element");
                                    validationErrorContainer.SetAttribute("class", "public.text");
                                    purposeProp = new Property("ios.table.purpose", null, "validationWarning");
                                    purposeProp.AppendConcreteContent(validationErrorContainer);
                                    Property validationErrorValue = aElement.Label == null ? null : (Property) aElement.Label.Properties["validation"];
                                    if (validationErrorValue != null)
                                    {
                                        Property validationErrorKey = new Property("text", validationErrorValue.Key, validationErrorValue.Value);
                                        validationErrorKey.AppendConcreteContent(validationErrorContainer);
                                    }
                                    Property visibleProp = (Property) aElement.Properties["validation.notify"];
                                    if (visibleProp != null)
                                    {
                                        Property visibleTextProp = new Property("visible", visibleProp.Key, visibleProp.Value);
                                        visibleTextProp.AppendConcreteContent(validationErrorContainer);
                                    }
                                    // The warning element is added for every text input, even when
                                    // it ends up holding only its purpose property.
                                    containerElement.AppendChild(validationErrorContainer);
                                }
                                else
                                {
                                    // A choice keeps the class public.input.text and differs only
                                    // by the purpose input.choice.
                                    System.Xml.XmlElement widgetContainer = element.OwnerDocument.CreateElement("element");
                                    widgetContainer.SetAttribute("class", "public.input.text");
                                    String purpose = "input.choice";
                                    Property purposeProp = new Property("ios.table.purpose", null, purpose);
                                    purposeProp.AppendConcreteContent(widgetContainer);
                                    // Copies every restriction whose name starts with "option" or
                                    // "selected", in the order Restrictions.Values yields them.
                                    // With option.0, option.1, selected and isPassword present,
                                    // the first three are appended and isPassword is not.
                                    foreach (Property restriction in aElement.Restrictions.Values)
                                    {
                                        if (restriction.Name.StartsWith("option") ||
                                            restriction.Name.StartsWith("selected"))
                                            restriction.AppendConcreteContent(widgetContainer);
                                    }
                                    containerElement.AppendChild(widgetContainer);
                                }
                            }

                            // Trigger needs an exact class match and becomes a public.button
                            // carrying only its purpose. An element matching neither this nor
                            // public.input gets only its label parts.
                            if (aElement.Class == "public.trigger")
                            {
                                System.Xml.XmlElement widgetContainer = element.OwnerDocument.CreateElement("element");
                                widgetContainer.SetAttribute("class", "public.button");
                                String purpose = "trigger";
                                Property purposeProp = new Property("ios.table.purpose", null, purpose);
                                purposeProp.AppendConcreteContent(widgetContainer);
                                containerElement.AppendChild(widgetContainer);
                            }


                            // The row is added after all its parts, which therefore appear in the
                            // order: label, subtitle, input or choice, validation warning, button.
                            cellElement.AppendChild(containerElement);
                        }
                    }
                    else
                    {
                        childElement.AppendConcreteContent(cellElement);
                    }

                    // The cell is appended even if the child wrote nothing into it.
                    tableElement.AppendChild(cellElement);

                }
            // end foreach (IAbstractElement childElement in ((GenericAbstractContainer)_correspondingAbstractElement).Elements)

            element.AppendChild(tableElement);
        }

        public bool CompliesToAbstractElement(IAbstractElement abstractElement)
        {
            if (_compliesTo.Contains(abstractElement.GetType())) return true;
            return false;
        }

        public void AssignAbstractElement(IAbstractElement abstractElement)
        {
            _correspondingAbstractElement = abstractElement;
        }

        #endregion

        #region IConcreteContainer Members

        /// <summary>
        /// Returns a new empty list on every read; the table's rows come from the abstract element,
        /// not from this list.
        /// </summary>
        public List<IConcreteElement> Elements
        {
            get { return new List<IConcreteElement>(); }
        }

        public int LabelToElementOffset { get; set; }

        #endregion
    }
}

/*
 * Concrete text input widget of class public.input.text for abstract input widgets, and a base for
 * subclasses through its protected fields and its virtual Class, Layout and AppendConcreteContent.
 * After AssignAbstractElement binds the element, Layout sends a render request to the estimator at
 * the client's IP address. That request carries a sample string of m characters, and the reply
 * becomes the size, with 100 × 25 as the fallback. AppendConcreteContent then writes the position,
 * font size, description message, notify flag, current value, maximum length and input behaviors.
 * Font color and family, when set, go into a nested style node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Support;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Interfaces;
using System.Net;
using System.Net.Sockets;
using System.Globalization;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;
using System.Xml;
using UIProtocolServer.Utils;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Widgets
{
    public class UIPInputText : IConcreteWidget
    {

        /// <summary>
        /// Exact runtime types accepted; being protected, subclass constructors can add more types.
        /// </summary>
        protected readonly List<Type> _compliesTo = new List<Type>();
        protected IAbstractElement _correspondingAbstractElement;
        protected Position _position;
        protected Property _fontSizeProperty;
        protected Property _fontColorProperty;
        protected Property _fontFamilyProperty;
        protected Property _textProperty;

        /// <summary>
        /// Basic UIPInputText
        /// </summary>
        public UIPInputText()
        {
            _compliesTo.Add(typeof(InputAbstractWidget));
            _position = new Position();
        }

        /// <summary>
        /// Advanced UIPInputText
        /// </summary>
        /// <param name="text"> Text to show </param>
        public UIPInputText(Property textProperty)
        {
            _compliesTo.Add(typeof(InputAbstractWidget));
            _textProperty = textProperty;
            _position = new Position();
        }

        #region IConcreteWidget Members

        /// <summary>
        /// Sent to the estimator as element.class and written as the class attribute, so an
        /// override changes both.
        /// </summary>
        public virtual string Class
        {
            get { return "public.input.text"; }
        }

        public Position Position
        {
            set { _position = value; }
            get { return _position; }
        }

        /// <summary>
        /// No exception handling here: any exception from the send, from parsing length.prefered or
        /// from parsing the reply leaves Layout. The bound element is read, so
        /// AssignAbstractElement must have run.
        /// </summary>
        public virtual Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
        {
            EventProtocolCommunicator.UIPEvent evtCreate = new EventProtocolCommunicator.UIPEvent("public.element.render");
            evtCreate.AddProperty("element.class", Class);
            evtCreate.AddProperty("client.id", context.ClientProperties.Id);

            // The client and user font heights multiply and round up, so 12 × 1.25 gives 15.
            int fontSize = (int)Math.Ceiling(context.ClientProperties.FontHeight * context.UserProperties.FontHeight);
            _fontSizeProperty = new Property("font.size", null, fontSize.ToString(CultureInfo.InvariantCulture));
            evtCreate.AddProperty("font.size", fontSize.ToString(CultureInfo.InvariantCulture));

            // Sixteen m characters are the default sample; a length.prefered of 5 gives mmmmm, and
            // 0 or a negative value gives an empty string.
            String sampleText = "mmmmmmmmmmmmmmmm";
            if (_correspondingAbstractElement.Restrictions.ContainsKey("length.prefered"))
            {
                int preferredLength = Int32.Parse(((Property)_correspondingAbstractElement.Restrictions["length.prefered"]).Value);
                sampleText = "";
                for (int i = 0; i < preferredLength; i++)
                {
                    sampleText += "m";
                }
            }

            evtCreate.AddProperty("text", sampleText);

            String ipAddress = context.UIPClientReference.IPAddress;
            // A new client is created on each layout call, on the client's IP address and port
            // 6789.
            EventProtocolCommunicator.EventProtocolClient elementEstimatorManager = new EventProtocolCommunicator.EventProtocolClient(ipAddress, 6789);

            EventProtocolCommunicator.UIPEvent evtFinished = elementEstimatorManager.SendEvent(evtCreate);
            // A null reply, or one without width and height, means no estimate, and the fixed
            // 100 × 25 size is used instead.
            if (evtFinished != null && evtFinished.Properties["width"] != null && evtFinished.Properties["height"] != null)
            {
                // Values are parsed with the en-US number format and rounded up, and 5 is added to
                // the height: a reply of 120.4 × 18 gives 121 × 23.
                int width = (int)Math.Ceiling(Double.Parse(((EventProtocolCommunicator.Property)evtFinished.Properties["width"]).Value, CultureInfo.GetCultureInfo("en-US").NumberFormat));
                int height = (int)Math.Ceiling(Double.Parse(((EventProtocolCommunicator.Property)evtFinished.Properties["height"]).Value, CultureInfo.GetCultureInfo("en-US").NumberFormat));

                int fSizeProperty = (int)Math.Ceiling(context.ClientProperties.FontHeight * context.UserProperties.FontHeight);

                _position.Width = width;
                _position.Height = height + 5;
                _fontSizeProperty = new Property("font.size", null, fSizeProperty.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                // The font.size set before the send stays in place on this path.
                _position.Width = 100;
                _position.Height = 25;
            }

            // The origin is set after sizing; the available width and height are not used.
            _position.X = available.X;
            _position.Y = available.Y;

            return _position;
        }

        public Hashtable Properties
        {
            get;
            private set;
        }

        /// <summary>
        /// Writes nothing when the target has no owner document; requires a bound element.
        /// </summary>
        public virtual void AppendConcreteContent(XmlElement element)
        {
            if (element.OwnerDocument != null)
            {
                XmlElement elementNode = element.OwnerDocument.CreateElement("element");
                elementNode.SetAttribute("class", Class);

                _position.AppendConcreteContent(elementNode);

                XmlElement elementStyleNode = element.OwnerDocument.CreateElement("style");
                // Font size goes directly on the element, while color and family go into the style
                // node, which is appended after the behaviors.
                if (_fontSizeProperty != null) _fontSizeProperty.AppendConcreteContent(elementNode);
                if (_fontColorProperty != null) _fontColorProperty.AppendConcreteContent(elementStyleNode);
                if (_fontFamilyProperty != null) _fontFamilyProperty.AppendConcreteContent(elementStyleNode);

                // A label description is written again as a message property with the same key and
                // value.
                if (_correspondingAbstractElement.Label.Properties.ContainsKey("description"))
                {
                    Property property = (Property)_correspondingAbstractElement.Label.Properties["description"];
                    Property messageProperty = new Property("message", property.Key, property.Value);
                    messageProperty.AppendConcreteContent(elementNode);
                }

                // validation.notify is written as notify, keeping its key and value.
                if (_correspondingAbstractElement.Properties.ContainsKey("validation.notify"))
                {
                    Property property = (Property)_correspondingAbstractElement.Properties["validation.notify"];
                    Property notifyProperty = new Property("notify", property.Key, property.Value);
                    notifyProperty.AppendConcreteContent(elementNode);
                }

                // Looked up without ContainsKey; a null lookup result skips it, and otherwise the
                // value is written under the name text.
                Property valueProperty = (Property)_correspondingAbstractElement.Properties["value"];
                if (valueProperty != null)
                {
                    Property textValue = new Property("text", valueProperty.Key, valueProperty.Value);
                    textValue.AppendConcreteContent(elementNode);
                }

                // Looked up under lenght.max exactly and written under its own name when present.
                Property maxLengthProperty = (Property)_correspondingAbstractElement.Restrictions["lenght.max"];
                if (maxLengthProperty != null)
                {
                    maxLengthProperty.AppendConcreteContent(elementNode);
                }

                // Behaviors are written under the input category, where the choice widget uses
                // action.
                SupportMethods.AppendBehaviors(((IAbstractWidget)_correspondingAbstractElement).Behaviors, "input", elementNode);

                elementNode.AppendChild(elementStyleNode);
                element.AppendChild(elementNode);
            }
        }

        /// <summary>
        /// Compares exact runtime types, so a subclass of InputAbstractWidget is not accepted.
        /// </summary>
        public bool CompliesToAbstractElement(IAbstractElement abstractElement)
        {
            if (_compliesTo.Contains(abstractElement.GetType()))
                return true;
            return false;
        }

        /// <summary>
        /// Must precede Layout and AppendConcreteContent. A text passed to the constructor takes
        /// precedence over the label text.
        /// </summary>
        public void AssignAbstractElement(IAbstractElement abstractElement)
        {
            _correspondingAbstractElement = abstractElement;
            if (_textProperty == null)
            {
                _textProperty = _correspondingAbstractElement.Label.Text;
            }
        }

        #endregion
    }
}

/*
 * Renders a still image as a concrete widget. Layout resolves the "value" property, through the
 * model manager when it has a key. When the label has text, it sends that value to the client as
 * "source" in a "public.element.render" event and sizes the widget from the reply. Under the scale
 * restriction "available" the measured size is replaced by the whole available area. With no scale
 * restriction it is multiplied by the user's FontHeight. AppendConcreteContent writes the position
 * and a "source" property built from "value", and both passes depend on AssignAbstractElement
 * having stored the element.
 */
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using System.Globalization;
using Position = garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Widgets
{
    public class UIPMediaStill : IConcreteWidget
    {
        /// <summary>
        /// Exact runtime types accepted; a subclass of DisplayAbstractWidget does not match.
        /// </summary>
        private readonly List<Type> _compliesTo;

        private AbstractInterfaces.Interfaces.IAbstractElement _correspondingAbstractElement;
        private garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position _position;
        private WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property _sourceProperty;
        
        public UIPMediaStill()
        {
            _compliesTo = new List<Type>();
            _compliesTo.Add(typeof(DisplayAbstractWidget));

            _position = new Position();
        }

        public string Class
        {
            get { return "public.media.still"; }
        }

        public Position Position
        {
            get { return _position; }
            set { _position = value; }
        }
        /// <summary>
        /// There is no try/catch. A reply whose width or height does not parse propagates to the
        /// caller.
        /// </summary>
        public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
        {
            // The literal value is used unless the key is non-empty, in which case the model
            // manager's value replaces it. No "value" property leaves an empty string.
            Property value = ((Property)_correspondingAbstractElement.Properties["value"]);
            string valueString = "";
            if (value != null)
            {
                valueString = value.Value;
                if (!String.IsNullOrEmpty(value.Key))
                {
                    valueString = context.ModelManager.ResolveKeyValue(value.Key);
                }
            }

            EventProtocolCommunicator.UIPEvent objectEvent = new EventProtocolCommunicator.UIPEvent("public.element.render");
            objectEvent.AddProperty("element.class", this.Class);
            objectEvent.AddProperty("client.id", context.ClientProperties.Id);
            // The label text, not the value, decides whether "source" is sent. The string sent is
            // the resolved value from above.
            if ((_correspondingAbstractElement.Label.Text != null) && (_correspondingAbstractElement.Label.Text.Value != null))
            {
                objectEvent.AddProperty("source", valueString);
            }

            var ipAddress = context.UIPClientReference.IPAddress;
            EventProtocolCommunicator.EventProtocolClient clientProxy = new EventProtocolCommunicator.EventProtocolClient(ipAddress, 6789);
            EventProtocolCommunicator.UIPEvent answer = clientProxy.SendEvent(objectEvent);
            // Without a reply that carries width and height, a default of 100 x 20 is used.
            int widgetWidth = 100, widgetHeight = 20;
            // Example: a reply of "99.1" by "15" gives 100 x 15.
            if (answer != null && answer.Properties["width"] != null && answer.Properties["height"] != null)
            {
                widgetWidth = (int)Math.Ceiling(double.Parse(((EventProtocolCommunicator.Property)answer.Properties["width"]).Value, CultureInfo.GetCultureInfo("en-US").NumberFormat));
                widgetHeight = (int)Math.Ceiling(double.Parse(((EventProtocolCommunicator.Property)answer.Properties["height"]).Value, CultureInfo.GetCultureInfo("en-US").NumberFormat));
            }

            _position.Width = widgetWidth;
            _position.Height = widgetHeight;

            // With "welnetec.layout.scale" set to "available", the measured size is replaced by the
            // full available area. Any other scale value keeps the measured size unscaled.
            if (_correspondingAbstractElement.Restrictions.ContainsKey("welnetec.layout.scale"))
            {
                // The string comparison is ordinal and case-sensitive, so "Available" keeps the
                // measured size.
                Property scale = (Property)_correspondingAbstractElement.Restrictions["welnetec.layout.scale"];
                if (scale.Value == "available")
                {
                    _position.Width = available.Width;
                    _position.Height = available.Height;
                }
            }
            else
            {
                // Without a scale restriction the size is multiplied by FontHeight and truncated.
                // For example, 100 x 20 at 1.5 gives 150 x 30, and a width of 41 at 1.5 gives 61.
                _position.Width = (int)(_position.Width * context.UserProperties.FontHeight);
                _position.Height = (int)(_position.Height * context.UserProperties.FontHeight);
            }

            // The origin is set last, after every size branch, from the available area.
            _position.X = available.X;
            _position.Y = available.Y;

            return _position;
        }

        public Hashtable Properties { get; private set; }
        public void AppendConcreteContent(XmlElement element)
        {
            // Nothing is written when the target has no owner document.
            if (element.OwnerDocument != null)
            {
                XmlElement objectElement = element.OwnerDocument.CreateElement("element");
                objectElement.SetAttribute("class", this.Class);

                _position.AppendConcreteContent(objectElement);

                // Re-read on every append. The "source" written keeps the key and the literal
                // value of "value", not the string resolved in Layout.
                _sourceProperty = (WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property)_correspondingAbstractElement.Properties["value"];
                if (_sourceProperty != null)
                {
                    Property source = new Property("source", _sourceProperty.Key, _sourceProperty.Value);
                    source.AppendConcreteContent(objectElement);
                }
                
                element.AppendChild(objectElement);
            }
        }
        public bool CompliesToAbstractElement(AbstractInterfaces.Interfaces.IAbstractElement abstractElement)
        {
            if (_compliesTo.Contains(abstractElement.GetType()))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only the reference is stored. Layout and AppendConcreteContent read its properties,
        /// restrictions and label when they run.
        /// </summary>
        public void AssignAbstractElement(AbstractInterfaces.Interfaces.IAbstractElement abstractElement)
        {
            _correspondingAbstractElement = abstractElement;
        }
    }
}

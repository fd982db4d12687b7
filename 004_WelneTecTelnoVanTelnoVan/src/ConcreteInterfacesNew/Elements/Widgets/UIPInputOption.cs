/*
 * Renders a single option as a concrete widget. Layout sends the client a "public.element.render"
 * event with the restrictions whose names start with "option", and takes the reply's rounded-up
 * width and height as the size. AppendConcreteContent writes an "element" node with the position,
 * the option-prefixed entries of Properties, the behaviors as "action", a "checked" property
 * copied from "value", and "selected" when present. Layout therefore measures from Restrictions,
 * while the emitted options come from Properties. AssignAbstractElement must run before both, as
 * they read the stored element.
 */
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Support;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Position = garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Widgets
{
    public class UIPInputOption : IConcreteWidget
    {
        private readonly List<Type> _compliesTo;

        private AbstractInterfaces.Interfaces.IAbstractElement _correspondingAbstractElement;
        private  garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position _position;
        private  WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property _textProperty;
        /// <summary>
        /// Filled from Properties["selected"] in AssignAbstractElement, not from Restrictions as in
        /// the choice widgets.
        /// </summary>
        private  WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property _selectedProperty;
        public UIPInputOption()
        {
            _compliesTo = new List<Type>();
            _compliesTo.Add(typeof(DisplayAbstractWidget));

            _position = new Position();
        }

        public UIPInputOption(WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property textProperty)
        {
            _textProperty = textProperty;

            _compliesTo = new List<Type>();
            _compliesTo.Add(typeof(DisplayAbstractWidget));

            _position = new Position();
        }

        public string Class { get { return "public.input.option"; } }

        public Position Position { get { return _position; } set { _position = value; } }
        /// <summary>
        /// The size is the measured width and height, or 200 x 100 when measuring fails.
        /// </summary>
        public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
        {
            // The origin is set first, so the fallback in the catch keeps it.
            _position.X = available.X;
            _position.Y = available.Y;

            try
            {
                // engine call
                EventProtocolCommunicator.UIPEvent optionEvent = new EventProtocolCommunicator.UIPEvent("public.element.render");
                optionEvent.AddProperty("element.class", this.Class);
                optionEvent.AddProperty("client.id", context.ClientProperties.Id);

                // Measurement uses Restrictions. Each value is cast to Property, and only
                // "option"-prefixed names go out.
                foreach (WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property property in _correspondingAbstractElement.Restrictions.Values)
                {
                    if (property.Name.StartsWith("option"))
                    {
                        optionEvent.AddProperty(property.Name, property.Value);
                    }
                }

                var ipAddress = context.UIPClientReference.IPAddress;
                EventProtocolCommunicator.EventProtocolClient clientProxy = new EventProtocolCommunicator.EventProtocolClient(ipAddress, 6789);
                EventProtocolCommunicator.UIPEvent answer = clientProxy.SendEvent(optionEvent);

                // A null reply, or a width or height that cannot be read or parsed, throws into
                // the catch. Example: a width of "64.5" and a height of "20" give 65 x 20.
                int widgetWidth =
                    (int)Math.Ceiling(double.Parse(((EventProtocolCommunicator.Property)answer.Properties["width"]).Value, CultureInfo.GetCultureInfo("en-US").NumberFormat));
                int widgetHeight =
                    (int)Math.Ceiling(double.Parse(((EventProtocolCommunicator.Property)answer.Properties["height"]).Value, CultureInfo.GetCultureInfo("en-US").NumberFormat));
                _position.Width = widgetWidth;
                _position.Height = widgetHeight;
            }
            catch (Exception e)
            {
                UIProtocolServer.Utils.Log.WriteException(e);
                _position.Width = 200;
                _position.Height = 100;
            }

            return _position;
        }

        public Hashtable Properties { get; private set; }
        public void AppendConcreteContent(XmlElement element)
        {
            if (element.OwnerDocument != null)
            {
                XmlElement el = element.OwnerDocument.CreateElement("element");
                el.SetAttribute("class", this.Class);

                _position.AppendConcreteContent(el);

                // Emission reads the option entries from Properties, not from Restrictions, so the
                // options written may differ from those measured in Layout.
                foreach (WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property property in _correspondingAbstractElement.Properties.Values)
                {
                    if (property.Name.StartsWith("option"))
                    {
                        property.AppendConcreteContent(el);
                    }
                }

                // The cast requires the element to implement IAbstractWidget, and a failure here
                // is not caught.
                SupportMethods.AppendBehaviors(((AbstractInterfaces.Interfaces.IAbstractWidget)_correspondingAbstractElement).Behaviors, "action", el);

                // The "value" property is re-emitted as "checked" with its key and value
                // unchanged, e.g. key "k1" and value "true" become a checked entry with "k1" and
                // "true". Without "value" no checked entry is written.
                if (_correspondingAbstractElement.Properties.ContainsKey("value"))
                {
                    Property property = ((Property)_correspondingAbstractElement.Properties["value"]);
                    Property checkedProperty = new Property("checked", property.Key, property.Value);
                    checkedProperty.AppendConcreteContent(el);
                }

                // Written only when AssignAbstractElement found "selected" in Properties.
                if (_selectedProperty != null)
                {
                    _selectedProperty.AppendConcreteContent(el);
                }

                element.AppendChild(el);
            }
        }

        /// <summary>
        /// True only for an exact DisplayAbstractWidget runtime type; subclasses do not match.
        /// </summary>
        public bool CompliesToAbstractElement(AbstractInterfaces.Interfaces.IAbstractElement abstractElement)
        {
            if (_compliesTo.Contains(abstractElement.GetType()))
            {
                return true;
            }

            return false;
        }

        public void AssignAbstractElement(AbstractInterfaces.Interfaces.IAbstractElement abstractElement)
        {
            _correspondingAbstractElement = abstractElement;
            // Text comes from the label only when the constructor gave none.
            if (_textProperty == null)
            {
                _textProperty = _correspondingAbstractElement.Label.Text;
            }

            if (_correspondingAbstractElement.Properties.ContainsKey("selected"))
            {
                _selectedProperty = (WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property)_correspondingAbstractElement.Properties["selected"];
            }
        }
    }
}

/*
 * Renders a segmented choice as a concrete widget. Layout sends the client a
 * "public.element.render" event with every restriction whose name starts with "option". It sets
 * the width from the reply's width plus one scaled key width and takes the reply's height; any
 * failure on that path is logged and gives 200 x 100. AppendConcreteContent writes an "element"
 * node with the position, the text, the same option restrictions, the "selected" restriction if
 * one exists and the widget's behaviors as "action". AssignAbstractElement has to run before both,
 * because it stores the element and fills the text and selected properties they read.
 */
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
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
    public class UIPInputChoiceSegmented : IConcreteWidget
    {
        private readonly List<Type> _compliesTo;

        private AbstractInterfaces.Interfaces.IAbstractElement _correspondingAbstractElement;
        private garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position _position;
        /// <summary>
        /// Written under "text". A constructor argument takes precedence over the label text set in
        /// AssignAbstractElement.
        /// </summary>
        private WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property _textProperty;
        private WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property _selectedProperty;
        public UIPInputChoiceSegmented()
        {
            _compliesTo = new List<Type>();
            _compliesTo.Add(typeof(DisplayAbstractWidget));

            _position = new Position();
        }

        public UIPInputChoiceSegmented(WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property textProperty)
        {
            _textProperty = textProperty;

            _compliesTo = new List<Type>();
            _compliesTo.Add(typeof(DisplayAbstractWidget));

            _position = new Position();

            if (_correspondingAbstractElement != null && _correspondingAbstractElement.Restrictions.ContainsKey("selected"))
            {
                _selectedProperty = (WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property)_correspondingAbstractElement.Restrictions["selected"];
            }
        }

        public string Class { get { return "public.input.choice.segmented"; } }

        public Position Position { get { return _position; } set { _position = value; } }
        public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
        {
            // The origin is set before the try block, so the fallback size still sits at the
            // available origin.
            _position.X = available.X;
            _position.Y = available.Y;

            try
            {
                // engine call
                EventProtocolCommunicator.UIPEvent optionEvent = new EventProtocolCommunicator.UIPEvent("public.element.render");
                optionEvent.AddProperty("element.class", this.Class);
                optionEvent.AddProperty("client.id", context.ClientProperties.Id);

                // The foreach casts each restriction value to Property, so a value of another type
                // throws and lands in the catch. Only names with the "option" prefix, e.g.
                // "option1", are sent.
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

                // A null reply, or a width or height that cannot be read or parsed, throws here
                // and is handled by the catch. Width example: a reply of "80.3" rounds up to 81.
                // With client KeySize 20 and a user factor of 1.25 the key adds 25, giving 106.
                // The height is the rounded reply height.
                int widgetWidth = (int)Math.Ceiling(double.Parse(((EventProtocolCommunicator.Property)answer.Properties["width"]).Value, CultureInfo.GetCultureInfo("en-US").NumberFormat));
                int widgetHeight = (int)Math.Ceiling(double.Parse(((EventProtocolCommunicator.Property)answer.Properties["height"]).Value, CultureInfo.GetCultureInfo("en-US").NumberFormat));

                _position.Width = widgetWidth + (int)Math.Ceiling(context.ClientProperties.KeySize * context.UserProperties.KeySize);
                _position.Height = widgetHeight;
            }
            catch (Exception e)
            {
                // Every exception type is caught, logged and replaced by a fixed 200 x 100 size.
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

                _textProperty.AppendConcreteContent("text", el);

                // Options come from Restrictions here too, matching what Layout measured.
                foreach (WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property property in _correspondingAbstractElement.Restrictions.Values)
                {
                    if (property.Name.StartsWith("option"))
                    {
                        property.AppendConcreteContent(el);
                    }
                }

                if (_selectedProperty != null)
                {
                    _selectedProperty.AppendConcreteContent(el);
                }

                // The abstract element must also implement IAbstractWidget. Otherwise this cast
                // throws, and with no catch here the append fails.
                SupportMethods.AppendBehaviors(((AbstractInterfaces.Interfaces.IAbstractWidget)_correspondingAbstractElement).Behaviors, "action", el);

                element.AppendChild(el);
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
        /// Text is taken from the label only when the constructor gave none. "selected" is set only
        /// when present, so otherwise a value from an earlier assignment is kept.
        /// </summary>
        public void AssignAbstractElement(AbstractInterfaces.Interfaces.IAbstractElement abstractElement)
        {
            _correspondingAbstractElement = abstractElement;
            if (_textProperty == null)
            {
                _textProperty = _correspondingAbstractElement.Label.Text;
            }

            if (_correspondingAbstractElement.Restrictions.ContainsKey("selected"))
            {
                _selectedProperty = (WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property)_correspondingAbstractElement.Restrictions["selected"];
            }
        }
    }
}

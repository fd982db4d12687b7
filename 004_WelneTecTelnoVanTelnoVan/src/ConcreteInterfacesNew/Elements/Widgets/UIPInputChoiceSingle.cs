/*
 * Renders a single-choice widget. Layout sends the client a "public.element.render" event with the
 * option restrictions and compares the reply's size with the context's resolved target size. A
 * measured width at or above the target gets one scaled key width added, a smaller one is raised
 * to the target, and a smaller height is raised to the target. A missing reply leaves 100 x 20 to
 * be compared, and any exception is logged and gives 200 x 100. AppendConcreteContent writes the
 * position, text, options, an optional "selected" and the "action" behaviors, using the state
 * AssignAbstractElement fills, so that call must come first.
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
    public class UIPInputChoiceSingle : IConcreteWidget
    {
        private readonly List<Type> _compliesTo;

        private AbstractInterfaces.Interfaces.IAbstractElement _correspondingAbstractElement;
        private garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position _position;
        /// <summary>
        /// Set by the constructor argument or, when that is absent, from the label text in
        /// AssignAbstractElement.
        /// </summary>
        private WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property _textProperty;
        private WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property _selectedProperty;
        public UIPInputChoiceSingle()
        {
            _compliesTo = new List<Type>();
            _compliesTo.Add(typeof(DisplayAbstractWidget));

            _position = new Position();
        }

        public UIPInputChoiceSingle(WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property textProperty)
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

        public string Class { get { return "public.input.choice.single"; } }

        public Position Position { get { return _position; } set { _position = value; } }
        public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
        {
            // The origin is set first, so it survives the catch.
            _position.X = available.X;
            _position.Y = available.Y;

            try
            {
                // engine call
                EventProtocolCommunicator.UIPEvent optionEvent = new EventProtocolCommunicator.UIPEvent("public.element.render");
                optionEvent.AddProperty("element.class", this.Class);
                optionEvent.AddProperty("client.id", context.ClientProperties.Id);

                // The foreach casts each restriction to Property. Only names beginning with
                // "option" are sent to the client.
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

                int widgetWidth = 100;
                int widgetHeight = 20;
                // A null reply keeps the 100 x 20 default. A reply whose width or height cannot be
                // read or parsed throws into the catch.
                if (answer != null)
                {
                    widgetWidth =
                        (int) Math.Ceiling(double.Parse(((EventProtocolCommunicator.Property)answer.Properties["width"]).Value, CultureInfo.GetCultureInfo("en-US").NumberFormat));
                    widgetHeight =
                        (int) Math.Ceiling(double.Parse(((EventProtocolCommunicator.Property)answer.Properties["height"]).Value, CultureInfo.GetCultureInfo("en-US").NumberFormat));
                }

                // The comparison is against the target width as a double. With a target of 120 and
                // a key width of 25, a reply of 150 gives 175 and a reply of 90 gives 120.
                if (widgetWidth >= context.TargetSizeResolved.Width)
                {
                    _position.Width = widgetWidth + (int) Math.Ceiling(context.ClientProperties.KeySize*context.UserProperties.KeySize);
                }
                else
                {
                    // do not add the key size, since there is no key on the renderer
                    _position.Width = (int) Math.Ceiling(context.TargetSizeResolved.Width);
                }

                // The height is the larger of the reply height and the rounded-up target height,
                // e.g. 18 against 24.5 gives 25.
                if (widgetHeight >= context.TargetSizeResolved.Height)
                {
                    _position.Height = widgetHeight;
                }
                else
                {
                    _position.Height = (int)Math.Ceiling(context.TargetSizeResolved.Height);
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and replaced by 200 x 100, without the target-size rules
                // above.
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

                // Text, then each option restriction, then "selected" if present, then the
                // behaviors are appended in this order.
                _textProperty.AppendConcreteContent("text", el);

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

                // Throws when the abstract element is not an IAbstractWidget, and nothing here
                // catches it.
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
        /// Stores the element and fills the text from the label unless the constructor supplied it.
        /// "selected" is read from Restrictions only when it exists.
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

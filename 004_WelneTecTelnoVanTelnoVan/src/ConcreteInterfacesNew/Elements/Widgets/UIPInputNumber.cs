/*
 * Concrete widget that renders a number input element for the abstract input widget type. After an
 * abstract element is assigned, Layout asks the client over the event protocol for the element's
 * rendered size and stores it in the widget's position. AppendConcreteContent then writes that
 * position into the output XML, followed by the label description, the current value, the min, max
 * and step restrictions and the input behaviours. AssignAbstractElement must run before
 * AppendConcreteContent, because that method reads the abstract element's label, properties and
 * restrictions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Support;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using EventProtocolCommunicator;
using Property = WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Widgets
{
    public class UIPInputNumber : IConcreteWidget
    {
        /// <summary>
        /// Abstract element types this widget accepts. CompliesToAbstractElement checks for an
        /// exact runtime type in this list, so a subclass of InputAbstractWidget is not matched.
        /// </summary>
        protected readonly List<Type> _compliesTo;
        protected WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces.IAbstractElement _correspondingAbstractElement;
        /// <summary>
        /// Position shared by two methods: Layout fills it in and returns it, and
        /// AppendConcreteContent writes it into the XML.
        /// </summary>
        protected Position _position;

        //render properties
        protected Property _fontSizeProperty;
        protected Property _fontColorProperty;
        protected Property _fontFamilyProperty;
        /// <summary>
        /// Label text. AssignAbstractElement fills it from the abstract element's label unless the
        /// constructor already supplied it.
        /// </summary>
        protected Property _textProperty;

        //default constructor
        public UIPInputNumber()
        {
            _compliesTo = new List<Type> { typeof(InputAbstractWidget) };
            _position = new Position();
        }

        //neat constructor
        public UIPInputNumber(Property textProperty)
        {
            _textProperty = textProperty;
            _compliesTo = new List<Type> { typeof(InputAbstractWidget) };
            _position = new Position();
        }

        /// <summary>
        /// Virtual so that subclasses can report their own class name. The value is sent to the
        /// client as element.class in Layout and written as the class attribute in
        /// AppendConcreteContent.
        /// </summary>
        public virtual string Class
        {
            get
            {
                return "public.input.number";
            }
        }

        public Position Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
            }
        }

        /// <summary>
        /// Layout the concrete element and return the concrete position.
        /// For example a button without any label has a concrete position with
        /// a width of 0.
        /// If the final flag is enabled, the layout have to include all changes
        /// necessary for rendering.
        /// </summary>
        public virtual Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
        {
            // The request asks the client to measure how this element class renders for this
            // client id at the computed font size.
            UIPEvent getRenderingSizeEvent = new UIPEvent("public.element.render");
            getRenderingSizeEvent.AddProperty("element.class", Class);
            // get the client id from the context and add it ti the rendering context
            getRenderingSizeEvent.AddProperty("client.id", context.ClientProperties.Id);

            // with this get the font size of the client
            int textHeightInPixels = (int)(Math.Ceiling(context.ClientProperties.FontHeight * context.UserProperties.FontHeight));

            // The font size is the client font height times the user font height, rounded up. For
            // example, 1.5 × 1.2 = 1.8 becomes 2. It is formatted with the invariant culture
            // before it goes into the request.
            _fontSizeProperty = new Property("font.size", null, textHeightInPixels.ToString(CultureInfo.InvariantCulture));
            getRenderingSizeEvent.AddProperty("font.size", textHeightInPixels.ToString(CultureInfo.InvariantCulture));

            string ipAddress = context.UIPClientReference.IPAddress;
            // Each Layout call creates a new protocol client to port 6789 on the client's IP
            // address and waits for the reply from SendEvent.
            EventProtocolClient client = new EventProtocolClient(ipAddress, 6789);
            UIPEvent result = client.SendEvent(getRenderingSizeEvent);


            // The measured size is used only when a reply arrived and it has both a width and a
            // height entry. Otherwise the fixed fallback below applies.
            if (result != null && result.Properties["width"] != null && result.Properties["height"] != null)
            {
                // The sizes are parsed as invariant-culture decimals and rounded up, so a width of
                // 48.2 becomes 49.
                int width =
                    (int)Math.Ceiling(double.Parse(((EventProtocolCommunicator.Property)result.Properties["width"]).Value,CultureInfo.InvariantCulture));
                int height =
                    (int)Math.Ceiling(double.Parse(((EventProtocolCommunicator.Property)result.Properties["height"]).Value,CultureInfo.InvariantCulture));
                textHeightInPixels =
                    (int)(Math.Ceiling(context.ClientProperties.FontHeight * context.UserProperties.FontHeight));

                this._position.Width = width;
                // Five units are added to the reported height. For example, a reported 20.3
                // becomes 21 + 5 = 26.
                this._position.Height = height + 5;
                _fontSizeProperty = new Property("font.size", null, textHeightInPixels.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                // Without a reply with a size from the client, a fixed 100 x 25 size is used.
                this._position.Width = 100;
                this._position.Height = 25;
            }

            // Only the top-left corner comes from the available area. Width and height come from
            // the measurement or the fallback, not from the space offered.
            this._position.X = available.X;
            this._position.Y = available.Y;
            return this._position;
        }

        public Hashtable Properties
        {
            get;
            private set;
        }

        /// <summary>
        /// Nothing is appended when the target element has no owner document, because new nodes are
        /// created through that document.
        /// </summary>
        public virtual void AppendConcreteContent(XmlElement element)
        {
            if (element.OwnerDocument != null)
            {
                XmlElement childElement = element.OwnerDocument.CreateElement("element");
                childElement.SetAttribute("class", this.Class);
                _position.AppendConcreteContent(childElement);

                // The style element is created here but appended only after all other children, so
                // it always comes last.
                XmlElement stylesElement = element.OwnerDocument.CreateElement("style");
                //appends everything which is necessary for an edittext on phone
                // render the label first
                if (_correspondingAbstractElement.Label.Properties.ContainsKey("description"))
                {
                    // The label's description is written again as a property named message, with
                    // its key and value kept.
                    Property description =
                        (Property)_correspondingAbstractElement.Label.Properties["description"];
                    Property labelDescription = new Property("message", description.Key, description.Value);
                    labelDescription.AppendConcreteContent(childElement);
                }
                //render function for the widget 
                Property value = (Property)_correspondingAbstractElement.Properties["value"];

                // A present value is copied as a property named text. The restrictions below are
                // appended unchanged.
                if (value != null)
                {
                    Property textValue = new Property("text", value.Key, value.Value);
                    textValue.AppendConcreteContent(childElement);
                }

                // Each restriction is optional and is skipped when it is absent. Present ones are
                // appended in min, max, step order.
                Property min = (Property)this._correspondingAbstractElement.Restrictions["value.min"];
                if (min != null)
                {
                    min.AppendConcreteContent(childElement);
                }
                Property max = (Property)this._correspondingAbstractElement.Restrictions["value.max"];
                if (max != null)
                {
                    max.AppendConcreteContent(childElement);
                }
                Property step = (Property)this._correspondingAbstractElement.Restrictions["value.step"];
                if (step != null)
                {
                    step.AppendConcreteContent(childElement);
                }
                // The abstract element is cast to IAbstractWidget to reach its behaviours, so the
                // assigned element must also implement that interface.
                SupportMethods.AppendBehaviors(((IAbstractWidget)this._correspondingAbstractElement).Behaviors, "input", childElement);
                childElement.AppendChild(stylesElement);
                element.AppendChild(childElement);
            }
        }

        /// <summary>
        /// Check it if the concrete element is able to render
        /// the abstract element
        /// </summary>
        public bool CompliesToAbstractElement(WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces.IAbstractElement abstractElement)
        {
            if (_compliesTo.Contains(abstractElement.GetType()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Assign a abstract element which should be rendered
        /// with this concrete element.
        /// </summary>
        public void AssignAbstractElement(WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces.IAbstractElement abstractElement)
        {
            _correspondingAbstractElement = abstractElement;
            if (_textProperty == null)
            {
                _textProperty = _correspondingAbstractElement.Label.Text;
            }
        }
    }
}

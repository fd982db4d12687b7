/*
 * Renders a 2D line as a concrete widget in two passes. Layout sends the connected client a
 * "public.element.render" event. The event carries the class, the client id, a computed stroke
 * width and the abstract element's color and points, and the reply's size becomes the widget size
 * at the available origin. AppendConcreteContent then writes an "element" node with the position,
 * the points, and a "style" child holding that same stroke width and a color.
 * AssignAbstractElement must supply the abstract element before either pass, since both read its
 * Properties.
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
    public class UIPG2DLine : IConcreteWidget
    {
        /// <summary>
        /// Exact runtime types this widget accepts. The match is by Type equality, so a subclass of
        /// DisplayAbstractWidget is not accepted.
        /// </summary>
        private readonly List<Type> _compliesTo;

        private AbstractInterfaces.Interfaces.IAbstractElement _correspondingAbstractElement;
        private garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position _position;
        private WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property _sourceProperty;
        /// <summary>
        /// Built in Layout and read again in AppendConcreteContent, so the measuring request and
        /// the emitted style carry one and the same width.
        /// </summary>
        private WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property _strokeThicknessProperty;

        public UIPG2DLine()
        {
            _compliesTo = new List<Type>();
            _compliesTo.Add(typeof(DisplayAbstractWidget));

            _position = new Position();
        }

        public string Class
        {
            get { return "public.g2d.line"; }
        }

        public Position Position
        {
            get { return _position; }
            set { _position = value; }
        }
        /// <summary>
        /// This method has to run before AppendConcreteContent, because that method reads
        /// _strokeThicknessProperty set here. There is no try/catch, so a parse failure propagates
        /// to the caller.
        /// </summary>
        public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
        {
            // When the "value" property has a key, the model manager's resolved value replaces the
            // literal one. Without a "value" property the string stays empty.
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

            EventProtocolCommunicator.UIPEvent drawingRequest = new EventProtocolCommunicator.UIPEvent("public.element.render");
            drawingRequest.AddProperty("element.class", this.Class);
            drawingRequest.AddProperty("client.id", context.ClientProperties.Id);
            // Client line width scaled by the user's factor, e.g. 2 * 1.5 = 3. The invariant
            // culture keeps a dot as the decimal separator, so 2.5 is sent as "2.5" whatever the
            // server culture.
            double lineWidth = context.ClientProperties.LineWidth * context.UserProperties.LineWidth;
            _strokeThicknessProperty = new Property("width", null, lineWidth.ToString(CultureInfo.InvariantCulture));
            drawingRequest.AddProperty(_strokeThicknessProperty.Name, _strokeThicknessProperty.Value);

            // Color and points are forwarded under their own property names, and only when the
            // abstract element has them. The request then has no color, unlike the style written
            // later, which always has one.
            if (_correspondingAbstractElement.Properties.ContainsKey("color"))
            {
                WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property color = ((WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property)_correspondingAbstractElement.Properties["color"]);
                drawingRequest.AddProperty(color.Name, color.Value);
            }

            if (_correspondingAbstractElement.Properties.ContainsKey("points"))
            {
                WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property points = ((WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property)_correspondingAbstractElement.Properties["points"]);
                drawingRequest.AddProperty(points.Name, points.Value);
            }

            var ipAddress = context.UIPClientReference.IPAddress;
            EventProtocolCommunicator.EventProtocolClient clientProxy = new EventProtocolCommunicator.EventProtocolClient(ipAddress, 6789);
            // A fresh client proxy is made on every Layout call, toward the IP address of the
            // client in the context. SendEvent returns the reply directly, so the size below
            // depends on this round trip.
            EventProtocolCommunicator.UIPEvent answer = clientProxy.SendEvent(drawingRequest);

            // The client reply carries "width" and "height" in en-US number format. Both are
            // rounded up to whole units. Without such a reply, a default of 100 x 20 is used.
            int widgetWidth = 100, widgetHeight = 20;
            // Example: a reply of width "40.2" and height "3" gives 41 x 3.
            if (answer != null && answer.Properties["width"] != null && answer.Properties["height"] != null)
            {
                widgetWidth = (int)Math.Ceiling(double.Parse(((EventProtocolCommunicator.Property)answer.Properties["width"]).Value, CultureInfo.GetCultureInfo("en-US").NumberFormat));
                widgetHeight = (int)Math.Ceiling(double.Parse(((EventProtocolCommunicator.Property)answer.Properties["height"]).Value, CultureInfo.GetCultureInfo("en-US").NumberFormat));
            }
            // Only the origin comes from the available area. Its width and height are not applied,
            // so the line may be larger than the space offered.
            _position.Width = widgetWidth;
            _position.Height = widgetHeight;
            _position.X = available.X;
            _position.Y = available.Y;

            return _position;
        }
        public Hashtable Properties { get; private set; }
        public void AppendConcreteContent(XmlElement element)
        {
            // Nothing is written when the target has no owner document, as is the case for an
            // XmlDocument itself.
            if (element.OwnerDocument != null)
            {
                XmlElement objectElement = element.OwnerDocument.CreateElement("element");
                objectElement.SetAttribute("class", this.Class);

                XmlElement style = element.OwnerDocument.CreateElement("style");

                _position.AppendConcreteContent(objectElement);

                // The style holds the stroke width first, then a color. Position and points go on
                // the element itself, and the style child is attached last.
                _strokeThicknessProperty.AppendConcreteContent(style);

                if (_correspondingAbstractElement.Properties.ContainsKey("color"))
                {
                    WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property color = ((WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property)_correspondingAbstractElement.Properties["color"]);
                    color.AppendConcreteContent(style);
                }
                else
                {
                    // The default black keeps a color in every style.
                    WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property color = new Property("color", null, "000000");
                    color.AppendConcreteContent(style);
                }

                if (_correspondingAbstractElement.Properties.ContainsKey("points"))
                {
                    WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property points = ((WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property)_correspondingAbstractElement.Properties["points"]);
                    points.AppendConcreteContent(objectElement);
                }

                objectElement.AppendChild(style);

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
        /// Only the reference is kept, so Layout and AppendConcreteContent read the element's
        /// properties as they are when they run.
        /// </summary>
        public void AssignAbstractElement(AbstractInterfaces.Interfaces.IAbstractElement abstractElement)
        {
            _correspondingAbstractElement = abstractElement;
        }
    }
}

/*
 * Frame container that can stand in for a GenericAbstractContainer. Layout stacks the abstract
 * container's mapped children vertically with keySize gaps and measures the frame.
 * AppendConcreteContent then writes a container element with position, style, optional label text
 * and the children's own output. An IAbstractContainer must be assigned before either call, and
 * Layout must run before AppendConcreteContent, since it sets the style properties and position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Containers;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;
using WelneTec.TelnoVan.TelnoVan.Common;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.Support;
using System.Collections;
using WelneTec.TelnoVan.TelnoVan.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements;
using System.Globalization;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Labels;


namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Elements.Containers
{
    public class FrameContainer : IConcreteContainer
    {
        /// <summary>
        /// These are the exact runtime types accepted. CompliesToAbstractElement compares against
        /// GetType, so subclasses of GenericAbstractContainer do not match.
        /// </summary>
        private readonly List<Type> _compliesTo;
        private IAbstractElement _correspondingAbstractElement;
        private Position _position;
        private Property _fontSizeProperty;
        private Property _fontColorProperty;
        private Property _fontFamilyProperty;
        private Property _borderWidthProperty;

        public FrameContainer()
        {
            _compliesTo = new List<Type>();
            _compliesTo.Add(typeof(GenericAbstractContainer));

            _position = new Position();
        }

        public string Class { get { return "public.frame"; } }
        public Position Position
        {
            get { return _position; }
            set
            {
                _position = value;
            }
        }

        public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
        {
            // Border width and font height are the client value scaled by the user's factor. Font
            // height is rounded up: 11 times 1.2 = 13.2 gives 14.
            _borderWidthProperty = new Property("border.width", null, (context.ClientProperties.LineWidth * context.UserProperties.LineWidth).ToString(CultureInfo.InvariantCulture));
            int fontHeight = (int)Math.Ceiling((context.ClientProperties.FontHeight * context.UserProperties.FontHeight));

            _fontSizeProperty = new Property("font.size", null, fontHeight.ToString(CultureInfo.InvariantCulture));

            _position = new Position();
            _position.X = available.X;
            _position.Y = available.Y;

            int maxWidth = 0;
            int maxHeight = 0;
            int keySize = (int)Math.Ceiling((context.ClientProperties.KeySize * context.UserProperties.KeySize));

            // Children are placed relative to the frame, starting keySize in from its left and top
            // edges, not at the frame's own X and Y.
            Position pos = new Position(keySize, keySize,available.Width, available.Height);

            foreach (IAbstractElement element in ((IAbstractContainer)_correspondingAbstractElement).Elements)
            {
                // Elements without any mapping are skipped and take no space.
                if (element.Mappings.Count > 0)
                {
                    Position elementPosition = element.Layout(pos, context, final, this);
                    // Each next child starts below the previous one plus a keySize gap, and the
                    // remaining height shrinks by the same amount.
                    pos = new Position(pos.X, pos.Y + elementPosition.Height + keySize, pos.Width, pos.Height - elementPosition.Height - keySize);
                    if (elementPosition.Width + keySize > maxWidth)
                        maxWidth = elementPosition.Width + keySize;

                    maxHeight += elementPosition.Height + keySize;
                }
            }

            // Take keySize 10 and two children 100 and 150 wide, 40 and 60 high. Then maxWidth is
            // 160 and maxHeight is 120. A non-final pass gives width 180, and a final pass with
            // 300 available gives 310.
            if (!final)
                _position.Width = maxWidth + keySize + keySize;
            else
                _position.Width = Math.Max(available.Width, maxWidth) + keySize;

            // Compute height to be summary of element heights + paddings + one path above and below (+0.5 character heigh above for titel)
            _position.Height = maxHeight + (int)(2 * context.KeySizeResolved) + (int)Math.Ceiling(fontHeight * 1.5);


            // Continuing the example with KeySizeResolved 10 and font height 12, the height is 120
            // + 20 + 18 = 138.
            return _position;
        }

        public Hashtable Properties { get; private set; }
        public void AppendConcreteContent(XmlElement element)
        {
            XmlElement containerElement = element.OwnerDocument.CreateElement("container");
            containerElement.SetAttribute("class", Class);
            _position.AppendConcreteContent(containerElement);

            XmlElement styleElement = element.OwnerDocument.CreateElement("style");
            // Font size and border width exist only after Layout. Properties still null are left
            // out, so the style element may be empty.
            if (_fontSizeProperty != null)
                _fontSizeProperty.AppendConcreteContent(styleElement);

            if (_fontColorProperty != null)
                _fontColorProperty.AppendConcreteContent(styleElement);

            if (_fontFamilyProperty != null)
                _fontFamilyProperty.AppendConcreteContent(styleElement);

            if (_borderWidthProperty != null)
                _borderWidthProperty.AppendConcreteContent(styleElement);

            containerElement.AppendChild(styleElement);

            // The abstract label's text becomes a text property on the container, keeping both its
            // key and its value.
            if (_correspondingAbstractElement.Label != null && _correspondingAbstractElement.Label.Text != null)
            {
                Property textProperty = new Property("text", _correspondingAbstractElement.Label.Text.Key, _correspondingAbstractElement.Label.Text.Value);
                textProperty.AppendConcreteContent(containerElement);
            }

            foreach (IAbstractElement childElement in ((IAbstractContainer)_correspondingAbstractElement).Elements)
                childElement.AppendConcreteContent(containerElement);

            element.AppendChild(containerElement);
        }

        public bool CompliesToAbstractElement(IAbstractElement abstractElement)
        {
            if (_compliesTo.Contains(abstractElement.GetType()))
                return true;

            return false;
        }

        public void AssignAbstractElement(IAbstractElement abstractElement)
        {
            _correspondingAbstractElement = abstractElement;
        }

        public List<IConcreteElement> Elements
        {
            // Returns a new empty list on each call; the children are written through the abstract
            // elements in AppendConcreteContent.
            get { return new List<IConcreteElement>(); }

        }
        public int LabelToElementOffset { get; set; }
    }
}

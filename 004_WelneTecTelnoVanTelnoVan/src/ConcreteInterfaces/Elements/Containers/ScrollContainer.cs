/*
 * Scroll container that can stand in for a GenericAbstractContainer. Layout arranges the abstract
 * container's mapped children in a column but sizes the container to the space it is given.
 * AppendConcreteContent writes a container element with its position and the children's output. As
 * with the frame, an IAbstractContainer has to be assigned first, and Layout has to run before the
 * content is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Containers;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Labels;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;
using WelneTec.TelnoVan.TelnoVan.Common;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using System.Xml;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using System.Collections;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.Interfaces;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements;
using WelneTec.TelnoVan.TelnoVan.Support;


namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Elements.Containers
{
    public class ScrollContainer : IConcreteContainer
    {
        private readonly List<Type> _compliesTo;
        private IAbstractElement _correspondingAbstractElement;
        private Position _position;

        public ScrollContainer()
        {
            _compliesTo = new List<Type>();
            _compliesTo.Add(typeof(GenericAbstractContainer));

            _position = new Position();
        }

        public string Class { get { return "public.scroll"; } }
        public Position Position
        {
            get { return _position; }
            set
            {
                _position = value;
            }
        }

        /// <summary>
        /// The reported size is the available size, raised to at least 100 by 100 whatever the
        /// children need. For 80 by 400 available, it reports 100 by 400.
        /// </summary>
        public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
        {
            _position = new Position();
            _position.X = available.X;
            _position.Y = available.Y;

            int maxWidth = 0;
            int maxHeight = 0;

            int keySize = (int)Math.Ceiling((context.ClientProperties.KeySize * context.UserProperties.KeySize));

            // Children get 30 less than the available width (500 gives 470) and a height of
            // 100000, which in practice leaves vertical space unbounded. They start keySize in
            // from the container's top-left corner.
            Position pos = new Position(keySize, keySize, available.Width-30, 100000);

            foreach (IAbstractElement element in ((IAbstractContainer)_correspondingAbstractElement).Elements)
            {
                // Unmapped elements are skipped. Each mapped element moves the next one down by
                // its height plus keySize.
                if (element.Mappings.Count > 0)
                {
                    Position elementPosition = element.Layout(pos, context, final, this);
                    pos = new Position(pos.X, pos.Y + elementPosition.Height + keySize, pos.Width, pos.Height - elementPosition.Height - keySize);

                    if (elementPosition.Width > maxWidth)
                        maxWidth = elementPosition.Width;

                    maxHeight += elementPosition.Height + keySize;
                }
            }

            _position.Width = available.Width;

            _position.Height = available.Height;

            if (_position.Height < 100)
                _position.Height = 100;

            if (_position.Width < 100)
                _position.Width = 100;

            return _position;
        }

        public Hashtable Properties { get; private set; }
        public void AppendConcreteContent(XmlElement element)
        {
            // Unlike the frame, this writes no style element and no label text, only class,
            // position and children.
            XmlElement containerElement = element.OwnerDocument.CreateElement("container");
            containerElement.SetAttribute("class", Class);
            _position.AppendConcreteContent(containerElement);

            foreach (IAbstractElement childElement in ((IAbstractContainer)_correspondingAbstractElement).Elements)
                childElement.AppendConcreteContent(containerElement);

            element.AppendChild(containerElement);
        }

        public bool CompliesToAbstractElement(IAbstractElement abstractElement)
        {
            // Matches the exact runtime type only, so subclasses of GenericAbstractContainer are
            // rejected.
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
            get { return new List<IConcreteElement>(); }

        }

        public int LabelToElementOffset { get; set; }
    }
}

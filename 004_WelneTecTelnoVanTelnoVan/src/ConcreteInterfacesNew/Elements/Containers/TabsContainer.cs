/*
 * Renders a generic container's children as tabs and sizes the tab area. Layout offers every
 * mapped child the same region based on a fixed 320 by 360, and grows the result to the largest
 * child. AppendConcreteContent wraps each child in its own tab carrying an index and a name.
 * AssignAbstractElement must have been given a GenericAbstractContainer first.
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
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Containers
{
    public class TabsContainer : IConcreteContainer
    {
        private readonly List<Type> _compliesTo;
        private IAbstractElement _correspondingAbstractElement;
        private Position _position;

        public TabsContainer()
        {
            // Matching is by exact runtime type, so subclasses of GenericAbstractContainer are not
            // accepted.
            _compliesTo = new List<Type> { typeof(GenericAbstractContainer) };
            _position = new Position();
        }

        #region IConcreteElement Members

        public string Class
        {
            get { return "public.tabs"; }
        }

        public Position Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
        {
            var pos = new Position();
            pos.X = 0;
            pos.Y = 0;
            int width = 320;
            int height = 360;
            int maxWidth = 0;
            int maxHeight = 0;

            // size is the client key size scaled by the user's factor and rounded up: 1.5 times
            // 1.2 is 1.8, giving 2.
            var size = (int)Math.Ceiling(context.ClientProperties.KeySize * context.UserProperties.KeySize);
            foreach (IAbstractElement element in ((GenericAbstractContainer)_correspondingAbstractElement).Elements)
            {
                if (element.Mappings.Count > 0)
                {
                    // Each child gets x 0, y minus size and width reduced by size, so with size 2
                    // it is offered 318 by 360. Children without mappings are skipped and do not
                    // count towards the maximum.
                    Position childPosition = element.Layout(new Position(0, -size, width - size, height), context, final, this);
                    if (childPosition.Width > maxWidth)
                    {
                        maxWidth = childPosition.Width;
                    }
                    if (childPosition.Height > maxHeight)
                    {
                        maxHeight = childPosition.Height;
                    }
                }

            }

            // The result is never smaller than 320 by 360: a child returning 400 by 200 gives 400
            // by 360, with X and Y left at 0.
            pos.Width = Math.Max(maxWidth, width);
            pos.Height = Math.Max(maxHeight, height);
            return pos;
        }

        public Hashtable Properties { get; private set; }

        public void AppendConcreteContent(System.Xml.XmlElement element)
        {
            System.Xml.XmlElement tabsElement = element.OwnerDocument.CreateElement("container");
            tabsElement.SetAttribute("class", Class);
            // Tabs are numbered by list position over all children, including those that Layout
            // skips.
            int currentIndex = 0;
            foreach (IAbstractElement childElement in ((GenericAbstractContainer)_correspondingAbstractElement).Elements)
            {

                System.Xml.XmlElement tabElement = tabsElement.OwnerDocument.CreateElement("container");
                {
                    System.Xml.XmlElement position = tabElement.OwnerDocument.CreateElement("position");
                    System.Xml.XmlElement prop = tabElement.OwnerDocument.CreateElement("property");
                    prop.SetAttribute("name", "tab.index");
                    // The post-increment writes the 0-based index, so the first tab gets tab.index
                    // 0 while currentIndex becomes 1.
                    prop.SetAttribute("value", currentIndex++.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    position.AppendChild(prop);
                    tabElement.AppendChild(position);

                    // The default name is the already-incremented count, so the first tab is named
                    // "1" unless the child's "title" property supplies a value.
                    String name = currentIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    Property titleProperty = (Property)childElement.Properties["title"];
                    if (titleProperty != null)
                    {
                        name = titleProperty.Value;
                    }
                    System.Xml.XmlElement nameNode = tabElement.OwnerDocument.CreateElement("property");
                    nameNode.SetAttribute("name", "name");
                    nameNode.SetAttribute("value", name);
                    tabElement.AppendChild(nameNode);
                }

                // The child's content goes after the position and name nodes inside the tab
                // container, which has no class attribute.
                childElement.AppendConcreteContent(tabElement);
                tabsElement.AppendChild(tabElement);

            }
            element.AppendChild(tabsElement);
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
        /// Returns a new empty list on every read; the tabs come from the abstract element.
        /// </summary>
        public List<IConcreteElement> Elements
        {
            get { return new List<IConcreteElement>(); }
        }

        public int LabelToElementOffset { get; set; }

        #endregion
    }
}

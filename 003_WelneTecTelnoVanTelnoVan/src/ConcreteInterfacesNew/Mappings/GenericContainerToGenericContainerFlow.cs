/*
 * Lays out a generic container's children left to right in rows and starts a new row when a child
 * does not fit the width left in the current row. Each child element that has at least one mapping
 * is cast to ILayoutable and laid out in the current slot; a child that turns out too wide is laid
 * out a second time at the start of the next row. Layout reads _abstractContainer, and
 * AppendConcreteContent forwards to each entry of _mappedElements without writing a wrapper.
 */
using System;
using System.Collections.Generic;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Containers;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using System.Xml;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Containers;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Widgets;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Mappings
{
    class GenericContainerToGenericContainerFlow : IMapping, ILayoutable
    {
        private WelneTec.TelnoVan.TelnoVan.Context.Context _context;
        private IAbstractContainer _abstractContainer;
        private List<WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces.IConcreteElement> _mappedElements;
        private GenericContainer _concreteGenericContainer;
        public bool CheckAndInit(WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces.IAbstractElement abstractElement, WelneTec.TelnoVan.TelnoVan.Context.Context context)
        {
            return false;
        }

        public garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position Layout(garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position available, WelneTec.TelnoVan.TelnoVan.Context.Context context, bool final, IConcreteContainer containerReference)
        {
            Position containerPosition = new Position();
            containerPosition.X = available.X;
            containerPosition.Y = available.Y;
            int maxHeight = 0;
            int rowWidth = 0;
            int width = 0;
            // The padding rule is the same as in the stacked container: client key size times user
            // key size, rounded up.
            int padding = (int)Math.Ceiling(context.ClientProperties.KeySize * context.UserProperties.KeySize);
            // The space is inset by one padding at the left and top, but its width and height
            // shrink by only one padding, and subWidth starts one more padding narrower.
            Position usableSpace = new Position(containerPosition.X + padding, containerPosition.Y + padding, available.Width - padding, available.Height - padding);
            int subWidth = usableSpace.Width - padding;

            foreach (IAbstractElement element in _abstractContainer.Elements)
            {
                if (element.Mappings.Count > 0)
                {
                    // The child is first placed at the current slot; its returned width decides
                    // whether it stays there.
                    Position returnPosition = ((ILayoutable)element).Layout(usableSpace, context, final, containerReference);
                    // With padding 2 and an available width of 100, subWidth starts at 96; after a
                    // 50-wide child it is 98 - 50 - 2 = 46, so a following child 50 wide moves to
                    // a new row.
                    if (subWidth < returnPosition.Width) //would be to wide for actual column, new line
                    {
                        // The new row moves down below the tallest child of the row above.
                        usableSpace = new Position(containerPosition.X + padding, usableSpace.Y + maxHeight + padding, available.Width - padding, usableSpace.Height - maxHeight - padding);
                        maxHeight = 0;
                        rowWidth = 0;
                        // The child is laid out again so that it takes the position at the start
                        // of the new row; a child wider than a whole row is kept there anyway.
                        returnPosition = ((ILayoutable)element).Layout(usableSpace, context, final, containerReference);
                    }
                    // The next slot starts one padding to the right of this child, and the width
                    // left shrinks by the child's width plus padding.
                    subWidth = usableSpace.Width - returnPosition.Width - padding;
                    usableSpace = new Position(usableSpace.X + returnPosition.Width + padding, usableSpace.Y, subWidth, usableSpace.Height);

                    if (returnPosition.Height > maxHeight)
                    {
                        maxHeight = returnPosition.Height;
                    }
                    // The width is that of the widest row, and the height reaches the bottom of the
                    // tallest child in the last row, so the reported size is the bounding box.
                    rowWidth += returnPosition.Width + padding;
                    // Each row's width includes a trailing padding; two 40-wide children with
                    // padding 2 give a width of 84.
                    width = Math.Max(width, rowWidth);
                }
            }

            containerPosition.Width = width;
            // With Y 0, padding 2 and rows 30 and 20 high, the second row starts at 2 + 30 + 2 =
            // 34, so the height is 34 + 20 - 0 - 2 = 52.
            containerPosition.Height = usableSpace.Y + maxHeight - containerPosition.Y - padding;
            return containerPosition;
        }

        public WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces.IAbstractElement Source
        {
            get { return _abstractContainer; }
        }

        public List<WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces.IConcreteElement> MappedElements
        {
            get { return _mappedElements; }
        }

        public double EstimatedEffort
        {
            get { return 2; }
        }

        public void AppendConcreteContent(XmlElement element)
        {

            foreach (IConcreteElement mappedElement in _mappedElements)
            {
                mappedElement.AppendConcreteContent(element);
            }
        }
    }
}

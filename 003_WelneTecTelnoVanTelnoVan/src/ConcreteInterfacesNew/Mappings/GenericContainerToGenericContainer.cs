/*
 * Maps a generic abstract container without label text onto one concrete GenericContainer and
 * stacks its children top to bottom. CheckAndInit accepts or rejects the container and sets up the
 * state that the later calls read. Layout casts each child element that has at least one mapping
 * to ILayoutable, lays it out below the previous one and stores the resulting bounds in _position.
 * AppendConcreteContent then writes _position into a new "container" XML element and nests the
 * mapped elements' content inside it, so Layout has to run before output.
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
    class GenericContainerToGenericContainer : IMapping, ILayoutable
    {
        private WelneTec.TelnoVan.TelnoVan.Context.Context _context;
        private IAbstractContainer _abstractContainer;
        private List<WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces.IConcreteElement> _mappedElements;
        /// <summary>
        /// Set only by Layout and read by AppendConcreteContent, which fails on it if Layout has
        /// not run.
        /// </summary>
        private garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position _position;
        private GenericContainer _concreteGenericContainer;
        public bool CheckAndInit(WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces.IAbstractElement abstractElement, WelneTec.TelnoVan.TelnoVan.Context.Context context)
        {
            if (!(abstractElement is GenericAbstractContainer))
            {
                return false;
            }

            // Containers whose label has text are rejected, so that another mapping handles them;
            // a container without a label object counts as unlabelled.
            if (abstractElement.Label != null && abstractElement.Label.Text != null)
            {
                return false;
            }

            _abstractContainer = (GenericAbstractContainer)abstractElement;
            _context = context;

            _mappedElements = new List<WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces.IConcreteElement>();
            _concreteGenericContainer = new GenericContainer();
            _mappedElements.Add(_concreteGenericContainer);
             _concreteGenericContainer.AssignAbstractElement(abstractElement);

            if (abstractElement.Restrictions != null && abstractElement.Restrictions.ContainsKey("welnetec.target"))
            {
                // An explicit "welnetec.target" restriction decides the result and skips the client
                // support check.
                return WelneTec.TelnoVan.TelnoVan.Support.SupportMethods.ResolveTargetMapping(abstractElement, "");
            }
            else
            {
                if (!WelneTec.TelnoVan.TelnoVan.Support.SupportMethods.VerifyClientConveniency(_context.ClientProperties.SupportedElements, _mappedElements))
                {
                    return false;
                }
            }
            return true;
        }

        public garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position Layout(garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position available, WelneTec.TelnoVan.TelnoVan.Context.Context context, bool final, IConcreteContainer containerReference)
        {
            // Every child Layout call below receives this mapping's concrete container as its
            // container reference.
            containerReference = _concreteGenericContainer;
            _position = new Position();
            _position.X = available.X;
            _position.Y = available.Y;
            int width = 0;
            int height = 0;
            // The padding is the client key size times the user key size, rounded up; for example
            // 1.5 × 1.2 = 1.8 gives 2.
            int padding = (int)Math.Ceiling(context.ClientProperties.KeySize * context.UserProperties.KeySize);
            // Children are placed in a space that starts at 0,0 rather than at available.X/Y, so
            // only _position carries the outer offset.
            Position usableSpace = new Position(0, 0, available.Width, available.Height);
            List<IAbstractContainer> toBeDone = new List<IAbstractContainer>();
            foreach (IAbstractElement element in _abstractContainer.Elements)
            {

                // Children without any mapping are skipped and take up no space.
                if (element.Mappings.Count > 0)
                {
                    bool next = false;
                    // A child container whose "welnetec.layout.fill" restriction is "remaining" is
                    // held back and laid out after the stacked children.
                    if (element is IAbstractContainer && element.Restrictions != null && element.Restrictions.ContainsKey("welnetec.layout.fill") && ((WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property)element.Restrictions["welnetec.layout.fill"]).Value == "remaining")
                    {
                        toBeDone.Add((IAbstractContainer)element);
                        next=true;
                    }
                    if (!next)
                    {
                        Position returnPosition = ((ILayoutable)element).Layout(usableSpace, context, final, containerReference);
                        // Each placed child moves the space down by its height plus padding and
                        // shrinks its height by the same amount; with padding 2, a 30-high child
                        // in a 100-high space leaves a space at Y 32 with height 68.
                        usableSpace = new Position(usableSpace.X, usableSpace.Y + returnPosition.Height + padding, usableSpace.Width, usableSpace.Height - returnPosition.Height - padding);
                        if (returnPosition.Width > width)
                        {
                            width = returnPosition.Width;
                        }

                        // The height sums each stacked child plus one padding, and the width is
                        // that of the widest child; children 30 and 20 high with padding 2 give a
                        // height of 54.
                        height += returnPosition.Height + padding;
                    }
                }
            }

            // Only when exactly one fill child was held back is it laid out, at X equal to the
            // stacked width and Y 0, taking the width left to the right and the available height
            // minus two paddings; its size is not added to width or height.
            if (toBeDone.Count == 1)
            {
                ((ILayoutable)toBeDone[0]).Layout(new Position(width, 0, (available.Width - width), available.Height - 2 * padding), context, final, containerReference);
            }

            _position.Width = width;
            _position.Height = height;
            return _position;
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
            get { return 3; }
        }

        public void AppendConcreteContent(XmlElement element)
        {
            // The wrapper is created from the target element's owner document, so the element
            // passed in must belong to a document.
            XmlElement containerElement = element.OwnerDocument.CreateElement("container");
            _position.AppendConcreteContent(containerElement);
            foreach (IConcreteElement mappedElement in _mappedElements)
            {
                mappedElement.AppendConcreteContent(containerElement);
            }

            // The wrapper is attached only after the position and all child content are inside it.
            element.AppendChild(containerElement);
        }
    }
}

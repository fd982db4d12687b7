/*
 * Maps an unlabelled generic abstract container onto a single concrete scroll container.
 * CheckAndInit must run first: it stores the source container and context, builds the
 * mapped-element list holding only the new scroll container, and decides whether the mapping
 * applies. Layout, MappedElements and AppendConcreteContent then work on that stored state, with
 * layout handed straight to the scroll container.
 */
using System.Collections.Generic;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Elements.Containers;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Containers;
using WelneTec.TelnoVan.TelnoVan.Support;
using System.Xml;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Interfaces;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Mappings.Containers
{
    using Context = WelneTec.TelnoVan.TelnoVan.Context.Context;

    class GenericContainerToScrollContainer : IMapping, ILayoutable
    {
        private Context _context;
        private IAbstractContainer _abstractContainer;
        /// <summary>
        /// Holds only the scroll container; the same list is exposed as MappedElements and passed
        /// to the client support check.
        /// </summary>
        private List<IConcreteElement> _mappedElements;
        private ScrollContainer _concreteScrollContainer;

        public bool CheckAndInit(IAbstractElement abstractElement, Context context)
        {
            // Labelled containers are left to other mappings, and only unlabelled ones scroll; a
            // container without a label object counts as unlabelled.
            if (abstractElement.Label != null && abstractElement.Label.Text != null)
                return false;

            if (!(abstractElement is GenericAbstractContainer))
                return false;

            _abstractContainer = (IAbstractContainer)abstractElement;
            _context = context;

            _mappedElements = new List<IConcreteElement>();

            // The scroll container is created and bound to the abstract element before the
            // remaining acceptance tests, so the fields are already set even when the method then
            // returns false.
            _concreteScrollContainer = new ScrollContainer();
            _mappedElements.Add(_concreteScrollContainer);

            _concreteScrollContainer.AssignAbstractElement(abstractElement);

            // An explicit "welnetec.target" restriction decides acceptance on its own, bypassing the
            // client support check.
            if (abstractElement.Restrictions != null && abstractElement.Restrictions.ContainsKey("welnetec.target"))
                return SupportMethods.ResolveTargetMapping(abstractElement, "public.scroll");


            // Without a target restriction, acceptance depends on the client's supported elements
            // covering every entry in _mappedElements.
            if (!SupportMethods.VerifyClientConveniency(_context.ClientProperties.SupportedElements, _mappedElements))
                return false;

            return true;
        }

        /// <summary>
        /// The available area is passed on unchanged, unlike the table mapping, which shrinks it
        /// before delegating.
        /// </summary>
        public Position Layout(Position available, Context context, bool final, IConcreteContainer containerReference)
        {
            return _concreteScrollContainer.Layout(available, context, final, containerReference);
        }

        public IAbstractElement Source
        {
            get { return _abstractContainer; }
        }

        public List<IConcreteElement> MappedElements
        {
            get { return _mappedElements; }
        }

        public double EstimatedEffort
        {
            // A fixed value of 50 for every accepted container; the table mapping reports 4.
            get { return 50; }
        }


        public void AppendConcreteContent(XmlElement element)
        {
            // Writes each mapped element's content into the given XML element in list order, which
            // here is just the scroll container.
            foreach (IConcreteElement mappedElement in _mappedElements)
                mappedElement.AppendConcreteContent(element);
        }
    }
}

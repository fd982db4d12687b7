/*
 * Maps a generic abstract container onto a single frame element, then lays it out and serializes
 * it. CheckAndInit must run first. It declines elements that lack label text or are of another
 * type. It then creates the frame and binds it to the source. Finally it accepts either through
 * target resolution or through a client support check. Layout and AppendConcreteContent work only
 * on the frame that CheckAndInit created.
 */
using System.Collections.Generic;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Containers;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Elements.Containers;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.Support;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using System.Xml;
using Position = garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Mappings.Containers
{
    class GenericContainerToFrameContainer : IMapping
    {

        private Context.Context _context;
        private IAbstractContainer _abstractContainer;
        /// <summary>
        /// Holds only the frame created in CheckAndInit. MappedElements exposes it, and
        /// AppendConcreteContent iterates over it.
        /// </summary>
        private List<IConcreteElement> _mappedElements;

        private FrameContainer _concreteFrameContainer;

        #region IMapping Members

        public bool CheckAndInit(AbstractInterfaces.Interfaces.IAbstractElement abstractElement, Context.Context context)
        {
            // The label is read before the type check; an element without a label object or
            // without label text is declined.
            if (abstractElement.Label == null || abstractElement.Label.Text == null)
                return false;

            // Any other element type is declined here, before any field is assigned, so a declined
            // call changes no state.
            if (!(abstractElement is GenericAbstractContainer))
                return false;

            _abstractContainer = (GenericAbstractContainer)abstractElement;
            _context = context;

            _mappedElements = new List<IConcreteElement>();

            _concreteFrameContainer = new FrameContainer();
            _mappedElements.Add(_concreteFrameContainer);
            _concreteFrameContainer.AssignAbstractElement(abstractElement);

            // Restrictions is tested for null before the key lookup. When a target key is present,
            // its resolution decides the result and the client support check below is skipped.
            if (abstractElement.Restrictions != null && abstractElement.Restrictions.ContainsKey("welnetec.target"))
            {
                return SupportMethods.ResolveTargetMapping(abstractElement, "public.frame");
            }


            // The client's supported-element list is checked against the mapped list, which here
            // holds just the frame. A failing check declines the mapping.
            if (!SupportMethods.VerifyClientConveniency(_context.ClientProperties.SupportedElements, _mappedElements))
                return false;
            
            return true;
        }

        public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
        {
            // The frame is offered 30 less in width and height at the same origin, e.g. 400 by 300
            // at (10, 10) becomes 370 by 270 at (10, 10). Nothing clamps the values, so a 20-wide
            // area is passed on as -10.
            return _concreteFrameContainer.Layout(new Position(available.X,available.Y,available.Width - 30, available.Height - 30), context, final, containerReference);

        }

        public AbstractInterfaces.Interfaces.IAbstractElement Source
        {
            get { return _abstractContainer; }
        }

        public List<IConcreteElement> MappedElements
        {
            get { return _mappedElements; }
        }

        public double EstimatedEffort
        {
            get
            {
                return 1;
            }
        }

        public void AppendConcreteContent(XmlElement element)
        {
            foreach (IConcreteElement mapped in _mappedElements)
            {
                mapped.AppendConcreteContent(element);
            }
        }

        #endregion
    }
}

/*
 * Maps a generic abstract container onto a table container, but only for clients whose "id"
 * property contains "ios" and whose container is laid out as labelled sections. CheckAndInit
 * stores the container and context, builds a mapped list holding only the table container, and
 * checks client support. It then scans the children: each child container must have non-empty
 * label text and no containers of its own, and at least one such section must exist. Layout hands
 * the table container a reduced area, and content output walks the mapped list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Containers;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Containers;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.Support;
using System.Xml;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Interfaces;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Mappings.Containers
{
    using Context = WelneTec.TelnoVan.TelnoVan.Context.Context;

    class GenericContainerToTableContainer : IMapping, ILayoutable
    {
        private Context _context;
        private IAbstractContainer _abstractContainer;
        private List<IConcreteElement> _mappedElements;
        private TableContainer _concreteTableContainer;
        

        public bool CheckAndInit(IAbstractElement abstractElement, Context context)
        {
            // The returned id is searched for the substring "ios"; any id without it is rejected
            // before any field is assigned.
            if(context.ClientProperties.GetProperty("id").Contains("ios") == false)
                return false;

            if (!(abstractElement is GenericAbstractContainer))
                return false;

            _abstractContainer = (IAbstractContainer)abstractElement;
            _context = context;

            _mappedElements = new List<IConcreteElement>();

            // The table container is built before the structure checks so the client support check
            // can run against it.
            _concreteTableContainer = new TableContainer();
            _mappedElements.Add(_concreteTableContainer);

            _concreteTableContainer.AssignAbstractElement(abstractElement);

            if (!SupportMethods.VerifyClientConveniency(_context.ClientProperties.SupportedElements, _mappedElements))
                return false;

            bool hasSection = false;
            // Only container children are checked, and non-container children are allowed
            // anywhere. For example, a section labelled "A" holding two leaves, followed by a
            // plain leaf, is accepted.
            foreach (IAbstractElement abstractElementChild in _abstractContainer.Elements)
            {
                if (abstractElementChild is IAbstractContainer)
                {
                    // Null label, null text and empty text each reject, tested in this order so
                    // that no null is dereferenced.
                    if (abstractElementChild.Label == null)
                        return false;

                    if (abstractElementChild.Label.Text == null)
                        return false;

                    if (abstractElementChild.Label.Text.Value=="")
                        return false;

                    hasSection = true;
                    // Sections may be only one level deep: a container inside a section rejects
                    // the whole mapping.
                    foreach (IAbstractElement abstractElementGrandchild in ((IAbstractContainer)abstractElementChild).Elements)
                    {
                        if (abstractElementGrandchild is IAbstractContainer)
                            return false;
                    }
                }
            }

            // A container whose children are all leaves has no section and is not turned into a
            // table.
            if (!hasSection)
                return false;

            return true;
        }

        public Position Layout(Position available, Context context, bool final, IConcreteContainer containerReference)
        {
            // X and Y are kept while width and height each lose 30; for example, 320 by 480
            // becomes 290 by 450.
            return _concreteTableContainer.Layout(new Position(available.X, available.Y, available.Width - (30), available.Height - (30)), context, final, containerReference);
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
            // A fixed value of 4 for every accepted container, against 50 for the scroll mapping.
            get { return 4; }
        }


        public void AppendConcreteContent(XmlElement element)
        {
            foreach (IConcreteElement mappedElement in _mappedElements)
                mappedElement.AppendConcreteContent(element);
        }
    }
}

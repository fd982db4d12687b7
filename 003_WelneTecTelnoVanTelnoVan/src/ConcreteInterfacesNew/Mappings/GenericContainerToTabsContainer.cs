/*
 * Maps a generic container onto a concrete TabsContainer and lays it out by handing that container
 * a smaller copy of the available area. The output forwards to each entry of _mappedElements and
 * writes no wrapper of its own. Its fixed effort of 4 is the highest of the container mappings
 * here, which return 3 and 2.
 */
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

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Mappings
{
    class GenericContainerToTabsContainer : IMapping, ILayoutable
    {
        private WelneTec.TelnoVan.TelnoVan.Context.Context _context;
        private IAbstractContainer _abstractContainer;
        private List<WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces.IConcreteElement> _mappedElements;
        private TabsContainer _concreteTabsContainer;
        public bool CheckAndInit(WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces.IAbstractElement abstractElement, WelneTec.TelnoVan.TelnoVan.Context.Context context)
        {
            return false;
        }

        public garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position Layout(garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position available, WelneTec.TelnoVan.TelnoVan.Context.Context context, bool final, IConcreteContainer containerReference)
        {
            // Only the width and height lose 30, while X and Y are kept; an available area of 200
            // × 100 at 10,10 becomes 170 × 70 at 10,10.
            return _concreteTabsContainer.Layout(new garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position(available.X,
                                                  available.Y,
                                                  available.Width - 30,
                                                  available.Height - 30),
                                      context, final, containerReference);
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
            get { return 4; }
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

/*
 * Holds one result of mapping: the abstract source element, the concrete elements chosen to render
 * it, and an estimated effort figure. All three values are set once in the constructor and exposed
 * through read-only properties. The list is stored as the caller passed it, so changes the caller
 * makes to it later are visible through MappedElements.
 */
using System;
using System.Collections.Generic;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using UIProtocolServer.Utils;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces
{
    public class Mapping
    {
        private readonly WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces.IAbstractElement _source;
        private readonly List<WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces.IConcreteElement> _mappedElements;
        private readonly double _estimatedEffort;

        public Mapping(IAbstractElement source, List<WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces.IConcreteElement> mappedElements, Double estimatedEffort)
        {
            _source = source;
            _estimatedEffort = estimatedEffort;
            _mappedElements = mappedElements;
        }

        public double EstimatedEffort
        {
            get { return _estimatedEffort; }
        }

        public List<WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces.IConcreteElement> MappedElements
        {
            get { return _mappedElements; }
        }

        public IAbstractElement Source
        {
            get { return _source; }
        }
    }
}

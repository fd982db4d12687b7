/*
 * Pairs an abstract element with a string identifier; both are fixed at construction and exposed
 * only through read-only properties.
 */
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;

namespace WelneTec.TelnoVan.TelnoVan.AbstractInterfaces
{
    public class ElementStringIdentifier
    {
        private readonly IAbstractElement _abstractElementReference;
        private readonly string _identifier;

        public ElementStringIdentifier(IAbstractElement abstractElementReference, string identifier)
        {
            _abstractElementReference = abstractElementReference;
            _identifier = identifier;
        }

        public string Identifier
        { get { return _identifier; } }

        public IAbstractElement AbstractElementReference
        {
            get { return _abstractElementReference; }
        }
    }
}

/*
 * Maps a trigger widget to a single button and forwards layout and serialization to it.
 * CheckAndInit must run first to create and bind the button. It then accepts through target
 * resolution when a target key exists, or otherwise when the client supports the button.
 */
using System.Collections.Generic;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Widgets;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;
using WelneTec.TelnoVan.TelnoVan.Support;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using System.Xml;
using Position = garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Mappings
{
    class TriggerToButton : IMapping
    {
        private Context.Context _context;
        private IAbstractElement _abstractElement;
        private List<IConcreteElement> _mappedElements;

        private UIPButton _concreteButton;

        #region IMapping Members

        public bool CheckAndInit(IAbstractElement abstractElement, Context.Context context)
        {
            // Any other widget type is declined before any field is set.
            if (!(abstractElement is TriggerAbstractWidget))
                return false;

            _abstractElement = abstractElement;
            _context = context;

            _mappedElements = new List<IConcreteElement>();

            _concreteButton = new UIPButton();
            _mappedElements.Add(_concreteButton);
            _concreteButton.AssignAbstractElement(abstractElement);

            // Restrictions is used without a null test, and with a target key present, client
            // support is not checked.
            if (abstractElement.Restrictions.ContainsKey("welnetec.target"))
            {
                return SupportMethods.ResolveTargetMapping(abstractElement, "public.button");
            }

            if (SupportMethods.VerifyClientConveniency(_context.ClientProperties.SupportedElements, _mappedElements))
                return true;

            return false;
        }

        public Position Layout(Position available, Context.Context context, bool final, WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces.IConcreteContainer containerReference)
        {
            // There is no label or offset handling here: the button receives the whole available
            // area in both passes, and its result is returned unchanged.
            return _concreteButton.Layout(available, context, final, containerReference);
        }

        public IAbstractElement Source
        {
            get { return _abstractElement; }
        }

        public List<IConcreteElement> MappedElements
        {
            get { return _mappedElements; }
        }

        public double EstimatedEffort
        {
            get
            {
                // Fixed at 3, the same as the single-choice mapping and higher than the other
                // mappings here.
                return 3;
            }
        }

        public void AppendConcreteContent(XmlElement element)
        {
            // Only the button is in the list, so this writes just its content.
            foreach (IConcreteElement ele in _mappedElements)
            {
                ele.AppendConcreteContent(element);
            }

        }

        #endregion
    }
}

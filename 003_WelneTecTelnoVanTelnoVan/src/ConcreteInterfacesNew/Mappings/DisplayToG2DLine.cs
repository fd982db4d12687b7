/*
 * Maps a display abstract widget that carries a "points" property onto a single concrete G2D line
 * widget, and then defers to that widget for everything else. CheckAndInit must succeed first,
 * because it fills the context, the mapped-element list and the line widget that Layout and
 * AppendConcreteContent later read. Layout and the XML output pass straight through to that one
 * widget, so this mapping adds no position or wrapper element of its own.
 */
using System.Xml;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using System.Collections.Generic;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Containers;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Widgets;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Mappings
{
    class DisplayToG2DLine : IMapping, ILayoutable
    {
        private WelneTec.TelnoVan.TelnoVan.Context.Context _context;
        private IAbstractElement _abstractElement;
        private List<WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces.IConcreteElement> _mappedElements;
        private UIPG2DLine _g2dLine;

        /// <summary>
        /// Layout and AppendConcreteContent depend on fields that are set only after the type check
        /// passes, so a false result here leaves them unset.
        /// </summary>
        public bool CheckAndInit(WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces.IAbstractElement abstractElement, WelneTec.TelnoVan.TelnoVan.Context.Context context)
        {

            if (!(abstractElement is WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets.DisplayAbstractWidget))
            {
                return false;
            }

            _abstractElement = abstractElement;
            _context = context;

            // The widget is created and added before the "points" check, so a false result for
            // missing points still leaves these fields filled.
            _mappedElements = new System.Collections.Generic.List<WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces.IConcreteElement>();
            _g2dLine = new WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Widgets.UIPG2DLine();
            _mappedElements.Add(_g2dLine);
            _g2dLine.AssignAbstractElement(abstractElement);

            if (!abstractElement.Properties.ContainsKey("points"))
            {
                return false; //not mappable to this widget type, because needed properties are missing
            }

            // With a "welnetec.target" restriction, ResolveTargetMapping decides the result from
            // the "public.g2d.line" name, in place of the client support check.
            if (abstractElement.Restrictions.ContainsKey("welnetec.target"))
            {
                return WelneTec.TelnoVan.TelnoVan.Support.SupportMethods.ResolveTargetMapping(abstractElement, "public.g2d.line");
            }
            else
            {
                // Otherwise the mapping is accepted only if VerifyClientConveniency returns true
                // for the client's supported elements and the single line widget in
                // _mappedElements.
                if (!WelneTec.TelnoVan.TelnoVan.Support.SupportMethods.VerifyClientConveniency(_context.ClientProperties.SupportedElements, _mappedElements))
                {
                    return false;
                }
            }
            return true;
        }

        public garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position Layout(garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position available, WelneTec.TelnoVan.TelnoVan.Context.Context context, bool final, IConcreteContainer containerReference)
        {
            return _g2dLine.Layout(available, context, final, containerReference);
        }

        public WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces.IAbstractElement Source
        {
            get { return _abstractElement; }
        }

        public List<WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces.IConcreteElement> MappedElements
        {
            get { return _mappedElements; }
        }

        public double EstimatedEffort
        {
            // A fixed effort that does not depend on the element or its points.
            get { return 1.0; }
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

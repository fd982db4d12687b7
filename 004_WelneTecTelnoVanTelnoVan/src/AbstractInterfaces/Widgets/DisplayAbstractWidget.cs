/*
 * Widget for the class public.display, picked up by AbstractWidgetProvider through reflection. The
 * provider uses it for nodes with exactly that class and for unmatched public.display.* classes
 * once they are shortened.
 */
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.BaseClasses;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Labels;
using WelneTec.TelnoVan.TelnoVan.Common;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Support;
using WelneTec.TelnoVan.Interfaces;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;

namespace WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets
{
    public class DisplayAbstractWidget : AbstractWidgetBase
    {
        public override string Class
        {
            get { return "public.display"; }
        }
        /// <summary>
        /// Stores what the mappings provider offers for this widget in the inherited Mappings. The
        /// containers lay out only elements whose Mappings is non-empty.
        /// </summary>
        public override void ComputeAvailableMappings(MappingsProvider mappingsProvider)
        {
            Mappings = mappingsProvider.GetAvailableMappings(this);
        }
    }
}

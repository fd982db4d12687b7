/*
 * Widget for the class public.display.visualisation. Because AbstractWidgetProvider tries the
 * exact class first, nodes with this class get this widget rather than DisplayAbstractWidget.
 */
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.BaseClasses;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Labels;
using WelneTec.TelnoVan.TelnoVan.Common;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements;
using WelneTec.TelnoVan.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Support;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;

namespace WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets
{
    public class DisplayVisualisationAbstractWidget : AbstractWidgetBase
    {
        public override string Class
        {
            get { return "public.display.visualisation"; }
        }
        /// <summary>
        /// Stores what the mappings provider offers for this widget in the inherited Mappings.
        /// Without any mapping, the containers skip the widget during layout.
        /// </summary>
        public override void ComputeAvailableMappings(MappingsProvider mappingsProvider)
        {
            Mappings = mappingsProvider.GetAvailableMappings(this);
        }
    }
}

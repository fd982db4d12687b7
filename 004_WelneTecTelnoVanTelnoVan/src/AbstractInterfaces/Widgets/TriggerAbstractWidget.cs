/*
 * Widget for the class public.trigger, found by AbstractWidgetProvider through reflection. It also
 * exposes its action behaviour.
 */
using System;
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
    public class TriggerAbstractWidget : AbstractWidgetBase
    {
        /// <summary>
        /// Returns the entry stored under the key action in the inherited Behaviors collection,
        /// cast to Behavior.
        /// </summary>
        public Behavior Action { get { return (Behavior)Behaviors["action"]; } }

        #region IAbstractWidget Members

        public override string Class
        {
            get { return "public.trigger"; }
        }
        /// <summary>
        /// Stores what the mappings provider offers for this widget in the inherited Mappings.
        /// Containers place only elements whose Mappings count is above zero.
        /// </summary>
        public override void ComputeAvailableMappings(MappingsProvider mappingsProvider)
        {
            Mappings = mappingsProvider.GetAvailableMappings(this);
        }

        #endregion
    }
}

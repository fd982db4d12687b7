/*
 * Holds a reference to the TelnoVan generator passed at construction and has no other members.
 */
namespace garrovex.UCH.UIProtocolUIPM.TelnoVan.Templates
{
    public class TemplateInterfaceBuilder
    {
        private WelneTec.TelnoVan.TelnoVan.TelnoVan telnoVanReference;

        public TemplateInterfaceBuilder(WelneTec.TelnoVan.TelnoVan.TelnoVan telnoVanReference)
        {
            this.telnoVanReference = telnoVanReference;
        }
    }
}

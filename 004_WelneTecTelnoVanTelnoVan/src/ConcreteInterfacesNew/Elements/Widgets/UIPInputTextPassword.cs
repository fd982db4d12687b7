/*
 * Password variant of the text input widget; it differs from its base only in reporting the class
 * name public.input.text.password.
 */
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;
namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Widgets
{
    /// <summary>
    /// Widget for entering passwords
    /// </summary>
    public class UIPInputTextPassword :UIPInputText
    {
        public override string Class
        {
            get
            {
                return "public.input.text.password";
            }
        }

        public UIPInputTextPassword()
            : base()
        {

        }
    }
}

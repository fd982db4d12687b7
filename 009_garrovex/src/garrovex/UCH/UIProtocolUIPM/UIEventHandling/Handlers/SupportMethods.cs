/*
 * Returns the value of a named property of a command item, or an empty string when the item has no
 * such property.
 */
using garrovex.UCH.UIProtocolUIPM.UIProtocolServer;

namespace garrovex.UCH.UIProtocolUIPM.UIEventHandling.Handlers
{
    public static class SupportMethods
    {
         public static string GetPropertyValueFromCommandItem(CommandItem ci, string name)
         {
             if (ci.Properties.ContainsKey(name)) 
                 return ci.Properties[name].Value;
             else
                 return "";
         }
    }
}

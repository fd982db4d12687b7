using UIProtocol.dotNET.GenericClient.Interfaces;

namespace UIProtocol.dotNet.DesktopClientElements
{
    /// <summary>
    /// Names this plug-in's element set for the client's element provider: the "Desktop" set of
    /// the desktop client class.
    /// </summary>
    public class DesktopElementSetInfo : IElementSetInfo
    {
        public string Type
        {
            get { return "Desktop"; }
        }

        public string ClientClass
        {
            get { return "cz.brabevo.uip.client.wpf.desktop"; }
        }
    }
}

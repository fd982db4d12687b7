using garrovex.UCH.UIProtocolUIPM.UIProtocolServer;
using UIProtocolServer.UIEventHandling.JScript;
using UIProtocolServer.UIProtocolServer;

namespace UIProtocolServer.UIEventHandling.CSharp {
    /// <summary>
    /// Contains all Informations to this client
    /// </summary>
    public class CSharpClient : JScriptClient {
        /// <summary>
        /// Normal use in Clients.
        /// Create the "Graphical abstract layer", it's central
        /// </summary>
        /// <param name="clientReference">Reference to the xmlclient class</param>
        /// <param name="galReference">the Gal</param>
        public CSharpClient(XmlClient clientReference, Gal galReference)
            : base(clientReference, galReference) {
        }

        /// <summary>
        /// Only used for testing the Server Core. Not existing Client!
        /// </summary>
        /// <param name="galReference">Central Class</param>
        public CSharpClient(Gal galReference)
            : base(galReference) {

        }

    }
}

#pragma warning disable 1591

namespace UIProtocolServer.UIEventHandling.CSharp {
    
    
    /// <summary>
    /// CSharpServer
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("ICsharpCode.TextTemplating", "2.0.0.0")]
    public class CSharpServer : global::UIProtocolServer.UIEventHandling.JScript.JScriptServer {
        
        /// <summary>
        /// Constructor
        /// </summary>
        public CSharpServer(global::UIProtocolServer.UIProtocolServer.Gal galReference) : 
                base(galReference) {
        }
    }
}

/*
 * Runs a JavaScript handler file with the Jint engine when a UI event or a model update arrives.
 * The constructor takes the class name from the file name and reads the script text once. When
 * Settings.LoadHandlersDynamically is set, each handling call reads the file again first. Each
 * call builds a fresh engine, binds host objects as parameters, and runs the file's code behind
 * prefix lines that create script variables. Script exceptions are logged and not rethrown.
 */
#pragma warning disable 1591

namespace UIProtocolServer.UIEventHandling.JScript {
    
    
    /// <summary>
    /// JavaScriptEventHandler
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("ICsharpCode.TextTemplating", "2.0.0.0")]
    public class JavaScriptEventHandler : IUIProtocolModelUpdateEventHandler, IUIProtocolEventHandler {
        
        /// <summary>
        /// Derived from the file name and used to tag ERROR log lines.
        /// </summary>
        private readonly string _class;        
        /// <summary>
        /// Script text, replaced each time ReadFile runs.
        /// </summary>
        private string _code;        
        private readonly global::UIProtocolServer.UIProtocolServer.Gal _galReference;        
        private readonly string _filename;        
        private JScriptClient _client;        
        private readonly JScriptServer _server;        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filename" type="System.String"></param>
        /// <param name="galReference" type="UIProtocolServer.UIProtocolServer.Gal"></param>
        public JavaScriptEventHandler(string filename, global::UIProtocolServer.UIProtocolServer.Gal galReference) {
            _filename = filename;
            _galReference = galReference;
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(filename);
            // The file name up to the last ".js": "lights.js" gives "lights" and "a.js.js" gives
            // "a.js". A name without ".js" makes LastIndexOf return -1, Substring throws, and
            // construction fails.
            _class = fileInfo.Name.Substring(0, fileInfo.Name.LastIndexOf(".js"));
            // Runs before the server is created, so a missing or unreadable file stops
            // construction here.
            ReadFile();
            _server = new JScriptServer(galReference);
        }
        
        /// <summary>
        /// Read File
        /// </summary>
        public void ReadFile() {
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(this._filename);
            // OpenText reads the file as UTF-8.
            System.IO.StreamReader fileReader = fileInfo.OpenText();
            this._code = fileReader.ReadToEnd();
            fileReader.Close();
        }
        
        /// <summary>
        /// Handle Event
        /// </summary>
        /// <param name="ci" type="garrovex.UCH.UIProtocolUIPM.UIProtocolServer.CommandItem"></param>
        /// <param name="xmlClient" type="UIProtocolServer.UIProtocolServer.XmlClient"></param>
        /// <param name="galReference" type="UIProtocolServer.UIProtocolServer.Gal"></param>
        public void HandleEvent(garrovex.UCH.UIProtocolUIPM.UIProtocolServer.CommandItem ci, garrovex.UCH.UIProtocolUIPM.UIProtocolServer.XmlClient xmlClient, global::UIProtocolServer.UIProtocolServer.Gal galReference) {
            // A new engine for each event, so no script variables carry over from one event to the
            // next.
            Jint.JintEngine jsrun = new Jint.JintEngine();
            jsrun.DisableSecurity();
            // AllowClr lets the prefix lines construct JScriptClient, JScriptServer and
            // BuildersFactory by their full .NET names.
            jsrun.AllowClr = true;
            JScriptEvent jse = new JScriptEvent(ci);
            // Re-read before the code is built, so an edited handler file takes effect on the next
            // event.
            if(global::UIProtocolServer.UIProtocolServer.Settings.LoadHandlersDynamically) ReadFile();
            // The prefix gives the script the variables client, server, event and buildersFactory.
            // It reads the names xmlClient, galReference and ci, which SetParameter binds below
            // before Run.
            string code = string.Format(@"  
                            var client = new UIProtocolServer.UIEventHandling.JScript.JScriptClient(xmlClient, galReference);
                            var server = new UIProtocolServer.UIEventHandling.JScript.JScriptServer(galReference);
                            var event = new UIProtocolServer.UIEventHandling.JScript.JScriptEvent(ci)
                            var buildersFactory = new  UIProtocolServer.UIEventHandling.BuildersFactory()
                            {0}
                             ", _code);
            try {
                jsrun.SetParameter("xmlClient", xmlClient);
                // The field is bound, not the galReference argument, so the script works against
                // the Gal given at construction.
                jsrun.SetParameter("galReference", this._galReference);
                jsrun.SetParameter("ci", ci);
                object result = jsrun.Run(code);
                // A non-null completion value of the script is written to the debug log.
                if(result != null) global::UIProtocolServer.Utils.Log.WriteDebug(result.ToString());
            }
            catch(System.Exception ex) {
                // Both lines carry the message and stack trace. The ERROR line adds the handler
                // class so the failing script can be identified.
                global::UIProtocolServer.Utils.Log.Write(global::UIProtocolServer.Utils.SeverityEnum.DEBUG, string.Format("{0} - {1}", ex.Message, ex.StackTrace));
                global::UIProtocolServer.Utils.Log.Write(global::UIProtocolServer.Utils.SeverityEnum.ERROR, string.Format("Evnt: {0} - {1} - {2}", this._class, ex.Message, ex.StackTrace));
            }
        }
        
        /// <summary>
        /// Handle Model Update
        /// </summary>
        /// <param name="id" type="System.String"></param>
        /// <param name="xmlClient" type="garrovex.UCH.UIProtocolUIPM.UIProtocolServer.XmlClient"></param>
        /// <param name="modelItem" type="garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelItem"></param>
        public void HandleModelUpdateEvent(string id, garrovex.UCH.UIProtocolUIPM.UIProtocolServer.XmlClient xmlClient, garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelItem modelItem) {
            Jint.JintEngine jsrun =new Jint.JintEngine();
            jsrun.DisableSecurity();
            jsrun.AllowClr = true;
            if(global::UIProtocolServer.UIProtocolServer.Settings.LoadHandlersDynamically) ReadFile();
            _client = new JScriptClient(xmlClient, _galReference);
            JScriptEvent jse = new JScriptEvent();
            // Unlike HandleEvent, the event object is built here from the model item and bound
            // directly under the name "event". A null value leaves the "model.value" key out.
            jse.properties.Add("model.name", modelItem.Name);
            jse.properties.Add("model.key", modelItem.Key);
            if((modelItem.Value != null))
                jse.properties.Add("model.value", modelItem.Value.ToString());
            string code = string.Format(@"
                            var client = new UIProtocolServer.UIEventHandling.JScript.JScriptClient(xmlClient, galReference);
                            var server = new UIProtocolServer.UIEventHandling.JScript.JScriptServer(galReference);
                            var buildersFactory = new  UIProtocolServer.UIEventHandling.BuildersFactory()
{0}", this._code);
            // With no client, this prefix leaves out the client variable, so the script has no
            // client to use.
            if((xmlClient == null)) {
                code = string.Format(@"
                            var server = new UIProtocolServer.UIEventHandling.JScript.JScriptServer(galReference);
                            var buildersFactory = new  UIProtocolServer.UIEventHandling.BuildersFactory()
{0}", this._code);
            }
            try {
                // xmlClient is bound even when null.
                jsrun.SetParameter("xmlClient", xmlClient);
                jsrun.SetParameter("galReference", _galReference);
                jsrun.SetParameter("event", jse);
                object result= jsrun.Run(code);
                if(result != null) global::UIProtocolServer.Utils.Log.WriteDebug(result.ToString());
            }
            catch(System.Exception ex) {
                global::UIProtocolServer.Utils.Log.Write(global::UIProtocolServer.Utils.SeverityEnum.DEBUG, string.Format("{0} - {1}", ex.Message, ex.StackTrace));
                global::UIProtocolServer.Utils.Log.Write(global::UIProtocolServer.Utils.SeverityEnum.ERROR, string.Format("Evnt: {0} - {1} - {2}", this._class, ex.Message, ex.StackTrace));
            }
        }
        
        /// <summary>
        /// Class
        /// </summary>
        public string Class {
            get {
                return this._class;
            }
        }
    }
}

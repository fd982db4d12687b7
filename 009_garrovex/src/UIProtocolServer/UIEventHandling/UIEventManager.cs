/*
 * Loads event handlers for every UIP application at construction and dispatches model updates and
 * commands to them. Handlers from .NET assemblies are loaded before JavaScriptEventHandler files,
 * into one Hashtable keyed by handler Class. Hashtable.Add rejects a repeated key, so on a clash
 * the handler loaded first stays and the later one is only logged. Model updates find a handler by
 * shortening a dotted path step by step, while HandleEvent needs an exact id match.
 * StartInitHandlers sends an init update to each handler whose class starts with "init".
 */
using System;
using System.Collections.Generic;
using System.Collections;

using garrovex.UCH.UIProtocolUIPM.UIProtocolServer;
using garrovex.UCH.UIProtocolUIPM.UIEventHandling;
using garrovex.UCH.UIProtocolUIPM.UIEventHandling.CSharp;

using System.IO;
using System.Reflection;

using UIProtocolServer.UIProtocolServer;
using UIProtocolServer.UIEventHandling.JScript;
using UIProtocolServer.UIEventHandling;

using UIProtocolServer.UIPApplication;
using UIProtocolServer.Utils;

namespace UIProtocolServer.UIEventHandling
{
    public class UIEventManager
    {
        /// <summary>
        /// Maps handler Class to handler. EventHandlers returns this same table, so callers share
        /// it and can change it.
        /// </summary>
        private readonly Hashtable     _uipEventHandlers;
        private readonly Gal           _galReference;

        public Hashtable EventHandlers
        {
            get { return _uipEventHandlers; }
        }

        public UIEventManager(Gal galReference)
        {
            _galReference = galReference;
            _uipEventHandlers = new Hashtable();

            // Order matters: assembly handlers claim a Class before any JavaScript handler with
            // the same Class can.
            InitCSharpHandlers(Settings.HandlersRoot);
            InitJScriptHandlers(Settings.HandlersRoot);
            
        }

        public void StartInitHandlers()
        {
            // start all event handlers whose class starts with "init"
            foreach (IUIProtocolEventHandler handler in _uipEventHandlers.Values)
            {
                // Hashtable enumeration order is unspecified, so init handlers run in no defined
                // order. Each one gets trigger id "init", no client, and an item with empty name,
                // key and value.
                if (handler.Class.StartsWith("init"))
                {
                    if (handler is CSharpEventHandler)
                    {
                        ((CSharpEventHandler)handler).HandleModelUpdateEvent("init", null, new garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelItem("", "", ""));
                    }
                    
                    // Both handler types get the same call. Handlers of any other type are skipped
                    // even when their class matches.
                    if (handler is JavaScriptEventHandler)
                    {
                        ((JavaScriptEventHandler)handler).HandleModelUpdateEvent("init", null, new garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelItem("", "", ""));
                    }
                }
            }
        }

        private void InitCSharpHandlers(string cSharpHandlersFolderPath)
        {
            foreach(UIPApplication.UIPApplication uipApplication in _galReference.UIPApplications)
            {
                foreach(FileInfo dotNetEventHandler in uipApplication.DotNetEventHandlers)
                {
                    // Loading and GetTypes sit outside the try, so a file that fails to load or
                    // reflect ends construction with that exception.
                    Assembly dotNetAssembly = Assembly.LoadFrom(dotNetEventHandler.FullName);
                    Type[] types = dotNetAssembly.GetTypes();

                    foreach (Type type in types)
                    {
                        try
                        {
                            // Each type is instantiated just to test for the handler interface, so
                            // constructors of non-handler types also run. Types without a public
                            // parameterless constructor throw MissingMethodException and are
                            // skipped without a log entry.
                            object instance = Activator.CreateInstance(type);

                            if (instance is ICSharpEventHandler.ICSharpEventHandler)
                            {

                                CSharpEventHandler eventHandler = new CSharpEventHandler((ICSharpEventHandler.ICSharpEventHandler)instance, _galReference);

                                // Add throws ArgumentException when the Class is already present.
                                // The general catch logs it, and the earlier handler stays.
                                _uipEventHandlers.Add(eventHandler.Class, eventHandler);
                            }
                        }
                        catch (MissingMethodException)
                        {
                        }

                        catch (Exception ex)
                        {
                            Log.Write(SeverityEnum.Warn, string.Format("Can not load event hanlder {0} from: {1}, message: {2}, stack trace {3}", type.FullName, dotNetAssembly.FullName, ex.Message, ex.StackTrace));
                        }
                        
                    }
                }
            }
        }

        private void InitJScriptHandlers(string jScriptHandlersFolderPath)
        {
            foreach (UIPApplication.UIPApplication uipApplication in _galReference.UIPApplications)
            {
                foreach (FileInfo jScriptEventHandler in uipApplication.JScriptEventHandlers)
                {
                    try
                    {
                        // A failure while building the handler, or a duplicate Class, is logged
                        // and that file is skipped.
                        JavaScriptEventHandler eventHandler = new JavaScriptEventHandler(jScriptEventHandler.FullName, _galReference);    
                        _uipEventHandlers.Add(eventHandler.Class, eventHandler);
                    }
                    catch(Exception ex)
                    {
                        Log.Write(SeverityEnum.Warn, ex.Message);
                    }
                }
            }
            
        }



        // uiPath can not be referred to a hash id
        private IUIProtocolEventHandler FindHandler(string handlerName)
        {
            // Tries the full name first. While any [ remains, it recursively cuts at the last [,
            // and after that it drops the last dotted part. For example, form.list[3].value tries
            // form.list[3].value, then form.list, then form, then returns null. Brackets are cut
            // first, so a[1].b[2] goes to a[1].b and then to a. Each step shortens the name, so
            // the recursion ends.
            if (string.IsNullOrEmpty(handlerName)) return null;
            else if (_uipEventHandlers.ContainsKey(handlerName)) return (IUIProtocolEventHandler)_uipEventHandlers[handlerName];
            else if (handlerName.Contains("[")) return FindHandler(handlerName.Substring(0, handlerName.LastIndexOf("[")));// try to generalize handler from uiPath
            else if (handlerName.Contains(".")) return FindHandler(handlerName.Substring(0, handlerName.LastIndexOf(".")));// ignore the last item 
            else return null;
        }

        public void HandleModelUpdateEvent(string id, garrovex.UCH.UIProtocolUIPM.UIProtocolServer.XmlClient xmlClient, List<garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelItem> valuesToUpdate)
        {
            // Each item is dispatched on its own, so one handler may be called several times per
            // batch. The key is id plus item name with slashes turned into dots: id main with item
            // user/name tries main.user.name, then main.user, then main.
            foreach (garrovex.UCH.UIProtocolUIPM.ModelHandling.ModelItem item in valuesToUpdate)
            {
                string handlerName = string.Format("{0}.{1}", id, item.Name); // - skipping key element of item, - no embedded slash 
                
                handlerName = handlerName.Replace("/",".");

                IUIProtocolEventHandler eventHandler = FindHandler(handlerName);

                if (eventHandler != null)
                {
                    // A matched handler that does not take model updates is passed over.
                    if (eventHandler is IUIProtocolModelUpdateEventHandler)
                    {
                        ((IUIProtocolModelUpdateEventHandler)eventHandler).HandleModelUpdateEvent(id, xmlClient, item);
                    }
                }
            }
        }

        public void HandleEvent(CommandItem ci, XmlClient xmlClient)
        {
            try
            {
                // The indexer throws KeyNotFoundException when the command has no id. That
                // exception, and any KeyNotFoundException raised inside the handler call, is
                // logged under the same message.
                string id = ci.Attributes["id"];
                // Exact match only, without FindHandler's shortening. An unknown id is ignored
                // silently.
                if (_uipEventHandlers.ContainsKey(id))
                {
                    IUIProtocolEventHandler eventHandler = (IUIProtocolEventHandler)_uipEventHandlers[id];
                    eventHandler.HandleEvent(ci, xmlClient, _galReference);
                    return;
                }
            }
            catch (KeyNotFoundException e)
            {
                Log.Write(SeverityEnum.Warn, "UIEventManager", "HandleEvent", string.Format("Event does not contain id, {0}", e.Message));
            }
        }

    }
}

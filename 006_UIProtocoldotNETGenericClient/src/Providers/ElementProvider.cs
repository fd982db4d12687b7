/*
 * Loads plug-in element sets from assemblies in an "elements" folder and hands out fresh renderer
 * objects for widget and container classes. The constructor finds, in each assembly, a type that
 * yields an IElementSetInfo, then constructs every type there and registers widgets and containers
 * under keys of the form "setType.class". Lookups and listings filter on that key prefix, taken
 * from SelectedElementSet, which starts as "Desktop" and has to be set before GetWidget or
 * GetContainer can serve another set. Each lookup builds a new instance of the registered type
 * instead of handing out the sample stored at load time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using UIProtocol.Client.ConcreteElements;
using UIProtocol.dotNET.GenericClient.Interfaces;
using UIProtocol.IUIProtocolClientRenderer;
using UiTv.Utils;
using UIProtocol.iOS.Client.Interfaces;

namespace UIProtocol.dotNET.GenericClient.Providers
{
    class ElementProvider : IElementProvider
    {
        /// <summary>
        /// Keyed "setType.class"; the value is the sample instance made at load, of which only its
        /// type and Class are used later.
        /// </summary>
        private readonly Hashtable _concreteWidgets;
        private readonly Hashtable _concreteContainers;
        /// <summary>
        /// One entry per loaded assembly that held an element set info, in the order the files were
        /// listed.
        /// </summary>
        private readonly List<IElementSetInfo> _elementInfos;
        private IClientInfo _clientInfo;


        /// <summary>
        /// Returns the first type that can be constructed and implements IElementSetInfo. Types
        /// that throw on construction, such as abstract types, interfaces or types without a
        /// parameterless constructor, are passed over. Null means the assembly is not an element
        /// set.
        /// </summary>
        IElementSetInfo GetElementSetInfo(Type[] types)
        {
            foreach (var type in types)
            {
                try
                {
                    var instance = Activator.CreateInstance(type, true);
                    if (instance is IElementSetInfo)
                    {
                        return (IElementSetInfo)instance;
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }
            return null;
        }

        public ElementProvider()
		{
            // register concrete widget renderer handlers

            this._concreteWidgets = new Hashtable();
            this._concreteContainers = new Hashtable();
            this._elementInfos = new List<IElementSetInfo>();

            // load assemblies
            DirectoryInfo directory = System.IO.Directory.CreateDirectory("elements");
            foreach (FileInfo fileInfo in directory.GetFiles())
            {
                // Only names ending in "uip.dll" are loaded, e.g. "Controls.uip.dll"; the
                // comparison is case sensitive.
                if (fileInfo.FullName.EndsWith("uip.dll"))
                {
                    try
                    {
                        // A file that fails to load, or whose types cannot be read, is logged by
                        // the outer catch, and the scan goes on with the next file.
                        var assembly = Assembly.LoadFrom(fileInfo.FullName);
                        Type[] types = assembly.GetTypes();
                        IElementSetInfo elementSetInfo = GetElementSetInfo(types);
                        if (elementSetInfo != null)
                        {
                            this._elementInfos.Add(elementSetInfo);
                            // consturct only elements from right assembly
                            foreach (Type type in types)
                            {
                                try
                                {
                                    // Every type in the assembly is constructed here; one that
                                    // implements both interfaces is registered as a widget and as
                                    // a container.
                                    var instance = Activator.CreateInstance(type, true);
                                    if (instance is IConcreteWidget)
                                    {
                                        IConcreteWidget concreteWidget = ((IConcreteWidget)instance);
                                        String elementSetId = elementSetInfo.Type;
                                        // Hashtable.Add throws on a key that is already present;
                                        // the catch below logs it and keeps the first
                                        // registration, and a failed widget add also skips the
                                        // container check for that type.
                                        this._concreteWidgets.Add(String.Format("{0}.{1}", elementSetId, concreteWidget.Class), concreteWidget);
                                    }
                                    if (instance is IConcreteContainer)
                                    {
                                        IConcreteContainer concreteContainer = ((IConcreteContainer)instance);
                                        String elementSetId = elementSetInfo.Type;
                                        this._concreteContainers.Add(String.Format("{0}.{1}", elementSetId, concreteContainer.Class), concreteContainer);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.Write(SeverityEnum.Error, String.Format("Can not load event hanlder {0} from: {1}, message: {2}, stack trace {3}", type.FullName, assembly.FullName, ex.Message, ex.StackTrace));
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        Log.WriteException(ex);
                    }
                }
            }
		}

        /// <summary>
        /// Matched case sensitively against the set Type part of the keys.
        /// </summary>
        String _selectedElementSet = "Desktop";
        public IConcreteWidget GetWidget(String clazz)
        {
            String elementSetType = _selectedElementSet;
            String elementSetid = String.Format("{0}.{1}", elementSetType, clazz);
            // For example, selected set "Desktop" and clazz "button" give key "Desktop.button"; an
            // unknown key returns null, so the caller has to handle the missing class.
            if (this._concreteWidgets.Contains(elementSetid))
            {
                // Return a new instance to the concrete class each time
                Type type = ((IConcreteWidget) (this._concreteWidgets[elementSetid])).GetType();
                // A new instance per call, so each rendered element gets a renderer object of its
                // own.
                return (IConcreteWidget) Activator.CreateInstance(type, true);
            }
            else return null;
        }

        public IConcreteContainer GetContainer(String clazz)
        {
            String elementSetType = _selectedElementSet;
            String elementSetid = String.Format("{0}.{1}", elementSetType, clazz);
            if (this._concreteContainers.Contains(elementSetid))
            {
                // Return a new instance to the concrete class each time
                Type type = ((IConcreteContainer) (this._concreteContainers[elementSetid])).GetType();
                return (IConcreteContainer) Activator.CreateInstance(type, true);
            }
            else return null;
        }

        /// <summary>
        /// Uses the set whose ClientClass equals clientClass (the last match wins), else the
        /// selected set, and returns the class names separated by spaces, widgets first. For
        /// example, widgets "button label" and container "grid" give "button label grid". Order
        /// within each group follows Hashtable order, which is unspecified.
        /// </summary>
        public String GetAvailableElements( String clientClass)
        {
            String elementSetType = this.SelectedElementSet;
            if (clientClass != null)
            {
                foreach (var elementInfo in _elementInfos)
                {
                    if (elementInfo.ClientClass == clientClass)
                    {
                        elementSetType = elementInfo.Type;
                    }
                }
            }
            String widgets = "";
            foreach (DictionaryEntry de in _concreteWidgets)
            {
                // iteration on all concrete elements - only elements from right assembly should be returned
                if (de.Key.ToString().StartsWith(elementSetType + "."))
                {
                    String widgetClass = ((IConcreteWidget)de.Value).Class;
                    widgets += String.Format("{0} ", widgetClass);
                }
            }
            widgets = widgets.Trim();

            String containers = "";
            foreach (DictionaryEntry de in _concreteContainers)
            {
                // iteration on all concrete elements - only elements from right assembly should be returned
                if (de.Key.ToString().StartsWith(elementSetType + "."))
                {
                    String containerClass = ((IConcreteContainer)de.Value).Class;
                    containers += String.Format("{0} ", containerClass); 
                }
            }
            containers = containers.Trim();

            // The final Trim drops the joining space when either group is empty; with none at all
            // the result is "".
            return String.Format("{0} {1}", widgets, containers).Trim();
        }

	    public IElementSetInfo[] ElementInfos
	    {
	        get { return _elementInfos.ToArray(); }
	    }

        /// <summary>
        /// Returns the first set whose Type equals the name exactly, or null.
        /// </summary>
        public IElementSetInfo GetElementSetInfoByTypeName(string typeName)
        {
            foreach (var info in _elementInfos)
            {
                if (info.Type == typeName)
                {
                    return info;
                }
            }
            return null;
        }

	    public String SelectedElementSet
	    {
	        get { return _selectedElementSet; }
	        set { this._selectedElementSet = value; }
	    }
    }
}

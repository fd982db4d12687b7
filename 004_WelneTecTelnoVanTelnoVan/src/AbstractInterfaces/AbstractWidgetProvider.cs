/*
 * At construction, builds a map from widget class string to widget type by scanning this assembly
 * with reflection. It later creates and initialises a widget for an XML element by looking up that
 * element's class attribute. Unknown public.* classes fall back to shorter parent classes.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Collections;
using WelneTec.TelnoVan.TelnoVan.Common;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.BaseClasses;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Containers;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;

namespace WelneTec.TelnoVan.TelnoVan.AbstractInterfaces
{
    public class AbstractWidgetProvider 
    {
        private readonly Hashtable _availableAbstractWidgets;
     
 
        public AbstractWidgetProvider()
        {
            _availableAbstractWidgets = new Hashtable();

            foreach (Type t in Assembly.GetExecutingAssembly().GetTypes())
            {
                // A type qualifies if it implements IAbstractWidget, is not abstract and has a
                // public parameterless constructor. One throwaway instance is created just to read
                // its Class, which becomes the key.
                if (t.GetInterface(typeof(IAbstractWidget).FullName) != null)
                {
                    try
                    {
                        // Get the public constructors
                        if (!t.IsAbstract)
                        {
                            ConstructorInfo[] constructors = t.GetConstructors();

                            // Cycle each one to determine if it takes the required parameters
                            foreach (ConstructorInfo constructor in constructors)
                            {
                                ParameterInfo[] parms = constructor.GetParameters();

                                if (parms.Length == 0)
                                {
                                    string @class = ((IAbstractWidget)Activator.CreateInstance(t)).Class;
                                    // If two types report the same Class, Add throws; the
                                    // exception is logged and the first type keeps the key.
                                    _availableAbstractWidgets.Add(@class, t);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UIProtocolServer.Utils.Log.WriteException(ex);
                    }
                }
            }
        }



        /// <summary>
        /// On a miss, drops the last dot segment and retries. For public.display.visualisation.x
        /// the retry finds public.display.visualisation. For public.foo it tries public, which has
        /// no dot, so the result is null.
        /// </summary>
        public IAbstractWidget GetAbstractWidget(XmlNode elementNode)
        {
            string @class = elementNode.Attributes["class"].Value;

            if (_availableAbstractWidgets.ContainsKey(@class))
            {
                Type valueType = (Type)_availableAbstractWidgets[@class];

                IAbstractWidget value = (IAbstractWidget)Activator.CreateInstance(valueType);
                value.Initialize(elementNode);

                return value;
            }
            else if (@class.StartsWith("public") && @class.Contains("."))
            {
                @class = @class.Substring(0, @class.LastIndexOf("."));
                // The attribute is changed in place, so the caller's XML node keeps the shortened
                // class afterwards.
                elementNode.Attributes["class"].Value = @class;

                return (GetAbstractWidget(elementNode));
            }
            else
            {
                return null;
            }
        }
    }
}

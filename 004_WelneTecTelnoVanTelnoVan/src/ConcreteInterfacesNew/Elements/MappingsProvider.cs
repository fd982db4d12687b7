/*
 * Finds mapping plug-ins when it is built and gives out fresh copies of them that fit a given
 * element. The constructor creates or reuses a Mappings folder under the current working
 * directory. It loads each matching assembly and keeps one prototype object of every type there
 * that implements IMapping. GetAvailableMappings creates a new object of each prototype's type and
 * keeps only those whose CheckAndInit accepts the given abstract element with the shared context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using UIProtocolServer.Utils;
namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements
{
    public class MappingsProvider
    {
        ConcreteInterfaceBuilder _concreteInterfaceBuilderReference;
        private readonly Context.Context _context;
        List<IMapping> _availableMappings;

        public MappingsProvider(ConcreteInterfaceBuilder concreteInterfaceBuilder, Context.Context context)
        {
            _concreteInterfaceBuilderReference = concreteInterfaceBuilder;
            _context = context;
            _availableMappings = new List<IMapping>();
            // CreateDirectory returns the folder if it already exists. With no plug-ins present,
            // the loop finds nothing and the list stays empty instead of raising an error.
            DirectoryInfo dirInfo = Directory.CreateDirectory("Mappings");
            // Only files whose names end in "WelneTec.Mappings.dll" are loaded as plug-ins.
            foreach (var fileInfo in dirInfo.GetFiles("*WelneTec.Mappings.dll"))
            {
                Assembly assembly = Assembly.LoadFrom(fileInfo.FullName);
                Type[] types = assembly.GetTypes();
                foreach (var componentType in types)
                {
                    if (componentType.GetInterface(typeof(IMapping).FullName) != null)
                    {
                        try
                        {
                            // A type without a public parameterless constructor, or whose
                            // constructor throws, is logged and skipped, so the remaining types
                            // are still loaded.
                            _availableMappings.Add((IMapping)Activator.CreateInstance(componentType));
                        }
                        catch (Exception ex)
                        {
                            Log.WriteException(ex);
                        }
                    }
                }
            }
        }

        public List<IMapping> GetAvailableMappings(IAbstractElement abstractElement)
        {
            List<IMapping> returnValue = new List<IMapping>();
            foreach (var mapping in _availableMappings)
            {
                // A new object is made on every call, so state set by CheckAndInit for one element
                // does not carry over to the next. The stored prototypes are not passed to
                // CheckAndInit here.
                IMapping newMapping = (IMapping)Activator.CreateInstance(mapping.GetType());
                if (newMapping.CheckAndInit(abstractElement, _context))
                {
                    returnValue.Add(newMapping);
                }
            }
            return returnValue;
        }

    }
}

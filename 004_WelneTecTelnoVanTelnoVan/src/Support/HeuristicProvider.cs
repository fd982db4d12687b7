using System.Collections.Generic;
using System.IO;
using System.Reflection;

using WelneTec.TelnoVan.Interfaces;
using UIProtocolServer.Utils;

namespace WelneTec.TelnoVan.TelnoVan.Support
{
    /// <summary>
    /// A static class used to provide all heuristics. All heuristic classes must be palced in the Mappings directory and 
    /// implement the IHeuristic interface. 
    /// </summary>
    public static class HeuristicProvider
    {
        /// <summary>
        /// A method that search all classes in folder Mappings wich is located in the working directory and 
        /// instancialize them. All discoverd classes that implement IHeuristic are instanciated.
        /// </summary>
        /// <returns>A list with all instanciated heuristics.</returns>
        public static List<IHeuristic> GetAllHeuristics()
        {
            List<IHeuristic> allHeuristics = new List<IHeuristic>();
            // CreateDirectory returns the existing Mappings folder, relative to the working
            // directory, or creates an empty one. A first run therefore finds no heuristics rather
            // than failing.
            DirectoryInfo mappingsDirectory = Directory.CreateDirectory("Mappings");
            foreach (FileInfo fileInfo in mappingsDirectory.GetFiles("*WelneTec.Mappings.dll"))
            {
                Assembly assembly = Assembly.LoadFrom(fileInfo.FullName);
                System.Type[] coreTypes = assembly.GetTypes();
                foreach (System.Type type in coreTypes)
                {
                    // Only types implementing IHeuristic are created. A type without a public
                    // parameterless constructor is logged and skipped, while a load or GetTypes
                    // failure in an assembly propagates to the caller.
                    if (type.GetInterface(typeof (IHeuristic).FullName) != null)
                    {
                        try
                        {
                            allHeuristics.Add((IHeuristic) System.Activator.CreateInstance(type));
                        }
                        catch (System.Exception ex)
                        {
                            Log.WriteException(ex);
                        }
                    }
                }
            }

            return allHeuristics;
        }
    }
}

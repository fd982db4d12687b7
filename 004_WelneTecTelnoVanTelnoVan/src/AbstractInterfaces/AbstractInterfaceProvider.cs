/*
 * Keeps a table of abstract interfaces keyed by their class attribute. At construction it is
 * filled from the given files, then from every file under the configured root directory and its
 * subdirectories. Each interface element in a loaded file becomes an entry, and a file that fails
 * to load is logged and skipped. GetAbstractInterface hands out a freshly parsed copy run through
 * any heuristics, so the stored entry itself is not returned to callers. UpdateAbstractInterface
 * and AddAbstractInterface replace entries from new XML, and the provider owns the one
 * AbstractWidgetProvider it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using WelneTec.TelnoVan.TelnoVan.Support;
using UIProtocolServer.Utils;
using System.Xml;
using System.Collections;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.BaseClasses;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.Interfaces;

namespace WelneTec.TelnoVan.TelnoVan.AbstractInterfaces
{
    public class AbstractInterfaceProvider
    {
        #region Internals

        private readonly Hashtable _abstractInterfaces;
        private readonly TelnoVan _telnoVanReference;

        private readonly AbstractWidgetProvider _abstractWidgetProvider;
        #endregion

        #region Constructors

        public AbstractInterfaceProvider(TelnoVan telnoVanReference, FileInfo[] abstractInterfaces)
        {
            _telnoVanReference = telnoVanReference;
            _abstractWidgetProvider = new AbstractWidgetProvider();

            _abstractInterfaces = new Hashtable();

            // Order matters for duplicates. Hashtable.Add throws on a class already present, so a
            // class loaded here wins over the same class found later in the directory tree.
            LoadAbstractInterfacesFromFileInfos(abstractInterfaces); //Abstract Interfaces from TestFiles
            LoadAbstractInterfacesFromDirectory(TelnoVanSettings.AbstractInterfacesDirectoryRoot); //Abstract Interfaces from Root Directory
        }
        #endregion

        #region Properties
        public TelnoVan TelnoVanReference
        {
            get { return _telnoVanReference; }
        }

        public AbstractWidgetProvider AbstractWidgetProvider
        {
            get { return _abstractWidgetProvider; }
        }

        #endregion

        private void LoadAbstractInterfacesFromDirectory(string directoryURL)
        {
            // CreateDirectory returns the existing directory or creates an empty one, so a missing
            // root yields no interfaces instead of an exception.
            DirectoryInfo directory = Directory.CreateDirectory(directoryURL);

            FileInfo[] filesInDirectory = directory.GetFiles();

            foreach (FileInfo fi in filesInDirectory)
            {
                XmlDocument xmldoc = new XmlDocument();

                try
                {
                    xmldoc.Load(fi.FullName);
                    foreach (XmlNode interfaceNode in xmldoc.GetElementsByTagName("interface"))
                    {
                        AbstractInterface newInterface = new AbstractInterface(interfaceNode, this);

                        // A duplicate class throws here. The catch below logs it, and the
                        // remaining interface nodes of the same file are not loaded.
                        _abstractInterfaces.Add(newInterface.Class, newInterface);
                    }
                }
                catch (XmlException ex)
                {
                    Log.WriteException(ex);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);

                }
            }

            //now recursively call children

            DirectoryInfo[] childDirectories = directory.GetDirectories();

            foreach (DirectoryInfo childDirectory in childDirectories)
            {
                // Recursion is depth-first, so a directory's own files are loaded before those of
                // its subdirectories.
                LoadAbstractInterfacesFromDirectory(childDirectory.FullName);
            }

        }

        private void LoadAbstractInterfacesFromFileInfos(FileInfo[] abstractInterfaces)
        {
            foreach (FileInfo fi in abstractInterfaces)
            {
                XmlDocument xmldoc = new XmlDocument();

                try
                {
                    xmldoc.Load(fi.FullName);
                    // Same loading rules as the directory scan, but without recursion.
                    foreach (XmlNode interfaceNode in xmldoc.GetElementsByTagName("interface"))
                    {
                        AbstractInterface newInterface = new AbstractInterface(interfaceNode, this);

                        _abstractInterfaces.Add(newInterface.Class, newInterface);
                    }
                }
                catch (XmlException ex)
                {
                    Log.WriteException(ex);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);

                }
            }
        }

        /// <summary>
        /// Returns null for an unknown class. The copy is reparsed from the stored source node,
        /// keeps the stored parent link, and passes through the heuristics in list order. A
        /// heuristic returning null leaves the previous result in place, so each later heuristic
        /// sees the last non-null one.
        /// </summary>
        public AbstractInterface GetAbstractInterface(string @class, List<IHeuristic> heuristics)
        {
            if (_abstractInterfaces.Contains(@class))
            {
                AbstractInterface result = (AbstractInterface)_abstractInterfaces[@class];
                AbstractInterface interfaceReference = new AbstractInterface(result.Source, this);
                interfaceReference.RootInterface = result.RootInterface;
               
                if (heuristics != null)
                {
                    foreach (IHeuristic heuristic in heuristics)
                    {
                        AbstractInterface transformedInterface = (AbstractInterface)heuristic.TransformAUI(interfaceReference);
                       if( transformedInterface != null)
                            interfaceReference = transformedInterface;
                    
                    }
                }

                return interfaceReference;
            }

            return null;
        }

        /// <summary>
        /// Each interface element anywhere under documentRootElement replaces or adds the table
        /// entry for its class. After each one, the interface named by the public.application/root
        /// model key is replaced in the table by a new parse of its own source. The value returned
        /// is that root as found before the reparse, for the last node processed, or null when the
        /// document has no interface element.
        /// </summary>
        public AbstractInterface UpdateAbstractInterface(XmlElement documentRootElement , Context.Context context)
        {
            AbstractInterface updatedRootInterface = null;

            foreach (XmlNode interfaceNode in documentRootElement.SelectNodes(string.Format("//{0}", "interface")))
            {
                AbstractInterface updatedInterface = new AbstractInterface(interfaceNode, this);

                if (_abstractInterfaces.ContainsKey(updatedInterface.Class))
                {
                    AbstractInterface oldInterface = (AbstractInterface)_abstractInterfaces[updatedInterface.Class];
                    _abstractInterfaces[updatedInterface.Class] = updatedInterface;

                    updatedRootInterface = GetRootInterfaceFromClient(context);
                    AbstractInterface reparsedRootInterface = new AbstractInterface(updatedRootInterface.Source, updatedRootInterface.AbstractInterfaceProvider);

                    _abstractInterfaces[reparsedRootInterface.Class] = reparsedRootInterface;
                }
                else
                {
                    _abstractInterfaces.Add(updatedInterface.Class, updatedInterface);

                    updatedRootInterface = GetRootInterfaceFromClient(context);
                    AbstractInterface reparsedRootInterface = new AbstractInterface(updatedRootInterface.Source, updatedRootInterface.AbstractInterfaceProvider);

                    _abstractInterfaces[reparsedRootInterface.Class] = reparsedRootInterface;
                }
            }

            return updatedRootInterface;
        }

        private AbstractInterface GetRootInterfaceFromClient(Context.Context context)
        {
            // The model key names the class of the client's current root interface; a key not in
            // the table gives null from the Hashtable indexer.
            string rootInterfaceCurrentKey = context.ModelManager.GetModelKey("public.application", "root");

            return (AbstractInterface)_abstractInterfaces[rootInterfaceCurrentKey];
        }

        /// <summary>
        /// Walks RootInterface links upward and returns the first interface whose link is null.
        /// </summary>
        private AbstractInterface GetRootInterface(AbstractInterface abstractInterface)
        {
            if (abstractInterface.RootInterface == null)
                return abstractInterface;

            return GetRootInterface(abstractInterface.RootInterface);
        }

        public void AddAbstractInterface(XmlElement rootElement)
        {
            string @class = rootElement.Attributes["class"].Value;

            // Unlike the loaders, indexer assignment overwrites an existing entry with the same
            // class instead of throwing.
            _abstractInterfaces[@class] = new AbstractInterface(rootElement, this);
        }

    }
}

/*
 * Keeps a process-wide map from bare file names to full paths for media files, which are later
 * served by name. Open must run first: it resets the state and indexes the top-level files of each
 * UIP application's existing MediaPath. Add registers further files, GetIconId exposes a UI's icon
 * under a target id, and LoadFile opens a registered file for reading. Close empties and drops the
 * name list and the map; after that, GetIconId and LoadFile throw until Open runs again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UIProtocolServer.UIPApplication;
using UIProtocolServer.UIProtocolServer;
using UIProtocolServer.Utils;

namespace garrovex.UCH.UIProtocolUIPM.UIProtocolServer
{
    /// <summary>
    /// Cache
    /// </summary>
    public static class Cache
    {
        /// <summary>
        /// cache
        /// </summary>
        public static List<string> cache;
        /// <summary>
        /// dictionary
        /// </summary>
        static Dictionary<string, string> dictionary;
        /// <summary>
        /// cacheDirectories
        /// </summary>
        static List<string> cacheDirectories;
        /// <summary>
        /// Open
        /// </summary>
        /// <param name="galReference"></param>
        public static void Open(Gal galReference)
        {
            // Calling Open again discards everything registered before, including files added
            // through Add.
            cache = new List<string>();
            dictionary = new Dictionary<string, string>();
            cacheDirectories = new List<string>();
            foreach (global::UIProtocolServer.UIPApplication.UIPApplication uipApplication in galReference.UIPApplications)
            {
                // Missing directories are skipped with a debug message.
                if (Directory.Exists(uipApplication.MediaPath))
                {
                    cacheDirectories.Add(uipApplication.MediaPath);
                }
                else
                {
                    Log.Write(SeverityEnum.DEBUG, "Cache", "Open", "Cache root directory not found, default current directory loaded");
                }
            }
            foreach (string cacheDirectory in cacheDirectories)
            {
                // Only files directly in the directory are indexed; subdirectories are not
                // searched.
                string[] files = Directory.GetFiles(cacheDirectory);
                foreach (string file in files)
                {
                    string filename = Path.GetFileName(file);
                    try
                    {
                        cache.Add(filename);
                        // When two directories hold the same file name, this Add throws. The first
                        // path found stays mapped, but the name has already gone into the list a
                        // second time.
                        dictionary.Add(filename, file);
                    }
                    catch (ArgumentException ex)
                    {
                        Log.Write(SeverityEnum.DEBUG, "Cache", "Open", ex.Message);
                    }
                }
            }
            Log.Write(SeverityEnum.INFO, "Cache", "Open", "Cache opened");
        }

        /// <summary>
        /// Close
        /// </summary>
        public static void Close()
        {
            if (cache != null)
            {
                cache.Clear();
                cache = null;
            }
            if (dictionary != null)
            {
                dictionary.Clear();
                dictionary = null;
            }
            Log.Write(SeverityEnum.INFO, "Cache closed");
        }
        /// <summary>
        /// Add
        /// </summary>
        /// <param name="path"></param>
        public static void Add(string path)
        {
            try
            {
                var filename = Path.GetFileName(path);
                // An existing name is pointed at the new path. Adding ".../b/x.png" after
                // ".../a/x.png" leaves "x.png" mapped to the b path.
                if (!cache.Contains(filename)) cache.Add(filename);
                if (dictionary.ContainsKey(filename)) dictionary.Remove(filename);
                dictionary.Add(filename, path);
            }
            catch (ArgumentException argEx)
            {
                // A null path gives a null name, so ContainsKey throws ArgumentNullException,
                // which is an ArgumentException and ends up here as a warning.
                Log.Write(SeverityEnum.DEBUG, "Warning: " + argEx.Message);
            }
            catch (Exception ex)
            {
                // Other failures, such as calling Add before Open or after Close, are logged as
                // errors and swallowed.
                Log.Write(SeverityEnum.ERROR, "Error: " + ex.Message);
            }
        }
        /// <summary>
        /// GetIconId
        /// </summary>
        /// <param name="uiIdentifier"></param>
        /// <param name="targetId"></param>
        /// <param name="iconExtension"></param>
        /// <returns></returns>
        public static string GetIconId(string uiIdentifier, string targetId, string iconExtension)
        {
            // Entries are bare file names, for example "ui1_icon.png".
            var realName = string.Format("{0}_icon.{1}", uiIdentifier, iconExtension);
            // Target "t7" with extension "png" gives "t7_icon.png", the name returned to the
            // caller and accepted by LoadFile.
            var alternativeName = string.Format("{0}_icon.{1}", targetId, iconExtension);
            if (cache.Contains(realName))
            {
                // An existing mapping for the target name is kept, so the first UI to claim it
                // keeps it. The target name goes only into the map, not into the list.
                if (!dictionary.ContainsKey(alternativeName))
                {
                    // The icon is exposed under the target id, mapped to the icon file's path.
                    dictionary.Add(alternativeName, dictionary[realName]);
                }
                return alternativeName;
            }
            else
            {
                // Returns an empty string, not null, when the UI has no icon with that extension.
                return string.Empty;
            }
        }
        /// <summary>
        /// LoadFile
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static FileStream LoadFile(string id)
        {
            var name = string.Empty;
            // id must be a bare file name as registered; an unknown id returns null without
            // logging.
            if (dictionary.TryGetValue(id, out name))
            {
                try
                {
                    

                        // Opened for reading, shared with other readers. The caller owns the
                        // returned stream and must dispose it.
                        return File.Open(name, FileMode.Open, FileAccess.Read, FileShare.Read);

                    
                }
                catch (Exception ex)
                {
                    // Open failures, such as a deleted or locked file, are logged and return null,
                    // the same result as an unknown id.
                    Log.Write(SeverityEnum.ERROR, string.Format("Error while trying to load file {0}. Exception {1}", name, ex.Message));
                    return null;
                }
            }
            return null;

        }
    }
}

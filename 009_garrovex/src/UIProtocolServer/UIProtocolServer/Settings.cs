using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace UIProtocolServer.UIProtocolServer
{
    /// <summary>
    /// Server settings read from settings.xml in the working directory; Load writes the defaults
    /// when the file is missing or unreadable.
    /// </summary>
    public static class Settings
    {
        private static SettingsData settingsData;
        private static XmlReaderSettings xmlReaderSettings;

        public static int XmlServerPort
        {
            get { return settingsData.XmlServerPort; }
        }

        public static int HttpServerPort
        {
            get { return settingsData.HttpServerPort; }
        }

        public static XmlReaderSettings XmlReaderSettings
        {
            get { return xmlReaderSettings; }
        }

        public static string ApplicationsRoot
        {
            get { return settingsData.ApplicationsRoot; }
        }

        public static string HandlersRoot
        {
            get { return settingsData.HandlersRoot; }
        }

        public static string CacheRoot
        {
            get { return settingsData.CacheRoot; }
        }

        /// <summary>
        /// Ends with '/', as the model folders are appended to it.
        /// </summary>
        public static string InterfacesRoot
        {
            get { return settingsData.InterfacesRoot; }
        }

        public static bool LoadHandlersDynamically
        {
            get { return settingsData.LoadHandlersDynamically; }
        }

        /// <summary>
        /// The account a client must log in with; null lets every client in.
        /// </summary>
        public static string UserName
        {
            get { return settingsData.UserName; }
        }

        public static string UserPassword
        {
            get { return settingsData.UserPassword; }
        }

        public static void Load()
        {
            try
            {
                using (StreamReader sr = new StreamReader("settings.xml"))
                {
                    XmlSerializer x = new XmlSerializer(typeof(SettingsData));
                    settingsData = (SettingsData)x.Deserialize(sr);
                }
            }
            catch
            {
                settingsData = new SettingsData();
                using (StreamWriter sw = new StreamWriter("settings.xml"))
                {
                    XmlSerializer x = new XmlSerializer(typeof(SettingsData));
                    x.Serialize(sw, settingsData);
                }
            }
            xmlReaderSettings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
        }
    }

    /// <summary>
    /// Public fields with initializers act as defaults for elements absent from settings.xml.
    /// </summary>
    public class SettingsData
    {
        public int XmlServerPort = 5678;
        public int HttpServerPort = 4567;
        public string ApplicationsRoot = "./Applications/";
        public string HandlersRoot = "./Applications/handlers/";
        public string CacheRoot = "./Applications/media/";
        public string InterfacesRoot = "./Applications/interfaces/";
        public bool LoadHandlersDynamically = false;
        public string UserName = null;
        public string UserPassword = null;
    }
}

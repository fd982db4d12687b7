/*
 * Reads application settings from "settings.xml" in the working directory into a SettingsData
 * object with XmlSerializer and exposes each field through a read-only static property. Load must
 * run before any getter, since until then settingsData is null and every getter except
 * XmlReaderSettings throws. If reading fails for any reason, the defaults in SettingsData are used
 * and written back to the file. Load then builds schema-validating XmlReaderSettings and writes a
 * placeholder "schema.xsd" if none exists; a failure in that step surfaces as
 * LoadSettingsException.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;
using UiTv.Utils;

namespace TVController
{    
    public static class Settings
    {
        /// <summary>
        /// Null until Load has run.
        /// </summary>
        private static SettingsData settingsData;
        private static XmlReaderSettings xmlReaderSettings;

        public static int HttpServerPort
        {
            get { return settingsData.HttpServerPort; }
        }

        public static int XmlServerPort
        {
            get { return settingsData.XmlServerPort; }
        }

        public static String UIProtocolUIPMHost
        {
            get { return settingsData.UIProtocolUIPMHost; }
        }

        public static String UIProtocolVersion
        {
            get { return settingsData.UIProtocolVersion; }
        }

        public static SeverityEnum LogSeverity
        {
            get { return settingsData.LogSeverity; }
        }

        public static SeverityEnum ConsoleSeverity
        {
            get { return settingsData.ConsoleSeverity; }
        }

        public static Boolean XmlAuthorization
        {
            get { return settingsData.XmlAuthorization; }
        }

        /// <summary>
        /// Null until Load has run.
        /// </summary>
        public static XmlReaderSettings XmlReaderSettings
        {
            get { return xmlReaderSettings; }
        }

        public static string AssemblyRelativePath
        {
            get { return settingsData.AssemblyRelativePath; }
        }

        public static string MediaClientSettingsFile
        {
            get { return settingsData.MediaClientSettingsFile; }
        }

        public static bool ClientMode
        {
            get { return settingsData.ClientMode; }
        }

        public static string Class
        {
            get { return settingsData.Class; }
        }

        public static string Id
        {
            get { return settingsData.Id; }
        }

        public static string IpAddresses
        {
            get { return settingsData.IpAddresses; }
        }

        public static bool FullScreen
        {
            get { return settingsData.FullScreen; }
        }

        public static int ScreenId
        {
            get { return settingsData.ScreenId; }
        }

        public static void Load()
        {
            try
            {
                // The path is relative, so it resolves against the process's current working
                // directory.
                using (StreamReader sr = new StreamReader("settings.xml"))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SettingsData));
                    settingsData = (SettingsData) serializer.Deserialize(sr);
                }
            }
            catch
            {
                // Any exception lands here, whether the file is missing or the XML does not match
                // SettingsData. Save writes the defaults so the next run finds a file; if Save
                // itself throws, that exception leaves Load unwrapped.
                settingsData = new SettingsData();
                Save();
            }

            try
            {
                //Init Xml Reader
                xmlReaderSettings = new XmlReaderSettings { ValidationType = ValidationType.Schema };

                // If schema file does not exist, create a placeholder
                if (!File.Exists("schema.xsd"))
                {
                    // Only a missing file is created; an existing schema.xsd is left untouched.
                    using (StreamWriter sw = File.CreateText("schema.xsd"))
                    {
                        sw.Write("Put hare the content of actual UIProtocol schema");

                    }
                }
                
            }
            catch (Exception ex)
            {
                // Only the message is carried over into the new exception, not the original
                // exception object.
                throw new LoadSettingsException(ex.Message);
            }
        }

        private static void Save()
        {
            // Overwrites any existing settings.xml.
            using (StreamWriter sw = new StreamWriter("settings.xml"))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(SettingsData));
                serializer.Serialize(sw, settingsData);
            }
        }
    }

    /// <summary>
    /// The field initializers act as defaults. XmlSerializer builds the object through the implicit
    /// parameterless constructor and fills only the elements present in the file, so a field
    /// missing from settings.xml keeps its value here.
    /// </summary>
    public class SettingsData
    {
        public int HttpServerPort = 4567;
        public int XmlServerPort = 5678;

        public String UIProtocolUIPMHost = "127.0.0.1";
        public String UIProtocolVersion = "1.0";
        public SeverityEnum LogSeverity = SeverityEnum.Debug;
        public SeverityEnum ConsoleSeverity = SeverityEnum.Debug;

        public Boolean XmlAuthorization = false;
        public string AssemblyRelativePath = "../clients/UiTv/";

        public string MediaClientSettingsFile = "mediaClientSettings.xml";

        public bool ClientMode = true;
        public string Class = "cz.brabevo.uip.client.wpf.desktop";
        public string Id = "1";
        public string IpAddresses = "127.0.0.1";
        public bool FullScreen = true;
        public int ScreenId = 0;
        
    }

    public class LoadSettingsException : Exception
    {
        public LoadSettingsException(String message)
            : base(message)
        {
        }
    }
}

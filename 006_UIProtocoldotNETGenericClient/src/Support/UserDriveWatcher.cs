/*
 * Watches Windows volume arrival and removal through WMI and raises an event with a user id when
 * an inserted drive holds an SGS/user.xml that names one. On arrival the SGS folder is created if
 * missing and the id is read from the file. The drive name and id are then kept, so removing that
 * same drive raises the disconnect event and clears them. Only one drive is remembered at a time,
 * so a later user drive replaces an earlier one.
 */
using System;
using System.IO;
using System.Xml;

using System.Management;

namespace UIProtocol.dotNET.GenericClient.Support
{
    /// <summary>
    /// This class reacts to WMI drive events and reports users whose drive carries a user file
    /// </summary>
    public class UserDriveWatcher
    {
        public delegate void UserDriveConnectedDelegate(string userId);

        public event UserDriveConnectedDelegate UserDriveConnected;

        public delegate void UserDriveDisconnectedDelegate(string userId);

        public event UserDriveDisconnectedDelegate UserDriveDisconnected;

        /// <summary>
        /// Drive of the last connected user. It is null or empty when none is tracked, so removals
        /// of other drives are ignored.
        /// </summary>
        private string _driveName;

        private string _id;

        /// <summary>
        /// Starts watching WMI volume arrival (event type 2) and removal (event type 3).
        /// </summary>
        public UserDriveWatcher()
        {
            Watch(2, WatcherConnected);
            Watch(3, WatcherDisconnected);
        }

        /// <summary>
        /// Each call starts its own ManagementEventWatcher, filtered on Win32_VolumeChangeEvent
        /// with the given EventType.
        /// </summary>
        private static void Watch(int eventType, EventArrivedEventHandler handler)
        {
            ManagementEventWatcher watcher = new ManagementEventWatcher(new WqlEventQuery(
                "SELECT * FROM Win32_VolumeChangeEvent WHERE EventType = " + eventType));
            watcher.EventArrived += handler;
            watcher.Start();
        }


        private void WatcherConnected(object sender, EventArrivedEventArgs e)
        {
            string driveName = e.NewEvent.Properties["driveName"].Value.ToString();
            // For drive name "E:" this gives "E:/SGS". Creating the folder can fail, e.g. on
            // read-only media, and such errors reach the outer catch.
            string connDir = string.Format("{0}/SGS", driveName);
            try
            {
                DirectoryInfo dir = System.IO.Directory.CreateDirectory(connDir);
                FileInfo[] userfileInfos = dir.GetFiles("user.xml");
                if (userfileInfos.Length > 0)
                {
                    try
                    {
                        XmlDocument document = new XmlDocument();
                        document.Load(userfileInfos[0].FullName);

                        //Read user data
                        XmlNode node = document.SelectSingleNode("user/property[@name=\"id\"]");
                        // A file without an "id" property raises nothing. A property lacking the
                        // value attribute throws into the inner catch, which only prints to the
                        // console.
                        if (node != null)
                        {
                            _id = node.Attributes["value"].Value;

                            _driveName = driveName;

                            //Inform subscribers that user is connected
                            if (UserDriveConnected != null)
                                UserDriveConnected(_id);
                        }

                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
            catch (Exception exception)
            {
                UiTv.Utils.Log.WriteException(exception);
            }

        }

        private void WatcherDisconnected(object sender, EventArrivedEventArgs e)
        {
            string driveName = e.NewEvent.Properties["driveName"].Value.ToString();

            if (driveName == _driveName)
            {
                //Inform subscribers that user is disconnected
                if (UserDriveDisconnected != null)
                    UserDriveDisconnected(_id);

                _id = string.Empty;
                _driveName = string.Empty;
            }


        }
    }
}

namespace UIProtocol.iOS.ClientCore.Managers
{
    /// <summary>
    /// Server endpoint; the defaults match those of SettingsData, and setters accept any value
    /// without checks.
    /// </summary>
    public class ServerProperties
    {
        private int _xmlPort = 5678;
        private int _httpPort = 4567;
        private string _address = "127.0.0.1";

        public int XmlPort
        {
            get
            {
                return this._xmlPort;
            }
            set
            {
                this._xmlPort = value;
            }
        }

        public int HttpPort
        {
            get
            {
                return this._httpPort;
            }
            set
            {
                this._httpPort = value;
            }
        }

        public string Address
        {
            get
            {
                return this._address;
            }
            set
            {
                this._address = value;
            }
        }
    }
}

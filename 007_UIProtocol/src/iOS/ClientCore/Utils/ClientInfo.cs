/*
 * Describes a client's screen width, height and DPI, its supported-elements string and its id,
 * fixed at construction.
 */
using UIProtocol.iOS.Client.Interfaces;

namespace UIProtocol.iOS.ClientCore.Utils
{
    public class ClientInfo : IClientInfo
    {
        private readonly int _screenWidth;
        private readonly int _screenHeight;
        private readonly int _screenDpi;
        private readonly string _supportedElements;
        private readonly string _id;

        public ClientInfo(int screenWidth, int screenHeight, int screenDpi, string supportedElements, string id)
        {
            // Assignments run in a different order from the parameters, but each value goes to its
            // matching field, with no range or null checks.
            this._screenWidth = screenWidth;
            this._supportedElements = supportedElements;
            this._screenDpi = screenDpi;
            this._screenHeight = screenHeight;
            this._id = id;
        }
        #region IClientInfo Members

        public int ScreenWidth
        {
            get { return this._screenWidth; }
        }

        public int ScreenHeight
        {
            get { return this._screenHeight; }
        }

        public int ScreenDPI
        {
            get { return this._screenDpi; }
        }

        public string SupportedElements
        {
            get { return this._supportedElements; }
        }

        public string Id
        {
            get { return this._id; }
        }

        #endregion
    }
}

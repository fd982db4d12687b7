using garrovex.UCH.UIProtocolUIPM.UIProtocolServer;

namespace UIProtocol
{
    using System;
    using System.Globalization;
    using global::UIProtocolServer.Utils;

    /// <summary>
    /// This class represents the main entry point of the UIProtocol Server
    /// </summary>
    public class UIProtocolServer
    {
        private UIPMStatus _uipmStatus;
        private global::WelneTec.TelnoVan.TelnoVan.TelnoVan _telnoVan;
        private global::UIProtocolServer.UIProtocolServer.Gal _gal;
        private HttpServer _httpServer;
        private XmlServer _xmlServer;

        public UIProtocolServer()
        {
            _telnoVan = null;
        }

        /// <summary>
        /// Gets the General Abstraction Layer
        /// </summary>
        public global::UIProtocolServer.UIProtocolServer.Gal Gal
        {
            get { return _gal; }
        }

        /// <summary>
        /// Gets the User Interface Generator
        /// </summary>
        public global::WelneTec.TelnoVan.TelnoVan.TelnoVan TelnoVan
        {
            get { return _telnoVan; }
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        public void Start()
        {
            // Settings are loaded outside the try block. If loading fails, nothing is logged, Stop
            // is not called, and the exception leaves Start directly.
            global::UIProtocolServer.UIProtocolServer.Settings.Load();

            try
            {
                // Start service:
                _uipmStatus = UIPMStatus.Starting;

                // Load log settings:
                Log.Open();

                // The XmlServer has to exist first because the Gal constructor takes it. It is
                // linked back to the Gal only once the Gal has been built.
                _xmlServer = new XmlServer();

                // Start the GAL:
                _gal = new global::UIProtocolServer.UIProtocolServer.Gal(_xmlServer, this);

                _httpServer = new HttpServer();
                
                _xmlServer.SetGalClient(_gal);

                // Update states:
                Log.Write(SeverityEnum.Fatal, "UIPS successfully started");
                _uipmStatus = UIPMStatus.Started;
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.Fatal, "UIProtocolUIPM", "Start", string.Format(CultureInfo.CurrentCulture, "UIPS start error: {0}", ex.Message));

                // Stop null-checks every component, so it can clean up after a partial start. The
                // bare throw then rethrows the original exception with its stack trace.
                this.Stop();
                throw;
            }
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public void Stop()
        {
            // Cache.Close and Log.Close always run, even when no component was created.
            _uipmStatus = UIPMStatus.Stopped;

            if (_gal != null)
                _gal.Dispose();

            if (_httpServer != null) 
                _httpServer.Dispose();

            if (_xmlServer != null) 
                _xmlServer.Dispose();

            Cache.Close();
            Log.Close();
        }

        /// <summary>
        /// Gets the UIPM status.
        /// </summary>
        /// <value>The UIPM status.</value>
        public UIPMStatus UipmStatus
        {
            get{return _uipmStatus;}
        }

        /// <summary>
        /// Assigns user interface generator to UIPSServer
        /// </summary>
        /// <param name="telnoVan"></param>
        public void AssignTelnoVan(global::WelneTec.TelnoVan.TelnoVan.TelnoVan telnoVan)
        {
            // This stays null until assigned. Main assigns it after Start, because the generator
            // needs the applications loaded by the Gal.
            _telnoVan = telnoVan;
        }
    }

    public class ManagerStartException : Exception
    {
        public ManagerStartException(string message) : base(message)
        {
        }
    }
}

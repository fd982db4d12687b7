using System;
using System.Globalization;
using System.Net.Sockets;
using EventProtocolCommunicator;
using UIProtocol.Client;
using UIProtocol.iOS.ClientCore.Utils;
using UIProtocol.UiClientCore.Managers;
using UIProtocol.UiClientCore.Renderer;

namespace UIProtocol.UiClientCore.Communication
{
    /// <summary>
    /// The connection to the UIProtocol server: opens it on the XML port, logs the client in
    /// with its ClientInfo and asks for interfaces; Dispose closes it.
    /// </summary>
    public class UIProtocolServerCommManager : IDisposable
    {
        private readonly ClientManager _clientManager;
        private readonly Socket _socket;
        private readonly UIProtocolServerClient _uIProtocolServerClient;

        public UIProtocolServerCommManager(ClientManager clientManager, string clientClass, string destination, string user)
        {
            _clientManager = clientManager;
            _socket = new TcpClient(destination, clientManager.ServerProperties.XmlPort).Client;
            _uIProtocolServerClient = new UIProtocolServerClient(clientManager, _socket);

            ClientInfo clientInfo = clientManager.ClientInfo;
            UIPEvent connect = new UIPEvent("public.connection.connect");
            connect.AddProperty("client.class", clientClass);
            connect.AddProperty("id", clientInfo.Id);
            connect.AddProperty("user.username", user);
            connect.AddProperty("device.screen.width", clientInfo.ScreenWidth.ToString(CultureInfo.InvariantCulture));
            connect.AddProperty("device.screen.height", clientInfo.ScreenHeight.ToString(CultureInfo.InvariantCulture));
            connect.AddProperty("device.screen.dpi", clientInfo.ScreenDPI.ToString(CultureInfo.InvariantCulture));
            connect.AddProperty("protocol.elements", clientInfo.SupportedElements);
            _uIProtocolServerClient.SendTextResponse(connect.GetConcreteContent());
        }

        public UIProtocolServerClient UIProtocolServerClient
        {
            get { return _uIProtocolServerClient; }
        }

        public Interface InterfaceRequest(string interfaceClass, bool async)
        {
            return InterfaceRequest(interfaceClass, async, null);
        }

        /// <summary>
        /// A synchronous request returns the interface already held without asking again, or
        /// waits for the server's reply; null when none came. An asynchronous one always asks and
        /// returns what is held now.
        /// </summary>
        public Interface InterfaceRequest(string interfaceClass, bool async, IPosition position)
        {
            if (async || !_clientManager.InterfaceManager.Interfaces.Contains(interfaceClass))
            {
                _uIProtocolServerClient.InterfaceRequest(interfaceClass, async, position);
            }
            return (Interface)_clientManager.InterfaceManager.Interfaces[interfaceClass];
        }

        public void Dispose()
        {
            _socket.Close();
        }
    }
}

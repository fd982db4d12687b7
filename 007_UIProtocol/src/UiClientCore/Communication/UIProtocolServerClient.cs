using System;
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using EventProtocolCommunicator;
using UIProtocol.Client;
using UIProtocol.UiClientCore.Managers;
using UiTv.Utils;

namespace UIProtocol.UiClientCore.Communication
{
    /// <summary>
    /// Sends zero-terminated UTF-8 documents to the server and receives its documents on a thread
    /// of its own, handing models, interfaces and events to the client manager's parts.
    /// </summary>
    public class UIProtocolServerClient
    {
        private readonly ClientManager _clientManager;
        private readonly StateObject _state = new StateObject();
        private readonly Decoder _decoder = Encoding.UTF8.GetDecoder();
        private readonly Thread _receiveThread;
        private readonly object _sendLock = new object();
        /// <summary>
        /// Counts the public.error models received, so a waiting request ends on the server's
        /// error reply.
        /// </summary>
        private volatile int _errors;

        public UIProtocolServerClient(ClientManager clientManager, Socket socket)
        {
            _clientManager = clientManager;
            _state.WorkSocket = socket;
            _receiveThread = new Thread(Receive) { IsBackground = true, Name = "UIProtocol receive" };
            _receiveThread.Start();
        }

        /// <summary>
        /// Asks for the model and returns once the model manager holds it.
        /// </summary>
        public void ModelRequest(string id)
        {
            UIPEvent request = new UIPEvent("public.request.model");
            request.AddProperty("id", id);
            SendTextResponse(request.GetConcreteContent());
            WaitFor(() => _clientManager.ModelManager.Contains(id));
        }

        /// <summary>
        /// Asks for the interface, with the position's width and height as the space available;
        /// unless async, returns once the interface manager holds it.
        /// </summary>
        public void InterfaceRequest(string interfaceClass, bool async, IPosition position = null)
        {
            UIPEvent request = new UIPEvent("public.request.interface");
            request.AddProperty("class", interfaceClass);
            if (position != null)
            {
                AddSize(request, "widthAvailable", position, "width");
                AddSize(request, "heightAvailable", position, "height");
            }
            SendTextResponse(request.GetConcreteContent());
            if (!async)
            {
                WaitFor(() => _clientManager.InterfaceManager.Interfaces.Contains(interfaceClass));
            }
        }

        /// <summary>
        /// The server reads the available size as an integer.
        /// </summary>
        private static void AddSize(UIPEvent request, string name, IPosition position, string positionName)
        {
            UiTv.Renderer.Property property = (UiTv.Renderer.Property)position.Properties[positionName];
            double size;
            if (property != null && property.Value != null &&
                double.TryParse(property.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out size))
            {
                request.AddProperty(name, ((int)size).ToString(CultureInfo.InvariantCulture));
            }
        }

        public void SendTextResponse(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text + "\0");
            lock (_sendLock)
            {
                _state.WorkSocket.Send(bytes);
            }
        }

        /// <summary>
        /// Waits up to 5 s, as InterfaceManager.Render does, until the reply is held or an error
        /// came. On the receiving thread (a request made while a received document is handled)
        /// it goes on receiving and handling in the meantime.
        /// </summary>
        private void WaitFor(Func<bool> held)
        {
            int errors = _errors;
            DateTime deadline = DateTime.Now.AddSeconds(5);
            while (!held() && errors == _errors && DateTime.Now < deadline)
            {
                if (Thread.CurrentThread != _receiveThread)
                {
                    Thread.Sleep(100);
                }
                else if (!HandleNext() && _state.WorkSocket.Poll(100000, SelectMode.SelectRead) && !Read())
                {
                    return;
                }
            }
        }

        private void Receive()
        {
            try
            {
                do
                {
                    while (HandleNext())
                    {
                    }
                } while (Read());
                Log.Write(SeverityEnum.Notice, "The server closed the connection");
            }
            catch (Exception e)
            {
                Log.Write(SeverityEnum.Notice, string.Format("The connection to the server ended: {0}", e.Message));
            }
        }

        /// <summary>
        /// Reads what arrived into the text held; false when the server closed the connection.
        /// </summary>
        private bool Read()
        {
            int count = _state.WorkSocket.Receive(_state.Buffer);
            if (count == 0) return false;
            char[] chars = new char[_decoder.GetCharCount(_state.Buffer, 0, count)];
            _decoder.GetChars(_state.Buffer, 0, count, chars, 0);
            _state.Sb.Append(chars);
            return true;
        }

        /// <summary>
        /// Takes the first complete document out of the text held and handles it; false when no
        /// document is complete.
        /// </summary>
        private bool HandleNext()
        {
            string text = _state.Sb.ToString();
            int end = text.IndexOf('\0');
            if (end < 0) return false;
            _state.Sb.Remove(0, end + 1);
            if (end == 0) return true;
            try
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(text.Substring(0, end));
                XmlElement root = document.DocumentElement;
                if (root["models"] != null)
                {
                    _clientManager.ModelManager.UpdateModel(root);
                    if (root.SelectSingleNode("models/model[@id='public.error']") != null) _errors++;
                }
                if (root["interfaces"] != null) _clientManager.InterfaceManager.AddInterface(root);
                if (root["events"] != null) _clientManager.EventReceived(root);
            }
            catch (Exception e)
            {
                Log.WriteException(e);
            }
            return true;
        }
    }
}

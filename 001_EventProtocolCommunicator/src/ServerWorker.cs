using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Xml;

namespace EventProtocolCommunicator
{
    /// <summary>
    /// Serves one accepted connection: reads until the text ends with a terminator, answers each
    /// complete message in it, then closes the socket.
    /// </summary>
    class ServerWorker
    {
        #region private fields

        private readonly Socket _socket;
        private readonly EventProtocolServer _server;

        #endregion private fields

        #region methodes

        public ServerWorker(Socket socket, EventProtocolServer server)
        {
            _server = server;
            _socket = socket;
        }

        public void Receive()
        {
            string request = "";

            var requestBytes = new Byte[32768];
            // The decoder keeps a character that is split between two receives whole.
            Decoder decoder = Encoding.UTF8.GetDecoder();
            var requestChars = new char[32768];
            int bytesReceived = _socket.Receive(requestBytes, 0, 32768, SocketFlags.None);
            if(bytesReceived == 0)
            {
                return;
            }

            request = request + new string(requestChars, 0, decoder.GetChars(requestBytes, 0, bytesReceived, requestChars, 0));
            // A request longer than 32768 bytes or split across packets arrives in several parts:
            // receiving goes on until the text ends with the terminator or the peer closes.
            while (bytesReceived != 0 && !request.EndsWith("\0", StringComparison.Ordinal))
            {
                bytesReceived = _socket.Receive(requestBytes, 0, 32768, SocketFlags.None);
                request = request + new string(requestChars, 0, decoder.GetChars(requestBytes, 0, bytesReceived, requestChars, 0));
            }
            // Without a trailing terminator nothing is parsed and the connection is just closed.
            if (request[request.Length-1].ToString(CultureInfo.InvariantCulture) == "\0")
            {
                while (request != "")
                {
                    int index = request.IndexOf('\0');
                    string received = request;
                    // Cuts off the first message; the remainder after the terminator is kept in
                    // received for the next round.
                    request = request.Substring(0, index);
                    //load settings to avoid XmlEntityResolvingAttacks

                    if (request != "")
                    {
                        var settings = new XmlReaderSettings();
                        settings.ValidationType = ValidationType.Schema;

                        //setup xml
                        using (var reader = XmlReader.Create(new StringReader(request), settings))
                        {
                            try
                            {

                                var document = new XmlDocument();
                                document.Load(reader);

                                string response = ParseXmlRequest(document);
                                // The reply ends with the terminator the client waits for.
                                response += "\0";
                                //write text
                                byte[] buffer = Encoding.UTF8.GetBytes(response);
                                _socket.Send(buffer);

                                // Moves on to any further messages from the same buffer, e.g.
                                // "a\0b\0" answers "a" and then "b".
                                request = received.Substring(index + 1);
                            }
                            catch (XmlException)
                            {
                                // A malformed or invalid message drops the rest of the buffer and
                                // ends the loop.
                                request = "";
                                continue;
                            }
                            catch (System.Xml.Schema.XmlSchemaValidationException)
                            {
                                request = "";
                                continue;
                            }
                            // A well-formed document that is no event (no events/event element, a
                            // property without a name, a repeated name) is dropped the same way.
                            catch (NullReferenceException)
                            {
                                request = "";
                                continue;
                            }
                            catch (ArgumentException)
                            {
                                request = "";
                                continue;
                            }
                        }
                    }

                }
            }
            _socket.Close();
        }

        /// <summary>
        /// Builds an event from the document root and returns the manager's reply text.
        /// </summary>
        private string ParseXmlRequest(XmlDocument document)
        {
            UIPEvent uipEvent = new UIPEvent(document.DocumentElement);
            return _server.EventManager.HandleEvent(uipEvent);
        }

        #endregion methodes
    }
}

/*
 * Serves one XML protocol connection on its own thread. Receive first checks that the Gal
 * reference is set and that the UIPM has started. It then collects the incoming text and splits it
 * into messages at NUL characters. Each message is loaded into an XmlDocument and handed to
 * ParseXmlRequest, which passes event commands to the Gal. The response methods serialize a
 * Command as indented XML and send it through SendTextResponse, which ends every message with a
 * NUL byte. When the connection ends, the client and its thread remove themselves from the
 * server's lists, and the Gal is told about the disconnect.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using garrovex.UCH.UIProtocolUIPM.Exceptions;
using UIProtocolServer.Core.Interfaces;
using UIProtocolServer.Core;
using UIProtocolServer.Utils;
using UIProtocolServer.UIProtocolServer;
using garrovex.BRABEVO.Consts;

namespace garrovex.UCH.UIProtocolUIPM.UIProtocolServer
{
    public class XmlClient:IUIPClient
    {
        private readonly XmlServer server;
        private readonly Socket socket;
        /// <summary>
        /// Reused for every outgoing message. SendTextResponse locks this buffer, so messages sent
        /// from different threads do not interleave on the socket.
        /// </summary>
        private readonly byte[] sendBuffer;
        private readonly string remoteAddress;
        private ClientInfo clientInfo;

        public ClientInfo ClientInfo
        {
            get { return clientInfo; }
            set { clientInfo = value; }
        }
        public Socket Socket { get { return socket; } }
        public string RemoteAddress { get { return remoteAddress; } }

        public XmlClient(XmlServer server, Socket socket)
        {
            this.server = server;
            this.socket = socket;
            sendBuffer = new byte[Consts.XmlClientBufferSize];

            remoteAddress = socket.RemoteEndPoint.ToString();

            clientInfo = null;
        }

        /// <summary>
        /// Returns only the host part of the remote endpoint, or null when the endpoint is not an
        /// IP endpoint.
        /// </summary>
        public string IPAddress
        {
            get
            {
                if (socket.RemoteEndPoint is System.Net.IPEndPoint)
                {
                    System.Net.IPEndPoint endPoint = (System.Net.IPEndPoint)socket.RemoteEndPoint;
                    return endPoint.Address.ToString();
                }
                else return null;
            }
        }

        /// <summary>
        /// If the UIPM is missing or not started, the client gets an error response and the
        /// connection is closed without a disconnect notice to the Gal. Socket and other errors
        /// notify the Gal when it is set. Every path ends with the list cleanup and the socket
        /// close.
        /// </summary>
        public void Receive()
        {
            try
            {
                #region UIPM check existence
                if (server.Gal_reference != null)
                {
                    if (server.Gal_reference.UIPM.UipmStatus != UIProtocol.UIPMStatus.Started)
                        throw new UIPMException(string.Format("UIPM is not initialized. Currently is: {0}", server.Gal_reference.UIPM.UipmStatus));
                }
                else
                    throw new UIPMException(string.Format("UIPM is not initialized. No GAL Reffernce"));
                #endregion


                // Holds received text that is not yet complete, plus any remainder carried over
                // between messages.
                string unfinishedMessage = "";

                while (true)
                {
                    // Nacitani prichozi zpravy od klienta, kopirovani do textoveho retezce
                    byte[] buffer = new byte[Consts.XmlClientBufferSize];
                    int readBytesCount = socket.Receive(buffer, 0, Consts.XmlClientBufferSize, SocketFlags.None);

                    if (readBytesCount == 0)
                    {
                        Log.Write(SeverityEnum.Error, "XmlClient", "Receive", string.Format("Xml Client {0} closed the socket", remoteAddress));
                        server.Gal_reference.ClientDisconnected(this);
                        break;
                    }

                    Log.Write(SeverityEnum.Debug, "XmlClient", "Receive", string.Format("Xml Server received {0} bytes from {1}", readBytesCount, remoteAddress));

                    // Each chunk is decoded separately and added to the pending text. Because
                    // readBytesCount is positive here, the pending text is never empty at the
                    // check below.
                    unfinishedMessage = unfinishedMessage + Encoding.UTF8.GetString(buffer, 0, readBytesCount);

                    // Text is processed only when the latest chunk ends with a NUL. Otherwise the
                    // loop waits for more data. For example, reads of "<a/>\0<b" and then "/>\0"
                    // give "<a/>\0<b/>\0", which is handled as "<a/>" and then "<b/>".
                    if (unfinishedMessage[unfinishedMessage.Length - 1].ToString(CultureInfo.InvariantCulture) == "\0")
                    {
                        while (unfinishedMessage != "")
                        {
                            int removingIndex = unfinishedMessage.IndexOf("\0");
                            string restOfTheRequest = unfinishedMessage;

                            // The variable briefly holds only the current message. The full text
                            // is kept in restOfTheRequest so that the remainder can be taken after
                            // a successful parse.
                            unfinishedMessage = unfinishedMessage.Substring(0, removingIndex);

                            if (unfinishedMessage != "")
                            {

                                Log.Write(SeverityEnum.Verb, "XmlClient", "Receive", string.Format("Received text: {0}", unfinishedMessage));


                                XmlReader xmlReader = XmlReader.Create(new StringReader(unfinishedMessage),
                                    Settings.XmlReaderSettings);

                                try
                                {
                                    XmlDocument document = new XmlDocument();
                                    document.Load(xmlReader);

                                    ParseXmlRequest(document);

                                    // Only reached when parsing and handling succeed. The text
                                    // after this message's NUL becomes the pending text for the
                                    // next pass.
                                    unfinishedMessage = restOfTheRequest.Substring(removingIndex + 1);

                                    if (unfinishedMessage != "")
                                    {
                                    }
                                }
                                catch (System.Xml.XmlException xmlException)
                                {
                                    Log.Write(SeverityEnum.Error, "XmlClient", "Receive", string.Format("{0},{1}", "XmlException", xmlException.Message));
                                    SendErrorResponse("XmlException", "Error", string.Format("Message:{0}, received text:{1} ", xmlException.Message, unfinishedMessage));
                                    // After a parse error the client gets an error response, and
                                    // the rest of the buffered text is dropped along with the bad
                                    // message.
                                    unfinishedMessage = "";
                                }
                                catch (System.Xml.Schema.XmlSchemaValidationException schemaValidationException)
                                {
                                    Log.Write(SeverityEnum.Error, "XmlClient", "Receive", string.Format("{0},{1}", "error.XmlSchemaValidation", schemaValidationException.Message));
                                    SendErrorResponse("error.XmlSchemaValidation", "Error", schemaValidationException.Message);
                                    unfinishedMessage = "";
                                }

                            }
                        }
                    }
                }
            }
            catch (UIPMException ex)
            {
                // An error response is sent here, so the client hears why before its socket is
                // closed below.
                SendErrorResponse("error.server.notRaady", "Error", ex.Message);
                Log.Write(SeverityEnum.Error, "XmlClient", "Receive", string.Format("{0},{1}", "UIPM on XMLClient: ", ex.Message));

            }
            catch (SocketException ex)
            {
                Log.Write(SeverityEnum.Error, "XmlClient", "Receive", string.Format("{0},{1}", "Socket exception on XMLClient: ", ex.Message));


                if (server.Gal_reference != null)
                    server.Gal_reference.ClientDisconnected(this);
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.Error, "XmlClient", "Receive", string.Format("{0},{1}", "Exception on XMLClient: ", ex.Message));

                if (server.Gal_reference != null)
                    server.Gal_reference.ClientDisconnected(this);
            }

            // The Clients and Threads lists are locked one after the other while this client and
            // its thread remove themselves.
            lock (server.Clients)
            {
                server.Clients.Remove(this);
            }

            lock (server.Threads)
            {
                server.Threads.Remove(Thread.CurrentThread);
            }

            // The socket may already be shut down by the server's Dispose, so errors from closing
            // it are ignored.
            try
            {
                socket.Shutdown(SocketShutdown.Both);
                socket.Close();

                Log.Write(SeverityEnum.Debug, "Thread stopped");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the count reported by the socket. The log line shows the requested size.
        /// </summary>
        public int Send(byte[] buffer, int offset, int size)
        {
            int sentBytes = socket.Send(buffer, offset, size, SocketFlags.None);
            Log.Write(SeverityEnum.Debug, "XmlClient", "Send", string.Format("Xml Server sent {0} bytes to {1}", size, remoteAddress));
            return sentBytes;
        }

        #region Xml request handler

        /// <summary>
        /// Only Event commands are handled; other command types are ignored. The command is
        /// disposed after handling.
        /// </summary>
        private void ParseXmlRequest(XmlDocument document)
        {
            Command command = new Command(document.DocumentElement);
            CommandType commandType = command.Type;
            switch (commandType)
            {
                case CommandType.Event:
                    // Polls every 100 ms until the Gal reference is set, blocking this client's
                    // receive thread until then.
                    while (server.Gal_reference == null)
                    {
                        Thread.Sleep(100);
                    }

                    server.Gal_reference.HandleEvent(command, this);
                    break;
                default:
                    break;
            }

            command.Dispose();
        }
        #endregion


        #region Resources generator/sender

        /// <summary>
        /// Errors while serializing or sending are logged and not passed to the caller.
        /// </summary>
        public void SendResponse(Command command)
        {
            try
            {
                StringBuilder buffer = new StringBuilder();
                XmlTextWriter xtw = new XmlTextWriter(new StringWriter(buffer));
                xtw.Formatting = Formatting.Indented;

                command.WriteXmlTo(xtw);
                string data = buffer.ToString();

                int sendBytes = SendTextResponse(data);
                Log.Write(SeverityEnum.Debug, string.Format("Xml Server sent {0} bytes to {1}", sendBytes, remoteAddress));
                Log.Write(SeverityEnum.Verb, "XmlClient", "SendResponse", data);
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.Error, "XmlClient", "SendResponse", ex.Message);
            }
        }

        public void SendErrorResponse(string eventValue, string severity, string description)
        {
            try
            {
                StringBuilder buffer = new StringBuilder();
                XmlTextWriter xtw = new XmlTextWriter(new StringWriter(buffer));
                xtw.Formatting = Formatting.Indented;

                // Builds the error event from the event name, severity and description before
                // serializing it like any other response.
                Command command = new Command(eventValue, severity, description);
                command.WriteXmlTo(xtw);


                string data = buffer.ToString();

                int sendBytes = SendTextResponse(data);
                command.Dispose();
                Log.Write(SeverityEnum.Debug, string.Format("Xml Server sent {0} bytes to {1}", sendBytes, remoteAddress));
                Log.Write(SeverityEnum.Verb, "XmlClient", "SendResponse", data);

            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.Error, "XmlClient", "SendErrorResponse", ex.Message);
            }
        }

        public void SendSimpleResponse(string eventValue)
        {
            try
            {
                StringBuilder buffer = new StringBuilder();
                XmlTextWriter xtw = new XmlTextWriter(new StringWriter(buffer));
                xtw.Formatting = Formatting.Indented;

                Command command = new Command(eventValue);
                command.WriteXmlTo(xtw);

                string data = buffer.ToString();

                SendTextResponse(data);
                command.Dispose();
                Log.Write(SeverityEnum.Debug, string.Format("Xml Server sent {0} bytes to {1}", 0, remoteAddress));

            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.Error, "XmlClient", "SendSimpleResponse", ex.Message);
            }
        }

        /// <summary>
        /// Encodes the text as UTF-8 and sends it in pieces of at most 32767 bytes, with a NUL
        /// terminator after the last byte. For example, 40000 ASCII characters go out as 29490
        /// bytes, then 10510 bytes plus the NUL. The method returns the encoded length without the
        /// terminator, whether or not the sends succeed. Empty text sends nothing at all.
        /// </summary>
        public int SendTextResponse(string text)
        {
            lock (sendBuffer)
            {
                int length = Encoding.UTF8.GetByteCount(text);
                int offset = 0;
                int charOffset = 0;

                try
                {
                    while (offset < length)
                    {
                        int bytesCount = Encoding.UTF8.GetByteCount(text) - offset;
                        int charCount = text.Length - charOffset;

                        // When more than 32767 bytes remain, the piece starts at 29490 characters
                        // and is halved until its encoding fits. This allows for characters that
                        // take several UTF-8 bytes.
                        if (bytesCount > 32767)
                        {
                            charCount = Math.Min(29490, charCount);
                            while (Encoding.UTF8.GetByteCount(text.Substring(charOffset, charCount)) > 32767)
                            {
                                charCount /= 2;
                            }
                        }

                        // The piece, and the NUL byte added after the last piece, must fit in
                        // sendBuffer, or this call throws and the remaining text is not sent.
                        int bytes = Encoding.UTF8.GetBytes(text, charOffset, charCount, sendBuffer, 0);

                        charOffset += charCount;
                        offset += bytes;

                        // The NUL byte goes only after the final piece. It marks the end of the
                        // message for the receiving side, in the same way that Receive splits
                        // incoming messages.
                        if (offset >= length)
                        {
                            sendBuffer[bytes] = 0;
                            bytes++;
                            offset++;
                        }

                        socket.Send(sendBuffer, 0, bytes, SocketFlags.None);
                        Log.Write(SeverityEnum.Debug, string.Format("Xml Server sent {0} bytes to {1}", length, remoteAddress));
                        Log.Write(SeverityEnum.Verb, "XmlClient", "SendTextResponse", text);
                    }
                }
                catch (Exception e)
                {
                    Log.Write(SeverityEnum.Error, "XmlClient", "SendTextResponse", e.Message);
                }

                return length;
            }
        }
        #endregion
    }
}

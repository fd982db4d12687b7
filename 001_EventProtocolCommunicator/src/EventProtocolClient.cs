/*
 * Sends a UIPEvent as NUL-terminated UTF-8 XML over a new TCP connection and returns the reply,
 * parsed into a UIPEvent. Replies are cached for the whole process by the request's content hash,
 * so a repeated request is answered from memory. Received text accumulates until it ends with a
 * NUL, and then the text before the first NUL is parsed. If parsing fails, the buffer is discarded
 * and receiving goes on. Null is returned when connecting fails or the peer closes first.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;

namespace EventProtocolCommunicator
{
    public class EventProtocolClient
    {
        #region private fields

        //contains all previous request-responses
        private static readonly Hashtable Cache = new Hashtable();

        private Socket _socket;
        private readonly IPEndPoint _remoteEp;

        #endregion private fields

        #region methodes

        /// <summary>
        /// IPAddress.Parse takes only a literal address and throws FormatException otherwise; no
        /// connection is made until SendEvent.
        /// </summary>
        public EventProtocolClient(string destination, int port)
        {
            //setup TCP
            IPAddress remoteip = IPAddress.Parse(destination);
            _remoteEp = new IPEndPoint(remoteip, port);
        }

        public UIPEvent SendEvent(UIPEvent uipEvent)
        {

            // Because Cache is static, requests with equal content share one stored reply across
            // all instances, and no connection is opened.
            if (Cache.ContainsKey(uipEvent.GetContentHash()))
            {
                return (UIPEvent)Cache[uipEvent.GetContentHash()];
            }
            try
            {
                // Each uncached call connects a new socket, which is closed after its reply is
                // parsed, so one instance can send several requests.
                _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // A connect failure is caught below; it prints the message and returns null, and
                // nothing is cached.
                _socket.Connect(_remoteEp);
            }
            catch(SocketException e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
            
            string responseContent = "";

            string xmlRequest = uipEvent.GetConcreteContent();
            // The NUL marks the end of a message on the wire; the receiving side reads until it
            // sees one and replies the same way.
            xmlRequest += '\0';
            //write text
            byte[] buffer = Encoding.UTF8.GetBytes(xmlRequest);
            _socket.Send(buffer);

            // The decoder keeps a character that is split between two receives whole.
            Decoder decoder = Encoding.UTF8.GetDecoder();
            // The buffer is reused for every receive, and only the count that GetChars reports is
            // appended.
            var responseChars = new char[32768];
            while (true)
            {
                var responseBytes = new byte[32768];
                int bytesReceived = _socket.Receive(responseBytes, 0, 32768, SocketFlags.None);
                // Zero bytes means the peer has closed the connection, so the loop ends and null
                // is returned.
                if (bytesReceived == 0)
                {
                    break;
                }

                responseContent = responseContent + new string(responseChars, 0, decoder.GetChars(responseBytes, 0, bytesReceived, responseChars, 0));
                // Parsing waits until the accumulated text ends with NUL, so a reply split over
                // several receives is appended until then.
                if (responseContent[responseContent.Length - 1].ToString(CultureInfo.InvariantCulture) == "\0")
                {
                    while (responseContent != "")
                    {

                        int index = responseContent.IndexOf('\0');
                        // Keeps the text before the first NUL and drops the rest: for "<a/>\0" the
                        // index is 4 and the text becomes "<a/>".
                        responseContent = responseContent.Substring(0, index);

                        // An empty message, such as a lone NUL, leaves the inner loop at once and
                        // receiving resumes.
                        if (responseContent != "")
                        {
                            //load settings to avoid XmlEntityResolvingAttacks
                            var settings = new XmlReaderSettings();
                            settings.ValidationType = ValidationType.Schema;

                            //setup xml
                            using (var reader = XmlReader.Create(new StringReader(responseContent), settings))
                            {
                                XmlDocument document = null;
                                try
                                {

                                    document = new XmlDocument();
                                    document.Load(reader);
                                    // Closes this call's connection once a full document has
                                    // loaded.
                                    _socket.Close();
                                    return ParseXmlRequest(uipEvent, document);
                                }
                                catch (XmlException e)
                                {
                                    // Clearing the buffer ends the inner loop, so a malformed or
                                    // invalid reply is dropped and the outer loop waits for more
                                    // data.
                                    responseContent = "";
                                    Console.WriteLine(e.Message);
                                    continue;
                                }
                                catch(System.Xml.Schema.XmlSchemaValidationException e)
                                {
                                    responseContent = "";
                                    Console.WriteLine(e.Message);
                                    continue;
                                }
                            }
                        }

                    }
                }
            }

            // Reached when the peer closes before a parseable reply arrives.
            return null;
        }

        #endregion methodes

        /// <summary>
        /// Builds the response from the document root and caches it under the request's hash. The
        /// ContainsKey check keeps Hashtable.Add from throwing when that hash is already stored.
        /// </summary>
        private UIPEvent ParseXmlRequest(UIPEvent request, XmlDocument document)
        {
            UIPEvent response = new UIPEvent(document.DocumentElement);
            string requestHash = request.GetContentHash();
            if (!Cache.ContainsKey(requestHash))
            {
                Cache.Add(requestHash, response);
            }
            return response;
        }
    }
}

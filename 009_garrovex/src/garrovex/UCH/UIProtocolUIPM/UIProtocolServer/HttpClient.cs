/*
 * Serves one HTTP connection on its own thread. Receive reads the socket until the peer closes it
 * or an error occurs. It treats every chunk it reads as one complete request. ParseHttpRequest
 * extracts the method, the decoded path and its extension. SendResponse loads the file for GET
 * requests whose path passes the relative-path check; every other case gets a small HTML error
 * page. SendResponseBytes writes the header and the first part of the body with one Send, then
 * streams the rest of the file in full-buffer chunks. Afterwards Receive removes the client and
 * its thread from the server's shared lists.
 */
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using System.IO;
using System.Threading;
using System.Web;
using UIProtocolServer.Utils;
using garrovex.BRABEVO.Consts;

namespace garrovex.UCH.UIProtocolUIPM.UIProtocolServer
{
    public class HttpClient
    {
        private readonly HttpServer server;
        private readonly Socket socket;
        private readonly string remoteAddress;
        public Socket Socket { get { return socket; } }

        public HttpClient(HttpServer server, Socket socket)
        {
            this.server = server;
            this.socket = socket;

            remoteAddress = socket.RemoteEndPoint.ToString();
        }

        /// <summary>
        /// Blocks on the socket in a loop. One request is parsed and answered for each chunk read.
        /// Socket and other exceptions end the loop without logging, and cleanup then runs the same
        /// way as after a normal close.
        /// </summary>
        public void Receive()
        {
            try
            {
                byte[] buffer = new byte[Consts.HttpClientBufferSize];
                while (true)
                {
                    int readBytesCount = socket.Receive(buffer, 0, Consts.HttpClientBufferSize, SocketFlags.None);
                    // A zero-byte read means the peer has closed its side of the connection.
                    if (readBytesCount == 0) { break; }

                    Log.Write(SeverityEnum.Debug, "HttpClient", "Receive", string.Format("Http Server received {0} bytes from {1}", readBytesCount, remoteAddress));

                    ParseHttpRequest(buffer, readBytesCount);
                }
            }
            catch (SocketException)
            {
            }
            catch (Exception)
            {
            }

            // The shared lists are locked one at a time while this client and its thread remove
            // themselves.
            lock (server.Clients)
            {
                server.Clients.Remove(this);
            }

            lock (server.Threads)
            {
                server.Threads.Remove(Thread.CurrentThread);
            }

            socket.Shutdown(SocketShutdown.Both);
            socket.Close();

            Log.Write(SeverityEnum.Debug, string.Format("Http Client {0} closed the socket", remoteAddress));
            Log.Write(SeverityEnum.Debug, "Thread stopped");
        }


        #region Http request handler

        /// <summary>
        /// Parses the request line byte by byte. For example, "GET /img/a.png HTTP/1.1" gives a
        /// method of "GET" from the bytes before the first space, an id of "img/a.png", and an
        /// extension of "png", taken from the bytes after the last dot before the terminating space
        /// or '?'. Any exception is logged, and no response is sent for that chunk.
        /// </summary>
        private void ParseHttpRequest(byte[] buffer, int receivedBytesCount)
        {
            try
            {
                int endOfStr = 0;
                int startOfStr = 0;
                int dotIndex = receivedBytesCount - 1;

                while (endOfStr < (receivedBytesCount - 1))
                {
                    if (buffer[endOfStr] == 0x20)
                        break;

                    endOfStr++;
                }
                string requestType = Encoding.UTF8.GetString(buffer, startOfStr, endOfStr - startOfStr);

                // Skips the space and the leading '/' that follow the method, so the id starts at
                // the first path character.
                endOfStr += 2;
                startOfStr = endOfStr;
                while (endOfStr < (receivedBytesCount - 1))
                {
                    if (buffer[endOfStr] == '.')
                    {
                        // Each later dot moves dotIndex, so "a.tar.gz" gives the extension "gz". A
                        // dot inside a directory name counts too when no later dot follows.
                        dotIndex = endOfStr + 1;
                    }
                    else if (buffer[endOfStr] == 0x20 || buffer[endOfStr] == '?')
                        break;

                    endOfStr++;
                }

                string id = Encoding.UTF8.GetString(buffer, startOfStr, endOfStr - startOfStr);
                id = HttpUtility.UrlDecode(id);

                // Without a dot, dotIndex keeps its starting value, which is at or past the end of
                // the id, and the extension is empty.
                string extension = dotIndex > endOfStr ? "" : Encoding.UTF8.GetString(buffer, dotIndex, endOfStr - dotIndex);

                SendResponse(id, extension, requestType);
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.Error, "HttpClient", "ParseHttpRequest", string.Format("Error while parsing http requst. Error meesage: {0}. Requst parametres: Buffer lenght {1}, received bytes {2} ",ex.Message, buffer.Length, receivedBytesCount));
            }

        }

        /// <summary>
        /// Only a GET request for a path that passes IsRelativeRequestPath and that Cache.LoadFile
        /// returns a stream for is answered with file content. Every other request receives the
        /// error page.
        /// </summary>
        private void SendResponse(string id, string extension, string method)
        {
            int readBytesCount = 0;
            StringBuilder responseHeader = new StringBuilder(Consts.HeaderMaxLength);

            if (method == "GET")
            {
                //load file
                FileStream fs = IsRelativeRequestPath(id) ? Cache.LoadFile(id) : null;

                if (fs != null)  // File has sucesfully loaded
                {
                    SendResponseBytes(true, extension, fs, responseHeader);
                }
                else
                {
                    SendResponseBytes(false, extension, fs, responseHeader);
                }

            }
            else
            {
                SendResponseBytes(false, extension, null, responseHeader);
            }

        }

        /// <summary>
        /// Rejects paths with invalid path characters, rooted paths, and any segment made only of
        /// two or more dots, once spaces are trimmed. For example, "a/../b" and "a/ ... /b" are
        /// refused, while "..a/b" and "./b" pass.
        /// </summary>
        private static bool IsRelativeRequestPath(string id)
        {
            if (id.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || Path.IsPathRooted(id))
                return false;

            foreach (string segment in id.Split('/', '\\'))
            {
                string trimmed = segment.Trim();
                if (trimmed.StartsWith("..", StringComparison.Ordinal) && trimmed.Trim('.', ' ').Length == 0)
                    return false;
            }
            return true;
        }
        #endregion



        #region Resources generator/sender

        /// <summary>
        /// Creates HTML code for HTTP response
        /// </summary>
        private static void CreateErrorMessage(string message, byte[] buffer, out int readBytesCount)
        {
            string pageBody =
            "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">\r\n" +
            "<html xmlns=\"http://www.w3.org/1999/xhtml\" xml:lang=\"cs\" lang=\"cs\">\r\n" +
            "<head>\r\n" +
            "<title>garrovex Manager</title>\r\n" +
            "<meta http-equiv=\"content-type\" content=\"text/html; charset=windows-1250\"  />\r\n" +
            "<meta http-equiv=\"content-language\" content=\"cs\" />\r\n" +
            "</head>\r\n" +
            "<body>\r\n" +
            message +
            "\r\n</body>\r\n</html>";

            // The page is encoded into the buffer starting at HeaderMaxLength, leaving the
            // reserved front area free for the header that SendResponseBytes places in front of it
            // later.
            readBytesCount = Encoding.UTF8.GetBytes(pageBody, 0, pageBody.Length, buffer, Consts.HeaderMaxLength);
        }

        /// <summary>
        /// Uses one buffer whose first HeaderMaxLength bytes hold the header, aligned to the right
        /// so that it ends exactly where the body starts. The header and the first body chunk
        /// therefore go out in a single Send.
        /// </summary>
        private void SendResponseBytes(bool noError, string extension, FileStream fs, StringBuilder responseHeader)
        {

            byte[] buffer = new byte[Consts.HttpClientBufferSize];
            long length = 0;
            int errorPageLength = 0;

            // Without a file the error page takes the place of the first file chunk.
            if (fs == null)
            {
                CreateErrorMessage("The requested file was not found.", buffer, out errorPageLength);
            }

            // Content-Length is the full file length, or the byte length of the error page.
            length = fs != null ? fs.Length : errorPageLength;

            // The status line is the same for the file and for the error page. The two differ only
            // in Content-Type and body.
            responseHeader.Append("HTTP/1.1 200 OK\r\n");
            responseHeader.Append("Server: UI Protocol Module (Win32)\r\n");
            responseHeader.Append("Accept-Ranges: bytes\r\n");
            responseHeader.Append("Content-Length: ");
            responseHeader.Append(length.ToString(CultureInfo.InvariantCulture));
            responseHeader.Append("\r\n");
            responseHeader.Append("Keep-Alive: timeout=5, max=100\r\n");
            responseHeader.Append("Connection: Keep-Alive\r\n");

            if (noError)
            {
                string contentType = extension;
                // The switch has only a default case, so every extension produces
                // application/octet-stream.
                switch (contentType)
                {
                    default:
                        contentType = "application/octet-stream";
                        break;
                }

                // Content Type
                responseHeader.Append("Content-Type: ");
                responseHeader.Append(contentType);
                responseHeader.Append("\r\n");
            }
            else
            {
                responseHeader.Append("Content-Type: text/html");
                responseHeader.Append("\r\n");
            }
            // End of Header
            responseHeader.Append("\r\n");
            // Send headers and content of file

            using (fs)
            {
                // The first file read fills only the space after the reserved header area. For the
                // error page, its already encoded length is used instead.
                int read = fs != null ? fs.Read(buffer, Consts.HeaderMaxLength, Consts.HttpClientBufferSize - Consts.HeaderMaxLength) : errorPageLength;
                // Right-aligning by character count works because every header value written above
                // is ASCII, so the character count equals the UTF-8 byte count. The header must
                // not be longer than HeaderMaxLength.
                int startIndex = Consts.HeaderMaxLength - responseHeader.Length;
                int headerPlusFileLength = responseHeader.Length + read;
                Encoding.UTF8.GetBytes(responseHeader.ToString(), 0, responseHeader.Length, buffer, startIndex);

                try
                {
                    socket.Send(buffer, startIndex, headerPlusFileLength, SocketFlags.None);
                }
                catch (Exception e)
                {
                    Log.Write(SeverityEnum.Error, "HttpClient", "SendResponseBytes", string.Format("Cannot send data into soceket: {0}", e.Message));
                }

                Log.Write(SeverityEnum.Debug, "HttpClient", "SendResponseBytes", string.Format("Http Server sent {0} bytes to {1}", headerPlusFileLength, remoteAddress));
                // More file data can only remain when the first read filled all of the space after
                // the header. With, say, a 1000-byte buffer and 200 reserved bytes, an 1800-byte
                // file is sent as 800 bytes with the header, then 1000 bytes, then a final
                // zero-byte send.
                if (read == Consts.HttpClientBufferSize - Consts.HeaderMaxLength)
                {

                    while ((read = fs.Read(buffer, 0, Consts.HttpClientBufferSize)) == Consts.HttpClientBufferSize)
                    {

                        try
                        {
                            // From here on, this variable holds the number of bytes the socket
                            // actually accepted, which the debug log reports.
                            headerPlusFileLength = socket.Send(buffer, 0, read, SocketFlags.None);
                        }
                        catch (Exception e)
                        {
                            Log.Write(SeverityEnum.Error, "HttpClient", "SendResponseBytes", string.Format("Cannot send data into soceket: {0}", e.Message));
                        }

                        Log.Write(SeverityEnum.Debug, "HttpClient", "SendResponseBytes", string.Format("Http Server sent {0} bytes to {1}", headerPlusFileLength, remoteAddress));
                    }

                    try
                    {
                        // Sends the last, shorter chunk that ended the loop. That chunk may be
                        // empty.
                        headerPlusFileLength = socket.Send(buffer, 0, read, SocketFlags.None);
                    }
                    catch (Exception e)
                    {
                        Log.Write(SeverityEnum.Error, "HttpClient", "SendResponseBytes", string.Format("Cannot send data into soceket: {0}", e.Message));
                    }

                    Log.Write(SeverityEnum.Debug, "HttpClient", "SendResponseBytes", string.Format("Http Server sent {0} bytes to {1}", headerPlusFileLength, remoteAddress));
                    fs.Close();
                }
            }

        }
        #endregion

    }
}

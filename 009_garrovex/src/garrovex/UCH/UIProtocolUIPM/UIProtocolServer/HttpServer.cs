/*
 * Accepts HTTP connections on Settings.HttpServerPort on every local address. A dedicated acceptor
 * thread gives each connection its own HttpClient and thread and adds both to the public Clients
 * and Threads lists. Each HttpClient removes itself from those lists when its connection ends.
 * Dispose stops accepting, shuts down every client socket so that those receive loops end, and
 * stops the listener.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using garrovex.UCH.UIProtocolUIPM.UIProtocolServer;
using UIProtocolServer.Utils;
using UIProtocolServer.UIProtocolServer;
using System.Collections.Generic;
using garrovex.BRABEVO.Consts;


namespace garrovex.UCH.UIProtocolUIPM.UIProtocolServer
{
    public class HttpServer : IDisposable
    {
        private TcpListener listener;
        private Thread acceptorThread;

        private readonly List<HttpClient> clients;
        private readonly List<Thread> threads;

        public List<HttpClient> Clients { get { return clients; } }
        public List<Thread> Threads { get { return threads; } }

        public Queue<int> processQueue;
        public int processCounter;

        public HttpServer()
        {
            try
            {
                processCounter = 0;
                processQueue = new Queue<int>();

                // When the port cannot be used, the SocketException, which the later Start call
                // raises, is logged and rethrown as a plain Exception naming the port.
                listener = new TcpListener(IPAddress.Any, Settings.HttpServerPort);

                string informace = "Is listening for connections on " + IPAddress.Parse(((IPEndPoint)listener.LocalEndpoint).Address.ToString()) + "on port number " + ((IPEndPoint)listener.LocalEndpoint).Port;
                Log.Write(SeverityEnum.Debug, "HttpServer", "HttpServer", informace);

                // HttpServerMaxClients sets only the initial capacity of the lists. It does not
                // limit the number of connections.
                clients = new List<HttpClient>(Consts.HttpServerMaxClients);
                threads = new List<Thread>(Consts.HttpServerMaxClients);

                listener.Start();

                acceptorThread = new Thread(Accept);
                acceptorThread.Start();

                Log.Write(SeverityEnum.Debug, string.Format("Http Server started listening on port {0}",
                                                            Settings.HttpServerPort));
            }
            catch (SocketException ex)
            {
                Log.Write(SeverityEnum.Error, string.Format("Http Server exception: {0}", ex.Message));
                throw new Exception(string.Format("Could not listen on port {0}", Settings.HttpServerPort));
            }
        }

        public void Accept()
        {
            try
            {
                while (true)
                {
                    // AcceptSocket blocks until a connection arrives. Each connection is served on
                    // its own new thread running HttpClient.Receive.
                    HttpClient client = new HttpClient(this, listener.AcceptSocket());
                    clients.Add(client);

                    Thread thread = new Thread(client.Receive);
                    threads.Add(thread);
                    thread.Start();
                }
            }
            catch (ThreadAbortException) { }
        }

        /// <summary>
        /// The acceptor is aborted first so that no new clients are added while the existing
        /// sockets are being shut down.
        /// </summary>
        public void Dispose()
        {
            if (acceptorThread != null)
            {
                acceptorThread.Abort();
                acceptorThread = null;
            }

            if (threads != null)
            {
            }

            if (clients != null)
            {
                foreach (HttpClient client in clients)
                {
                    // Shutting down the socket makes that client's blocked Receive return, and
                    // Receive then closes the socket and removes the client from the lists.
                    client.Socket.Shutdown(SocketShutdown.Both);
                }
            }

            if (listener != null)
            {
                listener.Stop();
                listener = null;
            }

            Log.Write(SeverityEnum.Info, string.Format("Http Server stopped listening on {0}",
                                                       Settings.HttpServerPort));
        }
    }
}

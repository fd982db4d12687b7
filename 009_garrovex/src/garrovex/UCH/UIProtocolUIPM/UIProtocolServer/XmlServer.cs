using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using garrovex.UCH.UIProtocolUIPM.Utils;
using garrovex.UCH.UIProtocolUIPM.UIProtocolServer;
using UIProtocolServer.Utils;
using System.Collections.Generic;
using garrovex.BRABEVO.Consts;
using UIProtocolServer.UIProtocolServer;


namespace garrovex.UCH.UIProtocolUIPM.UIProtocolServer
{
    /// <summary>
    /// Listens for XML UI clients on Settings.XmlServerPort; each accepted client runs Receive on
    /// its own thread.
    /// </summary>
    public class XmlServer : IDisposable
    {
        private TcpListener listener;
        private Thread acceptorThread;

        private readonly SafeList<XmlClient> clients;
        private readonly List<Thread> threads;

        private Gal gal_reference;

        /// <summary>
        /// Returned as a List, so callers lock this object while removing themselves.
        /// </summary>
        public List<XmlClient> Clients { get { return clients; } }
        public List<Thread> Threads { get { return threads; } }

        public Gal Gal_reference
        {
            get { return gal_reference; }
        }

        //hlavni server -> prima vsechny requesty a predava je na interni zpracovani, interni sluzby vraci  server
        public XmlServer()
        {
            try
            {
                listener = new TcpListener(IPAddress.Any, Settings.XmlServerPort);

                listener.Start();

                clients = new SafeList<XmlClient>(Consts.XmlServerMaxClients);
                threads = new List<Thread>(Consts.XmlServerMaxClients);

                acceptorThread = new Thread(Accept);
                acceptorThread.Start();

                Log.Write(SeverityEnum.Debug, string.Format("Xml Server started listening on port {0}", Settings.XmlServerPort));
            }
            catch (SocketException ex)
            {
                Log.Write(SeverityEnum.Error, string.Format("Xml Server exception: {0}", ex.Message));
                throw new Exception(string.Format("Could not listen on port {0}", Settings.XmlServerPort));
            }
        }

        //Nastaveni reference na GAL server
        //GAL server -> po inicializaci nastavuji jeho referenci v tomto serveru pro prime volani
        public void SetGalClient(Gal galClient)
        {
            gal_reference = galClient;
        }

        //Acceptor pro prichozi klienty
        //pri multiple connection jednotlivych klientu kazdy klient dostanu do samostatneho threadu v timto acceptoru
        public void Accept()
        {
            try
            {
                while (true)
                {
                    XmlClient newClient = new XmlClient(this, listener.AcceptSocket());
                    clients.Add(newClient);
                    Log.Write(SeverityEnum.Debug, "XmlServer: New client connected");
                    Thread clientThread = new Thread(newClient.Receive);

                    threads.Add(clientThread);
                    clientThread.Start();
                }
            }
            catch (ThreadAbortException) { }
        }

        /// <summary>
        /// Aborts the acceptor before shutting down client sockets so no client is added during the
        /// loop; the shutdowns end each client's Receive.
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
                // Each shutdown ends a Receive that removes its client from the list, so a copy is walked.
                foreach (XmlClient client in clients.ToArray())
                {
                    client.Socket.Shutdown(SocketShutdown.Both);
                }
            }
            if (listener != null)
            {
                listener.Stop();
                listener = null;
            }

            Log.Write(SeverityEnum.Info, string.Format("Xml Server stopped listening on port {0}", Settings.XmlServerPort));
        }
    }
}

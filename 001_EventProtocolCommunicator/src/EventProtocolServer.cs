/*
 * Listens for TCP connections on a port on all interfaces and serves each accepted socket on its
 * own thread, through a worker that passes decoded events to the shared EventManager. The
 * constructor starts the listener and the acceptor thread, so the server is live once it is
 * constructed. Dispose stops the listener and aborts the acceptor; worker threads that have
 * already started are not touched.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace EventProtocolCommunicator
{
    public class EventProtocolServer : IDisposable
    {
        #region private fields

        private readonly TcpListener _listener;
        private readonly List<Thread> _threads;
        private readonly Thread _acceptorThread;
        private readonly List<ServerWorker> _workers;
        private EventManager _eventManager;

        #endregion private fields

        #region methodes
        public EventProtocolServer(int port, EventManager eventManager)
        {
            _eventManager=eventManager;

            _listener = new TcpListener(IPAddress.Any, port);
            // 20 is only the initial capacity; the list grows with each accepted connection.
            _threads = new List<Thread>(20);
            _workers = new List<ServerWorker>();
            _listener.Start();

            _acceptorThread = new Thread(Accept);
            _acceptorThread.Start();
        }

        public EventManager EventManager
        {
            get { return _eventManager; }
        }

        public void Accept()
        {
            try
            {

                while (true)
                {
                    // AcceptSocket blocks until a client connects, and each connection then gets
                    // its own worker and thread.
                    ServerWorker serverWorker = new ServerWorker(_listener.AcceptSocket(), this);
                    _workers.Add(serverWorker);
                    Thread thread = new Thread(serverWorker.Receive);
                    _threads.Add(thread);
                    thread.Start();
                }


            }
            catch (ThreadAbortException)
            {
            }
            // The stopped listener makes a waiting AcceptSocket throw, which ends the loop too.
            catch (SocketException)
            {
            }
        }

        #endregion methodes

        public void Dispose()
        {
            // Stopping the listener first makes a blocked AcceptSocket throw SocketException,
            // which Accept catches.
            _listener.Stop();
            _acceptorThread.Abort();
        }
    }
}

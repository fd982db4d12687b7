/*
 * Gives each test its own server process and a raw client socket to it. ServerProcess fills a
 * temporary folder with settings, the shipped Applications and Mappings folders and the caller's
 * prepare files, starts UIProtocolServer.exe through mono, and blocks until the merged standard
 * output and error show the start message. Connect opens a UipConnection on the XML port.
 * UipConnection ends each document it sends with a zero byte and splits incoming bytes at zero
 * bytes, keeping any remainder for the next Receive. Dispose kills the process and deletes the
 * folder, while Stop alone keeps the folder so another server can start in it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UIProtocol.Tests
{
    /// <summary>
    /// Runs the built server under Mono in a fresh temporary working folder.
    /// </summary>
    internal sealed class ServerProcess : IDisposable
    {
        private readonly Process _process;
        /// <summary>
        /// The process's output events write to this buffer and WaitFor conditions read it, so
        /// every access takes a lock on it.
        /// </summary>
        private readonly StringBuilder _output = new StringBuilder();

        public string WorkingDirectory { get; }
        public int XmlPort { get; }
        public int HttpPort { get; }

        /// <summary>
        /// Writes settings.xml with free ports unless useDefaultSettings, copies the shipped
        /// Applications folder and the mappings plug-in, lets prepare fill the folder, then starts
        /// the server and waits until it has started.
        /// </summary>
        public ServerProcess(Action<string> prepare = null, bool useDefaultSettings = false, string workingDirectory = null)
        {
            // A new GUID-named folder is used unless one is given, such as a folder kept by Stop
            // of an earlier server.
            WorkingDirectory = workingDirectory ?? Path.Combine(Path.GetTempPath(), "uips-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(WorkingDirectory);
            // With useDefaultSettings no settings.xml is written and the ports are taken as 5678
            // and 4567, so Connect only reaches the server if it listens there.
            XmlPort = useDefaultSettings ? 5678 : EventProtocolTests.FreePort();
            HttpPort = useDefaultSettings ? 4567 : EventProtocolTests.FreePort();
            if (!useDefaultSettings)
            {
                File.WriteAllText(Path.Combine(WorkingDirectory, "settings.xml"), string.Format(
                    "<SettingsData><XmlServerPort>{0}</XmlServerPort><HttpServerPort>{1}</HttpServerPort></SettingsData>", XmlPort, HttpPort));
            }
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Applications");
            // Applications is copied only into a new folder, so a reused folder keeps whatever the
            // earlier server left in it.
            if (Directory.Exists(shipped) && workingDirectory == null)
            {
                ServingTests.CopyDirectory(shipped, Path.Combine(WorkingDirectory, "Applications"));
            }
            string mappings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Mappings");
            if (Directory.Exists(mappings))
            {
                Directory.CreateDirectory(Path.Combine(WorkingDirectory, "Mappings"));
                foreach (string file in Directory.GetFiles(mappings))
                {
                    // Overwrite is set so a reused folder can take the plug-in files again without
                    // throwing.
                    File.Copy(file, Path.Combine(WorkingDirectory, "Mappings", Path.GetFileName(file)), true);
                }
            }
            // prepare runs after the copies and before the launch, so the server sees the caller's
            // files at start.
            prepare?.Invoke(WorkingDirectory);

            // The path is quoted so a base directory containing spaces stays one argument.
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UIProtocolServer.exe") + "\"")
            {
                WorkingDirectory = WorkingDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            _process = Process.Start(startInfo);
            _process.OutputDataReceived += (sender, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.ErrorDataReceived += (sender, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            // Throws TimeoutException, carrying the output so far, if the start message has not
            // appeared after 60 s or the process has exited.
            WaitFor(() => Output.Contains("UIPS successfully started"), "the server to start");
        }

        public string Output
        {
            get { lock (_output) return _output.ToString(); }
        }

        public void WaitFor(Func<bool> condition, string what)
        {
            // Polls every 100 ms; an exited process ends the wait at once, because the condition
            // could never become true.
            DateTime deadline = DateTime.Now.AddSeconds(60);
            while (!condition())
            {
                if (DateTime.Now > deadline || _process.HasExited)
                {
                    throw new TimeoutException("Waited in vain for " + what + ". Server output:\n" + Output);
                }
                Thread.Sleep(100);
            }
        }

        public UipConnection Connect()
        {
            return new UipConnection(XmlPort);
        }

        /// <summary>
        /// Stops the server and keeps the folder, so a second server can start in it.
        /// </summary>
        public void Stop()
        {
            if (!_process.HasExited)
            {
                _process.Kill();
                // Waiting after Kill makes sure the process is gone before the folder is deleted
                // or reused.
                _process.WaitForExit();
            }
        }

        public void Dispose()
        {
            Stop();
            try
            {
                // An IOException, such as from a file that is still held, leaves the folder in
                // place rather than failing the test.
                Directory.Delete(WorkingDirectory, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// A UI client on the XML port: zero-terminated UIProtocol documents both ways.
    /// </summary>
    internal sealed class UipConnection : IDisposable
    {
        private readonly TcpClient _client;
        private readonly NetworkStream _stream;
        private readonly MemoryStream _pending = new MemoryStream();

        public UipConnection(int port)
        {
            _client = new TcpClient("127.0.0.1", port);
            // With a 60 s receive timeout, a blocked Read throws an IOException instead of hanging
            // the test.
            _client.ReceiveTimeout = 60000;
            _stream = _client.GetStream();
        }

        /// <summary>
        /// Builds one event from name and value pairs; e.g. Event("x", "a", "1") gives event x with
        /// property a set to 1, and an odd number of strings throws on the last name.
        /// </summary>
        public static string Event(string id, params string[] namesAndValues)
        {
            StringBuilder xml = new StringBuilder("<UIProtocol version=\"1.0\"><events><event id=\"" + id + "\">");
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                xml.AppendFormat("<property name=\"{0}\" value=\"{1}\"/>", namesAndValues[i], namesAndValues[i + 1]);
            }
            return xml.Append("</event></events></UIProtocol>").ToString();
        }

        public void Send(string text)
        {
            // The zero byte marks the end of the document for the reader on the other side.
            byte[] bytes = Encoding.UTF8.GetBytes(text + "\0");
            _stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Returns the next zero-terminated message.
        /// </summary>
        public string Receive()
        {
            while (true)
            {
                byte[] buffer = _pending.ToArray();
                // Looks first in bytes already buffered; e.g. buffered bytes 'a', 0, 'b' return
                // "a" and keep 'b' for the next call.
                int end = Array.IndexOf(buffer, (byte)0);
                if (end >= 0)
                {
                    _pending.SetLength(0);
                    _pending.Write(buffer, end + 1, buffer.Length - end - 1);
                    return Encoding.UTF8.GetString(buffer, 0, end);
                }
                byte[] chunk = new byte[32768];
                // Otherwise reads up to 32 KB more; a read of 0 bytes means the server closed the
                // connection.
                int read = _stream.Read(chunk, 0, chunk.Length);
                if (read == 0)
                {
                    throw new IOException("The server closed the connection.");
                }
                _pending.Write(chunk, 0, read);
            }
        }

        /// <summary>
        /// Returns the next message that contains the given text, skipping others.
        /// </summary>
        public string ReceiveContaining(string text)
        {
            // Loops until a matching message arrives or Receive throws on timeout or close.
            while (true)
            {
                string message = Receive();
                if (message.Contains(text))
                {
                    return message;
                }
            }
        }

        /// <summary>
        /// Sends public.connection.connect with the client class and returns server.properties.
        /// </summary>
        public string Login(string clientClass, params string[] namesAndValues)
        {
            // client.class and its value go first, followed by the caller's pairs in order.
            string[] properties = new string[namesAndValues.Length + 2];
            properties[0] = "client.class";
            properties[1] = clientClass;
            namesAndValues.CopyTo(properties, 2);
            Send(Event("public.connection.connect", properties));
            return ReceiveContaining("server.properties");
        }

        /// <summary>
        /// Drops the connection with a reset instead of a close.
        /// </summary>
        public void Break()
        {
            // Linger enabled with a zero timeout makes Close reset the connection and drop any
            // unsent data.
            _client.Client.LingerState = new LingerOption(true, 0);
            _client.Close();
        }

        public void Dispose()
        {
            _client.Close();
        }
    }
}

/*
 * Checks what a server serves from its Applications folder: models and interfaces from
 * hand-written files and from the zipped package test.uipapp, the public.application model, and
 * not-found errors. It also checks that a changed interface in the unpacked package is pushed to
 * every logged-in client and is kept across a restart, and that media comes over HTTP. Before the
 * server starts, fixtures are copied from the Data folder beside the test binaries into its
 * working directory. Helpers wrap a one-event, one-reply round trip and a raw HTTP GET.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace UIProtocol.Tests
{
    public class ServingTests
    {
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        internal static void CopyDirectory(string source, string target)
        {
            // Only files are enumerated, so empty folders are not recreated and existing files are
            // overwritten.
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // The relative path is cut after the source prefix and its separator, so source
                // must have no trailing separator. For example, Data/interfaces/a/b.xml becomes
                // a/b.xml.
                string destination = Path.Combine(target, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(destination));
                File.Copy(file, destination, true);
            }
        }

        /// <summary>
        /// Puts the hand-written interfaces and models into InterfacesRoot and the package into
        /// ApplicationsRoot as test.uipapp.
        /// </summary>
        private static void PrepareApplications(string directory)
        {
            CopyDirectory(Path.Combine(Data, "interfaces"), Path.Combine(directory, "Applications", "interfaces"));
            // CopyDirectory must run first because it creates the Applications folder that the zip
            // is written into. CreateFromDirectory throws if test.uipapp already exists, so this
            // runs only once per directory.
            ZipFile.CreateFromDirectory(Path.Combine(Data, "package"), Path.Combine(directory, "Applications", "test.uipapp"));
        }

        /// <summary>
        /// Reads exactly one reply, so any further message sent for the same request must be read
        /// separately.
        /// </summary>
        private static string Request(UipConnection client, string id, params string[] namesAndValues)
        {
            client.Send(UipConnection.Event(id, namesAndValues));
            return client.Receive();
        }

        [Fact]
        public void ModelRequestAnswersFileAndPackageModelsApplicationRootAndNotFound()
        {
            using (ServerProcess server = new ServerProcess(PrepareApplications))
            using (UipConnection client = server.Connect())
            {
                client.Login("test.client");

                string greeting = Request(client, "public.request.model", "id", "test.greeting");
                Assert.Contains("<model id=\"test.greeting\"", greeting);
                Assert.Contains("name=\"text\" value=\"Hello\" key=\"greeting.key\"", greeting);

                Assert.Contains("key=\"package.title\"", Request(client, "public.request.model", "id", "test.package.model"));

                string application = Request(client, "public.request.model", "id", "public.application");
                Assert.Contains("<model id=\"public.application\" update=\"complete\"", application);
                Assert.Contains("name=\"root\" key=\"test.hello\"", application);

                Assert.Contains("error.model.notFound", Request(client, "public.request.model", "id", "test.nowhere"));
            }
        }

        [Fact]
        public void InterfaceRequestAnswersFileAndPackageInterfacesAndNotFound()
        {
            // A second file of the same class does not stop the server.
            using (ServerProcess server = new ServerProcess(dir =>
            {
                PrepareApplications(dir);
                // The copy gives a second file declaring class test.hello.
                File.Copy(Path.Combine(Data, "interfaces", "test.hello.uip.xml"), Path.Combine(dir, "Applications", "interfaces", "test.hello.copy.uip.xml"));
            }))
            using (UipConnection client = server.Connect())
            {
                client.Login("test.client");

                // The class is named with the public.interfaces: prefix here and without one for
                // the package interface, and both must resolve.
                Assert.Contains("<interface class=\"test.hello\">", Request(client, "public.request.interface", "class", "public.interfaces:test.hello"));
                Assert.Contains("<interface class=\"test.package\">", Request(client, "public.request.interface", "class", "test.package"));
                // A class without a file goes to the generator, which first updates the client model,
                // with the default elements for a client that named none.
                string clientModel = Request(client, "public.request.interface", "class", "test.nowhere");
                Assert.Contains("<model id=\"igs.client.test.client\" update=\"partial\">", clientModel);
                Assert.Contains("name=\"supported_elements\" value=\"public.text,public.button,public.container,public.media.image\"", clientModel);
                // The error is the second message for this request, so it is read directly rather
                // than through Request.
                Assert.Contains("error.interfaces.InterfaceNotFound", client.Receive());
            }
        }

        [Fact]
        public void ChangedPackageInterfaceReachesEveryClientAndThePackageIsUnpackedOnce()
        {
            string directory;
            using (ServerProcess server = new ServerProcess(PrepareApplications))
            using (UipConnection first = server.Connect())
            using (UipConnection second = server.Connect())
            {
                directory = server.WorkingDirectory;
                first.Login("test.client");
                second.Login("test.client");

                // The test edits the copy unpacked under temp, not the zip.
                string extracted = Directory.GetFiles(Path.Combine(directory, "temp"), "test.package.uip.xml", SearchOption.AllDirectories)[0];
                File.WriteAllText(extracted, File.ReadAllText(extracted).Replace("Packaged", "Reloaded"));

                // Neither client asks again; each must receive the changed interface on its own.
                Assert.Contains("Reloaded", first.ReceiveContaining("test.package"));
                Assert.Contains("Reloaded", second.ReceiveContaining("test.package"));
                server.Stop();

                // The restart reuses the same directory. If the package were unpacked again, the
                // edited copy would be overwritten and Reloaded would be gone.
                using (ServerProcess restarted = new ServerProcess(workingDirectory: directory))
                using (UipConnection client = restarted.Connect())
                {
                    client.Login("test.client");
                    Assert.Contains("Reloaded", Request(client, "public.request.interface", "class", "test.package"));
                }
            }
        }

        private static string HttpGet(int port, string path)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                NetworkStream stream = client.GetStream();
                byte[] request = Encoding.ASCII.GetBytes("GET /" + path + " HTTP/1.1\r\nHost: localhost\r\n\r\n");
                stream.Write(request, 0, request.Length);
                stream.ReadTimeout = 30000;
                StringBuilder response = new StringBuilder();
                byte[] buffer = new byte[65536];
                // The loop keeps reading while the headers are incomplete, or while the text ends
                // exactly at the blank line and no body has started. It returns after the first
                // read that includes body bytes, or when the server closes. A long body can
                // therefore come back partly read. Each chunk is decoded separately, and a stall
                // longer than the 30 second timeout throws.
                while (!response.ToString().Contains("\r\n\r\n") || response.ToString().EndsWith("\r\n\r\n"))
                {
                    int read = stream.Read(buffer, 0, buffer.Length);
                    if (read == 0) break;
                    response.Append(Encoding.UTF8.GetString(buffer, 0, read));
                }
                return response.ToString();
            }
        }

        [Fact]
        public void MediaComesOverHttpAndAMissingFileGetsTheErrorPage()
        {
            using (ServerProcess server = new ServerProcess(PrepareApplications))
            {
                string found = HttpGet(server.HttpPort, "logo.txt");
                Assert.StartsWith("HTTP/1.1 200 OK", found);
                // The body must be exactly the packaged file's text, including the trailing
                // newline.
                Assert.EndsWith("\r\n\r\nmedia bytes from the package\n", found);

                string missing = HttpGet(server.HttpPort, "missing.png");
                Assert.Contains("Content-Type: text/html", missing);
                Assert.Contains("The requested file was not found.", missing);
                // An empty path, sent as GET /, also gets the error page.
                Assert.Contains("The requested file was not found.", HttpGet(server.HttpPort, ""));
            }
        }

        [Fact]
        public void MediaFileIsServedWhileAnotherClientStillReadsIt()
        {
            using (ServerProcess server = new ServerProcess(dir =>
            {
                Directory.CreateDirectory(Path.Combine(dir, "Applications", "media"));
                // 16 * 1048576 = 16777216 ASCII bytes, which matches the Content-Length asserted
                // below.
                File.WriteAllText(Path.Combine(dir, "Applications", "media", "big.bin"), new string('x', 16 * 1048576));
            }))
            using (TcpClient first = new TcpClient("127.0.0.1", server.HttpPort))
            {
                // The first client reads nothing, so the server still holds the file open.
                byte[] request = Encoding.ASCII.GetBytes("GET /big.bin HTTP/1.1\r\nHost: localhost\r\n\r\n");
                first.GetStream().Write(request, 0, request.Length);
                // The pause lets the server open the file for the first request before the second
                // one arrives.
                Thread.Sleep(1000);

                string second = HttpGet(server.HttpPort, "big.bin");
                Assert.StartsWith("HTTP/1.1 200 OK", second);
                // HttpGet stops after the first body bytes, so only the status and length are
                // checked, not the whole body.
                Assert.Contains("Content-Length: 16777216", second);
            }
        }
    }
}

// Stand-in for the update web server that the updater (031 Jalmenex.Updater) downloads from:
// a plain HTTP file server on 127.0.0.1 that serves the files of one folder.
// Start: mono UpdateServer.exe <folder> [port]   (prints the base address it serves)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UpdateServer
{
    public sealed class UpdateFileServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _root;

        public UpdateFileServer(string root, int port = 0)
        {
            _root = Path.GetFullPath(root);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseAddress = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseAddress);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string BaseAddress { get; }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                var path = Path.GetFullPath(Path.Combine(_root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
                using (var response = context.Response)
                {
                    // A folder, the site's root among them, answers with an empty page.
                    if (Directory.Exists(path) && path.StartsWith(_root))
                        continue;
                    if (!path.StartsWith(_root) || !File.Exists(path))
                    {
                        response.StatusCode = 404;
                        continue;
                    }
                    var data = File.ReadAllBytes(path);
                    response.ContentLength64 = data.Length;
                    response.OutputStream.Write(data, 0, data.Length);
                }
            }
        }

        public void Dispose() => _listener.Close();

        public static void Main(string[] args)
        {
            using (var server = new UpdateFileServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine(server.BaseAddress);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}

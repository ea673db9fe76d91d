// Shared by the stand-in printers that speak HTTP (HttpUploadPrinter, MiiCraftPrinter, NanoDlpPrinter): an
// HttpListener on 127.0.0.1 only, on a port that is free when it starts, whose thread hands each request to the
// printer to answer.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MiteZa.Stubs
{
    public abstract class LoopbackHttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        /// <summary>http://127.0.0.1:port/path - the printer's address.</summary>
        public string Url { get; }

        protected LoopbackHttpServer(string path)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/" + path;
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Reads one request and answers it.</summary>
        protected abstract void Answer(HttpListenerContext context);

        private void Serve()
        {
            while (listener.IsListening)
            {
                try
                {
                    Answer(listener.GetContext());
                }
                catch (Exception)
                {
                    // Dispose stopped the listener, or the client dropped the connection.
                }
            }
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }
}

// Stands in for an EvreVia printer announcing itself on the network, as EvreViaConnector.InitializeAsync
// listens for it: a UDP datagram "name|serial" sent every 200 ms to the given port on 127.0.0.1 (the
// connector keys the device by the sender's address and shows the text).
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MiteZa.Stubs
{
    public sealed class EvreViaPrinter : IDisposable
    {
        private readonly UdpClient sender = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        private volatile bool running = true;

        public EvreViaPrinter(int port, string announcement)
        {
            byte[] data = Encoding.UTF8.GetBytes(announcement);
            new Thread(() =>
            {
                try
                {
                    while (running)
                    {
                        sender.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, port));
                        Thread.Sleep(200);
                    }
                }
                catch (Exception)
                {
                    // Dispose closed the socket between two announcements.
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            running = false;
            sender.Close();
        }
    }
}

// Stands in for a Chitubox (CTB) board that takes print files over UDP, as UdpTransferClient talks to it:
// every datagram (a text command or a file packet) is recorded and answered, to the port it came from,
// with the reply text the test sets. It listens on 127.0.0.1 only, on a free port.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MiteZa.Stubs
{
    public sealed class ChituboxUdpPrinter : IDisposable
    {
        private readonly UdpClient socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));

        public int Port => ((IPEndPoint)socket.Client.LocalEndPoint).Port;

        public string Reply { get; set; } = "ok";

        public List<byte[]> Received { get; } = new List<byte[]>();

        public ChituboxUdpPrinter()
        {
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            while (true)
            {
                try
                {
                    byte[] data = socket.Receive(ref from);
                    lock (Received)
                        Received.Add(data);
                    byte[] answer = Encoding.ASCII.GetBytes(Reply);
                    socket.Send(answer, answer.Length, from);
                }
                catch (Exception)
                {
                    // Dispose closed the socket.
                    return;
                }
            }
        }

        public void Dispose()
        {
            socket.Close();
        }
    }
}

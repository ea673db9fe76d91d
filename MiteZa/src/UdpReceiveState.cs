using System.Net;
using System.Net.Sockets;

/// <summary>
/// State handed through UdpClient.BeginReceive: the listening socket and the endpoint that
/// EndReceive fills (by ref, so a field) with the sender of each datagram.
/// </summary>
internal sealed class UdpReceiveState
{
    public IPEndPoint Endpoint;

    public UdpClient Client;
}

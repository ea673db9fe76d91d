// Stand-in for UnsupervisedIPDevice and TCPUnsupervisedBase, the printer-network classes that
// UdpTransferClient.cs builds on; their origin is unknown and no package registry serves them. Only the
// members MiteZa calls: a device found by UDP discovery, made from the printer's reply (the first IPv4
// address in it) and the port commands are sent to.
using System.Text.RegularExpressions;

/// <summary>Base of the clients that talk to a printer without a supervising connection.</summary>
public abstract class TCPUnsupervisedBase
{
}

public class UnsupervisedIPDevice
{
    private static readonly Regex Ipv4 = new Regex(@"\b(?:25[0-5]|2[0-4]\d|1?\d?\d)(?:\.(?:25[0-5]|2[0-4]\d|1?\d?\d)){3}\b");

    private readonly string ip;
    private readonly int sendPort;

    public UnsupervisedIPDevice(string discoveryReply, int sendPort)
    {
        Reply = discoveryReply ?? string.Empty;
        Match match = Ipv4.Match(Reply);
        ip = match.Success ? match.Value : string.Empty;
        this.sendPort = sendPort;
    }

    /// <summary>The printer's discovery reply as received.</summary>
    public string Reply { get; }

    public string GetIP1()
    {
        return ip;
    }

    public int GetSendPort()
    {
        return sendPort;
    }

    public override string ToString()
    {
        return ip + ":" + sendPort;
    }
}

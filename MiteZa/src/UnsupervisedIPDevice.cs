using System.Text.RegularExpressions;
using SkiaSharp;

/// <summary>
/// A printer found by UDP discovery (UdpTransferClient.DiscoverDevices), made from the printer's reply
/// (the first IPv4 address in it) and the port commands are sent to; ExportPanel lists it by its
/// address text.
/// </summary>
public class UnsupervisedIPDevice : PlatformBase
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

    public string GetId()
    {
        return ToString();
    }

    public string GetName()
    {
        return ToString();
    }

    public SKBitmap GetIcon(int iconSize)
    {
        return null;
    }

    public override string ToString()
    {
        return ip + ":" + sendPort;
    }
}

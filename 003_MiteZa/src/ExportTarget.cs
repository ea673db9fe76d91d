// The UDP upload panel (ExportPanel) names its printer client ExportService.
global using ExportService = UdpTransferClient;

/// <summary>
/// A printer found by UDP discovery as ExportPanel lists it: the discovered device, named by its
/// address. The panel's list needs a PlatformBase, which the device (outside code) cannot be.
/// </summary>
internal sealed class ExportTarget : UnsupervisedIPDevice, PlatformBase
{
    public ExportTarget(UnsupervisedIPDevice device) : base(device.Reply, device.GetSendPort())
    {
    }

    public string GetId() => ToString();

    public string GetName() => ToString();

    public SkiaSharp.SKBitmap GetIcon(int iconSize) => null;
}

// Stand-in for TCPUnsupervisedBase, the printer-network base class that UdpTransferClient.cs builds on;
// its origin is unknown and no package registry serves it. (UnsupervisedIPDevice, the device it finds,
// is the program's own list entry - ExportPanel lists it as a PlatformBase - and lives in MiteZa/src.)

/// <summary>Base of the clients that talk to a printer without a supervising connection.</summary>
public abstract class TCPUnsupervisedBase
{
}

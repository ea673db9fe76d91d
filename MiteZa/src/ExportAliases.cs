// ExportPanel is the UDP upload panel: UdpUploadTool hands it a UdpTransferClient, whose devices
// (UnsupervisedIPDevice) are the targets listed.
global using ExportService = UdpTransferClient;
global using ExportTarget = UnsupervisedIPDevice;

using System;

/// <summary>
/// Menu tool that sends the current slice job to a network printer over UDP.
/// </summary>
[MenuItem(CommandCategory.Slice, "\nWith this tool you can upload your slice job over the UDP Protocol to your printer. \nSupported printers are the ones that have the latest CTB (chitubox) boards that support network printing.", 0)]
internal sealed class UdpUploadTool : DocumentBase
{
	public UdpUploadTool()
		: base(StringPool.GetString(313767756))
	{
		SetTag(StringPool.GetString(313714197));
		SetDescription(StringPool.GetString(313714428));
		SetItemType(typeof(ShapesScene));
		DefaultHeight = 1037;
		SetCategory(ResourceStrings.GetString107());
	}

	public override string GetToolName()
	{
		return ResourceStrings.GetString082();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.GetString083();
	}

	public override bool IsSupported()
	{
		// The tool is offered only under two white labels.
		return UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.Qualavik3D || UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.Renvatix3D;
	}

	protected override void OnChanged(EventArgs args)
	{
		base.OnChanged(args);
		// Changing the tool starts an upload with no input path.
		UploadSlice(null);
	}

	public void UploadSlice(string inputPath)
	{
		// The current machine must enable UDP upload, otherwise a message is shown and nothing is
		// sent.
		if (!PrintSession.GetCurrentMachine().SectionUdpUpload)
		{
			AppBootstrap.GetLogger().ShowNotice(ResourceStrings.LocalizedString040());
			return;
		}
		UdpTransferClient client = new UdpTransferClient(PrintSession.GetCurrentMachine().UdpServerPort, PrintSession.GetCurrentMachine().UdpClientPort);
		// The client is disposed after the panel's Update returns, even when it throws.
		try
		{
			new ExportPanel(AppBootstrap.ResourceProvider.GetPathProvider(), AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313600487), true), client, inputPath).Update();
		}
		finally
		{
			((IDisposable)client)?.Dispose();
		}
	}
}

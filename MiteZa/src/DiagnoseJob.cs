/// <summary>
/// Registers a Job menu command that sets its tag and description from the same pooled string and
/// marks itself frozen in the constructor. When it changes while a size settings panel is the
/// active tool, it opens the resource named by that pooled string as a document and attaches a new
/// panel built on it.
/// </summary>
[MenuItemAttribute("Diagnose slice job", CommandCategory.Job, "The diagnose feature gives you the ability to run a set of checks on your slice jobs. \r\nThis helps you to verify that slicing was successful and printing can be to.")]
internal sealed class DiagnoseJob : DocumentBase
{
	public DiagnoseJob()
		: base(StringPool.GetString(313651121))
	{
		SetTag(StringPool.GetString(313721217));
		SetDescription(StringPool.GetString(313721217));
		SetFrozen(true);
		SetItemType(typeof(GridPainter2));
		SetCategory(ResourceStrings.LocalizedString224());
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolName()
	{
		return ResourceStrings.ResourceString113();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolDescription()
	{
		return ResourceStrings.ResourceString114();
	}

	protected override void OnChanged(System.EventArgs e)
	{
		base.OnChanged(e);
		// The base change handling always runs first, and a panel is attached only when that tool
		// type is currently active.
		if (AppBootstrap.GetMainForm().IsActiveToolType<SizeSettingsPanel>())
		{
			Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313721217), false);
			SizeSettingsPanel panel = new SizeSettingsPanel(document);
			Attach(panel, document);
		}
	}
}

/// <summary>
/// Console command that prints the current support profile's id and name, joined by a pooled
/// separator, to headless output. It returns Error when no profile is set. The same pooled string
/// serves as name, tag, description and tool text. Persist prints the title with one pooled
/// substring removed.
/// </summary>
internal sealed class SelectionLogCommand : DocumentBase
{
	public SelectionLogCommand()
		: base(StringPool.GetString(313596098))
	{
		SetTag(StringPool.GetString(313596098));
		SetDescription(StringPool.GetString(313596098));
		SetExpanded(false);
		SetVisible(true);
		SetPriority(0);
	}

	public override string GetToolName()
	{
		return StringPool.GetString(313596098);
	}

	public override string GetToolDescription()
	{
		return StringPool.GetString(313596098);
	}

	protected override void OnChanged(System.EventArgs e)
	{
		base.OnChanged(e);
	}

	public override CommandResult Execute(params string[] command)
	{
		if (PrintSession.GetCurrentSupportProfile() != null)
		{
			AppBootstrap.WriteHeadlessLine(PrintSession.GetCurrentSupportProfile().SId + StringPool.GetString(313760837) + PrintSession.GetCurrentSupportProfile().SName);
			return CommandResult.Success;
		}
		return CommandResult.Error;
	}

	public override void Persist()
	{
		AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty));
	}
}

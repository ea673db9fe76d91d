/*
 * Defines a command entry that cannot be deleted, whose name, description and category share one
 * resource text. When it changes, it creates a resource entry, wraps it in an AboutPage and
 * updates that page.
 */
using System;

internal sealed class AboutPanel : DocumentBase
{
	public AboutPanel()
		: base(StringPool.GetString(313781972))
	{
		SetTag(StringPool.GetString(313722346));
		SetDescription(StringPool.GetString(313722346));
		SetItemType(typeof(IconPage));
		SetCategory(ResourceStrings.GetText005());
		SetDeletable(false);
	}

	public override string GetToolName()
	{
		return ResourceStrings.GetText005();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.GetText005();
	}

	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		new AboutPage(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313757829), true)).Update();
	}
}

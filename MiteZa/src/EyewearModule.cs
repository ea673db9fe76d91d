/*
 * Registers a hidden, locked tool entry with its tag, description, icon type and category, and
 * ties it to one white label. IsSupported requires both the DordaNor white label and the DrabeTec
 * feature on the app session. For that label only, OnChanged runs the base handling and then opens
 * a SupportEditor panel when the main form asks for one.
 */
using System;
using MiteZa;

internal sealed class EyewearModule : DocumentBase
{
	public EyewearModule()
		: base(StringPool.GetString(313597919))
	{
		SetTag(GetToolName());
		SetDescription(GetToolDescription());
		SetItemType(typeof(TrapezoidIcon));
		SetLocked(value: true);
		SetCategory(ResourceStrings.LocalizedString066());
		SetVisible(value: false);
		DefaultHeight = 1159;
	}

	public override string GetToolName()
	{
		return StringPool.GetString(313597890);
	}

	public override string GetToolDescription()
	{
		return StringPool.GetString(313597863);
	}

	public override bool IsSupported()
	{
		// The feature lookup runs only when the white label already matches.
		bool flag = UiTheme.GetWhiteLabel() == WhiteLabel.DordaNor;
		if (flag)
		{
			flag = AppBootstrap.GetAppSession().HasFeature(FeatureKind.DrabeTec);
		}
		return flag;
	}

	protected override void OnChanged(EventArgs e)
	{
		// For any other white label the method returns before base.OnChanged, so the base change
		// handling is skipped as well.
		if (UiTheme.GetWhiteLabel() != WhiteLabel.DordaNor)
		{
			return;
		}
		base.OnChanged(e);
		if (AppBootstrap.GetMainForm().NeedsPanel<SupportEditor>())
		{
			Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313596011), false);
			SupportEditor editor = new SupportEditor(document);
			Attach(editor, document);
		}
	}
}

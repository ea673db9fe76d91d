/*
 * Menu command for support generation. Opening it attaches a SupportController to a newly opened
 * document. Execute turns command arguments into a SupportProfileSetting and hands it to
 * RunSupport. RunSupport may switch the support profile, then starts a SupportBuilder.
 * IsSupportEnabled reports paid-license state.
 */
using System;
using System.Linq;
using MiteZa.fsettings;

[MenuItem(CommandCategory.SupportGenerationBasic, "The support command will bring you to the support generation command. ", 0)]
internal sealed class SupportCommand : DocumentBase
{
	public SupportCommand()
		: base(StringPool.GetString(313759360))
	{
		SetTag(StringPool.GetString(313708757));
		SetDescription(StringPool.GetString(313708757));
		SetItemType(typeof(RectanglesScene));
		SetLocked(true);
		SetCategory(ResourceStrings.LocalizedString066());
		SetVisible(true);
	}

	public override string GetToolName()
	{
		return ResourceStrings.LocalizedString2542();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.LocalizedString2542();
	}

	public bool IsSupportEnabled()
	{
		return HasPaidLicense();
	}

	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		// Nothing opens unless the main form's CanOpen check passes for SupportController.
		if (AppBootstrap.GetMainForm().CanOpen<SupportController>())
		{
			Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313710234), true);
			SupportController controller = new SupportController(document, false);
			Attach(controller, document);
		}
	}

	public CommandResult RunSupport(ProgressCallback callback, ExportContext context, SupportProfileSetting settings)
	{
		// An empty profile id keeps the current support profile; a non-empty id must exist on the
		// current machine, or the run stops with Error before anything is built.
		if (settings.SupportProfileId != Guid.Empty)
		{
			if (PrintSession.GetCurrentMachine().supportprofiles.FirstOrDefault(p => p.SId.Equals(settings.SupportProfileId)) == null)
			{
				AppBootstrap.WriteHeadlessLine(StringPool.GetString(313601729));
				return CommandResult.Error;
			}
			PrintSession.SelectSupportProfile(settings.SupportProfileId);
		}
		SupportBuilder builder = new SupportBuilder(callback, context, settings.selectedObjects, PrintSession.GetCurrentSupportProfile());
		// The builder becomes the active overlay before StartBuild, and the result reports that
		// background work started, not that it finished.
		PrintSession.SetActiveOverlay(builder);
		builder.StartBuild(true, true, true);
		return CommandResult.BackgroundWorkStarted;
	}

	public override CommandResult Execute(params string[] args)
	{
		SupportProfileSetting settings = new SupportProfileSetting();
		if (!settings.ValidateFilters(args))
		{
			return CommandResult.InvalidArguments;
		}
		return RunSupport(null, null, settings);
	}

	public override void Persist()
	{
		SupportProfileSetting settings = new SupportProfileSetting();
		// Writes one line: the title with a pooled substring removed, the same separator the plane
		// cut uses in part names, then the default settings' property description.
		AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + settings.DescribeProperties());
	}
}

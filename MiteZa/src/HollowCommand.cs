/*
 * Exposes mesh hollowing in two ways: as a visible, locked tool entry that opens an
 * AnalysisSettingsView panel, and as an argument-driven entry point. Execute fills
 * HollowingSettings from the arguments and passes them to RunHollow. RunHollow checks the
 * selection and installs a SupportGenerationTask as the active overlay, which reports back through
 * the progress and completion callbacks. Persist writes a one-line headless description built from
 * default settings.
 */
using System;

[MenuItem(CommandCategory.Mesh, "\r\nThe hollow function hollows out your model by inserting an offset on the inside. This will allows you to print shells and save lots of material. (Most resin printers don't handle illuminating larges cross sections well). With the thickness parameter you determine the wall thickness. The thinner the wall, the faster the calculation. The accuracy parameter again controls the sampling grid. If your accuracy is low the calculation goes faster. Please note that if your accuracy is to low you might lose detail.\r\n\r\nOptionally you can reduce the generated mesh to save memory and computation time further on. Please note; a too high level or reduction might lead to new intersections of surfaces with the original mesh. (i.e. cutting corners).\r\n\r\nTo see the result of your hollow operation you can leave the checkbox 'switch to transparent viewmode' checked.\r\n", 0)]
internal sealed class HollowCommand : DocumentBase
{
	public HollowCommand()
		: base(StringPool.GetString(313759440))
	{
		SetTag(StringPool.GetString(313752467));
		SetDescription(StringPool.GetString(313752574));
		SetLocked(value: true);
		SetItemType(typeof(MarkerPairCanvas));
		SetCategory(ResourceStrings.LocalizedString125());
		SetVisible(value: true);
	}

	public override string GetToolName()
	{
		return ResourceStrings.LocalizedString128();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.LocalizedString123();
	}

	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		if (AppBootstrap.GetMainForm().NeedsPanel<AnalysisSettingsView>())
		{
			Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313721744), false);
			AnalysisSettingsView view = new AnalysisSettingsView(document);
			Attach(view, document);
		}
	}

	/// <summary>
	/// Returns before any hollowing is done. The result arrives later through completion, and
	/// BackgroundWorkStarted only means the task was installed. A null progress callback is passed
	/// through as it is.
	/// </summary>
	public CommandResult RunHollow(ProgressCallback progress, CompletionCallback completion, HollowingSettings settings)
	{
		// When the selected objects fail the data check, nothing is started and the caller sees
		// Cancelled.
		if (!SelectionHelper.ReportItemsWithData(settings.selectedObjects))
		{
			return CommandResult.Cancelled;
		}
		PrintSession.SetActiveOverlay(new SupportGenerationTask(progress, completion, settings));
		// The task is installed first so that GetActiveOverlay returns it when SetActive(false) is
		// called.
		PrintSession.GetActiveOverlay().SetActive(false);
		return CommandResult.BackgroundWorkStarted;
	}

	public override CommandResult Execute(params string[] args)
	{
		HollowingSettings settings = new HollowingSettings();
		// Arguments rejected by ValidateFilters stop the command before any selection check or
		// background work.
		if (!settings.ValidateFilters(args))
		{
			return CommandResult.InvalidArguments;
		}
		// On the argument-driven path no progress callback is passed; the hollowed meshes are handed
		// to the scene as the panel's completion does.
		return RunHollow(null, (cancelled, result, message) => SelectionHelper.InvokeOnMain(delegate
		{
			// A cancelled run or any non-empty message leaves the document unchanged. Otherwise
			// the result is cast to CompositeNode, which throws if it is some other type.
			if (!cancelled && string.IsNullOrEmpty(message))
			{
				PrintSession.ActiveDocument.AddNode((CompositeNode)result, false);
			}
		}), settings);
	}

	public override void Persist()
	{
		HollowingSettings settings = new HollowingSettings();
		// The settings are freshly constructed, so the line lists default property values. One
		// pool string is removed from the title before the separator is appended.
		AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + settings.DescribeProperties());
	}
}

/// <summary>
/// Registers a mesh menu command; the constructor sets its tag, description, item type, category,
/// height and visibility. The command needs a paid license. ExecuteCommand checks the license
/// first, then the selection held in the given settings. On success it makes an ImageSliceTask the
/// print session's active overlay and reports that background work has started. Execute parses
/// string arguments into new settings and runs without callbacks, and Persist writes the title and
/// a description of default settings as a headless line.
/// </summary>
[MenuItem(CommandCategory.Mesh, "\r\nWith this command you can add a texture to your model. This remeshes the model and applies a displacement map to the model at all or specific locations.\r\n", 0)]
internal sealed class DisplacementTextureCommand
  : DocumentBase
{
  public DisplacementTextureCommand()
    : base(StringPool.GetString(313600290))
  {
    SetTag(StringPool.GetString(313735891));
    SetDescription(StringPool.GetString(313735872));
    SetLocked(false);
    SetItemType(typeof(CheckerboardSample));
    SetCategory(ResourceStrings.LocalizedString125());
    DefaultHeight = 1310;
    SetVisible(true);
  }

  public override string GetToolName() => ResourceStrings.GetText060() + GetTenantLabel();

  public override string GetToolDescription() => ResourceStrings.GetText061() + GetTenantLabelNormalized();

  public override bool IsSupported() => HasPaidLicense();

  protected override void OnChanged(System.EventArgs a)
  {
    base.OnChanged(a);

    // A change opens the pooled file and attaches a new editor page for it only when an
    // ImageEditorPage is the active tool.
    if (AppBootstrap.GetMainForm().IsActiveToolType<ImageEditorPage>())
    {
      Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313600271), false);
      Attach(new ImageEditorPage(document), document);
    }
  }

  public void OnSelectionChanged(PathSegment a)
  {
  }

  public void ClearBusy() => SetActive(false);


  public CommandResult ExecuteCommand(ProgressCallback a, CompletionCallback d, DisplacementSettings o)
  {
    if (!IsSupported())
    {
      AppBootstrap.WriteHeadlessLine(StringPool.GetString(313596563));
      return CommandResult.Error;
    }

    // Reporting runs before the empty check, so a false result cancels even with nothing selected.
    // An empty selection that passes reporting is rejected, with the part id added to the message.
    if (!SelectionHelper.ReportItemsWithData(o.selectedObjects))
      return CommandResult.Cancelled;

    if (o.selectedObjects.Count == 0)
    {
      AppBootstrap.WriteHeadlessLine(StringPool.GetString(313643042) + o.PartId.ToString());
      return CommandResult.InvalidArguments;
    }

    PrintSession.SetActiveOverlay(new ImageSliceTask(a, d, o));
    PrintSession.GetActiveOverlay().SetActive(false);

    return CommandResult.BackgroundWorkStarted;
  }

  public override CommandResult Execute(params string[] a)
  {
    DisplacementSettings invokerArgs = new DisplacementSettings();
    return !invokerArgs.ValidateFilters(a) ? CommandResult.InvalidArguments : ExecuteCommand((ProgressCallback) null, (CompletionCallback) null, invokerArgs);
  }

  public override void Persist()
  {
    DisplacementSettings args = new DisplacementSettings();
    AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + args.DescribeProperties());
  }
}

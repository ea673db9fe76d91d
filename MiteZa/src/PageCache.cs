/*
 * A settings panel gathers two deviation values and a finish-infill choice, starts a mesh-building
 * overlay on the models in view and, once it completes without errors, records the resulting node
 * in the active document. While that overlay exists, the panel ignores refresh requests; a
 * completion that finds no overlay returns without finishing. Beside it sit a persistable support
 * element with no extra properties of its own and a static helper that adds one tip beam to
 * caller-owned lists. A report command writes one line per model, and a delete command gathers
 * supports split from the models in view into a single recorded action after the user confirms.
 */
using MiteZa;
using MiteZa.objects;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class PageCache : ProgressDialogBase
{
    #region Constructors

    /// <summary>
    /// The constructor subscribes to selection changes under this instance's id, so the panel
    /// re-evaluates its enabled state whenever the selection changes. It then calls RefreshPanel
    /// once for the current state.
    /// </summary>
    public PageCache(Document document)
        : base(document, ResourceStrings.LocalizedString187(), typeof(DemoSceneRenderer))
    {
        Initialize();
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(new Action<SelectionChangedMessage>(OnSelectionChanged), GetInstanceId());
        RefreshPanel();
    }

    #endregion

    #region Private Fields

    private Label2 _guiGroup;
    private GridLayout _gridLayout;
    private StatusLabel _lblHeader;
    private StatusLabel _lblSurfDeviation;
    private NumericInput _numSurfDeviation;
    private StatusLabel _lblMinDeviation;
    private NumericInput _numMinDeviation;
    private IPreviewItem _chkPreview;
    private IPreviewItem _chkFinishInfill;

    #endregion

    #region Protected Methods

    /// <summary>
    /// Builds the group and its two-column grid: column widths 70 and 30, with labels on the left
    /// and numeric inputs on the right. The header and the finish-infill checkbox each take a row
    /// of their own.
    /// </summary>
    protected override void CreateControls()
    {
        InitializeControls(true);
        _guiGroup = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.LocalizedString187(), null);
        _gridLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        _lblHeader = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.LocalizedString188());
        _lblSurfDeviation = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.ResourceString116());
        _numSurfDeviation = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313606077), 1f, 0.1f, 30f, 0.1f, StringPool.GetString(313765065), string.Empty);
        _lblMinDeviation = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.GetText244());
        _numMinDeviation = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313613123), 8f, 2f, 100f, 0.1f, StringPool.GetString(313765065), string.Empty);
        _chkPreview = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313613106), ResourceStrings.LocalizedString271(), true, string.Empty);
        _chkFinishInfill = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313613091), ResourceStrings.GetString003(), false, string.Empty);
        _gridLayout.AddColumns(new float[] { 70f, 30f });
        _gridLayout.AddRow(new object[] { _lblHeader });
        _gridLayout.AddRow(new object[] { _lblSurfDeviation, _numSurfDeviation });
        _gridLayout.AddRow(new object[] { _lblMinDeviation, _numMinDeviation });
        _gridLayout.AddRow(new object[] { _chkFinishInfill });
        _guiGroup.AddChild(_gridLayout);
        // The group and the inherited layout are added together to the inherited source
        // collection, so the group appears above the shared controls.
        source.AddItems(new INamedObject[] { _guiGroup, layout });
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        // When isRunning is set, the same trigger cancels the running task instead of starting another.
        if (!isRunning)
        {
            // ToList copies the models in view at start time, so the builder works on a fixed
            // list. Minimum deviation is passed before surface deviation, followed by the preview
            // flag.
            PrintSession.SetActiveOverlay(new FaceMeshBuilder(new ProgressCallback(ReportProgress), new CompletionCallback(OnMeshCompleted), ((IEnumerable<StlModel>)PrintSession.GetModelsForView()).ToList<StlModel>(), _numMinDeviation.GetValue(), _numSurfDeviation.GetValue(), _chkPreview.GetValue()));
            ShowRunningState();
            // The new overlay is made inactive right after the panel switches to its running
            // state.
            PrintSession.GetActiveOverlay().SetActive(false);
            return;
        }

        CancelCurrentTask();
    }

    /// <summary>
    /// The callback may arrive off the main thread, so all handling runs through InvokeOnMain.
    /// </summary>
    private void OnMeshCompleted(bool hasError, object result, string errorList)
    {
        SelectionHelper.InvokeOnMain(delegate
        {
            // A missing overlay means the run has already been torn down, so nothing is written
            // and FinishWithMessage is not called.
            if (PrintSession.GetActiveOverlay() == null)
            {
                return;
            }

            // The error text is written even when it is empty.
            PrintSession.GetActiveOverlay().WriteLine(errorList);

            // The result is used only when there is no error flag and no error text. In that case
            // it is cast to CompositeNode, so any other result type would throw here.
            if (!hasError && string.IsNullOrEmpty(errorList))
            {
                CompositeNode o = (CompositeNode)result;
                PrintSession.ActiveDocument.RecordAction(o, false);

                if (_chkFinishInfill.GetValue())
                {
                    ToolbarCommands.TransparentView.RaiseChanged();
                }

                // The tip dialog appears after each successful run until the user ticks its
                // checkbox. The setting is then cleared and saved, so the dialog stays hidden
                // afterwards.
                if (PrintSession.GetAppSettings().FinishInfillShowTip)
                {
                    ChartPreviewPanel o2 = new ChartPreviewPanel(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313606087), true), ResourceStrings.GetString025() + StringPool.GetString(313760777) + ResourceStrings.GetString078(), ResourceStrings.GetString038(), IconCache.GetIcon(typeof(SupportSketch), null));
                    o2.Update();

                    if (o2.IsChecked())
                    {
                        PrintSession.GetAppSettings().FinishInfillShowTip = false;
                        SettingsManager.SaveSettings(PrintSession.GetAppSettings(), string.Empty);
                    }
                }
            }

            base.FinishWithMessage(null);
        });
    }

    private void OnSelectionChanged(SelectionChangedMessage message)
    {
        RefreshPanel();
    }

    /// <summary>
    /// Refreshing is skipped while an overlay exists, so selection changes during a run do not
    /// toggle the panel.
    /// </summary>
    protected override void RefreshPanel()
    {
        if (PrintSession.GetActiveOverlay() != null)
        {
            return;
        }

        // isLoaded is true only for the duration of the OnActiveChanged call. The panel counts as
        // enabled when the model count category is above zero.
        isLoaded = true;
        OnActiveChanged(PrintSession.GetModelCountCategory() > 0);
        isLoaded = false;
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    protected override void OnActiveChanged(bool isEnabled)
    {
        base.OnActiveChanged(isEnabled);
        // The group's visibility follows the enabled state, so the controls are hidden when there
        // are no models.
        _guiGroup.SetIsVisible(isEnabled);
    }

    #endregion
}

/// <summary>
/// A support element that adds no persisted properties of its own. Its write and read both hinge on
/// the same validation flag.
/// </summary>
[FileType(MiteZa.io.FTypes.FSupportInternalProp)]
internal sealed class SupportTipBuilder : AttachedLine, IPersistable
{
    #region Public Properties

    /// <summary>
    /// Zero is written as the depth marker because the type stores no fields of its own.
    /// </summary>
    public short PropertyCount
    {
        get
        {
            return 0;
        }
    }

    #endregion

    #region Public Methods

    public new void WriteProperties(DataWriter writer)
    {
        // When TypeRegistry.IsValidating is set, base data is skipped and only the depth marker is
        // written; ApplyPostProcess must follow the same rule so reads stay in step with writes.
        if (!TypeRegistry.IsValidating)
        {
            base.WriteProperties(writer);
        }

        TypeRegistry.ApplyDepth(writer, PropertyCount);
    }

    /// <summary>
    /// This must mirror WriteProperties exactly. Base data is read only when not validating, and
    /// the depth marker is always read.
    /// </summary>
    public new void ReadProperties(ISettingsReader reader)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.ReadProperties(reader);
        }

        TypeRegistry.LoadDepth(reader);
    }

    /// <summary>
    /// Gets a copy of this instance.
    /// </summary>
    public SupportTipBuilder CloneTyped()
    {
        return (SupportTipBuilder)CreateClone();
    }

    /// <summary>
    /// Creates a copy of instance.
    /// </summary>
    protected override Part CreateClone()
    {
        SupportTipBuilder fStl = (SupportTipBuilder)base.CreateClone();
        // The GetSettings data is copied separately after the base clone, so the clone does not share it
        // with the source.
        fStl.SetSettings(GetSettings().Clone());

        return fStl;
    }

    /// <summary>
    /// Populates the support tips.
    /// </summary>
    public static void AddSupportTip(
        Vector32 supportTipX,
        Vector32 supportUnitY,
        Vector32 supportTipXY,
        Vector32 supportUnitZ,
        FSupportInternalPropSettings supportSettings,
        StlModel obj,
        List<BeamNode> vertices,
        List<Beam> edges,
        List<BeamElement> plines)
    {
        // Each endpoint is pulled back along its direction by TipContactDepth. For example, a tip
        // at (0,0,10) with direction (0,0,1) and depth 0.5 moves to (0,0,9.5).
        supportTipX -= supportUnitY * supportSettings.TipContactDepth;
        supportTipXY -= supportUnitZ * supportSettings.TipContactDepth;
        // Both nodes take DiameterTop as their size, while the beam uses TipBeamDiameter at both
        // ends.
        BeamNode fPoint = new BeamNode(NodeKind.Point, ref supportTipX, supportSettings.DiameterTop);
        BeamNode fPoint2 = new BeamNode(NodeKind.Point, ref supportTipXY, supportSettings.DiameterTop);
        Beam item = new Beam(SupportGeometryMapping.ToSupportShape(supportSettings.Type), BeamKind.Toolpath, fPoint, fPoint2, supportSettings.TipBeamDiameter, supportSettings.TipBeamDiameter);
        // Both nodes are appended before the beam that joins them. The caller owns the lists, and
        // results accumulate across calls.
        vertices.Add(fPoint);
        vertices.Add(fPoint2);
        edges.Add(item);
    }

    #endregion
}

internal sealed class PartReportCommand : DocumentBase
{
    #region Public Constructors

    public PartReportCommand() : base(StringPool.GetString(313595269))
    {
        SetTag(StringPool.GetString(313595500));
        SetDescription(StringPool.GetString(313595500));
        SetExpanded(false);
        SetVisible(true);
        SetPriority(0);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Gets the name of the control image.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName()
    {
        return ResourceStrings.ResourceString313727444();
    }

    /// <summary>
    /// Gets the tooltip.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString313727444();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
    }

    public override CommandResult Execute(params string[] obj)
    {
        foreach (StlModel sEntity in PrintSession.Models)
        {
            // Writes one line per model: id, name, total width, and the clip box minimum and
            // maximum. The numbers share a single format string, and the separators come from
            // pooled strings.
            AppBootstrap.WriteHeadlessLine(sEntity.Id.ToString() + StringPool.GetString(313765082) + sEntity.Name + StringPool.GetString(313765082) + sEntity.GetTotalWidth().ToString(StringPool.GetString(313762683)) + StringPool.GetString(313595484) + CoreExtensions.ToFormattedString(sEntity.GetClipBox().GetMin(), StringPool.GetString(313762683)) + StringPool.GetString(313595471) + CoreExtensions.ToFormattedString(sEntity.GetClipBox().GetMax(), StringPool.GetString(313762683)));
        }

        return CommandResult.Success;
    }

    public override void Persist()
    {
        // Writes the title with one pooled substring removed.
        AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty));
    }

    #endregion
}

/// <summary>
/// Deletes supports from the models in view after the user confirms.
/// </summary>
[MenuItem(CommandCategory.Supports, "This command will delete supports on selected parts.", 0)]
internal sealed class DeleteSupportsCommand : ToolWindowBase
{
    #region Constructors

    public DeleteSupportsCommand()
        : base(StringPool.GetString(313601882))
    {
        SetTag(StringPool.GetString(313744191));
        SetDescription(StringPool.GetString(313744191));
        SetItemType(typeof(GridIcon));
        SetCategory(ResourceStrings.ResourceString185());
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Gets the name of the control image.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName()
    {
        return ResourceStrings.ResourceString087();
    }

    /// <summary>
    /// Gets the tooltip.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString087();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);

        // With no models, a selection warning is shown and nothing else happens.
        if (PrintSession.GetModelCountCategory() == 0)
        {
            SelectionHelper.ShowSelectionWarning();
            return;
        }

        if (AppBootstrap.GetLogger().Confirm(ResourceStrings.LocalizedString3232(), ResourceStrings.GetText119()))
        {
            CompositeNode list = new CompositeNode();
            foreach (StlModel fStl in PrintSession.GetModelsForView())
            {
                // Supports are split off each model. Only results that have children are merged
                // into the combined list.
                CompositeNode supports = fStl.SplitChildren(true, true);
                if (supports.HasChildren())
                {
                    list.AddRange(supports.Children);
                }
            }

            // Recording happens once for all models together, and only when something was
            // collected, so a run with no supports records nothing.
            if (list.HasChildren())
            {
                PrintSession.ActiveDocument.RecordAction(list, false);
            }
        }
    }

    #endregion
}

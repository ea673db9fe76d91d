/*
 * Groups several loosely related pieces: a render item base that builds or refreshes its GL
 * objects on demand, a persisted part with a fixed five-slot property record, two menu commands, a
 * temporary draw-state wrapper and two plain data holders. RenderItem is driven by callers marking
 * it dirty and then calling TryUpdate on the main thread. TryUpdate either tears down and rebuilds
 * the GL objects or only refreshes the buffers, depending on whether a layout exists and whether
 * the version moved. Part2 writes and reads its properties in one fixed order and can turn a list
 * of grid cells into connected edge chains. The nesting command chooses between two overlay
 * workers from its settings, and the export command picks a destination by job type before
 * starting a polling export session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using MiteZa;
using MiteZa.fsettings.public_objects;
using MiteZa.objects;

/// <summary>
/// Base for items whose GL objects, a vertex array and three buffers, are created lazily.
/// Subclasses supply ResetState for a full rebuild and UpdateBuffers for an in-place refresh, and
/// TryUpdate chooses between them.
/// </summary>
internal abstract class RenderItem : IResettable, IPickable
{
    /// <summary>
    /// A difference between CurrentVersion and AppliedVersion forces TryUpdate to rebuild rather
    /// than refresh. TryUpdate copies the current value across after each pass.
    /// </summary>
    protected int CurrentVersion;
    protected int AppliedVersion;
    /// <summary>
    /// Zero makes TryUpdate do nothing and return false; divided by Resolution it gives GetId.
    /// </summary>
    protected int ItemCount;
    public string Title;
    public int Resolution;
    /// <summary>
    /// Read by HasFlag as the first index of this item's range; _mask is compared with
    /// DragLimits.Selected there.
    /// </summary>
    uint _flags;
    uint _mask;

    public abstract void ResetState();
    protected abstract void UpdateBuffers();

    /// <summary>
    /// -1 marks a GL handle as not created. Apply deletes any handle that is set and writes -1
    /// back, and HasLayout looks only at LayoutHandle.
    /// </summary>
    protected int LayoutHandle = -1;
    protected int BoundsHandle = -1;
    protected int RotationHandle = -1;
    protected int OutlineHandle = -1;

    public Matrix42 Mode = Matrix42.Identity;
    public bool Dirty = true;

    public RenderItem(string title, int resolution) { Title = title; Resolution = resolution; }

    public uint GetFlags()
    {
        return _flags;
    }

    public void SetFlags(uint value)
    {
        _flags = value;
    }

    public uint GetMask()
    {
        return _mask;
    }

    public void SetMask(uint value)
    {
        _mask = value;
    }

    /// <summary>
    /// Integer division drops the remainder, so ItemCount 14 with Resolution 4 gives 3. A
    /// Resolution of 0 throws DivideByZeroException.
    /// </summary>
    public int GetId()
    {
        return ItemCount / Resolution;
    }

    /// <summary>
    /// True only when atIndex lies in the half-open range from GetFlags() to GetFlags() plus
    /// GetId() and the mask equals DragLimits.Selected. With flags 10 and GetId() 3, indices 10 to
    /// 12 pass the range checks while 9 and 13 return false. The uint-plus-int sum is computed as
    /// long, so it cannot wrap.
    /// </summary>
    public bool HasFlag(uint atIndex)
    {
        if (atIndex < GetFlags())
            return false;
        else if (atIndex >= GetFlags() + GetId())
            return false;
        return DragLimits.Selected == GetMask();
    }

    public void RequestUpdate()
    {
        Dirty = true;
    }
    /// <summary>
    /// Invalidation through IResettable only marks the item dirty; it does not touch any GL object.
    /// </summary>
    void IResettable.Invalidate() => RequestUpdate();

    public void ClearDirty()
    {
        Dirty = false;
    }

    public bool HasLayout()
    {
        return LayoutHandle != -1;
    }

    /// <summary>
    /// Returns false without changing state when called off the main thread or with no items.
    /// Otherwise it returns true, whether or not any work was needed.
    /// </summary>
    protected bool TryUpdate()
    {
        if (!SelectionHelper.IsOnMainThread())
            return false;

        if (ItemCount == 0)
            return false;

        if (Dirty)
        {
            // A full rebuild happens when there is no layout yet or the version changed since the
            // last pass. Otherwise only the buffers are refreshed.
            if (!HasLayout() || AppliedVersion != CurrentVersion)
            {
                // Existing GL objects are deleted before ResetState so the rebuild starts from
                // cleared handles; with no layout there is nothing to delete.
                if (HasLayout())
                {
                    Apply();
                }
                ResetState();
            }
            else
            {
                UpdateBuffers();
            }
            AppliedVersion = CurrentVersion;
            // Must come after Apply, because Apply calls RequestUpdate and sets Dirty again.
            // Clearing it here stops the next TryUpdate from rebuilding once more.
            ClearDirty();
        }

        return true;
    }

    public virtual void Reset() { }

    /// <summary>
    /// Does nothing off the main thread. Otherwise it marks the item dirty and deletes each buffer
    /// and the vertex array that exists, resetting each handle to -1, so a second call deletes
    /// nothing and HasLayout turns false.
    /// </summary>
    public virtual void Apply()
    {
        if (!SelectionHelper.IsOnMainThread())
            return;
        RequestUpdate();

        if (BoundsHandle != -1)
        {
            AppBootstrap.GetDeviceService().GlDeleteBuffer(BoundsHandle);
            BoundsHandle = -1;
        }
        if (RotationHandle != -1)
        {
            AppBootstrap.GetDeviceService().GlDeleteBuffer(RotationHandle);
            RotationHandle = -1;
        }

        if (OutlineHandle != -1)
        {
            AppBootstrap.GetDeviceService().GlDeleteBuffer(OutlineHandle);
            OutlineHandle = -1;
        }

        if (LayoutHandle != -1)
        {
            AppBootstrap.GetDeviceService().GlDeleteVertexArray(LayoutHandle);
            LayoutHandle = -1;
        }
    }
}

/// <summary>
/// A part with id, name, visibility, colour, selection state and a StlModel reference. Only id,
/// name, visibility and colour are persisted; selection and Style are not. The drawing, hit-testing
/// and preparation hooks do nothing here.
/// </summary>
[FileType(MiteZa.io.FTypes.FCriticalFeature)]
public class Part2 : IPersistable, IDisposable
{
    Guid _id;
    string _name;
    bool _visible;
    SKColor _color;
    bool _selected;
    public StlModel Style;

    /// <summary>
    /// For reading back: Deserialize sets the id, name, visibility and colour.
    /// </summary>
    public Part2()
    {
    }

    /// <summary>
    /// Gives the part a fresh Guid, so two parts built from the same arguments still have different
    /// ids. The part starts visible and unselected.
    /// </summary>
    public Part2(string title, SKColor colors, StlModel stl)
    {
        this.Style = stl;
        SetVisible(true);
        SetName(title);
        SetId(Guid.NewGuid());
        SetColor(colors);
    }

    public Guid GetId()
    {
        return this._id;
    }

    public void SetId(Guid value)
    {
        this._id = value;
    }

    public string GetName()
    {
        return this._name;
    }

    public void SetName(string value)
    {
        this._name = value;
    }

    public bool IsVisible()
    {
        return this._visible;
    }

    public void SetVisible(bool value)
    {
        this._visible = value;
    }

    public SKColor GetColor()
    {
        return this._color;
    }

    public void SetColor(SKColor value)
    {
        this._color = value;
    }

    /// <summary>
    /// Count handed to TypeRegistry.ApplyDepth; it matches the five values WriteProperties writes.
    /// </summary>
    public short PropertyCount => 5;

    /// <summary>
    /// The slot order is the stored format. ReadProperties reads the same five values in the same
    /// order, so inserting or reordering a write here breaks reading back.
    /// </summary>
    public void WriteProperties(DataWriter bt)
    {
        TypeRegistry.ApplyDepth(bt, PropertyCount);
        bt.Write(GetId());         // 1
        bt.Write(GetName());       // 2
        bt.Write(IsVisible());     // 3
        // Slot 4 is written as 0u; ReadProperties reads it and discards it.
        bt.Write(0u);              // 4
        bt.Write(GetColor());      // 5
    }

    public void ReadProperties(ISettingsReader st)
    {
        TypeRegistry.LoadDepth(st);
        SetId(st.GetGuid());
        SetName(st.GetText());
        SetVisible(st.GetBool());
        st.GetUInt();
        SetColor(st.GetSkColor());
    }

    public bool IsSelected()
    {
        return this._selected;
    }

    public void SetSelected(bool value)
    {
        this._selected = value;
    }

    /// <summary>
    /// MemberwiseClone makes a shallow copy, with only Style replaced. The clone keeps the same
    /// Guid, name, colour, visibility and selection and shares any referenced objects. Because the
    /// id is shared, RemoveOwnedItems on either copy removes the same support points.
    /// </summary>
    public virtual Part2 CloneWith(StlModel stl)
    {
        var retVal = (Part2)MemberwiseClone();

        retVal.Style = stl;

        return retVal;
    }

    public virtual bool HitTest(uint index)
    {
        return false;
    }

    public virtual void Draw(FoldableMesh slice, List<SupportPoint> sliceTools, float startZ, float layerheight, bool edges, float linewidth, bool fill, float fillthickness, Vector32[] vertices, Vector32[] normals, float[] values, bool[] flags)
    {
    }

    public virtual void AssignStyle(StlModel stl)
    {
        this.Style = stl;
    }

    /// <summary>
    /// Empties arrayOfPoints and appends one edge chain per starting cell to arrayOfTmpPoints. A
    /// chain starts from the first remaining cell and follows its Column to a cell holding that
    /// value in Row, added as is, or in Column, added with row, column and spans swapped; it
    /// continues from the far end. Example: cells (1,2), (3,2), (3,5) give one chain (1,2), (2,3),
    /// (3,5).
    /// </summary>
    protected void GroupChains(List<GridCell> arrayOfPoints, List<List<Edge>> arrayOfTmpPoints)
    {
        int count = arrayOfPoints.Count;
        // x counts cells taken from the list, and the outer loop runs until every cell counted at
        // entry is in some chain. An empty list produces no chains.
        int x = 0;
        while (x < count)
        {
            List<Edge> listWithPoints = new List<Edge>();

            GridCell currentPoint = arrayOfPoints.First();

            arrayOfPoints.Remove(currentPoint);

            listWithPoints.Add(new Edge(currentPoint));

            x++;

            int tail = currentPoint.Column;
            while (tail != -1)
            {
                GridCell nextPoint = arrayOfPoints.Where(p => p.Row == tail || p.Column == tail).FirstOrDefault();
                // A result whose Row and Column are both 0 is taken as no further match and closes
                // the current chain.
                if (nextPoint.Row == 0 && nextPoint.Column == 0)
                {
                    tail = -1;
                }
                else if (nextPoint.Row == tail)
                {
                    // found completed link
                    arrayOfPoints.Remove(nextPoint);
                    x++;
                    listWithPoints.Add(new Edge(nextPoint.Row, nextPoint.Column, nextPoint.RowSpan, nextPoint.ColumnSpan));
                    tail = nextPoint.Column;
                }
                else if (nextPoint.Column == tail)
                {
                    // found upsidedown link
                    arrayOfPoints.Remove(nextPoint);
                    x++;
                    listWithPoints.Add(new Edge(nextPoint.Column, nextPoint.Row, nextPoint.ColumnSpan, nextPoint.RowSpan));
                    tail = nextPoint.Row;
                }
            }

            arrayOfTmpPoints.Add(listWithPoints);
        }
    }

    /// <summary>
    /// Removes every support point whose Id equals this part's Guid and returns how many were
    /// removed, or 0 when none match. The matches are collected with ToList first so the list is
    /// not changed while it is being enumerated.
    /// </summary>
    public virtual int RemoveOwnedItems(List<SupportPoint> sliceTools)
    {
        List<SupportPoint> removedItems = sliceTools.Where(item => item.Id == GetId()).ToList();

        foreach (SupportPoint item in removedItems)
        {
            sliceTools.Remove(item);
        }
        return removedItems.Count;
    }

    public virtual void OnPrepare(FoldableMesh _) { }

    public virtual void Dispose() { }
}

/// <summary>
/// Menu command for nesting. OnChanged attaches a settings panel, Execute validates arguments and
/// starts a run, and Persist prints the description of default settings.
/// </summary>
[MenuItem(CommandCategory.Move, "There are 2 nesting algoritms included in the program. The first is a regular rectangular algoritm that is fast. It uses the bounding box of each object to place objects. The second is a more advanced irregular shape algoritm. This algoritm determines how irregular shaped parts are best positioned together to minimize the total area. You can give in how many rotations per part should be tried. More rotations means equally more computation time. ", 0)]
internal sealed class NestingPlugin : DocumentBase
{
    public NestingPlugin() : base(StringPool.GetString(313759568))
    {
        SetTag(StringPool.GetString(313727143));
        SetDescription(StringPool.GetString(313699415));
        SetFrozen(true);
        SetItemType(typeof(PanelGridLayer));
        SetVisible(true);
        SetCategory(ResourceStrings.ResourceText009());
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceText223();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceText230();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // The panel is only built and attached when the main form's active tool is a
        // NestingSettingsPanel; otherwise only the base handling runs.
        if (AppBootstrap.GetMainForm().IsActiveToolType<NestingSettingsPanel>())
        {
            var document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313593940), false);
            var panel = new NestingSettingsPanel(document, ShouldUseEldera());
            Attach(panel, document);
        }
    }

    /// <summary>
    /// The Eldera and ElderaLTE white labels always get true; any other label depends on
    /// HasPaidLicense.
    /// </summary>
    public bool ShouldUseEldera()
    {
        if (UiTheme.GetWhiteLabel() == WhiteLabel.Eldera || UiTheme.GetWhiteLabel() == WhiteLabel.ElderaLTE)
            return true;

        return HasPaidLicense();
    }


    public CommandResult StartNesting(ProgressCallback progress, ExportContext context, NestingSettings settings, bool active)
    {
        // Null or empty nest areas are replaced by one default area built from the current machine
        // and converted to points. This writes into the caller's settings object.
        if (settings.NestAreas == null || settings.NestAreas.Count == 0)
        {
            var nestArea = NestAreaFactory.CreateDefaultNestArea(PrintSession.GetCurrentMachine(), 0f);
            settings.NestAreas = new List<List<Vector2>>();
            settings.NestAreas.Add(NestAreaFactory.ToPoints(nestArea));
        }

        // IrregularShapeNesting selects NestingPlanner, otherwise NestingWorker. Either one
        // becomes the active overlay and then receives the active flag, and the method returns
        // BackgroundWorkStarted without waiting for the run.
        if (settings.IrregularShapeNesting)
        {
            PrintSession.SetActiveOverlay(new NestingPlanner(progress, context, settings));
        }
        else
        {
            PrintSession.SetActiveOverlay(new NestingWorker(progress, context, settings));
        }

        PrintSession.GetActiveOverlay().SetActive(active);

        return CommandResult.BackgroundWorkStarted;
    }

    /// <summary>
    /// Arguments are checked against a fresh NestingSettings. On failure nothing starts and
    /// InvalidArguments is returned; otherwise the run starts inactive, with no progress callback
    /// or export context.
    /// </summary>
    public override CommandResult Execute(params string[] args)
    {
        var settings = new NestingSettings();
        if (!settings.ValidateFilters(args))
        {
            return CommandResult.InvalidArguments;
        }

        return StartNesting(null, null, settings, false);
    }

    public override void Persist()
    {
        var settings = new NestingSettings();
        // Writes one line: the title with one pooled string removed, another pooled string, then
        // the property description of a default NestingSettings.
        AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + settings.DescribeProperties());
    }
}

/// <summary>
/// Menu command that exports a busy job again. It picks a destination according to the job type,
/// prepares the export, then runs it in a polling session.
/// </summary>
[MenuItem(CommandCategory.Job, "Export a previously sliced print job to a new file. This features gives you the ability to edit\r\npredefined features of a slice job file. It depends on the file format used what is editable.", 0)]
internal sealed class ExportJobPlugin : DocumentBase
{
    public ExportJobPlugin() : base(StringPool.GetString(313597647))
    {
        SetTag(StringPool.GetString(313721568));
        SetDescription(StringPool.GetString(313721568));
        SetItemType(typeof(WedgeShapeBuilder));

        // With no entries in UiTheme.acyr the command is marked not printable, and OnChanged also
        // stops for file exporters in that case.
        if (UiTheme.acyr.Count == 0)
        {
            SetPrintable(false);
        }

        SetCategory(ResourceStrings.ResourceString242());
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString257();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString257();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);

        // Only the first marker reporting busy is exported. With none, an info message is shown
        // and nothing else happens.
        var job = PrintSession.Markers.FirstOrDefault(item => item.GetIsBusy());
        if (job == null)
        {
            AppBootstrap.GetLogger().ShowInfoWithTitle(ResourceStrings.ResourceText247(), ResourceStrings.ResourceString313706644());
            return;
        }

        // A FileExporter gets a dialog filtered to types matching its extension, a zipped job gets
        // one filtered to its ZipExtension, and any other job gets a storage picker.
        if (job is FileExporter exporter)
        {
            if (UiTheme.acyr.Count == 0)
                return;

            using (var dialog = AppBootstrap.ResourceProvider.GetLogger())
            {
                // The exporter's extension has a pooled string stripped before it is compared with
                // each type's normalized name.
                dialog.SetFilter(UiTheme.acyr.Where(type => type.GetNormalizedName() == exporter.FileExtension.Replace(StringPool.GetString(313757245), string.Empty)).ToList(), false);
                if (!dialog.ShowDialog())
                    return;

                job.FilePath = dialog.GetFileName();
            }
        }
        else if (job.Zipped)
        {
            using (var dialog = AppBootstrap.ResourceProvider.GetLogger())
            {
                dialog.SetFilter(UiTheme.acyr.Where(type => type.GetNormalizedName() == job.ZipExtension).ToList(), false);
                if (!dialog.ShowDialog())
                    return;

                // The pooled string followed by the zip extension is removed from the chosen name,
                // so FilePath holds the name without that suffix.
                job.FilePath = dialog.GetFileName().Replace(StringPool.GetString(313757245) + job.ZipExtension, string.Empty);
            }
        }
        else
        {
            using (var picker = AppBootstrap.ResourceProvider.GetStorage())
            {
                if (!picker.ShowPicker())
                    return;

                job.FilePath = picker.GetPath();
                job.ZipExtension = string.Empty;
            }
        }

        // A cancelled dialog or a failed InitExport ends the method before any session is created.
        if (!job.InitExport())
            return;

        // PollingTask gets the view's release and progress-update methods as its callbacks, so
        // export progress is reported through this view. The view is disposed when the using block
        // ends.
        using (var view = new SessionView(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313597622), true), ResourceStrings.ResourceString257()))
        {
            IReportSession session = new PollingTask(new ExportContext(view.ScheduleRelease), new ProgressCallback(view.ScheduleTrackUpdate), job);
            view.AttachSession(session);
        }
    }
}

/// <summary>
/// Holds a single project identifier through a property backed by a private field.
/// </summary>
internal sealed class ProjectInfo
{
    private string _projectId;

    public string projectId
    {
        get => this._projectId;
        set => this._projectId = value;
    }
}

/// <summary>
/// Draws Target once with a temporary look. SaveState records colour and selection and applies
/// placement, scale and background colour, Apply draws, and RestoreState undoes each change.
/// </summary>
internal sealed class LayerRenderer2
{
    public FoldableMesh Target;
    public SKColor Background;
    public float Opacity;
    public Matrix42 Placement;
    public Matrix42 FallbackPlacement;

    private bool _hasPlacement;
    private SKColor _previousColor;
    private bool _wasSelected;

    /// <summary>
    /// With a placement, its inverse is kept in FallbackPlacement and _hasPlacement is set; without
    /// one, Placement is identity and no transform is applied. Background defaults to gray and
    /// opacity to 0.5.
    /// </summary>
    public LayerRenderer2(FoldableMesh target, Matrix42? placement = null, SKColor? background = null, float opacity = 0.5f)
    {
        this.Target = target;

        if (placement.HasValue)
        {
            this.Placement = placement.Value;
            this.FallbackPlacement = placement.Value.Inverted();
            this._hasPlacement = true;
        }
        else
        {
            this.Placement = Matrix42.Identity;
        }

        if (background.HasValue)
        {
            this.Background = background.Value;
        }
        else
        {
            this.Background = SKColors.Gray;
        }

        this.Opacity = opacity;
    }

    public void Apply()
    {
        SaveState();

        Target.Draw(null, null, null);

        RestoreState();
    }

    private void SaveState()
    {
        this._previousColor = Target.GetColor();
        this._wasSelected = Target.IsSelected();

        // The target is deselected for the draw and reselected in RestoreState only if it was
        // selected before.
        if (this._wasSelected)
        {
            Target.Deselect();
        }

        if (_hasPlacement)
        {
            // A placement with negative determinant mirrors the geometry and reverses triangle
            // winding, so front faces are switched to clockwise while it is applied.
            if (CoreExtensions.HasNegativeDeterminant(this.Placement))
            {
                AppBootstrap.GetDeviceService().GlFrontFace(FrontFaceDirection.Cw);
            }

            Target.ApplyTransformState(this.Placement);
        }

        // Opacity is passed to ApplyScale, and RestoreState sets the scale back to 1.
        Target.ApplyScale(this.Opacity);
        Target.SetColorClamped(this.Background);
    }

    private void RestoreState()
    {
        if (_hasPlacement)
        {
            if (CoreExtensions.HasNegativeDeterminant(this.Placement))
            {
                // Winding is set back to counter-clockwise, the GL default, and not to whatever
                // was set before SaveState.
                AppBootstrap.GetDeviceService().GlFrontFace(FrontFaceDirection.Ccw);
            }

            // Applies the Inverted form of the same placement, the one FallbackPlacement holds, so the
            // target's transform is restored.
            Target.ApplyTransformState(this.Placement.Inverted());
        }

        Target.ApplyScale(1f);
        Target.SetColorClamped(this._previousColor);

        if (this._wasSelected)
        {
            Target.Select();
        }
    }
}

/// <summary>
/// Settings record for one numeric control: value, default, limits, alarm limits, step, decimal
/// count, display text, unit and visibility and enabled flags. No property checks another, so
/// nothing keeps currentvalue between minvalue and maxvalue.
/// </summary>
internal sealed class ControlParameter3
{
    private string _type;
    private double _currentValue;
    private double _defaultValue;
    private double _maxValue;
    private double _minValue;
    private double _maxAlarmValue;
    private double _minAlarmValue;
    private double _stepValue;
    private int _decimal;
    private string _tooltip;
    private string _showName;
    private string _unit;
    private bool _visible;
    private bool _enable;

    public string type { get => this._type; set => this._type = value; }
    public double currentvalue { get => this._currentValue; set => this._currentValue = value; }
    public double defaultvalue { get => this._defaultValue; set => this._defaultValue = value; }
    public double maxvalue { get => this._maxValue; set => this._maxValue = value; }
    public double minvalue { get => this._minValue; set => this._minValue = value; }
    public double maxalarmvalue { get => this._maxAlarmValue; set => this._maxAlarmValue = value; }
    public double minalarmvalue { get => this._minAlarmValue; set => this._minAlarmValue = value; }
    public double stepvalue { get => this._stepValue; set => this._stepValue = value; }
    public int @decimal { get => this._decimal; set => this._decimal = value; }
    public string tooltip { get => this._tooltip; set => this._tooltip = value; }
    public string showname { get => this._showName; set => this._showName = value; }
    public string unit { get => this._unit; set => this._unit = value; }
    public bool visible { get => this._visible; set => this._visible = value; }
    public bool enable { get => this._enable; set => this._enable = value; }
}

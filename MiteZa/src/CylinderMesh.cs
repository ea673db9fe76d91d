/*
 * Builds a segmented mesh in which num identical boxes are fanned around an axis running between
 * two points, and stores its segment count through the settings writer and reader. The same file
 * defines a small preview glyph and a slice-curves command. That command compacts the layers of
 * stale slice models and records the changed models as one composite action. A progress dialog
 * collects orientation settings from its controls, starts the orientation command in the
 * background, and uses the same button to cancel it. An exporter flattens every filtered model
 * into an XML document, serializes it into memory, and writes it as a single entry of a zip file.
 */
using MiteZa;
using MiteZa.fsettings;
using MiteZa.io;
using MiteZa.objects;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

/// <summary>
/// Mesh of num radial box segments between two points; the geometry is built in a unit space where
/// the axis runs from z 0 to 1, and is then placed by the transforms applied in the constructor.
/// </summary>
[FileType(FTypes.FCylinderCross)]
internal sealed class CylinderMesh : FoldableMesh, IPersistable
{
    /// <summary>
    /// Segment count; BuildGeometry, both stretch loops, the area and volume formulas and WriteData
    /// all read it, so it must be set before geometry is built.
    /// </summary>
    private int num;

    public CylinderMesh(SKColor color, Vector32 x1, float length, Vector32 x2, float width, int num, bool inner = false, bool open = false, float height = 0f) : base(color)
    {
        // byHalf and widthHalf become width1 and width2 of BuildGeometry, the radial reach of the
        // near and far faces of each box.
        float byHalf = length / 2f;
        float widthHalf = width / 2f;

        // Must run before BuildGeometry, which sizes its vertex and triangle arrays from the
        // segment count.
        SetSegmentCount(num);

        Vector32 c1;
        Vector32 c2;

        c1 = x1;
        c2 = x2;

        float dist = (c2 - c1).Length();

        // The mesh is built in unit height and later scaled by dist along Up, so height is
        // divided by dist to keep its real size after scaling.
        BuildGeometry(height / dist, byHalf, widthHalf);


        // Only the third component is scaled, so the unit-height axis of the mesh becomes dist
        // long while radial sizes stay as built.
        Matrix42 scaling = Matrix42.CreateScale(1, 1, dist, Vector32.Zero);

        Matrix42 rotation = Matrix42.CreateRotationBetween(Vector32.Up, c2 - c1, Vector32.Zero);

        Matrix42 translation = Matrix42.CreateTranslation(c1.X, c1.Y, c1.Z);

        // The order is scale, then rotate Up onto c2 - c1, then move to c1. Scaling after the
        // rotation would stretch along the wrong axis.
        ApplyTransformState(scaling);
        ApplyTransformState(rotation);
        ApplyTransformState(translation);

        // The bounds are the unit local box (x and y from -0.5 to 0.5, z from 0 to 1) whatever the
        // widths passed in.
        this.SetBounds(new BoundingBox3(new Vector32(-0.5f, -0.5f, 0), new Vector32(0.5f, 0.5f, 1)));

    }

    public int GetSegmentCount()
    {
        int result = this.num;
        return result;
    }

    public void SetSegmentCount(int n)
    {
        this.num = n;
    }

    /// <summary>
    /// Always 1, matching the single integer that WriteData writes after the depth.
    /// </summary>
    public short PropertyCount
    {
        get
        {
            short result = 1;
            return result;
        }
    }

    /// <summary>
    /// ReadData must consume exactly what is written here and in the same order, under the same
    /// TypeRegistry.IsValidating condition. PropertyCount counts the single value written after the depth.
    /// </summary>
    public void WriteData(DataWriter writer)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.WriteProperties(writer);
        }
        TypeRegistry.ApplyDepth(writer, PropertyCount);
        writer.Write(GetSegmentCount());
    }

    /// <summary>
    /// Mirrors WriteData step for step; only the segment count is restored here, and this method
    /// does not rebuild geometry from it.
    /// </summary>
    public void ReadData(ISettingsReader reader)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.ReadProperties(reader);
        }
        TypeRegistry.LoadDepth(reader);
        SetSegmentCount(reader.GetInt());
    }

    public CylinderMesh CloneShape()
    {
        CylinderMesh result = (CylinderMesh)CloneCore();
        return result;
    }

    protected override FoldableMesh CloneCore()
    {
        CylinderMesh o = (CylinderMesh)base.CloneCore();
        return o;
    }

    /// <summary>
    /// Each segment's near-face edge from vertex 0 to 1 and the parallel edge from 3 to 2 are
    /// scaled about their inner end. fact comes from segment 0's world-space edge, e.g. an edge of
    /// 4 and length 6 give 1.5, so vertex 1 becomes v0 + 1.5·(v1 − v0); the one factor is used for
    /// every segment.
    /// </summary>
    public void StretchX(float length)
    {
        float fact = length / GetFirstEdgeLength();
        for (int i = 0; i < GetSegmentCount(); i++)
        {
            GetVertices()[i * 8 + 1] = GetVertices()[i * 8 + 0] + fact * (GetVertices()[i * 8 + 1] - GetVertices()[i * 8 + 0]);
            GetVertices()[i * 8 + 2] = GetVertices()[i * 8 + 3] + fact * (GetVertices()[i * 8 + 2] - GetVertices()[i * 8 + 3]);
        }
        // Called after the vertex edits so that dependent state is refreshed from the new
        // positions.
        Invalidate();
    }

    /// <summary>
    /// Same as StretchX but on the far face: vertex 5 moves from 4, and vertex 6 from 7, with the
    /// factor taken from GetSecondEdgeLength.
    /// </summary>
    public void StretchY(float width)
    {
        float fact = width / GetSecondEdgeLength();
        for (int i = 0; i < GetSegmentCount(); i++)
        {
            GetVertices()[i * 8 + 5] = GetVertices()[i * 8 + 4] + fact * (GetVertices()[i * 8 + 5] - GetVertices()[i * 8 + 4]);
            GetVertices()[i * 8 + 6] = GetVertices()[i * 8 + 7] + fact * (GetVertices()[i * 8 + 6] - GetVertices()[i * 8 + 7]);
        }
        Invalidate();
    }

    public float GetBaseLength()
    {
        // Vertices.Length / 4 is 2·num. For num = 4 that is index 8, vertex 0 of segment 1, a
        // quarter turn from vertex 0 of segment 0. For num = 6 it is index 12, vertex 4 of segment
        // 1.
        float result = (TransformToWorld(GetVertices()[0]) - TransformToWorld(GetVertices()[GetVertices().Length / 4])).Length();
        return result;
    }

    public float GetFirstEdgeLength()
    {
        // World-space length of segment 0's near-face edge from vertex 0 to vertex 1; StretchX and
        // the area and volume formulas divide by or multiply with it.
        float result = (TransformToWorld(GetVertices()[1]) - TransformToWorld(GetVertices()[0])).Length();
        return result;
    }

    public float GetSecondEdgeLength()
    {
        // World-space length of segment 0's far-face edge from vertex 4 to vertex 5.
        float result = (TransformToWorld(GetVertices()[5]) - TransformToWorld(GetVertices()[4])).Length();
        return result;
    }

    /// <summary>
    /// Builds num segments of 8 vertices and 12 triangles each. Segment n is the same box rotated
    /// about Up by n*2π/num. For example, num = 4 gives 32 vertices, 48 triangles and 90° steps.
    /// </summary>
    public void BuildGeometry(float length, float width1, float width2)
    {
        // This local shadows the field; indexCount counts triangles (12 per segment), not indices.
        int num = this.GetSegmentCount();
        int vertexCount = 8 * num;
        int indexCount = 3 * 4 * num;

        // Every box is 2·widthmult thick in y, and the thickness depends only on width1; width1 =
        // 5 gives y from -1 to 1.
        float widthmult = 0.2f * width1;

        SetVertices(new Vector32[vertexCount]);
        SetTriangles(new Triangle[indexCount]);
        ResetTriangleIndices();


        // Vertices 0–3 form the near face at z = length and 4–7 the far face at z = 1 − length.
        // Each face runs from the axis (x = 0) out to width1 or width2, so height 0 puts the faces
        // at 0 and 1.
        Vector32[] crossVetices = { new Vector32(0f, -widthmult, length), new Vector32(width1, -widthmult, length), new Vector32(width1, widthmult, length), new Vector32(0f, widthmult, length), new Vector32(0f, -widthmult, 1f - length), new Vector32(width2, -widthmult, 1f - length), new Vector32(width2, widthmult, 1f - length), new Vector32(0f, widthmult, 1f - length) };
        // Two triangles per box face, indexed into the eight local vertices above.
        int[,] tris = { { 0, 2, 1 }, { 0, 3, 2 }, { 4, 5, 6 }, { 4, 6, 7 }, { 0, 1, 4 }, { 1, 5, 4 }, { 1, 2, 5 }, { 2, 6, 5 }, { 3, 6, 2 }, { 3, 7, 6 }, { 0, 4, 7 }, { 0, 7, 3 } };

        // One normal per row of tris in the same order: the near face takes −Up, the far face Up,
        // then the four sides; a reordering of tris must be matched here.
        Vector32[] normals = { -Vector32.Up, -Vector32.Up, Vector32.Up, Vector32.Up, -Vector32.Front, -Vector32.Front, Vector32.UnitX, Vector32.UnitX, Vector32.Front, Vector32.Front, -Vector32.UnitX, -Vector32.UnitX };


        for (int n = 0; n < num; n++)
        {
            int i;

            // Segment n is turned by n·2π/num about Up; e.g. num = 6 steps by 60°.
            Matrix42 imove = Matrix42.CreateFromAxisAngle(Vector32.Up, n * (float)(2 * Math.PI / num));

            for (i = 0; i < 12; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // The offset 8·n points a segment's triangles at its own vertices, e.g.
                    // segment 2 uses indices 16–23.
                    GetTriangles()[n * 12 + i].Vertices[j] = tris[i, j] + 8 * n;
                }

                // Normals get the same rotation as the vertices, so each segment's faces keep
                // their outward orientation.
                GetTriangles()[n * 12 + i].Normal = Vector32.Transform(normals[i], imove);

            }

            for (i = 0; i < 8; i++)
            {
                GetVertices()[n * 8 + i] = Vector32.Transform(crossVetices[i], imove);
            }
        }

        // Runs only after every vertex and triangle of every segment has been filled in.
        ConnectNeighbors();
    }

    public override float ComputeMeshArea()
    {
        if (areaDirty)
        {
            areaDirty = false;
            // The mean of the two edge lengths; e.g. edges 4 and 6 give 5.
            float halfWidth = 0.5f * GetSecondEdgeLength() + 0.5f * GetFirstEdgeLength();
            // Cached until areaDirty is set again; with mean 5, base length 2 and num 4, the area
            // is 2·5·2·4 = 80.
            SetSurfaceArea(2 * halfWidth * GetBaseLength() * GetSegmentCount());
        }
        return GetSurfaceArea();
    }

    public override float ComputeVolume()
    {
        if (volumeDirty)
        {
            volumeDirty = false;
            float halfWidth = 0.5f * GetSecondEdgeLength() + 0.5f * GetFirstEdgeLength();
            float tubularness = 0.4f * halfWidth;
            // Mean × 0.4·mean × num × base length; with mean 5, num 4 and base 2: 5·2·4·2 = 80,
            // cached until volumeDirty is set.
            SetVolume(halfWidth * tubularness * GetSegmentCount() * GetBaseLength());
        }
        return GetVolume();
    }
}

/// <summary>
/// Draws a glyph in unit coordinates; the inner background-coloured oval is drawn after the filled
/// foreground oval, which leaves a ring.
/// </summary>
internal sealed class PreviewSetup : GlyphRenderer
{
    protected override void Initialize()
    {
        for (int i = 0; i < 2; i++)
        {
            // Two horizontal lines at y 1.0 and 0.82, running from x 0.15 to 1, in the theme fill
            // colour.
            DrawLine(0.15f, 1f - i * 0.18f, 1f, 1f - i * 0.18f, UiTheme.GetFillColor(), 2f);
        }
        DrawLine(0.9f, 0.9f, 0.6f, 0.6f, ForegroundColor(), 2f);
        DrawFilledOval(ForegroundColor(), 0.2f, 0.2f, 0.6f, 0.6f);
        DrawFilledOval(BackgroundColor(), 0.3f, 0.3f, 0.4f, 0.4f);
    }
}

/// <summary>
/// Menu command whose work is done in OnChanged: it compacts the layer maps of stale slice models.
/// </summary>
[MenuItem(CommandCategory.SliceCurves, "\r\n        This command will allow you to compact a slice curves file. It will remove the emtpy layers and will sort the remaining layers starting from the lowest. \r\nYou use this if you removed unnecessary slice curve first and rebuild the layers to form a closed set of slice curves.\r\n", 0)]
internal sealed class CompactSliceCurvesCommand : DocumentBase
{
    public CompactSliceCurvesCommand() : base(StringPool.GetString(313781776))
    {
        this.SetTag(StringPool.GetString(313737233));
        this.SetDescription(StringPool.GetString(313737462));
        this.DefaultHeight = 1190;
        this.SetCategory(ResourceStrings.LocalizedString1292());
        this.SetItemType(typeof(CurvePainter2));
    }

    [SpecialName]
    public override string GetToolName()
    {
        string result = ResourceStrings.GetText293() + this.GetTenantLabel();
        return result;
    }

    [SpecialName]
    public override string GetToolDescription()
    {
        string result = ResourceStrings.GetText294() + this.GetTenantLabelNormalized();
        return result;
    }

    public override bool IsSupported()
    {
        // Two white-label values enable the command outright; for any other value it depends on a
        // paid license.
        if (UiTheme.GetWhiteLabel() == WhiteLabel.Eldera || UiTheme.GetWhiteLabel() == WhiteLabel.ElderaLTE)
        {
            return true;
        }
        bool result = this.HasPaidLicense();
        return result;
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);

        // Only stale models whose mode is one of the three slice kinds are considered.
        var candidates = PrintSession.Models.Where(model => model.GetIsStale());

        var list = candidates.Where(model => model.GetMode() == ObjectKind.SliceCurves ||
                                model.GetMode() == ObjectKind.SliceContours ||
                                model.GetMode() == ObjectKind.SliceLayers
                                ).ToList();
        // With nothing to process, an info message is shown and the method returns before the busy
        // indicator is turned on.
        if (list.Count == 0)
        {
            AppBootstrap.GetLogger().ShowInfo(ResourceStrings.ResourceText241());
            return;
        }
        SelectionHelper.ShowBusy();
        var command = new CompositeNode();

        foreach (var fstl in list)
        {
            // Only models with exactly one child, and that child a GeometryLayer2, are handled;
            // other models are passed over.
            if (fstl.GetChildren().Count == 1 && fstl.GetChildren().First() is GeometryLayer2)
            {
                SortedDictionary<float, List<Vector2[]>> layers;
                bool changed;

                // ShiftEmptyLayers returns a new layer map and reports through changed whether
                // anything moved; unchanged models add nothing to the command.
                layers = GeometryLayer2.ShiftEmptyLayers(((GeometryLayer2)fstl.GetChildren().First()).GetLayers(), out changed);

                if (changed)
                {
                    command.Add(new SupportLayerSource(fstl, layers));
                }
            }
        }

        // All changed models are recorded as one action, and nothing is recorded when no model
        // changed.
        if (command.HasChildren())
        {
            PrintSession.ActiveDocument.RecordAction(command, false);
        }

        SelectionHelper.HideBusy();
    }
}

/// <summary>
/// Dialog with five stacked controls for orientation settings; the same button starts a background
/// orientation run or cancels the one that isRunning marks as active.
/// </summary>
internal sealed class SliceOptimizationRunner : ProgressDialogBase
{
    private Label2 _widthValue;
    private GridLayout _layout;
    private ISelectionGroup<AutoOrientateOptimization> _optimizationSelector;
    private IValueControl _countInput;
    private NumericInput _primaryInput;
    private NumericInput _secondaryInput;
    private IFileEntry _fileEntry;

    public SliceOptimizationRunner(Document document) : base(document, ResourceStrings.GetText143(), typeof(TriangleMarkerRenderer))
    {
        Initialize();
        // Selection changes re-run RefreshPanel so that the panel's visibility follows the current
        // models; the subscription is keyed by this instance's id.
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(new Action<SelectionChangedMessage>(OnSelectionChanged), GetInstanceId());
        RefreshPanel();
    }

    /// <summary>
    /// Ranges and starting values are OrientOptions' (AmountOfCalculations 64 in 16-324,
    /// MoveToHeightAbovePlatform 5 mm in 0-100, CriticalBuildAngle 30° in 10-90). The reset button
    /// shows the Orientation command's icon and name.
    /// </summary>
    protected override void CreateControls()
    {
        InitializeControls(true);
        _widthValue = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.GetText143());
        _layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem();
        _optimizationSelector = AppBootstrap.ViewRegistry.CreateEnumListItem<AutoOrientateOptimization>(Guid.NewGuid().ToString());
        _countInput = AppBootstrap.ViewRegistry.CreateRangeToggleItem(Guid.NewGuid().ToString(), 64, 16, 324, 1, "-", false, string.Empty);
        _primaryInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 5f, 0f, 100f, 1f, "mm");
        _secondaryInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), 30f, 10f, 90f, 1f, "°");
        _fileEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, ToolbarCommands.Orientation.CreateThumbnail(null), ToolbarCommands.Orientation.GetToolName());
        _layout.AddColumns(100f);
        _layout.AddRow(_optimizationSelector);
        _layout.AddRow(_countInput);
        _layout.AddRow(_primaryInput);
        _layout.AddRow(_secondaryInput);
        _layout.AddRow(_fileEntry);
        _widthValue.AddChild(_layout);
        source.AddItems(new INamedObject[] { _widthValue, layout });
    }

    protected override void OnInitialized()
    {
        // Renaming the file entry triggers OnNameChanged.
        _fileEntry.AddNameChanged(new EventHandler(OnNameChanged));
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        DebugDraw.LogDebugOutput(StringPool.GetString(313610717) + isRunning.ToString());
        if (!isRunning)
        {
            // Falls back to all enabled models when the view has none, and stops if both lists are
            // empty.
            List<StlModel> models = PrintSession.GetModelsForView();
            if (models.Count == 0)
            {
                models = PrintSession.GetEnabledModels();
            }
            if (models.Count == 0)
            {
                return;
            }
            // The count input is turned into a grid edge by truncating its square root: 64 gives
            // 8, 324 gives 18, 16 gives 4, and 50 gives 7.
            int gridSize = (int)Math.Sqrt(_countInput.Value);
            OrientOptions options = new OrientOptions();
            options.AmountOfCalculations = gridSize;
            options.CriticalBuildAngle = _secondaryInput.GetValue();
            options.MoveToHeightAbovePlatform = _primaryInput.GetValue();
            options.OptimizeOrientationFor = _optimizationSelector.GetSelectedEnum();
            options.selectedObjects = models;
            // The running state is shown before the start; if the orientation does not report
            // BackgroundWorkStarted, the dialog goes back to idle.
            ShowRunningState();
            if (ToolbarCommands.Orientation.StartOrientation(new ProgressCallback(ReportProgress), new ExportContext(OnOptimizationFinished), options) != CommandResult.BackgroundWorkStarted)
            {
                ShowIdleState(null);
                return;
            }
        }
        else
        {
            CancelCurrentTask();
        }
    }

    private void OnOptimizationFinished(bool failed, string message)
    {
        DebugDraw.LogDebugOutput(StringPool.GetString(313610681) + isRunning.ToString());
        // The overlay write and the finishing step are run through InvokeOnMain, so they reach the
        // UI on the main thread.
        SelectionHelper.InvokeOnMain(() =>
        {
            PrintSession.GetActiveOverlay().WriteLine(message);
            base.FinishWithMessage(null);
        });
    }

    private void OnInputChanged(object sender, EventArgs e)
    {
        // isLoaded is true only while RefreshPanel runs, so input changes raised during a refresh
        // do not start another refresh.
        if (isLoaded)
        {
            return;
        }
        RefreshPanel();
    }

    private void OnSelectionChanged(SelectionChangedMessage message)
    {
        RefreshPanel();
    }

    protected override void RefreshPanel()
    {
        // No refresh happens while an overlay is active.
        if (PrintSession.GetActiveOverlay() != null)
        {
            return;
        }

        isLoaded = true;
        // The panel is active only when the model count category is above zero.
        OnActiveChanged(PrintSession.GetModelCountCategory() > 0);
        isLoaded = false;
    }

    private void OnNameChanged(object sender, EventArgs e)
    {
        // Stops when ReportInvalidItems returns false for the models in view.
        if (!SelectionHelper.ReportInvalidItems(PrintSession.GetModelsForView(), true))
        {
            return;
        }

        foreach (StlModel mfStl in PrintSession.GetModelsForView())
        {
            // For each model, the pending-move clear and the zero height offset are each done
            // while IsOrthographic is true; the document state is then applied with it false.
            bool flag = true;
            PrintSession.IsOrthographic = flag;
            mfStl.ClearPendingMove();
            bool restore = false;
            PrintSession.IsOrthographic = restore;
            PrintSession.ApplyDocumentState(false);
            PrintSession.IsOrthographic = flag;
            mfStl.ApplyHeightOffset(0f);
            PrintSession.IsOrthographic = restore;
            PrintSession.ApplyDocumentState(false);
        }
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    protected override void OnActiveChanged(bool force)
    {
        base.OnActiveChanged(force);
        // The group holding all five controls is shown or hidden together with the active state.
        _widthValue.SetIsVisible(force);
    }
}

[MenuItem(".amf", CommandCategory.Save, "\nThe additive manufacturing format is a zipped .xml format used in the 3d printing industry. It's an alternative standard to the old stl files. \n", 0)]
internal sealed class AdditiveManufacturingExporter : FileOperationBase
{
    /// <summary>
    /// Offset into the current object's concatenated vertex list; triangle indices of each child
    /// mesh are shifted by it. It is reset per model and advanced after each mesh.
    /// </summary>
    private int firstObjectStartIndex;

    public AdditiveManufacturingExporter(ExportContext context, ProgressCallback callback, string path, bool ignoreErrors) : base(context, callback, path, ignoreErrors)
    {
        SetFirstObjectStartIndex(0);
    }

    private int GetFirstObjectStartIndex()
    {
        int result = this.firstObjectStartIndex;
        return result;
    }

    private void SetFirstObjectStartIndex(int v)
    {
        this.firstObjectStartIndex = v;
    }

    protected override void ExecuteCore()
    {
        MemoryStream tempStream = null;
        // A null or empty path throws before progress starts or any file is opened.
        if (string.IsNullOrEmpty(this.GetSourcePath()))
        {
            throw new ArgumentNullException(StringPool.GetString(313568711));
        }

        this.BeginProgress();
        this.GetWriter()?.Invoke(ResourceStrings.GetString204(), 1, 100, string.Empty);

        // The whole document is serialized into memory first, so a serialization failure throws
        // before the target file is created or overwritten.
        tempStream = new MemoryStream();

        AmfDocument amf = this.BuildDocument();
        System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(AmfDocument));
        x.Serialize(tempStream, amf);
        tempStream.Position = 0;

        // The usings dispose in reverse order: the entry stream, then the archive, then the file,
        // so the entry is complete before the archive and file are closed.
        using (FileStream s = new FileStream(this.GetSourcePath(), FileMode.Create))
        using (var zipStream = new System.IO.Compression.ZipArchive(s, System.IO.Compression.ZipArchiveMode.Create, false))
        using (Stream innerStream = zipStream.CreateEntry(this.GetFileName()).Open())
        {
            tempStream.WriteTo(innerStream);
        }

        this.StopTiming();
        // Reports success (failed = false, no message) only after the zip has been written and
        // closed.
        resultCallback?.Invoke(false, null);
    }

    private AmfDocument BuildDocument()
    {
        AmfDocument result = new AmfDocument();
        result.MetadataList = new List<Metadata>();
        result.MetadataList.Add(new Metadata
        {
            Type = StringPool.GetString(313568698),
            Text = this.GetFileName()
        });

        result.MetadataList.Add(new Metadata
        {
            Type = StringPool.GetString(313568689),
            Text = this.GetFileName()
        });

        result.Objects = new List<ObjectDef>();
        result.Materials = new List<Material>();

        int index = 0;
        // Each filtered model yields one material and one object, both keyed by the same running
        // index.
        foreach (StlModel mf in AdditiveManufacturingExporter.GetFilteredObjects(this.GetIgnoreErrors()))
        {
            // The material colour comes from the model's first child; a model with no children
            // makes First throw.
            SKColor color = mf.GetChildren().First().GetColor();

            // Components are divided by 256, e.g. a red of 128 becomes 0.5.
            float red = color.Red / 256f, green = color.Green / 256f, blue = color.Blue / 256f, alpha = color.Alpha / 256f;

            result.Materials.Add(new Material
            {
                BaseColor = new Color2
                {
                    A = alpha,
                    B = blue,
                    G = green,
                    R = red,
                },
                Id = index.ToString()
            });

            ObjectDef o = new ObjectDef();
            o.Mesh = new AmfMesh();

            o.Mesh.Vertices = new AmfVertices();
            o.Mesh.Vertices.Vertex = new List<Vertex2>();
            o.Mesh.Volumes = new List<VolumeDef>();

            // Reset for each model because each ObjectDef has its own vertex list starting at
            // zero.
            this.SetFirstObjectStartIndex(0);

            foreach (FoldableMesh mesh in mf.GetChildren())
            {
                CreateOject(o.Mesh, mesh, index);
            }

            // Meshes under the items of GetChildren2 go into the same object as the direct
            // children, each as its own volume with the model's material.
            foreach (SceneObject item in mf.GetChildren2())
            {
                foreach (FoldableMesh mesh in item.ToChildList())
                {
                    CreateOject(o.Mesh, mesh, index);
                }
            }


            result.Objects.Add(o);

            index++;
        }


        return result;
    }

    /// <summary>
    /// Appends one mesh's world-space vertices to the object, then a volume whose triangles are
    /// shifted by the current offset. E.g. after an 8-vertex first mesh, vertex 0 of the second
    /// mesh is written as 8.
    /// </summary>
    private void CreateOject(AmfMesh target, FoldableMesh mesh, int index)
    {
        for (int i = 0; i < mesh.GetVertices().Length; i++)
        {
            // The mesh transform is baked into the written coordinates, so the file holds world
            // positions.
            Vector32 vertex = mesh.TransformToWorld(mesh.GetVertices()[i]);

            target.Vertices.Vertex.Add(new Vertex2
            {
                Coordinates = new Coordinates
                {
                    X = vertex.X,
                    Y = vertex.Y,
                    Z = vertex.Z
                }
            });
        }

        VolumeDef volume = new VolumeDef
        {
            Materialid = index.ToString(),
            Triangles = new List<TriangleDef>()
        };

        for (int i = 0; i < mesh.GetTriangles().Length; i++)
        {
            TriangleDef triangle = new TriangleDef();
            triangle.V1 = mesh.GetTriangles()[i].Vertices[0] + this.GetFirstObjectStartIndex();
            triangle.V2 = mesh.GetTriangles()[i].Vertices[1] + this.GetFirstObjectStartIndex();
            triangle.V3 = mesh.GetTriangles()[i].Vertices[2] + this.GetFirstObjectStartIndex();
            volume.Triangles.Add(triangle);
        }
        target.Volumes.Add(volume);

        // Advanced only after the triangles have used the old value; moving it earlier would shift
        // this mesh's indices past its own vertices.
        this.SetFirstObjectStartIndex(this.GetFirstObjectStartIndex() + mesh.GetVertices().Length);
    }
}

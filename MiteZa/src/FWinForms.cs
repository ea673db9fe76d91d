/*
 * Edits layered 2D geometry on a model, draws small icon glyphs, generates brace cylinders across
 * a mesh's internal cavities, hosts panel views and saves or loads JSON files. FaceMeshBuilder
 * runs per model: it labels connected mesh components, scores each component with a signed surface
 * integral, then casts rays along a rotated grid and places a cylinder between hit pairs inside a
 * negatively scored component. ControlPanelBase and ModelImportPanel wrap a view object and build
 * a three-column row of controls. JsonFile turns I/O and parse failures into a false result or a
 * message instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Removes one contour array from, and re-inserts it into, the layer dictionary of the first
/// geometry child of a model, then refreshes that layer.
/// </summary>
internal sealed class ElementSelector : Timestamp, IProgressReporter
{
    private StlModel solid;
    private float tolerance;
    /// <summary>
    /// The contour itself; it is matched by reference, so it must be the same array instance that
    /// the layer lists hold.
    /// </summary>
    private Vector2[] elements;
    public ElementSelector(StlModel solid, float tolerance, Vector2[] elements)
    {
        this.SetSolid(solid);
        this.SetTolerance(tolerance);
        this.SetElements(elements);
    }

    public StlModel GetSolid()
    {
        return this.solid;
    }

    public void SetSolid(StlModel value)
    {
        this.solid = value;
    }

    public float GetTolerance()
    {
        return this.tolerance;
    }

    public void SetTolerance(float value)
    {
        this.tolerance = value;
    }

    public Vector2[] GetElements()
    {
        return this.elements;
    }

    public void SetElements(Vector2[] value)
    {
        this.elements = value;
    }

    /// <summary>
    /// Removes the contour from every layer list that holds it, so a contour listed under several
    /// keys is removed from each of them.
    /// </summary>
    public void Begin()
    {
        GeometryLayer2 layer = (GeometryLayer2)(object)Enumerable.First<FoldableMesh>(this.GetSolid().GetChildren());
        foreach (KeyValuePair<float, List<Vector2[]>> current in layer.GetLayers())
        {
            // List.Contains on arrays uses reference equality, so an equal-valued copy of the
            // array is not found.
            if (current.Value.Contains(this.GetElements()))
            {
                current.Value.Remove(this.GetElements());
            }
        }

        // Bounds are recomputed before Invalidate so that the redraw sees the shrunken extent.
        layer.ComputeBounds();
        layer.Invalidate();
    }

    /// <summary>
    /// Appends the contour to the list stored under the tolerance value, used here as the layer
    /// key.
    /// </summary>
    public void Advance()
    {
        GeometryLayer2 layer = (GeometryLayer2)(object)Enumerable.First<FoldableMesh>(this.GetSolid().GetChildren());
        SortedDictionary<float, List<Vector2[]>> layers = layer.GetLayers();
        // The dictionary indexer throws KeyNotFoundException when there is no list for this key;
        // no entry is created.
        List<Vector2[]> slot = layers[this.GetTolerance()];
        slot.Add(this.GetElements());
        layer.ComputeBounds();
        layer.Invalidate();
    }

    public void Complete()
    {
        this.Begin();
    }

    /// <summary>
    /// Status text is a pooled prefix followed by the model name.
    /// </summary>
    public string GetStatusText()
    {
        return StringPool.GetString(313783696) + this.GetSolid().Name;
    }
}


internal sealed class BuildTitleLabel : GlyphRenderer
{
    protected override void Initialize()
    {
        // Draws a numbered badge showing 17 in the theme fill colour.
        this.DrawNumberBadge(17, UiTheme.GetFillColor());
    }
}


internal sealed class ShapePathPainter : GlyphRenderer
{
    protected override void Initialize()
    {
        // Both quads use coordinates between 0 and 1: a front face, then a slanted top face drawn
        // in the shadow colour.
        SkiaSharp.SKPoint[] points = new SkiaSharp.SKPoint[]{new SkiaSharp.SKPoint(0f, 0.2f), new SkiaSharp.SKPoint(0f, 1f), new SkiaSharp.SKPoint(0.8f, 1f), new SkiaSharp.SKPoint(0.8f, 0.2f)};
        SkiaSharp.SKPoint[] right = new SkiaSharp.SKPoint[]{new SkiaSharp.SKPoint(0f, 1f), new SkiaSharp.SKPoint(0.8f, 1f), new SkiaSharp.SKPoint(1f, 0.6f), new SkiaSharp.SKPoint(0.2f, 0.6f)};
        this.DrawPolygon(points, this.HighlightColor(), false, StringPool.GetString(313769862), 1f);
        this.DrawPolygon(right, this.ShadowColor(), false, StringPool.GetString(313769862), 1f);
        this.DrawTextAt(this.ForegroundColor(), StringPool.GetString(313725969), 0.5f, 0f, 1f, false);
    }
}


internal sealed class ConcentricRingPainter : GlyphRenderer
{
    protected override void Initialize()
    {
        // Five lines from x 0.15 to 1, spaced 0.18 apart, land at y = 1, 0.82, 0.64, 0.46 and
        // 0.28; the rectangle outline then covers 0 to 0.6.
        for (int i = 0; i < 5; i++)
        {
            this.DrawLine(0.15f, 1f - i * 0.18f, 1f, 1f - i * 0.18f, UiTheme.GetFillColor(), 2f);
        }
        this.DrawRectangle(0f, 0f, 0.6f, 0.6f, this.ForegroundColor(), false, 1f);
    }
}


/// <summary>
/// A background job that builds a support structure of brace cylinders for each model and reports
/// it through Style.Invoke.
/// </summary>
internal sealed class FaceMeshBuilder : StyledControl, IReportSession, IDisposable
{

    private List<StlModel> stls;
    private float loadPlane;
    private float resolution;
    private bool forceAnalysis;
    private CompositeNode composite;
    /// <summary>
    /// Per-component state for the model in progress; ExecuteCore must set it before
    /// ComputeWeightedArea or AddCylinderPair read it.
    /// </summary>
    private int[] componentLabels;
    private int componentCount;
    private float[] componentAreas;

    public FaceMeshBuilder(ProgressCallback progressCallback, CompletionCallback completionCallback, List<StlModel> stls, float current_load_plane, float resolution, bool force_analysis) : base(completionCallback, progressCallback)
    {
        this.stls = stls;
        this.resolution = resolution;
        this.loadPlane = current_load_plane;
        this.forceAnalysis = force_analysis;
        this.composite = new CompositeNode();
    }

    private int[] GetLabels()
    {
        return this.componentLabels;
    }

    private void SetLabels(int[] value)
    {
        this.componentLabels = value;
    }

    private int GetComponentCount()
    {
        return this.componentCount;
    }

    private void SetComponentCount(int value)
    {
        this.componentCount = value;
    }

    private float[] GetAreas()
    {
        return this.componentAreas;
    }

    private void SetAreas(float[] value)
    {
        this.componentAreas = value;
    }

    /// <summary>
    /// Processes models in order and checks stopped between steps. It ends with running cleared and
    /// one final Style.Invoke carrying the composite.
    /// </summary>
    protected override void ExecuteCore()
    {
        foreach (StlModel stl in this.stls)
        {
            if (this.stopped)
            {
                break;
            }

            // Models with no mesh child are skipped and get no structure or binding.
            FoldableMesh mesh = Enumerable.FirstOrDefault<FoldableMesh>(stl.GetChildren());
            if (mesh == null)
            {
                continue;
            }

            Vector32 size = stl.GetBoundingBox().GetSize();
            Vector32 center = stl.GetBoundingBox().GetCenter();
            StructureModel structure = new StructureModel(stl, new MiteZa.objects.FAttachedObjectSettings(), AttachmentKind.Support, ResourceStrings.LocalizedString187());
            this.composite.Add(new ElementBinding(stl, structure));
            SceneItemGroup group = new SceneItemGroup(structure, null, null, null, false);
            // The grid spans a cube whose half-side is half the bounding-box diagonal, so it
            // covers the model from any rotation. A box of size (3,4,12) has a diagonal of 13,
            // giving a half-side of 6.5.
            float halfSize = size.Length() / 2f;
            Vector32 halfExtent = new Vector32(halfSize);
            SurfaceGridBuilder grid = new SurfaceGridBuilder(center - halfExtent, center + halfExtent, this.loadPlane);
            // The grid is rotated by 45 and then 35.264 degrees about the model centre; the two
            // rotations are applied in this order.
            grid.TransformPoints(Matrix42.Rotation(45f, 0f, 0f, center));
            grid.TransformPoints(Matrix42.Rotation(0f, 35.264f, 0f, center));
            Logger.Write(5, 100, ResourceStrings.ResourceString112());

            // Returns a label array and the component count, which size the score array below.
            Tuple<int[], int> labeling = ((ConnectedMesh)(object)Enumerable.First<FoldableMesh>(stl.GetChildren())).LabelComponents(null);
            this.SetLabels(labeling.Item1);
            this.SetComponentCount(labeling.Item2);
            this.SetAreas(new float[this.GetComponentCount()]);

            for (int j = 0; j < this.GetComponentCount(); j++)
            {
                this.GetAreas()[j] = this.ComputeWeightedArea(mesh, j);
            }
            // When no component scores below zero, the run is stopped and reported with a message,
            // and any later models are not processed.
            if (Enumerable.Count<float>(this.GetAreas(), area => area < 0f) == 0)
            {
                this.stopped = true;
                this.Style.Invoke(this.stopped, this.composite, ResourceStrings.ResourceText246());
                break;
            }
            for (int i = 0; i < grid.StartPoints.Count; i++)
            {
                if (this.stopped)
                {
                    break;
                }

                this.AddCylinderPair(stl, grid.StartPoints[i], grid.EndPoints[i], group);
                // Grid progress fills 0 to 75 percent; ray 50 of 200 gives 18.75, which is
                // truncated to 18.
                float percent = (float)i / grid.StartPoints.Count * 75f;

                Logger.Write(RandomUtil.ClampToRange((int)percent, 100, 0), 100, ResourceStrings.LocalizedString068());
            }
            if (this.stopped)
            {
                break;
            }
            this.composite.Add(group);
            if (this.stopped)
            {
                break;
            }
        }
        this.running = false;
        this.Style.Invoke(this.stopped, this.composite, null);
    }

    /// <summary>
    /// Casts one ray from start towards end and adds a cylinder for each interior pair of hits that
    /// passes the component and direction tests.
    /// </summary>
    public void AddCylinderPair(StlModel stl, Vector32 start, Vector32 end, SceneItemGroup group)
    {
        Vector32 normalAxis = (end - start).Normalized();
        int i_1st; int i_2nd;
        Vector32 center;
        Vector32 center2;
        Beam finalCylinder;
        var plane_UNI = new ValueRange(start, normalAxis);
        List<RayTriangle> v0 = stl.GetLayoutResult().CastRayFiltered(plane_UNI, Enumerable.First<FoldableMesh>(stl.GetChildren()));
        // Hits are sorted nearest first, so consecutive entries alternate across surfaces along
        // the ray.
        var points = v0.OrderBy(x => x.GetHitDistance()).ToList();
        var points2 = new List<RayTriangle>();
        // Drops any hit within 0.0001 of an already kept distance, so coincident hits on a shared
        // edge count once.
        foreach (var p in points)
        {
            bool exists = false;
            foreach (var p2 in points2)
            {
                if (Math.Abs(p2.GetHitDistance() - p.GetHitDistance()) < 0.0001)
                {
                    exists = true;
                }
            }
            if (!exists) points2.Add(p);
        }
        points = points2;

        List<RayTriangle> lps = points;

        // An odd count means an unpaired surface crossing, so the whole ray is ignored.
        if (lps.Count >= 4 && lps.Count % 2 == 0) // для цилиндра должно быть не менее 2 пар вершин с 2-х сторон
        {
            // Pairs start at index 1 and stop before the last hit, skipping the outermost entry
            // and exit. With 6 hits, i_1st takes 1 and 3, giving pairs (1,2) and (3,4).
            for (i_1st = 1; i_1st < lps.Count - 2; i_1st += 2)
            {
                i_2nd = i_1st + 1;
                int idx1 = GetLabels()[lps[i_1st].VertexIndex];
                int idx2 = GetLabels()[lps[i_2nd].VertexIndex];
                // Labels are looked up through each hit's VertexIndex, and both hits must share a
                // component whose score is negative.
                if (idx1 == idx2 && GetAreas()[idx1] < 0f)
                {
                    float dot1 = Vector32.Dot(lps[0].Mesh.GetTransformedVertex(lps[i_1st].VertexIndex), normalAxis);
                    float dot2 = Vector32.Dot(lps[0].Mesh.GetTransformedVertex(lps[i_2nd].VertexIndex), normalAxis);
                    // The two hit vertices must lie on opposite sides along the ray axis: the
                    // first with a positive projection and the second with a negative one.
                    if (dot1 > 0f && dot2 < 0f)
                    {
                        center = lps[i_1st].GetHitPoint();
                        center2 = lps[i_2nd].GetHitPoint();

                        // Each node is built at the hit point with the job's resolution, and the
                        // beam joins them as a brace.
                        BeamNode startNode = new BeamNode(NodeKind.Joint, ref center, this.resolution);
                        BeamNode endNode = new BeamNode(NodeKind.Joint, ref center2, this.resolution);
                        finalCylinder = new Beam(ShapeKind.Cylinder, BeamKind.Brace, startNode, endNode, default(float?), default(float?));

                        group.Solids.Add(startNode);
                        group.Solids.Add(endNode);
                        group.Edges.Add(finalCylinder);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sums area times (normal · first vertex) / 3 over the component's triangles. With unit
    /// outward normals this is the enclosed signed volume by the divergence theorem, so
    /// inward-facing shells score negative. A triangle of area 2 with normal (0,0,1) at z = 3 adds
    /// 2.
    /// </summary>
    public float ComputeWeightedArea(FoldableMesh mesh, int component)
    {
        int triangleIndex;
        float finalValue = 0.0f;
        float projection = 0.0f;
        float area = 0.0f;
        Vector32[] coords = mesh.GetTransformedVertices();
        Triangle[] localElemNodes;
        Vector32 first, normal;
        Vector32[] normals = mesh.GetDisplayVertices();
        localElemNodes = mesh.GetTriangles();
        for (triangleIndex = 0; triangleIndex < mesh.GetTriangles().Length; triangleIndex++)
        {
            if (GetLabels()[triangleIndex] == component)
            {
                first = coords[localElemNodes[triangleIndex].Vertices.A];
                Vector32 second = coords[localElemNodes[triangleIndex].Vertices.B];
                Vector32 third = coords[localElemNodes[triangleIndex].Vertices.C];
                normal = normals[triangleIndex];
                projection = normal.X * first.X + normal.Y * first.Y + normal.Z * first.Z;
                area = ArcGeometry.TriangleArea(ref first, ref second, ref third);

                // Degenerate triangles that yield NaN are skipped, so they cannot poison the sum.
                if (!float.IsNaN(area) && !float.IsNaN(projection))
                {
                    finalValue += area * projection / 3f;
                }
            }
        }
        return finalValue;
    }
}


/// <summary>
/// Base for panels that wrap an IPanelView, hold two file-entry controls and a caption, and can lay
/// them out in a grid.
/// </summary>
internal abstract class ControlPanelBase : IDisposable
{
    public readonly IPanelView baseControl;
    protected IFileEntry primarySeries;
    protected IFileEntry secondarySeries;
    protected StatusLabel captionLabel;
    protected GridLayout chart;
    protected bool isReady;
    private Guid identifier = System.Guid.NewGuid();
    private string title;
    private bool visible = true;
    /// <summary>
    /// Applies the caption and flags to the view before storing it, then routes the view's click
    /// and load events to the subclass's abstract handlers.
    /// </summary>
    public ControlPanelBase(IPanelView in_manager, string in_caption, bool in_visible = true, bool in_willBeThumbnail = true, bool in_addInHeadTree = false)
    {
        in_manager.Caption(in_caption);
        in_manager.SetAcceptEnabled(in_visible);
        in_manager.SetLocked(in_willBeThumbnail);
        in_manager.SetChecked(in_addInHeadTree);
        in_manager.SetExpanded(true);
        this.baseControl = in_manager;
        in_manager.AddClicked(OnPrimaryChanged);
        in_manager.AddLoaded(OnSecondaryChanged);
    }

    public Guid GetIdentifier()
    {
        return this.identifier;
    }

    public void SetIdentifier(Guid value)
    {
        this.identifier = value;
    }

    public string GetTitle()
    {
        return this.title;
    }

    public void SetTitle(string value)
    {
        this.title = value;
    }

    public bool GetVisible()
    {
        return this.visible;
    }

    public void SetVisible(bool value)
    {
        this.visible = value;
    }

    /// <summary>
    /// Creates the two entries and the caption. The grid is built only when in_withTextures is set,
    /// so chart stays null otherwise.
    /// </summary>
    protected void InitializeCharts(bool in_withTextures)
    {
        primarySeries = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.ResourceText312(), null, null);
        primarySeries.AddItem(baseControl);
        captionLabel = AppBootstrap.ViewRegistry.CreateFolderItem(StringPool.GetString(313760837));
        secondarySeries = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.GetText234(), null, null);
        secondarySeries.RemoveItem(baseControl);
        if (in_withTextures)
        {
            chart = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
            // Columns are split 30/40/30; the first row holds a colour holder and the second holds
            // the secondary entry, the caption and the primary entry.
            chart.AddColumns(new float[]{30f, 40f, 30f});
            chart.AddRow(new object[]{AppBootstrap.ViewRegistry.CreateColorHolder(new SkiaSharp.SKColor(220, 220, 220), 2)});
            chart.AddRow(new object[]{secondarySeries, captionLabel, primarySeries});
        }
    }

    /// <summary>
    /// Always builds the grid, and wires name changes on the two entries to the same handlers as
    /// the view events.
    /// </summary>
    protected void InitializeChartsWithEvents()
    {
        chart = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        primarySeries = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.ResourceText312(), null, null); primarySeries.AddNameChanged(OnPrimaryChanged);
        captionLabel = AppBootstrap.ViewRegistry.CreateFolderItem(StringPool.GetString(313760837));
        secondarySeries = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.GetText234(), null, null); secondarySeries.AddNameChanged(OnSecondaryChanged);
        chart.AddColumns(new float[]{30f, 40f, 30f});
        chart.AddRow(new object[]{AppBootstrap.ViewRegistry.CreateColorHolder(new SkiaSharp.SKColor(220, 220, 220), 2)});
        chart.AddRow(new object[]{secondarySeries, captionLabel, primarySeries});
    }

    protected abstract void OnPrimaryChanged(object sender, System.EventArgs e);
    protected abstract void OnSecondaryChanged(object sender, System.EventArgs e);
    /// <summary>
    /// Show calls this method, so an override changes what Show does as well.
    /// </summary>
    public virtual void Update()
    {
        this.baseControl.Show();
        this.baseControl.ReleaseResources();
    }

    public void Show() => Update();

    public virtual void Dispose()
    {
    }
}


internal sealed class JsonFile
{
    /// <summary>
    /// IncludeFields makes public fields serialize alongside properties, and dates go through the
    /// Unix-milliseconds converter.
    /// </summary>
    public static System.Text.Json.JsonSerializerOptions CreateJsonOptions(bool indented)
    {
        System.Text.Json.JsonSerializerOptions options = new System.Text.Json.JsonSerializerOptions { Converters = { new UnixMillisDateTimeConverter() }, IncludeFields = true };
        options.WriteIndented = indented;
        return options;
    }

    /// <summary>
    /// File.Create overwrites an existing file. Any exception, from I/O or serialization, is
    /// reported only as false.
    /// </summary>
    public static bool SaveJson<T>(T value, string path, bool indented)
    {
        try
        {
            using (System.IO.FileStream stream = System.IO.File.Create(path))
            {
                System.Text.Json.JsonSerializer.Serialize<T>(stream, value, JsonFile.CreateJsonOptions(indented));
            }
            return true;
        } catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Returns a holder with either the loaded value or an error message; a missing file also ends
    /// as a message, since FileMode.Open throws and is caught.
    /// </summary>
    public static ValueHolder<T> LoadJson<T>(string path)
    {
        try
        {
            using (System.IO.FileStream stream = System.IO.File.Open(path, System.IO.FileMode.Open))
            {
                T loaded = System.Text.Json.JsonSerializer.Deserialize<T>(stream, JsonFile.CreateJsonOptions(false));

                // Deserializing the JSON literal null yields null, which is reported with a pooled
                // message instead of a value.
                if ((object)loaded != null)
                {
                    return new ValueHolder<T>(loaded);
                }

                return new ValueHolder<T>(StringPool.GetString(313524389));
            }
        } catch (Exception ex)
        {
            return new ValueHolder<T>(ex.Message);
        }
    }
}


/// <summary>
/// Property panel built either from a type or from a pair of names, whichever constructor was used.
/// </summary>
internal sealed class ModelImportPanel : ComponentBase
{
    private string name;
    private string mitezaName;
    private System.Type type;
    private ModelInfoView view;

    public ModelImportPanel(Document in_manager, System.Type in_type) : base(in_manager, ToolbarCommands.Refresh)
    {
        this.type = in_type;
        this.Initialize();
        this.RefreshPanel();
    }
    public ModelImportPanel(Document in_manager, string in_mitezaName, string in_name) : base(in_manager, ToolbarCommands.Refresh)
    {
        this.mitezaName = in_mitezaName;
        this.name = in_name;
        this.Initialize();
        this.RefreshPanel();
    }
    /// <summary>
    /// A non-null type takes precedence; otherwise the name pair selects the property item.
    /// </summary>
    protected override void CreateControls()
    {
        this.BuildThreeColumnLayout();
        if (this.type != null)
        {
            view = AppBootstrap.ViewRegistry.CreatePropertyItem(type);
        } else
        {
            view = AppBootstrap.ViewRegistry.CreatePropertyItem(name, mitezaName);
        }
        view.Initialize();
        this.source.AddItems(new INamedObject[] { view });
    }
    protected override void OnSecondaryChanged(object sender, System.EventArgs e)
    {
    }
    protected override void RefreshPanel()
    {
        // Nothing is refreshed while a print overlay is active.
        if (PrintSession.GetActiveOverlay() != null)
        {
            return;
        }
        this.isLoaded = true;
        this.isLoaded = false;
    }
    public override void Dispose()
    {
        base.Dispose();
    }
    /// <summary>
    /// Relies on view having been created in CreateControls; visibility follows the panel's active
    /// state.
    /// </summary>
    protected override void OnActiveChanged(bool active)
    {
        base.OnActiveChanged(active);
        view.SetIsVisible(active);
    }
}

/*
 * Builds a previewable base frame from the build platform's cached outlines, and defines a Guid
 * setting edited through a property editor. The panel subscribes to area and platform-cache
 * messages, and it also listens to its own inputs. Every trigger calls RefreshPanel, which queues
 * RefreshPreview on the main thread. RefreshPreview looks up the platform outlines in
 * ComponentCache by the platform STL file name, runs BuildMesh and draws the mesh as a transient
 * billboard. OnSecondaryChanged runs the same BuildMesh into a SupportBase model and records it in
 * a single batch.
 */
using MiteZa.objects;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class MachineIdSetting : PropertyAttributeBase
{
    public MachineIdSetting() : base()
    {
    }

    [GuidPropertyEditor("MachineId", null)]
    public Guid MachineId { get; set; } = Guid.Empty;
}

internal sealed class SupportGeneratorPanel : ComponentBase
{
    Label2 _panel;
    GridLayout _grid;
    NumericInput _height;
    NumericInput _offset;
    NumericInput _thickness;
    IPreviewItem _onlyNearModels;

    public SupportGeneratorPanel(Document m) : base(m, ToolbarCommands.PlatformClosure)
    {
        Initialize();

        // Subscriptions are keyed by this panel's instance id.
        MessageBus.GetInstance().Subscribe<AreasChangedArgs>(OnAreasChanged, GetInstanceId());
        MessageBus.GetInstance().Subscribe<PlatformCacheChangedMessage>(OnRefreshRequested, GetInstanceId());

        RefreshPanel();
    }

    protected override void CreateControls()
    {
        BuildThreeColumnLayout();
        _panel = AppBootstrap.ControlFactory.CreateGroup(ResourceStrings.ResourceString313727834(), null);
        _grid = AppBootstrap.ControlFactory.CreateGridLayout(null);
        // All three inputs are created with default 5, range 1 to 50 and step 1. OnLoaded then
        // sets thickness and offset to 2.
        _height = AppBootstrap.ControlFactory.CreateNumericInput(StringPool.GetString(313599254), 5f, 1f, 50f, 1f, StringPool.GetString(313765065), string.Empty);
        _thickness = AppBootstrap.ControlFactory.CreateNumericInput(StringPool.GetString(313598979), 5f, 1f, 50f, 1f, StringPool.GetString(313765065), string.Empty);
        _offset = AppBootstrap.ControlFactory.CreateNumericInput(StringPool.GetString(313610657), 5f, 1f, 50f, 1f, StringPool.GetString(313765065), string.Empty);
        _onlyNearModels = AppBootstrap.ControlFactory.CreateCheckBox(StringPool.GetString(313610642), ResourceStrings.ResourceText317(), false, string.Empty);

        // Two columns with widths 60 and 40. Label-only and checkbox rows fill just the first
        // cell.
        _grid.AddColumns(new float[] { 60f, 40f });
        _grid.AddRow(new object[] { ResourceStrings.ResourceString313703662() });
        _grid.AddRow(new object[] { ResourceStrings.LocalizedString099(), _height });
        _grid.AddRow(new object[] { ResourceStrings.ResourceText304(), _offset });
        _grid.AddRow(new object[] { ResourceStrings.GetString020(), _thickness });
        _grid.AddRow(new object[] { _onlyNearModels });

        _panel.AddChild(_grid);
        source.AddItems(new INamedObject[] { _panel, layout });
    }

    protected override void OnLoaded()
    {
        _height.SetValue(5f);
        _thickness.SetValue(2f);
        _offset.SetValue(2f);
        _onlyNearModels.SetIsSelected(true);
    }

    protected override void OnInitialized()
    {
        _thickness.AddValueChanged(OnValueChanged);
        _height.AddValueChanged(OnValueChanged);
        _offset.AddValueChanged(OnValueChanged);
        _onlyNearModels.AddSelectionChanged(OnValueChanged);
    }

    void OnValueChanged(object sender, EventArgs e)
    {
        RefreshPanel();
    }

    void OnRefreshRequested(PlatformCacheChangedMessage args)
    {
        RefreshPanel();
    }

    void OnAreasChanged(AreasChangedArgs args)
    {
        RefreshPanel();
    }

    protected override void RefreshPanel()
    {
        SelectionHelper.InvokeOnMain(RefreshPreview);
    }

    /// <summary>
    /// Each outside outline that passes the proximity filter adds a bottom layer at height 0 and a
    /// top layer at the height value. Sheet faces join the outer ring to the top and inner rings,
    /// and join the wall ring to the top-inner ring. The result is null when no triangles come out.
    /// </summary>
    ConnectedMesh BuildMesh(SliceOutlines outlines)
    {
        // Clears earlier debug drawings before a new build.
        DebugDraw.FlushAll();
        List<Triangle2> triangles = new List<Triangle2>();

        foreach (var outline in outlines.GetOutsideOutlines())
        {
            List<Vector2> points = outline.Select(p => new Vector2((float)p.X, (float)p.Y)).ToList();

            // With the filter on, an outline is kept only if its bounds meet at least one enabled
            // model's clip box within a 0.001 margin. Otherwise it adds no faces.
            if (_onlyNearModels.GetValue())
            {
                bool touching = false;
                QuadNode bounds = GeometryHelpers.ComputeInflatedBounds(points, 0f);
                foreach (StlModel model in PrintSession.GetEnabledModels())
                {
                    QuadNode box = model.GetClipBox().ToRect();
                    if (bounds.IntersectsWithMargin(box, 0.001f))
                    {
                        touching = true;
                        break;
                    }
                }
                if (!touching)
                {
                    continue;
                }
            }

            // The outline is offset by the thickness into outer, and every other ring is measured
            // back from outer. With the loaded defaults (thickness 2, offset 2), the rings lie 0.5
            // (inner), 2 (wallInner), 2 (top) and 4 (topInner) units back from outer.
            List<Vector2> outer = GeometryHelpers.OffsetPolygonOutline(points, _thickness.GetValue());
            outer = PolylineTools.SimplifyPolyline(outer, 0.1f);
            List<Vector2> inner = GeometryHelpers.OffsetPolygonOutline(outer, -0.5f);
            List<Vector2> wallInner = GeometryHelpers.OffsetPolygonOutline(outer, -_thickness.GetValue());
            // Reversed so it winds opposite to the outer rings before it becomes a layer's second
            // loop.
            wallInner.Reverse();
            List<Vector2> topInner = GeometryHelpers.OffsetPolygonOutline(outer, -(_offset.GetValue() + _thickness.GetValue()));
            List<Vector2> top = GeometryHelpers.OffsetPolygonOutline(outer, -_offset.GetValue());
            // An empty top ring ends the whole method with null, which discards triangles already
            // built from earlier outlines.
            if (top.Count == 0)
            {
                return null;
            }
            topInner.Reverse();

            List<List<Vector2>> bottomLayer = new List<List<Vector2>>();
            bottomLayer.Add(inner);
            // wallInner is added only when topInner is non-empty, so a frame too narrow for
            // topInner gets a bottom layer without that loop.
            if (topInner.Count > 0)
            {
                bottomLayer.Add(wallInner);
            }
            triangles.AddRange(FaceBuilder.BuildLayerFaces(bottomLayer, 0f, true, 5000f, null));

            List<List<Vector2>> topLayer = new List<List<Vector2>>();
            topLayer.Add(top);
            if (topInner.Count > 0)
            {
                topLayer.Add(topInner);
            }
            triangles.AddRange(FaceBuilder.BuildLayerFaces(topLayer, _height.GetValue(), false, 5000f, null));

            triangles.AddRange(FaceBuilder.BuildSheetFaces(outer, top, 0.5f, _height.GetValue(), false));
            triangles.AddRange(FaceBuilder.BuildSheetFaces(outer, inner, 0.5f, 0f, true));
            if (topInner.Count > 0)
            {
                triangles.AddRange(FaceBuilder.BuildSheetFaces(wallInner, topInner, 0f, _height.GetValue(), true));
            }
        }

        if (triangles.Count > 0)
        {
            return new ConnectedMesh(PrintSession.GetAppSettings().NodeColor, triangles);
        }
        return null;
    }

    public override void Dispose()
    {
        base.Dispose();
        // Removes the preview billboard and publishes ToggleOptions when the panel goes away.
        AppBootstrap.GetMainForm().Canvas.ClearTransient(true);
        MessageBus.GetInstance().Publish(new ToggleOptions());
    }

    protected override void OnSecondaryChanged(object s, EventArgs e)
    {
        string platformFile = PrintSession.GetCurrentBuildPlatform().BpPlatformStlFileName;
        // Without a platform file name or a cached outline set for it, only a caption is shown.
        if (string.IsNullOrEmpty(platformFile) || !PrintSession.ComponentCache.ContainsKey(platformFile))
        {
            caption.SetTitle(ResourceStrings.ResourceText243());
            return;
        }

        // The busy indicator is hidden again on both exits below.
        SelectionHelper.ShowBusy();
        SliceOutlines outlines = PrintSession.ComponentCache[platformFile];
        StlModel model = new StlModel(ResourceStrings.ResourceString313727834());
        ConnectedMesh mesh = BuildMesh(outlines);
        if (mesh == null)
        {
            SelectionHelper.HideBusy();
            return;
        }

        model.GetChildren().Clear();
        model.GetChildren().Add(mesh);
        // Placement is set from the size of the mesh bounds.
        model.SetPlacement(mesh.GetBounds().Size());
        model.GetTotalWidth();
        model.GetTotalHeight();
        model.SetMode(ObjectKind.SupportBase);

        // One batch adds the new model plus a StoreItemCommand for each model already in
        // SupportBase mode, so the change is recorded as one action.
        CompositeNode batch = new CompositeNode();
        batch.Add(new SelectedStlItem(model));
        foreach (StlModel existing in PrintSession.Models.Where(m => m.GetMode() == ObjectKind.SupportBase))
        {
            batch.Add(new StoreItemCommand(existing));
        }
        PrintSession.ActiveDocument.RecordAction(batch, false);
        SelectionHelper.HideBusy();
    }

    void RefreshPreview()
    {
        isLoaded = true;
        // Old preview geometry is cleared before each rebuild.
        AppBootstrap.GetMainForm().Canvas.ClearTransient(true);
        string platformFile = PrintSession.GetCurrentBuildPlatform().BpPlatformStlFileName;
        if (string.IsNullOrEmpty(platformFile) || !PrintSession.ComponentCache.ContainsKey(platformFile))
        {
            caption.SetTitle(ResourceStrings.ResourceText243());
            return;
        }

        SliceOutlines outlines = PrintSession.ComponentCache[platformFile];
        // A null cache entry leaves the caption unchanged and draws nothing.
        if (outlines != null)
        {
            ConnectedMesh mesh = BuildMesh(outlines);
            if (mesh != null)
            {
                AppBootstrap.GetMainForm().Canvas.AddBillboard(mesh, default(Matrix42?), default(SKColor?), 0.5f);
                caption.SetTitle(string.Empty);
            }
            else
            {
                caption.SetTitle(ResourceStrings.ResourceText266());
            }
        }
        // isLoaded is true only while the preview is being rebuilt.
        isLoaded = false;
        MessageBus.GetInstance().Publish(new ToggleOptions());
    }
}

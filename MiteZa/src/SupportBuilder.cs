/*
 * Builds support geometry for a list of STL models as a background job. ExecuteCore handles one
 * model at a time. It waits until the model is idle, may lift it above the base, and starts a
 * contact-grid build on a thread-pool task. It then runs the detection, point-placement and
 * structure phases chosen by the StartBuild flags. The phases share the current model, its working
 * mesh, two per-element vector arrays, the structure cell grid, the contact grid and the
 * gridBuilding flag. The grid task clears that flag, and WaitForGrid polls it before the phases
 * that read the grid. Point flagging runs in parallel through small nested helper classes that
 * carry the state captured for each loop.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using MiteZa.fsettings;
using MiteZa.objects;
using FTreeListObjects;
using System.Text;
using static System.Guid;
using static System.Math;

#pragma warning disable CS0169

/// <summary>
/// Does its work in ExecuteCore. StartBuild and StartBuildRefresh only store the three phase flags,
/// mark the preview dirty and pass a flag to base.SetActive. The stopped field is checked between
/// phases and inside long loops, so a cancelled run ends early with partial results.
/// </summary>
internal sealed class SupportBuilder : BackgroundJobBase, IReportSession, IDisposable
{
    private SupportProfile profile;

    /// <summary>
    /// Gates the lift above the base and BuildCreaseSupports, which rebuilds the detected surface
    /// and crease regions.
    /// </summary>
    private bool baseAlignment;

    /// <summary>
    /// Gates BuildSurfaceSupports, which places and classifies support points from the regions
    /// already in the support model.
    /// </summary>
    private bool surfaceSupports;

    /// <summary>
    /// Gates BuildStructure, which turns the enabled support points into pillars, lattices or cross
    /// objects.
    /// </summary>
    private bool structureSupports;

    private List<StlModel> sourceObjects;

    /// <summary>
    /// The model being processed. Most helper methods read it instead of taking a parameter, so it
    /// must be set before any phase runs.
    /// </summary>
    private StlModel currentObject;

    /// <summary>
    /// First child of the current model. Every mesh query in the phases goes through it.
    /// </summary>
    private FoldableMesh meshModel;

    /// <summary>
    /// Replaced with a new bag at the start of each BuildStructure. SupportPlanner results add to
    /// it, and each grid cell reads a filtered snapshot of it.
    /// </summary>
    public ConcurrentBag<EndpointPair> CollectedSegments = new ConcurrentBag<EndpointPair>();

    private Stopwatch timer;

    /// <summary>
    /// Per-element vectors taken from the mesh's display vertices. The surface passes index it by
    /// triangle and compare its Z component with the cosine thresholds. It is set to null after
    /// each model.
    /// </summary>
    private Vector32[] surfacePoints;

    /// <summary>
    /// Taken from the mesh's transformed vertices and passed, together with surfacePoints, to flood
    /// fills, crease tracing, drawing and the contact grid. It is set to null after each model.
    /// </summary>
    private Vector32[] surfaceNormals;

    /// <summary>
    /// Sized to the surfaceNormals length in BuildCreaseSupports and filled by FindFoldCandidates.
    /// DrawCreaseSupports reads it afterwards, so that method depends on crease detection having
    /// run for this model.
    /// </summary>
    private bool[] vertexFlags;

    private PerformanceLog progress;

    /// <summary>
    /// The model's base height plus the Center of the slicer's first item. It is passed to every
    /// crease and surface Draw call.
    /// </summary>
    private float baseHeight;

    /// <summary>
    /// Cell grid over the model's bounding box. BuildStructure iterates its cells, and several
    /// structure builders receive it for spatial queries.
    /// </summary>
    private CellGrid structureMesh;

    /// <summary>
    /// Collects scene additions for the current model. BuildStructure records them as one document
    /// action.
    /// </summary>
    private CompositeNode operations;

    /// <summary>
    /// Written by the grid task. Until that task finishes, it may still hold the previous model's
    /// grid, which is why readers call WaitForGrid first.
    /// </summary>
    private VolumeMesher contactGrid;

    /// <summary>
    /// Set to true before the grid task starts and cleared by the task when it ends, including
    /// after an exception. Other code only polls it.
    /// </summary>
    private bool gridBuilding;

    private bool postProcessing;

    /// <summary>
    /// Snapshot of the session's critical cosine, taken once per ExecuteCore. Elements whose Z is
    /// at or below it count as critical.
    /// </summary>
    private float criticalCosine;

    /// <summary>
    /// Upper Z bound for non-critical surface elements. Elements with Z between the two cosines,
    /// inclusive, are non-critical.
    /// </summary>
    private float nonCriticalCosine;

    /// <summary>
    /// Running number used in crease element names. ClearSupports resets it.
    /// </summary>
    public int CriticalCount;

    /// <summary>
    /// Running number used in surface region names. ClearSupports resets it.
    /// </summary>
    public int SurfaceCount;

    /// <summary>
    /// Drives the progress percentage in ReportStep and restarts at zero for each model.
    /// </summary>
    private int stepCounter;
    /// <summary>
    /// Set once any model has been lifted above the base. BuildStructure passes it to RecordAction.
    /// </summary>
    private bool heightAdjusted;

    public static Stopwatch SharedTimer = new Stopwatch();

    /// <summary>
    /// If the large lattice type is selected but the toolbar reports that support is not enabled,
    /// the profile is switched to split scaffolding. Because this changes the shared profile
    /// object, every later diameter lookup sees the new type.
    /// </summary>
    public SupportBuilder(ProgressCallback aavaloniaForm, ExportContext adataModel, List<StlModel> aStls, SupportProfile aSupportSettings)
        : base(adataModel, aavaloniaForm)

    {
        SetSourceObjects(aStls);
        SetProfile(aSupportSettings);
        SetTimer(new Stopwatch());
        SetProgress(new PerformanceLog(ResourceStrings.LocalizedString2542()));
        if (GetProfile().SupportStructureType == SupportStructureType.LargeLattice && !ToolbarCommands.Support.IsSupportEnabled())
        {
            GetProfile().SupportStructureType = SupportStructureType.SplitScaffolding;
        }
        this.GetSupportDiameter();
        this.GetSupportDiameterTop();
        this.GetSupportSpacing();
    }

    public SupportProfile GetProfile()
    {
        return this.profile;
    }

    public void SetProfile(SupportProfile value)
    {
        this.profile = value;
    }

    public bool GetBaseAlignment()
    {
        return this.baseAlignment;
    }

    public void SetBaseAlignment(bool value)
    {
        this.baseAlignment = value;
    }

    public bool GetSurfaceSupports()
    {
        return this.surfaceSupports;
    }

    public void SetSurfaceSupports(bool value)
    {
        this.surfaceSupports = value;
    }

    public bool GetStructureSupports()
    {
        return this.structureSupports;
    }

    public void SetStructureSupports(bool value)
    {
        this.structureSupports = value;
    }

    public List<StlModel> GetSourceObjects()
    {
        return this.sourceObjects;
    }

    public void SetSourceObjects(List<StlModel> value)
    {
        this.sourceObjects = value;
    }

    public StlModel GetCurrentObject()
    {
        return this.currentObject;
    }

    public void SetCurrentObject(StlModel value)
    {
        this.currentObject = value;
    }

    public FoldableMesh GetMeshModel()
    {
        return this.meshModel;
    }

    public void SetMeshModel(FoldableMesh value)
    {
        this.meshModel = value;
    }

    public Stopwatch GetTimer()
    {
        return this.timer;
    }

    public void SetTimer(Stopwatch value)
    {
        this.timer = value;
    }

    public Vector32[] GetSurfacePoints()
    {
        return this.surfacePoints;
    }

    public void SetSurfacePoints(Vector32[] value)
    {
        this.surfacePoints = value;
    }

    public Vector32[] GetSurfaceNormals()
    {
        return this.surfaceNormals;
    }

    public void SetSurfaceNormals(Vector32[] value)
    {
        this.surfaceNormals = value;
    }

    private bool[] GetVertexFlags()
    {
        return this.vertexFlags;
    }

    private void SetVertexFlags(bool[] value)
    {
        this.vertexFlags = value;
    }

    public PerformanceLog GetProgress()
    {
        return this.progress;
    }

    public void SetProgress(PerformanceLog value)
    {
        this.progress = value;
    }

    public float GetBaseHeight()
    {
        return this.baseHeight;
    }

    public void SetBaseHeight(float value)
    {
        this.baseHeight = value;
    }

    public CellGrid GetStructureMesh()
    {
        return this.structureMesh;
    }

    public void SetStructureMesh(CellGrid value)
    {
        this.structureMesh = value;
    }

    public CompositeNode GetOperations()
    {
        return this.operations;
    }

    public void SetOperations(CompositeNode value)
    {
        this.operations = value;
    }

    public VolumeMesher GetContactGrid()
    {
        return this.contactGrid;
    }

    public void SetContactGrid(VolumeMesher value)
    {
        this.contactGrid = value;
    }

    private bool IsGridBuilding()
    {
        return this.gridBuilding;
    }

    private void SetGridBuilding(bool value)
    {
        this.gridBuilding = value;
    }

    private bool IsPostProcessing()
    {
        return this.postProcessing;
    }

    /// <summary>
    /// Identical to StartBuildRefresh except that it passes false to SetActive.
    /// </summary>
    public void StartBuild(bool alignToBase, bool surfaces, bool structure)
    {
        SetBaseAlignment(alignToBase);
        SetSurfaceSupports(surfaces);
        SetStructureSupports(structure);
        PrintSession.SetIsPreviewDirty(true);
        base.SetActive(false);
    }

    /// <summary>
    /// Identical to StartBuild except that it passes true to SetActive.
    /// </summary>
    public void StartBuildRefresh(bool alignToBase, bool surfaces, bool structure)
    {
        SetBaseAlignment(alignToBase);
        SetSurfaceSupports(surfaces);
        SetStructureSupports(structure);
        PrintSession.SetIsPreviewDirty(true);
        base.SetActive(true);
    }

    /// <summary>
    /// Runs once per job. Each model goes through: wait until idle, optional lift, grid task start,
    /// the selected phases, then cleanup on stop. After the loop, every model's support renderer is
    /// initialized and the result callback is invoked.
    /// </summary>
    protected override void ExecuteCore()
    {
        // Debug drawings are flushed only while a debugger is attached.
        if (System.Diagnostics.Debugger.IsAttached)
        {
            DebugDraw.FlushAll();
        }

        stepCounter = 0;
        GetProgress().Reset();
        // Both thresholds are read once, so every model in this run is classified with the same
        // cosines.
        criticalCosine = PrintSession.GetCriticalCosine();
        nonCriticalCosine = PrintSession.GetNonCriticalCosine();
        foreach (StlModel item in GetSourceObjects())
        {
            GridBuildJob gridJob = new GridBuildJob
            {
                Owner = this
            };
            // Using continue instead of break lets the loop run through the remaining models
            // without doing any work once stopped is set.
            if (stopped)
            {
                continue;
            }
            // Any slice running on this model's support renderer is cancelled before its support
            // data is replaced.
            item.supportRenderer?.CancelSlice();
            SetCurrentObject(item);
            // The first run creates the support model. Later runs dispose the existing instance
            // and keep the same reference in place.
            if (GetCurrentObject().supportModel == null)
            {
                item.supportModel = new ModelDataSet();
            }
            else
            {
                GetCurrentObject().supportModel.Dispose();
            }
            // First() throws if the model has no children, so every model must carry at least one
            // mesh child.
            SetMeshModel(item.GetChildren().First());
            // Polls every 50 ms until the model is no longer busy, or until the job is stopped.
            while (item.GetIsBusy())
            {
                DebugDraw.LogDebugOutput(StringPool.GetString(313572263));
                Thread.Sleep(50);
                if (stopped)
                {
                    break;
                }
            }
            // Normals are recomputed before any phase reads them, and before the vertex arrays
            // below are fetched.
            GetMeshModel().RecomputeNormals();
            ReportStep(ResourceStrings.LocalizedString191());
            if (this.GetBaseAlignment())
            {
                // num is the gap between the target height and the model's lowest point. Example:
                // base 0, place-above amount 5 and min Z 2 give num = 3, so the model is lifted.
                // If min Z is already 5, num is 0 and nothing happens. The 0.001 tolerance stops
                // repeat lifts caused by float noise.
                float num = GetCurrentObject().GetBaseHeight() + GetProfile().PlaceAboveBaseAmount - GetCurrentObject().GetBoundingBox().GetMin().Z;
                if (GetProfile().PlaceAboveBase && Abs(num) > 0.001f)
                {
                    // The orthographic flag is switched on only for the duration of the height
                    // offset. The document state is then applied with false.
                    PrintSession.IsOrthographic = true;
                    item.ApplyHeightOffset(GetProfile().PlaceAboveBaseAmount);
                    PrintSession.IsOrthographic = false;
                    PrintSession.ApplyDocumentState(false);
                    heightAdjusted = true;
                }
            }
            // Models with entries in GetChildren2 have them split off into the operations
            // composite. All other models start with an empty composite. On cancellation,
            // SplitChildren is called again with false.
            SetOperations((item.GetChildren2().Count > 0) ? item.SplitChildren(true, true) : new CompositeNode());
            Vector32 position = item.GetBoundingBox().GetMin();
            item.GetBoundingBox().GetMax();
            // The same Bounds field is later passed by ref into CellGrid, so the grid task and the
            // cell grid start from one size value.
            gridJob.Bounds = item.GetBoundingBox().Size();
            // Must be computed after any lift, because the model's base height is read again here.
            SetBaseHeight(GetCurrentObject().GetBaseHeight() + PrintSession.GetSlicer().GetItem(0).Center);
            SetSurfacePoints(GetMeshModel().GetDisplayVertices());
            SetSurfaceNormals(GetMeshModel().GetTransformedVertices());
            // The structure cell grid spans the bounding box from its min corner. Whether and how
            // it is divided comes from the profile's segment settings.
            SetStructureMesh(new CellGrid(GetProfile().StructureSegments, GetProfile().StructureSegmentsX, GetProfile().StructureSegmentsY, ref position, ref gridJob.Bounds));
            // The flag is raised before Task.Run so that WaitForGrid cannot see false while the
            // task has not started yet.
            SetGridBuilding(true);
            // The grid builds at the same time as crease detection and point drawing. Only
            // WaitForGrid callers block on it.
            Task.Run(new Action(gridJob.BuildGrid));
            CompleteStep();
            // The phases always run in this order: region detection, then point placement, then
            // structure. Each later phase reads what the earlier one left in the support model.
            if (GetBaseAlignment() && !stopped)
            {
                // ClearSupports runs before detection, so region names and counters restart for
                // this model.
                ClearSupports();
                BuildCreaseSupports();
            }
            if (GetSurfaceSupports() && !stopped)
            {
                BuildSurfaceSupports();
            }
            if (GetStructureSupports() && !stopped)
            {
                this.BuildStructure();
            }
            // On cancellation, the method waits until the background grid work is finished, then
            // wipes the support model. This way nothing half-built remains attached to the model.
            if (stopped)
            {
                while (IsPostProcessing())
                {
                    DebugDraw.LogDebugOutput(StringPool.GetString(313572225));
                    Thread.Sleep(100);
                }
                while (IsGridBuilding())
                {
                    DebugDraw.LogDebugOutput(StringPool.GetString(313570358));
                    Thread.Sleep(100);
                }
                ClearSupports();
                item.SplitChildren(false, true);
            }
            // The per-model arrays are dropped so that the next model cannot read stale data.
            SetSurfacePoints(null);
            SetSurfaceNormals(null);
            stepCounter = 0;
        }
        // Bounds are recomputed for every model after a stopped run, because a lift or split may
        // have been applied before the stop.
        if (stopped)
        {
            foreach (StlModel item2 in GetSourceObjects())
            {
                item2.UpdateBounds();
            }
        }
        PrintSession.SetIsPreviewDirty(false);
        // Support renderers are initialized for every model whether or not the run was stopped.
        foreach (StlModel item3 in GetSourceObjects())
        {
            item3.InitializeSupportRenderer();
        }
        // The callback receives the stopped flag, so callers can tell a cancelled run from a
        // completed one.
        resultCallback?.Invoke(stopped, null);
        running = false;
        GetProgress().StopTotal();
    }

    /// <summary>
    /// Must be paired with CompleteStep, because it opens a lap in the performance log that
    /// CompleteStep closes.
    /// </summary>
    public void ReportStep(string amessage)
    {
        stepCounter++;
        // Progress is reported as stepCounter × 10 out of 100. For example, the fourth step of a
        // model reports 40.
        Logger.Write(stepCounter * 10, 100, amessage, GetCurrentObject());
        GetProgress().BeginLap(amessage);
    }

    /// <summary>
    /// Closes the lap opened by the most recent ReportStep.
    /// </summary>
    public void CompleteStep()
    {
        GetProgress().EndLap();
    }

    private bool UseZMinima()
    {
        return GetProfile().ZMinima;
    }

    private bool UseCriticalSurface()
    {
        return GetProfile().CriticalSurface;
    }

    private bool UseNonCriticalSurface()
    {
        return GetProfile().NonCriticalSurface;
    }

    private bool UseCrease()
    {
        return GetProfile().Crease;
    }

    private float GetCreaseDensity()
    {
        return GetProfile().CreaseDensity;
    }

    private bool UseCreaseOffset()
    {
        return GetProfile().CreaseOffset;
    }

    private float GetCreaseOffsetAmount()
    {
        return GetProfile().CreaseOffsetAmount;
    }

    /// <summary>
    /// Converts the profile's crease angle in degrees to a cosine. Example: 60° gives 0.5.
    /// </summary>
    private float GetCreaseAngleCosine()
    {
        float num = GetProfile().CreaseAngle;
        // Angles above 90 or below 5 fall back to 30°, which gives a cosine of about 0.866.
        if (num is > 90f or < 5f)
        {
            num = 30f;
        }
        return (float)Cos((double)num * PI / 180.0);
    }

    private PointSampling GetPointSampling()
    {
        return GetProfile().PointSampling;
    }

    private PointSampling GetNonCriticalPointSampling()
    {
        return GetProfile().NonCriticalSurfacePointSampling;
    }

    private float GetCriticalSurfaceDensity()
    {
        return GetProfile().CriticalSurfaceDensity;
    }

    private float GetNonCriticalSurfaceDensity()
    {
        return GetProfile().NonCriticalSurfaceDensity;
    }

    private bool SampleCriticalBorder()
    {
        return GetProfile().CriticalSurfaceSampleBorder;
    }

    private bool SampleNonCriticalBorder()
    {
        return GetProfile().NonCriticalSurfaceSampleBorder;
    }

    private float GetCriticalSurfaceOffset()
    {
        return GetProfile().CriticalSurfaceOffset;
    }

    private float GetNonCriticalSurfaceOffset()
    {
        return GetProfile().NonCriticalSurfaceOffset;
    }

    /// <summary>
    /// The lower bound is 18.84 × topDiameter². Example: a top diameter of 0.5 gives 4.71. If small
    /// surfaces are ignored with an amount of 10, the larger value, 10, is used.
    /// </summary>
    private float GetMinimumCriticalArea()
    {
        float num = 18.84f * this.GetSupportDiameterTop() * this.GetSupportDiameterTop();
        if (GetProfile().IgnoreSmallSurfaces)
        {
            return Max(GetProfile().IgnoreSmallSurfacesAmount, num);
        }
        return num;
    }

    private float GetMinimumNonCriticalArea()
    {
        float num = 18.84f * this.GetSupportDiameterTop() * this.GetSupportDiameterTop();
        if (GetProfile().NonCriticalSurfaceIgnoreSmall)
        {
            return Max(GetProfile().NonCriticalSurfaceMinSize, num);
        }
        return num;
    }

    /// <summary>
    /// The lower bound is three top diameters. Example: 0.5 gives 1.5. A larger
    /// ignore-small-creases amount replaces it.
    /// </summary>
    private float GetMinimumCreaseLength()
    {
        float num = 3f * this.GetSupportDiameterTop();
        if (GetProfile().IgnoreSmallCreases)
        {
            return Max(GetProfile().IgnoreSmallCreasesAmount, num);
        }
        return num;
    }

    /// <summary>
    /// Picks the top contact diameter from the settings block for the active structure type. Any
    /// other type gets 0.5.
    /// </summary>
    public float GetSupportDiameterTop()
    {
        if (GetProfile().SupportStructureType == SupportStructureType.Lattice)
        {
            return GetProfile().SupportLatticeSetting.DiameterTop;
        }
        if (GetProfile().SupportStructureType == SupportStructureType.SplitScaffolding)
        {
            return GetProfile().SupportLatticeSplitSetting.DiameterTop;
        }
        if (GetProfile().SupportStructureType == SupportStructureType.SinglePoles)
        {
            return GetProfile().SupportSingleSetting.DiameterTop;
        }
        if (GetProfile().SupportStructureType == SupportStructureType.CrossSupport)
        {
            return GetProfile().SupportCrossSettings.DiameterTop;
        }
        if (GetProfile().SupportStructureType == SupportStructureType.LargeLattice)
        {
            return GetProfile().SupportLargeLatticeSettings.DiameterTop;
        }
        // Fallback for structure types not listed above.
        return 0.5f;
    }

    /// <summary>
    /// Picks the body diameter for the active structure type. Single poles use the middle diameter,
    /// the large lattice uses column thickness, and any other type gets 1.
    /// </summary>
    public float GetSupportDiameter()
    {
        if (GetProfile().SupportStructureType == SupportStructureType.Lattice)
        {
            return GetProfile().SupportLatticeSetting.Diameter;
        }
        if (GetProfile().SupportStructureType == SupportStructureType.SplitScaffolding)
        {
            return GetProfile().SupportLatticeSplitSetting.Diameter;
        }
        if (GetProfile().SupportStructureType == SupportStructureType.SinglePoles)
        {
            return GetProfile().SupportSingleSetting.DiameterMiddle;
        }
        if (GetProfile().SupportStructureType == SupportStructureType.CrossSupport)
        {
            return GetProfile().SupportLatticeSplitSetting.Diameter;
        }
        if (GetProfile().SupportStructureType == SupportStructureType.LargeLattice)
        {
            return GetProfile().SupportLargeLatticeSettings.ColumnThickness;
        }
        return 1f;
    }

    /// <summary>
    /// Spacing is the larger of three top diameters and four body diameters. Example: top 0.5 and
    /// body 1 give max(1.5, 4) = 4.
    /// </summary>
    public float GetSupportSpacing()
    {
        float num = this.GetSupportDiameter() * 4f;
        return Max(this.GetSupportDiameterTop() * 3f, num);
    }

    /// <summary>
    /// Rebuilds the region children of the support model. It first finds fold candidates, then adds
    /// critical and non-critical surface regions, then traces creases if creases are enabled.
    /// </summary>
    public void BuildCreaseSupports()
    {
        ReportStep(ResourceStrings.LocalizedString006());
        // The flag array is sized to the normals array and filled by FindFoldCandidates.
        // DrawCreaseSupports reads it later.
        SetVertexFlags(new bool[GetSurfaceNormals().Length]);
        List<VertexRecord> list = GetMeshModel().FindFoldCandidates(GetSurfaceNormals(), GetSurfacePoints(), GetVertexFlags(), false);
        // The ids of the fold candidates become the element ids that crease tracing starts from.
        GetCurrentObject().supportModel.SetElementIds(list.Select((VertexRecord a) => a.Id).ToList());
        CompleteStep();
        if (UseCriticalSurface())
        {
            ReportStep(ResourceStrings.LocalizedString005());
            BuildCriticalSurfaces();
            CompleteStep();
        }
        if (UseNonCriticalSurface())
        {
            ReportStep(ResourceStrings.ResourceText252());
            BuildNonCriticalSurfaces();
            CompleteStep();
        }
        // With creases enabled, group ids receive only the starting ids whose bent crease was too
        // short. With creases disabled, every element id becomes a group id. AddZMinimaPoints
        // later turns group ids into points.
        if (UseCrease())
        {
            ReportStep(ResourceStrings.GetText091());
            float maximumAngle = GetCreaseAngleCosine();
            // One visited array per vertex is shared by both tracing passes. The bent pass runs
            // first, so vertices it claims are not reused by straight creases.
            var array = new bool[GetMeshModel().GetVertices().Length];
            List<Quad2>[] array2 = GetMeshModel().ClassifyCreases(maximumAngle);
            CompleteStep();
            ReportStep(ResourceStrings.GetText206());
            TraceBentCreases(array2, array);
            CompleteStep();
            ReportStep(ResourceStrings.ResourceString313697751());
            TraceStraightCreases(array2, array);
            CompleteStep();
        }
        else
        {
            // Copies the list, so the group and element collections do not share one instance.
            GetCurrentObject().supportModel.SetGroupIds(GetCurrentObject().supportModel.GetElementIds().ToList());
        }
    }

    /// <summary>
    /// Empties the support model's ids, regions and points, and restarts both naming counters.
    /// </summary>
    public void ClearSupports()
    {
        GetCurrentObject().supportModel.GetGroupIds().Clear();
        GetCurrentObject().supportModel.GetElementIds().Clear();
        GetCurrentObject().supportModel.GetChildren().Clear();
        GetCurrentObject().supportModel.GetShapes().Clear();
        CriticalCount = 0;
        SurfaceCount = 0;
    }

    /// <summary>
    /// Flood-fills connected critical regions. Each triangle that has not been visited and whose Z
    /// is at or below criticalCosine seeds a region. Regions smaller than the minimum area are
    /// dropped, and the rest become named point-scatter regions.
    /// </summary>
    private void BuildCriticalSurfaces()
    {
        List<Part2> list = new List<Part2>();
        bool[] array = new bool[GetMeshModel().GetTriangles().Length];
        float totalArea_Faces = GetCriticalSurfaceDensity();
        PointSampling pointSampling = GetPointSampling();
        float criticalSurfaceOffset = GetCriticalSurfaceOffset();
        bool borders = SampleCriticalBorder();
        float minimumArea = GetMinimumCriticalArea();
        float maximumAngle = GetCreaseAngleCosine();

        // The triangle count is read from the mesh on every iteration, so the mesh must not change
        // while this loop runs.
        for (int i = 0; i < GetMeshModel().GetTriangles().Length; i++)
        {
            if (stopped)
            {
                break;
            }
            if (!array[i])
            {
                array[i] = true;
                // Triangles above the critical cosine are marked visited but start no region.
                if (!(GetSurfacePoints()[i].Z > criticalCosine))
                {
                    // -2 lies below any cosine, so the flood has no lower Z bound. Triangles that
                    // the flood takes in are marked in array and are not used as seeds again.
                    FoldableMesh.RegionInfo item = GetMeshModel().FloodRegion(i, array, -2f, criticalCosine, maximumAngle, GetSurfacePoints(), GetSurfaceNormals());
                    // Regions below the area limit are discarded, but their triangles stay marked
                    // as visited.
                    if (!(item.Area < minimumArea))
                    {
                        SurfaceCount++;
                        PointScatterNode item2 = new PointScatterNode(ResourceStrings.LocalizedString3242() + StringPool.GetString(313760837) + SurfaceCount, totalArea_Faces, in item, pointSampling, GetCurrentObject(), criticalSurfaceOffset, borders);
                        list.Add(item2);
                    }
                }
            }
        }

        // Regions are added in one batch at the end, so a stop partway through still adds the
        // regions found so far.
        GetCurrentObject().supportModel.GetChildren().AddRange(list);
    }

    /// <summary>
    /// Same flood scheme as the critical pass, with its own visited array and its own density,
    /// sampling, offset and area settings.
    /// </summary>
    private void BuildNonCriticalSurfaces()
    {
        List<Part2> list = new List<Part2>();
        bool[] array = new bool[GetMeshModel().GetTriangles().Length];
        float totalArea_Faces = GetNonCriticalSurfaceDensity();
        PointSampling pointSampling = GetNonCriticalPointSampling();
        float nonCriticalSurfaceOffset = GetNonCriticalSurfaceOffset();
        bool borders = SampleNonCriticalBorder();
        float minimumArea = GetMinimumNonCriticalArea();
        float maximumAngle = GetCreaseAngleCosine();

        for (int i = 0; i < GetMeshModel().GetTriangles().Length; i++)
        {
            if (stopped)
            {
                break;
            }
            if (!array[i])
            {
                array[i] = true;
                // Only elements with criticalCosine ≤ Z ≤ nonCriticalCosine seed a region.
                // Example: with -0.7 and -0.3, Z = -0.5 qualifies and Z = -0.9 does not. Z = -0.7
                // exactly also seeds in the critical pass.
                if (!(GetSurfacePoints()[i].Z > nonCriticalCosine) && !(GetSurfacePoints()[i].Z < criticalCosine))
                {
                    // Both bounds restrict the flood, so the region does not spread into critical
                    // or flatter areas.
                    FoldableMesh.RegionInfo item = GetMeshModel().FloodRegion(i, array, criticalCosine, nonCriticalCosine, maximumAngle, GetSurfacePoints(), GetSurfaceNormals());
                    if (!(item.Area < minimumArea))
                    {
                        SurfaceCount++;
                        PointScatterNode item2 = new PointScatterNode(ResourceStrings.LocalizedString3242() + StringPool.GetString(313760837) + SurfaceCount, totalArea_Faces, in item, pointSampling, GetCurrentObject(), nonCriticalSurfaceOffset, borders, false);
                        list.Add(item2);
                    }
                }
            }
        }

        GetCurrentObject().supportModel.GetChildren().AddRange(list);
    }

    /// <summary>
    /// Traces a bent crease from each element id. Traces longer than the minimum become crease
    /// elements, and their edge vertices are marked visited.
    /// </summary>
    private void TraceBentCreases(List<Quad2>[] creases, bool[] visited)
    {
        float creaseDensity = GetCreaseDensity();
        float minimumLength = GetMinimumCreaseLength();
        foreach (int item in GetCurrentObject().supportModel.GetElementIds())
        {
            if (stopped)
            {
                break;
            }
            // The visited array is passed in, so a trace should not run through vertices already
            // claimed by earlier creases.
            List<List<Edge>> creaseStack = GetMeshModel().TraceCreases(creases, visited, item, true, GetProfile().CriticalAngle, criticalCosine, GetSurfaceNormals(), GetSurfacePoints());
            float num = GeometryHelpers2.SumSegmentLengths(creaseStack);
            // Total edge length decides acceptance. Example: with a top diameter of 0.5, the limit
            // is 1.5, so a 1.2 trace is rejected.
            if (num > minimumLength)
            {
                EdgeTreeFeature aArea = new EdgeTreeFeature(GetCurrentObject(), creaseStack);
                CriticalCount++;
                GetCurrentObject().supportModel.GetChildren().Add(new CreaseElement(ResourceStrings.ResourceString007() + StringPool.GetString(313760837) + CriticalCount, aArea, CreaseType.Bent, num, creaseDensity, GetCurrentObject()));
                foreach (List<Edge> item2 in creaseStack)
                {
                    foreach (Edge item3 in item2)
                    {
                        visited[item3.FirstIndex] = true;
                        visited[item3.SecondIndex] = true;
                    }
                }
            }
            else
            {
                // The start vertex of a rejected trace becomes a group id and can later receive a
                // Z-minimum point.
                GetCurrentObject().supportModel.GetGroupIds().Add(item);
            }
            // The start vertex is marked visited whether or not its trace was accepted.
            visited[item] = true;
        }
    }

    /// <summary>
    /// For each crease list, looks for the first quad whose two vertices are both unvisited and
    /// whose crease edge is locked and visible, and traces a straight crease from that edge.
    /// </summary>
    private void TraceStraightCreases(List<Quad2>[] creases, bool[] visited)
    {
        float creaseDensity = GetCreaseDensity();
        float minimumLength = GetMinimumCreaseLength();
        for (int i = 0; i < creases.Length; i++)
        {
            List<Quad2> list = creases[i];
            // Null and empty slots are skipped.
            if (list == null || list.Count == 0)
            {
                continue;
            }
            foreach (Quad2 item in list)
            {
                // Quads that touch a vertex already used by a bent or earlier straight crease are
                // passed over.
                if (!visited[item.X] && !visited[item.Y])
                {
                    GridCell creaseEdge = GetMeshModel().MakeCreaseEdge(item.X, item.Y, item.Z, item.W, GetSurfacePoints(), GetSurfaceNormals(), GetProfile().CriticalAngle, criticalCosine);
                    // Edges that are not both locked and visible are skipped, and the search moves
                    // on to the next quad in the same list.
                    if (!creaseEdge.IsLocked || !creaseEdge.IsVisible)
                    {
                        continue;
                    }
                    List<List<Edge>> list2 = GetMeshModel().TraceCreases(creases, visited, creaseEdge.Row, false, GetProfile().CriticalAngle, criticalCosine, GetSurfaceNormals(), GetSurfacePoints());
                    float num = GeometryHelpers2.SumSegmentLengths(list2);
                    // A trace that is too short ends the search in this list, so each list yields
                    // at most one crease element.
                    if (!(num > minimumLength))
                    {
                        break;
                    }
                    EdgeTreeFeature aArea = new EdgeTreeFeature(GetCurrentObject(), list2);
                    CriticalCount++;
                    GetCurrentObject().supportModel.GetChildren().Add(new CreaseElement(ResourceStrings.ResourceString007() + StringPool.GetString(313760837) + CriticalCount, aArea, CreaseType.Straight, num, creaseDensity, GetCurrentObject()));
                    foreach (List<Edge> item2 in list2)
                    {
                        foreach (Edge item3 in item2)
                        {
                            visited[item3.FirstIndex] = true;
                            visited[item3.SecondIndex] = true;
                        }
                    }
                    // After one crease is accepted, the rest of this list is skipped.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Waits for the contact grid, resets the enabled points, then builds the structure for the
    /// active type. All results are recorded as one document action, and the foot is added
    /// afterwards as a separate action.
    /// </summary>
    public void BuildStructure()
    {
        this.WaitForGrid();
        // The model is hidden for layer 0 before new geometry is built.
        GetCurrentObject().HideForLayer(0u);
        // A fresh bag prevents segments from a previous run from being mixed in.
        CollectedSegments = new ConcurrentBag<EndpointPair>();
        // Only enabled points get their world positions refreshed and their top diameter, spacing
        // and profile reapplied.
        foreach (SupportPoint item in GetCurrentObject().supportModel.GetShapes().Where((SupportPoint a) => a.IsEnabled))
        {
            item.UpdateWorldPosition(GetMeshModel());
            item.Reset(this.GetSupportDiameterTop(), this.GetSupportSpacing(), GetProfile());
        }
        ReportStep(ResourceStrings.ResourceString023());
        SceneItemGroup umbrellaParameters = null;
        StructureModel structureModel = null;
        // Cross supports add their objects directly to operations, so no structure model or scene
        // group is created for them.
        if (GetProfile().SupportStructureType != SupportStructureType.CrossSupport)
        {
            structureModel = new StructureModel(GetCurrentObject(), new FAttachedObjectSettings(), AttachmentKind.Default, ResourceStrings.LocalizedString3002());
            umbrellaParameters = new SceneItemGroup(structureModel, null, null, null, false);
        }

        // The large lattice handles all enabled points in one call and does not use the per-cell
        // loop.
        if (GetProfile().SupportStructureType == SupportStructureType.LargeLattice)
        {
            this.BuildLargeLattice((from a in GetCurrentObject().supportModel.GetShapes()
                                    where a.IsEnabled
                                    select a).ToList(), umbrellaParameters);
        }
        else
        {
            float defaultSegmentPillarDiameter = this.GetSupportDiameter();
            float pillarThickness = this.GetSupportDiameterTop();
            float tolerance2 = this.GetSupportSpacing();
            foreach (SupportPoint item2 in from a in GetCurrentObject().supportModel.GetShapes()
                                           where a.IsEnabled
                                           select a)
            {
                // Plans every enabled point against the contact grid before the cell loop. ApplyTo
                // writes the result onto the point and may add segments to CollectedSegments.
                SupportPlanner.PlanSupports(ref item2.WorldPosition, ref item2.WorldDirection, GetCurrentObject(), GetContactGrid(), GetProfile(), tolerance2, defaultSegmentPillarDiameter, pillarThickness).ApplyTo(item2, GetCurrentObject(), CollectedSegments);
            }

            // One pass per grid cell. When structure segments are off, no filtering happens, so
            // every cell processes all points. Single poles and lattice get the list that still
            // includes hidden points.
            foreach (RegionFilter section in GetStructureMesh().cells)
            {
                // Holds the current cell, so its methods can serve as LINQ predicates: points are
                // tested by ReflectedTip and segments by source.
                SegmentFilter segmentFilter = new SegmentFilter();
                segmentFilter.Filter = section;
                if (stopped)
                {
                    // Returning here also skips recording operations, adding the foot and closing
                    // the step.
                    return;
                }
                List<SupportPoint> postRays = (from a in GetCurrentObject().supportModel.GetShapes()
                                               where a.IsEnabled && !a.IsHidden
                                               select a).ToList();
                List<SupportPoint> list = (from a in GetCurrentObject().supportModel.GetShapes()
                                           where a.IsEnabled
                                           select a).ToList();
                List<EndpointPair> list2 = CollectedSegments.ToList();
                if (GetProfile().StructureSegments)
                {
                    postRays = postRays.Where(segmentFilter.MatchesSegment).ToList();
                    list = list.Where(segmentFilter.MatchesSegment).ToList();
                    list2 = list2.Where(segmentFilter.MatchesCandidate).ToList();
                }
                // A cell with no visible points and no segments is skipped. Single poles and
                // lattice are skipped too, even if the cell holds hidden points.
                if (postRays.Count == 0 && list2.Count == 0)
                {
                    continue;
                }
                // Every branch except cross support also requires the scene group, which exists
                // for every type except cross support.
                SupportStructureType supportStructureType = GetProfile().SupportStructureType;
                if (supportStructureType == SupportStructureType.SplitScaffolding && umbrellaParameters != null)
                {
                    this.BuildSplitLattice(postRays, list2, umbrellaParameters);
                }
                else if (supportStructureType == SupportStructureType.SinglePoles && umbrellaParameters != null)
                {
                    this.BuildSinglePoles(list, umbrellaParameters);
                }
                else if (supportStructureType == SupportStructureType.Lattice && umbrellaParameters != null)
                {
                    this.BuildLattice(list, umbrellaParameters);
                }
                else if (supportStructureType == SupportStructureType.CrossSupport)
                {
                    this.BuildCrossSupports(postRays);
                }
            }
        }

        // The structure model and its group are added only if the group actually received
        // geometry. RecordAction runs in either case with the operations gathered so far.
        if (umbrellaParameters != null && umbrellaParameters.HasContent())
        {
            GetOperations().Add(new ElementBinding(GetCurrentObject(), structureModel));
            GetOperations().Add(umbrellaParameters);
        }
        PrintSession.ActiveDocument.RecordAction(GetOperations(), heightAdjusted);
        this.AddFoot();
        CompleteStep();
    }

    /// <summary>
    /// Builds a single lattice from all the given points, then generates its solids, edges and
    /// notes into the group's lists.
    /// </summary>
    private void BuildLargeLattice(List<SupportPoint> points, SceneItemGroup group)
    {
        string text = StringPool.GetString(313760863);
        SupportLattice2 item = new SupportLattice2(text, GetCurrentObject(), GetProfile().SupportLargeLatticeSettings);
        item.Build(points, GetContactGrid(), GetProfile().CriticalAngle, GetProfile().StructureSegments, GetProfile().StructureSegmentsX, GetProfile().StructureSegmentsY);
        item.Generate(item, GetProfile().SupportLargeLatticeSettings, GetCurrentObject(), group.Solids, group.Edges, group.Notes);
    }

    /// <summary>
    /// Links nearby points first, so that occlusion removal and generation can see each point's
    /// neighbours through CloneChildren.
    /// </summary>
    private void BuildSplitLattice(List<SupportPoint> points, List<EndpointPair> segments, SceneItemGroup group)
    {
        FSupportLatticeSplitSettings supportLatticeSplitSetting = GetProfile().SupportLatticeSplitSetting;
        // Neighbour links are computed before occluded points are removed, so links can point at
        // points that are later dropped.
        this.LinkNearbySupports(points);
        points = GeometryFilters.RemoveOccluded(points, GetProfile());
        LatticeSplitSupport.GenerateSupports(points, segments, GetProfile(), supportLatticeSplitSetting, GetCurrentObject(), group.Solids, group.Edges, group.Notes, GetContactGrid(), GetStructureMesh());
    }

    /// <summary>
    /// Brace is turned off in the shared settings objects while the poles are built, and the
    /// original value decides whether connectors are added once at the end. The original Brace
    /// values are restored afterwards.
    /// </summary>
    private void BuildSinglePoles(List<SupportPoint> points, SceneItemGroup group)
    {
        // The Brace flags live on shared profile settings, so every exit path below must restore
        // them, including the early return on stop.
        FSupportSingleSettings supportSingleSetting = GetProfile().SupportSingleSetting;
        bool brace = supportSingleSetting.Brace;
        supportSingleSetting.Brace = false;
        FSupportInternalSettings supportInternalSetting = GetProfile().SupportInternalSetting;
        bool internalBrace = supportInternalSetting.Brace;
        supportInternalSetting.Brace = false;
        // Records the edge count before this call, so the connector pass only joins edges added
        // for this set of points.
        int firstEdge = group.Edges.Count;
        foreach (SupportPoint item in points)
        {
            if (stopped)
            {
                supportSingleSetting.Brace = brace;
                supportInternalSetting.Brace = internalBrace;
                return;
            }
            // Points that are not collapsed get a single support each, built into a temporary
            // buffer that is merged into the group.
            if (!item.IsCollapsed)
            {
                ItemBuffer buffer = new ItemBuffer();
                SingleSupportElement.BuildSupports(ref item.WorldPosition, ref item.WorldDirection, null, supportSingleSetting, GetCurrentObject(), buffer, false, null);
                group.MergeFrom(buffer);
            }
            else
            {
                // A collapsed point with no samples produces nothing.
                if (item.Samples.Count <= 0)
                {
                    continue;
                }
                // The tip-beam input starts with the point and its own direction. Each sample
                // follows with a straight-down direction, (0, 0, -1).
                List<Vector32> list = new List<Vector32>
                {
                    item.WorldPosition
                };
                List<Vector32> list2 = new List<Vector32>
                {
                    item.WorldDirection
                };
                foreach (Vector32 item2 in item.Samples)
                {
                    list.Add(item2);
                    list2.Add(new Vector32(0f, 0f, -1f));
                }
                TipBeamBuilder.BuildTipBeams(list, list2, supportInternalSetting, GetCurrentObject(), group.Solids, group.Edges, group.Notes);
            }
        }
        supportSingleSetting.Brace = brace;
        supportInternalSetting.Brace = internalBrace;
        // Connectors are added once for all new edges, and only if Brace was on before this call.
        if (brace)
        {
            ConnectorBuilder.ConnectAll(group.Edges.GetRange(firstEdge, group.Edges.Count - firstEdge), group.Notes, GetContactGrid(), GetStructureMesh());
        }
    }

    /// <summary>
    /// Positions and directions are passed as two lists in the same point order, so index i in one
    /// list matches index i in the other.
    /// </summary>
    private void BuildLattice(List<SupportPoint> points, SceneItemGroup group)
    {
        FSupportLatticeSettings supportLatticeSetting = GetProfile().SupportLatticeSetting;
        SupportLattice.BuildSupports((from p in points
                                      select p.WorldPosition).ToList(), (from p in points
                                                                         select p.WorldDirection).ToList(), supportLatticeSetting, GetCurrentObject(), group.Solids, group.Edges, group.Notes, GetStructureMesh());
    }

    /// <summary>
    /// Groups the non-collapsed points by region id and builds cross objects according to the kind
    /// of the first child whose id matches the group.
    /// </summary>
    private void BuildCrossSupports(List<SupportPoint> points)
    {
        FSupportCrossSettings supportCrossSettings = GetProfile().SupportCrossSettings;
        // Grouping by Id keeps the points of one region together. Points whose Id matches no child
        // are skipped further down.
        foreach (IGrouping<Guid, SupportPoint> item in from p in points
                                                       where !p.IsCollapsed
                                                       group p by p.Id)
        {
            GroupMatcher matcher = new GroupMatcher();
            matcher.Group = item;
            List<Vector32> list = new List<Vector32>();
            List<Vector32> list2 = new List<Vector32>();
            foreach (SupportPoint item2 in item)
            {
                list.Add(item2.WorldPosition);
                list2.Add(item2.WorldDirection);
            }
            bool flag = false;
            // Only the first matching child decides how this group is treated.
            IEnumerable<Part2> enumerable = GetCurrentObject().supportModel.GetChildren().Where(matcher.MatchesGroup);
            Part2 part = enumerable.FirstOrDefault();
            // A surface region becomes one cross object over all its points, with the flag set to
            // true.
            if (part is PointScatterNode || part is SurfaceObject)
            {
                flag = true;
                SupportCrossObject aTriangularTransitionStructure = new SupportCrossObject(GetCurrentObject(), list, list2, flag, supportCrossSettings);
                GetOperations().Add(new ElementBinding(GetCurrentObject(), aTriangularTransitionStructure));
            }
            else
            {
                // Groups whose first match is neither a surface nor a crease, or that have no
                // match, produce nothing.
                if (!(part is CreaseElement))
                {
                    continue;
                }
                // The crease points are walked in group order and split into runs wherever a gap
                // is too large.
                Queue<SupportPoint> queue = new Queue<SupportPoint>(item);
                list.Clear();
                list2.Clear();
                while (queue.Count > 0)
                {
                    SupportPoint point = queue.Dequeue();
                    if (list.Count == 0)
                    {
                        list.Add(point.WorldPosition);
                        list2.Add(point.WorldDirection);
                        continue;
                    }
                    // A gap above 1.1 × crease density starts a new run. Example: with density 2,
                    // the limit is 2.2. Points at 0, 2, 4, 10, 12 and 14 split into two runs of
                    // three, and each run becomes an object.
                    if ((list.Last() - point.WorldPosition).Length() > 1.1f * this.GetCreaseDensity())
                    {
                        if (list.Count > 2)
                        {
                            SupportCrossObject aTriangularTransitionStructure2 = new SupportCrossObject(GetCurrentObject(), list, list2, flag, supportCrossSettings);
                            GetOperations().Add(new ElementBinding(GetCurrentObject(), aTriangularTransitionStructure2));
                        }
                        list.Clear();
                        list2.Clear();
                    }
                    list.Add(point.WorldPosition);
                    list2.Add(point.WorldDirection);
                }
                // The last run is emitted here, with the same rule that a run needs more than two
                // points.
                if (list.Count > 2)
                {
                    SupportCrossObject aTriangularTransitionStructure3 = new SupportCrossObject(GetCurrentObject(), list, list2, flag, supportCrossSettings);
                    GetOperations().Add(new ElementBinding(GetCurrentObject(), aTriangularTransitionStructure3));
                }
            }
        }
    }

    /// <summary>
    /// Adds a base plate or a feet connector as its own recorded action. Any other foot type adds
    /// nothing.
    /// </summary>
    private void AddFoot()
    {
        if (GetProfile().SupportFootType == SupportFootType.BasePlate)
        {
            BasePlateSupport aSupportBasePlate = new BasePlateSupport(ResourceStrings.GetText162(), GetCurrentObject(), GetProfile().SupportBasePlateSetting);
            PrintSession.ActiveDocument.RecordAction(new ElementBinding(GetCurrentObject(), aSupportBasePlate), true);
        }
        else if (GetProfile().SupportFootType == SupportFootType.FeetConnector)
        {
            SupportFeetConnector aFeetConnectorStructure = new SupportFeetConnector(GetCurrentObject(), GetProfile().SupportFeetConnectorSettings);
            PrintSession.ActiveDocument.RecordAction(new ElementBinding(GetCurrentObject(), aFeetConnectorStructure), true);
        }
    }

    /// <summary>
    /// Links each point to every other point whose XY distance is under six body diameters, and
    /// stores the links in CloneChildren.
    /// </summary>
    private void LinkNearbySupports(List<SupportPoint> points)
    {
        // The cell side equals the link radius, so checking the 3 × 3 block of cells around a
        // point covers every possible partner.
        float num = 6f * this.GetSupportDiameter();
        float aDistanceForPostRaySmoothingSqrd = num * num;
        float num2 = num;
        Vector32 position = GetCurrentObject().GetBoundingBox().GetMin();
        Vector32 size = GetCurrentObject().GetBoundingBox().Size();
        // At least one bucket per axis, even for a flat or zero-width box. Example: a 20 × 13 box
        // with a radius of 6 gives 4 × 3 buckets.
        int num3 = Max(1, (int)Ceiling((double)(size.X / (double)num2)));
        int num4 = Max(1, (int)Ceiling((double)(size.Y / (double)num2)));
        FrameOutliner[] array = new FrameOutliner[num3 * num4];
        for (int i = 0; i < num4; i++)
        {
            for (int j = 0; j < num3; j++)
            {
                array[i * num3 + j] = new FrameOutliner(position + new Vector32(j * num2, i * num2, 0f), new Vector32(num2, num2, size.Z));
            }
        }
        // Indices are clamped, so points outside the box land in edge buckets instead of indexing
        // out of range.
        foreach (SupportPoint item in points)
        {
            Vector32 offset = item.WorldPosition - position;
            int num5 = MathUtil.Clamp((int)Floor((double)(offset.X / (double)num2)), 0, num3 - 1);
            int num6 = MathUtil.Clamp((int)Floor((double)(offset.Y / (double)num2)), 0, num4 - 1);
            array[num6 * num3 + num5].Outlines.Add(item);
        }
        // Each pair is found from both sides, so each point lists the other. Example: with a
        // radius of 6, points at (1, 1) and (5, 4) are 5 apart (25 < 36) and link both ways.
        for (int k = 0; k < num3; k++)
        {
            for (int l = 0; l < num4; l++)
            {
                foreach (SupportPoint item2 in array[l * num3 + k].Outlines)
                {
                    int num7 = Max(0, k - 1);
                    int num8 = Min(num3, k + 2);
                    int num9 = Max(0, l - 1);
                    int num10 = Min(num4, l + 2);
                    for (int m = num7; m < num8; m++)
                    {
                        for (int n = num9; n < num10; n++)
                        {
                            foreach (SupportPoint item3 in array[n * num3 + m].Outlines)
                            {
                                // Only XY distance counts. Points stacked at different heights
                                // link if they are close in plan.
                                if (item3 != item2 && (item3.WorldPosition.Xy() - item2.WorldPosition.Xy()).LengthSquared() < aDistanceForPostRaySmoothingSqrd)
                                {
                                    item2.CloneChildren.Add(item3);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds every support point of the current model. The grid wait sits just before the checks
    /// that need the contact grid and the final positions.
    /// </summary>
    public void BuildSurfaceSupports()
    {
        GetCurrentObject().supportModel.GetShapes().Clear();
        ReportStep(ResourceStrings.ResourceString313700784());
        DrawCreaseSupports();
        CompleteStep();
        ReportStep(ResourceStrings.ResourceString313700970());
        DrawSurfaceSupports();
        CompleteStep();
        this.WaitForGrid();
        ReportStep(ResourceStrings.LocalizedString004());
        // Points must be prepared before the obstruction check, because IsObstructed reads
        // WorldPosition and ReflectedTip.
        AddZMinimaPoints();
        PreparePoints();
        FlagUnselectableFaces();
        // The three flagging passes recolour points but do not remove them.
        FlagObstructedPoints();
        FlagCloseNeighbours();
        ApplyPointFilter();
        CompleteStep();
    }

    /// <summary>
    /// Each visible crease element draws its points into the support model. Hidden elements remove
    /// their points instead.
    /// </summary>
    private void DrawCreaseSupports()
    {
        // One height buffer is shared by all crease elements in this pass, so each Draw sees
        // values written by the earlier ones.
        float[] array = CreateHeightBuffer();
        foreach (Part2 item in GetCurrentObject().supportModel.GetChildren())
        {
            if (stopped)
            {
                break;
            }
            if (item is not CreaseElement creaseSupport)
            {
                continue;
            }
            // An element that is not visible takes back its points, and its name is left
            // unchanged.
            if (!creaseSupport.IsVisible())
            {
                creaseSupport.RemoveOwnedItems(GetCurrentObject().supportModel.GetShapes());
                continue;
            }
            int count = GetCurrentObject().supportModel.GetShapes().Count;
            creaseSupport.Draw(GetMeshModel(), GetCurrentObject().supportModel.GetShapes(), GetBaseHeight(), GetCreaseAngleCosine(), UseCreaseOffset(), GetCreaseOffsetAmount(), UseCrease(), GetSupportDiameterTop(), GetSurfaceNormals(), GetSurfacePoints(), array, GetVertexFlags());
            // The difference in point count before and after Draw is appended to the name.
            // Example: 40 before and 52 after gives 12.
            int num = GetCurrentObject().supportModel.GetShapes().Count - count;
            creaseSupport.SetName(creaseSupport.GetName() + StringPool.GetString(313760844) + num + StringPool.GetString(313760837) + ResourceStrings.ResourceString313704267() + StringPool.GetString(313757229));
        }
    }

    /// <summary>
    /// Same as the crease pass, for point-scatter regions, without a height buffer or vertex flags.
    /// </summary>
    private void DrawSurfaceSupports()
    {
        foreach (Part2 item in GetCurrentObject().supportModel.GetChildren())
        {
            if (stopped)
            {
                break;
            }
            if (item is not PointScatterNode umbrellaInternalSupport)
            {
                continue;
            }
            if (!umbrellaInternalSupport.IsVisible())
            {
                umbrellaInternalSupport.RemoveOwnedItems(GetCurrentObject().supportModel.GetShapes());
                continue;
            }
            int count = GetCurrentObject().supportModel.GetShapes().Count;
            umbrellaInternalSupport.Draw(GetMeshModel(), GetCurrentObject().supportModel.GetShapes(), GetBaseHeight(), GetCreaseAngleCosine(), UseCreaseOffset(), GetCreaseOffsetAmount(), UseCrease(), GetSupportDiameterTop(), GetSurfaceNormals(), GetSurfacePoints(), null, null);
            int num = GetCurrentObject().supportModel.GetShapes().Count - count;
            umbrellaInternalSupport.SetName(umbrellaInternalSupport.GetName() + StringPool.GetString(313760844) + num + StringPool.GetString(313760837) + ResourceStrings.ResourceString313704267() + StringPool.GetString(313757229));
        }
    }

    /// <summary>
    /// Adds one Z-minimum point at each group-id vertex, together with the triangles around that
    /// vertex. Nothing is added when Z minima are disabled in the profile.
    /// </summary>
    private void AddZMinimaPoints()
    {
        if (!UseZMinima())
        {
            return;
        }
        // Per-vertex triangle lists. Each group id is used directly as an index into them.
        List<int>[] array = GetMeshModel().GetVertexTriangles();
        foreach (int item in GetCurrentObject().supportModel.GetGroupIds())
        {
            if (stopped)
            {
                break;
            }
            List<int> zMinimaIndexes = array[item].ToList();
            // The new point gets the empty Guid as its id and the current point count as its
            // index.
            SupportPoint point = new SupportPoint(GetCurrentObject(), GetMeshModel().GetVertices()[item], GetMeshModel().GetCachedVertex(item), LineStyle.ZMinimum, Empty, GetCurrentObject().supportModel.GetShapes().Count, zMinimaIndexes);
            GetCurrentObject().supportModel.GetShapes().Add(point);
        }
    }

    /// <summary>
    /// Refreshes position and settings for every point, enabled or not, and checks each one against
    /// the current machine.
    /// </summary>
    private void PreparePoints()
    {
        foreach (SupportPoint item in GetCurrentObject().supportModel.GetShapes())
        {
            item.UpdateWorldPosition(GetMeshModel());
            item.Reset(GetSupportDiameterTop(), GetSupportSpacing(), GetProfile());
            // Validation uses the machine that is current at this moment.
            item.ValidatePosition(PrintSession.GetCurrentMachine());
            // Points whose value in ReflectedTip has a NaN component are marked invalid, but they stay in
            // the list.
            if (CoreExtensions.HasNaN(item.ReflectedTip))
            {
                item.SetColorCode(ColorCode.Invalid);
            }
        }
    }

    /// <summary>
    /// Starts every vertex at negative infinity, so any real height written later compares higher.
    /// </summary>
    private float[] CreateHeightBuffer()
    {
        float[] array = new float[GetMeshModel().GetVertices().Length];
        for (int i = 0; i < GetMeshModel().GetVertices().Length; i++)
        {
            array[i] = float.NegativeInfinity;
        }
        return array;
    }

    /// <summary>
    /// Reports and closes a step only if the grid is still building. A stop ends the wait early, so
    /// callers can continue while the grid is unfinished.
    /// </summary>
    private void WaitForGrid()
    {
        if (IsGridBuilding())
        {
            ReportStep(StringPool.GetString(313570664));
            while (IsGridBuilding())
            {
                Thread.Sleep(100);
                if (stopped)
                {
                    break;
                }
            }
            CompleteStep();
        }
    }

    /// <summary>
    /// Runs only when the support model has metadata with faces. Each enabled point is then checked
    /// in parallel against the face selection.
    /// </summary>
    private void FlagUnselectableFaces()
    {
        var flagger = new ConnectionFlagger();
        flagger.Connections = GetCurrentObject().supportModel.GetMetadata();

        if (flagger.Connections == null || !flagger.Connections.HasFaces())
        {
            return;
        }
        flagger.Segments = GetCurrentObject().supportModel.GetShapes().Where((SupportPoint a) => a.IsEnabled).ToList();

        // Each parallel index touches only its own point.
        ParallelHelper.ParallelFor(true, 0, flagger.Segments.Count, new Action<int, ParallelLoopState>(flagger.FlagConnected));
    }

    /// <summary>
    /// Checks every enabled point in parallel against the contact grid and marks obstructed ones
    /// invalid.
    /// </summary>
    private void FlagObstructedPoints()
    {
        var checker = new OverhangChecker();

        checker.Host = this;
        checker.ObstructedCount = 0;

        checker.Candidates = (from a in GetCurrentObject().supportModel.GetShapes()
                              where a.IsEnabled
                              select a).ToList();
        ParallelHelper.ParallelFor(false, 0, checker.Candidates.Count, new Action<int, ParallelLoopState>(checker.MarkIfObstructed));
    }

    /// <summary>
    /// Samples the contact grid a quarter cell from the point, in the direction of ReflectedTip. A negative
    /// field value there marks the point as obstructed.
    /// </summary>
    private bool IsObstructed(SupportPoint point)
    {
        Vector32 vector = point.ReflectedTip - point.WorldPosition;
        Vector32 vector2 = vector.Normalized();
        // The offset is a quarter of one grid cell. Example: a cell size of 0.8 samples 0.2 from
        // the point.
        Vector32 position = point.WorldPosition + GetContactGrid().CellSize / 4f * vector2;
        if (GetContactGrid().SampleField(ref position) < 0f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Evaluates the profile's point formula for each enabled point and marks a point filtered when
    /// the result is negative. An empty formula or a compile message skips the whole pass.
    /// </summary>
    private void ApplyPointFilter()
    {
        if (string.IsNullOrWhiteSpace(GetProfile().PointFilterFormula))
        {
            return;
        }
        TemplateRenderer expression = new TemplateRenderer(new Type[]
        {
            typeof(SupportPoint2)
        });
        // CompileFormula returns a non-empty string when compiling fails, and the filter is then
        // not applied.
        if (!string.IsNullOrEmpty(expression.CompileFormula(GetProfile().PointFilterFormula)))
        {
            return;
        }
        // The early exits come before ReportStep, so a step is opened only when a CompleteStep
        // will follow.
        if (GetCurrentObject().supportModel.GetShapes().Count == 0)
        {
            return;
        }

        ReportStep(StringPool.GetString(313570636));
        // A single variables object, built from the first point, is reused. Each field is
        // overwritten before the formula is run for each point.
        SupportPoint2 variables = new SupportPoint2(GetCurrentObject().supportModel.GetShapes()[0]);
        foreach (SupportPoint item in GetCurrentObject().supportModel.GetShapes())
        {
            if (!item.IsEnabled)
            {
                continue;
            }
            variables.X = item.WorldPosition.X;
            variables.Y = item.WorldPosition.Y;
            variables.Z = item.WorldPosition.Z;
            variables.nX = item.WorldDirection.X;
            variables.nY = item.WorldDirection.Y;
            variables.nZ = item.WorldDirection.Z;
            variables.PointType = (int)item.PointType;
            expression.AddSource(variables);
            // Only negative results mark a point. Zero and positive results leave it unchanged.
            if (expression.GetLastValue() < 0f)
            {
                item.SetColorCode(ColorCode.Filtered);
            }
        }
        CompleteStep();
    }

    /// <summary>
    /// Compares enabled non-manual points that are sorted by height and bucketed in plan. Pairs
    /// closer than one top diameter are recoloured according to their types.
    /// </summary>
    private void FlagCloseNeighbours()
    {
        var linker = new NeighbourLinker();
        linker.Host = this;
        linker.PairCount = 0;
        linker.Spacing = GetSupportDiameterTop();
        linker.SpacingSquared = linker.Spacing * linker.Spacing;
        linker.MaxDistanceSquared = linker.SpacingSquared;
        // Points are sorted by Z before bucketing, so each bucket lists its points from lowest to
        // highest.
        linker.Buckets = BuildBuckets(GetCurrentObject().supportModel.GetShapes().Where((SupportPoint a) => a.IsEnabled && a.PointType != LineStyle.Manual).OrderBy((SupportPoint a) => a.WorldPosition.Z).ToList());

        // Buckets are processed in parallel, and the comparisons happen only among points inside
        // one bucket.
        ParallelHelper.ParallelFor(true, 0, linker.Buckets.Length, new Action<int, ParallelLoopState>(linker.LinkBucket));
    }

    /// <summary>
    /// Splits the bounding box's XY area into square buckets and drops each point into the bucket
    /// under it.
    /// </summary>
    private FrameOutliner[] BuildBuckets(List<SupportPoint> points)
    {
        // 64 target buckets for 1000 or more points, otherwise one.
        int num = 64;
        if (points.Count < 1000)
        {
            num = 1;
        }
        Vector32 size = GetCurrentObject().GetBoundingBox().Size();
        Vector32 position = GetCurrentObject().GetBoundingBox().GetMin();
        // Bucket side is sqrt(area / count). Example: a 40 × 10 box with 64 gives 2.5, so 16 × 4
        // buckets. With one target, the side is 20 and the grid is 2 × 1.
        float num2 = (float)Sqrt((double)(size.X * size.Y / num));
        int num3 = (int)Ceiling((double)(size.X / num2));
        int num4 = (int)Ceiling((double)(size.Y / num2));
        FrameOutliner[] array = new FrameOutliner[num3 * num4];
        for (int i = 0; i < num4; i++)
        {
            for (int j = 0; j < num3; j++)
            {
                array[i * num3 + j] = new FrameOutliner(position + new Vector32(j * num2, i * num2, 0f), new Vector32(num2, num2, size.Z));
            }
        }
        foreach (SupportPoint item in points)
        {
            Vector32 offset = item.WorldPosition - position;
            // Clamping keeps points outside the box in edge buckets.
            int num5 = MathUtil.Clamp((int)Floor((double)(offset.X / (double)num2)), 0, num3 - 1);
            int num6 = MathUtil.Clamp((int)Floor((double)(offset.Y / (double)num2)), 0, num4 - 1);
            array[num6 * num3 + num5].Outlines.Add(item);
        }
        return array;
    }

    /// <summary>
    /// Wraps one structure cell so its test can be passed as a LINQ predicate.
    /// </summary>
    private sealed class SegmentFilter
    {
        public RegionFilter Filter;

        /// <summary>
        /// Points are placed in cells by their ReflectedTip, not their surface position.
        /// </summary>
        internal bool MatchesSegment(SupportPoint point)
        {
            return this.Filter.Contains(ref point.ReflectedTip);
        }

        internal bool MatchesCandidate(EndpointPair candidate)
        {
            return this.Filter.Contains(ref candidate.source);
        }
    }

    /// <summary>
    /// Runs on a thread-pool task. It sizes the contact grid from the model bounds and the top
    /// diameter, computes it, and clears the owner's building flag.
    /// </summary>
    private sealed class GridBuildJob
    {
        public Vector32 Bounds;

        public SupportBuilder Owner;

        internal void BuildGrid()
        {
            float byteClipping = Max(Bounds.X, Max(Bounds.Y, Bounds.Z));
            int num = 150;
            float num2 = Owner.GetSupportDiameterTop();
            // Cell size is the largest extent / 150, clamped to 0.75–3 top diameters. Example:
            // extent 150 and top diameter 0.5 give 1.0, so 150 cells.
            float num3 = MathUtil.Clamp(byteClipping / num, 0.75f * num2, num2 * 3f);
            // Caps the resolution at 600 cells along the largest extent. Example: extent 1000 with
            // cell size 0.3 would give 3333, so the size becomes 1000 / 600 ≈ 1.67.
            if ((int)(byteClipping / num3) > 600)
            {
                num3 = byteClipping / 600f;
            }
            try
            {
                Owner.SetContactGrid(new VolumeMesher(Owner.GetMeshModel(), num3, false, 0f, false, true, Owner.GetSurfaceNormals(), Owner.GetSurfacePoints()));
                Owner.GetContactGrid().Offset = Owner.GetSupportDiameter();
                Owner.GetContactGrid().Compute(null);
                Owner.GetProgress().AddEntry(Owner.GetContactGrid().TotalElapsedMs(), StringPool.GetString(313572312), true);
            }
            catch (Exception ex)
            {
                // A failure is only logged. The grid field keeps whatever was assigned before the
                // failure.
                DebugDraw.LogDebugOutput(StringPool.GetString(313572295) + ex.Message);
            }
            // Cleared after the try block, so waiting loops end even when the grid build failed.
            Owner.SetGridBuilding(false);
        }
    }

    /// <summary>
    /// Cheap box test run before the exact squared-distance check in LinkBucket.
    /// </summary>
    private sealed class NeighbourMatcher
    {
        public SupportPoint Anchor;

        public NeighbourLinker Linker;

        public Func<SupportPoint, bool> Predicate;

        /// <summary>
        /// True for an enabled point that lies strictly within Spacing of the anchor on each of the
        /// three axes.
        /// </summary>
        internal bool IsNeighbour(SupportPoint point)
        {
            if (point.IsEnabled)
            {
                if (Abs(point.WorldPosition.Z - this.Anchor.WorldPosition.Z) < this.Linker.Spacing)
                {
                    if (Abs(point.WorldPosition.X - this.Anchor.WorldPosition.X) < this.Linker.Spacing)
                    {
                        return Abs(point.WorldPosition.Y - this.Anchor.WorldPosition.Y) < this.Linker.Spacing;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Lets BuildCrossSupports find the region child whose id equals a point group's key.
    /// </summary>
    private sealed class GroupMatcher
    {
        public IGrouping<Guid, SupportPoint> Group;

        internal bool MatchesGroup(Part2 part)
        {
            return part.GetId().Equals(this.Group.Key);
        }
    }

    /// <summary>
    /// Parallel worker for FlagUnselectableFaces.
    /// </summary>
    private sealed class ConnectionFlagger
    {
        public List<SupportPoint> Segments;

        public SurfaceSelection Connections;

        /// <summary>
        /// A point is marked outside the selection if any of its face indices cannot be selected.
        /// </summary>
        internal void FlagConnected(int index, ParallelLoopState state)
        {
            foreach (int item in this.Segments[index].Indices)
            {
                if (this.Connections.CanSelectFace(item))
                {
                    continue;
                }
                this.Segments[index].SetColorCode(ColorCode.OutsideSelection);
            }
        }
    }

    /// <summary>
    /// Parallel worker for FlagCloseNeighbours. Each call handles one bucket.
    /// </summary>
    private sealed class NeighbourLinker
    {
        public FrameOutliner[] Buckets;

        public SupportBuilder Host;

        public float Spacing;

        public float SpacingSquared;

        public int PairCount;

        public float MaxDistanceSquared;

        /// <summary>
        /// Every point in the bucket acts as an anchor in turn, so each close pair is examined from
        /// both sides.
        /// </summary>
        internal void LinkBucket(int index, ParallelLoopState state)
        {
            foreach (SupportPoint item in this.Buckets[index].Outlines)
            {
                var matcher = new NeighbourMatcher();
                matcher.Linker = this;
                matcher.Anchor = item;
                if (this.Host.stopped)
                {
                    return;
                }
                if (matcher.Anchor.IsEnabled)
                {
                    List<SupportPoint> list = this.Buckets[index].Outlines;
                    Func<SupportPoint, bool> filter = matcher.Predicate;
                    if (filter == null)
                    {
                        Func<SupportPoint, bool> obj = new Func<SupportPoint, bool>(matcher.IsNeighbour);
                        filter = obj;
                        matcher.Predicate = obj;
                    }
                    // Candidates come only from the anchor's own bucket and are prefiltered by the
                    // per-axis box test.
                    foreach (SupportPoint item2 in list.Where(filter))
                    {
                        if (item2 == matcher.Anchor)
                        {
                            continue;
                        }
                        Vector32 particlePosition = item2.WorldPosition - matcher.Anchor.WorldPosition;

                        float pillarAvoidanceWindowRadius = particlePosition.LengthSquared();
                        // Only pairs within Spacing are counted and classified. Example: with
                        // Spacing 0.5, an offset of (0.3, 0.3, 0) gives 0.18 ≤ 0.25.
                        if (!(pillarAvoidanceWindowRadius > this.SpacingSquared))
                        {
                            int num = this.PairCount;
                            this.PairCount = num + 1;
                            // Pairs under 1.2 × MaxDistanceSquared mark the other point as too
                            // close. The later branches decide which point is recoloured by type,
                            // group, crease kind and height.
                            if (pillarAvoidanceWindowRadius < this.MaxDistanceSquared * 1.2f)
                            {
                                item2.SetColorCode(ColorCode.TooClose);
                            }
                            else if (item2.IsFixedType() && matcher.Anchor.IsFixedType())
                            {
                                if (item2.Id.Equals(matcher.Anchor.Id) && !matcher.Anchor.Id.Equals(Empty))
                                {
                                    if (matcher.Anchor.WorldPosition.Z > item2.WorldPosition.Z)
                                    {
                                        matcher.Anchor.SetColorCode(ColorCode.SameGroup);
                                    }
                                    else
                                    {
                                        item2.SetColorCode(ColorCode.SameGroup);
                                    }
                                }
                            }
                            else if (item2.IsFixedType() && !matcher.Anchor.IsFixedType())
                            {
                                matcher.Anchor.SetColorCode(ColorCode.FixedNeighbour);
                            }
                            else if (!item2.IsFixedType() && matcher.Anchor.IsFixedType())
                            {
                                item2.SetColorCode(ColorCode.NotFixedNeighbour);
                            }
                            else if (matcher.Anchor.PointType == LineStyle.Crease && item2.PointType != LineStyle.Crease)
                            {
                                matcher.Anchor.SetColorCode(ColorCode.CreaseNeighbour);
                            }
                            else if (matcher.Anchor.PointType != LineStyle.Crease && item2.PointType == LineStyle.Crease)
                            {
                                item2.SetColorCode(ColorCode.NonCreaseNeighbour);
                            }
                            else if (matcher.Anchor.WorldPosition.Z > item2.WorldPosition.Z)
                            {
                                matcher.Anchor.SetColorCode(ColorCode.HigherNeighbour);
                            }
                            else
                            {
                                item2.SetColorCode(ColorCode.LowerNeighbour);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parallel worker for FlagObstructedPoints. It marks invalid each candidate that IsObstructed
    /// reports.
    /// </summary>
    private sealed class OverhangChecker
    {
        public List<SupportPoint> Candidates;
        public SupportBuilder Host;

        public int ObstructedCount;

        /// <summary>
        /// Each index reads and colours only its own candidate.
        /// </summary>
        internal void MarkIfObstructed(int index, ParallelLoopState state)
        {
            if (Host.IsObstructed(Candidates[index]))
            {
                Candidates[index].SetColorCode(ColorCode.Invalid);
                int num = ObstructedCount;
                ObstructedCount = num + 1;
            }
        }
    }
}

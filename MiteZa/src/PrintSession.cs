/*
 * Holds the process-wide state of one print-preparation session in static members: the loaded
 * models and linked copies, the selected machine, build platform and profiles, view flags,
 * transforms, slice markers and platform warnings. Other code reads and changes this state through
 * the getters, setters and selection methods. Selecting a machine sets its build platform, support
 * profile, print profile and material profile in turn, and selecting a print profile can switch
 * the support profile again. RefreshSliceState recounts the warnings, may rebuild the layers, and
 * then posts the warnings to the main thread. BuildSceneChanges turns pending transforms into one
 * undo record. CheckForUpdates blocks while it asks for published versions and machine lists, and
 * starts media downloads that finish in WebClient callbacks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using MiteZa.code;
using MiteZa.fcode.versioncheck;
using MiteZa.fobject;
using MiteZa.fsettings;
using MiteZa.fsettings.public_objects;
using MiteZa.fsettings.workflow;
using MiteZa.fui.Configuration.Panels;
using MiteZa.objects;
using SkiaSharp;

/// <summary>
/// Every member is static, so all callers in the process share one session; the getters and setters
/// below are thin wrappers over private fields.
/// </summary>
internal static class PrintSession
{
    /// <summary>
    /// Null means no licence expiry is set; CheckLicenseExpiry and VerifyLicense then do nothing.
    /// </summary>
    private static DateTime? licenseExpiry;
    private static bool isSessionActive;
    private static IReportSession activeOverlay;
    private static List<NestArea> nestAreas;
    /// <summary>
    /// PushDocument moves this history into SavedDocument and starts an empty one; PopDocument
    /// moves it back. Only one level is kept, so a second push overwrites the saved history.
    /// </summary>
    public static UndoHistory ActiveDocument;
    public static UndoHistory SavedDocument;
    private static FSettings appSettings;
    private static bool isRebuildPending;
    private static bool isPreviewDirty;
    private static float viewScale;
    private static int colorIndex;
    private static bool isSectionVisible;
    private static bool isSupportsVisible;
    private static bool isSupportsHidden;
    /// <summary>
    /// SliceTop and MinPoint are the two points UpdateViewBounds and GetSliceRange subtract to get
    /// a view direction.
    /// </summary>
    public static Vector32 SliceTop;
    public static Vector32 SliceBottom;
    public static Vector32 MinPoint;
    public static Vector32 ViewSize;
    /// <summary>
    /// Normalized copy of ViewSize set by UpdateViewBounds; ShouldHideSupports reads only its Z
    /// component, so UpdateViewBounds must run before it.
    /// </summary>
    public static Vector32 ViewDepth;
    public static float SliceHeight;
    /// <summary>
    /// Each ViewFlag field is the storage behind the named property that follows it, so setting
    /// either name changes the same value.
    /// </summary>
    public static bool ViewFlag1;
    public static bool ShowNonManifoldEdges { get => ViewFlag1; set => ViewFlag1 = value; }
    public static bool ViewFlag2;
    public static bool ShowPlanarHoles { get => ViewFlag2; set => ViewFlag2 = value; }
    public static bool ViewFlag3;
    public static bool ShowNakedEdges { get => ViewFlag3; set => ViewFlag3 = value; }
    public static bool ViewFlag4;
    public static bool ShowIntersectingFaces { get => ViewFlag4; set => ViewFlag4 = value; }
    public static bool ViewFlag5;
    public static bool ShowDuplicateFaces { get => ViewFlag5; set => ViewFlag5 = value; }
    public static bool ViewFlag6;
    public static bool ShowDegenerateFaces { get => ViewFlag6; set => ViewFlag6 = value; }
    public static bool ViewFlag7;
    public static bool ShowInvertedNormals { get => ViewFlag7; set => ViewFlag7 = value; }
    public static bool ViewFlag8;
    public static bool ShowDisjointParts { get => ViewFlag8; set => ViewFlag8 = value; }
    public static bool ViewFlag9;
    public static bool ShowNonPlanarHoles { get => ViewFlag9; set => ViewFlag9 = value; }
    private static ILayerBuilder slicer;
    private static Machine currentMachine;
    private static BuildPlatform currentBuildPlatform;
    private static PrintProfile currentPrintProfile;
    private static SupportProfile currentSupportProfile;
    public static TemplateRenderer PrimaryCache;
    public static TemplateRenderer SecondaryCache;
    public static int AppVersion;
    /// <summary>
    /// CurrentVersion, VersionV2 and FormatVersion all return AppVersion, which stays 0 until
    /// LoadAppVersion parses the file version.
    /// </summary>
    public static int CurrentVersion => AppVersion;
    public static int VersionV2 => AppVersion;
    public static int FormatVersion => AppVersion;
    public static int LatestVersion;
    public static bool IsVersionListLoaded;
    public static bool HasVersionCheckFailed;
    public static bool IsNewVersionAvailable;
    public static bool HasUpdatedMachines;
    public static List<FMachineListDto> RemoteMachines;
    public static List<PublishesDto> PublishedVersions;
    public static string NewLine = Environment.NewLine;
    public static float DefaultLineWidth = 2f;
    public static float DefaultSliceHeight = 8.4f;
    public static List<StlModel> Models = new List<StlModel>();
    public static List<FLinkedCopy> LinkedCopies = new List<FLinkedCopy>();
    public static List<PrintJob> Markers = new List<PrintJob>();
    /// <summary>
    /// ReleaseComponentCache empties this dictionary and CachedKeys together, so the two are
    /// cleared as a pair.
    /// </summary>
    public static ConcurrentDictionary<string, SliceOutlines> ComponentCache = new ConcurrentDictionary<string, SliceOutlines>();
    public static HashSet<string> CachedKeys = new HashSet<string>();
    public static TransformGizmo History = new TransformGizmo();
    public static bool IsOrthographic = false;
    public static bool IsGridVisible = false;
    public static bool IsAutoRotate = false;
    public static bool IsLabelVisible = false;
    public static bool IsWireframe = false;
    public static float SnapTolerance = 0.001f;
    public static float MinimumZ = -0.01f;
    public static bool IsSnapEnabled = false;
    public static float ScaleX = 1f;
    public static float ScaleY = 1f;
    public static float CameraDistance = 300f;
    /// <summary>
    /// SetBaseTransform and SetAuxTransform each recompute combinedTransform as base times aux, so
    /// the three stay consistent as long as the fields are changed only through those setters.
    /// </summary>
    private static Matrix42 baseTransform = Matrix42.Identity;
    private static Matrix42 auxTransform = Matrix42.Identity;
    private static Matrix42 combinedTransform = Matrix42.Identity;
    /// <summary>
    /// Single save slot filled by SaveTransforms and read back by RestoreTransforms.
    /// </summary>
    private static Matrix42 savedBaseTransform = Matrix42.Identity;
    private static Matrix42 savedAuxTransform = Matrix42.Identity;
    public static ViewMode2 SupportMode = ViewMode2.Normal;
    public static RenderPass SliceMode = RenderPass.Shaded;
    public static List<StlModel> SelectedModels = new List<StlModel>();
    public static ActionCommandBase ActiveTool = new EmptyPanel();
    public static ActionCommandBase ActiveCommand => ActiveTool;
    public static ViewMode ProjectionMode = ViewMode.Perspective;
    public static bool IsModified = false;
    public static List<Color> LegacyColors = new List<Color>();
    public static List<SKColor> ObjectColors = new List<SKColor>();
    public static List<SKColor> SectionColors = new List<SKColor>();
    public static bool IsAutoSaveEnabled = false;
    public static float ClipMargin = 0.1f;
    public static bool IsRefreshNeeded = false;
    public static decimal TotalWeight = 0m;
    public static double TotalTime = 0d;
    public static float EstimatedFilament = 0f;
    public static float EstimatedMass = 0f;
    public static float EstimatedCost = 0f;
    public static PlanarVector AlignmentX = PlanarVector.Zero;
    public static PlanarVector AlignmentY = PlanarVector.Zero;
    public static int BelowPlatformCount = 0;
    public static string BelowPlatformNames = string.Empty;
    public static int OutsidePlatformCount = 0;
    public static string OutsidePlatformNames = string.Empty;
    public static int MissingSupportCount = 0;
    public static string MissingSupportNames = string.Empty;
    public static int OverhangCount = 0;
    public static string OverhangNames = string.Empty;
    public static int FloatingPartCount = 0;
    public static string FloatingPartNames = string.Empty;
    public static int BrokenModelCount = 0;
    public static string BrokenModelNames = string.Empty;
    public static int SupportWarningCount = 0;
    public static string SupportWarningNames = string.Empty;
    /// <summary>
    /// Starts below any real height so the first max comparison in CollectModelWarnings or
    /// CollectLinkedCopyWarnings always replaces it; RefreshSliceState resets it before each count.
    /// </summary>
    private static float maxModelZ = float.MinValue;
    public static bool StatusFlag1 = false;
    public static object SyncLock = new object();
    public static bool StatusFlag2 = false;
    public static bool StatusFlag3 = false;
    public static PartGeometry Geometry = new PartGeometry();
    private static string baseUrl = StringPool.GetString(313760984);
    public static float LowerSliceZ = 0f;
    public static float UpperSliceZ = 0f;
    public static int LowerSliceIndex = 0;
    public static int UpperSliceIndex = 0;
    public static bool HasLowerSlice = false;
    public static bool HasUpperSlice = false;
    /// <summary>
    /// The lower limit starts at float.MinValue and the upper at float.MaxValue, so neither bound
    /// restricts anything until it is set.
    /// </summary>
    public static Vector32 BoundsLowerLimit = new Vector32(float.MinValue);
    public static Vector32 BoundsUpperLimit = new Vector32(float.MaxValue);
    public static float UnsetZ = -1000000f;
    public static float SliceTolerance = 0.02f;
    /// <summary>
    /// UpdateSliceMarkers fills these with four components: a unit Z direction and a signed height.
    /// In double-bar mode a lower height of 2.5 gives (0,0,1,-2.5), so for a point p the sum p.z -
    /// 2.5 is positive above the marker.
    /// </summary>
    public static ColorValue LowerSliceMarker = ColorValue.Zero;
    public static ColorValue UpperSliceMarker = ColorValue.Zero;
    public static ColorValue PendingMarker = ColorValue.Zero;
    public static bool IsSliceActive = false;
    public static bool IsSliceTracking = false;
    public static bool IsLayerPreview => IsSliceActive;
    /// <summary>
    /// Set while the scene is drawn into the pick buffer, where objects draw their pick ids instead of colours.
    /// </summary>
    public static bool PickingMode = false;
    /// <summary>
    /// Set when the licence check asks the application to close; the view exits on its next guard check.
    /// </summary>
    public static bool ExitRequested = false;
    /// <summary>
    /// Gate for GetSliceMarker; UpdateSliceMarkers sets marker values regardless of it.
    /// </summary>
    private static bool sliceMarkersEnabled = false;

    /// <summary>
    /// Changed only through SetWorkflow, which also notifies listeners and rebuilds the sidebar
    /// panels.
    /// </summary>
    public static FWorkFlow Workflow { get; private set; }

    /// <summary>
    /// Set by SelectStep; null when no workflow is set or the requested index is out of range.
    /// </summary>
    public static FWorkFlowStep CurrentStep { get; private set; }

    public static PrintProfile MaterialPrintProfile { get; set; }

    public static DateTime? GetLicenseExpiry()
    {
        return licenseExpiry;
    }

    public static void SetLicenseExpiry(DateTime? expiry)
    {
        licenseExpiry = expiry;
    }

    /// <summary>
    /// No-op when no expiry is set. Otherwise the local time is compared with the expiry, and once
    /// it is past, an error is shown and the process ends with exit code 0.
    /// </summary>
    public static void CheckLicenseExpiry()
    {
        DateTime? expiry = GetLicenseExpiry();
        if (expiry.HasValue)
        {
            DateTime now = DateTime.Now;
            if (now > expiry.Value)
            {
                AppBootstrap.GetLogger().ShowError(StringPool.GetString(313760955));
                Environment.Exit(0);
            }
        }
    }

    /// <summary>
    /// Headless check with two exits. Without the ServerLicense feature, and with no debugger
    /// attached, it ends before the date is looked at. After that, an expiry date in the past ends
    /// it. Each exit waits on ReadHeadlessLine first, so the message stays visible until the user
    /// answers.
    /// </summary>
    public static void VerifyLicense()
    {
        if (!GetLicenseExpiry().HasValue)
        {
            return;
        }
        if (!(AppBootstrap.GetAppSession().HasFeature(FeatureKind.ServerLicense) || Debugger.IsAttached))
        {
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313761094));
            AppBootstrap.ReadHeadlessLine();
            Environment.Exit(0);
        }
        if (GetLicenseExpiry().Value < DateTime.Now)
        {
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313761035) + AppBootstrap.GetAppSession().GetLicenseKey() + StringPool.GetString(313761255));
            AppBootstrap.ReadHeadlessLine();
            Environment.Exit(0);
        }
    }

    public static bool GetIsSessionActive()
    {
        return isSessionActive;
    }

    public static void SetIsSessionActive(bool value)
    {
        isSessionActive = value;
    }

    public static IReportSession GetActiveOverlay()
    {
        return activeOverlay;
    }

    /// <summary>
    /// The old overlay is disposed only when clearing to null. Replacing one non-null overlay with
    /// another just overwrites the reference without disposing.
    /// </summary>
    public static void SetActiveOverlay(IReportSession overlay)
    {
        if (overlay == null && activeOverlay != null)
        {
            activeOverlay.Dispose();
        }
        activeOverlay = overlay;
    }

    public static List<NestArea> GetNestAreas()
    {
        return nestAreas;
    }

    public static void SetNestAreas(List<NestArea> areas)
    {
        nestAreas = areas;
    }

    /// <summary>
    /// Builds the taken names from every model and linked copy, lower-cased, and lets
    /// TextUtils.MakeUniqueName choose the part's final name.
    /// </summary>
    public static void MakeNamesUnique(Part part)
    {
        List<string> names = new List<string>();
        names.AddRange(Models.Select(m => m.Name.ToLower()));
        names.AddRange(LinkedCopies.Select(c => c.Name.ToLower()));
        part.Name = TextUtils.MakeUniqueName(names, part.Name, false, true);
    }

    /// <summary>
    /// Leaves out the machine's own entry by Id, so a machine keeping its current name is not
    /// counted as a clash with itself. Unlike MakeNamesUnique, these names are not lower-cased.
    /// </summary>
    public static void MakeMachineNameUnique(Machine machine)
    {
        List<string> names = new List<string>();
        names.AddRange(GetAppSettings().Machines2.Where(m => m.Id != machine.Id).Select(m => m.Name));
        machine.Name = TextUtils.MakeUniqueName(names, machine.Name, true, false);
    }

    /// <summary>
    /// Each child mesh of every cached outline goes to GlHelper.Enqueue before the dictionary is
    /// cleared, so the meshes are still reachable when queued.
    /// </summary>
    public static void ReleaseComponentCache()
    {
        foreach (KeyValuePair<string, SliceOutlines> entry in ComponentCache)
        {
            foreach (FoldableMesh mesh in entry.Value.GetChildren())
            {
                GlHelper.Enqueue(mesh);
            }
        }
        ComponentCache.Clear();
        CachedKeys.Clear();
    }

    /// <summary>
    /// Keeps Model-kind entries whose GetIsStale returns true; each call builds a new list, so
    /// changing it does not change Models.
    /// </summary>
    public static List<StlModel> GetVisibleModels()
    {
        return Models.Where(m => m.GetIsStale()).Where(m => m.GetMode() == ObjectKind.Model).ToList();
    }

    /// <summary>
    /// Walks models filtered by IsVisible, but keeps only the children whose GetIsStale is true.
    /// </summary>
    public static List<SceneObject> GetVisibleSubObjects()
    {
        List<SceneObject> result = new List<SceneObject>();
        foreach (StlModel model in GetEnabledModels())
        {
            result.AddRange(model.GetChildren2().Where(c => c.GetIsStale()));
        }
        return result;
    }

    public static List<FLinkedCopy> GetVisibleLinkedCopies()
    {
        return LinkedCopies.Where(c => c.GetIsStale()).ToList();
    }

    /// <summary>
    /// Unlike GetVisibleModels, this filters on IsVisible; both keep only the Model kind.
    /// </summary>
    public static List<StlModel> GetEnabledModels()
    {
        return Models.Where(m => m.IsVisible).Where(m => m.GetMode() == ObjectKind.Model).ToList();
    }

    public static List<FLinkedCopy> GetEnabledLinkedCopies()
    {
        return LinkedCopies.Where(c => c.IsVisible).ToList();
    }

    /// <summary>
    /// A model is returned only if its bounding box meets the machine bounds. If its clip box then
    /// goes past the machine in X or Y, it is kept only when SliceClipping is not default. Example:
    /// machine X from 0 to 100 and clip box X from 90 to 110 intersect, but the box sticks out, so
    /// that model depends on the setting. Z is not tested here. Sorting by name keeps the order
    /// stable between calls.
    /// </summary>
    public static List<StlModel> GetSliceableModels(bool includeExtras)
    {
        List<StlModel> result = new List<StlModel>();
        BoundingBox3 machineBounds = BuildPlatformTools.GetMachineBounds();
        List<ObjectKind> allowedTypes = new List<ObjectKind>();
        allowedTypes.Add(ObjectKind.Model);
        allowedTypes.Add(ObjectKind.Support);
        allowedTypes.Add(ObjectKind.Base);
        // Labels, text and rafts count only when the caller asks for extras; models, supports and
        // bases always count.
        if (includeExtras)
        {
            allowedTypes.Add(ObjectKind.Label);
            allowedTypes.Add(ObjectKind.Text);
            allowedTypes.Add(ObjectKind.Raft);
        }
        foreach (StlModel model in Models.Where(m => m.IsVisible).Where(m => allowedTypes.Contains(m.GetMode())).OrderBy(m => m.Name))
        {
            BoundingBox3 clipBox = model.GetClipBox();
            // The overlap test uses GetBoundingBox while the edge test below uses GetClipBox, so
            // the two boxes can differ.
            if (machineBounds.Intersects(model.GetBoundingBox()))
            {
                if (clipBox.GetMin().VectorX < machineBounds.GetMin().VectorX || clipBox.GetMax().VectorX > machineBounds.GetMax().VectorX || clipBox.GetMin().VectorY < machineBounds.GetMin().VectorY || clipBox.GetMax().VectorY > machineBounds.GetMax().VectorY)
                {
                    if (GetAppSettings().SliceClipping != default)
                    {
                        result.Add(model);
                    }
                }
                else
                {
                    result.Add(model);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Same overlap and edge rules as GetSliceableModels, but both tests use the outline from
    /// CreateOutline(true). Copies without a source are skipped.
    /// </summary>
    public static List<FLinkedCopy> GetSliceableLinkedCopies()
    {
        List<FLinkedCopy> result = new List<FLinkedCopy>();
        BoundingBox3 machineBounds = BuildPlatformTools.GetMachineBounds();
        foreach (FLinkedCopy copy in LinkedCopies.Where(c => c.IsVisible).OrderBy(c => c.Name))
        {
            if (copy.HasSource())
            {
                BoundingBox3 outline = copy.CreateOutline(true);
                if (machineBounds.Intersects(outline))
                {
                    if (outline.GetMin().VectorX < machineBounds.GetMin().VectorX || outline.GetMax().VectorX > machineBounds.GetMax().VectorX || outline.GetMin().VectorY < machineBounds.GetMin().VectorY || outline.GetMax().VectorY > machineBounds.GetMax().VectorY)
                    {
                        if (GetAppSettings().SliceClipping != default)
                        {
                            result.Add(copy);
                        }
                    }
                    else
                    {
                        result.Add(copy);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// UpdateModelCounts runs first so the Geometry totals in the final entry match the current
    /// scene. Each model's icon uses the colour of its first child, so every sliceable model must
    /// have at least one child.
    /// </summary>
    public static List<ImageEntry> BuildObjectSummaries()
    {
        UpdateModelCounts();
        List<ImageEntry> entries = new List<ImageEntry>();
        foreach (StlModel model in GetSliceableModels(true))
        {
            SKBitmap icon = SkiaHelpers.CreateCircleIcon(model.GetChildren().First().GetColor(), 15, 15, false);
            entries.Add(new ImageEntry(model.Name, model.GetTotalWidth(), model.GetLiveSupportVolume(), icon));
        }
        foreach (FLinkedCopy copy in GetSliceableLinkedCopies())
        {
            // A linked copy reports its original's support volume; a copy whose original is no
            // longer in Models gets no entry.
            StlModel original = Models.FirstOrDefault(m => m.Id.Equals(copy.GetOriginalId()));
            if (original != null)
            {
                entries.Add(new ImageEntry(copy.Name, copy.GetTotalWidth(), original.GetLiveSupportVolume(), IconCache.GetIcon(typeof(DefaultShapeSet), null)));
            }
        }
        // The final entry always holds the scene totals from Geometry and has no icon.
        entries.Add(new ImageEntry(ResourceStrings.GetString070(), Geometry.Volume, Geometry.VolumeSupport, null));
        return entries;
    }

    public static int CountVisibleModels()
    {
        return GetVisibleModels().Count;
    }

    public static int CountVisibleLinkedCopies()
    {
        return GetVisibleLinkedCopies().Count;
    }

    public static int CountEnabledModels()
    {
        return GetEnabledModels().Count;
    }

    /// <summary>
    /// Returns 0 or 1 straight from the enabled count. With two or more enabled models it returns
    /// the count of models whose GetIsStale is true instead. Example: three enabled and two stale
    /// gives 2.
    /// </summary>
    public static int GetModelCountCategory()
    {
        int count = CountEnabledModels();
        if (count == 0)
        {
            return 0;
        }
        if (count == 1)
        {
            return 1;
        }
        return CountVisibleModels();
    }

    /// <summary>
    /// With at most one enabled model the enabled list is returned; otherwise only the models whose
    /// GetIsStale is true.
    /// </summary>
    public static List<StlModel> GetModelsForView()
    {
        if (CountEnabledModels() <= 1)
        {
            return GetEnabledModels();
        }
        return GetVisibleModels();
    }

    public static List<StlModel> GetModelsForSelection()
    {
        if (CountEnabledModels() <= 1)
        {
            return GetEnabledModels();
        }
        return GetVisibleModels();
    }

    public static void PushDocument()
    {
        SavedDocument = ActiveDocument;
        ActiveDocument = new UndoHistory();
    }

    public static void PopDocument()
    {
        ActiveDocument = SavedDocument;
        SavedDocument = null;
    }

    /// <summary>
    /// The active tool takes precedence. A SupportController returns its GetTopDiameter value, and
    /// a VolumeSupportPanel returns ReadTipDistanceOnUiThread. Either value is returned at once,
    /// without the 0 to 90 clamp. Only when neither tool is active is the profile's CriticalAngle
    /// used, or 30 if there is no profile, and that value is clamped to 0 to 90.
    /// </summary>
    public static float GetCriticalAngle()
    {
        float angle = 30f;
        if (AppBootstrap.GetMainForm() != null)
        {
            object activePanel = AppBootstrap.GetMainForm().GetCurrentTool();
            if (activePanel is SupportController controller)
            {
                return controller.GetTopDiameter();
            }
            if (activePanel is VolumeSupportPanel panel)
            {
                return panel.ReadTipDistanceOnUiThread();
            }
        }
        if (GetCurrentSupportProfile() != null)
        {
            angle = GetCurrentSupportProfile().CriticalAngle;
        }
        return MathUtil.Clamp(angle, 0f, 90f);
    }

    /// <summary>
    /// Starts at 60, is replaced by the profile value, and then by a SupportController's bottom
    /// diameter if one is active. The result is clamped so it is never below the critical angle.
    /// Example: critical 45 and non-critical 30 gives 45.
    /// </summary>
    public static float GetNonCriticalAngle()
    {
        float angle = 60f;
        if (GetCurrentSupportProfile() != null)
        {
            angle = GetCurrentSupportProfile().NonCriticalAngle;
        }
        if (AppBootstrap.GetMainForm() != null)
        {
            object activePanel = AppBootstrap.GetMainForm().GetCurrentTool();
            if (activePanel is SupportController controller)
            {
                angle = controller.GetBottomDiameter();
            }
        }
        return MathUtil.Clamp(angle, GetCriticalAngle(), 90f);
    }

    /// <summary>
    /// Negated cosine of the critical angle. For 30 degrees this gives about -0.866, for 0 it gives
    /// -1, and for 90 about 0.
    /// </summary>
    public static float GetCriticalCosine()
    {
        float angle = GetCriticalAngle();
        return -1f * (float)Math.Cos(MathUtil.DegToRad * angle);
    }

    /// <summary>
    /// Clamps the angle to 0 through 89.9 before the cosine, so 90 or more yields about -0.00175
    /// rather than a value at or past zero. Negative angles give -1.
    /// </summary>
    public static float GetAngleCosine(float angle)
    {
        if (angle >= 90f)
        {
            angle = 89.9f;
        }
        if (angle < 0f)
        {
            angle = 0f;
        }
        return -1f * (float)Math.Cos(MathUtil.DegToRad * angle);
    }

    public static float GetNonCriticalCosine()
    {
        float angle = GetNonCriticalAngle();
        return -1f * (float)Math.Cos(MathUtil.DegToRad * angle);
    }

    public static void RefreshSettings()
    {
        AppBootstrap.GetMainForm().RefreshToolPanelSettings();
    }

    /// <summary>
    /// Asks the main form first. If it has nothing, every public field of SupportProfile whose
    /// declared type is exactly T is read from the current support profile, and the last match
    /// wins. The result must have runtime type exactly T; a subclass of T also returns default.
    /// </summary>
    public static T GetAttachedSettings<T>() where T : FAttachedObjectSettings
    {
        FAttachedObjectSettings settings = AppBootstrap.GetMainForm().GetAttachedObjectSettings();
        if (settings == null)
        {
            foreach (FieldInfo field in typeof(SupportProfile).GetFields())
            {
                if (field.FieldType.Equals(typeof(T)))
                {
                    settings = field.GetValue(GetCurrentSupportProfile()) as FAttachedObjectSettings;
                }
            }
        }
        if (settings == null || settings.GetType() != typeof(T))
        {
            return default(T);
        }
        return (T)settings;
    }

    /// <summary>
    /// Refuses locked profiles and machines without the Edit command. Otherwise tool panels are
    /// refreshed before the settings are saved, so their values go into the save.
    /// UiTheme.SupportProfileDeleted is then raised with the current profile. Any exception is
    /// shown to the user and not rethrown.
    /// </summary>
    public static void OnEditSupportProfile(object sender, EventArgs e)
    {
        try
        {
            if (!CanEditSupportProfile())
            {
                AppBootstrap.GetLogger().ShowError(ResourceStrings.GetText241());
                return;
            }
            RefreshSettings();
            SettingsManager.SaveSettings(GetAppSettings(), string.Empty);
            UiTheme.SupportProfileDeleted?.Invoke(GetCurrentSupportProfile());
            AppBootstrap.GetLogger().ShowInfo(ResourceStrings.LocalizedString0292() + StringPool.GetString(313760837) + GetCurrentSupportProfile().SName);
        }
        catch (Exception ex)
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString216() + StringPool.GetString(313761014) + ex.Message);
        }
    }

    /// <summary>
    /// The dialog is pre-filled from the current profile's name. A cancelled dialog returns
    /// quietly, and an empty name shows an error. The copy is made for the same machine, unlocked
    /// and renamed, then added, announced and selected. Settings are saved last, so the saved file
    /// includes the new profile.
    /// </summary>
    public static void OnImportSupportProfile(object sender, EventArgs e)
    {
        try
        {
            LabelDialog dialog = new LabelDialog(ResourceStrings.ResourceString313703785(), GetCurrentSupportProfile().SName + StringPool.GetString(313760837) + ResourceStrings.GetText315());
            dialog.Update();
            string name = dialog.GetLabel();
            if (!dialog.GetChecked())
            {
                return;
            }
            if (string.IsNullOrEmpty(name))
            {
                AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString313703785());
                return;
            }
            SupportProfile copy = GetCurrentSupportProfile().Duplicate(GetCurrentSupportProfile().SMachineId, true, string.Empty);
            copy.SName = name;
            copy.SLocked = false;
            GetCurrentMachine().supportprofiles.Add(copy);
            UiTheme.SupportProfileSaved?.Invoke(copy);
            SelectSupportProfile(copy.SId);
            RefreshSettings();
            SettingsManager.SaveSettings(GetAppSettings(), string.Empty);
        }
        catch (Exception ex)
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString216() + StringPool.GetString(313761014) + ex.Message);
        }
    }

    /// <summary>
    /// Editing is refused when the profile is locked or when the machine's command list lacks Edit.
    /// </summary>
    public static bool CanEditSupportProfile()
    {
        bool canEdit = true;
        List<SupportProfileCommand> commands = MachineHelpers.GetSupportProfileCommands(GetCurrentMachine());
        if (GetCurrentSupportProfile().SLocked || !commands.Contains(SupportProfileCommand.Edit))
        {
            canEdit = false;
        }
        return canEdit;
    }

    public static FSettings GetAppSettings()
    {
        return appSettings;
    }

    public static void SetAppSettings(FSettings settings)
    {
        appSettings = settings;
    }

    /// <summary>
    /// Listeners are notified before the host refreshes. The host gets true when the workflow is
    /// cleared and false otherwise, and the sidebar panels are rebuilt each time. CurrentStep is
    /// not reset here.
    /// </summary>
    public static void SetWorkflow(FWorkFlow workflow)
    {
        Workflow = workflow;
        MessageBus.GetInstance().Publish(new WorkFlowEventArgs(workflow));
        if (workflow == null)
        {
            AppBootstrap.GetMainForm().RefreshHostState(true);
        }
        else
        {
            AppBootstrap.GetMainForm().RefreshHostState(false);
        }
        AppBootstrap.GetMainForm().Sidebar.BuildWorkflowPanels();
    }

    /// <summary>
    /// Selects the first step whose name matches exactly. An unknown name, an empty name or no
    /// workflow leaves CurrentStep as it was.
    /// </summary>
    public static void SelectStepByName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        if (Workflow == null)
        {
            return;
        }
        for (int i = 0; i < Workflow.Steps.Count; i++)
        {
            if (Workflow.Steps[i].Name.Equals(name))
            {
                SelectStep(i);
                return;
            }
        }
    }

    /// <summary>
    /// CurrentStep is cleared first, so an invalid index or missing workflow leaves it null. The
    /// step view and sidebar are still refreshed, and the sidebar receives the raw index even when
    /// it matched no step.
    /// </summary>
    public static void SelectStep(int index)
    {
        CurrentStep = null;
        if (Workflow != null)
        {
            if (ListExtensions.HasIndex(Workflow.Steps, index))
            {
                CurrentStep = Workflow.Steps[index];
                DebugDraw.LogDebugOutput(StringPool.GetString(313761225) + CurrentStep.Name + StringPool.GetString(313760837) + index.ToString());
            }
        }
        if (CurrentStep == null)
        {
            DebugDraw.LogDebugOutput(StringPool.GetString(313761192) + index.ToString());
        }
        AppBootstrap.GetMainForm().RefreshStep();
        AppBootstrap.GetMainForm().Sidebar.SetActivePanel(index);
    }

    /// <summary>
    /// Collects pending changes for every model and linked copy into one composite and hands it to
    /// the undo history with the record flag.
    /// </summary>
    public static void ApplyDocumentState(bool record)
    {
        CompositeNode changes = BuildSceneChanges(null);
        ActiveDocument.RecordAction(changes, record);
    }

    /// <summary>
    /// Pass null to walk every model, or a list to walk only those models. Linked copies are always
    /// walked in full. A Zero matrix means a mesh has no pending transform, and Identity means no
    /// change, so neither adds a command.
    /// </summary>
    public static CompositeNode BuildSceneChanges(List<StlModel> models)
    {
        CompositeNode changes = new CompositeNode();
        List<StlModel> source = Models;
        if (models != null)
        {
            source = models;
        }
        // Declared outside the model loop, so it holds the last mesh transform seen in any earlier
        // model too.
        Matrix42? lastTransform = null;
        foreach (StlModel model in source)
        {
            // These flags are declared per model, not per mesh, so once one mesh sets them they
            // stay set for the meshes and children that follow in the same model.
            bool translationOnly = false;
            bool planarOnly = false;
            foreach (FoldableMesh mesh in model.GetChildren())
            {
                Matrix42 transform = mesh.TakePendingTransform();
                if (transform == Matrix42.Zero)
                {
                    continue;
                }
                if (transform != Matrix42.Identity)
                {
                    // Matches a pure translation, where the upper 3x3 block is the identity; that
                    // sets both flags.
                    if (transform.M12() == 0f && transform.M21() == 0f && transform.M31() == 0f && transform.M13() == 0f && transform.M23() == 0f && transform.M32() == 0f && transform.M11() == 1f && transform.M22() == 1f && transform.M33() == 1f)
                    {
                        translationOnly = true;
                        planarOnly = true;
                    }
                    // Matches a rotation in the XY plane: the four XY entries are non-zero, the Z
                    // row and column are zero, and M33 is 1. Only the planar flag is set.
                    if (transform.M11() != 0f && transform.M21() != 0f && transform.M12() != 0f && transform.M22() != 0f && transform.M13() == 0f && transform.M23() == 0f && transform.M33() == 1f && transform.M31() == 0f && transform.M32() == 0f)
                    {
                        planarOnly = true;
                    }
                    lastTransform = transform;
                    changes.Add(new LayerPrintCommand(transform, mesh, model, translationOnly, planarOnly));
                }
            }
            foreach (SceneObject child in model.GetChildren2())
            {
                StructureModel structure = child as StructureModel;
                if (structure != null)
                {
                    // Structures carry their own accumulated transform instead of mesh transforms;
                    // the command receives it by ref before the field is reset to Identity below.
                    if (structure.AccumulatedTransform != Matrix42.Identity)
                    {
                        if (structure.GetIsPinned())
                        {
                            // A pinned structure with connections but no derived nodes is nudged
                            // through its connections; any other pinned structure has its derived
                            // nodes snapshotted.
                            if (structure.GetDerivedNodes().Count == 0 && structure.GetDerivedConnections().Count > 0)
                            {
                                changes.Add(new PieceNudger(ref structure.AccumulatedTransform, structure, model, structure.GetDerivedConnections(), true));
                            }
                            else
                            {
                                changes.Add(new SnapshotApplier(ref structure.AccumulatedTransform, structure, model, structure.GetDerivedNodes(), true));
                                if (structure.HasPendingUpdate)
                                {
                                    // For each selected standard beam, released connection
                                    // elements to unselected neighbours are gathered for removal,
                                    // and ConnectNode fills the added list. The removal group
                                    // (true) is recorded before the addition group (false), and
                                    // the hover state of each element is then moved to match.
                                    List<BeamElement> removed = new List<BeamElement>();
                                    List<BeamElement> added = new List<BeamElement>();
                                    foreach (Beam beam in structure.GetSelectedBeams().Where(b => b.EndType == BeamKind.Standard))
                                    {
                                        foreach (Beam connected in beam.GetConnectedBeams())
                                        {
                                            if (!connected.GetIsSelected())
                                            {
                                                foreach (BeamElement element in beam.Connections.Where(c => c.FirstEdge == connected || c.SecondEdge == connected).Where(c => c.EndRelease == ConnectionRole.Released))
                                                {
                                                    removed.Add(element);
                                                }
                                                ConnectorBuilder.ConnectNode(beam, new List<Beam>() { connected }, added, null, null, null, null, null, null, null);
                                            }
                                        }
                                    }
                                    changes.Add(new SceneItemGroup(structure, new List<BeamNode>(), new List<Beam>(), removed, true));
                                    changes.Add(new SceneItemGroup(structure, new List<BeamNode>(), new List<Beam>(), added, false));
                                    foreach (BeamElement element in removed)
                                    {
                                        element.ClearHover(structure);
                                    }
                                    foreach (BeamElement element in added)
                                    {
                                        element.Hover(structure);
                                    }
                                    // Cleared so the same reconnection isn't recorded again on the
                                    // next build.
                                    structure.HasPendingUpdate = false;
                                }
                            }
                        }
                        else
                        {
                            changes.Add(new SnapshotApplier(ref structure.AccumulatedTransform, structure, model, null, false));
                        }
                        structure.AccumulatedTransform = Matrix42.Identity;
                    }
                }
                else
                {
                    foreach (FoldableMesh mesh in child.GetChildren())
                    {
                        Matrix42 transform = mesh.TakePendingTransform();
                        if (transform != Matrix42.Zero && transform != Matrix42.Identity)
                        {
                            // A child transform that differs from the last mesh transform cancels
                            // both flags for this command and for the later ones in this model.
                            if ((translationOnly || planarOnly) && lastTransform.HasValue && transform != lastTransform.Value)
                            {
                                translationOnly = false;
                                planarOnly = false;
                            }
                            changes.Add(new LayerPrintCommand(transform, mesh, child, translationOnly, planarOnly));
                        }
                    }
                }
            }
        }
        // Linked copies contribute one SourceWriter each when their pending transform is neither
        // Zero nor Identity.
        foreach (FLinkedCopy copy in LinkedCopies)
        {
            Matrix42 transform = copy.TakePendingTransform();
            if (transform != Matrix42.Zero && transform != Matrix42.Identity)
            {
                SourceWriter writer = new SourceWriter(transform, copy);
                changes.Add(writer);
            }
        }
        return changes;
    }

    public static Matrix42 GetBaseTransform()
    {
        return baseTransform;
    }

    public static void SetBaseTransform(Matrix42 transform)
    {
        baseTransform = transform;
        combinedTransform = baseTransform * auxTransform;
    }

    public static Matrix42 GetAuxTransform()
    {
        return auxTransform;
    }

    public static void SetAuxTransform(Matrix42 transform)
    {
        auxTransform = transform;
        combinedTransform = baseTransform * auxTransform;
    }

    /// <summary>
    /// Returns a reference to the field, so callers can write combinedTransform directly; such
    /// writes are replaced the next time either setter runs.
    /// </summary>
    public static ref Matrix42 GetCombinedTransformRef()
    {
        return ref combinedTransform;
    }

    /// <summary>
    /// Stores the current pair and sets both to Identity. Calling it twice before RestoreTransforms
    /// overwrites the first saved pair with Identity.
    /// </summary>
    public static void SaveTransforms()
    {
        savedBaseTransform = GetBaseTransform();
        savedAuxTransform = GetAuxTransform();
        SetBaseTransform(Matrix42.Identity);
        SetAuxTransform(Matrix42.Identity);
    }

    public static void RestoreTransforms()
    {
        SetBaseTransform(savedBaseTransform);
        SetAuxTransform(savedAuxTransform);
    }

    /// <summary>
    /// Exact type comparison; a subclass of toolType does not match.
    /// </summary>
    public static bool IsActiveTool(Type toolType)
    {
        return ActiveTool.GetType().Equals(toolType);
    }

    public static bool IsCustomToolActive()
    {
        return !ActiveTool.GetType().Equals(typeof(EmptyPanel));
    }

    /// <summary>
    /// Compares by GetId, so a different instance with the same id counts as active.
    /// </summary>
    public static bool IsActiveTool(ActionCommandBase tool)
    {
        return ActiveTool.GetId().Equals(tool.GetId());
    }

    public static void ResetActiveTool()
    {
        SetActiveTool(new EmptyPanel(), false);
    }

    /// <summary>
    /// The sidebar and support view registrations run on every call. Selecting the tool that is
    /// already active swaps in an EmptyPanel and returns false, so the same command toggles a tool
    /// off. The old tool is deactivated with keepState before the new one is activated, and two
    /// messages announce the change.
    /// </summary>
    public static bool SetActiveTool(ActionCommandBase tool, bool keepState)
    {
        AppBootstrap.GetMainForm().Sidebar.RegisterViewTypes();
        AppBootstrap.GetMainForm().Sidebar.RegisterScreenTypes();
        AppBootstrap.GetMainForm().Sidebar.RegisterLabelTypes();
        ToolbarCommands.SupportView.RegisterSettings();
        bool activated = true;
        if (tool.Equals(ActiveTool))
        {
            tool = new EmptyPanel();
            activated = false;
        }
        ActiveTool.Deactivate(keepState);
        ActiveTool = tool;
        ActiveTool.Activate();
        MessageBus.GetInstance().Publish(new ToolChangedMessage());
        MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, true, false, true));
        return activated;
    }

    public static void ResetAllItems()
    {
        foreach (StlModel model in Models)
        {
            model.RelayoutChildren();
        }
        foreach (FLinkedCopy copy in LinkedCopies)
        {
            copy.RelayoutChildren();
        }
    }

    public static void ActivateEnabledModels()
    {
        foreach (StlModel model in Models.Where(m => m.IsVisible))
        {
            model.DrawChildren();
        }
    }

    public static void RefreshModelParts()
    {
        foreach (StlModel model in Models)
        {
            if (!model.IsVisible)
            {
                continue;
            }
            foreach (FoldableMesh mesh in model.GetChildren())
            {
                mesh.Draw(null, null, null);
            }
        }
    }

    public static void ResetAllItemStates()
    {
        foreach (StlModel model in Models)
        {
            model.Reset();
        }
        foreach (FLinkedCopy copy in LinkedCopies)
        {
            copy.Reset();
        }
    }

    public static void ResetMarkers()
    {
        foreach (PrintJob marker in Markers)
        {
            marker.ClearLayers();
        }
    }

    public static bool GetIsRebuildPending()
    {
        return isRebuildPending;
    }

    public static void SetIsRebuildPending(bool value)
    {
        isRebuildPending = value;
    }

    public static bool GetIsPreviewDirty()
    {
        return isPreviewDirty;
    }

    public static void SetIsPreviewDirty(bool value)
    {
        isPreviewDirty = value;
    }

    public static float GetViewScale()
    {
        return viewScale;
    }

    public static void SetViewScale(float value)
    {
        viewScale = value;
    }

    public static int GetColorIndex()
    {
        return colorIndex;
    }

    public static void SetColorIndex(int value)
    {
        colorIndex = value;
    }

    /// <summary>
    /// The index advances before it is used. Starting from 0, successive calls give 1 through 8,
    /// and reaching 9 wraps back to 1, so list positions 0 through 7 are read. It advances even
    /// when the material colour or default colour is returned. The palette is filled on the first
    /// call.
    /// </summary>
    public static SKColor NextObjectColor()
    {
        SetColorIndex(GetColorIndex() + 1);
        if (GetColorIndex() == 9)
        {
            SetColorIndex(1);
        }
        if (ObjectColors.Count == 0)
        {
            ObjectColors.Add(SKColors.DodgerBlue);
            ObjectColors.Add(SKColors.LimeGreen);
            ObjectColors.Add(SKColors.DarkMagenta);
            ObjectColors.Add(SKColors.LightCoral);
            ObjectColors.Add(SKColors.Violet);
            ObjectColors.Add(SKColors.Khaki);
            ObjectColors.Add(SKColors.DarkSeaGreen);
            ObjectColors.Add(SKColors.OliveDrab);
            ObjectColors.Add(SKColors.YellowGreen);
        }
        if (GetAppSettings().UseMaterialColors)
        {
            return GetCurrentPrintProfile().GetSkiaColor();
        }
        if (GetAppSettings().RandomColors)
        {
            return ObjectColors[GetColorIndex() - 1];
        }
        return GetAppSettings().ObjectDefaultColor;
    }

    /// <summary>
    /// Fills 18 colours on first use and wraps the index with modulo. Example: index 20 gives
    /// position 2.
    /// </summary>
    public static SKColor GetSectionColor(int index)
    {
        if (SectionColors.Count == 0)
        {
            SectionColors.Add(SKColors.Yellow);
            SectionColors.Add(SKColors.Orange);
            SectionColors.Add(SKColors.Red);
            SectionColors.Add(SKColors.Green);
            SectionColors.Add(SKColors.Blue);
            SectionColors.Add(SKColors.Purple);
            SectionColors.Add(SKColors.Pink);
            SectionColors.Add(SKColors.Brown);
            SectionColors.Add(SKColors.DarkBlue);
            SectionColors.Add(SKColors.Aqua);
            SectionColors.Add(SKColors.Magenta);
            SectionColors.Add(SKColors.Maroon);
            SectionColors.Add(SKColors.DarkGray);
            SectionColors.Add(SKColors.DarkOliveGreen);
            SectionColors.Add(SKColors.MidnightBlue);
            SectionColors.Add(SKColors.MediumSeaGreen);
            SectionColors.Add(SKColors.Lime);
            SectionColors.Add(SKColors.CadetBlue);
        }
        return SectionColors[index % SectionColors.Count];
    }

    public static bool GetIsSectionVisible()
    {
        return isSectionVisible;
    }

    public static void SetIsSectionVisible(bool value)
    {
        isSectionVisible = value;
    }

    public static bool GetIsSupportsVisible()
    {
        return isSupportsVisible;
    }

    public static void SetIsSupportsVisible(bool value)
    {
        isSupportsVisible = value;
    }

    public static bool GetIsSupportsHidden()
    {
        return isSupportsHidden;
    }

    public static void SetIsSupportsHidden(bool value)
    {
        isSupportsHidden = value;
    }

    /// <summary>
    /// Unit vector from MinPoint toward SliceTop.
    /// </summary>
    public static Vector32 GetSliceRange()
    {
        return (SliceTop - MinPoint).Normalized();
    }

    /// <summary>
    /// Hides supports only when the view direction's Z is below the threshold and the setting asks
    /// for it; otherwise it returns false.
    /// </summary>
    public static bool ShouldHideSupports(float threshold)
    {
        if (ViewDepth.Z < threshold)
        {
            return GetAppSettings().HideSupportsLookingFromBelow;
        }
        return false;
    }

    public static void UpdateViewBounds()
    {
        ViewSize = SliceTop - MinPoint;
        ViewDepth = ViewSize.Normalized();
    }

    /// <summary>
    /// Millimetres per unit. Example: 2 inches times 25.4 gives 50.8. Units not listed give 1, the
    /// same as millimetres.
    /// </summary>
    public static float GetUnitScale(FUnit unit)
    {
        switch (unit)
        {
            case FUnit.Millimeters:
                return 1f;
            case FUnit.Micrometers:
                return 0.001f;
            case FUnit.Nanometers:
                return 1e-06f;
            case FUnit.Meters:
                return 1000f;
            case FUnit.Centimeters:
                return 10f;
            case FUnit.Inches:
                return 25.4f;
            case FUnit.Micro_inches:
                return 2.54e-05f;
            case FUnit.Feet:
                return 304.8f;
            case FUnit.Yards:
                return 914.4f;
            default:
                return 1f;
        }
    }

    public static BoundingBox3 GetModelBounds()
    {
        // These starting values act as sentinels. If no enabled model exists, min and max keep
        // them, and an empty box made from Zero corners is returned.
        Vector32 initialMin = new Vector32(float.MaxValue);
        Vector32 initialMax = new Vector32(float.MinValue);
        Vector32 min = new Vector32(float.MaxValue);
        Vector32 max = new Vector32(float.MinValue);
        // Only enabled models' clip boxes count; linked copies and hidden models do not widen the
        // box.
        foreach (StlModel model in GetEnabledModels())
        {
            max = Vector32.Max(model.GetClipBox().GetMax(), max);
            min = Vector32.Min(model.GetClipBox().GetMin(), min);
        }
        if (!min.Equals(initialMin) && !max.Equals(initialMax))
        {
            return new BoundingBox3(min, max);
        }
        return new BoundingBox3(Vector32.Zero, Vector32.Zero);
    }

    public static ILayerBuilder GetSlicer()
    {
        return slicer;
    }

    public static void SetSlicer(ILayerBuilder builder)
    {
        slicer = builder;
    }

    /// <summary>
    /// Builds a handler from the print profile on every call, but replaces the slicer only when
    /// there is none or its type differs. A true result tells RefreshSliceState to rebuild the
    /// layers.
    /// </summary>
    private static bool UpdateSlicerType()
    {
        bool changed = false;
        ILayerBuilder handler = GetCurrentPrintProfile().CreateLayerModeHandler();
        if (GetSlicer() == null || GetSlicer().GetType() != handler.GetType())
        {
            SetSlicer(handler);
            changed = true;
        }
        return changed;
    }

    /// <summary>
    /// Every enabled model is checked against the platform rules, and each failure adds to a count
    /// and a name list. XY is tested against the dead-zone rectangle, while height is tested
    /// against the machine's SizeZ. The lists are trimmed later by TrimWarnings.
    /// </summary>
    private static void CollectModelWarnings()
    {
        QuadNode deadZone = BuildPlatformTools.GetDeadZoneRect(null, null);
        float maxHeight = GetCurrentMachine().SizeZ;
        foreach (StlModel model in GetEnabledModels())
        {
            // A model without a clip box computes its bounds first, so the reads below have a box.
            if (model.GetClipBox() == null)
            {
                model.UpdateBounds();
            }
            Vector32 min = model.GetClipBox().GetMin();
            Vector32 max = model.GetClipBox().GetMax();
            if (max.Z > maxModelZ)
            {
                maxModelZ = max.Z;
            }
            if (min.VectorX < deadZone.Min.VectorX || max.VectorX > deadZone.Max.VectorX || min.VectorY < deadZone.Min.VectorY || max.VectorY > deadZone.Max.VectorY || max.Z > maxHeight)
            {
                OutsidePlatformCount++;
                OutsidePlatformNames = OutsidePlatformNames + model.Name + StringPool.GetString(313757252);
            }
            // The small negative tolerance keeps rounding noise such as -0.00005 from being
            // reported as below the platform.
            if (min.Z < -0.0001f)
            {
                BelowPlatformCount++;
                BelowPlatformNames = BelowPlatformNames + model.Name + StringPool.GetString(313757252);
            }
            // Support checks run only for Model-kind objects whose support renderer is rendering
            // and not currently slicing.
            if (model.GetMode() == ObjectKind.Model && model.supportRenderer != null && model.supportRenderer.ShouldRender() && !model.supportRenderer.IsSlicing)
            {
                int missing = model.supportRenderer.GetCupCount();
                if (missing > 0)
                {
                    // Missing supports and overhangs add their full counts, while support warnings
                    // add one per model whatever the number reported.
                    MissingSupportCount += missing;
                    MissingSupportNames = MissingSupportNames + model.Name + StringPool.GetString(313760777) + missing.ToString() + StringPool.GetString(313760837) + ResourceStrings.ResourceString043() + StringPool.GetString(313757252);
                }
                int overhangs = model.supportRenderer.GetIslandCount();
                if (overhangs > 0)
                {
                    OverhangCount += overhangs;
                    OverhangNames = OverhangNames + model.Name + StringPool.GetString(313760777) + overhangs.ToString() + StringPool.GetString(313760837) + ResourceStrings.LocalizedString256() + StringPool.GetString(313757252);
                }
                int warnings = model.supportRenderer.HasIntersectingSupports();
                if (warnings > 0)
                {
                    SupportWarningCount++;
                    SupportWarningNames = SupportWarningNames + model.Name + StringPool.GetString(313760777) + warnings.ToString() + StringPool.GetString(313760837) + ResourceStrings.LocalizedString293() + StringPool.GetString(313757252);
                }
            }
            // Any positive gap counts as floating. Example: a minimum Z of 0.001 flags the model,
            // while 0 does not.
            if (model.GetMode() == ObjectKind.Model && model.GetClipBox().GetMin().Z > 0f)
            {
                FloatingPartCount++;
                FloatingPartNames = FloatingPartNames + model.Name + StringPool.GetString(313757252);
            }
            // Only the first child is tested for creases, and only when the platform warning
            // setting is on.
            if (model.GetMode() == ObjectKind.Model && GetAppSettings().WarnForBrokenModelsOnPlatform && model.GetChildren().Count > 0 && model.GetChildren()[0].HasAnyCreases())
            {
                BrokenModelCount++;
                BrokenModelNames = BrokenModelNames + model.Name + StringPool.GetString(313757252);
            }
        }
    }

    /// <summary>
    /// Linked copies get only the outside-platform and below-platform tests, using their outlines;
    /// a null outline is skipped.
    /// </summary>
    private static void CollectLinkedCopyWarnings()
    {
        QuadNode deadZone = BuildPlatformTools.GetDeadZoneRect(null, null);
        float maxHeight = GetCurrentMachine().SizeZ;
        foreach (FLinkedCopy copy in LinkedCopies.Where(c => c.IsVisible))
        {
            BoundingBox3 outline = copy.CreateOutline(true);
            if (outline != null)
            {
                Vector32 min = outline.GetMin();
                Vector32 max = outline.GetMax();
                if (max.Z > maxModelZ)
                {
                    maxModelZ = max.Z;
                }
                if (min.VectorX < deadZone.Min.VectorX || max.VectorX > deadZone.Max.VectorX || min.VectorY < deadZone.Min.VectorY || max.VectorY > deadZone.Max.VectorY || max.Z > maxHeight)
                {
                    OutsidePlatformCount++;
                    OutsidePlatformNames = OutsidePlatformNames + copy.Name + StringPool.GetString(313757252);
                }
                if (min.Z < -0.0001f)
                {
                    BelowPlatformCount++;
                    BelowPlatformNames = BelowPlatformNames + copy.Name + StringPool.GetString(313757252);
                }
            }
        }
    }

    /// <summary>
    /// Raises the height to the tallest marker's slice count times the layer thickness in mm.
    /// Example: 200 slices at 0.05 mm gives 10.
    /// </summary>
    private static void IncludeMarkerHeight()
    {
        if (Markers.Count > 0)
        {
            maxModelZ = Math.Max(Markers.Max(m => m.SliceCount) * GetCurrentPrintProfile().GetLayerThicknessMm(), maxModelZ);
        }
    }

    /// <summary>
    /// Clears counts and name lists together so RefreshSliceState starts each pass from zero.
    /// </summary>
    private static void ResetWarnings()
    {
        BelowPlatformCount = 0;
        BelowPlatformNames = string.Empty;
        OutsidePlatformCount = 0;
        OutsidePlatformNames = string.Empty;
        MissingSupportCount = 0;
        MissingSupportNames = string.Empty;
        OverhangCount = 0;
        OverhangNames = string.Empty;
        FloatingPartCount = 0;
        FloatingPartNames = string.Empty;
        BrokenModelCount = 0;
        BrokenModelNames = string.Empty;
        SupportWarningCount = 0;
        SupportWarningNames = string.Empty;
    }

    /// <summary>
    /// Drops the last two characters of each list and caps it at 60 characters with an ellipsis.
    /// Running it twice on the same lists cuts more text, so it must run once after each
    /// ResetWarnings.
    /// </summary>
    private static void TrimWarnings()
    {
        BelowPlatformNames = TextUtils.TruncateWithEllipsis(TextUtils.RemoveLast(BelowPlatformNames, 2), 60);
        OutsidePlatformNames = TextUtils.TruncateWithEllipsis(TextUtils.RemoveLast(OutsidePlatformNames, 2), 60);
        OverhangNames = TextUtils.TruncateWithEllipsis(TextUtils.RemoveLast(OverhangNames, 2), 60);
        MissingSupportNames = TextUtils.TruncateWithEllipsis(TextUtils.RemoveLast(MissingSupportNames, 2), 60);
        FloatingPartNames = TextUtils.TruncateWithEllipsis(TextUtils.RemoveLast(FloatingPartNames, 2), 60);
        SupportWarningNames = TextUtils.TruncateWithEllipsis(TextUtils.RemoveLast(SupportWarningNames, 2), 60);
        BrokenModelNames = TextUtils.TruncateWithEllipsis(TextUtils.RemoveLast(BrokenModelNames, 2), 60);
    }

    /// <summary>
    /// Does nothing without a machine and a print profile. Warnings are reset and recollected
    /// before trimming and publishing. With no models and no markers, or with a height that is zero
    /// or below, the height falls back to the machine's SizeZ. Layers are rebuilt only when the
    /// slicer shows outlines or its type has just changed.
    /// </summary>
    public static void RefreshSliceState()
    {
        if (GetCurrentMachine() == null || GetCurrentPrintProfile() == null)
        {
            return;
        }
        bool slicerChanged = UpdateSlicerType();
        maxModelZ = float.MinValue;
        ResetWarnings();
        if (Models.Count == 0 && Markers.Count == 0)
        {
            maxModelZ = GetCurrentMachine().SizeZ;
        }
        else
        {
            CollectModelWarnings();
            CollectLinkedCopyWarnings();
            IncludeMarkerHeight();
        }
        if (maxModelZ <= 0f)
        {
            maxModelZ = GetCurrentMachine().SizeZ;
        }
        if (GetSlicer().GetShowOutline() || slicerChanged)
        {
            GetSlicer().BuildLayers(GetSliceableModels(true), GetCurrentPrintProfile());
        }
        TrimWarnings();
        Geometry?.UpdateSlices();
        if (AppBootstrap.GetMainForm() != null)
        {
            MessageBus.GetInstance().Publish(new SliceStateChangedMessage());
            PublishWarnings();
        }
    }

    /// <summary>
    /// Runs on the main thread and stops if the sidebar is missing or not initialised. Each
    /// category's StartJob runs whether or not a message follows. Below-platform and
    /// outside-platform messages are also gated by their settings. Below-platform, floating and
    /// broken models are sent as errors, and the rest as warnings.
    /// </summary>
    private static void PublishWarnings()
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            if (AppBootstrap.GetMainForm().Sidebar == null)
            {
                return;
            }
            if (!AppBootstrap.GetMainForm().Sidebar.IsInitialized())
            {
                return;
            }
            AppBootstrap.GetMainForm().Sidebar.SetSliceMax(GetSlicer().ItemCount());
            if (AppBootstrap.GetConfigService() == null)
            {
                return;
            }
            AppBootstrap.GetConfigService().StartJob(LogLevel.BelowPlatform);
            if (BelowPlatformCount > 0 && GetAppSettings().WarningPartBelowBuidPlatform)
            {
                AppBootstrap.GetConfigService().SendFile(ResourceStrings.LocalizedString261() + StringPool.GetString(313760844) + BelowPlatformNames + StringPool.GetString(313757229), AlertLevel.Error, LogLevel.BelowPlatform);
            }
            AppBootstrap.GetConfigService().StartJob(LogLevel.OutsidePlatform);
            if (OutsidePlatformCount > 0 && GetAppSettings().WarningPartOutsideXYPlatform)
            {
                AppBootstrap.GetConfigService().SendFile(ResourceStrings.ResourceText171() + StringPool.GetString(313760844) + OutsidePlatformNames + StringPool.GetString(313757229), AlertLevel.Warning, LogLevel.OutsidePlatform);
            }
            AppBootstrap.GetConfigService().StartJob(LogLevel.MissingSupports);
            if (MissingSupportCount > 0)
            {
                AppBootstrap.GetConfigService().SendFile(MissingSupportCount.ToString() + StringPool.GetString(313760837) + ResourceStrings.ResourceString044() + StringPool.GetString(313760844) + MissingSupportNames + StringPool.GetString(313757229), AlertLevel.Warning, LogLevel.MissingSupports);
            }
            AppBootstrap.GetConfigService().StartJob(LogLevel.Overhangs);
            if (OverhangCount > 0)
            {
                AppBootstrap.GetConfigService().SendFile(OverhangCount.ToString() + StringPool.GetString(313760837) + ResourceStrings.LocalizedString257() + StringPool.GetString(313760844) + OverhangNames + StringPool.GetString(313757229), AlertLevel.Warning, LogLevel.Overhangs);
            }
            AppBootstrap.GetConfigService().StartJob(LogLevel.FloatingParts);
            if (FloatingPartCount > 0)
            {
                AppBootstrap.GetConfigService().SendFile(FloatingPartCount.ToString() + StringPool.GetString(313760837) + ResourceStrings.LocalizedString018() + StringPool.GetString(313760844) + FloatingPartNames + StringPool.GetString(313757229), AlertLevel.Error, LogLevel.FloatingParts);
            }
            AppBootstrap.GetConfigService().StartJob(LogLevel.BrokenModels);
            if (BrokenModelCount > 0)
            {
                AppBootstrap.GetConfigService().SendFile(BrokenModelCount.ToString() + StringPool.GetString(313760837) + ResourceStrings.ResourceString313696649() + StringPool.GetString(313760844) + BrokenModelNames + StringPool.GetString(313757229), AlertLevel.Error, LogLevel.BrokenModels);
            }
            AppBootstrap.GetConfigService().StartJob(LogLevel.SupportWarnings);
            if (SupportWarningCount > 0)
            {
                AppBootstrap.GetConfigService().SendFile(SupportWarningCount.ToString() + StringPool.GetString(313760837) + ResourceStrings.ResourceString313696680() + StringPool.GetString(313760844) + SupportWarningNames + StringPool.GetString(313757229), AlertLevel.Warning, LogLevel.SupportWarnings);
            }
        });
    }

    public static Machine GetCurrentMachine()
    {
        return currentMachine;
    }

    public static void SetCurrentMachine(Machine machine)
    {
        currentMachine = machine;
    }

    public static BuildPlatform GetCurrentBuildPlatform()
    {
        return currentBuildPlatform;
    }

    public static void SetCurrentBuildPlatform(BuildPlatform platform)
    {
        currentBuildPlatform = platform;
    }

    public static PrintProfile GetCurrentPrintProfile()
    {
        return currentPrintProfile;
    }

    public static void SetCurrentPrintProfile(PrintProfile profile)
    {
        currentPrintProfile = profile;
    }

    /// <summary>
    /// Picks the current machine's first support profile when none is selected, so a machine with
    /// no support profiles cannot be used here.
    /// </summary>
    public static SupportProfile GetCurrentSupportProfile()
    {
        if (currentSupportProfile == null)
        {
            currentSupportProfile = GetCurrentMachine().supportprofiles.First();
            GlHelper.RefreshTimers();
            return currentSupportProfile;
        }
        return currentSupportProfile;
    }

    /// <summary>
    /// An unknown id falls back to the first machine. RefreshSliceState and UpdateModelCounts run
    /// before the profiles are switched, so they see the previous print profile; SelectPrintProfile
    /// runs both again. The support profile is chosen before the print profile, whose preferred
    /// support profile may then replace it. A material profile is set only for machines with more
    /// than one material.
    /// </summary>
    public static void SelectMachine(Guid machineId)
    {
        SetCurrentMachine(GetAppSettings().Machines2.Where(m => m.Id.Equals(machineId)).FirstOrDefault());
        if (GetCurrentMachine() == null)
        {
            SetCurrentMachine(GetAppSettings().Machines2.FirstOrDefault());
        }
        MachineHelpers.EnsureBuildPlatform(GetCurrentMachine());
        SelectBuildPlatform(GetCurrentMachine().buildplatforms[0].BpId);
        RefreshSliceState();
        UpdateModelCounts();
        BuildOverlayRenderer.PauseRendering();
        MachineHelpers.EnsureDefaultProfiles(GetCurrentMachine());
        SelectSupportProfile(GetCurrentMachine().supportprofiles.OrderByDescending(p => p.Default).ThenBy(p => p.SName).First().SId);
        SelectPrintProfile(MachineHelpers.GetPrimaryProfilesSorted(GetCurrentMachine()).First().PId);
        if (GetCurrentMachine().MaterialCount > 1)
        {
            SelectMaterialProfile(MachineHelpers.GetSecondaryProfilesSorted(GetCurrentMachine()).First().PId);
        }
        else
        {
            MaterialPrintProfile = null;
        }
        MessageBus.GetInstance().Publish(new ToggleOptions());
        MessageBus.GetInstance().Publish(new AreasChangedArgs());
    }

    /// <summary>
    /// Unknown ids are ignored, leaving the current platform in place.
    /// </summary>
    public static void SelectBuildPlatform(Guid platformId)
    {
        BuildPlatform platform = GetCurrentMachine().buildplatforms.Where(p => p.BpId.Equals(platformId)).FirstOrDefault();
        if (platform == null)
        {
            return;
        }
        SetCurrentBuildPlatform(platform);
        BuildOverlayRenderer.PauseRendering();
        MessageBus.GetInstance().Publish(new BuildPlatformChangedMessage());
        MessageBus.GetInstance().Publish(new ToggleOptions());
    }

    public static void SelectSupportProfile(Guid profileId)
    {
        SupportProfile profile = GetCurrentMachine().supportprofiles.Where(p => p.SId.Equals(profileId)).FirstOrDefault();
        if (profile == null)
        {
            return;
        }
        // Profiles below version 2 are upgraded in place before they become current.
        if (profile.Version < 2)
        {
            profile.Upgrade();
        }
        currentSupportProfile = profile;
        GlHelper.RefreshTimers();
        MessageBus.GetInstance().Publish(new SupportProfileChangedMessage());
    }

    /// <summary>
    /// Unknown ids are ignored. With material colours on, every model's first child is recoloured
    /// to the profile colour. The preferred support profile is looked up by id first, then by
    /// unique key. If neither matches, the current support profile stays.
    /// </summary>
    public static void SelectPrintProfile(Guid profileId)
    {
        PrintProfile profile = GetCurrentMachine().printprofiles.Where(p => p.PId.Equals(profileId)).FirstOrDefault();
        if (profile == null)
        {
            return;
        }
        SetCurrentPrintProfile(profile);
        RefreshSliceState();
        UpdateModelCounts();
        BuildOverlayRenderer.LabelsBuilt = false;
        if (GetAppSettings().UseMaterialColors)
        {
            foreach (StlModel model in Models)
            {
                model.GetChildren().First().SetColorClamped(GetCurrentPrintProfile().GetSkiaColor());
            }
        }
        MessageBus.GetInstance().Publish(new SettingsChangedMessage());
        SupportProfile preferred = null;
        if (profile.SupportProfileIdPreferred.HasValue)
        {
            preferred = GetCurrentMachine().supportprofiles.FirstOrDefault(s => s.SId.Equals(profile.SupportProfileIdPreferred.Value));
        }
        if (preferred == null && !string.IsNullOrEmpty(profile.SupportProfileUniqueKeyPreferred))
        {
            preferred = GetCurrentMachine().supportprofiles.Where(s => s.SUniqueKey != null).FirstOrDefault(s => s.SUniqueKey.Equals(profile.SupportProfileUniqueKeyPreferred));
        }
        if (preferred != null)
        {
            SelectSupportProfile(preferred.SId);
        }
    }

    /// <summary>
    /// Sets the material profile without touching the slice state; only counts and listeners are
    /// updated.
    /// </summary>
    public static void SelectMaterialProfile(Guid profileId)
    {
        PrintProfile profile = GetCurrentMachine().printprofiles.Where(p => p.PId.Equals(profileId)).FirstOrDefault();
        if (profile == null)
        {
            return;
        }
        MaterialPrintProfile = profile;
        UpdateModelCounts();
        MessageBus.GetInstance().Publish(new MaterialProfileChangedMessage());
    }

    /// <summary>
    /// Indexes at or past the end are ignored.
    /// </summary>
    public static void SelectSupportProfile(int index)
    {
        if (index >= GetCurrentMachine().supportprofiles.Count)
        {
            return;
        }
        SelectSupportProfile(GetCurrentMachine().supportprofiles[index].SId);
    }

    /// <summary>
    /// An empty key or no matching profile leaves the print profile unchanged.
    /// </summary>
    public static void SelectPrintProfileByKey(string uniqueKey)
    {
        if (string.IsNullOrEmpty(uniqueKey))
        {
            return;
        }
        PrintProfile profile = GetCurrentMachine().printprofiles.FirstOrDefault(p => p.PUniqueKey.Equals(uniqueKey));
        if (profile != null)
        {
            SelectPrintProfile(profile.PId);
        }
    }

    /// <summary>
    /// Needs a print profile and a machine. The template caches are created on first use, then
    /// Geometry is reset and refilled. Each visible, non-busy object of a counted kind adds one
    /// instance for itself plus one per visible linked copy of it. Example: two visible copies give
    /// 3. Listeners learn whether any model is locked.
    /// </summary>
    public static void UpdateModelCounts()
    {
        if (GetCurrentPrintProfile() == null || GetCurrentMachine() == null)
        {
            return;
        }
        EnsureTemplateCaches();
        Geometry.Reset();
        foreach (StlModel model in Models.Where(m => m.IsVisible && (m.GetMode() == ObjectKind.Base || m.GetMode() == ObjectKind.Support || m.GetMode() == ObjectKind.Model || m.GetMode() == ObjectKind.Raft || m.GetMode() == ObjectKind.Label || m.GetMode() == ObjectKind.Text)))
        {
            if (!model.GetIsBusy())
            {
                int copies = 1 + LinkedCopies.Count(c => c.GetOriginalId().Equals(model.Id) && c.IsVisible);
                Geometry.AddStlPart(model, copies);
            }
        }
        Geometry.UpdatePricesAndSlices();
        bool hasLocked = Models.Count(m => m.GetIsLocked()) > 0;
        MessageBus.GetInstance().Publish(new DisplayFlagState(hasLocked));
    }

    /// <summary>
    /// Creates each renderer only when it is null, so ClearSliceCaches makes the next
    /// UpdateModelCounts build fresh ones.
    /// </summary>
    private static void EnsureTemplateCaches()
    {
        if (PrimaryCache == null)
        {
            PrimaryCache = new TemplateRenderer(TemplateRenderer.DefaultTemplates.ToArray());
        }
        if (SecondaryCache == null)
        {
            SecondaryCache = new TemplateRenderer(TemplateRenderer.DefaultTemplates.ToArray());
        }
    }

    public static void ClearSliceCaches()
    {
        PrimaryCache = null;
        SecondaryCache = null;
    }

    /// <summary>
    /// Strips a separator from the assembly file version and parses the rest as an integer. Any
    /// failure is ignored and leaves AppVersion unchanged.
    /// </summary>
    public static void LoadAppVersion()
    {
        try
        {
            AppVersion = int.Parse(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.Replace(StringPool.GetString(313757245), string.Empty));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// The query always carries the API version, white label, app version, platform and headless
    /// flag. One leading marker is removed from the path. Which separator goes in front of the
    /// query depends on which of two markers the path already contains and whether it already ends
    /// with one; a path that ends with the matching marker gets no prefix. The result is the pooled
    /// base string, the path, then the query.
    /// </summary>
    public static string BuildRequestUrl(string path, int apiVersion)
    {
        string query = StringPool.GetString(313761156) + apiVersion.ToString();
        query = query + StringPool.GetString(313761396) + UiTheme.GetWhiteLabel().ToString();
        query = query + StringPool.GetString(313761379) + AppVersion.ToString();
        query = query + StringPool.GetString(313761363) + AppBootstrap.Platform.ToString();
        query = query + StringPool.GetString(313761344) + AppBootstrap.Headless.ToString();
        if (path.StartsWith(StringPool.GetString(313761022)))
        {
            path = TextUtils.RemoveFirst(path, 1);
        }
        if (path.Contains(StringPool.GetString(313754967)))
        {
            if (!path.EndsWith(StringPool.GetString(313754967)))
            {
                query = StringPool.GetString(313754967) + query;
            }
        }
        else if (path.Contains(StringPool.GetString(313761328)))
        {
            if (!path.EndsWith(StringPool.GetString(313761328)))
            {
                query = StringPool.GetString(313754967) + query;
            }
        }
        else if (!path.EndsWith(StringPool.GetString(313761328)))
        {
            query = StringPool.GetString(313761328) + query;
        }
        return StringPool.GetString(313760984) + path + query;
    }

    /// <summary>
    /// True only when the remote list is loaded and non-empty, holds an entry of the same TypeId,
    /// is newer than the machine, and has a non-empty comment. A null machine is logged and gives
    /// false.
    /// </summary>
    public static bool IsMachineOutdated(Machine machine)
    {
        if (machine == null)
        {
            DebugDraw.LogDebugOutput(StringPool.GetString(313761320));
            return false;
        }
        if (!IsVersionListLoaded)
        {
            return false;
        }
        if (RemoteMachines == null)
        {
            return false;
        }
        if (RemoteMachines.Count == 0)
        {
            return false;
        }
        FMachineListDto remote = RemoteMachines.FirstOrDefault(m => m.TypeId == machine.TypeId);
        if (remote != null && machine.LastUpdated < remote.LastUpdate && !string.IsNullOrEmpty(remote.LastUpdateComment))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unlike IsMachineOutdated, this returns a message for a newer remote entry even without a
    /// comment; the comment is added after two line breaks when present.
    /// </summary>
    public static string GetMachineUpdateMessage(Machine machine)
    {
        if (!IsVersionListLoaded)
        {
            return string.Empty;
        }
        if (RemoteMachines == null)
        {
            return string.Empty;
        }
        if (RemoteMachines.Count == 0)
        {
            return string.Empty;
        }
        FMachineListDto remote = RemoteMachines.FirstOrDefault(m => m.TypeId == machine.TypeId);
        if (remote != null)
        {
            if (machine.LastUpdated < remote.LastUpdate)
            {
                if (!string.IsNullOrEmpty(remote.LastUpdateComment))
                {
                    return ResourceStrings.GetString098() + StringPool.GetString(313760777) + remote.LastUpdate.ToString() + Environment.NewLine + Environment.NewLine + remote.LastUpdateComment;
                }
                return ResourceStrings.GetString098() + StringPool.GetString(313760777) + remote.LastUpdate.ToString();
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Sleeps and then blocks in CheckVersions, so it belongs on a background thread. An exception
    /// from any step sets HasVersionCheckFailed and skips the steps after it.
    /// </summary>
    public static void CheckForUpdates()
    {
        Thread.Sleep(1000);
        try
        {
            CheckVersions();
            SettingsManager manager = new SettingsManager();
            manager.DownloadMachineList(0, null, new CompletionCallback(OnMachinesReceived), false);
            CheckMediaUpdates();
        }
        catch (Exception)
        {
            HasVersionCheckFailed = true;
        }
    }

    /// <summary>
    /// Blocks in 50 ms polls until the callback clears the captured flag. Only the first stable
    /// entry in the returned order is compared with AppVersion, and only a higher version is
    /// recorded.
    /// </summary>
    private static void CheckVersions()
    {
        bool isWaiting = true;
        new UpdateChecker(new CompletionCallback((failed, result, message) =>
        {
            if (!failed)
            {
                PublishedVersions = (List<PublishesDto>)result;
                List<PublishesDto> stableVersions = PublishedVersions.Where(p => p.Stable).ToList();
                if (stableVersions.Count > 0)
                {
                    if (stableVersions[0].Version > AppVersion)
                    {
                        LatestVersion = stableVersions[0].Version;
                        IsNewVersionAvailable = true;
                    }
                }
            }
            isWaiting = false;
        }), null, UiTheme.GetWhiteLabel()).SetActive(true);
        while (isWaiting)
        {
            Thread.Sleep(50);
        }
    }

    /// <summary>
    /// Starts an asynchronous download handled by OnUpdateInfoDownloaded; errors while building the
    /// address or starting are swallowed.
    /// </summary>
    private static void CheckMediaUpdates()
    {
        using (WebClient client = new WebClient())
        {
            client.Encoding = Encoding.UTF8;
            client.DownloadDataCompleted += OnUpdateInfoDownloaded;
            try
            {
                Uri address = new Uri(BuildRequestUrl(StringPool.GetString(313761286), 401));
                client.DownloadDataAsync(address);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Reached only from OnUpdateInfoDownloaded when the server stamp is newer than the saved one.
    /// </summary>
    private static void DownloadMediaList()
    {
        using (WebClient client = new WebClient())
        {
            client.Encoding = Encoding.UTF8;
            client.DownloadDataCompleted += OnMachineListDownloaded;
            try
            {
                Uri address = new Uri(BuildRequestUrl(StringPool.GetString(313761516), 400));
                client.DownloadDataAsync(address);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Progress is clamped to 0 through 100. Example: 512 of 2048 bytes gives 25. An unknown total,
    /// reported by WebClient as -1, gives a negative ratio that clamps to 0. On error the callback
    /// gets true and a message. On success the bytes are saved and the callback gets false and the
    /// media object. A failure while saving is reported the same way as a download error.
    /// </summary>
    public static void DownloadResource(CachedMedia media, ProgressCallback progress, CompletionCallback completed)
    {
        using (WebClient client = new WebClient())
        {
            client.Encoding = Encoding.UTF8;
            client.DownloadProgressChanged += (sender, e) =>
            {
                double received = e.BytesReceived;
                double total = e.TotalBytesToReceive;
                int percent = MathUtil.Clamp((int)(received / total * 100d), 0, 100);
                string text = ResourceStrings.ResourceString160() + StringPool.GetString(313760777) + e.BytesReceived.ToString() + StringPool.GetString(313761022) + e.TotalBytesToReceive.ToString();
                progress?.Invoke(text, percent, 100, string.Empty);
            };
            client.DownloadDataCompleted += (sender, e) =>
            {
                if (e.Error != null)
                {
                    completed?.Invoke(true, null, ResourceStrings.ResourceString220() + StringPool.GetString(313761014) + Environment.NewLine + e.Error.Message.Replace(StringPool.GetString(313761006), string.Empty));
                    return;
                }
                try
                {
                    byte[] data = e.Result;
                    media.SaveBytes(data);
                    completed?.Invoke(false, media, null);
                }
                catch (Exception ex)
                {
                    completed?.Invoke(true, null, ResourceStrings.ResourceString220() + StringPool.GetString(313761014) + Environment.NewLine + ex.Message.Replace(StringPool.GetString(313761006), string.Empty));
                }
            };
            try
            {
                Uri address = new Uri(BuildRequestUrl(StringPool.GetString(313761493) + media.MediaId.ToString(), 400));
                client.DownloadDataAsync(address);
            }
            catch (Exception)
            {
            }
        }
    }

    private static string GetMediaStampPath()
    {
        return AppBootstrap.GetAppDataFolder() + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313761458);
    }

    /// <summary>
    /// With no stamp file, the default nine years back makes almost any update count as newer. An
    /// unparsable stamp leaves DateTime.MinValue, which also counts as newer.
    /// </summary>
    private static bool IsMediaNewer(DateTime updated)
    {
        DateTime lastSaved = DateTime.Now.AddYears(-9);
        if (File.Exists(GetMediaStampPath()))
        {
            DateTime.TryParse(File.ReadAllText(GetMediaStampPath()), out lastSaved);
        }
        return updated > lastSaved;
    }

    /// <summary>
    /// Written as text with the current culture's format and read back by TryParse in IsMediaNewer.
    /// </summary>
    private static void SaveMediaStamp()
    {
        File.WriteAllText(GetMediaStampPath(), DateTime.UtcNow.ToString());
    }

    public static ColorValue GetSliceMarker(int index)
    {
        // When markers are disabled, every index returns Zero even if heights are set. Index 0 is
        // the lower marker and 1 is the upper; any other index returns Zero.
        if (!sliceMarkersEnabled)
        {
            return ColorValue.Zero;
        }
        if (index == 1)
        {
            return UpperSliceMarker;
        }
        if (index == 0)
        {
            return LowerSliceMarker;
        }
        return ColorValue.Zero;
    }

    /// <summary>
    /// False whenever slicing is inactive. In double-bar mode a point is outside when it lies below
    /// the lower height or above the upper one; in single mode, when it is above the lower height.
    /// Example: single mode, lower 5, point Z 6 gives true.
    /// </summary>
    public static bool IsAboveSliceRange(Vector32 point)
    {
        if (!IsSliceActive)
        {
            return false;
        }
        if (GetAppSettings().SliceTrackBarDouble)
        {
            if (point.Z < LowerSliceZ || point.Z > UpperSliceZ)
            {
                return true;
            }
        }
        else if (point.Z > LowerSliceZ)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// LayerThickness is divided by 1000 for half a layer and by 10000 for the tolerance. Example:
    /// thickness 50 and centered Z 1.025 gives 1.0 after the shift, which matches a lower height of
    /// 1.0 within 0.005.
    /// </summary>
    public static bool IsAtSliceLevel(float z, bool centered)
    {
        if (!IsSliceActive)
        {
            return false;
        }
        if (z > 0f && centered)
        {
            z -= 0.5f * (GetCurrentPrintProfile().LayerThickness / 1000f);
        }
        float tolerance = GetCurrentPrintProfile().LayerThickness / 10000f;
        if (HasLowerSlice && Math.Abs(z - LowerSliceZ) < tolerance)
        {
            return true;
        }
        if (HasUpperSlice && Math.Abs(z - UpperSliceZ) < tolerance)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Every field is cleared first, so a failed layer lookup leaves slicing inactive. The stored
    /// heights are not cleared. int.MinValue means no lower index and int.MaxValue no upper index.
    /// In single mode the lower marker points down the Z axis, while in double mode it points up.
    /// </summary>
    public static void UpdateSliceMarkers(int lowerIndex, int upperIndex)
    {
        IsSliceActive = false;
        HasLowerSlice = false;
        HasUpperSlice = false;
        LowerSliceMarker = ColorValue.Zero;
        UpperSliceMarker = ColorValue.Zero;
        LowerSliceIndex = -1;
        UpperSliceIndex = -1;
        if (GetAppSettings().SliceTrackBarDouble)
        {
            if (lowerIndex != int.MinValue)
            {
                LayerInfo lowerLayer = GetSlicer().GetItem(lowerIndex);
                if (lowerLayer != null)
                {
                    IsSliceActive = true;
                    LowerSliceZ = lowerLayer.Height;
                    LowerSliceIndex = lowerIndex;
                    LowerSliceMarker = new ColorValue(0f, 0f, 1f, -LowerSliceZ);
                    HasLowerSlice = true;
                }
            }
            if (upperIndex != int.MaxValue)
            {
                LayerInfo upperLayer = GetSlicer().GetItem(upperIndex);
                if (upperLayer != null)
                {
                    IsSliceActive = true;
                    UpperSliceZ = upperLayer.Height;
                    UpperSliceIndex = upperIndex;
                    UpperSliceMarker = new ColorValue(0f, 0f, -1f, UpperSliceZ);
                    HasUpperSlice = true;
                }
            }
        }
        else if (lowerIndex != int.MinValue)
        {
            LayerInfo layer = GetSlicer().GetItem(lowerIndex);
            if (layer != null)
            {
                IsSliceActive = true;
                LowerSliceZ = layer.Height;
                LowerSliceIndex = lowerIndex;
                LowerSliceMarker = new ColorValue(0f, 0f, -1f, LowerSliceZ);
                HasLowerSlice = true;
            }
        }
    }

    public static void DisableSliceMarkers()
    {
        sliceMarkersEnabled = false;
    }

    public static void EnableSliceMarkers()
    {
        sliceMarkersEnabled = true;
    }

    /// <summary>
    /// IsVersionListLoaded is set even when the download failed. An exception during the comparison
    /// is written to the console and rethrown, so the flag and notice are then skipped. The notice
    /// is shown only when a main form exists.
    /// </summary>
    private static void OnMachinesReceived(bool failed, object result, string message)
    {
        if (failed)
        {
            HasVersionCheckFailed = true;
        }
        else
        {
            RemoteMachines = (List<FMachineListDto>)result;
            try
            {
                foreach (Machine machine in GetAppSettings().Machines2)
                {
                    FMachineListDto remote = RemoteMachines.FirstOrDefault(m => m.TypeId == machine.TypeId);
                    if (remote != null && machine.LastUpdated < remote.LastUpdate && !string.IsNullOrEmpty(remote.LastUpdateComment))
                    {
                        HasUpdatedMachines = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }
        IsVersionListLoaded = true;
        if (AppBootstrap.GetMainForm() != null)
        {
            SelectionHelper.InvokeOnMain(ShowUpdateNotice);
        }
    }

    /// <summary>
    /// The new-version notice and the machine-update notice are registered independently, so both
    /// can appear together.
    /// </summary>
    private static void ShowUpdateNotice()
    {
        if (IsNewVersionAvailable)
        {
            string text = ResourceStrings.GetString099() + StringPool.GetString(313760829) + LatestVersion.ToString() + StringPool.GetString(313760819) + AppVersion.ToString() + StringPool.GetString(313760801);
            IMachineConnection connection = AppBootstrap.GetConfigService();
            if (connection != null)
            {
                connection.RegisterCommand(text, typeof(CircleLineSymbol), true, OnInfoNoticeClicked);
            }
        }
        if (HasUpdatedMachines)
        {
            IMachineConnection connection = AppBootstrap.GetConfigService();
            if (connection == null)
            {
                return;
            }
            connection.RegisterCommand(ResourceStrings.GetString105(), typeof(CircleLineSymbol), true, OnUpdateNoticeClicked);
        }
    }

    private static void OnInfoNoticeClicked(object sender, EventArgs e)
    {
        ToolbarCommands.Help2.Execute();
    }

    private static void OnUpdateNoticeClicked(object sender, EventArgs e)
    {
        ToolbarCommands.MachineUpdate.Execute(StringPool.GetString(313760790), null);
    }

    /// <summary>
    /// The payload is decrypted with the white label, then read as JSON. A newer stamp starts the
    /// full media list download. Errors and empty results end quietly.
    /// </summary>
    private static void OnUpdateInfoDownloaded(object sender, DownloadDataCompletedEventArgs e)
    {
        if (e.Error != null)
        {
            return;
        }
        try
        {
            UpdateStamp stamp = JsonSerializer.Deserialize<UpdateStamp>(CryptoHelper.DecryptToString(e.Result, UiTheme.GetWhiteLabel()), JsonFile.CreateJsonOptions(false));
            if (stamp == null)
            {
                return;
            }
            if (IsMediaNewer(stamp.LastUpdatedUtc))
            {
                DownloadMediaList();
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// The stamp is saved and both media directories are reset before any media is written, and
    /// each entry then saves itself. Errors are swallowed.
    /// </summary>
    private static void OnMachineListDownloaded(object sender, DownloadDataCompletedEventArgs e)
    {
        if (e.Error != null)
        {
            return;
        }
        try
        {
            List<CachedMedia> mediaList = JsonSerializer.Deserialize<List<CachedMedia>>(CryptoHelper.DecryptToString(e.Result, UiTheme.GetWhiteLabel()), JsonFile.CreateJsonOptions(false));
            if (mediaList == null)
            {
                return;
            }
            SaveMediaStamp();
            CachedMedia.ResetMediaDirectory();
            CachedMedia.ResetOriginalDirectory();
            foreach (CachedMedia media in mediaList)
            {
                media.SaveToFile();
            }
        }
        catch (Exception)
        {
        }
    }
}

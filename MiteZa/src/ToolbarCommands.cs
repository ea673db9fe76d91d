/*
 * Keeps one shared instance of each toolbar command in static fields and sorts most of them into
 * toolbar groups. initcommandsLists builds the groups the first time GetToolbarGroups or
 * GetAllCommands is called. It then removes unsupported commands and sets printable flags in
 * assureTheCommandsToolbars, and flattens what is left into a second cached list. Both lists stay
 * cached until ResetCache clears them. InitializeToolBars and AddNewlyAddedCommands use those
 * cached groups to seed or extend the toolbars saved in FSettings, and RaiseCommandChanged
 * forwards change events to one registered document. A small variable provider for print job
 * values and two glyph renderers close the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa;
using MiteZa.code;
using MiteZa.fsettings;

/// <summary>
/// Every field is created once, when the type is first used, and the same object is reused by the
/// groups, the flat list, the lookups and the settings code. A flag set on a command through one
/// path, such as SetPrintable, is therefore seen through all the others.
/// </summary>
internal static class ToolbarCommands
{
    public static NewDocumentCommand NewFile = new NewDocumentCommand();

    public static OpenFileCommand OpenFile = new OpenFileCommand();

    public static ImportCommand Import = new ImportCommand();

    public static ImportCommand2 Import2 = new ImportCommand2();

    public static ArrangeToolPage ArrangeTool = new ArrangeToolPage();

    public static RecentFilesCommand RecentFiles = new RecentFilesCommand();

    public static ReplaceFileCommand ReplaceFile = new ReplaceFileCommand();

    public static ImportMagicsThinSupportsCommand ImportMagicsThinSupports = new ImportMagicsThinSupportsCommand();

    public static BatchProcessor Batch = new BatchProcessor();

    public static ExportSelectedTool ExportSelected = new ExportSelectedTool();

    public static ExportToProgram ExportProgram = new ExportToProgram();

    public static SaveCommand Save = new SaveCommand();

    public static SaveAsCommand SaveAs = new SaveAsCommand();

    public static TopViewExporter TopViewExport = new TopViewExporter();

    public static ExitCommand Exit = new ExitCommand();

    public static ConfigurationPage Configuration = new ConfigurationPage();
    public static ImportConfigCommand ImportConfig = new ImportConfigCommand();
    public static ExportConfigurationCommand ExportConfiguration = new ExportConfigurationCommand();
    public static ResetConfigurationCommand ResetConfiguration = new ResetConfigurationCommand();

    public static UndoCommand Undo = new UndoCommand();
    public static RedoCommand Redo = new RedoCommand();

    public static CopyCommand Copy = new CopyCommand();
    public static PasteCommand Paste = new PasteCommand();
    public static PasteLinkedCopiesCommand PasteLinkedCopies = new PasteLinkedCopiesCommand();
    public static DeleteSelectionCommand DeleteSelection = new DeleteSelectionCommand();
    public static DeleteSupportCommand DeleteSupport = new DeleteSupportCommand();
    public static DeleteDirectPartCommand DeleteDirectPart = new DeleteDirectPartCommand();
    public static SelectAllAction SelectAll = new SelectAllAction();
    public static DeselectAllCommand DeselectAll = new DeselectAllCommand();
    public static PartInfoTool PartInfo = new PartInfoTool();
    public static SupportEditTool SupportEdit = new SupportEditTool();
    public static FocusCommand Focus = new FocusCommand();
    public static NamedPartCommand NamedPart = new NamedPartCommand();

    /// <summary>
    /// ResetObjects, ClickHandling, MachineStatus, ShowEditor, DeviceStatus, StartupExtension,
    /// ProfileRefresh, ExportActionItem and ToolActivation are not added to any group in
    /// initcommandsLists. GetAllCommands and FindCommandByName therefore do not find them; they are
    /// reachable only through these fields.
    /// </summary>
    public static ResetObjectsTool ResetObjects = new ResetObjectsTool();

    public static ClickHandler ClickHandling = new ClickHandler();

    public static MachineStatusItem MachineStatus = new MachineStatusItem();

    public static ShowEditorAction ShowEditor = new ShowEditorAction();

    public static DeviceStatusTool DeviceStatus = new DeviceStatusTool();
    public static StartupPlugin StartupExtension = new StartupPlugin();

    public static ProfileRefreshCommand ProfileRefresh = new ProfileRefreshCommand();

    public static ExportAction ExportActionItem = new ExportAction();

    public static ToolActivationCommand ToolActivation = new ToolActivationCommand();

    public static PerspectiveViewAction DefaultView = new PerspectiveViewAction();
    public static IsometricViewCommand IsometricView = new IsometricViewCommand();
    public static SwitchLeftViewCommand LeftView = new SwitchLeftViewCommand();
    public static SwitchViewCommand SwitchView = new SwitchViewCommand();
    public static SwitchToTopViewCommand TopView = new SwitchToTopViewCommand();
    public static BottomViewCommand BottomView = new BottomViewCommand();

    public static SwitchToFrontViewCommand FrontView = new SwitchToFrontViewCommand();
    public static ShadedViewCommand ShadedView = new ShadedViewCommand();

    public static WireframeViewMode WireframeView = new WireframeViewMode();

    /// <summary>
    /// The field name and its type differ here. The group lists refer to fields, so code that looks
    /// this command up must use the field name AlternateViewMode.
    /// </summary>
    public static FilledMeshView AlternateViewMode = new FilledMeshView();

    public static TransparentViewCommand TransparentView = new TransparentViewCommand();
    public static SupportViewCommand SupportView = new SupportViewCommand();

    public static PointModeTool PointMode = new PointModeTool();

    /// <summary>
    /// IntersectionMode is not placed in the view group or in any other group, so the lists built
    /// in this class do not include it.
    /// </summary>
    public static IntersectionModeToggle IntersectionMode = new IntersectionModeToggle();

    public static ViewModeTool ViewMode = new ViewModeTool();

    public static PerspectiveViewCommand PerspectiveView = new PerspectiveViewCommand();

    public static GridSnapToggleTool GridSnap = new GridSnapToggleTool();

    public static PixelSnapCommand PixelSnap = new PixelSnapCommand();
    public static CrossSectionTool CrossSection = new CrossSectionTool();
    public static LiveSupportHelper LiveSupport = new LiveSupportHelper();

    public static CriticalAreaToggle CriticalArea = new CriticalAreaToggle();

    public static ZMinimaToggle ZMinima = new ZMinimaToggle();

    public static CupsToggle Cups = new CupsToggle();
    public static IslandsCommand Islands = new IslandsCommand();
    public static ExactSupportCollisionToggle ExactSupportCollision = new ExactSupportCollisionToggle();

    public static ShallowPartsCommand ShallowParts = new ShallowPartsCommand();
    public static ShowPixelGridCommand ShowPixelGrid = new ShowPixelGridCommand();
    public static LargeCrossSectionToggleCommand LargeCrossSection = new LargeCrossSectionToggleCommand();
    public static PrintabilityCommand Printability = new PrintabilityCommand();

    public static CollisionDetectionToggle CollisionDetection = new CollisionDetectionToggle();
    public static CollisionGroundPlaneTool CollisionGroundPlane = new CollisionGroundPlaneTool();

    public static MoveToHeightTool MoveToHeight = new MoveToHeightTool();

    public static MoveToHeightAction MoveToHeightStep = new MoveToHeightAction();
    public static MoveToHeightCommand HeightAdjust = new MoveToHeightCommand();

    public static FloorAssignmentTool FloorAssignment = new FloorAssignmentTool();
    public static FloorTool Floor = new FloorTool();

    public static OrientToFaceTool OrientToFace = new OrientToFaceTool();
    public static OrientFaceTool OrientFace = new OrientFaceTool();

    public static AlignFacesToPixelGrid AlignFaces = new AlignFacesToPixelGrid();
    public static PixelAlignCommand PixelAlign = new PixelAlignCommand();
    public static SliceAlignCommand SliceAlign = new SliceAlignCommand();
    public static RotateToolCommand RotateTool = new RotateToolCommand();
    public static OrientationTool Orientation = new OrientationTool();

    public static NestingPlugin Nesting = new NestingPlugin();

    public static ScaleTool Scale = new ScaleTool();
    public static MoveAction Move = new MoveAction();
    public static MirrorCommand Mirror = new MirrorCommand();

    public static ArrayTool ArrayCopies = new ArrayTool();
    public static OrientToPlaneCommand OrientToPlane = new OrientToPlaneCommand();

    public static SupportCommand Support = new SupportCommand();

    public static SingleSupportCommand SingleSupport = new SingleSupportCommand();

    public static BasicSupport2 BasicSupport = new BasicSupport2();
    public static LatticeSupportTool LatticeSupport = new LatticeSupportTool();

    public static InternalSupportFeature InternalSupport = new InternalSupportFeature();

    public static SupportBeamTool SupportBeam = new SupportBeamTool();

    public static TreeSupport2 TreeSupport = new TreeSupport2();

    public static InternalTreeSupport InternalTree = new InternalTreeSupport();

    public static VolumeSupportTool VolumeSupport = new VolumeSupportTool();

    public static BasePlateSupport2 BasePlateSupport = new BasePlateSupport2();
    public static ConnectorCommand Connector = new ConnectorCommand();
    public static SupportConnectorTool SupportConnector = new SupportConnectorTool();

    public static DeleteSupportsCommand DeleteSupports = new DeleteSupportsCommand();

    /// <summary>
    /// ObjectDiagram and Startup, like Refresh further down, are left out of every group and are
    /// reachable only through their fields.
    /// </summary>
    public static ObjectDiagramPage ObjectDiagram = new ObjectDiagramPage();

    public static StartupCommand Startup = new StartupCommand();

    public static PlatformClosureTool PlatformClosure = new PlatformClosureTool();

    public static SupportFeetConnectorCommand SupportFeetConnector = new SupportFeetConnectorCommand();

    public static SupportsCommand Supports = new SupportsCommand();

    /// <summary>
    /// The field ShellSupport holds a PlaneSupportCopyCommand, while ShellSupportCopy holds a
    /// ShellSupportCopyCommand. Both appear in the support group, so keep the field names straight
    /// when editing that list.
    /// </summary>
    public static PlaneSupportCopyCommand ShellSupport = new PlaneSupportCopyCommand();

    public static ShellSupportCopyCommand ShellSupportCopy = new ShellSupportCopyCommand();

    public static CrossSupportCommand CrossSupport = new CrossSupportCommand();

    public static EyewearModule Eyewear = new EyewearModule();

    public static SupportRegionTool SupportMarker = new SupportRegionTool();
    public static SupportGroupCommand SupportGroup = new SupportGroupCommand();

    public static LateralSupportCommand LateralSupport = new LateralSupportCommand();

    public static SplitCurvesCommand SplitCurves = new SplitCurvesCommand();
    public static JoinSliceCurvesCommand JoinSliceCurves = new JoinSliceCurvesCommand();
    public static SliceCurveJoinCommand SliceCurveJoin = new SliceCurveJoinCommand();
    public static SliceToMeshCommand SliceToMesh = new SliceToMeshCommand();
    public static CompactSliceCurvesCommand CompactSliceCurves = new CompactSliceCurvesCommand();

    public static SliceCommand Slice = new SliceCommand();
    public static ExternalProgramTool ExternalProgram = new ExternalProgramTool();

    public static HttpUploadTool HttpUpload = new HttpUploadTool();

    public static UdpUploadTool UdpUpload = new UdpUploadTool();
    public static NanoDlpConnection NanoDlp = new NanoDlpConnection();
    public static StlLinkExporter StlLinkExport = new StlLinkExporter();
    public static PrintChecksCommand2 PrintChecks2 = new PrintChecksCommand2();
    public static GenericDeviceConnectorCommand GenericDeviceConnector = new GenericDeviceConnectorCommand();
    public static PrintChecksCommand PrintChecks = new PrintChecksCommand();

    public static HelpDocument HelpContents = new HelpDocument();

    public static HelpCommand3 Help3 = new HelpCommand3();

    public static LicenseHelpCommand LicenseHelp = new LicenseHelpCommand();

    public static LicenseActivationCommand LicenseActivation = new LicenseActivationCommand();

    public static HelpCommand Help = new HelpCommand();

    public static HelpCommand2 Help2 = new HelpCommand2();

    public static Renvatix3DCommand Renvatix3D = new Renvatix3DCommand();

    public static AboutPanel About = new AboutPanel();

    /// <summary>
    /// InfoPanel holds a SprueSingleCommand and is the first item of the last group built in
    /// initcommandsLists.
    /// </summary>
    public static SprueSingleCommand InfoPanel = new SprueSingleCommand();

    public static SettingsPage Settings = new SettingsPage();

    public static StartupPanel StartupScreen = new StartupPanel();

    public static SprueBarTool SprueBar = new SprueBarTool();

    public static SprueStarSettingsCommand SprueStarSettings = new SprueStarSettingsCommand();

    public static SprueRingTool SprueConnection = new SprueRingTool();

    public static CurveCommand Curve = new CurveCommand();

    public static SprueReservoirAction SprueReservoir = new SprueReservoirAction();

    public static JoinDisjointMeshCommand JoinDisjointMesh = new JoinDisjointMeshCommand();

    public static SplitDisjointTool SplitDisjoint = new SplitDisjointTool();

    public static MeshCombineCommand MeshCombine = new MeshCombineCommand();

    public static ConnectSupportsTool ConnectSupports = new ConnectSupportsTool();

    public static AddHoleTool AddHole = new AddHoleTool();

    public static BooleanHoleTool BooleanHole = new BooleanHoleTool();

    public static ShrinkWrapAction ShrinkWrap = new ShrinkWrapAction();

    public static MeshReduceNode MeshReduce = new MeshReduceNode();

    public static HollowCommand Hollow = new HollowCommand();

    public static InfillCommand Infill = new InfillCommand();

    public static MeshRepairTool MeshRepair = new MeshRepairTool();

    public static MeshErrorHelp MeshErrors = new MeshErrorHelp();

    public static ZBleedCorrectionCommand ZBleedCorrection = new ZBleedCorrectionCommand();

    public static PlaneCutCommand PlaneCut = new PlaneCutCommand();

    public static PlanarHoleFillCommand PlanarHoleFill = new PlanarHoleFillCommand();

    public static ExtrudeHolesCommand ExtrudeHoles = new ExtrudeHolesCommand();

    public static RemoveFacesCommand RemoveFaces = new RemoveFacesCommand();

    public static ExtrudeOpenHoles ExtrudeOpen = new ExtrudeOpenHoles();

    public static SmoothCommand Smooth = new SmoothCommand();

    public static TextCommand Text = new TextCommand();

    public static DisplacementTextureCommand DisplacementTexture = new DisplacementTextureCommand();

    /// <summary>
    /// JobOverview holds an ImportSliceCommand and heads the job group built in initcommandsLists.
    /// </summary>
    public static ImportSliceCommand JobOverview = new ImportSliceCommand();

    public static JobSummaryCommand JobSummary = new JobSummaryCommand();

    public static ShowSlicePropertiesCommand ShowSliceProperties = new ShowSlicePropertiesCommand();

    public static ShowJobPropertiesCommand ShowJobProperties = new ShowJobPropertiesCommand();

    public static DiagnoseJob Diagnose = new DiagnoseJob();

    public static ExportJobPlugin ExportJob = new ExportJobPlugin();
    
    public static PartReportCommand PartReport = new PartReportCommand();
    public static ListMachinesCommand ListMachines = new ListMachinesCommand();
    public static MachineListLoader MachineList = new MachineListLoader();
    public static MachineProfileCommand MachineProfile = new MachineProfileCommand();
    public static DeployCommand Deploy = new DeployCommand();
    public static ObjectReportCommand ObjectReport = new ObjectReportCommand();
    public static SettingQueryCommand SettingQuery = new SettingQueryCommand();
    public static SetCommand SetSetting = new SetCommand();
    public static NanoDlpSelectProfileCommand SettingValue = new NanoDlpSelectProfileCommand();
    public static ActivateSupportProfileCommand ActivateSupportProfile = new ActivateSupportProfileCommand();
    public static MachineExportCommand MachineExport = new MachineExportCommand();
    public static ShowSelectedItemCommand ShowSelectedItem = new ShowSelectedItemCommand();
    public static SelectionLogCommand SelectionLog = new SelectionLogCommand();
    public static ShaderNode Shader = new ShaderNode();
    public static LoadMachineCommand LoadMachine = new LoadMachineCommand();
    public static MachineSwitchCommand MachineSwitch = new MachineSwitchCommand();
    public static SaveLastUsedCommand SaveLastUsed = new SaveLastUsedCommand();
    public static MachineUpdateCommand MachineUpdate = new MachineUpdateCommand();
    public static ListCommand ListAll = new ListCommand();
    public static GenericCommand Generic = new GenericCommand();
    public static AxtraErpLauncher AxtraErp = new AxtraErpLauncher();
    public static RefreshCommand Refresh = new RefreshCommand();

    /// <summary>
    /// Stays null until other code assigns it. RaiseCommandChanged checks for null before using it,
    /// so leaving it unset only turns change events off.
    /// </summary>
    public static DocumentBase CommandChangedNotifier = null;

    /// <summary>
    /// Cached groups. Null means not built yet. initcommandsLists sets it to an empty list before
    /// the authorization check, so after an unauthorized build it stays empty instead of null and
    /// is not rebuilt until ResetCache runs.
    /// </summary>
    private static List<ToolbarDefinition> functionsToolbarsLines;

    /// <summary>
    /// Flat cache of the commands that survived filtering, in group order and then in item order.
    /// It is filled at the very end of initcommandsLists, so it never holds a command removed as
    /// unsupported.
    /// </summary>
    private static List<DocumentBase> globalFunctionsCommandsCommandsFlat;

    /// <summary>
    /// Looks up a command by its full title. Adds the pooled suffix only when the name does not
    /// already end with it, so passing "X" and passing "X" plus the suffix both search for the same
    /// title. The match uses string.Equals, which is case-sensitive. Returns the first match in
    /// flat-list order, or null. Calling it builds the caches if they are empty.
    /// </summary>
    public static DocumentBase FindCommandByName(string name)
    {
        if (!name.EndsWith(StringPool.GetString(313782613)))
        {
            name = name + StringPool.GetString(313782613);
        }

        return GetAllCommands().Where(x => x.Title().Equals(name)).FirstOrDefault();
    }

    /// <summary>
    /// Lazy getter. The first call triggers the full build, and later calls return the same cached
    /// list object until ResetCache.
    /// </summary>
    public static List<ToolbarDefinition> GetToolbarGroups()
    {
        if (functionsToolbarsLines == null)
        {
            initcommandsLists();
        }

        return functionsToolbarsLines;
    }

    /// <summary>
    /// Same lazy pattern as GetToolbarGroups. Whichever getter is called first builds both lists
    /// together.
    /// </summary>
    public static List<DocumentBase> GetAllCommands()
    {
        if (globalFunctionsCommandsCommandsFlat == null)
        {
            initcommandsLists();
        }

        return globalFunctionsCommandsCommandsFlat;
    }

    /// <summary>
    /// Drops both caches so the next getter call rebuilds them. The rebuild creates new
    /// ToolbarDefinition objects but reuses the static command instances, and it runs IsSupported
    /// and the printable rules again. Call this after anything those checks depend on changes, such
    /// as authorization or UiTheme's pending lists.
    /// </summary>
    public static void ResetCache()
    {
        functionsToolbarsLines = null; globalFunctionsCommandsCommandsFlat = null;
    }

    /// <summary>
    /// Builds both caches. Each group is filled, then all groups are filtered, then the flat list
    /// is produced; that order keeps unsupported commands out of the flat list. Only the getters
    /// call this, and only when their cache is null.
    /// </summary>
    private static void initcommandsLists()
    {
        // Both lists are assigned before the authorization check. That way an unauthorized session
        // leaves them empty but non-null, and the getters do not retry on every call.
        functionsToolbarsLines = new List<ToolbarDefinition>();
        globalFunctionsCommandsCommandsFlat = new List<DocumentBase>();

        // Without an authorized session no groups are built. The empty lists stay cached until
        // ResetCache.
        if (!AppBootstrap.GetAppSession().IsAuthorized())
        {
            return;
        }

        ToolbarDefinition tempFunctionToolbarLine = new ToolbarDefinition(StringPool.GetString(313782801), true, true, false, true);
        ToolbarDefinition tempFunctionToolbarLine2 = new ToolbarDefinition(StringPool.GetString(313782788), true, true, true, true);
        ToolbarDefinition tempFunctionToolbarLine3 = new ToolbarDefinition(StringPool.GetString(313783035), true, true, true, true);
        ToolbarDefinition tempFunctionToolbarLine4 = new ToolbarDefinition(StringPool.GetString(313783022), true, true, true, true);
        ToolbarDefinition tempFunctionToolbarLine5 = new ToolbarDefinition(StringPool.GetString(313783013), true, true, true, true);
        ToolbarDefinition tempFunctionToolbarLine6 = new ToolbarDefinition(StringPool.GetString(313783000), true, true, true, true);
        ToolbarDefinition tempFunctionToolbarLine7 = new ToolbarDefinition(StringPool.GetString(313782987), true, true, true, true);
        ToolbarDefinition tempFunctionToolbarLine8 = new ToolbarDefinition(StringPool.GetString(313782969), true, true, true, true);
        ToolbarDefinition tempFunctionToolbarLine9 = new ToolbarDefinition(StringPool.GetString(313782957), true, false, true, true);
        ToolbarDefinition tempFunctionToolbarLine10 = new ToolbarDefinition(StringPool.GetString(313782941), true, false, false, true);
        new ToolbarDefinition(StringPool.GetString(313782928), true, true, true, false);

        // The group built with all four flags false still goes into functionsToolbarsLines. Its
        // commands therefore pass through filtering and appear in GetAllCommands and
        // FindCommandByName like any other group's.
        ToolbarDefinition tempFunctionToolbarLineHidden = new ToolbarDefinition(StringPool.GetString(313782919), false, false, false, false);

        ToolbarDefinition tempFunctionToolbarLineSprue = new ToolbarDefinition(StringPool.GetString(313783161), true, false, true, false);

        // Report, machine and setting commands go into the all-false group. Because it is added
        // first, its commands come first in the flat list.
        tempFunctionToolbarLineHidden.GetSubItems().AddRange(new List<DocumentBase>() {


	  ToolbarCommands.PartReport,
	  ToolbarCommands.ObjectReport,
	  ToolbarCommands.ListMachines,
	  ToolbarCommands.MachineList,
	  ToolbarCommands.MachineProfile,
	  ToolbarCommands.Deploy,

	  ToolbarCommands.SettingQuery,
	  ToolbarCommands.SetSetting,
	  ToolbarCommands.SettingValue,
	  ToolbarCommands.ActivateSupportProfile,
	  ToolbarCommands.MachineExport,
	  ToolbarCommands.ShowSelectedItem,

	  ToolbarCommands.SelectionLog,
	  ToolbarCommands.Shader,
	  ToolbarCommands.LoadMachine,
	  ToolbarCommands.MachineSwitch,
	  ToolbarCommands.SaveLastUsed,
	  ToolbarCommands.MachineUpdate,
	  ToolbarCommands.ListAll,

	});

        // The order of these Add calls sets the group order, and with it the flat-list order: the
        // all-false group first, then the ten numbered groups, then the last group.
        // FindCommandByName returns the first title match, so if two commands share a title, the
        // one in the earlier group wins.
        functionsToolbarsLines.Add(tempFunctionToolbarLineHidden);


        // The first numbered group holds the file, import, export, save, configuration and exit
        // commands. AxtraErp and Generic are placed among them at the positions shown.
        tempFunctionToolbarLine.GetSubItems().AddRange(new List<DocumentBase>() {

	  ToolbarCommands.NewFile,
	  ToolbarCommands.OpenFile,
	  ToolbarCommands.Import,
	  ToolbarCommands.Import2,
	  ToolbarCommands.ArrangeTool,
	  ToolbarCommands.AxtraErp,
	  ToolbarCommands.RecentFiles,
	  ToolbarCommands.ReplaceFile,
	  ToolbarCommands.ImportMagicsThinSupports,
	  ToolbarCommands.Batch,
	  ToolbarCommands.ExportSelected,
	  ToolbarCommands.ExportProgram,
	  ToolbarCommands.Save,
	  ToolbarCommands.SaveAs,
	  ToolbarCommands.Generic,
	  ToolbarCommands.TopViewExport,
	  ToolbarCommands.Configuration,
	  ToolbarCommands.ImportConfig,
	  ToolbarCommands.ExportConfiguration,
	  ToolbarCommands.ResetConfiguration,
	  ToolbarCommands.Exit,

	});

        functionsToolbarsLines.Add(tempFunctionToolbarLine);

        // Editing and selection commands. The list order is also the order these items take in the
        // flat list.
        tempFunctionToolbarLine2.GetSubItems().AddRange(new List<DocumentBase>() {

	  ToolbarCommands.Undo,
	  ToolbarCommands.Redo,
	  ToolbarCommands.Copy,
	  ToolbarCommands.Paste,
	  ToolbarCommands.PasteLinkedCopies,
	  ToolbarCommands.DeleteSelection,
	  ToolbarCommands.DeleteSupport,
	  ToolbarCommands.DeleteDirectPart,
	  ToolbarCommands.SelectAll,
	  ToolbarCommands.DeselectAll,
	  ToolbarCommands.PartInfo,
	  ToolbarCommands.NamedPart,
	  ToolbarCommands.Focus,
	  ToolbarCommands.SupportEdit,
	});

        functionsToolbarsLines.Add(tempFunctionToolbarLine2);

        // View, display and overlay toggles. This is the largest group, with thirty entries before
        // filtering.
        tempFunctionToolbarLine3.GetSubItems().AddRange(new List<DocumentBase>() {

	  ToolbarCommands.DefaultView,
	  ToolbarCommands.IsometricView,
	  ToolbarCommands.LeftView,
	  ToolbarCommands.SwitchView,
	  ToolbarCommands.TopView,
	  ToolbarCommands.BottomView,
	  ToolbarCommands.FrontView,
	  ToolbarCommands.PerspectiveView,
	  ToolbarCommands.ShadedView,
	  ToolbarCommands.WireframeView,
	  ToolbarCommands.AlternateViewMode,
	  ToolbarCommands.TransparentView,
	  ToolbarCommands.PointMode,
	  ToolbarCommands.SupportView,
	  ToolbarCommands.ViewMode,
	  ToolbarCommands.GridSnap,
	  ToolbarCommands.CrossSection,
	  ToolbarCommands.LiveSupport,
	  ToolbarCommands.CriticalArea,
	  ToolbarCommands.ZMinima,
	  ToolbarCommands.Cups,
	  ToolbarCommands.Islands,
	  ToolbarCommands.LargeCrossSection,
	  ToolbarCommands.ExactSupportCollision,
	  ToolbarCommands.ShallowParts,
	  ToolbarCommands.ShowPixelGrid,
	  ToolbarCommands.PixelSnap,
	  ToolbarCommands.Printability,
	  ToolbarCommands.CollisionDetection,
	  ToolbarCommands.CollisionGroundPlane,

	});

        functionsToolbarsLines.Add(tempFunctionToolbarLine3);

        // Placement, orientation, alignment and transform commands. Nesting comes last in this
        // group.
        tempFunctionToolbarLine4.GetSubItems().AddRange(new List<DocumentBase>() {

	  ToolbarCommands.MoveToHeight,
	  ToolbarCommands.HeightAdjust,
	  ToolbarCommands.MoveToHeightStep,
	  ToolbarCommands.FloorAssignment,
	  ToolbarCommands.Floor,
	  ToolbarCommands.OrientToFace,
	  ToolbarCommands.OrientFace,
	  ToolbarCommands.OrientToPlane,

	  ToolbarCommands.AlignFaces,
	  ToolbarCommands.PixelAlign,
	  ToolbarCommands.SliceAlign,
	  ToolbarCommands.Orientation,
	  ToolbarCommands.RotateTool,
	  ToolbarCommands.Move,
	  ToolbarCommands.Mirror,
	  ToolbarCommands.Scale,
	  ToolbarCommands.ArrayCopies,
	  ToolbarCommands.Nesting,

	});

        functionsToolbarsLines.Add(tempFunctionToolbarLine4);

        // Mesh editing, repair and surface commands.
        tempFunctionToolbarLine5.GetSubItems().AddRange(new List<DocumentBase>() {


	  ToolbarCommands.JoinDisjointMesh,
	  ToolbarCommands.SplitDisjoint,
	  ToolbarCommands.ConnectSupports,
	  ToolbarCommands.MeshCombine,
	  ToolbarCommands.AddHole,
	  ToolbarCommands.BooleanHole,
	  ToolbarCommands.ShrinkWrap,
	  ToolbarCommands.MeshReduce,
	  ToolbarCommands.Hollow,

	  ToolbarCommands.Infill,
	  ToolbarCommands.ZBleedCorrection,

	  ToolbarCommands.MeshRepair,
	  ToolbarCommands.MeshErrors,
	  ToolbarCommands.PlaneCut,
	  ToolbarCommands.PlanarHoleFill,
	  ToolbarCommands.Smooth,
	  ToolbarCommands.RemoveFaces,
	  ToolbarCommands.ExtrudeOpen,
	  ToolbarCommands.ExtrudeHoles,
	  ToolbarCommands.Text,
	  ToolbarCommands.DisplacementTexture,



	});

        functionsToolbarsLines.Add(tempFunctionToolbarLine5);

        // Support creation and support editing commands. Note that ShellSupportCopy is listed
        // before ShellSupport.
        tempFunctionToolbarLine6.GetSubItems().AddRange(new List<DocumentBase>() {

	  ToolbarCommands.Support,
	  ToolbarCommands.Supports,
	  ToolbarCommands.ShellSupportCopy,
	  ToolbarCommands.ShellSupport,
	  ToolbarCommands.SingleSupport,
	  ToolbarCommands.BasicSupport,
	  ToolbarCommands.CrossSupport,
	  ToolbarCommands.LatticeSupport,
	  ToolbarCommands.InternalSupport,
	  ToolbarCommands.SupportBeam,
	  ToolbarCommands.TreeSupport,
	  ToolbarCommands.InternalTree,
	  ToolbarCommands.VolumeSupport,
	  ToolbarCommands.LateralSupport,
	  ToolbarCommands.BasePlateSupport,
	  ToolbarCommands.Connector,
	  ToolbarCommands.SupportFeetConnector,
	  ToolbarCommands.PlatformClosure,
	  ToolbarCommands.SupportConnector,
	  ToolbarCommands.SupportGroup,
	  ToolbarCommands.SupportMarker,
	  ToolbarCommands.DeleteSupports,
	  ToolbarCommands.Eyewear

	});

        functionsToolbarsLines.Add(tempFunctionToolbarLine6);

        // The slice-curve group holds five commands.
        tempFunctionToolbarLine7.GetSubItems().AddRange(new List<DocumentBase>() {
	  ToolbarCommands.SplitCurves,
	  ToolbarCommands.JoinSliceCurves,
	  ToolbarCommands.SliceCurveJoin,
	  ToolbarCommands.SliceToMesh,
	  ToolbarCommands.CompactSliceCurves,
	});

        functionsToolbarsLines.Add(tempFunctionToolbarLine7);

        // Checking, slicing and upload commands. PrintChecks2 comes before PrintChecks here.
        tempFunctionToolbarLine8.GetSubItems().AddRange(new List<DocumentBase>() {


	  ToolbarCommands.PrintChecks2,
	  ToolbarCommands.Slice,
	  ToolbarCommands.HttpUpload,
	  ToolbarCommands.NanoDlp,
	  ToolbarCommands.GenericDeviceConnector,
	  ToolbarCommands.PrintChecks,
	  ToolbarCommands.ExternalProgram,
	  ToolbarCommands.StlLinkExport,
	  ToolbarCommands.UdpUpload,
	});

        functionsToolbarsLines.Add(tempFunctionToolbarLine8);

        // The job group is built with its second flag false, unlike groups two through eight.
        tempFunctionToolbarLine9.GetSubItems().AddRange(new List<DocumentBase>() {


	  ToolbarCommands.JobOverview,
	  ToolbarCommands.JobSummary,
	  ToolbarCommands.ShowSliceProperties,
	  ToolbarCommands.ShowJobProperties,
	  ToolbarCommands.Diagnose,
	  ToolbarCommands.ExportJob,
	});

        functionsToolbarsLines.Add(tempFunctionToolbarLine9);

        // Help, license and about commands.
        tempFunctionToolbarLine10.GetSubItems().AddRange(new List<DocumentBase>() {


	  ToolbarCommands.HelpContents,
	  ToolbarCommands.Help3,
	  ToolbarCommands.LicenseActivation,
	  ToolbarCommands.Help,
	  ToolbarCommands.LicenseHelp,
	  ToolbarCommands.Renvatix3D,
	  ToolbarCommands.Help2,
	  ToolbarCommands.About,
	});

        functionsToolbarsLines.Add(tempFunctionToolbarLine10);

        // The last group is built with flags (true, false, true, false) and is added after the
        // help group.
        tempFunctionToolbarLineSprue.GetSubItems().AddRange(new List<DocumentBase>() {
	  ToolbarCommands.InfoPanel,
	  ToolbarCommands.Settings,
	  ToolbarCommands.StartupScreen,
	  ToolbarCommands.SprueBar,
	  ToolbarCommands.SprueStarSettings,
	  ToolbarCommands.SprueConnection,
	  ToolbarCommands.Curve,
	  ToolbarCommands.SprueReservoir,
	});

        functionsToolbarsLines.Add(tempFunctionToolbarLineSprue);

        // Filtering runs after all groups are added and before flattening. It changes the groups'
        // item lists in place and returns the same list object.
        functionsToolbarsLines = assureTheCommandsToolbars(functionsToolbarsLines);

        // Flattens the filtered groups. The same command object can appear more than once only if
        // it was listed in more than one group.
        foreach (ToolbarDefinition toolbar in functionsToolbarsLines)
        {
            foreach (DocumentBase global3Dcommand in toolbar.GetSubItems())
            {
                globalFunctionsCommandsCommandsFlat.Add(global3Dcommand);
            }
        }
    }

    /// <summary>
    /// Sets each command's printable flag and removes unsupported commands from their group. The
    /// removal only takes effect because GetSubItems is used here as the group's own editable list.
    /// The UiTheme checks run after the removal pass, so they only ever see supported commands.
    /// </summary>
    private static List<ToolbarDefinition> assureTheCommandsToolbars(List<ToolbarDefinition> toolbars)
    {
        // The index is reset for each group at the start of the loop.
        int i = 0;

        foreach (ToolbarDefinition toolBar in toolbars)
        {
            var toolBarFunctions = toolBar.GetSubItems();

            // Walks from the last item back to the first so that RemoveAt never shifts an item
            // that has not been visited yet. Example: for [A, B, C] with B unsupported, i=2 keeps
            // C, i=1 removes B leaving [A, C], and i=0 keeps A. A forward loop would skip the item
            // after each removal.
            i = toolBarFunctions.Count - 1;

            while (i >= 0)
            {
                var thisFunctionCommand = toolBarFunctions[i];

                // First pass: every remaining command starts out printable. The UiTheme rules
                // below may then switch some of them off.
                if (thisFunctionCommand.IsSupported())
                {
                    thisFunctionCommand.SetPrintable(true);
                }
                else
                {
                    toolBarFunctions.RemoveAt(i);
                }

                i = i - 1;
            }
        }

        // When pendingMessages has any entries, it works as an allow-list: a command stays
        // printable only if its title is in it. Example: with the list {"T1"}, a command titled
        // "T1" stays printable and "T2" becomes non-printable. In this case pendingWarnings is not
        // consulted at all.
        if (UiTheme.pendingMessages.Count > 0)
        {
            foreach (ToolbarDefinition toolBar in toolbars)
            {
                foreach (var functionCommand in toolBar.GetSubItems())
                {
                    functionCommand.SetPrintable((UiTheme.pendingMessages.Contains(functionCommand.Title())) && functionCommand.IsSupported());
                }
            }
        }
        else if (UiTheme.pendingWarnings.Count > 0)
        {
            foreach (ToolbarDefinition toolBar in toolbars)
            {
                foreach (var functionCommand in toolBar.GetSubItems())
                {
                    if (UiTheme.pendingWarnings.Contains(functionCommand.Title()))
                    {
                        functionCommand.SetPrintable(false);
                    }
                }
            }
        }

        return toolbars;
    }

    /// <summary>
    /// Seeds and repairs the toolbars saved in FSettings. The caches must be buildable before this
    /// runs. AddNewlyAddedCommands does nothing until this method has marked ToolBarIsSetup.
    /// </summary>
    public static void InitializeToolBars(FSettings settings)
    {
        // Seeding happens only once. Once ToolBarIsSetup is true, an empty ToolBars list is left
        // empty, so toolbars the user has deleted are not recreated.
        if (settings.ToolBars.Count == 0 && !settings.ToolBarIsSetup)
        {
            settings.ToolBarIsSetup = true;

            // Only groups shown in the toolbar or the menu are turned into saved toolbars, in the
            // cached group order, each through BuildToolbar.
            settings.ToolBars = GetToolbarGroups().Where(ui => ui.IsShownInToolbar() || ui.IsShownInMenu()).Select(fui => fui.BuildToolbar()).ToList();

            // An extra toolbar is appended after the group toolbars. It is built from a pooled
            // title, cannot be deleted, and takes its command ids from a copy of
            // UiTheme.resourceKeys made at this moment.
            FToolbar addInToolBar = new FToolbar(StringPool.GetString(313783146)) { DeleteAble = false, CommandsIds = UiTheme.resourceKeys.ToList() };

            settings.ToolBars.Add(addInToolBar);
        }

        if (settings.ToolBars.Count > 0)
        {
            foreach (FToolbar toolBar in settings.ToolBars)
            {
                // Shortcut labels are rebuilt for a toolbar when they are missing or when their
                // count differs from its command ids. A toolbar whose counts already match keeps
                // its existing labels.
                if (toolBar.FShortCuts == null || toolBar.FShortCuts.Count != toolBar.CommandsIds.Count)
                {
                    toolBar.FShortCuts = new List<string>();

                    foreach (var cmdUiD in toolBar.CommandsIds)
                    {
                        // Ids are matched against command titles with ==. Only commands in the
                        // filtered flat list can match, so ungrouped or unsupported commands
                        // contribute no label.
                        var nc = GetAllCommands().Where(x => x.Title() == cmdUiD).FirstOrDefault();

                        if (nc is not null)
                        {
                            // Each label is the command's Key() value turned into display text by
                            // KeyExtensions.ToDisplayString.
                            toolBar.FShortCuts.Add(KeyExtensions.ToDisplayString(nc.Key()));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Offers the user commands that are newer than the saved settings. It returns early when the
    /// app setting turns the check off, when the pendingMessages allow-list is active, when there
    /// are no saved toolbars, or when the toolbars were never set up.
    /// </summary>
    public static void AddNewlyAddedCommands(FSettings settings)
    {
        if (!PrintSession.GetAppSettings().CheckForNewlyAddedCommands)
        {
            return;
        }

        if (UiTheme.pendingMessages.Count > 0)
        {
            return;
        }

        if (settings.ToolBars.Count == 0)
        {
            return;
        }

        if (!settings.ToolBarIsSetup)
        {
            return;
        }

        List<CommandItemBase> extraCommandsToBeAvailable = new List<CommandItemBase>();

        foreach (ToolbarDefinition ui in GetToolbarGroups())
        {
            if (!ui.IsActive)
            {
                continue;
            }

            foreach (DocumentBase cmd in ui.GetSubItems())
            {
                // A command is offered only if its DefaultHeight is greater than settings.Version,
                // it is printable, it is not selected and it is supported, and only from active
                // groups. Example: with Version 5, a command with DefaultHeight 6 qualifies and
                // one with 5 does not.
                if (cmd.DefaultHeight > settings.Version && cmd.Printable() && !cmd.Selected && cmd.IsSupported())
                {
                    extraCommandsToBeAvailable.Add(cmd);
                }
            }
        }

        // When nothing qualifies, no page is created, so the user sees nothing.
        if (extraCommandsToBeAvailable.Count == 0)
        {
            return;
        }

        // The page receives a resource entry made from a pooled title, the list of candidates and
        // the settings object. RefreshHost then updates it.
        ToolbarItemsPage addRTC = new ToolbarItemsPage(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313783133), true), extraCommandsToBeAvailable, settings);

        addRTC.RefreshHost();
    }

    /// <summary>
    /// Raises Changed on the registered notifier only when one is set and it reports itself as
    /// modified. Each call passes a fresh EventArgs.
    /// </summary>
    public static void RaiseCommandChanged()
    {
        if (CommandChangedNotifier != null && CommandChangedNotifier.IsModified())
        {
            CommandChangedNotifier.RaiseChanged(new EventArgs());
        }
    }
}

/// <summary>
/// Exposes a count, a width and a height as configuration entries under the localized key
/// "PrintJob". The values are fixed when the object is constructed and cannot be changed
/// afterwards.
/// </summary>
[LocalizedText("PrintJob")]
internal sealed class PrintJobOptions : IVariableProvider
{
    private int count;
    private float height;
    private float width;
    public PrintJobOptions(int count, float width, float height)
    {
        this.count = count;
        
        this.width = width;
        
        this.height = height;
    }
    /// <summary>
    /// Builds a new list on every call, so callers may change it without affecting later calls. The
    /// order is count, height, width, which differs from the constructor's count, width, height
    /// order.
    /// </summary>
    public List<ConfigEntry> GetVariables()
    {
        List<ConfigEntry> options = new List<ConfigEntry>();
        // The count is wrapped as a QuantityItem, while both float values use ScalarParameter2.
        // Each entry's label comes from its own pooled string.
        options.Add(new QuantityItem(StringPool.GetString(313644337), count));
        options.Add(new ScalarParameter2(StringPool.GetString(313644318), height));
        options.Add(new ScalarParameter2(StringPool.GetString(313644305), width));
        return options;
    }
}

/// <summary>
/// Draws a dot and a crosshair that share the point (0.5, 0.5) and the size 0.9.
/// </summary>
internal sealed class PointCircleDrawing : GlyphRenderer
{
    protected override void Initialize()
    {
        // The dot's fill is the theme fill color shifted by 30 per channel through
        // SkiaHelpers.OffsetChannels, which sets it apart from the plain fill used by
        // OrangeArcDrawing.
        DrawDot(new SkiaSharp.SKPoint(0.5f, 0.5f), 0.9f, SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30), false);
        // The crosshair is drawn after the dot and uses the renderer's foreground color.
        DrawCrosshair(new SkiaSharp.SKPoint(0.5f, 0.5f), 0.9f, ForegroundColor());
    }
}

/// <summary>
/// Draws a dot in the plain theme fill color, then an orange arc over the same area.
/// </summary>
internal sealed class OrangeArcDrawing : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawDot(new SkiaSharp.SKPoint(0.5f, 0.5f), 0.8f, UiTheme.GetFillColor(), false);
        // The arc uses SkiaSharp's fixed orange instead of a UiTheme color, so it keeps the same
        // color whatever the theme's colors are. It is drawn after the dot.
        DrawArc(SkiaSharp.SKColors.Orange, 0.1f, 0.3f, 0.8f, 0.4f, 0, 180, false, 1);
    }
}

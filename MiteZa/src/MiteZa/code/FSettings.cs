using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using MiteZa.fsettings;
using MiteZa.fsettings.workflow;
using MiteZa.objects;
using SkiaSharp;

namespace MiteZa.code
{
    /// <summary>
    /// The application settings: the machines with their profiles, toolbars, workflows, recent
    /// files, the import and export options, the view and analysis switches and the colours.
    /// SettingsManager stores it as XML. A value that is missing from a stored file keeps the
    /// default given here; colours are stored as #aarrggbb text.
    /// </summary>
    [Serializable]
    public sealed class FSettings
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor. It runs the property
        /// initializers below, so every value starts at its default before the stored file
        /// overwrites the elements it holds.
        /// </summary>
        public FSettings()
        {
        }

        public int Version { get; set; }
        /// <summary>
        /// Only six flags start true: HighLightOnMouseOver, UseShader, CPUSlicingMultiThreaded,
        /// DrawGrid, DrawAxis and DrawBuildBoxArea. Every other bool starts false.
        /// </summary>
        public bool AcceptedEULA { get; set; }
        public bool ShownLanguageSelectionFirstTime { get; set; }
        [FEnum("fculture", null, FGro.General, FPanel.InterfaceLanguage, typeof(FCulture))]
        public FCulture fculture { get; set; } = FCulture.en_GB;
        /// <summary>
        /// The element is named after the property. Renaming Machines2 makes stored machines load
        /// as the empty default list.
        /// </summary>
        public List<Machine> Machines2 { get; set; } = new List<Machine>();
        /// <summary>
        /// Null means nothing has been recorded. FillMissing leaves both of these Guid? values
        /// null.
        /// </summary>
        public Guid? LastUsedMachine { get; set; }
        public Guid? LastUsedMachinePrintProfile { get; set; }
        [FBool("SelectLastUsedMachineOnStartUp", null, FGro.General, FPanel.StartUp)]
        public bool SelectLastUsedMachineOnStartUp { get; set; }
        [FBool("ChooseMachineOnStartup", null, FGro.General, FPanel.StartUp)]
        public bool ChooseMachineOnStartup { get; set; }
        [FBool("CheckForUpdates", null, FGro.General, FPanel.StartUp)]
        public bool CheckForUpdates { get; set; }
        public List<FToolbar> ToolBars { get; set; } = new List<FToolbar>();
        public bool ToolBarIsSetup { get; set; }
        public bool CheckForNewlyAddedCommands { get; set; }
        [FBool("ToolBarOnLeft", null, FGro.General, FPanel.Layout)]
        public bool ToolBarOnLeft { get; set; }
        [FBool("ToolPanelsOnLeft", null, FGro.General, FPanel.Layout)]
        public bool ToolPanelsOnLeft { get; set; }
        [FBool("ViewToolsInBottom3dView", null, FGro.General, FPanel.Layout)]
        public bool ViewToolsInBottom3dView { get; set; }
        [FBool("HideMachineAndPartListWhenEnteringTool", null, FGro.General, FPanel.Layout)]
        public bool HideMachineAndPartListWhenEnteringTool { get; set; }
        [FFloat("IconSize", null, FGro.General, FPanel.Layout, 0, 8, 40, 1, null)]
        public int IconSize { get; set; } = IconCache.GetDefaultIconSize();
        [FBool("DarkTheme", null, FGro.General, FPanel.Layout)]
        public bool DarkTheme { get; set; }
        public List<FSettingsKeyValue> UISerialization { get; set; } = new List<FSettingsKeyValue>();
        public List<FWorkFlow> WorkFlows { get; set; } = new List<FWorkFlow>();
        public List<string> RecentFiles { get; set; } = new List<string>();
        public int OpenDialogFilterIndex { get; set; } = 1;
        public int SaveDialogFilterIndex { get; set; } = 1;
        /// <summary>
        /// The folder strings start empty rather than null, and FillMissing brings them back to
        /// empty after a load, so readers need not test for null.
        /// </summary>
        public string LastUsedSliceFolder { get; set; } = string.Empty;
        public string DefaultSliceFolder { get; set; } = string.Empty;
        [FBool("AutoSave", null, FGro.Backup, FPanel.AutoSave)]
        public bool AutoSave { get; set; }
        /// <summary>
        /// Not range-checked in this class, so a stored number is kept exactly as read.
        /// </summary>
        public int AutoSaveEveryMinutes { get; set; } = 10;
        [FString("AutoSaveFolder", null, FGro.Backup, FPanel.AutoSave)]
        public string AutoSaveFolder { get; set; } = string.Empty;
        [FBool("SettingsFileBackups", null, FGro.Backup, FPanel.SettingsBackup)]
        public bool SettingsFileBackups { get; set; }
        [FEnum("SettingsBackupPeriod", null, FGro.Backup, FPanel.SettingsBackup, typeof(FPeriod))]
        public FPeriod SettingsBackupPeriod { get; set; }
        public int SettingsBackupMaxFilesToKeep { get; set; } = 10;
        [FString("SettingsBackFolder", null, FGro.Backup, FPanel.SettingsBackup)]
        public string SettingsBackFolder { get; set; } = string.Empty;
        public int NumericInputDecimals { get; set; }
        public bool NumericInputDecimalsOverride { get; set; }
        public bool AllowMouseWheelScrollsOnNumericInputAndSelectionBoxes { get; set; }
        [FFloat("ToolTipDelayMs", null, FGro.Platform, FPanel.Tooltips, 0, 50, 1000, 1, null)]
        public int ToolTipDelayMs { get; set; }
        [FFloat("ToolTipShowTimeMs", null, FGro.Platform, FPanel.Tooltips, 0, 1000, 30000, 1, null)]
        public int ToolTipShowTimeMs { get; set; }
        [FBool("ContextMenuEnabled", null, FGro.Interaction, FPanel.RightClickMenu)]
        public bool ContextMenuEnabled { get; set; }
        public int ContextMenuRightClickSpeedMs { get; set; } = 300;
        [FBool("RightClickLastCommand", null, FGro.Interaction, FPanel.LastCommand)]
        public bool RightClickLastCommand { get; set; }
        public bool HighLightOnMouseOver { get; set; } = true;
        public bool DragPartXYOnMouseDown { get; set; }
        [FBool("GumballDisplayValues", null, FGro.Interaction, FPanel.ObjectManipulator)]
        public bool GumballDisplayValues { get; set; }
        [FBool("LimitDragToBuildPlatform", null, FGro.Interaction, FPanel.ObjectManipulator)]
        public bool LimitDragToBuildPlatform { get; set; }
        [FBool("LimitRotationToBuildPlatform", null, FGro.Interaction, FPanel.ObjectManipulator)]
        public bool LimitRotationToBuildPlatform { get; set; }
        [FBool("SnapPartsToPlatformOnXYRotation", null, FGro.Interaction, FPanel.ObjectManipulator)]
        public bool SnapPartsToPlatformOnXYRotation { get; set; }
        public float SnapPartsToHeightValue { get; set; }
        [FBool("GridSnap", null, FGro.Interaction, FPanel.ObjectManipulator)]
        public bool GridSnap { get; set; }
        public float GridSnapDistance { get; set; } = 1f;
        public float GridSnapAngle { get; set; } = 15f;
        [FBool("PixelSnap", null, FGro.Interaction, FPanel.ObjectManipulator)]
        public bool PixelSnap { get; set; }
        public float Mouse3DSpeed { get; set; } = 1f;
        [FBool("Mouse3DCameraMode", null, FGro.Interaction, FPanel.Mouse3D)]
        public bool Mouse3DCameraMode { get; set; }
        [FBool("Mouse3DLockHorizon", null, FGro.Interaction, FPanel.Mouse3D)]
        public bool Mouse3DLockHorizon { get; set; }
        /// <summary>
        /// FillMissing does not cover these two strings, so a null read from the file stays null.
        /// </summary>
        public string lpClassName { get; set; } = string.Empty;
        public string lpWindowName { get; set; } = string.Empty;
        [FEnum("NavigatorType", null, FGro.Interaction, FPanel.Navigator, typeof(NavigatorType))]
        public NavigatorType NavigatorType { get; set; } = NavigatorType.ViewCube;
        [FBool("SliceTrackBarDouble", null, FGro.Interaction, FPanel.SliceTrackBar)]
        public bool SliceTrackBarDouble { get; set; }
        [FBool("UseShader", null, FGro.Graphics, FPanel.Graphics)]
        public bool UseShader { get; set; } = true;
        [FEnum("AntiAliasingInterface", null, FGro.Graphics, FPanel.Graphics, typeof(AntiAliasing))]
        public AntiAliasing AntiAliasingInterface { get; set; } = AntiAliasing.four;
        [FBool("LogOpenGLErrors", null, FGro.Graphics, FPanel.Graphics)]
        public bool LogOpenGLErrors { get; set; }
        public int MeshDetail { get; set; }
        [FBool("CPUSlicingMultiThreaded", null, FGro.Slicing, FPanel.CPUSlicing)]
        public bool CPUSlicingMultiThreaded { get; set; } = true;
        [FBool("UseMaximumNumberOfCores", null, FGro.Slicing, FPanel.CPUSlicing)]
        public bool UseMaximumNumberOfCores { get; set; }
        /// <summary>
        /// The property shares its name with its type. C# resolves the name by context, so
        /// SliceMemoryCleanUp.Default here is the enum member. NavigatorType, SliceDiskCacheMode
        /// and CurveOffsetType follow the same pattern.
        /// </summary>
        public SliceMemoryCleanUp SliceMemoryCleanUp { get; set; } = SliceMemoryCleanUp.Default;
        public SliceDiskCacheMode SliceDiskCacheMode { get; set; }
        public bool ForceDirectWriteToDisk { get; set; }
        public bool SliceLog { get; set; }
        [FEnum("SliceClipping", null, FGro.Slicing, FPanel.SliceClipping, typeof(SliceClippingOption))]
        public SliceClippingOption SliceClipping { get; set; }
        public float SliceClippingExtraOffset { get; set; }
        [FEnum("CurveOffsetType", null, FGro.Slicing, FPanel.CurveClipping, typeof(CurveOffsetType))]
        public CurveOffsetType CurveOffsetType { get; set; }
        [FFloat("CurveOffsetMiterLimit", null, FGro.Slicing, FPanel.CurveClipping, 1, 1, 25, 0.1, null)]
        public float CurveOffsetMiterLimit { get; set; } = 2f;
        public float CurveOffsetUnionAccuracy { get; set; } = 1f;
        public FUnionSupportCurveOperation SupportUnionType { get; set; }
        public bool WarnForBrokenModelsBeforeSlicing { get; set; }
        [FBool("WarnForBrokenModelsOnPlatform", null, FGro.Platform, FPanel.PlatformWarnings)]
        public bool WarnForBrokenModelsOnPlatform { get; set; }
        [FBool("WarnForLargeFile", null, FGro.Import, FPanel.ImportOptions)]
        public bool WarnForLargeFile { get; set; }
        /// <summary>
        /// The XML element carries the property name as spelled here. Changing the spelling stops
        /// stored values from loading, and the default false is used instead.
        /// </summary>
        [FBool("WarningPartBelowBuidPlatform", null, FGro.Platform, FPanel.PlatformWarnings)]
        public bool WarningPartBelowBuidPlatform { get; set; }
        [FBool("WarningPartOutsideXYPlatform", null, FGro.Platform, FPanel.PlatformWarnings)]
        public bool WarningPartOutsideXYPlatform { get; set; }
        [FBool("DrawOutsideBuildTableWarning", null, FGro.Platform, FPanel.PlatformWarnings)]
        public bool DrawOutsideBuildTableWarning { get; set; }
        [FEnum("ImportPlacement", null, FGro.Import, FPanel.ImportOptions, typeof(ImportPartPlacement))]
        public ImportPartPlacement ImportPlacement { get; set; }
        [FBool("ScaleOnImport", null, FGro.Import, FPanel.ImportOptions)]
        public bool ScaleOnImport { get; set; }
        [FBool("AutoScaleOnImport", null, FGro.Import, FPanel.ImportOptions)]
        public bool AutoScaleOnImport { get; set; }
        [FBool("SelectImportedObject", null, FGro.Import, FPanel.ImportOptions)]
        public bool SelectImportedObject { get; set; }
        [FBool("ImportMeshReCalculateNormals", null, FGro.Import, FPanel.ImportOptions)]
        public bool ImportMeshReCalculateNormals { get; set; }
        [FFloat("VertexIndexingTolerance", null, FGro.Import, FPanel.ImportOptions, 3, 0, 0.1, 0.001, "mm")]
        public float VertexIndexingTolerance { get; set; }
        /// <summary>
        /// Option groups are created with the instance and recreated by FillMissing when the file
        /// sets them to null, so readers can use them without a null test.
        /// </summary>
        public FImportSlcSettings ImportSlcSettings { get; set; } = new FImportSlcSettings();
        public FImportCliSettings ImportCliSettings { get; set; } = new FImportCliSettings();
        public FImportSvgSettings ImportSvgSettings { get; set; } = new FImportSvgSettings();
        public FImportPlySettings ImportPlySettings { get; set; } = new FImportPlySettings();
        public FImportSupportSettings ImportSupportSettings { get; set; } = new FImportSupportSettings();
        public FExportStlSettings ExportStlSettings { get; set; } = new FExportStlSettings();
        public FExportSlcSettings ExportSlcSettings { get; set; } = new FExportSlcSettings();
        public FExportCliSettings ExportCliSettings { get; set; } = new FExportCliSettings();
        public FExportSvgSettings ExportSvgSettings { get; set; } = new FExportSvgSettings();
        public FExportPlySettings ExportPlySettings { get; set; } = new FExportPlySettings();
        [FBool("DrawGrid", null, FGro.Platform, FPanel.BuildPlatform)]
        public bool DrawGrid { get; set; } = true;
        public float GridSizeMm { get; set; } = 10f;
        [FBool("DrawAxis", null, FGro.Platform, FPanel.BuildPlatform)]
        public bool DrawAxis { get; set; } = true;
        [FBool("DrawBuildBoxArea", null, FGro.Platform, FPanel.BuildPlatform)]
        public bool DrawBuildBoxArea { get; set; } = true;
        [FBool("ShowPixelGrid", null, FGro.Platform, FPanel.BuildPlatform)]
        public bool ShowPixelGrid { get; set; }
        public bool DisplayObjectNames { get; set; }
        [FBool("BoundingBoxDuringDrag", null, FGro.Interaction, FPanel.Performance)]
        public bool BoundingBoxDuringDrag { get; set; }
        [FBool("BoundingBoxDuringRotatePanZoom", null, FGro.Interaction, FPanel.Performance)]
        public bool BoundingBoxDuringRotatePanZoom { get; set; }
        [FBool("BoundingBoxLinkedCopies", null, FGro.Interaction, FPanel.Performance)]
        public bool BoundingBoxLinkedCopies { get; set; }
        public bool HideSupportsLookingFromBelow { get; set; }
        [FBool("RandomColors", null, FGro.Platform, FPanel.PartColor)]
        public bool RandomColors { get; set; }
        [FBool("UseMaterialColors", null, FGro.Platform, FPanel.PartColor)]
        public bool UseMaterialColors { get; set; }
        [FBool("ShowFirstLayerColor", null, FGro.Platform, FPanel.BottomLayer)]
        public bool ShowFirstLayerColor { get; set; }
        [FBool("DrawCreases", null, FGro.Platform, FPanel.Creases)]
        public bool DrawCreases { get; set; }
        [FFloat("CreaseAngle", null, FGro.Platform, FPanel.Creases, 0, 0, 180, 1, null)]
        public float CreaseAngle { get; set; } = 30f;
        public bool DrawCrossSection { get; set; }
        public bool DrawCriticalArea { get; set; }
        [FBool("DrawPrintibility", null, FGro.Platform, FPanel.Printability)]
        public bool DrawPrintibility { get; set; }
        [FBool("ShowCups", null, FGro.Platform, FPanel.Cups)]
        public bool ShowCups { get; set; }
        [FFloat("CupMinimumSize", null, FGro.Platform, FPanel.Cups, 0, 0, 100000, 10, null)]
        public int CupMinimumSize { get; set; }
        [FBool("ShowIslands", null, FGro.Platform, FPanel.Islands)]
        public bool ShowIslands { get; set; }
        [FBool("ShowIslandsOnlyFirstLayer", null, FGro.Platform, FPanel.Islands)]
        public bool ShowIslandsOnlyFirstLayer { get; set; }
        [FFloat("IslandMinimumSize", null, FGro.Platform, FPanel.Islands, 0, 0, 100000, 10, null)]
        public float IslandMinimumSize { get; set; }
        public bool ShowZMinima { get; set; }
        [FBool("ShowLargeCrossSections", null, FGro.Platform, FPanel.LargeCrossSection)]
        public bool ShowLargeCrossSections { get; set; }
        public float LargeCrossSectionPct { get; set; }
        public float LargeCircumferencePct { get; set; }
        [FBool("CalculateShallowParts", null, FGro.Platform, FPanel.ShallowParts)]
        public bool CalculateShallowParts { get; set; }
        public float ShallowPartsMinimumLength { get; set; }
        public float ShallowPartMinimumAngle { get; set; }
        [FBool("CollisionDetection", null, FGro.Platform, FPanel.Collisions)]
        public bool CollisionDetection { get; set; }
        [FBool("CollisionDetectionGroundPlane", null, FGro.Platform, FPanel.Collisions)]
        public bool CollisionDetectionGroundPlane { get; set; }
        [FBool("CalculateExactPartSupportCollision", null, FGro.Platform, FPanel.Collisions)]
        public bool CalculateExactPartSupportCollision { get; set; }
        public float ExactPartSupportCollisionTipMarginFactor { get; set; }
        [FBool("LiveSupportHelp", null, FGro.Supports, FPanel.Supporting)]
        public bool LiveSupportHelp { get; set; }
        [FBool("SupportingSelectAllByDefault", null, FGro.Supports, FPanel.Supporting)]
        public bool SupportingSelectAllByDefault { get; set; }
        [FBool("SupportingSaveSettingsOnRun", null, FGro.Supports, FPanel.Supporting)]
        public bool SupportingSaveSettingsOnRun { get; set; }
        [FBool("SupportingSaveManualSettingsToProfileOnChange", null, FGro.Supports, FPanel.Supporting)]
        public bool SupportingSaveManualSettingsToProfileOnChange { get; set; }
        [FBool("SupportTipColorsByPointType", null, FGro.Supports, FPanel.Supporting)]
        public bool SupportTipColorsByPointType { get; set; }
        public bool FinishInfillShowTip { get; set; }
        public FSprueSingleSettings SprueSingleSettings { get; set; } = new FSprueSingleSettings();
        public FSprueLongSettings SprueLongSettings { get; set; } = new FSprueLongSettings();
        public FSprueBarSettings SprueBarSettings { get; set; } = new FSprueBarSettings();
        public FSprueMultiSettings SprueMultiSettings { get; set; } = new FSprueMultiSettings();
        public FSprueMulti2Settings SprueMulti2Settings { get; set; } = new FSprueMulti2Settings();
        public FSprueRingSettings SprueRingSettings { get; set; } = new FSprueRingSettings();
        public FSprueStarInternalSettings SprueStarInternalSettings { get; set; } = new FSprueStarInternalSettings();
        public FSprueReservoirInternalSettings SprueReservoirInternalSettings { get; set; } = new FSprueReservoirInternalSettings();

        /// <summary>
        /// Each colour below follows this pattern. The SKColor is ignored by XmlSerializer, and a
        /// string twin carries it under an XmlElement with the colour's own name, so the file
        /// element is BackgroundColor, not BackgroundColorArgb. Renaming an Argb property leaves
        /// stored files readable; changing the XmlElement text does not.
        /// </summary>
        [LabeledItem("BackgroundColor", null, FGro.Platform, FPanel.Colors)]
        [XmlIgnore]
        public SKColor BackgroundColor { get; set; } = new SKColor(235, 235, 235);
        [XmlElement("BackgroundColor")]
        public string BackgroundColorArgb { get { return BackgroundColor.ToString(); } set { BackgroundColor = SKColor.Parse(value); } }

        [LabeledItem("BackgroundColorDarkTheme", null, FGro.Platform, FPanel.Colors)]
        [XmlIgnore]
        public SKColor BackgroundColorDarkTheme { get; set; } = new SKColor(45, 45, 48);
        [XmlElement("BackgroundColorDarkTheme")]
        public string BackgroundColorDarkThemeArgb { get { return BackgroundColorDarkTheme.ToString(); } set { BackgroundColorDarkTheme = SKColor.Parse(value); } }

        [LabeledItem("BuildTableColor", null, FGro.Platform, FPanel.Colors)]
        [XmlIgnore]
        public SKColor BuildTableColor { get; set; } = new SKColor(200, 200, 200);
        [XmlElement("BuildTableColor")]
        public string BuildTableColorArgb { get { return BuildTableColor.ToString(); } set { BuildTableColor = SKColor.Parse(value); } }

        [LabeledItem("BuildTableColorDarkTheme", null, FGro.Platform, FPanel.Colors)]
        [XmlIgnore]
        public SKColor BuildTableColorDarkTheme { get; set; } = new SKColor(70, 70, 70);
        [XmlElement("BuildTableColorDarkTheme")]
        public string BuildTableColorDarkThemeArgb { get { return BuildTableColorDarkTheme.ToString(); } set { BuildTableColorDarkTheme = SKColor.Parse(value); } }

        [LabeledItem("BuildPlatformColor", null, FGro.Platform, FPanel.Colors)]
        [XmlIgnore]
        public SKColor BuildPlatformColor { get; set; } = new SKColor(160, 160, 160);
        [XmlElement("BuildPlatformColor")]
        public string BuildPlatformColorArgb { get { return BuildPlatformColor.ToString(); } set { BuildPlatformColor = SKColor.Parse(value); } }

        [LabeledItem("GridColor", null, FGro.Platform, FPanel.Colors)]
        [XmlIgnore]
        public SKColor GridColor { get; set; } = new SKColor(150, 150, 150);
        [XmlElement("GridColor")]
        public string GridColorArgb { get { return GridColor.ToString(); } set { GridColor = SKColor.Parse(value); } }

        [LabeledItem("GridColorDarkTheme", null, FGro.Platform, FPanel.Colors)]
        [XmlIgnore]
        public SKColor GridColorDarkTheme { get; set; } = new SKColor(100, 100, 100);
        [XmlElement("GridColorDarkTheme")]
        public string GridColorDarkThemeArgb { get { return GridColorDarkTheme.ToString(); } set { GridColorDarkTheme = SKColor.Parse(value); } }

        [LabeledItem("PixelGridColor", null, FGro.Platform, FPanel.Colors)]
        [XmlIgnore]
        public SKColor PixelGridColor { get; set; } = new SKColor(128, 128, 128, 128);
        [XmlElement("PixelGridColor")]
        public string PixelGridColorArgb { get { return PixelGridColor.ToString(); } set { PixelGridColor = SKColor.Parse(value); } }

        [LabeledItem("OutsideTableColor", null, FGro.Platform, FPanel.PlatformWarnings)]
        [XmlIgnore]
        public SKColor OutsideTableColor { get; set; } = SKColors.Red;
        [XmlElement("OutsideTableColor")]
        public string OutsideTableColorArgb { get { return OutsideTableColor.ToString(); } set { OutsideTableColor = SKColor.Parse(value); } }

        [LabeledItem("ObjectDefaultColor", null, FGro.Platform, FPanel.PartColor)]
        [XmlIgnore]
        public SKColor ObjectDefaultColor { get; set; } = new SKColor(170, 170, 180);
        [XmlElement("ObjectDefaultColor")]
        public string ObjectDefaultColorArgb { get { return ObjectDefaultColor.ToString(); } set { ObjectDefaultColor = SKColor.Parse(value); } }

        [LabeledItem("LinkedCopyColor", null, FGro.Platform, FPanel.PartColor)]
        [XmlIgnore]
        public SKColor LinkedCopyColor { get; set; } = new SKColor(150, 190, 230);
        [XmlElement("LinkedCopyColor")]
        public string LinkedCopyColorArgb { get { return LinkedCopyColor.ToString(); } set { LinkedCopyColor = SKColor.Parse(value); } }

        [LabeledItem("SelectionColor", null, FGro.Platform, FPanel.Colors)]
        [XmlIgnore]
        public SKColor SelectionColor { get; set; } = SKColors.Orange;
        [XmlElement("SelectionColor")]
        public string SelectionColorArgb { get { return SelectionColor.ToString(); } set { SelectionColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor NodeColor { get; set; } = SKColors.SteelBlue;
        [XmlElement("NodeColor")]
        public string NodeColorArgb { get { return NodeColor.ToString(); } set { NodeColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor NodeLineColor { get; set; } = SKColors.LightSteelBlue;
        [XmlElement("NodeLineColor")]
        public string NodeLineColorArgb { get { return NodeLineColor.ToString(); } set { NodeLineColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor HelperTipColor { get; set; } = SKColors.Yellow;
        [XmlElement("HelperTipColor")]
        public string HelperTipColorArgb { get { return HelperTipColor.ToString(); } set { HelperTipColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor SupportAdjacentSelectionColor { get; set; } = SKColors.Gold;
        [XmlElement("SupportAdjacentSelectionColor")]
        public string SupportAdjacentSelectionColorArgb { get { return SupportAdjacentSelectionColor.ToString(); } set { SupportAdjacentSelectionColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor SupportPreviewColor { get; set; } = new SKColor(176, 196, 222, 160);
        [XmlElement("SupportPreviewColor")]
        public string SupportPreviewColorArgb { get { return SupportPreviewColor.ToString(); } set { SupportPreviewColor = SKColor.Parse(value); } }

        [LabeledItem("XGumballColor", null, FGro.Platform, FPanel.Colors)]
        [XmlIgnore]
        public SKColor XGumballColor { get; set; } = SKColors.Red;
        [XmlElement("XGumballColor")]
        public string XGumballColorArgb { get { return XGumballColor.ToString(); } set { XGumballColor = SKColor.Parse(value); } }

        [LabeledItem("YGumballColor", null, FGro.Platform, FPanel.Colors)]
        [XmlIgnore]
        public SKColor YGumballColor { get; set; } = SKColors.LimeGreen;
        [XmlElement("YGumballColor")]
        public string YGumballColorArgb { get { return YGumballColor.ToString(); } set { YGumballColor = SKColor.Parse(value); } }

        [LabeledItem("ZGumballColor", null, FGro.Platform, FPanel.Colors)]
        [XmlIgnore]
        public SKColor ZGumballColor { get; set; } = SKColors.DodgerBlue;
        [XmlElement("ZGumballColor")]
        public string ZGumballColorArgb { get { return ZGumballColor.ToString(); } set { ZGumballColor = SKColor.Parse(value); } }

        [LabeledItem("PlaneGumballColor", null, FGro.Platform, FPanel.Colors)]
        [XmlIgnore]
        public SKColor PlaneGumballColor { get; set; } = new SKColor(255, 255, 0, 128);
        /// <summary>
        /// (255, 255, 0, 128) is written as #80ffff00.
        /// </summary>
        [XmlElement("PlaneGumballColor")]
        public string PlaneGumballColorArgb { get { return PlaneGumballColor.ToString(); } set { PlaneGumballColor = SKColor.Parse(value); } }

        [LabeledItem("XAxisColor", null, FGro.Platform, FPanel.Colors)]
        [XmlIgnore]
        public SKColor XAxisColor { get; set; } = SKColors.Red;
        [XmlElement("XAxisColor")]
        public string XAxisColorArgb { get { return XAxisColor.ToString(); } set { XAxisColor = SKColor.Parse(value); } }

        [LabeledItem("YAxisColor", null, FGro.Platform, FPanel.Colors)]
        [XmlIgnore]
        public SKColor YAxisColor { get; set; } = SKColors.LimeGreen;
        [XmlElement("YAxisColor")]
        public string YAxisColorArgb { get { return YAxisColor.ToString(); } set { YAxisColor = SKColor.Parse(value); } }

        [LabeledItem("ZAxisColor", null, FGro.Platform, FPanel.Colors)]
        [XmlIgnore]
        public SKColor ZAxisColor { get; set; } = SKColors.DodgerBlue;
        [XmlElement("ZAxisColor")]
        public string ZAxisColorArgb { get { return ZAxisColor.ToString(); } set { ZAxisColor = SKColor.Parse(value); } }

        [LabeledItem("FirstLayerColor", null, FGro.Platform, FPanel.BottomLayer)]
        [XmlIgnore]
        public SKColor FirstLayerColor { get; set; } = SKColors.Green;
        [XmlElement("FirstLayerColor")]
        public string FirstLayerColorArgb { get { return FirstLayerColor.ToString(); } set { FirstLayerColor = SKColor.Parse(value); } }

        [LabeledItem("CreaseColor", null, FGro.Platform, FPanel.Creases)]
        [XmlIgnore]
        public SKColor CreaseColor { get; set; } = SKColors.Orange;
        [XmlElement("CreaseColor")]
        public string CreaseColorArgb { get { return CreaseColor.ToString(); } set { CreaseColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor SupportedCreaseColor { get; set; } = SKColors.Green;
        [XmlElement("SupportedCreaseColor")]
        public string SupportedCreaseColorArgb { get { return SupportedCreaseColor.ToString(); } set { SupportedCreaseColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor CrossSectionColor { get; set; } = SKColors.Red;
        [XmlElement("CrossSectionColor")]
        public string CrossSectionColorArgb { get { return CrossSectionColor.ToString(); } set { CrossSectionColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor CrossSectionColorSupports { get; set; } = SKColors.Blue;
        [XmlElement("CrossSectionColorSupports")]
        public string CrossSectionColorSupportsArgb { get { return CrossSectionColorSupports.ToString(); } set { CrossSectionColorSupports = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor CriticalAreaColor { get; set; } = SKColors.Red;
        [XmlElement("CriticalAreaColor")]
        public string CriticalAreaColorArgb { get { return CriticalAreaColor.ToString(); } set { CriticalAreaColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor NonCriticalAreaColor { get; set; } = SKColors.Green;
        [XmlElement("NonCriticalAreaColor")]
        public string NonCriticalAreaColorArgb { get { return NonCriticalAreaColor.ToString(); } set { NonCriticalAreaColor = SKColor.Parse(value); } }

        [LabeledItem("PrintabilityColor", null, FGro.Platform, FPanel.Printability)]
        [XmlIgnore]
        public SKColor PrintabilityColor { get; set; } = SKColors.Orange;
        [XmlElement("PrintabilityColor")]
        public string PrintabilityColorArgb { get { return PrintabilityColor.ToString(); } set { PrintabilityColor = SKColor.Parse(value); } }

        [LabeledItem("CupColor", null, FGro.Platform, FPanel.Cups)]
        [XmlIgnore]
        public SKColor CupColor { get; set; } = SKColors.Purple;
        [XmlElement("CupColor")]
        public string CupColorArgb { get { return CupColor.ToString(); } set { CupColor = SKColor.Parse(value); } }

        [LabeledItem("IslandColor", null, FGro.Platform, FPanel.Islands)]
        [XmlIgnore]
        public SKColor IslandColor { get; set; } = SKColors.Red;
        [XmlElement("IslandColor")]
        public string IslandColorArgb { get { return IslandColor.ToString(); } set { IslandColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor ZMinimaColor { get; set; } = SKColors.Magenta;
        [XmlElement("ZMinimaColor")]
        public string ZMinimaColorArgb { get { return ZMinimaColor.ToString(); } set { ZMinimaColor = SKColor.Parse(value); } }

        [LabeledItem("LargeCrossSectionColor", null, FGro.Platform, FPanel.LargeCrossSection)]
        [XmlIgnore]
        public SKColor LargeCrossSectionColor { get; set; } = SKColors.OrangeRed;
        [XmlElement("LargeCrossSectionColor")]
        public string LargeCrossSectionColorArgb { get { return LargeCrossSectionColor.ToString(); } set { LargeCrossSectionColor = SKColor.Parse(value); } }

        [LabeledItem("ShallowPartsColor", null, FGro.Platform, FPanel.ShallowParts)]
        [XmlIgnore]
        public SKColor ShallowPartsColor { get; set; } = SKColors.Cyan;
        [XmlElement("ShallowPartsColor")]
        public string ShallowPartsColorArgb { get { return ShallowPartsColor.ToString(); } set { ShallowPartsColor = SKColor.Parse(value); } }

        [LabeledItem("CollisionColor", null, FGro.Platform, FPanel.Collisions)]
        [XmlIgnore]
        public SKColor CollisionColor { get; set; } = SKColors.Red;
        [XmlElement("CollisionColor")]
        public string CollisionColorArgb { get { return CollisionColor.ToString(); } set { CollisionColor = SKColor.Parse(value); } }

        [LabeledItem("IntersectingSupportColor", null, FGro.Platform, FPanel.Intersections)]
        [XmlIgnore]
        public SKColor IntersectingSupportColor { get; set; } = SKColors.Red;
        [XmlElement("IntersectingSupportColor")]
        public string IntersectingSupportColorArgb { get { return IntersectingSupportColor.ToString(); } set { IntersectingSupportColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor NoSupportSurfaceColor { get; set; } = new SKColor(255, 0, 0, 128);
        [XmlElement("NoSupportSurfaceColor")]
        public string NoSupportSurfaceColorArgb { get { return NoSupportSurfaceColor.ToString(); } set { NoSupportSurfaceColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor SupportedSurfaceColor { get; set; } = new SKColor(0, 200, 0, 128);
        [XmlElement("SupportedSurfaceColor")]
        public string SupportedSurfaceColorArgb { get { return SupportedSurfaceColor.ToString(); } set { SupportedSurfaceColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor SupportSurfaceColor { get; set; } = new SKColor(255, 255, 0, 128);
        [XmlElement("SupportSurfaceColor")]
        public string SupportSurfaceColorArgb { get { return SupportSurfaceColor.ToString(); } set { SupportSurfaceColor = SKColor.Parse(value); } }

        /// <summary>
        /// Values that belong to this computer rather than to the stored file, for new settings:
        /// the interface language follows the system language when it is one of FCulture, and
        /// slicing uses all cores when there is more than one.
        /// </summary>
        public void InitializeSettingsPerMachine()
        {
            // The dash becomes an underscore so a name such as en-GB can match the member en_GB.
            // The comparison ignores case. A neutral culture such as en matches only if FCulture
            // has a member with exactly that name. With no match, fculture keeps its current
            // value.
            string name = CultureInfo.CurrentUICulture.Name.Replace('-', '_');
            foreach (FCulture culture in Enum.GetValues(typeof(FCulture)))
            {
                if (culture.ToString().Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    fculture = culture;
                }
            }
            // A single-core machine gets false for both switches; any larger count gets true.
            CPUSlicingMultiThreaded = Environment.ProcessorCount > 1;
            UseMaximumNumberOfCores = Environment.ProcessorCount > 1;
        }

        /// <summary>
        /// Runs before saving: empty lists are written instead of missing ones, and empty or
        /// repeated recent-file entries are dropped.
        /// </summary>
        public void DestroyData()
        {
            // FillMissing must run first, because Where on a null RecentFiles would throw
            // ArgumentNullException. Distinct uses the default case-sensitive string comparer, so
            // paths that differ only in case are both kept. Example: a, empty, b, a, null leaves a
            // and b.
            FillMissing();
            RecentFiles = RecentFiles.Where(f => !string.IsNullOrEmpty(f)).Distinct().ToList();
        }

        /// <summary>
        /// Runs after loading: lists and option groups that the file set to nothing get their
        /// defaults, so every reader finds them.
        /// </summary>
        public void RestoreData()
        {
            // DestroyData and RestoreData share FillMissing, so an instance meets the same
            // non-null rule after a load and before a save.
            FillMissing();
        }

        /// <summary>
        /// Covers only reference-type members. Value types cannot be null, the Guid? members keep
        /// null as meaning none, and the colour text properties are built from SKColor values, so
        /// they never return null.
        /// </summary>
        private void FillMissing()
        {
            // ??= assigns only when the member is null. A list read from the file keeps its
            // contents, and an empty one stays empty.
            Machines2 ??= new List<Machine>();
            ToolBars ??= new List<FToolbar>();
            WorkFlows ??= new List<FWorkFlow>();
            RecentFiles ??= new List<string>();
            UISerialization ??= new List<FSettingsKeyValue>();
            LastUsedSliceFolder ??= string.Empty;
            DefaultSliceFolder ??= string.Empty;
            AutoSaveFolder ??= string.Empty;
            SettingsBackFolder ??= string.Empty;
            ImportSlcSettings ??= new FImportSlcSettings();
            ImportCliSettings ??= new FImportCliSettings();
            ImportSvgSettings ??= new FImportSvgSettings();
            ImportPlySettings ??= new FImportPlySettings();
            ImportSupportSettings ??= new FImportSupportSettings();
            ExportStlSettings ??= new FExportStlSettings();
            ExportSlcSettings ??= new FExportSlcSettings();
            ExportCliSettings ??= new FExportCliSettings();
            ExportSvgSettings ??= new FExportSvgSettings();
            ExportPlySettings ??= new FExportPlySettings();
            SprueSingleSettings ??= new FSprueSingleSettings();
            SprueLongSettings ??= new FSprueLongSettings();
            SprueBarSettings ??= new FSprueBarSettings();
            SprueMultiSettings ??= new FSprueMultiSettings();
            SprueMulti2Settings ??= new FSprueMulti2Settings();
            SprueRingSettings ??= new FSprueRingSettings();
            SprueStarInternalSettings ??= new FSprueStarInternalSettings();
            SprueReservoirInternalSettings ??= new FSprueReservoirInternalSettings();
        }
    }
}

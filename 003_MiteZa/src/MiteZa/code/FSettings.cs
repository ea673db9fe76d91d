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
        public FSettings()
        {
        }

        public int Version { get; set; }
        public bool AcceptedEULA { get; set; }
        public bool ShownLanguageSelectionFirstTime { get; set; }
        public FCulture fculture { get; set; } = FCulture.en_GB;
        public List<Machine> Machines2 { get; set; } = new List<Machine>();
        public Guid? LastUsedMachine { get; set; }
        public Guid? LastUsedMachinePrintProfile { get; set; }
        public bool SelectLastUsedMachineOnStartUp { get; set; }
        public bool ChooseMachineOnStartup { get; set; }
        public bool CheckForUpdates { get; set; }
        public List<FToolbar> ToolBars { get; set; } = new List<FToolbar>();
        public bool ToolBarIsSetup { get; set; }
        public bool CheckForNewlyAddedCommands { get; set; }
        public bool ToolBarOnLeft { get; set; }
        public bool ToolPanelsOnLeft { get; set; }
        public bool ViewToolsInBottom3dView { get; set; }
        public bool HideMachineAndPartListWhenEnteringTool { get; set; }
        public int IconSize { get; set; } = IconCache.GetDefaultIconSize();
        public bool DarkTheme { get; set; }
        public List<FSettingsKeyValue> UISerialization { get; set; } = new List<FSettingsKeyValue>();
        public List<FWorkFlow> WorkFlows { get; set; } = new List<FWorkFlow>();
        public List<string> RecentFiles { get; set; } = new List<string>();
        public int OpenDialogFilterIndex { get; set; } = 1;
        public int SaveDialogFilterIndex { get; set; } = 1;
        public string LastUsedSliceFolder { get; set; } = string.Empty;
        public string DefaultSliceFolder { get; set; } = string.Empty;
        public bool AutoSave { get; set; }
        public int AutoSaveEveryMinutes { get; set; } = 10;
        public string AutoSaveFolder { get; set; } = string.Empty;
        public bool SettingsFileBackups { get; set; }
        public FPeriod SettingsBackupPeriod { get; set; }
        public int SettingsBackupMaxFilesToKeep { get; set; } = 10;
        public string SettingsBackFolder { get; set; } = string.Empty;
        public int NumericInputDecimals { get; set; }
        public bool NumericInputDecimalsOverride { get; set; }
        public bool AllowMouseWheelScrollsOnNumericInputAndSelectionBoxes { get; set; }
        public int ToolTipDelayMs { get; set; }
        public int ToolTipShowTimeMs { get; set; }
        public bool ContextMenuEnabled { get; set; }
        public int ContextMenuRightClickSpeedMs { get; set; } = 300;
        public bool RightClickLastCommand { get; set; }
        public bool HighLightOnMouseOver { get; set; } = true;
        public bool DragPartXYOnMouseDown { get; set; }
        public bool GumballDisplayValues { get; set; }
        public bool LimitDragToBuildPlatform { get; set; }
        public bool LimitRotationToBuildPlatform { get; set; }
        public bool SnapPartsToPlatformOnXYRotation { get; set; }
        public float SnapPartsToHeightValue { get; set; }
        public bool GridSnap { get; set; }
        public float GridSnapDistance { get; set; } = 1f;
        public float GridSnapAngle { get; set; } = 15f;
        public bool PixelSnap { get; set; }
        public float Mouse3DSpeed { get; set; } = 1f;
        public bool Mouse3DCameraMode { get; set; }
        public bool Mouse3DLockHorizon { get; set; }
        public string lpClassName { get; set; } = string.Empty;
        public string lpWindowName { get; set; } = string.Empty;
        public NavigatorType NavigatorType { get; set; } = NavigatorType.ViewCube;
        public bool SliceTrackBarDouble { get; set; }
        public bool UseShader { get; set; } = true;
        public AntiAliasing AntiAliasingInterface { get; set; } = AntiAliasing.four;
        public bool LogOpenGLErrors { get; set; }
        public int MeshDetail { get; set; }
        public bool CPUSlicingMultiThreaded { get; set; } = true;
        public bool UseMaximumNumberOfCores { get; set; }
        public SliceMemoryCleanUp SliceMemoryCleanUp { get; set; } = SliceMemoryCleanUp.Default;
        public SliceDiskCacheMode SliceDiskCacheMode { get; set; }
        public bool ForceDirectWriteToDisk { get; set; }
        public bool SliceLog { get; set; }
        public SliceClippingOption SliceClipping { get; set; }
        public float SliceClippingExtraOffset { get; set; }
        public CurveOffsetType CurveOffsetType { get; set; }
        public float CurveOffsetMiterLimit { get; set; } = 2f;
        public float CurveOffsetUnionAccuracy { get; set; } = 1f;
        public FUnionSupportCurveOperation SupportUnionType { get; set; }
        public bool WarnForBrokenModelsBeforeSlicing { get; set; }
        public bool WarnForBrokenModelsOnPlatform { get; set; }
        public bool WarnForLargeFile { get; set; }
        public bool WarningPartBelowBuidPlatform { get; set; }
        public bool WarningPartOutsideXYPlatform { get; set; }
        public bool DrawOutsideBuildTableWarning { get; set; }
        public ImportPartPlacement ImportPlacement { get; set; }
        public bool ScaleOnImport { get; set; }
        public bool AutoScaleOnImport { get; set; }
        public bool SelectImportedObject { get; set; }
        public bool ImportMeshReCalculateNormals { get; set; }
        public float VertexIndexingTolerance { get; set; }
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
        public bool DrawGrid { get; set; } = true;
        public float GridSizeMm { get; set; } = 10f;
        public bool DrawAxis { get; set; } = true;
        public bool DrawBuildBoxArea { get; set; } = true;
        public bool ShowPixelGrid { get; set; }
        public bool DisplayObjectNames { get; set; }
        public bool BoundingBoxDuringDrag { get; set; }
        public bool BoundingBoxDuringRotatePanZoom { get; set; }
        public bool BoundingBoxLinkedCopies { get; set; }
        public bool HideSupportsLookingFromBelow { get; set; }
        public bool RandomColors { get; set; }
        public bool UseMaterialColors { get; set; }
        public bool ShowFirstLayerColor { get; set; }
        public bool DrawCreases { get; set; }
        public float CreaseAngle { get; set; } = 30f;
        public bool DrawCrossSection { get; set; }
        public bool DrawCriticalArea { get; set; }
        public bool DrawPrintibility { get; set; }
        public bool ShowCups { get; set; }
        public int CupMinimumSize { get; set; }
        public bool ShowIslands { get; set; }
        public bool ShowIslandsOnlyFirstLayer { get; set; }
        public float IslandMinimumSize { get; set; }
        public bool ShowZMinima { get; set; }
        public bool ShowLargeCrossSections { get; set; }
        public float LargeCrossSectionPct { get; set; }
        public float LargeCircumferencePct { get; set; }
        public bool CalculateShallowParts { get; set; }
        public float ShallowPartsMinimumLength { get; set; }
        public float ShallowPartMinimumAngle { get; set; }
        public bool CollisionDetection { get; set; }
        public bool CollisionDetectionGroundPlane { get; set; }
        public bool CalculateExactPartSupportCollision { get; set; }
        public float ExactPartSupportCollisionTipMarginFactor { get; set; }
        public bool LiveSupportHelp { get; set; }
        public bool SupportingSelectAllByDefault { get; set; }
        public bool SupportingSaveSettingsOnRun { get; set; }
        public bool SupportingSaveManualSettingsToProfileOnChange { get; set; }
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

        [XmlIgnore]
        public SKColor BackgroundColor { get; set; } = new SKColor(235, 235, 235);
        [XmlElement("BackgroundColor")]
        public string BackgroundColorArgb { get { return BackgroundColor.ToString(); } set { BackgroundColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor BackgroundColorDarkTheme { get; set; } = new SKColor(45, 45, 48);
        [XmlElement("BackgroundColorDarkTheme")]
        public string BackgroundColorDarkThemeArgb { get { return BackgroundColorDarkTheme.ToString(); } set { BackgroundColorDarkTheme = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor BuildTableColor { get; set; } = new SKColor(200, 200, 200);
        [XmlElement("BuildTableColor")]
        public string BuildTableColorArgb { get { return BuildTableColor.ToString(); } set { BuildTableColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor BuildTableColorDarkTheme { get; set; } = new SKColor(70, 70, 70);
        [XmlElement("BuildTableColorDarkTheme")]
        public string BuildTableColorDarkThemeArgb { get { return BuildTableColorDarkTheme.ToString(); } set { BuildTableColorDarkTheme = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor BuildPlatformColor { get; set; } = new SKColor(160, 160, 160);
        [XmlElement("BuildPlatformColor")]
        public string BuildPlatformColorArgb { get { return BuildPlatformColor.ToString(); } set { BuildPlatformColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor GridColor { get; set; } = new SKColor(150, 150, 150);
        [XmlElement("GridColor")]
        public string GridColorArgb { get { return GridColor.ToString(); } set { GridColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor GridColorDarkTheme { get; set; } = new SKColor(100, 100, 100);
        [XmlElement("GridColorDarkTheme")]
        public string GridColorDarkThemeArgb { get { return GridColorDarkTheme.ToString(); } set { GridColorDarkTheme = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor PixelGridColor { get; set; } = new SKColor(128, 128, 128, 128);
        [XmlElement("PixelGridColor")]
        public string PixelGridColorArgb { get { return PixelGridColor.ToString(); } set { PixelGridColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor OutsideTableColor { get; set; } = SKColors.Red;
        [XmlElement("OutsideTableColor")]
        public string OutsideTableColorArgb { get { return OutsideTableColor.ToString(); } set { OutsideTableColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor ObjectDefaultColor { get; set; } = new SKColor(170, 170, 180);
        [XmlElement("ObjectDefaultColor")]
        public string ObjectDefaultColorArgb { get { return ObjectDefaultColor.ToString(); } set { ObjectDefaultColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor LinkedCopyColor { get; set; } = new SKColor(150, 190, 230);
        [XmlElement("LinkedCopyColor")]
        public string LinkedCopyColorArgb { get { return LinkedCopyColor.ToString(); } set { LinkedCopyColor = SKColor.Parse(value); } }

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

        [XmlIgnore]
        public SKColor XGumballColor { get; set; } = SKColors.Red;
        [XmlElement("XGumballColor")]
        public string XGumballColorArgb { get { return XGumballColor.ToString(); } set { XGumballColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor YGumballColor { get; set; } = SKColors.LimeGreen;
        [XmlElement("YGumballColor")]
        public string YGumballColorArgb { get { return YGumballColor.ToString(); } set { YGumballColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor ZGumballColor { get; set; } = SKColors.DodgerBlue;
        [XmlElement("ZGumballColor")]
        public string ZGumballColorArgb { get { return ZGumballColor.ToString(); } set { ZGumballColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor PlaneGumballColor { get; set; } = new SKColor(255, 255, 0, 128);
        [XmlElement("PlaneGumballColor")]
        public string PlaneGumballColorArgb { get { return PlaneGumballColor.ToString(); } set { PlaneGumballColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor XAxisColor { get; set; } = SKColors.Red;
        [XmlElement("XAxisColor")]
        public string XAxisColorArgb { get { return XAxisColor.ToString(); } set { XAxisColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor YAxisColor { get; set; } = SKColors.LimeGreen;
        [XmlElement("YAxisColor")]
        public string YAxisColorArgb { get { return YAxisColor.ToString(); } set { YAxisColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor ZAxisColor { get; set; } = SKColors.DodgerBlue;
        [XmlElement("ZAxisColor")]
        public string ZAxisColorArgb { get { return ZAxisColor.ToString(); } set { ZAxisColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor FirstLayerColor { get; set; } = SKColors.Green;
        [XmlElement("FirstLayerColor")]
        public string FirstLayerColorArgb { get { return FirstLayerColor.ToString(); } set { FirstLayerColor = SKColor.Parse(value); } }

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

        [XmlIgnore]
        public SKColor PrintabilityColor { get; set; } = SKColors.Orange;
        [XmlElement("PrintabilityColor")]
        public string PrintabilityColorArgb { get { return PrintabilityColor.ToString(); } set { PrintabilityColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor CupColor { get; set; } = SKColors.Purple;
        [XmlElement("CupColor")]
        public string CupColorArgb { get { return CupColor.ToString(); } set { CupColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor IslandColor { get; set; } = SKColors.Red;
        [XmlElement("IslandColor")]
        public string IslandColorArgb { get { return IslandColor.ToString(); } set { IslandColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor ZMinimaColor { get; set; } = SKColors.Magenta;
        [XmlElement("ZMinimaColor")]
        public string ZMinimaColorArgb { get { return ZMinimaColor.ToString(); } set { ZMinimaColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor LargeCrossSectionColor { get; set; } = SKColors.OrangeRed;
        [XmlElement("LargeCrossSectionColor")]
        public string LargeCrossSectionColorArgb { get { return LargeCrossSectionColor.ToString(); } set { LargeCrossSectionColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor ShallowPartsColor { get; set; } = SKColors.Cyan;
        [XmlElement("ShallowPartsColor")]
        public string ShallowPartsColorArgb { get { return ShallowPartsColor.ToString(); } set { ShallowPartsColor = SKColor.Parse(value); } }

        [XmlIgnore]
        public SKColor CollisionColor { get; set; } = SKColors.Red;
        [XmlElement("CollisionColor")]
        public string CollisionColorArgb { get { return CollisionColor.ToString(); } set { CollisionColor = SKColor.Parse(value); } }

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
            string name = CultureInfo.CurrentUICulture.Name.Replace('-', '_');
            foreach (FCulture culture in Enum.GetValues(typeof(FCulture)))
            {
                if (culture.ToString().Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    fculture = culture;
                }
            }
            CPUSlicingMultiThreaded = Environment.ProcessorCount > 1;
            UseMaximumNumberOfCores = Environment.ProcessorCount > 1;
        }

        /// <summary>
        /// Runs before saving: empty lists are written instead of missing ones, and empty or
        /// repeated recent-file entries are dropped.
        /// </summary>
        public void DestroyData()
        {
            FillMissing();
            RecentFiles = RecentFiles.Where(f => !string.IsNullOrEmpty(f)).Distinct().ToList();
        }

        /// <summary>
        /// Runs after loading: lists and option groups that the file set to nothing get their
        /// defaults, so every reader finds them.
        /// </summary>
        public void RestoreData()
        {
            FillMissing();
        }

        private void FillMissing()
        {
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

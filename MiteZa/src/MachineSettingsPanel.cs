/*
 * Edits one machine's settings in a tabbed tree panel, binding most controls to Machine properties
 * by name and acting on the machine's profile, platform and export file lists directly. The
 * constructor creates every control and Activate lays them out into the header and nine tab grids.
 * Deactivate must come after Activate: it hooks the handlers, loads the machine into the controls
 * through the panel handle, removes tabs by machine type and section flags, and only then sets
 * isLoaded so OnTextChanged starts working. Almost every edit handler ends in OnTextChanged, which
 * redraws previews, visibility, pixel counts and connector labels from the current control values.
 * CanActivate writes the controls back into the machine, and Reset drops the message bus
 * subscriptions. Copying profiles to another machine publishes that machine's id, which an open
 * panel for that machine takes as a cue to reload its list.
 */
using MiteZa.fsettings;
using MiteZa.fsettings.public_objects;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

internal sealed partial class MachineSettingsPanel : TreeItemBase
{
	/// <summary>
	/// Stays false until Deactivate has hooked the handlers and read the machine into the controls;
	/// OnTextChanged does nothing while it is false, and OnRenameClick only publishes a
	/// machines-changed message once it is true.
	/// </summary>
	private bool isLoaded;
	/// <summary>
	/// The machine being edited; handlers change its collections and some properties at once, while
	/// plain control values reach it only when CanActivate writes them back.
	/// </summary>
	private MiteZa.fsettings.Machine machine;
	/// <summary>
	/// Set from PasswordAll in the constructor only when the machine has a password; otherwise it
	/// keeps its default of false.
	/// </summary>
	public bool ShowAdvancedOptions;
	/// <summary>
	/// Print profile commands the machine allows, taken from MachineHelpers once; InitPrintProfiles
	/// and EditPrintProfile test membership before offering or running a command.
	/// </summary>
	private List<MiteZa.fui.Configuration.Panels.PrintProfileCommand> printProfileCommands;
	/// <summary>
	/// Support profile commands the machine allows, used by InitSupportProfiles and
	/// EditSupportProfile the same way.
	/// </summary>
	private List<MiteZa.fui.Configuration.Panels.SupportProfileCommand> supportProfileCommands;
	/// <summary>
	/// True only while OnSelected runs, so OnTabChanged ignores any scene change raised while
	/// OnSelected may be moving the user to another tab.
	/// </summary>
	private bool isChangingTab;

	private IFileEntry createSupportProfileButton;
	private IFileEntry copySupportProfileButton;
	private IFileEntry exportSupportProfileButton;
	private IFileEntry importSupportProfileButton;
	private IFileEntry copySupportProfileToMachineButton;
	private IFileEntry deleteSupportProfileButton;
	private IFileEntry defaultSupportProfileButton;
	private IFileEntry editSupportProfileButton;
	/// <summary>
	/// Computed once in the constructor from restrictedTabs; when true, RefreshSupportProfiles
	/// lists only icon and name with no detail text.
	/// </summary>
	private bool supportProfilesRestricted;

	private IFileEntry createPrintProfileButton;
	private IFileEntry copyPrintProfileButton;
	private IFileEntry exportPrintProfileButton;
	private IFileEntry importPrintProfileButton;
	private IFileEntry copyPrintProfileToMachineButton;
	private IFileEntry deletePrintProfileButton;
	private IFileEntry defaultPrintProfileButton;
	private IFileEntry editPrintProfileButton;
	/// <summary>
	/// Recomputed at the start of every RefreshPrintProfiles from restrictedTabs, with the same
	/// effect on the print profile list.
	/// </summary>
	private bool printProfilesRestricted;

	private IFileEntry addExportFileButton;
	private IFileEntry copyExportFileButton;
	private IFileEntry deleteExportFileButton;
	private IFileEntry editExportFileButton;

	/// <summary>
	/// Tabs parsed from PasswordProtectedTabs; OnSelected sends the user back to the build platform
	/// tab when one of these is chosen and IsSelectedMachine is false. Empty when the machine has
	/// no password.
	/// </summary>
	private List<MiteZa.fui.Configuration.Panels.MachineViewTab> restrictedTabs;

	/// <summary>
	/// Holds machine.Password and is handed with the machine's Id to LicenseGate in
	/// IsSelectedMachine.
	/// </summary>
	public string SelectedMachineId;

	private GridLayout headerGrid;
	private Label2 headerLabel;
	private GridLayout headerInfoGrid;
	private StatusLabel nameLabel;
	private StatusLabel lastUpdatedLabel;
	private IFileEntry renameButton;
	private IFileEntry versionHistoryButton;
	private IFileEntry moreInfoButton;
	private IFileEntry integrationGuideButton;
	private ImageView machineImage;
	private GridLayout platformGrid;
	private ImageView platformPreview;
	private Label2 platformSizeSection;
	private GridLayout platformSizeGrid;
	private NumericInput platformWidthInput;
	private NumericInput platformDepthInput;
	private NumericInput platformHeightInput;
	private IntEditor resolutionXInput;
	private IntEditor resolutionYInput;
	private Label2 originSection;
	private GridLayout originGrid;
	private NumericInput originXInput;
	private NumericInput originYInput;
	private ImageView originFrontLeftButton;
	private ImageView originFrontRightButton;
	private ImageView originCenterButton;
	private ImageView originBackLeftButton;
	private ImageView originBackRightButton;
	private Label2 platformFileSection;
	private GridLayout platformFileGrid;
	/// <summary>
	/// List of the machine's build platforms, filled by RefreshBuildPlatforms; its GetResults is
	/// used as the current selection throughout this class.
	/// </summary>
	private IRenderJob<BuildPlatform> buildPlatformList;
	private IFileEntry addBuildPlatformButton;
	private IFileEntry deleteBuildPlatformButton;
	private IFileEntry editBuildPlatformButton;
	private IFileEntry duplicateBuildPlatformButton;
	private Label2 buildPropertiesSection;
	private GridLayout buildPropertiesGrid;
	private IntEditor buildPropertiesInt;
	private NumericInput buildPropertiesInput1;
	private NumericInput buildPropertiesInput2;
	private TextBox2 buildPropertiesText1;
	private TextBox2 buildPropertiesText2;
	private TextBox2 buildPropertiesText3;
	/// <summary>
	/// Path item holding the price formula text; OnShowPartTree opens the variable picker on it.
	/// </summary>
	private ExportSink exportSink;
	private IPreviewItem customLabelCheck;
	private TextBox2 customLabelText;
	private Label2 platformLabelsSection;
	private GridLayout platformLabelsGrid;
	private IPreviewItem platformLabelsCheck;
	private TextBox2 platformLabelText1;
	private TextBox2 platformLabelText2;
	private TextBox2 platformLabelText3;
	private TextBox2 platformLabelText4;
	/// <summary>
	/// Support profile list, rebuilt by RefreshSupportProfiles; GetResults gives the selected
	/// profiles.
	/// </summary>
	private IRenderJob<SupportProfile> supportProfileList;
	private GridLayout supportProfileGrid;
	/// <summary>
	/// Print profile list, rebuilt by RefreshPrintProfiles; GetResults gives the selected profiles.
	/// </summary>
	private IRenderJob<PrintProfile> printProfileList;
	private GridLayout printProfileGrid;
	private Label2 lightMaskSection;
	private GridLayout lightMaskGrid;
	private GridLayout lightMaskButtonsGrid;
	private IPreviewItem customLightMaskCheck;
	private TextBox2 lightMaskPathText;
	private IFileEntry browseLightMaskButton;
	private IFileEntry editLightMaskButton;
	private ImageView lightMaskImage;
	private Label2 coordinateCorrectionSection;
	private GridLayout coordinateCorrectionGrid;
	private IPreviewItem coordinateCorrectionCheck;
	private TextBox2 coordinateCorrectionText1;
	private TextBox2 coordinateCorrectionText2;
	private IScene calibrationScene;
	private Label2 inkjetSection;
	private GridLayout inkjetGrid;
	private EnumSelector<MiteZa.fsettings.InkjetType> inkjetTypeSelector;
	private NumericInput inkjetDiameterInput;
	private IPreviewItem inkjetCircularCheck;
	private IntEditor inkjetInt1;
	private NumericInput inkjetInput1;
	private IntEditor inkjetInt2;
	private Label2 inkjetSupportSection;
	private GridLayout inkjetSupportGrid;
	private IPreviewItem inkjetSupportCheck;
	private IPreviewItem inkjetSupportAdvancedCheck;
	private IPreviewItem inkjetSupportCheck2;
	private NumericInput supportSizeInput;
	private StatusLabel supportSizePixelsLabel;
	private EnumSelector<MiteZa.fsettings.InkjetSupportShape> supportShapeSelector;
	private NumericInput supportWidthInput;
	private StatusLabel supportWidthPixelsLabel;
	private NumericInput supportHeightInput;
	private StatusLabel supportHeightPixelsLabel;
	private IntEditor supportShapeInt1;
	private IntEditor supportShapeInt2;
	private Label2 inkjetAdvancedSection;
	private GridLayout inkjetAdvancedGrid;
	private IPreviewItem inkjetAdvancedCheck1;
	private IPreviewItem inkjetAdvancedCheck2;
	private NumericInput inkjetOffsetInput1;
	private NumericInput inkjetOffsetInput2;
	private NumericInput inkjetOffsetInput3;
	private NumericInput inkjetOffsetInput4;
	private NumericInput inkjetOffsetInput5;
	private IntEditor inkjetAdvancedInt;
	private StatusLabel inkjetOffsetPixelsLabel1;
	private StatusLabel inkjetOffsetPixelsLabel2;
	private StatusLabel inkjetOffsetPixelsLabel3;
	private StatusLabel inkjetOffsetPixelsLabel4;
	private StatusLabel inkjetOffsetPixelsLabel5;
	private Label2 sliceSetupSection;
	private GridLayout sliceSetupGrid;
	private IntEditor sliceSetupInt1;
	private IntEditor sliceSetupInt2;
	private IntEditor sliceSetupInt3;
	private IScene sliceSetupScene;
	private Label2 outputSection;
	private GridLayout outputGrid;
	private GridLayout outputFormatGrid;
	/// <summary>
	/// Its entries are built from sliceFormats in the same order, so a selected index maps straight
	/// back to a SliceFormat in GetSelectedSliceFormat.
	/// </summary>
	private ISelectableList<ImageListItem> sliceFormatSelector;
	private List<SliceFormat> sliceFormats;
	private TextBox2 gcodeFileNameText;
	private StatusLabel gcodeFileNameLabel;
	private TextBox2 outputText;
	private IPreviewItem flipXCheck;
	private IPreviewItem flipYCheck;
	private ImageView outputPreview;
	private StatusLabel gcodeOutputNameLabel;
	private StatusLabel archiveOutputNameLabel;
	private Label2 gcodeSection;
	private GridLayout gcodeGrid;
	private TextBox2 gcodeFileLabel;
	private IPreviewItem gcodeCheck;
	private IFileEntry editGCodeButton;
	private Label2 zipSection;
	private GridLayout zipGrid;
	private IPreviewItem zipCheck;
	private IPreviewItem zipCheck2;
	private TextBox2 outputFileNameText;
	private Label2 exportFilesSection;
	private GridLayout exportFilesGrid;
	/// <summary>
	/// Export file list, rebuilt by RefreshExportFiles; selection-dependent buttons follow it
	/// through UpdateExportFileButtons.
	/// </summary>
	private IRenderJob<MachineExportFile> exportFileList;
	private IScene workflowScene;
	private Label2 deviceConnectorSection;
	private GridLayout deviceConnectorGrid;
	private TextBox2 deviceConnectorText;
	/// <summary>
	/// Its entries are built from deviceConnectorTypes in the same order, so
	/// GetSelectedConnectorType can map an index back to a type.
	/// </summary>
	private ISelectableList<ImageListItem> deviceConnectorSelector;
	private IPreviewItem deviceConnectorCheck1;
	private IPreviewItem deviceConnectorCheck2;
	private List<MiteZa.fsettings.FDeviceConnectorType> deviceConnectorTypes;
	private StatusLabel connectorFieldLabel1;
	private StatusLabel connectorFieldLabel2;
	private StatusLabel connectorFieldLabel3;
	private StatusLabel connectorFieldLabel4;
	private TextBox2 connectorFieldText1;
	private TextBox2 connectorFieldText2;
	private TextBox2 connectorFieldText3;
	private TextBox2 connectorFieldText4;
	private Label2 udpSection;
	private GridLayout udpGrid;
	private IPreviewItem udpCheck1;
	private IPreviewItem udpCheck2;
	private TextBox2 udpText1;
	private TextBox2 udpText2;
	private TextBox2 udpText3;
	private Label2 externalProgramSection;
	private GridLayout externalProgramGrid;
	private TextBox2 externalProgramPathText;
	private EnumSelector<MiteZa.fsettings.StlLinkTyp> stlLinkTypeSelector;
	private IFileEntry browseExternalProgramButton;
	private ImageView externalProgramIcon;
	private Label2 httpUploadSection;
	private GridLayout httpUploadGrid;
	private IPreviewItem httpUploadCheck;
	private TextBox2 httpUploadText;
	private Label2 nanoDlpSection;
	private GridLayout nanoDlpGrid;
	private IPreviewItem nanoDlpCheck;
	private TextBox2 nanoDlpText1;
	private TextBox2 nanoDlpText2;
	private TextBox2 nanoDlpText3;
	private Label2 stlLinkSection;
	private GridLayout stlLinkGrid;
	private IPreviewItem stlLinkCheck;
	private IntEditor stlLinkInt1;
	private IntEditor stlLinkInt2;
	private Label2 remarksSection;
	private GridLayout remarksGrid;
	private TextBox2 remarksText;
	/// <summary>
	/// Tab scene holding the nine tab grids; Deactivate removes the tabs that the machine type or
	/// the section flags rule out.
	/// </summary>
	private IScene tabs;
	private GridLayout buildPlatformTab;
	private GridLayout propertiesTab;
	private GridLayout supportProfilesTab;
	private GridLayout printProfilesTab;
	private GridLayout calibrationTab;
	private GridLayout inkjetTab;
	private GridLayout sliceSetupTab;
	private GridLayout workflowTab;
	private GridLayout userRemarksTab;

	/// <summary>
	/// Side of the header picture in pixels; BuildHeader also sizes the picture column from it (100
	/// + 20 = 120).
	/// </summary>
	private static readonly int ThumbnailSize = 100;
	/// <summary>
	/// Icon size of both profile lists, used for their first column and for the RenderPreview
	/// calls.
	/// </summary>
	private static readonly int ListIconSize = 60;

	/// <summary>
	/// Creates every control of the panel; the Build methods lay them out in Activate, the Init
	/// methods hook their handlers in Deactivate. Each control that edits a machine value is named
	/// after that Machine property, since ReflectionMapper matches controls to properties by name.
	/// A machine with a password protects either the whole panel (PasswordAll: ShowAdvancedOptions,
	/// which CacheSyncController checks before opening it) or the tabs PasswordProtectedTabs names
	/// (MachineViewTab member names, comma separated, read as MachineHelpers reads the removed
	/// profile buttons). SelectedMachineId is the password hash LicenseGate checks the entered code
	/// against.
	/// </summary>
	public MachineSettingsPanel(MiteZa.fsettings.Machine machine) : base(StringPool.GetString(313604185) + machine.Id.ToString(), machine.Name, MachineHelpers.RenderMachineThumbnail(machine, 16, false, false))
	{
		this.machine = machine;
		// Every control below is created through this registry.
		IServiceFactory f = AppBootstrap.ViewRegistry;
		// The allowed command lists are fetched only here, so this panel keeps the permissions the
		// machine had when it was created.
		printProfileCommands = MachineHelpers.GetPrintProfileCommands(machine);
		supportProfileCommands = MachineHelpers.GetSupportProfileCommands(machine);
		SelectedMachineId = machine.Password;
		restrictedTabs = new List<MiteZa.fui.Configuration.Panels.MachineViewTab>();
		// Restrictions exist only for machines with a password; without one restrictedTabs stays
		// empty, so OnSelected never redirects and both profile lists show full details.
		if (!string.IsNullOrEmpty(machine.Password))
		{
			ShowAdvancedOptions = machine.PasswordAll;
			if (!string.IsNullOrEmpty(machine.PasswordProtectedTabs))
			{
				// Example: "PrintProfilesTab, WorkFlowTab,,Bogus" splits into three non-empty
				// names; the two that parse are added and Bogus fails TryParse and is dropped. The
				// plain Enum.TryParse overload matches case-sensitively, and an entry parsing to
				// Unknown is skipped.
				foreach (string name in machine.PasswordProtectedTabs.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (Enum.TryParse(name.Trim(), out MiteZa.fui.Configuration.Panels.MachineViewTab tab) && tab != MiteZa.fui.Configuration.Panels.MachineViewTab.Unknown)
					{
						restrictedTabs.Add(tab);
					}
				}
			}
		}
		// Read once here, unlike printProfilesRestricted, which each refresh recomputes.
		supportProfilesRestricted = restrictedTabs.Contains(MiteZa.fui.Configuration.Panels.MachineViewTab.SupportProfilesTab);
		// The formats and connector types the brand offers; the selectors list them by index.
		sliceFormats = UiTheme.sliceFormats.ToList();
		deviceConnectorTypes = UiTheme.connectorTypes.ToList();

		// Num gives a float box from -100000 to 100000 in 0.01 steps starting at 0; Int starts at
		// its minimum with step 1; Check starts unselected; Label and Grid start empty.
		NumericInput Num(string name) => f.CreateBoxItem(name, 0f, -100000f, 100000f, 0.01f, string.Empty, string.Empty);
		IntEditor Int(string name, int minimum, int maximum) => f.CreateRangeItem(name, minimum, minimum, maximum, 1, string.Empty, string.Empty);
		IPreviewItem Check(string name) => f.CreatePreviewItem(name, string.Empty, false, string.Empty);
		TextBox2 Text(string name) => f.CreateTextItem(name, string.Empty);
		StatusLabel Label() => f.CreateFolderItem(string.Empty);
		Label2 Group(string title) => f.CreateGroupItem(title, null);
		GridLayout Grid() => f.CreateMultiGroupItem(null);
		// Icon renders a 24 pixel glyph into an image item that the origin handlers treat as a
		// button.
		ImageView Icon(Type glyph) => f.CreateImageItem(24, 24, IconCache.GetIcon(glyph, 24), null, null);

		// Header: picture, name, date and the information buttons.
		headerLabel = Group(string.Empty);
		headerGrid = Grid();
		headerInfoGrid = Grid();
		// Starts without a picture; InitHeader draws the machine into it through
		// UpdateMachineImage.
		machineImage = f.CreateImageItem(ThumbnailSize, ThumbnailSize, null, null, null);
		nameLabel = Label();
		lastUpdatedLabel = Label();
		// Rename, version history and integration guide are text buttons without an icon.
		renameButton = f.CreateFileEntry(null, ResourceStrings.ResourceString313703785(), null, null);
		versionHistoryButton = f.CreateFileEntry(null, ResourceStrings.GetString147(), null, null);
		integrationGuideButton = f.CreateFileEntry(null, ResourceStrings.ResourceText060(), null, null);
		// Built through CreateCommandButton, so unlike the three text buttons above it carries the
		// help command's icon and tooltip.
		moreInfoButton = CreateCommandButton(ToolbarCommands.Help);

		// Build platform: size and resolution, export origin, platform files, preview.
		platformGrid = Grid();
		// 250 pixel preview that OnTextChanged redraws from the current size, resolution, flip and
		// origin values.
		platformPreview = f.CreateImageItem(250, 250, null, null, null);
		platformSizeSection = Group(string.Empty);
		platformSizeGrid = Grid();
		platformWidthInput = Num(nameof(Machine.SizeX));
		platformDepthInput = Num(nameof(Machine.SizeY));
		platformHeightInput = Num(nameof(Machine.SizeZ));
		// Resolutions accept 0; OnTextChanged divides the platform size by them for the inkjet
		// pixel counts.
		resolutionXInput = Int(nameof(Machine.PixelsX), 0, 1000000);
		resolutionYInput = Int(nameof(Machine.PixelsY), 0, 1000000);
		originSection = Group(string.Empty);
		originGrid = Grid();
		originXInput = Num(nameof(Machine.OriginX));
		originYInput = Num(nameof(Machine.OriginY));
		// The corner glyphs with the red dot, drawn as seen from above: front is the bottom edge.
		originFrontLeftButton = Icon(typeof(RectangleSketch));
		originFrontRightButton = Icon(typeof(CircleMarkerCanvas));
		originCenterButton = Icon(typeof(MarkerScene));
		originBackLeftButton = Icon(typeof(LeftDotGlyph));
		originBackRightButton = Icon(typeof(RightDotGlyph));
		platformFileSection = Group(string.Empty);
		platformFileGrid = Grid();
		// Build platform and export file lists use 30 pixel icons; the profile lists use
		// ListIconSize.
		buildPlatformList = f.CreateRenderJob<BuildPlatform>(30);
		addBuildPlatformButton = CreateCommandButton(ToolbarCommands.NewFile);
		editBuildPlatformButton = CreateCommandButton(ToolbarCommands.Configuration);
		duplicateBuildPlatformButton = CreateCommandButton(ToolbarCommands.Copy);
		deleteBuildPlatformButton = CreateCommandButton(ToolbarCommands.DeleteSelection);

		// Properties: material count, move distances, display units and price formula, 3D overlay,
		// platform labels.
		buildPropertiesSection = Group(string.Empty);
		buildPropertiesGrid = Grid();
		// Material count has a floor of 1.
		buildPropertiesInt = Int(nameof(Machine.MaterialCount), 1, 1000);
		buildPropertiesInput1 = Num(nameof(Machine.BuildTableDistanceLow));
		buildPropertiesInput2 = Num(nameof(Machine.BuildTableDistanceHigh));
		buildPropertiesText1 = Text(nameof(Machine.DisplayDensity));
		buildPropertiesText2 = Text(nameof(Machine.DisplayPricePer));
		buildPropertiesText3 = Text(nameof(Machine.DisplayCurrency));
		// Created with the machine's current formula text as its value.
		exportSink = f.CreatePathItem(nameof(Machine.DisplayPriceFormula), machine.DisplayPriceFormula);
		customLabelCheck = Check(nameof(Machine.Display3DOverlay));
		customLabelText = Text(nameof(Machine.Display3DOverlayText));
		platformLabelsSection = Group(string.Empty);
		platformLabelsGrid = Grid();
		platformLabelsCheck = Check(nameof(Machine.PlatformUseCustomLabels));
		platformLabelText1 = Text(nameof(Machine.PlatformLabelXmin));
		platformLabelText2 = Text(nameof(Machine.PlatformLabelXmax));
		platformLabelText3 = Text(nameof(Machine.PlatformLabelYmin));
		platformLabelText4 = Text(nameof(Machine.PlatformLabelYmax));

		// Support and print profiles: command buttons over the list.
		supportProfileGrid = Grid();
		// Profile lists show rows sized by ListIconSize.
		supportProfileList = f.CreateRenderJob<SupportProfile>(ListIconSize);
		createSupportProfileButton = CreateCommandButton(ToolbarCommands.NewFile);
		editSupportProfileButton = CreateCommandButton(ToolbarCommands.Configuration);
		copySupportProfileButton = CreateCommandButton(ToolbarCommands.Copy);
		copySupportProfileToMachineButton = CreateMachinesButton();
		exportSupportProfileButton = CreateCommandButton(ToolbarCommands.ExportSelected);
		importSupportProfileButton = CreateCommandButton(ToolbarCommands.Import);
		defaultSupportProfileButton = CreateCommandButton(ToolbarCommands.MachineSwitch);
		deleteSupportProfileButton = CreateCommandButton(ToolbarCommands.DeleteSelection);
		printProfileGrid = Grid();
		printProfileList = f.CreateRenderJob<PrintProfile>(ListIconSize);
		createPrintProfileButton = CreateCommandButton(ToolbarCommands.NewFile);
		editPrintProfileButton = CreateCommandButton(ToolbarCommands.Configuration);
		copyPrintProfileButton = CreateCommandButton(ToolbarCommands.Copy);
		copyPrintProfileToMachineButton = CreateMachinesButton();
		exportPrintProfileButton = CreateCommandButton(ToolbarCommands.ExportSelected);
		importPrintProfileButton = CreateCommandButton(ToolbarCommands.Import);
		defaultPrintProfileButton = CreateCommandButton(ToolbarCommands.MachineSwitch);
		deletePrintProfileButton = CreateCommandButton(ToolbarCommands.DeleteSelection);

		// Calibration: the light mask (the check is the flag the slicer's LightMaskFilter reads)
		// and the SLA coordinate correction tables.
		lightMaskSection = Group(ResourceStrings.ResourceText028());
		lightMaskGrid = Grid();
		lightMaskButtonsGrid = Grid();
		customLightMaskCheck = Check(nameof(Machine.LightMaskActivated));
		lightMaskPathText = Text(nameof(Machine.LightMaskCustomPath));
		browseLightMaskButton = CreateCommandButton(ToolbarCommands.OpenFile);
		editLightMaskButton = CreateCommandButton(ToolbarCommands.Configuration);
		// Preview of the light mask file; OnTextChanged fills it and a click opens the full image
		// in OnLightMaskImageClick.
		lightMaskImage = f.CreateImageItem(250, 250, null, null, null);
		coordinateCorrectionSection = Group(string.Empty);
		coordinateCorrectionGrid = Grid();
		coordinateCorrectionCheck = Check(nameof(Machine.SlaCoordinateCorrection));
		coordinateCorrectionText1 = Text(nameof(Machine.SlaCoordinateCorrectionX));
		coordinateCorrectionText2 = Text(nameof(Machine.SlaCoordinateCorrectionY));

		// Inkjet: head and swaths; support (offset, pattern, cone and bottom layers) with the
		// pixel counts OnTextChanged writes; the bucket, which the pixel post processor draws.
		inkjetSection = Group(string.Empty);
		inkjetGrid = Grid();
		// OnTextChanged reads whether this selector is on Circular to show the inner radius and to
		// set the PNG check's state.
		inkjetTypeSelector = f.CreateEnumItem<MiteZa.fsettings.InkjetType>(nameof(Machine.InkjetMachineType), string.Empty);
		inkjetDiameterInput = Num(nameof(Machine.InkjetCircularInnerRadiusMm));
		inkjetCircularCheck = Check(nameof(Machine.InkjetCircularOutputPng));
		// Swath count and nozzle count start at 1, so neither can be set to zero here.
		inkjetInt1 = Int(nameof(Machine.NrOfSwaths), 1, 1000);
		inkjetInput1 = Num(nameof(Machine.SwathWidth));
		inkjetInt2 = Int(nameof(Machine.SwathNozzleCount), 1, 1000000);
		inkjetSupportSection = Group(string.Empty);
		inkjetSupportGrid = Grid();
		inkjetSupportCheck = Check(nameof(Machine.InkjetAddSupport));
		inkjetSupportAdvancedCheck = Check(nameof(Machine.InkjetAddSupportInPixelPostProcessor));
		inkjetSupportCheck2 = Check(nameof(Machine.InkjetCalculateLiveSupportVolume));
		supportSizeInput = Num(nameof(Machine.InkjetSupportOffset));
		// The pixel labels are not bound to any property; only OnTextChanged writes them.
		supportSizePixelsLabel = Label();
		supportShapeSelector = f.CreateEnumItem<MiteZa.fsettings.InkjetSupportShape>(nameof(Machine.InkjetSupportShape), string.Empty);
		supportWidthInput = Num(nameof(Machine.InkjetSupportHoleSize));
		supportWidthPixelsLabel = Label();
		supportHeightInput = Num(nameof(Machine.InkjetSupportWallThickness));
		supportHeightPixelsLabel = Label();
		supportShapeInt1 = Int(nameof(Machine.InkjetSupportConeLayers), 0, 100000);
		supportShapeInt2 = Int(nameof(Machine.InkjetSupportBottomLayers), 0, 100000);
		inkjetAdvancedSection = Group(string.Empty);
		inkjetAdvancedGrid = Grid();
		inkjetAdvancedCheck1 = Check(nameof(Machine.InkjetBucketEnabled));
		inkjetAdvancedCheck2 = Check(nameof(Machine.InkjetBucketOnRight));
		inkjetOffsetInput1 = Num(nameof(Machine.InkjetBucketSupportWallWidthMm));
		inkjetOffsetInput2 = Num(nameof(Machine.InkjetBucketModelWallWidthMm));
		inkjetOffsetInput3 = Num(nameof(Machine.InkjetBucketWidthMm));
		inkjetOffsetInput4 = Num(nameof(Machine.InkjetBucketPaddingXDir));
		inkjetOffsetInput5 = Num(nameof(Machine.InkjetBucketPaddingYDir));
		// Bucket count may be 0, unlike the swath counts.
		inkjetAdvancedInt = Int(nameof(Machine.InkjetBucketCount), 0, 1000);
		inkjetOffsetPixelsLabel1 = Label();
		inkjetOffsetPixelsLabel2 = Label();
		inkjetOffsetPixelsLabel3 = Label();
		inkjetOffsetPixelsLabel4 = Label();
		inkjetOffsetPixelsLabel5 = Label();

		// Slice setup: the inkjet grey values of background, model and support; format, file and
		// folder names, flips and preview; G-code; packaging; other export files.
		sliceSetupSection = Group(string.Empty);
		sliceSetupGrid = Grid();
		// Grey values are limited to the 0 to 255 byte range.
		sliceSetupInt1 = Int(nameof(Machine.InkjetBgColor), 0, 255);
		sliceSetupInt2 = Int(nameof(Machine.InkjetModelColor), 0, 255);
		sliceSetupInt3 = Int(nameof(Machine.InkjetSupportColor), 0, 255);
		outputSection = Group(string.Empty);
		outputGrid = Grid();
		outputFormatGrid = Grid();
		sliceFormatSelector = f.CreateObjectItem<ImageListItem>(string.Empty, string.Empty);
		// Each SliceFormat becomes one ImageListItem through CreateEnumListItem, in the order of
		// sliceFormats.
		sliceFormatSelector.FObjects = sliceFormats.Select(CreateEnumListItem).ToList();
		gcodeFileNameLabel = Label();
		gcodeFileNameText = Text(nameof(Machine.SliceFileName));
		outputText = Text(nameof(Machine.SliceJobName));
		flipXCheck = Check(nameof(Machine.FlipX));
		flipYCheck = Check(nameof(Machine.FlipY));
		// 189 pixel output preview on the slice setup tab, redrawn by OnTextChanged.
		outputPreview = f.CreateImageItem(189, 189, null, null, null);
		gcodeOutputNameLabel = Label();
		archiveOutputNameLabel = Label();
		gcodeSection = Group(string.Empty);
		gcodeGrid = Grid();
		gcodeCheck = Check(nameof(Machine.GCodeExportForDlp));
		// Unbound text field; BuildSliceSetupTab makes it read only and OnTextChanged writes the
		// G-code file name into it.
		gcodeFileLabel = Text(string.Empty);
		editGCodeButton = CreateCommandButton(ToolbarCommands.Configuration);
		zipSection = Group(string.Empty);
		zipGrid = Grid();
		zipCheck = Check(nameof(Machine.Zip));
		zipCheck2 = Check(nameof(Machine.DeleteFolderAfterZip));
		outputFileNameText = Text(nameof(Machine.ZipExtension));
		exportFilesSection = Group(string.Empty);
		exportFilesGrid = Grid();
		exportFileList = f.CreateRenderJob<MachineExportFile>(30);
		addExportFileButton = CreateCommandButton(ToolbarCommands.NewFile);
		editExportFileButton = CreateCommandButton(ToolbarCommands.Configuration);
		copyExportFileButton = CreateCommandButton(ToolbarCommands.Copy);
		deleteExportFileButton = CreateCommandButton(ToolbarCommands.DeleteSelection);

		// Workflow, one section per connection; each is titled with the command that uses it.
		// Device connector: type, address, the four parameters (labelled by OnTextChanged) and
		// when to use it.
		deviceConnectorSection = Group(ToolbarCommands.GenericDeviceConnector.GetToolName());
		deviceConnectorGrid = Grid();
		deviceConnectorSelector = f.CreateObjectItem<ImageListItem>(string.Empty, string.Empty);
		// Connector types become selector entries the same way as the slice formats.
		deviceConnectorSelector.FObjects = deviceConnectorTypes.Select(CreateEnumListItem).ToList();
		deviceConnectorText = Text(nameof(Machine.DeviceConnectorMachineAddress));
		deviceConnectorCheck1 = Check(nameof(Machine.DeviceConnectorStartAfterSlicing));
		deviceConnectorCheck2 = Check(nameof(Machine.DeviceConnectorShowInToolPane));
		connectorFieldLabel1 = Label();
		connectorFieldLabel2 = Label();
		connectorFieldLabel3 = Label();
		connectorFieldLabel4 = Label();
		connectorFieldText1 = Text(nameof(Machine.DeviceConnectorParam1));
		connectorFieldText2 = Text(nameof(Machine.DeviceConnectorParam2));
		connectorFieldText3 = Text(nameof(Machine.DeviceConnectorParam3));
		connectorFieldText4 = Text(nameof(Machine.DeviceConnectorParam4));
		// Program started after slicing (two flags, path, name, arguments).
		udpSection = Group(ToolbarCommands.ExternalProgram.GetToolName());
		udpGrid = Grid();
		udpCheck1 = Check(nameof(Machine.ExternalProgram));
		udpCheck2 = Check(nameof(Machine.ExternalProgramSurpressQuestionToOpen));
		udpText1 = Text(nameof(Machine.ExternalProgramPath));
		udpText2 = Text(nameof(Machine.ExternalProgramName));
		udpText3 = Text(nameof(Machine.ExternalProgramArguments));
		// STL link: the program's path (with its icon and a file picker) and the file type.
		externalProgramSection = Group(ToolbarCommands.StlLinkExport.GetToolName());
		externalProgramGrid = Grid();
		externalProgramPathText = Text(nameof(Machine.StlLinkPath));
		stlLinkTypeSelector = f.CreateEnumItem<MiteZa.fsettings.StlLinkTyp>(nameof(Machine.StlLinkFileType), string.Empty);
		browseExternalProgramButton = CreateCommandButton(ToolbarCommands.OpenFile);
		// 16 by 16, the size OnTextChanged scales the program's icon to.
		externalProgramIcon = f.CreateImageItem(16, 16, null, null, null);
		// NanoDLP: flag and address.
		httpUploadSection = Group(ToolbarCommands.NanoDlp.GetToolName());
		httpUploadGrid = Grid();
		httpUploadCheck = Check(nameof(Machine.NanoDLP));
		httpUploadText = Text(nameof(Machine.NanoDLPIPAddress));
		// HTTP upload: address, file and job title parameter names, start after slicing.
		nanoDlpSection = Group(ToolbarCommands.HttpUpload.GetToolName());
		nanoDlpGrid = Grid();
		nanoDlpCheck = Check(nameof(Machine.HttpUploadStartAfterSlicing));
		nanoDlpText1 = Text(nameof(Machine.HttpUploadUrl));
		nanoDlpText2 = Text(nameof(Machine.HttpUploadParamName));
		nanoDlpText3 = Text(nameof(Machine.HttpUploadParamFileName));
		// UDP upload: the two ports and start after slicing.
		stlLinkSection = Group(ToolbarCommands.UdpUpload.GetToolName());
		stlLinkGrid = Grid();
		stlLinkCheck = Check(nameof(Machine.UdpUploadStartAfterSlicing));
		// Port inputs are clamped to 0 to 65535, the range of a UDP port number.
		stlLinkInt1 = Int(nameof(Machine.UdpServerPort), 0, 65535);
		stlLinkInt2 = Int(nameof(Machine.UdpClientPort), 0, 65535);

		// User remarks.
		remarksSection = Group(string.Empty);
		remarksGrid = Grid();
		remarksText = Text(nameof(Machine.UserRemarks));

		// The tab container and one grid per tab.
		tabs = f.CreateScene();
		buildPlatformTab = Grid();
		propertiesTab = Grid();
		supportProfilesTab = Grid();
		printProfilesTab = Grid();
		calibrationTab = Grid();
		inkjetTab = Grid();
		sliceSetupTab = Grid();
		workflowTab = Grid();
		userRemarksTab = Grid();
	}

	/// <summary>
	/// An icon button of the toolbar command that does the same thing, with the command's name as
	/// tooltip, as MachineListView makes its buttons. The handlers are hooked by the Init methods.
	/// </summary>
	private static IFileEntry CreateCommandButton(DocumentBase command)
	{
		return AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, command.CreateThumbnail(null), command.GetToolName());
	}

	/// <summary>
	/// Copying to another machine has no toolbar command; its button shows the machines page's
	/// icon and title (MachineListView), as the machine picker it opens lists those machines.
	/// </summary>
	private static IFileEntry CreateMachinesButton()
	{
		return AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, IconCache.GetIcon(typeof(RectangleSceneSetup), null), ResourceStrings.ResourceText064());
	}

	/// <summary>
	/// A selector entry for one enum value, labelled and pictured as ReflectionMapper describes it.
	/// </summary>
	private static ImageListItem CreateEnumListItem<T>(T value) where T : Enum
	{
		// GetEnumInfo supplies label and thumbnail; the enum value's ToString is kept as the
		// item's second text.
		ImageItem2 info = ReflectionMapper.GetEnumInfo(value);
		return new ImageListItem(info.GetLabel(), value.ToString(), info.Thumbnail);
	}

	/// <summary>
	/// Adds a list's columns: the icon, the name and one per detail line, the last filling the
	/// rest of the width.
	/// </summary>
	private static void AddListColumns<T>(IRenderJob<T> list, int iconSize, int detailCount)
	{
		// Example: detailCount 2 adds icon (iconSize), name (150), detail one (150) and detail two
		// (150, filling). With detailCount 0 the loop adds nothing and the name column fills
		// instead.
		list.ShowMessage(iconSize, string.Empty, false);
		list.ShowMessage(150, string.Empty, detailCount == 0);
		for (int i = 0; i < detailCount; i++)
		{
			list.ShowMessage(150, string.Empty, i == detailCount - 1);
		}
	}

	/// <summary>
	/// A one-column grid with one row per control.
	/// </summary>
	private static void FillGrid(GridLayout grid, params INamedObject[] rows)
	{
		// A single column at 100 so each control takes the full width; rows keep the order of the
		// arguments.
		grid.AddColumns(new float[1] { 100f });
		foreach (INamedObject row in rows)
		{
			grid.AddRow(row);
		}
	}

	/// <summary>
	/// Picture on the left; name with the rename button, the last update and the information
	/// buttons on the right.
	/// </summary>
	private void BuildHeader()
	{
		// Three columns at 40, 30 and 30: the name row uses two cells, the date row a caption text
		// and the label, the button row all three.
		headerInfoGrid.AddColumns(new float[3] { 40f, 30f, 30f });
		headerInfoGrid.AddRow(nameLabel, renameButton);
		headerInfoGrid.AddRow(ResourceStrings.GetString146(), lastUpdatedLabel);
		headerInfoGrid.AddRow(versionHistoryButton, integrationGuideButton, moreInfoButton);
		// The picture column is sized from ThumbnailSize plus 20, i.e. 120, ahead of the
		// information column.
		headerGrid.AddColumn(2, true, ThumbnailSize + 20);
		headerGrid.AddColumn(2, false, 100f);
		headerGrid.AddRow(machineImage, headerInfoGrid);
		headerLabel.AddChild(headerGrid);
	}

	/// <summary>
	/// Size, origin and platform sections on the left (60), the preview on the right (40).
	/// </summary>
	private void BuildPlatformTab()
	{
		FillGrid(platformSizeGrid, platformWidthInput, platformDepthInput, platformHeightInput, resolutionXInput, resolutionYInput);
		platformSizeSection.AddChild(platformSizeGrid);
		// Five equal columns so the five corner buttons share one row; the X and Y inputs each
		// take a row of their own.
		originGrid.AddColumns(new float[5] { 20f, 20f, 20f, 20f, 20f });
		originGrid.AddRow(originXInput);
		originGrid.AddRow(originYInput);
		// Button order in the row is back-left, back-right, centre, front-left, front-right; their
		// handlers set the matching signed half width and half depth.
		originGrid.AddRow(originBackLeftButton, originBackRightButton, originCenterButton, originFrontLeftButton, originFrontRightButton);
		originSection.AddChild(originGrid);
		// Two detail columns, for the STL name and the dead zone text that RefreshBuildPlatforms
		// passes.
		AddListColumns(buildPlatformList, 30, 2);
		platformFileGrid.AddColumns(new float[4] { 25f, 25f, 25f, 25f });
		platformFileGrid.AddRow(addBuildPlatformButton, editBuildPlatformButton, duplicateBuildPlatformButton, deleteBuildPlatformButton);
		platformFileGrid.AddRow(buildPlatformList);
		platformFileSection.AddChild(platformFileGrid);
		FillGrid(platformGrid, platformSizeSection, originSection, platformFileSection);
		// Two cells on one row, matching the 60 and 40 columns Activate gives this tab.
		buildPlatformTab.AddRow(platformGrid, platformPreview);
	}

	/// <summary>
	/// Build properties with the price formula's variable picker (OnShowPartTree), and the
	/// platform labels.
	/// </summary>
	private void BuildPropertiesTab()
	{
		// Made here rather than in the constructor, with OnShowPartTree passed straight in as its
		// handler.
		IFileEntry formulaButton = AppBootstrap.ViewRegistry.CreateFileEntry(OnShowPartTree, ResourceStrings.ResourceString313702585(), null, null);
		buildPropertiesGrid.AddColumns(new float[2] { 70f, 30f });
		buildPropertiesGrid.AddRow(buildPropertiesInt);
		buildPropertiesGrid.AddRow(buildPropertiesInput1);
		buildPropertiesGrid.AddRow(buildPropertiesInput2);
		buildPropertiesGrid.AddRow(buildPropertiesText1);
		buildPropertiesGrid.AddRow(buildPropertiesText2);
		buildPropertiesGrid.AddRow(buildPropertiesText3);
		// Formula field and its picker button share one row across the 70 and 30 columns.
		buildPropertiesGrid.AddRow(exportSink, formulaButton);
		buildPropertiesGrid.AddRow(customLabelCheck);
		buildPropertiesGrid.AddRow(customLabelText);
		buildPropertiesSection.AddChild(buildPropertiesGrid);
		FillGrid(platformLabelsGrid, platformLabelsCheck, platformLabelText1, platformLabelText2, platformLabelText3, platformLabelText4);
		platformLabelsSection.AddChild(platformLabelsGrid);
		propertiesTab.AddRow(buildPropertiesSection);
		propertiesTab.AddRow(platformLabelsSection);
	}

	private void BuildSupportProfilesTab()
	{
		// Three detail columns, matching the three strings RefreshSupportProfiles builds for
		// unrestricted lists.
		AddListColumns(supportProfileList, ListIconSize, 3);
		// Eight equal columns of 12.5 for the eight command buttons in one row, the list below
		// them.
		supportProfileGrid.AddColumns(new float[8] { 12.5f, 12.5f, 12.5f, 12.5f, 12.5f, 12.5f, 12.5f, 12.5f });
		supportProfileGrid.AddRow(createSupportProfileButton, editSupportProfileButton, copySupportProfileButton, copySupportProfileToMachineButton, exportSupportProfileButton, importSupportProfileButton, defaultSupportProfileButton, deleteSupportProfileButton);
		supportProfileGrid.AddRow(supportProfileList);
		supportProfilesTab.AddRow(supportProfileGrid);
	}

	private void BuildPrintProfilesTab()
	{
		// Same layout as the support tab; RefreshPrintProfiles fills the three detail columns with
		// warning lists.
		AddListColumns(printProfileList, ListIconSize, 3);
		printProfileGrid.AddColumns(new float[8] { 12.5f, 12.5f, 12.5f, 12.5f, 12.5f, 12.5f, 12.5f, 12.5f });
		printProfileGrid.AddRow(createPrintProfileButton, editPrintProfileButton, copyPrintProfileButton, copyPrintProfileToMachineButton, exportPrintProfileButton, importPrintProfileButton, defaultPrintProfileButton, deletePrintProfileButton);
		printProfileGrid.AddRow(printProfileList);
		printProfilesTab.AddRow(printProfileGrid);
	}

	/// <summary>
	/// Light mask and coordinate correction; Deactivate shows each by the machine type.
	/// </summary>
	private void BuildCalibrationTab()
	{
		lightMaskButtonsGrid.AddColumns(new float[2] { 50f, 50f });
		lightMaskButtonsGrid.AddRow(browseLightMaskButton, editLightMaskButton);
		lightMaskGrid.AddColumns(new float[2] { 60f, 40f });
		lightMaskGrid.AddRow(customLightMaskCheck);
		lightMaskGrid.AddRow(lightMaskPathText, lightMaskButtonsGrid);
		lightMaskGrid.AddRow(lightMaskImage);
		lightMaskSection.AddChild(lightMaskGrid);
		// Both correction tables are multi-line text fields, side by side in two equal columns.
		coordinateCorrectionText1.SetMultiline(true);
		coordinateCorrectionText2.SetMultiline(true);
		coordinateCorrectionGrid.AddColumns(new float[2] { 50f, 50f });
		coordinateCorrectionGrid.AddRow(coordinateCorrectionCheck);
		coordinateCorrectionGrid.AddRow(coordinateCorrectionText1, coordinateCorrectionText2);
		coordinateCorrectionSection.AddChild(coordinateCorrectionGrid);
		calibrationTab.AddRow(lightMaskSection);
		calibrationTab.AddRow(coordinateCorrectionSection);
	}

	/// <summary>
	/// Each millimetre value is followed by its pixel count.
	/// </summary>
	private void BuildInkjetTab()
	{
		// The general inkjet values use the one-column layout; the two sections below pair each
		// millimetre input with its pixel label.
		FillGrid(inkjetGrid, inkjetTypeSelector, inkjetDiameterInput, inkjetCircularCheck, inkjetInt1, inkjetInput1, inkjetInt2);
		inkjetSection.AddChild(inkjetGrid);
		// 80 and 20 columns: the millimetre input on the left, its pixel count label on the right.
		inkjetSupportGrid.AddColumns(new float[2] { 80f, 20f });
		inkjetSupportGrid.AddRow(inkjetSupportCheck);
		inkjetSupportGrid.AddRow(inkjetSupportCheck2);
		inkjetSupportGrid.AddRow(supportSizeInput, supportSizePixelsLabel);
		inkjetSupportGrid.AddRow(supportShapeSelector);
		inkjetSupportGrid.AddRow(supportWidthInput, supportWidthPixelsLabel);
		inkjetSupportGrid.AddRow(supportHeightInput, supportHeightPixelsLabel);
		inkjetSupportGrid.AddRow(supportShapeInt1);
		inkjetSupportGrid.AddRow(supportShapeInt2);
		inkjetSupportGrid.AddRow(inkjetSupportAdvancedCheck);
		inkjetSupportSection.AddChild(inkjetSupportGrid);
		inkjetAdvancedGrid.AddColumns(new float[2] { 80f, 20f });
		inkjetAdvancedGrid.AddRow(inkjetAdvancedCheck1);
		inkjetAdvancedGrid.AddRow(inkjetAdvancedInt);
		inkjetAdvancedGrid.AddRow(inkjetOffsetInput1, inkjetOffsetPixelsLabel1);
		inkjetAdvancedGrid.AddRow(inkjetOffsetInput2, inkjetOffsetPixelsLabel2);
		inkjetAdvancedGrid.AddRow(inkjetOffsetInput3, inkjetOffsetPixelsLabel3);
		inkjetAdvancedGrid.AddRow(inkjetOffsetInput4, inkjetOffsetPixelsLabel4);
		inkjetAdvancedGrid.AddRow(inkjetOffsetInput5, inkjetOffsetPixelsLabel5);
		inkjetAdvancedGrid.AddRow(inkjetAdvancedCheck2);
		inkjetAdvancedSection.AddChild(inkjetAdvancedGrid);
		inkjetTab.AddRow(inkjetSection);
		inkjetTab.AddRow(inkjetSupportSection);
		inkjetTab.AddRow(inkjetAdvancedSection);
	}

	/// <summary>
	/// Sections follow the machine's section flags; the grey values only apply to inkjet slices.
	/// </summary>
	private void BuildSliceSetupTab()
	{
		FillGrid(outputFormatGrid, sliceFormatSelector, gcodeFileNameLabel, gcodeFileNameText, outputText, flipXCheck, flipYCheck, gcodeOutputNameLabel);
		outputGrid.AddColumns(new float[2] { 60f, 40f });
		outputGrid.AddRow(outputFormatGrid, outputPreview);
		outputSection.AddChild(outputGrid);
		// Each section's state comes from a machine section flag at build time; the grey values
		// section depends on the machine type instead.
		outputSection.SetIsLocked(machine.SectionSliceSetup);
		FillGrid(sliceSetupGrid, sliceSetupInt1, sliceSetupInt2, sliceSetupInt3);
		sliceSetupSection.AddChild(sliceSetupGrid);
		sliceSetupSection.SetIsLocked(machine.Type == MiteZa.fsettings.MachineType.Inkjet);
		gcodeFileLabel.SetReadOnly(true);
		gcodeGrid.AddColumns(new float[2] { 80f, 20f });
		gcodeGrid.AddRow(gcodeCheck);
		gcodeGrid.AddRow(gcodeFileLabel, editGCodeButton);
		gcodeSection.AddChild(gcodeGrid);
		gcodeSection.SetIsLocked(machine.SectionGCode);
		FillGrid(zipGrid, zipCheck, outputFileNameText, archiveOutputNameLabel, zipCheck2);
		zipSection.AddChild(zipGrid);
		zipSection.SetIsLocked(machine.SectionZipOutput);
		// Two detail columns for the type name and preview text RefreshExportFiles passes.
		AddListColumns(exportFileList, 30, 2);
		exportFilesGrid.AddColumns(new float[4] { 25f, 25f, 25f, 25f });
		exportFilesGrid.AddRow(addExportFileButton, editExportFileButton, copyExportFileButton, deleteExportFileButton);
		exportFilesGrid.AddRow(exportFileList);
		exportFilesSection.AddChild(exportFilesGrid);
		exportFilesSection.SetIsLocked(machine.SectionOtherFilesOutput);
		sliceSetupTab.AddRow(outputSection);
		sliceSetupTab.AddRow(sliceSetupSection);
		sliceSetupTab.AddRow(gcodeSection);
		sliceSetupTab.AddRow(zipSection);
		sliceSetupTab.AddRow(exportFilesSection);
	}

	/// <summary>
	/// One section per connection, each shown when the machine's section flag is set.
	/// </summary>
	private void BuildWorkflowTab()
	{
		// 40 and 60 columns so each parameter's label stands left of its field.
		deviceConnectorGrid.AddColumns(new float[2] { 40f, 60f });
		deviceConnectorGrid.AddRow(deviceConnectorSelector);
		deviceConnectorGrid.AddRow(deviceConnectorText);
		deviceConnectorGrid.AddRow(connectorFieldLabel1, connectorFieldText1);
		deviceConnectorGrid.AddRow(connectorFieldLabel2, connectorFieldText2);
		deviceConnectorGrid.AddRow(connectorFieldLabel3, connectorFieldText3);
		deviceConnectorGrid.AddRow(connectorFieldLabel4, connectorFieldText4);
		deviceConnectorGrid.AddRow(deviceConnectorCheck1);
		deviceConnectorGrid.AddRow(deviceConnectorCheck2);
		deviceConnectorSection.AddChild(deviceConnectorGrid);
		deviceConnectorSection.SetIsLocked(machine.SectionDeviceConnector);
		FillGrid(udpGrid, udpCheck1, udpText1, udpText2, udpText3, udpCheck2);
		udpSection.AddChild(udpGrid);
		udpSection.SetIsLocked(machine.SectionExternalProgram);
		// Three columns: a fixed 24 for the program icon, then path and browse button at 80 and
		// 20.
		externalProgramGrid.AddColumn(3, true, 24f);
		externalProgramGrid.AddColumn(3, false, 80f);
		externalProgramGrid.AddColumn(3, false, 20f);
		externalProgramGrid.AddRow(externalProgramIcon, externalProgramPathText, browseExternalProgramButton);
		// null leaves the icon cell empty so the file type selector lines up under the path.
		externalProgramGrid.AddRow(null, stlLinkTypeSelector);
		externalProgramSection.AddChild(externalProgramGrid);
		externalProgramSection.SetIsLocked(machine.SectionStlLinkExport);
		FillGrid(httpUploadGrid, httpUploadCheck, httpUploadText);
		httpUploadSection.AddChild(httpUploadGrid);
		httpUploadSection.SetIsLocked(machine.SectionNanoDLP);
		FillGrid(nanoDlpGrid, nanoDlpText1, nanoDlpText2, nanoDlpText3, nanoDlpCheck);
		nanoDlpSection.AddChild(nanoDlpGrid);
		nanoDlpSection.SetIsLocked(machine.SectionHttpUpload);
		FillGrid(stlLinkGrid, stlLinkInt1, stlLinkInt2, stlLinkCheck);
		stlLinkSection.AddChild(stlLinkGrid);
		stlLinkSection.SetIsLocked(machine.SectionUdpUpload);
		workflowTab.AddRow(deviceConnectorSection);
		workflowTab.AddRow(udpSection);
		workflowTab.AddRow(externalProgramSection);
		workflowTab.AddRow(httpUploadSection);
		workflowTab.AddRow(nanoDlpSection);
		workflowTab.AddRow(stlLinkSection);
	}

	private void BuildUserRemarksTab()
	{
		remarksText.SetMultiline(true);
		remarksGrid.AddColumns(new float[1] { 100f });
		// A caption text row above the remarks field.
		remarksGrid.AddRow(ResourceStrings.GetString134());
		remarksGrid.AddRow(remarksText);
		remarksSection.AddChild(remarksGrid);
		userRemarksTab.AddRow(remarksSection);
	}

	public override void Activate()
	{
		// The build platform tab gets 60 and 40 for its sections and preview; every other tab is a
		// single column.
		buildPlatformTab.AddColumns(new float[2] { 60f, 40f });
		propertiesTab.AddColumns(new float[1] { 100f });
		supportProfilesTab.AddColumns(new float[1] { 100f });
		printProfilesTab.AddColumns(new float[1] { 100f });
		calibrationTab.AddColumns(new float[1] { 100f });
		inkjetTab.AddColumns(new float[1] { 100f });
		sliceSetupTab.AddColumns(new float[1] { 100f });
		workflowTab.AddColumns(new float[1] { 100f });
		userRemarksTab.AddColumns(new float[1] { 100f });
		// The Build methods add rows to the tab grids, so the column setup above has to come
		// first.
		BuildHeader();
		BuildPlatformTab();
		BuildPropertiesTab();
		BuildSupportProfilesTab();
		BuildPrintProfilesTab();
		BuildCalibrationTab();
		BuildInkjetTab();
		BuildSliceSetupTab();
		BuildWorkflowTab();
		BuildUserRemarksTab();
		tabs.SetOrder(850);
		// Each tab's scene name is its MachineViewTab member name; OnSelected and OnTabChanged
		// parse GetSceneName back with Enum.Parse, so these names must stay enum names.
		tabs.AddLinkedObject(MiteZa.fui.Configuration.Panels.MachineViewTab.BuildPlatformTab.ToString(), ResourceStrings.GetText208(), buildPlatformTab, false, null);
		tabs.AddLinkedObject(MiteZa.fui.Configuration.Panels.MachineViewTab.PropertiesTab.ToString(), ResourceStrings.ResourceString313729734(), propertiesTab, true, null);
		tabs.AddLinkedObject(MiteZa.fui.Configuration.Panels.MachineViewTab.SupportProfilesTab.ToString(), ResourceStrings.LocalizedString2842(), supportProfilesTab, false, null);
		tabs.AddLinkedObject(MiteZa.fui.Configuration.Panels.MachineViewTab.PrintProfilesTab.ToString(), ResourceStrings.ResourceString313702958(), printProfilesTab, false, null);
		tabs.AddLinkedObject(MiteZa.fui.Configuration.Panels.MachineViewTab.MachineCalibrationTab.ToString(), ResourceStrings.ResourceText057(), calibrationTab, false, null);
		tabs.AddLinkedObject(MiteZa.fui.Configuration.Panels.MachineViewTab.InkjetTab.ToString(), ResourceStrings.LocalizedString192(), inkjetTab, false, null);
		tabs.AddLinkedObject(MiteZa.fui.Configuration.Panels.MachineViewTab.SliceSetupTab.ToString(), ResourceStrings.LocalizedString1602(), sliceSetupTab, false, null);
		tabs.AddLinkedObject(MiteZa.fui.Configuration.Panels.MachineViewTab.WorkFlowTab.ToString(), ResourceStrings.GetString193(), workflowTab, true, null);
		tabs.AddLinkedObject(MiteZa.fui.Configuration.Panels.MachineViewTab.UserRemarksTab.ToString(), ResourceStrings.GetString133(), userRemarksTab, false, null);
		// Header and tab scene go into the panel handle, which Deactivate's ReadParameters and
		// CanActivate's WriteParameters both work on.
		GetHandle().AddItems(new INamedObject[2] { headerLabel, tabs });
	}

	private void OnTabChanged(object sender, EventArgs e)
	{
		// Skipped while OnSelected is switching tabs.
		if (!isChangingTab)
		{
			// OnSelected runs first, so a restricted tab is left before the scene name below
			// decides which list to reload.
			OnSelected();
			MiteZa.fui.Configuration.Panels.MachineViewTab machineViewTab = (MiteZa.fui.Configuration.Panels.MachineViewTab)Enum.Parse(typeof(MiteZa.fui.Configuration.Panels.MachineViewTab), tabs.GetSceneName());
			// Profile lists are rebuilt whenever their tab is chosen, picking up changes made
			// elsewhere.
			if (machineViewTab == MiteZa.fui.Configuration.Panels.MachineViewTab.PrintProfilesTab)
			{
				this.RefreshPrintProfiles();
			}
			if (machineViewTab == MiteZa.fui.Configuration.Panels.MachineViewTab.SupportProfilesTab)
			{
				RefreshSupportProfiles();
			}
		}
	}

	public override void OnSelected()
	{
		isChangingTab = true;
		MiteZa.fui.Configuration.Panels.MachineViewTab machineViewTab = (MiteZa.fui.Configuration.Panels.MachineViewTab)Enum.Parse(typeof(MiteZa.fui.Configuration.Panels.MachineViewTab), tabs.GetSceneName());
		// Redirects only when there are restrictions, the chosen tab is one of them and
		// IsSelectedMachine is false; the build platform tab is the fallback.
		if (restrictedTabs.Count > 0 && restrictedTabs.Contains(machineViewTab) && !IsSelectedMachine())
		{
			tabs.SetSceneName(MiteZa.fui.Configuration.Panels.MachineViewTab.BuildPlatformTab.ToString());
		}
		isChangingTab = false;
	}

	public bool IsSelectedMachine()
	{
		// Nothing is cached, so every tab selection asks LicenseGate again with the stored
		// password and the machine Id.
		return LicenseGate.IsValidForGuid(SelectedMachineId, machine.Id);
	}

	public override void Deactivate()
	{
		// Handlers are attached before the values are loaded; any of them that fire during
		// ReadParameters reach OnTextChanged, which still returns at once because isLoaded is
		// false.
		InitHeader();
		InitBuildPlatform();
		InitProperties();
		InitSupportProfiles();
		InitPrintProfiles();
		InitCalibration();
		InitInkjet();
		InitSliceSetup();
		InitWorkflow();
		// Fills the controls from the machine's properties by name; the slice format and connector
		// selectors are unbound and are set by index right after.
		ReflectionMapper.ReadParameters(machine, GetHandle());
		SelectSliceFormat(machine.SliceFormatId);
		SelectConnectorType(machine.DeviceConnectorType);
		// By machine type: DLP, SLA and DLPSLA remove the inkjet tab, Inkjet removes the
		// calibration tab, and SLA also passes false to SetIsLocked on both resolution inputs. Any
		// other type keeps all tabs here.
		if (machine.Type == MiteZa.fsettings.MachineType.DLP)
		{
			lightMaskSection.SetIsLocked(machine.SectionLightMask);
			coordinateCorrectionSection.SetIsLocked(false);
			tabs.RemoveObject(MiteZa.fui.Configuration.Panels.MachineViewTab.InkjetTab.ToString());
		}
		else if (machine.Type == MiteZa.fsettings.MachineType.SLA)
		{
			lightMaskSection.SetIsLocked(false);
			coordinateCorrectionSection.SetIsLocked(machine.SectionSlaCoordinateCorrection);
			resolutionXInput.SetIsLocked(false);
			resolutionYInput.SetIsLocked(false);
			tabs.RemoveObject(MiteZa.fui.Configuration.Panels.MachineViewTab.InkjetTab.ToString());
		}
		else if (machine.Type == MiteZa.fsettings.MachineType.Inkjet)
		{
			lightMaskSection.SetIsLocked(false);
			coordinateCorrectionSection.SetIsLocked(false);
			tabs.RemoveObject(MiteZa.fui.Configuration.Panels.MachineViewTab.MachineCalibrationTab.ToString());
		}
		else if (machine.Type == MiteZa.fsettings.MachineType.DLPSLA)
		{
			lightMaskSection.SetIsLocked(machine.SectionLightMask);
			coordinateCorrectionSection.SetIsLocked(machine.SectionSlaCoordinateCorrection);
			tabs.RemoveObject(MiteZa.fui.Configuration.Panels.MachineViewTab.InkjetTab.ToString());
		}
		// A tab is removed when every section flag it hosts is false; a machine with none of
		// platform size, dead zone, origin or 3D file loses the build platform tab.
		if (!machine.SectionPlatformSize && !machine.SectionDeadZone && !machine.SectionPrinterOrigin && !machine.SectionPlatform3DFile)
		{
			tabs.RemoveObject(MiteZa.fui.Configuration.Panels.MachineViewTab.BuildPlatformTab.ToString());
		}
		if (!machine.SectionPlatformLabels && !machine.SectionBuildProperties)
		{
			tabs.RemoveObject(MiteZa.fui.Configuration.Panels.MachineViewTab.PropertiesTab.ToString());
		}
		if (!machine.SectionLightMask && !machine.SectionSlaCoordinateCorrection)
		{
			tabs.RemoveObject(MiteZa.fui.Configuration.Panels.MachineViewTab.MachineCalibrationTab.ToString());
		}
		if (!machine.SectionSliceSetup && !machine.SectionGCode && !machine.SectionOtherFilesOutput && !machine.SectionZipOutput)
		{
			tabs.RemoveObject(MiteZa.fui.Configuration.Panels.MachineViewTab.SliceSetupTab.ToString());
		}
		if (!machine.SectionDeviceConnector && !machine.SectionStlLinkExport && !machine.SectionExternalProgram && !machine.SectionUdpUpload && !machine.SectionHttpUpload && !machine.SectionNanoDLP)
		{
			tabs.RemoveObject(MiteZa.fui.Configuration.Panels.MachineViewTab.WorkFlowTab.ToString());
		}
		// Only from here on does OnTextChanged run; this first call fills previews, pixel labels
		// and visibility for the loaded values.
		isLoaded = true;
		OnTextChanged();
		// Tab change events and message bus subscriptions start last; Reset removes the
		// subscriptions.
		tabs.AddSceneChanged(OnTabChanged);
		MessageBus.GetInstance().Subscribe<IdentifiedElement>(OnPrintProfilesChanged, default(Guid));
		MessageBus.GetInstance().Subscribe<ObjectIdentity>(OnSupportProfilesChanged, default(Guid));
	}

	public override bool CanActivate()
	{
		// Control values go back into the machine by name, then the two index-based selectors
		// follow. The method always returns false.
		ReflectionMapper.WriteParameters(machine, GetHandle());
		machine.SliceFormatId = GetSelectedSliceFormat();
		machine.DeviceConnectorType = GetSelectedConnectorType();
		return false;
	}

	public override void OnTextChanged(string tabName = null)
	{
		// Calls made before Deactivate finishes do nothing.
		if (isLoaded)
		{
			// A non-empty tabName first switches to that tab.
			if (!string.IsNullOrEmpty(tabName))
			{
				tabs.SetSceneName(tabName);
			}
			// Drawn from the current input values, not the stored machine values, together with
			// the machine's dead zone flag and type.
			platformPreview.SetThumbnail(MachineHelpers.RenderPlatformPreview(250, flipXCheck.GetValue(), flipYCheck.GetValue(), platformWidthInput.GetValue(), platformDepthInput.GetValue(), resolutionXInput.GetValue(), resolutionYInput.GetValue(), machine.SectionDeadZone, 0f, 0f, 0f, 0f, originXInput.GetValue(), originYInput.GetValue(), (int)machine.Type, false, false, 332f));
			// Each set of label fields shows only while its check is selected.
			platformLabelText1.SetIsVisible(platformLabelsCheck.GetValue());
			platformLabelText2.SetIsVisible(platformLabelsCheck.GetValue());
			platformLabelText3.SetIsVisible(platformLabelsCheck.GetValue());
			platformLabelText4.SetIsVisible(platformLabelsCheck.GetValue());
			customLabelText.SetIsVisible(customLabelCheck.GetValue());
			coordinateCorrectionText1.SetIsVisible(coordinateCorrectionCheck.GetValue());
			coordinateCorrectionText2.SetIsVisible(coordinateCorrectionCheck.GetValue());
			// Reads the stored machine path, not the text box; the decoded bitmap is disposed at
			// the end of the block, so the image gets a copy.
			if (!string.IsNullOrEmpty(machine.LightMaskCustomPath) && File.Exists(machine.LightMaskCustomPath))
			{
				using SKBitmap lightMask = SKBitmap.Decode(machine.LightMaskCustomPath);
				lightMaskImage.SetThumbnail(lightMask.Copy());
			}
			// Both follow whether the inkjet type is Circular.
			inkjetCircularCheck.SetIsLocked(inkjetTypeSelector.GetSelectedValue() == MiteZa.fsettings.InkjetType.Circular);
			inkjetDiameterInput.SetIsVisible(inkjetTypeSelector.GetSelectedValue() == MiteZa.fsettings.InkjetType.Circular);
			if (machine.Type == MiteZa.fsettings.MachineType.Inkjet)
			{
				// Millimetres per pixel on each axis. Example: width 120 mm at 1200 pixels gives
				// 0.1 mm, so a 0.55 mm support offset shows 5 pixels, the cast truncating 5.5.
				// With a positive width and a resolution of 0, float division gives an infinite
				// size and a finite value then counts 0 pixels.
				float pixelSizeX = platformWidthInput.GetValue() / resolutionXInput.GetValue();
				float pixelSizeY = platformDepthInput.GetValue() / resolutionYInput.GetValue();
				int pixels;
				pixels = (int)(supportSizeInput.GetValue() / pixelSizeX);
				supportSizePixelsLabel.SetText(pixels + StringPool.GetString(313602604));
				pixels = (int)(supportWidthInput.GetValue() / pixelSizeX);
				supportWidthPixelsLabel.SetText(pixels + StringPool.GetString(313602604));
				pixels = (int)(supportHeightInput.GetValue() / pixelSizeX);
				supportHeightPixelsLabel.SetText(pixels + StringPool.GetString(313602604));
				pixels = (int)(inkjetOffsetInput1.GetValue() / pixelSizeX);
				inkjetOffsetPixelsLabel1.SetText(pixels + StringPool.GetString(313602604));
				pixels = (int)(inkjetOffsetInput2.GetValue() / pixelSizeX);
				inkjetOffsetPixelsLabel2.SetText(pixels + StringPool.GetString(313602604));
				pixels = (int)(inkjetOffsetInput3.GetValue() / pixelSizeX);
				inkjetOffsetPixelsLabel3.SetText(pixels + StringPool.GetString(313602604));
				pixels = (int)(inkjetOffsetInput4.GetValue() / pixelSizeX);
				inkjetOffsetPixelsLabel4.SetText(pixels + StringPool.GetString(313602604));
				// The Y padding is the only value divided by the Y pixel size; every other count
				// above uses X.
				pixels = (int)(inkjetOffsetInput5.GetValue() / pixelSizeY);
				inkjetOffsetPixelsLabel5.SetText(pixels + StringPool.GetString(313602604));
			}
			// With support off all support controls hide; with it on, hole size, wall thickness
			// and cone layers also need a shape other than None, while bottom layers show whatever
			// the shape.
			if (inkjetSupportCheck.GetValue())
			{
				inkjetSupportAdvancedCheck.SetIsVisible(true);
				supportSizeInput.SetIsVisible(true);
				supportShapeSelector.SetIsVisible(true);
				bool flag = supportShapeSelector.GetSelectedValue() != InkjetSupportShape.None;
				supportWidthInput.SetIsVisible(flag);
				supportHeightInput.SetIsVisible(flag);
				supportShapeInt1.SetIsVisible(flag);
				supportShapeInt2.SetIsVisible(true);
			}
			else
			{
				inkjetSupportAdvancedCheck.SetIsVisible(false);
				supportSizeInput.SetIsVisible(false);
				supportShapeSelector.SetIsVisible(false);
				supportWidthInput.SetIsVisible(false);
				supportHeightInput.SetIsVisible(false);
				supportShapeInt1.SetIsVisible(false);
				supportShapeInt2.SetIsVisible(false);
			}
			// The bucket section shows only if the post processor check is selected and visible
			// and support is on; that check's visibility was set just above, so this line must
			// follow those steps.
			inkjetAdvancedSection.SetIsVisible(inkjetSupportAdvancedCheck.GetValue() && inkjetSupportAdvancedCheck.GetIsVisible() && inkjetSupportCheck.GetValue());
			// Output preview from the same inputs, differing from the platform preview only in
			// size, one flag and the last argument.
			outputPreview.SetThumbnail(MachineHelpers.RenderPlatformPreview(189, flipXCheck.GetValue(), flipYCheck.GetValue(), platformWidthInput.GetValue(), platformDepthInput.GetValue(), resolutionXInput.GetValue(), resolutionYInput.GetValue(), machine.SectionDeadZone, 0f, 0f, 0f, 0f, originXInput.GetValue(), originYInput.GetValue(), (int)machine.Type, true, false, 133f));
			// Read from the machine rather than a control, so OnEditGCodeClick calls this method
			// after its page has changed the name.
			gcodeFileLabel.SetText(ResourceStrings.ResourceString321() + StringPool.GetString(313760777) + machine.GcodeFilename);
			if (GetChecked())
			{
				// Container formats unlock the G-code name fields and put the output name on the
				// archive label; other formats lock them and put it on the G-code label. Either
				// way the other label is cleared, and the name comes from GetOutputFileName with
				// the extension text.
				if (PrintJob.IsContainerFormat(GetSelectedSliceFormat()))
				{
					gcodeFileNameText.SetIsLocked(false);
					gcodeFileNameLabel.SetIsLocked(false);
					gcodeOutputNameLabel.SetText(string.Empty);
					archiveOutputNameLabel.SetText(StringPool.GetString(313757245) + PrintJob.GetOutputFileName(GetSelectedSliceFormat(), outputFileNameText.GetText()));
				}
				else
				{
					gcodeFileNameText.SetIsLocked(true);
					gcodeFileNameLabel.SetIsLocked(true);
					gcodeOutputNameLabel.SetText(StringPool.GetString(313757245) + PrintJob.GetOutputFileName(GetSelectedSliceFormat(), outputFileNameText.GetText()));
					archiveOutputNameLabel.SetText(string.Empty);
				}
			}
			// Cleared first, so an empty, missing or failing path leaves no stale icon; any
			// exception while loading clears it again.
			externalProgramIcon.SetThumbnail(null);
			try
			{
				if (!string.IsNullOrEmpty(externalProgramPathText.GetText()) && File.Exists(externalProgramPathText.GetText()))
				{
					// The icon comes from the printer service's LoadImage and is scaled to 16 by
					// 16; a null result keeps the cleared state.
					SKBitmap programIcon = AppBootstrap.GetPrinterService().LoadImage(externalProgramPathText.GetText());
					if (programIcon != null)
					{
						externalProgramIcon.SetThumbnail(SkiaHelpers.ResizeBitmap(programIcon, 16, 16));
					}
				}
			}
			catch (Exception)
			{
				externalProgramIcon.SetThumbnail(null);
			}
			// An instance is made for the selected type only to read its strings; a null connector
			// leaves the four rows as they were.
			DeviceConnectorBase connector = DeviceConnectorBase.CreateConnector(GetSelectedConnectorType());
			if (connector != null)
			{
				// Row n gets the nth string as its label and true passed to SetIsLocked on label
				// and field; rows past the list get false. Example: two strings set rows one and
				// two and give false to rows three and four. Strings past the fourth are not
				// shown.
				List<string> list = connector.GetValidationErrors();
				if (list.Count > 0)
				{
					connectorFieldLabel1.SetIsLocked(true);
					connectorFieldText1.SetIsLocked(true);
					connectorFieldLabel1.SetText(list[0]);
				}
				else
				{
					connectorFieldLabel1.SetIsLocked(false);
					connectorFieldText1.SetIsLocked(false);
				}
				if (list.Count > 1)
				{
					connectorFieldLabel2.SetIsLocked(true);
					connectorFieldText2.SetIsLocked(true);
					connectorFieldLabel2.SetText(list[1]);
				}
				else
				{
					connectorFieldLabel2.SetIsLocked(false);
					connectorFieldText2.SetIsLocked(false);
				}
				if (list.Count > 2)
				{
					connectorFieldLabel3.SetIsLocked(true);
					connectorFieldText3.SetIsLocked(true);
					connectorFieldLabel3.SetText(list[2]);
				}
				else
				{
					connectorFieldLabel3.SetIsLocked(false);
					connectorFieldText3.SetIsLocked(false);
				}
				if (list.Count > 3)
				{
					connectorFieldLabel4.SetIsLocked(true);
					connectorFieldText4.SetIsLocked(true);
					connectorFieldLabel4.SetText(list[3]);
				}
				else
				{
					connectorFieldLabel4.SetIsLocked(false);
					connectorFieldText4.SetIsLocked(false);
				}
			}
		}
	}

	private void InitHeader()
	{
		// Each information button's state follows whether its text or URL is present; the handlers
		// check the text again before opening anything.
		versionHistoryButton.SetIsLocked(!string.IsNullOrEmpty(machine.VersionHistory));
		integrationGuideButton.SetIsLocked(!string.IsNullOrEmpty(machine.IntegrationGuide));
		moreInfoButton.SetIsLocked(!string.IsNullOrEmpty(machine.MoreInformationUrl));
		lastUpdatedLabel.SetText(machine.LastUpdated.ToString());
		UpdateMachineImage(false);
		nameLabel.SetText(machine.Name);
		// AddNameChanged is how the buttons and clickable images in this class get their click
		// handlers.
		renameButton.AddNameChanged(OnRenameClick);
		moreInfoButton.AddNameChanged(OnMoreInfoClick);
		integrationGuideButton.AddNameChanged(OnIntegrationGuideClick);
		versionHistoryButton.AddNameChanged(OnVersionHistoryClick);
		// The picture works as a button: a click picks a new image and hovering redraws it with
		// the hovered flag.
		machineImage.AddNameChanged(OnMachineImageClick);
		machineImage.AddMouseEnter(OnMachineImageEnter);
		machineImage.AddMouseLeave(OnMachineImageLeave);
	}

	private void UpdateMachineImage(bool hovered)
	{
		// Rendered from the machine at ThumbnailSize on every call, with nothing cached.
		machineImage.SetThumbnail(MachineHelpers.RenderMachineThumbnail(machine, ThumbnailSize, hovered, false));
	}

	private void InitBuildPlatform()
	{
		originFrontLeftButton.AddNameChanged(OnOriginFrontLeftClick);
		originFrontRightButton.AddNameChanged(OnOriginFrontRightClick);
		originBackLeftButton.AddNameChanged(OnOriginBackLeftClick);
		// Back-right takes positive half width and half depth; a 120 by 68 platform puts the
		// origin at (60, 34).
		originBackRightButton.AddNameChanged(delegate
		{
			originXInput.SetValue(platformWidthInput.GetValue() / 2f);
			originYInput.SetValue(platformDepthInput.GetValue() / 2f);
			OnTextChanged();
		});
		originCenterButton.AddNameChanged(OnOriginCenterClick);
		// Size and resolution edits only redraw; they never move the origin.
		platformWidthInput.AddValueChanged(delegate
		{
			OnTextChanged();
		});
		platformDepthInput.AddValueChanged(delegate
		{
			OnTextChanged();
		});
		platformHeightInput.AddValueChanged(OnPlatformHeightChanged);
		resolutionXInput.AddChanged(OnResolutionXChanged);
		resolutionYInput.AddChanged(delegate
		{
			OnTextChanged();
		});
		// platformSizeSection always receives true, unlike the origin and platform file sections,
		// which follow their section flags.
		originSection.SetIsLocked(machine.SectionPrinterOrigin);
		platformSizeSection.SetIsLocked(true);
		platformFileSection.SetIsLocked(machine.SectionPlatform3DFile);
		addBuildPlatformButton.AddNameChanged(OnAddBuildPlatformClick);
		editBuildPlatformButton.AddNameChanged(delegate
		{
			// Uses the first selected platform; UpdateBuildPlatformButtons shows this button only
			// for exactly one selection.
			EditBuildPlatform(buildPlatformList.GetResults()[0], false);
		});
		duplicateBuildPlatformButton.AddNameChanged(delegate
		{
			// The duplicate is made for this machine, added to its list and shown by rebuilding
			// the list.
			BuildPlatform item = BuildPlatformTools.DuplicatePlatform(buildPlatformList.GetResults()[0], machine.Id);
			machine.buildplatforms.Add(item);
			RefreshBuildPlatforms();
			OnTextChanged();
		});
		deleteBuildPlatformButton.AddNameChanged(delegate
		{
			// After confirmation every selected platform is removed, the list rebuilt and the
			// session's component cache released.
			if (AppBootstrap.GetLogger().Confirm(ResourceStrings.GetText121(), ResourceStrings.GetText119()))
			{
				List<BuildPlatform> selected = buildPlatformList.GetResults();
				foreach (BuildPlatform item in selected)
				{
					machine.buildplatforms.Remove(item);
				}
				RefreshBuildPlatforms();
				OnTextChanged();
				PrintSession.ReleaseComponentCache();
			}
		});
		// The list's finished event recomputes which buttons show for the new selection.
		buildPlatformList.AddFinished(delegate
		{
			UpdateBuildPlatformButtons();
		});
		// Its progress event opens the editor only for a single selection.
		buildPlatformList.AddProgressChanged(OnBuildPlatformDoubleClick);
		RefreshBuildPlatforms();
	}

	private void RefreshBuildPlatforms()
	{
		buildPlatformList.Clear();
		// Sorted by name for display only; the machine's own list keeps its order.
		foreach (BuildPlatform item in machine.buildplatforms.OrderBy((BuildPlatform m) => m.BpName).ToList())
		{
			// The icon is a 16 pixel circle in the platform's STL colour; the two detail strings
			// fill the two detail columns from BuildPlatformTab.
			buildPlatformList.Add(item, SkiaHelpers.CreateCircleIcon(SkiaHelpers.ParseColor(item.BpPlatformStlColor), 16, 16, false), item.BpName, new string[2]
			{
				BuildPlatformTools.GetStlDisplayName(item),
				BuildPlatformTools.DescribeDeadZone(item)
			});
		}
		UpdateBuildPlatformButtons();
	}

	private void UpdateBuildPlatformButtons()
	{
		int selectedCount = buildPlatformList.GetResults().Count();
		addBuildPlatformButton.SetIsVisible(true);
		editBuildPlatformButton.SetIsVisible(selectedCount == 1);
		duplicateBuildPlatformButton.SetIsVisible(selectedCount == 1);
		// Delete needs a selection that leaves at least one platform: with 3 platforms, selecting
		// 1 or 2 shows it and selecting all 3 hides it.
		deleteBuildPlatformButton.SetIsVisible(selectedCount > 0 && selectedCount != machine.buildplatforms.Count);
	}

	private void EditBuildPlatform(BuildPlatform platform, bool isNew)
	{
		// The editor gets the machine and the isNew flag; list and previews are rebuilt afterwards
		// whatever the editor did.
		new BuildPlatformEditor(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313602588), true), platform, machine, isNew).Update();
		RefreshBuildPlatforms();
		OnTextChanged();
	}

	private void InitProperties()
	{
		// Both sections take their machine section flags.
		buildPropertiesSection.SetIsLocked(machine.SectionBuildProperties);
		platformLabelsSection.SetIsLocked(machine.SectionPlatformLabels);
		platformLabelsCheck.AddSelectionChanged(OnPlatformLabelsChanged);
		customLabelCheck.AddSelectionChanged(OnCustomLabelChanged);
	}

	private void InitSupportProfiles()
	{
		// Each button's SetIsLocked receives whether the machine's allowed commands include that
		// button's command.
		createSupportProfileButton.SetIsLocked(supportProfileCommands.Contains(MiteZa.fui.Configuration.Panels.SupportProfileCommand.Create));
		copySupportProfileButton.SetIsLocked(supportProfileCommands.Contains(MiteZa.fui.Configuration.Panels.SupportProfileCommand.Copy));
		exportSupportProfileButton.SetIsLocked(supportProfileCommands.Contains(MiteZa.fui.Configuration.Panels.SupportProfileCommand.Export));
		importSupportProfileButton.SetIsLocked(supportProfileCommands.Contains(MiteZa.fui.Configuration.Panels.SupportProfileCommand.Import));
		copySupportProfileToMachineButton.SetIsLocked(supportProfileCommands.Contains(MiteZa.fui.Configuration.Panels.SupportProfileCommand.CopyToOtherMachine));
		deleteSupportProfileButton.SetIsLocked(supportProfileCommands.Contains(MiteZa.fui.Configuration.Panels.SupportProfileCommand.Delete));
		defaultSupportProfileButton.SetIsLocked(supportProfileCommands.Contains(MiteZa.fui.Configuration.Panels.SupportProfileCommand.Default));
		editSupportProfileButton.SetIsLocked(supportProfileCommands.Contains(MiteZa.fui.Configuration.Panels.SupportProfileCommand.Edit));
		supportProfileList.AddFinished(OnSupportProfileSelectionChanged);
		// The list's progress event opens the editor only for a single selection.
		supportProfileList.AddProgressChanged(delegate
		{
			if (supportProfileList.GetResults().Count() == 1)
			{
				EditSupportProfile(supportProfileList.GetResults()[0], false);
			}
		});
		supportProfileList.AddFailed(delegate
		{
			// The list's failed event reloads it only while GetChecked is true.
			if (GetChecked())
			{
				RefreshSupportProfiles();
			}
		});
		createSupportProfileButton.AddNameChanged(OnCreateSupportProfileClick);
		copySupportProfileButton.AddNameChanged(OnCopySupportProfileClick);
		deleteSupportProfileButton.AddNameChanged(delegate
		{
			// Nothing happens without a selection and a confirmation.
			if (supportProfileList.GetResults().Count() > 0 && AppBootstrap.GetLogger().Confirm(ResourceStrings.GetText121(), ResourceStrings.GetText119()))
			{
				bool currentDeleted = false;
				List<SupportProfile> selected = supportProfileList.GetResults();
				// Each removed profile is passed to SupportProfileSelected, when set, and compared
				// with the session's current support profile.
				foreach (SupportProfile supportProfile in selected)
				{
					machine.supportprofiles.Remove(supportProfile);
					if (PrintSession.GetCurrentSupportProfile() == supportProfile)
					{
						currentDeleted = true;
					}
					UiTheme.SupportProfileSelected?.Invoke(supportProfile);
				}
				this.RefreshSupportProfiles();
				// If the current profile was among them, the session switches to the first support
				// profile of its current machine; First needs that list to hold at least one
				// profile.
				if (currentDeleted)
				{
					PrintSession.SelectSupportProfile(PrintSession.GetCurrentMachine().supportprofiles.First().SId);
				}
			}
		});
		editSupportProfileButton.AddNameChanged(delegate
		{
			if (supportProfileList.GetResults().Count() == 1)
			{
				EditSupportProfile(supportProfileList.GetResults().First(), false);
			}
		});
		defaultSupportProfileButton.AddNameChanged(OnDefaultSupportProfileClick);
		exportSupportProfileButton.AddNameChanged(OnExportSupportProfileClick);
		importSupportProfileButton.AddNameChanged(OnImportSupportProfileClick);
		copySupportProfileToMachineButton.AddNameChanged(OnCopySupportProfileToMachineClick);
		// Fills the list once while the handlers are set up.
		this.RefreshSupportProfiles();
	}

	private void RefreshSupportProfiles()
	{
		supportProfileList.Clear();
		// Sorted by name for display only; the machine's list keeps its order.
		foreach (SupportProfile item in machine.supportprofiles.OrderBy((SupportProfile m) => m.SName).ToList())
		{
			// Restricted lists get icon and name with an empty detail array, and continue skips
			// the detail text below.
			if (supportProfilesRestricted)
			{
				supportProfileList.Add(item, item.RenderPreview(ListIconSize, false), item.SName, new string[0]);
				continue;
			}
			SKBitmap icon = item.RenderPreview(ListIconSize, false);
			string[] details = new string[3];
			// Three detail blocks of lines joined with Environment.NewLine: density, top diameter
			// and critical angle; placement and foot height; middle diameter, structure and foot
			// labels. Number formats and unit suffixes come from StringPool.
			details[0] = ResourceStrings.ResourceString101() + StringPool.GetString(313760777) + item.Density.ToString(StringPool.GetString(313763240)) + Environment.NewLine + ResourceStrings.GetString025() + StringPool.GetString(313760777) + item.GetTopDiameter().ToString(StringPool.GetString(313765072)) + StringPool.GetString(313765065) + Environment.NewLine + ResourceStrings.ResourceString024() + StringPool.GetString(313760777) + item.CriticalAngle.ToString(StringPool.GetString(313763359));
			details[1] = item.GetPlacementLabel() + Environment.NewLine + ResourceStrings.ResourceString116() + StringPool.GetString(313760777) + item.GetFootHeight().ToString(StringPool.GetString(313765072)) + StringPool.GetString(313765065);
			details[2] = ResourceStrings.LocalizedString099() + StringPool.GetString(313760777) + item.GetMiddleDiameter().ToString(StringPool.GetString(313765072)) + StringPool.GetString(313765065) + Environment.NewLine + item.GetStructureLabel() + Environment.NewLine + item.GetFootLabel();
			supportProfileList.Add(item, icon, item.SName, details);
		}
		UpdateSupportProfileButtons();
	}

	private void UpdateSupportProfileButtons()
	{
		// unlockedCount counts selected profiles with SLocked false, so selectedCount equal to it
		// means no locked profile is selected. Example: two unlocked plus one locked selected
		// gives 2 and 3, which hides edit, copy, delete, copy to machine and export.
		int unlockedCount = supportProfileList.GetResults().Where((SupportProfile p) => !p.SLocked).Count();
		int selectedCount = supportProfileList.GetResults().Count();
		createSupportProfileButton.SetIsVisible(true);
		defaultSupportProfileButton.SetIsVisible(selectedCount == 1);
		editSupportProfileButton.SetIsVisible(unlockedCount == 1 && selectedCount == unlockedCount);
		copySupportProfileButton.SetIsVisible(unlockedCount > 0 && selectedCount == unlockedCount);
		// Delete also keeps at least one profile on the machine, and copying to a machine needs
		// more than one machine in the app settings.
		deleteSupportProfileButton.SetIsVisible(unlockedCount > 0 && selectedCount == unlockedCount && machine.supportprofiles.Count != selectedCount);
		copySupportProfileToMachineButton.SetIsVisible(unlockedCount > 0 && selectedCount == unlockedCount && PrintSession.GetAppSettings().Machines2.Count > 1);
		exportSupportProfileButton.SetIsVisible(unlockedCount > 0 && selectedCount == unlockedCount);
	}

	private void EditSupportProfile(SupportProfile profile, bool isNew)
	{
		// Existing locked profiles are never opened; a new one needs both the Create and the Edit
		// command.
		if (profile.SLocked && !isNew)
		{
			return;
		}
		if (isNew)
		{
			if (!supportProfileCommands.Contains(MiteZa.fui.Configuration.Panels.SupportProfileCommand.Create))
			{
				return;
			}
			if (!supportProfileCommands.Contains(MiteZa.fui.Configuration.Panels.SupportProfileCommand.Edit))
			{
				return;
			}
		}
		SupportSettingsPage page = new SupportSettingsPage(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313602568), true), profile);
		page.Update();
		// A new profile is added and SupportProfileSaved raised only if the page reports a change;
		// in every other case SupportProfileDeleted is raised with the page's profile.
		if (isNew && page.IsModified)
		{
			machine.supportprofiles.Add(page.Profile);
			UiTheme.SupportProfileSaved?.Invoke(page.Profile);
		}
		else
		{
			UiTheme.SupportProfileDeleted?.Invoke(page.Profile);
		}
		this.RefreshSupportProfiles();
	}

	private void OnSupportProfilesChanged(ObjectIdentity identity)
	{
		// Messages carry a machine id and panels of other machines ignore them;
		// OnCopySupportProfileToMachineClick publishes one for its target machine.
		if (machine.Id.Equals(identity.GetObjectId()))
		{
			this.RefreshSupportProfiles();
		}
	}

	private void InitPrintProfiles()
	{
		// Same pattern as the support buttons: each SetIsLocked receives whether the machine
		// allows that print profile command.
		createPrintProfileButton.SetIsLocked(printProfileCommands.Contains(MiteZa.fui.Configuration.Panels.PrintProfileCommand.Create));
		copyPrintProfileButton.SetIsLocked(printProfileCommands.Contains(MiteZa.fui.Configuration.Panels.PrintProfileCommand.Copy));
		exportPrintProfileButton.SetIsLocked(printProfileCommands.Contains(MiteZa.fui.Configuration.Panels.PrintProfileCommand.Export));
		importPrintProfileButton.SetIsLocked(printProfileCommands.Contains(MiteZa.fui.Configuration.Panels.PrintProfileCommand.Import));
		copyPrintProfileToMachineButton.SetIsLocked(printProfileCommands.Contains(MiteZa.fui.Configuration.Panels.PrintProfileCommand.CopyToOtherMachine));
		deletePrintProfileButton.SetIsLocked(printProfileCommands.Contains(MiteZa.fui.Configuration.Panels.PrintProfileCommand.Delete));
		defaultPrintProfileButton.SetIsLocked(printProfileCommands.Contains(MiteZa.fui.Configuration.Panels.PrintProfileCommand.Default));
		editPrintProfileButton.SetIsLocked(printProfileCommands.Contains(MiteZa.fui.Configuration.Panels.PrintProfileCommand.Edit));
		printProfileList.AddFinished(delegate
		{
			UpdatePrintProfileButtons();
		});
		printProfileList.AddProgressChanged(OnPrintProfileDoubleClick);
		printProfileList.AddFailed(OnPrintProfileListRefresh);
		createPrintProfileButton.AddNameChanged(OnCreatePrintProfileClick);
		copyPrintProfileButton.AddNameChanged(OnCopyPrintProfileClick);
		deletePrintProfileButton.AddNameChanged(OnDeletePrintProfileClick);
		editPrintProfileButton.AddNameChanged(OnEditPrintProfileClick);
		defaultPrintProfileButton.AddNameChanged(OnDefaultPrintProfileClick);
		exportPrintProfileButton.AddNameChanged(OnExportPrintProfileClick);
		importPrintProfileButton.AddNameChanged(delegate
		{
			FileDialog dialog = AppBootstrap.ResourceProvider.GetPathProvider();
			try
			{
				// Several files may be picked; each is read in its own try, so a bad file shows an
				// error and the loop goes on.
				if (dialog.Show(new List<TypeKey> { new TypeKey(StringPool.GetString(313759533), ResourceStrings.ResourceString313702958()) }, false, true, ResourceStrings.ResourceText319(), -1))
				{
					string[] fileNames = dialog.GetFileNames();
					foreach (string fileName in fileNames)
					{
						try
						{
							PrintProfile printProfile = null;
							using (FileStream stream = new FileStream(fileName, FileMode.Open))
							{
								// Deserialized as XML straight into a PrintProfile; the stream is
								// closed before the profile is changed.
								printProfile = (PrintProfile)new XmlSerializer(typeof(PrintProfile)).Deserialize(stream);
							}
							if (printProfile == null)
							{
								AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString225() + StringPool.GetString(313760777) + Environment.NewLine + fileName);
								continue;
							}
							// Permissions are updated first, and missing rights are copied from
							// this machine.
							PrintProfileRules.UpdateProfilePermissions(printProfile);
							if (PrintProfileRules.HasMissingRights(printProfile))
							{
								PrintProfileRules.CopyRightsFromMachine(printProfile, machine);
							}
							// The imported profile gets a fresh id and is bound to this machine.
							printProfile.PId = Guid.NewGuid();
							printProfile.PMachineId = machine.Id;
							// Custom values are synced with the machine's; if the profile's count
							// then differs from the count the machine had, a warning is shown,
							// e.g. 4 on the machine and 5 on the profile.
							int count = machine.customvalues.Count;
							printProfile.SyncCustomValues(machine);
							int count2 = printProfile.customvalues.Count;
							if (count != count2)
							{
								AppBootstrap.GetLogger().ShowWarning(ResourceStrings.ResourceString063());
							}
							machine.printprofiles.Add(printProfile);
							UiTheme.PrintProfileSaved?.Invoke(printProfile);
						}
						catch (Exception ex)
						{
							AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString225() + StringPool.GetString(313760777) + Environment.NewLine + fileName + Environment.NewLine + ex.Message);
						}
					}
					// One list rebuild after all files.
					RefreshPrintProfiles();
				}
			}
			finally
			{
				if (dialog != null)
				{
					dialog.Dispose();
				}
			}
		});
		copyPrintProfileToMachineButton.AddNameChanged(OnCopyPrintProfileToMachineClick);
		RefreshPrintProfiles();
	}

	private void RefreshPrintProfiles()
	{
		printProfileList.Clear();
		// Restriction state is read again on every refresh.
		printProfilesRestricted = restrictedTabs.Contains(MiteZa.fui.Configuration.Panels.MachineViewTab.PrintProfilesTab);
		foreach (PrintProfile item in machine.printprofiles.OrderBy((PrintProfile m) => m.PName).ToList())
		{
			// Profiles whose PMachineId matches no machine in the app settings are left out; the
			// owner found here is passed to the warning methods.
			Machine owner = PrintSession.GetAppSettings().Machines2.FirstOrDefault((Machine m) => m.Id.Equals(item.PMachineId));
			if (owner != null)
			{
				if (printProfilesRestricted)
				{
					printProfileList.Add(item, item.RenderPreview(ListIconSize), item.PName, new string[0]);
				}
				else
				{
					// The three detail columns hold geometry, quality and print warnings, each
					// list joined by newlines; an empty list gives an empty column.
					printProfileList.Add(item, item.RenderPreview(ListIconSize), item.PName, new string[3]
					{
						string.Join(Environment.NewLine, item.GetGeometryWarnings(owner)),
						string.Join(Environment.NewLine, item.GetQualityWarnings(owner)),
						string.Join(Environment.NewLine, item.GetPrintWarnings(owner))
					});
				}
			}
		}
		UpdatePrintProfileButtons();
	}

	private void UpdatePrintProfileButtons()
	{
		// All counts are over the current selection. Edit shows when exactly one selected profile
		// is editable, however many others are selected; export, delete and copy need every
		// selected profile to allow the action.
		int editableCount = printProfileList.GetResults().Where((PrintProfile m) => m.PCanEdit).Count();
		int copyableCount = printProfileList.GetResults().Where((PrintProfile m) => m.PCanCopy).Count();
		int deletableCount = printProfileList.GetResults().Where((PrintProfile m) => m.PCanDelete).Count();
		int exportableCount = printProfileList.GetResults().Where((PrintProfile m) => m.PCanExport).Count();
		int selectedCount = printProfileList.GetResults().Count();
		defaultPrintProfileButton.SetIsVisible(selectedCount == 1);
		createPrintProfileButton.SetIsVisible(true);
		editPrintProfileButton.SetIsVisible(editableCount == 1);
		exportPrintProfileButton.SetIsVisible(exportableCount > 0 && selectedCount == exportableCount);
		// Delete also keeps at least one print profile on the machine.
		deletePrintProfileButton.SetIsVisible(deletableCount > 0 && selectedCount == deletableCount && machine.printprofiles.Count != selectedCount);
		copyPrintProfileButton.SetIsVisible(copyableCount > 0 && selectedCount == copyableCount);
		copyPrintProfileToMachineButton.SetIsVisible(copyableCount > 0 && selectedCount == copyableCount && PrintSession.GetAppSettings().Machines2.Count > 1);
	}

	private void EditPrintProfile(PrintProfile profile, bool isNew)
	{
		// Existing profiles need PCanEdit and the Edit command; new ones need the Create command.
		if (!profile.PCanEdit && !isNew)
		{
			return;
		}
		if (isNew)
		{
			if (!printProfileCommands.Contains(MiteZa.fui.Configuration.Panels.PrintProfileCommand.Create))
			{
				return;
			}
		}
		else if (!printProfileCommands.Contains(MiteZa.fui.Configuration.Panels.PrintProfileCommand.Edit))
		{
			return;
		}
		// With a converter set, an existing profile is replaced at the same index by the
		// converter's result, reselected in the session if it was current, and the settings page
		// is skipped. A null result falls through to the page.
		if (UiTheme.PrintProfileConverter != null && !isNew)
		{
			PrintProfile printProfile = UiTheme.PrintProfileConverter(profile);
			if (printProfile != null)
			{
				int index = machine.printprofiles.IndexOf(profile);
				machine.printprofiles.Remove(profile);
				machine.printprofiles.Insert(index, printProfile);
				if (PrintSession.GetCurrentPrintProfile() == profile)
				{
					PrintSession.SelectPrintProfile(printProfile.PId);
				}
				this.RefreshPrintProfiles();
				return;
			}
		}

		ProfileSettingsPage page = new ProfileSettingsPage(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313602801), true), profile, machine);
		page.Update();
		// A new profile is added only when the page's IsLoaded is true; every other case raises
		// PrintProfileDeleted with the page's profile.
		if (isNew && page.IsLoaded)
		{
			machine.printprofiles.Add(page.Profile);
			UiTheme.PrintProfileSaved?.Invoke(page.Profile);
		}
		else
		{
			UiTheme.PrintProfileDeleted?.Invoke(page.Profile);
		}
		this.RefreshPrintProfiles();
	}

	private void OnPrintProfilesChanged(IdentifiedElement element)
	{
		// Same filter as for support profiles; OnCopyPrintProfileToMachineClick publishes this
		// message for its target machine.
		if (machine.Id.Equals(element.GetIdentifier()))
		{
			this.RefreshPrintProfiles();
		}
	}

	private void InitCalibration()
	{
		lightMaskImage.AddNameChanged(OnLightMaskImageClick);
		editLightMaskButton.AddNameChanged(delegate
		{
			// After the light mask panel closes, the check is selected and the text box takes the
			// machine's path, which the panel may have changed.
			new LightMaskPanel(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313602893), true), machine).Update();
			customLightMaskCheck.SetIsSelected(true);
			lightMaskPathText.SetText(machine.LightMaskCustomPath);
			OnTextChanged();
		});
		browseLightMaskButton.AddNameChanged(OnBrowseLightMaskClick);
		coordinateCorrectionCheck.AddSelectionChanged(OnCoordinateCorrectionChanged);
	}

	private void InitInkjet()
	{
		// Every inkjet control only redraws through OnTextChanged, which recomputes the pixel
		// counts and visibility.
		inkjetTypeSelector.AddSelectionListener(OnInkjetTypeChanged);
		supportSizeInput.AddValueChanged(OnSupportSizeChanged);
		supportWidthInput.AddValueChanged(OnSupportWidthChanged);
		supportHeightInput.AddValueChanged(OnSupportHeightChanged);
		inkjetSupportCheck.AddSelectionChanged(OnInkjetSupportChanged);
		supportShapeSelector.AddSelectionListener(delegate
		{
			OnTextChanged();
		});
		inkjetSupportAdvancedCheck.AddSelectionChanged(OnInkjetSupportAdvancedChanged);
		inkjetOffsetInput1.AddValueChanged(delegate
		{
			OnTextChanged();
		});
		inkjetOffsetInput2.AddValueChanged(OnInkjetOffset2Changed);
		inkjetOffsetInput3.AddValueChanged(OnInkjetOffset3Changed);
		inkjetOffsetInput4.AddValueChanged(OnInkjetOffset4Changed);
		inkjetOffsetInput5.AddValueChanged(delegate
		{
			OnTextChanged();
		});
	}

	private void InitSliceSetup()
	{
		editGCodeButton.AddNameChanged(OnEditGCodeClick);
		addExportFileButton.AddNameChanged(OnAddExportFileClick);
		copyExportFileButton.AddNameChanged(delegate
		{
			// Each selected file is cloned with a StringPool prefix plus the localized copy text
			// and added to this machine.
			if (exportFileList.GetResults().Count > 0)
			{
				List<MachineExportFile> selected = exportFileList.GetResults();
				foreach (MachineExportFile exportFile in selected)
				{
					machine.exportfiles.Add(exportFile.CloneWithNamePrefix(machine.Id, StringPool.GetString(313760837) + ResourceStrings.GetText315()));
				}
				this.RefreshExportFiles();
			}
		});
		deleteExportFileButton.AddNameChanged(delegate
		{
			// Removal only after confirmation; unlike build platforms and profiles, every export
			// file may be removed.
			if (exportFileList.GetResults().Count > 0 && AppBootstrap.GetLogger().Confirm(ResourceStrings.GetText121(), ResourceStrings.GetText119()))
			{
				List<MachineExportFile> selected = exportFileList.GetResults();
				foreach (MachineExportFile item in selected)
				{
					machine.exportfiles.Remove(item);
				}
				this.RefreshExportFiles();
			}
		});
		editExportFileButton.AddNameChanged(OnEditExportFileClick);
		exportFileList.AddProgressChanged(OnExportFileDoubleClick);
		exportFileList.AddFinished(OnExportFileSelectionChanged);
		flipXCheck.AddSelectionChanged(delegate
		{
			OnTextChanged();
		});
		flipYCheck.AddSelectionChanged(OnFlipYChanged);
		// Format changes go through OnSliceFormatChanged, which may fill in a preset before
		// redrawing.
		sliceFormatSelector.AddFinished(OnSliceFormatChanged);
		this.RefreshExportFiles();
	}

	private void EditExportFile(MachineExportFile exportFile)
	{
		// Locked export files are not opened.
		if (!exportFile.FLocked)
		{
			new MachineExportPanel(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313602776), true), machine, exportFile).Update();
			this.RefreshExportFiles();
		}
	}

	private void RefreshExportFiles()
	{
		exportFileList.Clear();
		// Sorted by file name; files whose FMachineId matches no known machine are skipped.
		foreach (MachineExportFile item in machine.exportfiles.OrderBy((MachineExportFile m) => m.FFileName).ToList())
		{
			if (PrintSession.GetAppSettings().Machines2.FirstOrDefault((Machine m) => m.Id.Equals(item.FMachineId)) == null)
			{
				continue;
			}
			SKBitmap lockIcon = null;
			if (item.FLocked)
			{
				// Only locked files get an icon; the others show none.
				lockIcon = IconCache.GetIcon(typeof(CircleGeometryScene), null);
			}
			exportFileList.Add(item, lockIcon, item.GetFileName(), new string[2] { item.GetTypeName(), item.GetPreviewText() });
		}
		UpdateExportFileButtons();
	}

	private void UpdateExportFileButtons()
	{
		// Same rule as support profiles: actions show only when no locked file is selected, and
		// edit only for exactly one.
		int unlockedCount = exportFileList.GetResults().Where((MachineExportFile m) => !m.FLocked).Count();
		int selectedCount = exportFileList.GetResults().Count();
		editExportFileButton.SetIsVisible(unlockedCount == 1 && selectedCount == unlockedCount);
		copyExportFileButton.SetIsVisible(unlockedCount > 0 && selectedCount == unlockedCount);
		deleteExportFileButton.SetIsVisible(unlockedCount > 0 && selectedCount == unlockedCount);
	}

	private SliceFormat GetSelectedSliceFormat()
	{
		// Any index outside the list, such as -1 with nothing selected, falls back to the first
		// format, which needs the list to hold at least one.
		int index = sliceFormatSelector.GetSelectedIndex();
		if (ListExtensions.HasIndex<SliceFormat>(sliceFormats, index))
		{
			return sliceFormats[index];
		}
		return sliceFormats[0];
	}

	private void SelectSliceFormat(SliceFormat format)
	{
		// A format missing from the list shows an error naming it and the first format, then
		// selects the first; the machine keeps its value until CanActivate writes the selector
		// back.
		int index = sliceFormats.IndexOf(format);
		if (index == -1)
		{
			AppBootstrap.GetLogger().ShowError(StringPool.GetString(313602757) + format.ToString() + StringPool.GetString(313602737) + sliceFormats[0].ToString());
			index = 0;
		}
		sliceFormatSelector.SetSelectedIndex(index);
	}

	private void InitWorkflow()
	{
		deviceConnectorSelector.AddFinished(OnConnectorTypeChanged);
		browseExternalProgramButton.AddNameChanged(OnBrowseExternalProgramClick);
	}

	private MiteZa.fsettings.FDeviceConnectorType GetSelectedConnectorType()
	{
		// Same fallback to the first entry as GetSelectedSliceFormat.
		int index = deviceConnectorSelector.GetSelectedIndex();
		if (ListExtensions.HasIndex<MiteZa.fsettings.FDeviceConnectorType>(deviceConnectorTypes, index))
		{
			return deviceConnectorTypes[index];
		}
		return deviceConnectorTypes[0];
	}

	private void SelectConnectorType(MiteZa.fsettings.FDeviceConnectorType connectorType)
	{
		// Same handling as SelectSliceFormat, with a missing type replaced by the first connector
		// type.
		int index = deviceConnectorTypes.IndexOf(connectorType);
		if (index == -1)
		{
			AppBootstrap.GetLogger().ShowError(StringPool.GetString(313602942) + connectorType.ToString() + StringPool.GetString(313602737) + deviceConnectorTypes[0].ToString());
			index = 0;
		}
		deviceConnectorSelector.SetSelectedIndex(index);
	}

	public override void Reset()
	{
		// Undoes the Deactivate subscriptions, so this panel stops reloading on profile messages.
		MessageBus.GetInstance().Unsubscribe<IdentifiedElement>(OnPrintProfilesChanged);
		MessageBus.GetInstance().Unsubscribe<ObjectIdentity>(OnSupportProfilesChanged);
		GetHandle().ReleaseResources();
	}

	private void OnShowPartTree(object sender, EventArgs e)
	{
		// Opens the picker on the formula item with the default templates.
		PartTreeDialog.Show(exportSink, ResourceStrings.ResourceString313702585(), TemplateRenderer.DefaultTemplates, null);
	}

	private void OnRenameClick(object sender, EventArgs e)
	{
		LabelDialog dialog = new LabelDialog(ResourceStrings.ResourceString313703785(), machine.Name);
		dialog.Update();
		// A cancelled dialog or an empty name leaves the machine unchanged.
		if (dialog.GetChecked() && !string.IsNullOrEmpty(dialog.GetLabel()))
		{
			machine.Name = dialog.GetLabel();
			if (isLoaded)
			{
				// Other views learn of the rename through MachinesChangedMessage; this method does
				// not change the tree item text itself.
				MessageBus.GetInstance().Publish<MachinesChangedMessage>(new MachinesChangedMessage());
			}
		}
	}

	private void OnMoreInfoClick(object sender, EventArgs e)
	{
		FileLauncher.LaunchFile(machine.MoreInformationUrl, null);
	}

	private void OnIntegrationGuideClick(object sender, EventArgs e)
	{
		if (!string.IsNullOrEmpty(machine.IntegrationGuide))
		{
			// Shows the guide text in a 600 by 400 dialog.
			new DiameterDialog(600, 400, ResourceStrings.ResourceText060(), machine.IntegrationGuide, null).Update();
		}
	}

	private void OnVersionHistoryClick(object sender, EventArgs e)
	{
		if (!string.IsNullOrEmpty(machine.VersionHistory))
		{
			new DiameterDialog(600, 400, ResourceStrings.GetString147(), machine.VersionHistory, null).Update();
		}
	}

	private void OnMachineImageClick(object sender, EventArgs e)
	{
		FileDialog dialog = AppBootstrap.ResourceProvider.GetPathProvider();
		try
		{
			// The filter list shown is the same list the chosen file is checked against below.
			if (dialog.Show(AppBootstrap.GetHelpMenuItems(), true, false, ResourceStrings.ResourceString313708192(), -1))
			{
				// The chosen extension must match exactly one entry; none, or more than one, shows
				// an error.
				if (AppBootstrap.GetHelpMenuItems().Count((TypeKey key) => key.GetNormalizedName().Equals(FileSystemUtils.GetNormalizedExtension(dialog.GetFileName()))) != 1)
				{
					AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString295());
					return;
				}
				// A file that cannot be decoded returns without a message.
				SKBitmap image = SKBitmap.Decode(dialog.GetFileName());
				if (image == null)
				{
					return;
				}
				// Images are brought to 150 by 150; one already that size is kept as it is.
				if (image.Width != 150 || image.Height != 150)
				{
					image = SkiaHelpers.ResizeBitmap(image, 150, 150);
				}
				using (MemoryStream memoryStream = new MemoryStream())
				{
					// Stored in machine.Image as PNG bytes at quality 100.
					image.Encode(SKEncodedImageFormat.Png, 100).SaveTo(memoryStream);
					machine.Image = memoryStream.ToArray();
				}
				// Both the 16 pixel tree icon and the header picture are redrawn, then other views
				// are told, here without the isLoaded check rename uses.
				SetIcon(MachineHelpers.RenderMachineThumbnail(machine, 16, false, false));
				UpdateMachineImage(false);
				MessageBus.GetInstance().Publish<MachinesChangedMessage>(new MachinesChangedMessage());
			}
		}
		finally
		{
			if (dialog != null)
			{
				dialog.Dispose();
			}
		}
	}

	private void OnMachineImageEnter(object sender, EventArgs e)
	{
		UpdateMachineImage(true);
	}

	private void OnMachineImageLeave(object sender, EventArgs e)
	{
		UpdateMachineImage(false);
	}

	private void OnOriginFrontLeftClick(object sender, EventArgs e)
	{
		// Front-left takes negative half width and half depth, so a 120 by 68 platform gives (-60,
		// -34); the centre button's (0, 0) shows the origin is measured from the platform centre.
		originXInput.SetValue(0f - platformWidthInput.GetValue() / 2f);
		originYInput.SetValue(0f - platformDepthInput.GetValue() / 2f);
		OnTextChanged();
	}

	private void OnOriginFrontRightClick(object sender, EventArgs e)
	{
		// Front-right: positive half width, negative half depth, e.g. (60, -34).
		originXInput.SetValue(platformWidthInput.GetValue() / 2f);
		originYInput.SetValue(0f - platformDepthInput.GetValue() / 2f);
		OnTextChanged();
	}

	private void OnOriginBackLeftClick(object sender, EventArgs e)
	{
		// Back-left: negative half width, positive half depth, e.g. (-60, 34).
		originXInput.SetValue(0f - platformWidthInput.GetValue() / 2f);
		originYInput.SetValue(platformDepthInput.GetValue() / 2f);
		OnTextChanged();
	}

	private void OnOriginCenterClick(object sender, EventArgs e)
	{
		originXInput.SetValue(0f);
		originYInput.SetValue(0f);
		OnTextChanged();
	}

	private void OnPlatformHeightChanged(object sender, EventArgs e)
	{
		OnTextChanged();
	}

	private void OnResolutionXChanged(object sender, EventArgs e)
	{
		OnTextChanged();
	}

	private void OnAddBuildPlatformClick(object sender, EventArgs e)
	{
		// A new platform gets this machine's id and a fresh id, then opens with isNew true.
		EditBuildPlatform(new MiteZa.fsettings.public_objects.BuildPlatform
		{
			BpMachineId = machine.Id,
			BpId = Guid.NewGuid()
		}, true);
	}

	private void OnBuildPlatformDoubleClick(object sender, EventArgs e)
	{
		// Opens only for a single selection.
		if (buildPlatformList.GetResults().Count() == 1)
		{
			EditBuildPlatform(buildPlatformList.GetResults()[0], false);
		}
	}

	private void OnPlatformLabelsChanged(object sender, EventArgs e)
	{
		OnTextChanged();
	}

	private void OnCustomLabelChanged(object sender, EventArgs e)
	{
		OnTextChanged();
	}

	private void OnSupportProfileSelectionChanged(object sender, EventArgs e)
	{
		this.UpdateSupportProfileButtons();
	}

	private void OnCreateSupportProfileClick(object sender, EventArgs e)
	{
		// A new profile bound to this machine, opened with isNew true.
		SupportProfile profile = new SupportProfile(machine.Id);
		EditSupportProfile(profile, true);
	}

	private void OnCopySupportProfileClick(object sender, EventArgs e)
	{
		if (supportProfileList.GetResults().Count() > 0)
		{
			List<SupportProfile> selected = supportProfileList.GetResults();
			foreach (SupportProfile source in selected)
			{
				// Each copy is made for this same machine with a StringPool prefix plus the
				// localized copy text, added, and announced through SupportProfileSaved.
				SupportProfile supportProfile = source.CloneForMachine(machine.Id, true, StringPool.GetString(313760837) + ResourceStrings.GetText315());
				machine.supportprofiles.Add(supportProfile);
				UiTheme.SupportProfileSaved?.Invoke(supportProfile);
			}
			this.RefreshSupportProfiles();
		}
	}

	private void OnDefaultSupportProfileClick(object sender, EventArgs e)
	{
		if (supportProfileList.GetResults().Count() == 1)
		{
			// Toggles only with exactly one selected; the list is rebuilt either way.
			SupportProfileTools.ToggleDefaultProfile(machine, supportProfileList.GetResults().First().SId);
		}
		this.RefreshSupportProfiles();
	}

	private void OnExportSupportProfileClick(object sender, EventArgs e)
	{
		// No selection gives an info message; one selected asks for a file name, more ask for a
		// folder.
		if (supportProfileList.GetResults().Count() == 0)
		{
			AppBootstrap.GetLogger().ShowInfo(ResourceStrings.ResourceString313703934());
			return;
		}
		if (supportProfileList.GetResults().Count() == 1)
		{
			SupportProfile first = supportProfileList.GetResults().First();
			using DialogBase saveDialog = AppBootstrap.ResourceProvider.GetLogger();
			saveDialog.SetFileTypes(new List<TypeKey>
			{
				new TypeKey(StringPool.GetString(313759533), StringPool.GetString(313653676))
			}, false);
			// The default name is the profile's file name helper result plus an extension from
			// StringPool.
			saveDialog.SetDefaultFileName(first.GetSafeFileName() + StringPool.GetString(313758631));
			if (saveDialog.ShowDialog())
			{
				first.SaveToFile(saveDialog.GetFileName());
			}
		}
		else
		{
			if (supportProfileList.GetResults().Count() <= 1)
			{
				return;
			}
			{
				using ConfirmDialog folderDialog = AppBootstrap.ResourceProvider.GetStorage();
				if (folderDialog.ShowPicker())
				{
					List<SupportProfile> selected = supportProfileList.GetResults();
					foreach (SupportProfile profile in selected)
					{
						try
						{
							// Each profile is written into the chosen folder under its own name; a
							// failing write shows an error and the rest continue.
							profile.SaveToFile(folderDialog.GetPath() + FileSystemUtils.GetDirectorySeparator() + profile.GetSafeFileName() + StringPool.GetString(313758631));
						}
						catch (Exception ex)
						{
							AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString228() + StringPool.GetString(313760777) + ex.Message);
						}
					}
				}
			}
		}

	}

	private void OnImportSupportProfileClick(object sender, EventArgs e)
	{
		using FileDialog dialog = AppBootstrap.ResourceProvider.GetPathProvider();
		// Same flow as the print profile import, without the permission and custom value steps.
		if (dialog.Show(new List<TypeKey> { new TypeKey(StringPool.GetString(313759533), StringPool.GetString(313653676)) }, false, true, ResourceStrings.ResourceText319(), -1))
		{
			string[] fileNames = dialog.GetFileNames();
			foreach (string fileName in fileNames)
			{
				try
				{
					SupportProfile supportProfile;
					using FileStream stream = new FileStream(fileName, FileMode.Open);
					supportProfile = (SupportProfile)new XmlSerializer(typeof(SupportProfile)).Deserialize(stream);
					stream.Close();
					// The import gets a fresh id and this machine's id before it is added.
					supportProfile.SId = Guid.NewGuid();
					supportProfile.SMachineId = machine.Id;
					machine.supportprofiles.Add(supportProfile);
					UiTheme.SupportProfileSaved?.Invoke(supportProfile);
				}
				catch (Exception ex)
				{
					AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString225() + StringPool.GetString(313760777) + Environment.NewLine + fileName + Environment.NewLine + ex.Message);
				}
			}
			this.RefreshSupportProfiles();
		}
	}

	private void OnCopySupportProfileToMachineClick(object sender, EventArgs e)
	{
		// The picker gets this machine; a null SelectedMachine means nothing was chosen and
		// nothing is copied.
		MachinePickerDialog picker = new MachinePickerDialog(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313602913), true), machine);
		picker.Update();
		if (picker.SelectedMachine != null)
		{
			List<SupportProfile> selected = supportProfileList.GetResults();
			foreach (SupportProfile source in selected)
			{
				// Copies keep their names, with an empty prefix, and go into the chosen machine's
				// list.
				SupportProfile supportProfile = source.CloneForMachine(picker.SelectedMachine.Id, true, string.Empty);
				picker.SelectedMachine.supportprofiles.Add(supportProfile);
				UiTheme.SupportProfileSaved?.Invoke(supportProfile);
			}
			// Publishing the target's id lets an open panel for that machine reload through
			// OnSupportProfilesChanged.
			ObjectIdentity identity = new ObjectIdentity();
			identity.SetObjectId(picker.SelectedMachine.Id);
			MessageBus.GetInstance().Publish<ObjectIdentity>(identity);
		}
	}

	private void OnPrintProfileDoubleClick(object sender, EventArgs e)
	{
		// The event sender is taken as the profile itself.
		EditPrintProfile((PrintProfile)sender, false);
	}

	private void OnPrintProfileListRefresh(object sender, EventArgs e)
	{
		if (GetChecked())
		{
			this.RefreshPrintProfiles();
		}
	}

	private void OnCreatePrintProfileClick(object sender, EventArgs e)
	{
		// A new profile made from this machine, opened with isNew true.
		PrintProfile profile = new PrintProfile(machine);
		EditPrintProfile(profile, true);
	}

	private void OnCopyPrintProfileClick(object sender, EventArgs e)
	{
		if (printProfileList.GetResults().Count() > 0)
		{
			List<PrintProfile> selected = printProfileList.GetResults();
			foreach (PrintProfile source in selected)
			{
				// CloneForMachine gets this machine as both source and target, with the prefix
				// used by all copies here.
				PrintProfile printProfile = source.CloneForMachine(machine, machine, true, StringPool.GetString(313760837) + ResourceStrings.GetText315());
				machine.printprofiles.Add(printProfile);
				UiTheme.PrintProfileSaved?.Invoke(printProfile);
			}
			this.RefreshPrintProfiles();
		}
	}

	private void OnDeletePrintProfileClick(object sender, EventArgs e)
	{
		if (printProfileList.GetResults().Count() > 0 && AppBootstrap.GetLogger().Confirm(ResourceStrings.GetText121(), ResourceStrings.GetText119()))
		{
			bool currentDeleted = false;
			List<PrintProfile> selected = printProfileList.GetResults();
			foreach (PrintProfile printProfile in selected)
			{
				machine.printprofiles.Remove(printProfile);
				if (PrintSession.GetCurrentPrintProfile() == printProfile)
				{
					currentDeleted = true;
				}
				UiTheme.PrintProfileSelected?.Invoke(printProfile);
			}
			this.RefreshPrintProfiles();
			if (currentDeleted)
			{
				// If the current profile was removed, the session switches to the first print
				// profile of its current machine, which must have one.
				PrintSession.SelectPrintProfile(PrintSession.GetCurrentMachine().printprofiles.First().PId);
			}
		}
	}

	private void OnEditPrintProfileClick(object sender, EventArgs e)
	{
		if (printProfileList.GetResults().Count() == 1)
		{
			EditPrintProfile(printProfileList.GetResults().First(), false);
		}
	}

	private void OnDefaultPrintProfileClick(object sender, EventArgs e)
	{
		if (printProfileList.GetResults().Count() == 1)
		{
			// Toggles only with exactly one selected; the list is rebuilt either way.
			PrintProfileRules.ToggleDefaultProfile(machine, printProfileList.GetResults().First().PId);
		}
		this.RefreshPrintProfiles();
	}

	private void OnExportPrintProfileClick(object sender, EventArgs e)
	{
		// Same branching as the support export: info, file name dialog, or folder picker.
		if (printProfileList.GetResults().Count() == 0)
		{
			AppBootstrap.GetLogger().ShowInfo(ResourceStrings.ResourceString313703934());
			return;
		}
		if (printProfileList.GetResults().Count() == 1)
		{
			PrintProfile first = printProfileList.GetResults().First();
			using DialogBase saveDialog = AppBootstrap.ResourceProvider.GetLogger();
			saveDialog.SetFileTypes(new List<TypeKey>
			{
				new TypeKey(StringPool.GetString(313759533), ResourceStrings.ResourceString313702958())
			}, false);
			saveDialog.SetDefaultFileName(first.GetSafeFileName() + StringPool.GetString(313758631));
			if (saveDialog.ShowDialog())
			{
				first.SaveToFile(saveDialog.GetFileName());
			}
		}
		else
		{
			if (printProfileList.GetResults().Count() <= 1)
			{
				return;
			}
			{
				using ConfirmDialog folderDialog = AppBootstrap.ResourceProvider.GetStorage();
				if (folderDialog.ShowPicker())
				{
					List<PrintProfile> selected = printProfileList.GetResults();
					foreach (PrintProfile printProfile in selected)
					{
						try
						{
							printProfile.SaveToFile(folderDialog.GetPath() + FileSystemUtils.GetDirectorySeparator() + printProfile.GetSafeFileName() + StringPool.GetString(313758631));
						}
						catch (Exception ex)
						{
							AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString228() + StringPool.GetString(313760777) + ex.Message);
						}
					}
				}
			}
		}

	}

	private void OnCopyPrintProfileToMachineClick(object sender, EventArgs e)
	{
		MachinePickerDialog picker = new MachinePickerDialog(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313602913), true), machine);
		picker.Update();
		if (picker.SelectedMachine != null)
		{
			List<PrintProfile> selected = printProfileList.GetResults();
			foreach (PrintProfile source in selected)
			{
				// Source is this machine and target the chosen one, with an empty name prefix.
				PrintProfile printProfile = source.CloneForMachine(machine, picker.SelectedMachine, true, string.Empty);
				picker.SelectedMachine.printprofiles.Add(printProfile);
				UiTheme.PrintProfileSaved?.Invoke(printProfile);
			}
			// Publishing the target's id lets an open panel for that machine reload through
			// OnPrintProfilesChanged.
			IdentifiedElement element = new IdentifiedElement();
			element.SetIdentifier(picker.SelectedMachine.Id);
			MessageBus.GetInstance().Publish<IdentifiedElement>(element);
		}
	}

	private void OnLightMaskImageClick(object sender, EventArgs e)
	{
		// Reads the path from the text box, which may differ from the stored machine path until
		// CanActivate writes it back.
		if (!string.IsNullOrEmpty(lightMaskPathText.GetText()) && File.Exists(lightMaskPathText.GetText()))
		{
			using SKBitmap lightMask = SKBitmap.Decode(lightMaskPathText.GetText());
			using BitmapViewer viewer = new BitmapViewer(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313604199), true), lightMask, ResourceStrings.ResourceText028());
			viewer.Update();
		}
	}

	private void OnBrowseLightMaskClick(object sender, EventArgs e)
	{
		FileDialog dialog = AppBootstrap.ResourceProvider.GetPathProvider();
		try
		{
			// The filter keeps only file types whose normalized name equals one StringPool value.
			if (dialog.Show(AppBootstrap.GetHelpMenuItems().Where((TypeKey key) => key.GetNormalizedName().Equals(StringPool.GetString(313754229))).ToList(), false, false, ResourceStrings.ResourceString313708192(), -1))
			{
				string path = dialog.GetFileName();
				try
				{
					// The file is copied, overwriting, to the path BuildCacheKey makes from its
					// file name and the machine id; the machine then points to that copy, not to
					// the picked file.
					string target = HeatmapRenderer.BuildCacheKey(Path.GetFileName(path), machine.Id);
					File.Copy(path, target, overwrite: true);
					machine.LightMaskCustomPath = target;
					lightMaskPathText.SetText(target);
				}
				catch (Exception ex)
				{
					AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString225() + Environment.NewLine + ex.Message);
				}
				// Runs whether or not the copy worked.
				OnTextChanged();
			}
		}
		finally
		{
			if (dialog != null)
			{
				dialog.Dispose();
			}
		}
	}

	private void OnCoordinateCorrectionChanged(object sender, EventArgs e)
	{
		OnTextChanged();
	}

	private void OnInkjetTypeChanged(object sender, EventArgs e)
	{
		OnTextChanged();
	}

	private void OnSupportSizeChanged(object sender, EventArgs e)
	{
		OnTextChanged();
	}

	private void OnSupportWidthChanged(object sender, EventArgs e)
	{
		OnTextChanged();
	}

	private void OnSupportHeightChanged(object sender, EventArgs e)
	{
		OnTextChanged();
	}

	private void OnInkjetSupportChanged(object sender, EventArgs e)
	{
		OnTextChanged();
	}

	private void OnInkjetSupportAdvancedChanged(object sender, EventArgs e)
	{
		OnTextChanged();
	}

	private void OnInkjetOffset2Changed(object sender, EventArgs e)
	{
		OnTextChanged();
	}

	private void OnInkjetOffset3Changed(object sender, EventArgs e)
	{
		OnTextChanged();
	}

	private void OnInkjetOffset4Changed(object sender, EventArgs e)
	{
		OnTextChanged();
	}

	private void OnEditGCodeClick(object sender, EventArgs e)
	{
		new GCodeExportPage(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313602874), true), machine).Update();
		OnTextChanged();
	}

	private void OnAddExportFileClick(object sender, EventArgs e)
	{
		// The new file gets this machine's id and the current count, e.g. 3 when three files
		// exist; it is added and listed before its editor opens.
		MachineExportFile machineExportFile = new MachineExportFile(machine.Id, machine.exportfiles.Count);
		machine.exportfiles.Add(machineExportFile);
		RefreshExportFiles();
		EditExportFile(machineExportFile);
	}

	private void OnEditExportFileClick(object sender, EventArgs e)
	{
		if (exportFileList.GetResults().Count == 1)
		{
			EditExportFile(exportFileList.GetResults().First());
		}
	}

	private void OnExportFileDoubleClick(object sender, EventArgs e)
	{
		EditExportFile((MachineExportFile)sender);
	}

	private void OnExportFileSelectionChanged(object sender, EventArgs e)
	{
		UpdateExportFileButtons();
	}

	private void OnFlipYChanged(object sender, EventArgs e)
	{
		OnTextChanged();
	}

	private void OnSliceFormatChanged(object sender, EventArgs e)
	{
		if (GetChecked())
		{
			// Only with GetChecked true: choosing CWS and confirming sets the archive extension,
			// selects zip and G-code, and fills the G-code file name and the start, layer and end
			// blocks from StringPool. Start and layer blocks end without a newline, the end block
			// with one.
			if (GetSelectedSliceFormat() == SliceFormat.CWS && AppBootstrap.GetLogger().Confirm(ResourceStrings.ResourceString064(), ResourceStrings.LocalizedString190()))
			{
				outputFileNameText.SetText(StringPool.GetString(313754037));
				zipCheck.SetIsSelected(true);
				gcodeFileNameText.SetText(StringPool.GetString(313602858));
				gcodeCheck.SetIsSelected(true);
				machine.GcodeFilename = StringPool.GetString(313730588);
				machine.GCodeStart = StringPool.GetString(313602822) + Environment.NewLine;
				machine.GCodeStart += StringPool.GetString(313603038) + Environment.NewLine;
				machine.GCodeStart += StringPool.GetString(313602948) + Environment.NewLine;
				machine.GCodeStart += StringPool.GetString(313642074) + Environment.NewLine;
				machine.GCodeStart += StringPool.GetString(313642042) + Environment.NewLine;
				machine.GCodeStart += StringPool.GetString(313609328);
				machine.GCodeLayer = StringPool.GetString(313609288) + Environment.NewLine;
				machine.GCodeLayer += StringPool.GetString(313609247) + Environment.NewLine;
				machine.GCodeLayer += StringPool.GetString(313609445) + Environment.NewLine;
				machine.GCodeLayer += StringPool.GetString(313609400) + Environment.NewLine;
				machine.GCodeLayer += StringPool.GetString(313609374) + Environment.NewLine;
				machine.GCodeLayer += StringPool.GetString(313609573) + Environment.NewLine;
				machine.GCodeLayer += StringPool.GetString(313609550) + Environment.NewLine;
				machine.GCodeLayer += StringPool.GetString(313642183) + Environment.NewLine;
				machine.GCodeLayer += StringPool.GetString(313609511) + Environment.NewLine;
				machine.GCodeLayer += StringPool.GetString(313642348) + Environment.NewLine;
				machine.GCodeLayer += StringPool.GetString(313609713) + Environment.NewLine;
				machine.GCodeLayer += StringPool.GetString(313609655);
				machine.GCodeEnd = StringPool.GetString(313609610) + Environment.NewLine;
				machine.GCodeEnd += StringPool.GetString(313609826) + Environment.NewLine;
				machine.GCodeEnd += StringPool.GetString(313642450) + Environment.NewLine;
				machine.GCodeEnd += StringPool.GetString(313609805) + Environment.NewLine;
			}
			// The redraw runs whether or not the preset was applied.
			OnTextChanged();
		}
	}

	private void OnConnectorTypeChanged(object sender, EventArgs e)
	{
		OnTextChanged();
	}

	private void OnBrowseExternalProgramClick(object sender, EventArgs e)
	{
		FilePicker picker = new FilePicker(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313601592), true));
		picker.Update();
		// A cancelled or empty pick leaves the path unchanged.
		if (picker.Accepted && !string.IsNullOrEmpty(picker.GetFileName()))
		{
			externalProgramPathText.SetText(picker.GetFileName());
			OnTextChanged();
		}
	}
}

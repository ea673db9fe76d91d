/*
 * Provides an editor panel for a machine's build platform: it loads a platform's settings into
 * input controls, keeps the dead-zone margins and the dead-zone size in step with the machine
 * size, manages a copied STL file for the platform, and writes the values back on confirm. The
 * constructor fills the controls and then attaches handlers. The two dead-zone handlers
 * recalculate each other's fields, guarded by shared flags so one recalculation does not set off
 * the other. OnPrimaryChanged is the only place the edited values reach the BuildPlatform object,
 * and a new platform is added to the machine's list there.
 */
using System;
using System.IO;
using SkiaSharp;
using MiteZa.fsettings;
using MiteZa.fsettings.public_objects;

/// <summary>
/// Groups four MarginLength values, one per side; the constructor assigns each argument to the
/// field of the same side.
/// </summary>
internal struct Margins
{
    public MarginLength Left;
    public MarginLength Top;
    public MarginLength Right;
    public MarginLength Bottom;
    public Margins(MarginLength left, MarginLength top, MarginLength right, MarginLength bottom)
    {
        this.Left = left;
        this.Top = top;
        this.Right = right;
        this.Bottom = bottom;
    }
}

internal sealed partial class BuildPlatformEditor : ControlPanelBase
{
    BuildPlatform currentBuildPlatform;
    Machine currentMachine;
    /// <summary>
    /// When true, confirming the panel appends the platform to the machine's list; otherwise the
    /// object is edited in place.
    /// </summary>
    bool isNew;
    /// <summary>
    /// Stays false while the constructor loads values, then is set true so the dead-zone handlers
    /// start recalculating.
    /// </summary>
    bool isAutoScaling;
    /// <summary>
    /// Set for the length of each recalculation so that change events raised by its own writes
    /// return early instead of bouncing into the opposite recalculation.
    /// </summary>
    bool isUpdating;

    Label2 nameHeader = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.ResourceString313729734(), null);
    GridLayout nameGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
    TextBox2 C_p_es__BpName = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313729630), string.Empty);

    /// <summary>
    /// Size fields accept 0 to 200000 mm. They are never saved and are always derived from the
    /// machine size and the four margins below, which accept 0 to 20000 mm.
    /// </summary>
    NumericInput D_p_es__deadzonex = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313599266), 0f, 0f, 200000f, 1f, "mm", ResourceStrings.GetString191());
    NumericInput D_p_es__deadzoney = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313599254), 0f, 0f, 200000f, 1f, "mm", ResourceStrings.LocalizedString099());

    Label2 deadZoneHeader = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.ResourceString070(), null);
    GridLayout deadZoneGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

    NumericInput C_p_es__BpDeadzoneXmin = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313599243), 0f, 0f, 20000f, 1f, "mm", ResourceStrings.LocalizedString0472());
    NumericInput C_p_es__BpDeadzoneXmax = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313599486), 0f, 0f, 20000f, 1f, "mm", ResourceStrings.LocalizedString0472());
    NumericInput C_p_es__BpDeadzoneYmin = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313599477), 0f, 0f, 20000f, 1f, "mm", ResourceStrings.LocalizedString0472());
    NumericInput C_p_es__BpDeadzoneYmax = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313599464), 0f, 0f, 20000f, 1f, "mm", ResourceStrings.LocalizedString0472());

    IPreviewItem C_p_es__BpScaleBuildBoxToDeadZone = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313599455), ResourceStrings.ResourceString313707599(), false, string.Empty);

    IPreviewItem C_p_es__BpHideDeadZone = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313599426), ResourceStrings.LocalizedString108(), false, ResourceStrings.LocalizedString0472());

    Label2 platformHeader = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.GetText211(), null);
    GridLayout platformGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

    IPreviewItem C_p_es__BpPlatformDraw = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313599407), ResourceStrings.ResourceString176(), false, string.Empty);
    IPreviewItem C_p_es__BpPlatformAutoCenter = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313599386), ResourceStrings.GetText140(), false, string.Empty);
    TextBox2 C_p_es__BpPlatformStlFileName = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313599363), string.Empty);
    ColorField C_p_es__BpPlatformStlColor = AppBootstrap.ViewRegistry.CreateColorItem(StringPool.GetString(313599593), SKColors.Gray, true);

    IFileEntry previewButton = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.LocalizedString066(), null, null);
    IFileEntry deleteStlButton = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, IconCache.GetIcon(typeof(FrameDecoration), null), ResourceStrings.ResourceString085());
    IFileEntry selectStlButton = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, IconCache.GetIcon(typeof(CurveSampleView), null), ResourceStrings.GetText015() + StringPool.GetString(313761022) + ResourceStrings.ResourceString185());

    public BuildPlatformEditor(IPanelView view, BuildPlatform selectedBuildPlatform, Machine currentMachine, bool addNew)
        : base(view, ResourceStrings.ResourceString185(), true, true, false)
    {

        this.currentMachine = currentMachine;
        this.currentBuildPlatform = selectedBuildPlatform;
        this.isNew = addNew;

        InitializeUI();

        C_p_es__BpName.SetText(selectedBuildPlatform.BpName);

        C_p_es__BpDeadzoneXmin.SetValue(selectedBuildPlatform.BpDeadzoneXmin);
        C_p_es__BpDeadzoneXmax.SetValue(selectedBuildPlatform.BpDeadzoneXmax);
        C_p_es__BpDeadzoneYmin.SetValue(selectedBuildPlatform.BpDeadzoneYmin);
        C_p_es__BpDeadzoneYmax.SetValue(selectedBuildPlatform.BpDeadzoneYmax);
        C_p_es__BpScaleBuildBoxToDeadZone.SetIsSelected(selectedBuildPlatform.BpScaleBuildBoxToDeadZone);
        C_p_es__BpHideDeadZone.SetIsSelected(selectedBuildPlatform.BpHideDeadZone);

        C_p_es__BpPlatformDraw.SetIsSelected(selectedBuildPlatform.BpPlatformDraw);
        C_p_es__BpPlatformAutoCenter.SetIsSelected(selectedBuildPlatform.BpPlatformAutoCenter);

        // The filename box stays hidden, but UpdateUIVisibility still keeps its text in step with
        // the stored STL name.
        C_p_es__BpPlatformStlFileName.SetIsVisible(false);
        C_p_es__BpPlatformStlColor.SetColor(SkiaHelpers.ParseColor(selectedBuildPlatform.BpPlatformStlColor));

        Func<bool> previousCanExecute = view.GetCanExecute();
        // Chains any predicate the view already had with the name check, so confirming needs both;
        // CheckName shows its error each time it is evaluated with an empty name.
        Func<bool> canExecute = () => (previousCanExecute == null || previousCanExecute()) && CheckName();
        view.SetCanExecute(canExecute);

        // Asks for confirmation before deleting the platform's STL file, then refreshes the
        // buttons so the delete button hides once no file name remains.
        deleteStlButton.AddNameChanged(new EventHandler((a, d) =>
        {
            if (!AppBootstrap.GetLogger().Confirm(ResourceStrings.GetText121(), ResourceStrings.GetText119()))
            {
                return;
            }

            BuildPlatformTools.DeleteStlFile(currentBuildPlatform);

            UpdateUIVisibility();
        }));

        selectStlButton.AddNameChanged(new EventHandler(SelectSTLFile));
        previewButton.AddNameChanged(new EventHandler(ShowPreview));

        // Handlers are attached only after the initial SetValue calls, so loading the stored
        // margins does not trigger a recalculation.
        D_p_es__deadzoney.AddValueChanged(new EventHandler(event_DeadZoneSizeChanged));
        D_p_es__deadzonex.AddValueChanged(new EventHandler(event_DeadZoneSizeChanged));
        C_p_es__BpDeadzoneXmax.AddValueChanged(new EventHandler(event_DeadZoneChanged));
        C_p_es__BpDeadzoneXmin.AddValueChanged(new EventHandler(event_DeadZoneChanged));
        C_p_es__BpDeadzoneYmin.AddValueChanged(new EventHandler(event_DeadZoneChanged));
        C_p_es__BpDeadzoneYmax.AddValueChanged(new EventHandler(event_DeadZoneChanged));

        UpdateUIVisibility();

        isAutoScaling = true;
        // Derives the size fields from the loaded margins so they match the stored values when the
        // panel opens.
        UpdateDeadZoneToMaxSquareBuildArea();

    }

    /// <summary>
    /// When a size field changes, the margins are rewritten to centre a dead zone of that size on
    /// the machine.
    /// </summary>
    private void event_DeadZoneSizeChanged(object sender, EventArgs e)
    {
        if (!isAutoScaling || isUpdating)
        {
            return;
        }

        UpdateDeadZoneToCenterOfBuildPlatform();
    }

    /// <summary>
    /// When a margin changes, the size fields are rewritten to whatever area the four margins
    /// leave.
    /// </summary>
    private void event_DeadZoneChanged(object sender, EventArgs e)
    {
        if (!isAutoScaling || isUpdating)
        {
            return;
        }

        UpdateDeadZoneToMaxSquareBuildArea();
    }

    /// <summary>
    /// Size equals machine size minus both margins on that axis. For example, SizeX 200 with Xmax
    /// 10 and Xmin 15 gives a dead-zone X size of 175.
    /// </summary>
    private void UpdateDeadZoneToMaxSquareBuildArea()
    {
        isUpdating = true;
        D_p_es__deadzonex.SetValue(currentMachine.SizeX - C_p_es__BpDeadzoneXmax.GetValue() - C_p_es__BpDeadzoneXmin.GetValue());
        D_p_es__deadzoney.SetValue(currentMachine.SizeY - C_p_es__BpDeadzoneYmax.GetValue() - C_p_es__BpDeadzoneYmin.GetValue());
        isUpdating = false;
    }

    /// <summary>
    /// Splits the unused length evenly between both margins. For example, SizeX 200 with a size of
    /// 180 sets Xmin and Xmax to 10 each. This discards any asymmetry the margins had before.
    /// </summary>
    private void UpdateDeadZoneToCenterOfBuildPlatform()
    {
        isUpdating = true;

        C_p_es__BpDeadzoneXmax.SetValue((currentMachine.SizeX - D_p_es__deadzonex.GetValue()) / 2f);
        C_p_es__BpDeadzoneXmin.SetValue((currentMachine.SizeX - D_p_es__deadzonex.GetValue()) / 2f);

        C_p_es__BpDeadzoneYmax.SetValue((currentMachine.SizeY - D_p_es__deadzoney.GetValue()) / 2f);
        C_p_es__BpDeadzoneYmin.SetValue((currentMachine.SizeY - D_p_es__deadzoney.GetValue()) / 2f);

        isUpdating = false;
    }

    /// <summary>
    /// An empty STL name shows the cross icon, hides the delete button and clears the name box;
    /// otherwise the name comes from BuildPlatformTools.GetStlDisplayName.
    /// </summary>
    private void UpdateUIVisibility()
    {
        if (string.IsNullOrEmpty(currentBuildPlatform.BpPlatformStlFileName))
        {
            selectStlButton.SetPreview(IconCache.GetIcon(typeof(CrossSymbol), null));
            deleteStlButton.SetIsVisible(false);

            C_p_es__BpPlatformStlFileName.SetText(string.Empty);

            return;
        }

        selectStlButton.SetPreview(IconCache.GetIcon(typeof(CurveSampleView), null));
        deleteStlButton.SetIsVisible(true);

        C_p_es__BpPlatformStlFileName.SetText(BuildPlatformTools.GetStlDisplayName(currentBuildPlatform));

    }

    private void ShowPreview(object sender, EventArgs e)
    {
        // Opens the preview for the current machine, then ticks the draw option if the platform
        // has an STL file, so the platform will be drawn.
        new NestPatternPreviewPanel(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313599568), true), currentMachine).Update();

        if (!string.IsNullOrEmpty(currentBuildPlatform.BpPlatformStlFileName))
        {
            C_p_es__BpPlatformDraw.SetIsSelected(true);
            UpdateUIVisibility();
        }
    }

    private void SelectSTLFile(object sender, EventArgs e)
    {
        // The dialog is disposed by the using block whether or not a file is chosen; nothing
        // changes if Show returns false.
        using (FileDialog openFileDialog = AppBootstrap.ResourceProvider.GetPathProvider())
        {
            if (openFileDialog.Show(AppBootstrap.GetContextMenuItems(), true, false, ResourceStrings.GetText211(), -1))
            {
                var filePath = openFileDialog.GetSelectedPath();

                try
                {
                    // Any previous STL is removed before the new name is set, so the platform
                    // keeps at most one copied file.
                    BuildPlatformTools.DeleteStlFile(currentBuildPlatform);

                    C_p_es__BpPlatformStlFileName.SetText(string.Empty);
                    // Prefixes the platform id so files from different platforms cannot clash. For
                    // example, id 7 and a chosen file "base.stl" give "7_base.stl".
                    currentBuildPlatform.BpPlatformStlFileName = currentBuildPlatform.BpId.ToString() + "_" + Path.GetFileName(filePath);

                    string stlPath = BuildPlatformTools.GetStlPath(currentBuildPlatform);

                    // Overwrites any existing file at the target path.
                    File.Copy(filePath, stlPath, true);

                    C_p_es__BpPlatformDraw.SetIsSelected(true);
                }
                catch (Exception exceptionToDebug)
                {
                    // Any failure during delete, naming or copy is reported with the exception
                    // message instead of being thrown; the refresh below still runs, so the
                    // buttons show whatever name was stored.
                    AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString228() + Environment.NewLine
                        + exceptionToDebug.Message);

                }

                // Update stl filename
                UpdateUIVisibility();
            }
        }
    }


    /// <summary>
    /// Returns false for a null or empty name and shows an error; any other text, including
    /// whitespace, passes.
    /// </summary>
    private bool CheckName()
    {

        string nameOfSelectedBp = C_p_es__BpName.GetText();
        if (string.IsNullOrEmpty(nameOfSelectedBp))
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString313703785());

            return false;
        }

        return true;
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {

    }

    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
        // The component cache is released before the platform's values change.
        PrintSession.ReleaseComponentCache();

        // Copies every control back into the platform object. The size fields are left out because
        // they are derived from the margins.
        currentBuildPlatform.BpName = C_p_es__BpName.GetText();
        currentBuildPlatform.BpDeadzoneXmin = C_p_es__BpDeadzoneXmin.GetValue();
        currentBuildPlatform.BpDeadzoneXmax = C_p_es__BpDeadzoneXmax.GetValue();
        currentBuildPlatform.BpDeadzoneYmin = C_p_es__BpDeadzoneYmin.GetValue();
        currentBuildPlatform.BpDeadzoneYmax = C_p_es__BpDeadzoneYmax.GetValue();
        currentBuildPlatform.BpScaleBuildBoxToDeadZone = C_p_es__BpScaleBuildBoxToDeadZone.GetIsSelected();
        currentBuildPlatform.BpPlatformDraw = C_p_es__BpPlatformDraw.GetIsSelected();
        currentBuildPlatform.BpPlatformAutoCenter = C_p_es__BpPlatformAutoCenter.GetIsSelected();
        currentBuildPlatform.BpHideDeadZone = C_p_es__BpHideDeadZone.GetIsSelected();
        // Stored as a hex string, the form SkiaHelpers.ParseColor reads in the constructor.
        currentBuildPlatform.BpPlatformStlColor = SkiaHelpers.ToHexString(C_p_es__BpPlatformStlColor.GetColor());

        // Only new platforms are added, so editing an existing one does not create a duplicate
        // entry.
        if (isNew)
            currentMachine.buildplatforms.Add(currentBuildPlatform);
    }

}

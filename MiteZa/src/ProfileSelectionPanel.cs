/*
 * Presents a grid of selectors for the machine, build platform, print profile, material profile
 * and support profile, plus entries that open settings pages or raise the device command. Five bus
 * message types and the load callback all funnel into RefreshSelections, which rebuilds each list
 * from PrintSession and the current machine, restores the session's current choice and recomputes
 * the lock flags. User picks go the other way: each selection handler passes the chosen object's
 * id to the matching PrintSession select call. Two fields keep the directions apart: isRefreshing
 * mutes the handlers while lists are rebuilt, and changeSource shields the selector whose handler
 * is running from being rebuilt during its own session call.
 */
using MiteZa.fsettings;
using MiteZa.fsettings.public_objects;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Selectors for machine, build platform, print, material and support profiles, plus entries that
/// open settings pages or the device command.
/// </summary>
internal sealed class ProfileSelectionPanel : ComponentBase
{
    private GridLayout layout;
    private ISelectableList<Machine> machineSelector;
    private ISelectableList<PrintProfile> printProfileSelector;
    private ISelectableList<SupportProfile> supportProfileSelector;
    private StatusLabel materialLabel;
    private ISelectableList<PrintProfile> materialProfileSelector;
    private IFileEntry machineSettingsEntry;
    private IFileEntry deviceEntry;
    private IFileEntry printSettingsEntry;
    private IFileEntry supportSettingsEntry;
    /// <summary>
    /// Holds the sender of the selection handler in progress and is null otherwise;
    /// RefreshSelections compares it by reference with each selector field.
    /// </summary>
    private object changeSource = null;
    /// <summary>
    /// True only while RefreshSelections runs; every selection handler tests it first.
    /// </summary>
    private bool isRefreshing = false;
    private StatusLabel buildPlatformLabel;
    private ISelectableList<BuildPlatform> buildPlatformSelector;
    private StatusLabel supportLabel;
    /// <summary>
    /// Initialize runs before any subscription, and every subscription is keyed by GetInstanceId;
    /// each of the five messages ends in a full RefreshSelections call that differs only in its
    /// pooled reason string.
    /// </summary>
    public ProfileSelectionPanel(Document document) : base(document, ToolbarCommands.Configuration)
    {
        Initialize();
        MessageBus.GetInstance().Subscribe<AreasChangedArgs>(new Action<AreasChangedArgs>(OnAreasChanged), GetInstanceId());
        MessageBus.GetInstance().Subscribe<SettingsChangedMessage>(new Action<SettingsChangedMessage>(OnSettingsChanged), GetInstanceId());
        MessageBus.GetInstance().Subscribe<ProfileDataChangedMessage>(new Action<ProfileDataChangedMessage>(OnDataChanged), GetInstanceId());
        MessageBus.GetInstance().Subscribe<RefreshEvent>(new Action<RefreshEvent>(OnRefresh), GetInstanceId());
        MessageBus.GetInstance().Subscribe<SessionStateChangedMessage>(new Action<SessionStateChangedMessage>(OnStateChanged), GetInstanceId());
    }
    /// <summary>
    /// Captions come from the machine list, the machine editor's tabs and the white-label profile
    /// names; the settings and device entries show their commands' icons. Handlers are hooked in
    /// OnInitialized.
    /// </summary>
    protected override void CreateControls()
    {
        layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        machineSelector = AppBootstrap.ViewRegistry.CreateObjectItem<Machine>(string.Empty, ResourceStrings.ResourceText064());
        buildPlatformSelector = AppBootstrap.ViewRegistry.CreateObjectItem<BuildPlatform>(string.Empty, ResourceStrings.GetText208());
        printProfileSelector = AppBootstrap.ViewRegistry.CreateObjectItem<PrintProfile>(string.Empty, UiTheme.GetTitleOrDefault());
        materialProfileSelector = AppBootstrap.ViewRegistry.CreateObjectItem<PrintProfile>(string.Empty, UiTheme.GetSubtitleOrDefault());
        supportProfileSelector = AppBootstrap.ViewRegistry.CreateObjectItem<SupportProfile>(string.Empty, ResourceStrings.LocalizedString2842());
        buildPlatformLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.GetText208());
        materialLabel = AppBootstrap.ViewRegistry.CreateFolderItem(UiTheme.GetSubtitleOrDefault());
        supportLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.LocalizedString2842());
        machineSettingsEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, ToolbarCommands.Configuration.CreateThumbnail(null), ToolbarCommands.Configuration.GetToolName());
        printSettingsEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, ToolbarCommands.Configuration.CreateThumbnail(null), ToolbarCommands.Configuration.GetToolName());
        supportSettingsEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, ToolbarCommands.Configuration.CreateThumbnail(null), ToolbarCommands.Configuration.GetToolName());
        deviceEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, ToolbarCommands.PrintChecks.CreateThumbnail(null), ToolbarCommands.PrintChecks.GetToolName());
        // Three column widths summing to 100; the machine row fills all three columns, the print
        // and support rows fill two, and the label and lower selector rows hold one control.
        layout.AddColumns(70f, 15f, 15f);
        layout.AddRow(machineSelector, machineSettingsEntry, deviceEntry);
        layout.AddRow(buildPlatformLabel);
        layout.AddRow(buildPlatformSelector);
        layout.AddRow(printProfileSelector, printSettingsEntry);
        layout.AddRow(materialLabel);
        layout.AddRow(materialProfileSelector);
        layout.AddRow(supportLabel);
        layout.AddRow(supportProfileSelector, supportSettingsEntry);
        // Only the layout is handed to the source; every other control is reached through it.
        source.AddItems(new INamedObject[] { layout });
    }
    protected override void OnInitialized()
    {
        // The handlers dereference the control fields, so they rely on CreateControls having
        // assigned them. Selectors report through their finished event and the four entries
        // through their name-changed event; each handler reads its control field rather than
        // sender.
        machineSelector.AddFinished(new EventHandler(OnMachineSelected));
        buildPlatformSelector.AddFinished(new EventHandler(OnBuildPlatformSelected));
        printProfileSelector.AddFinished(new EventHandler(OnPrintProfileSelected));
        supportProfileSelector.AddFinished(new EventHandler(OnSupportProfileSelected));
        materialProfileSelector.AddFinished(new EventHandler(OnMaterialProfileSelected));
        machineSettingsEntry.AddNameChanged(new EventHandler(OnMachineSettingsClicked));
        printSettingsEntry.AddNameChanged(new EventHandler(OnPrintSettingsClicked));
        supportSettingsEntry.AddNameChanged(new EventHandler(OnSupportSettingsClicked));
        deviceEntry.AddNameChanged(new EventHandler(OnDeviceClicked));
    }
    protected override void OnLoaded()
    {
        // The first fill of all lists and lock flags happens here, through the same path the bus
        // messages use.
        RefreshSelections(StringPool.GetString(313616841));
    }
    private void OnAreasChanged(AreasChangedArgs args)
    {
        RefreshSelections(StringPool.GetString(313616822));
    }
    private void OnSettingsChanged(SettingsChangedMessage message)
    {
        RefreshSelections(StringPool.GetString(313616790));
    }
    private void OnDataChanged(ProfileDataChangedMessage message)
    {
        RefreshSelections(StringPool.GetString(313617011));
    }
    private void OnRefresh(RefreshEvent refreshEvent)
    {
        RefreshSelections(StringPool.GetString(313616970));
    }
    private void OnStateChanged(SessionStateChangedMessage message)
    {
        RefreshSelections(StringPool.GetString(313616928));
    }
    public void RefreshSelections(string reason)
    {
        // While set, every selection handler returns at once. This keeps assignments to
        // FSelectedObject below from feeding back into the session.
        isRefreshing = true;
        try
        {
        // changeSource holds the selector whose handler is running. That selector's list is not
        // rebuilt under it when the session triggers a refresh during the handler.
        if (changeSource == null || changeSource != machineSelector)
        {
            // Machines2 must be non-null, or the ordering below throws.
            List<Machine> machines = PrintSession.GetAppSettings().Machines2;
            // Machines are listed by name.
            machineSelector.FObjects = machines.OrderBy((Machine _) => _.Name).ToList();
            // With no current machine the selector keeps whatever selection it already had.
            if (PrintSession.GetCurrentMachine() != null)
            {
                machineSelector.FSelectedObject = PrintSession.GetCurrentMachine();
            }
        }
        if (changeSource == null || changeSource != buildPlatformSelector)
        {
            // Without platforms on the current machine, the platform list keeps its previous
            // contents.
            if (PrintSession.GetCurrentMachine() != null && PrintSession.GetCurrentMachine().buildplatforms != null)
            {
                // ToList copies the platform collection, so later changes to the machine's
                // collection do not reach the selector.
                buildPlatformSelector.FObjects = PrintSession.GetCurrentMachine().buildplatforms.ToList();
                if (PrintSession.GetCurrentBuildPlatform() != null)
                {
                    buildPlatformSelector.FSelectedObject = PrintSession.GetCurrentBuildPlatform();
                }
            }
        }
        if (changeSource == null || changeSource != printProfileSelector)
        {
            // These lists depend on the machine selector's current selection, so machines must be
            // refreshed first.
            printProfileSelector.FObjects = MachineHelpers.GetPrimaryProfilesSorted(machineSelector.FSelectedObject);
            // With no current print profile, the previous selection is not cleared.
            if (PrintSession.GetCurrentPrintProfile() != null)
            {
                printProfileSelector.FSelectedObject = PrintSession.GetCurrentPrintProfile();
            }
        }
        if (changeSource == null || changeSource != supportProfileSelector)
        {
            // Needs a selected machine; a null selection throws NullReferenceException here.
            List<SupportProfile> supportprofiles = machineSelector.FSelectedObject.supportprofiles;
            // Default profiles come first, then the rest by name.
            supportProfileSelector.FObjects = supportprofiles
                .OrderByDescending((SupportProfile _) => _.Default)
                .ThenBy((SupportProfile _) => _.SName)
                .ToList();
            if (PrintSession.GetCurrentSupportProfile() != null)
            {
                supportProfileSelector.FSelectedObject = PrintSession.GetCurrentSupportProfile();
            }
        }
        if (changeSource == null || changeSource != materialProfileSelector)
        {
            // The material list is drawn from the same selected machine as the print list, but
            // through the secondary helper.
            materialProfileSelector.FObjects = MachineHelpers.GetSecondaryProfilesSorted(machineSelector.FSelectedObject);
            if (PrintSession.MaterialPrintProfile != null)
            {
                materialProfileSelector.FSelectedObject = PrintSession.MaterialPrintProfile;
            }
        }
        // From here on the current machine must be non-null. Material controls follow whether the
        // machine has more than one material.
        materialLabel.SetIsLocked(PrintSession.GetCurrentMachine().MaterialCount > 1);
        // The lock flag is true only for two or more materials: a MaterialCount of 1 gives false,
        // 2 gives true. The label and selector always share this value.
        materialProfileSelector.SetIsLocked(PrintSession.GetCurrentMachine().MaterialCount > 1);
        // Applies only to the two listed connector types.
        deviceEntry.SetIsLocked(PrintSession.GetCurrentMachine().DeviceConnectorType == FDeviceConnectorType.Chitubox_SDCP || PrintSession.GetCurrentMachine().DeviceConnectorType == FDeviceConnectorType.EvreVia);
        // The platform label and selector share one flag, computed from the current machine.
        buildPlatformLabel.SetIsLocked(MachineHelpers.HasMultiplePlatforms(PrintSession.GetCurrentMachine()));
        buildPlatformSelector.SetIsLocked(MachineHelpers.HasMultiplePlatforms(PrintSession.GetCurrentMachine()));
        // The three support controls share one flag taken from the theme, independent of the
        // selected machine.
        supportProfileSelector.SetIsLocked(UiTheme.GetShowSplash());
        supportLabel.SetIsLocked(UiTheme.GetShowSplash());
        supportSettingsEntry.SetIsLocked(UiTheme.GetShowSplash());
        }
        finally
        {
            // Cleared even if anything above throws, so the selection handlers keep working.
            isRefreshing = false;
        }
    }
    private void OnMachineSelected(object sender, EventArgs e)
    {
        if (isRefreshing)
        {
            return;
        }
        // Marks this selector as the source until the session call returns.
        changeSource = sender;
        // FSelectedObject must be non-null here, since its Id is read without a check.
        PrintSession.SelectMachine(machineSelector.FSelectedObject.Id);
        // Only the material and platform flags are recomputed here. The rest follow on the next
        // refresh.
        materialLabel.SetIsLocked(PrintSession.GetCurrentMachine().MaterialCount > 1);
        materialProfileSelector.SetIsLocked(PrintSession.GetCurrentMachine().MaterialCount > 1);
        buildPlatformLabel.SetIsLocked(MachineHelpers.HasMultiplePlatforms(PrintSession.GetCurrentMachine()));
        buildPlatformSelector.SetIsLocked(MachineHelpers.HasMultiplePlatforms(PrintSession.GetCurrentMachine()));
        // Cleared so later bus-driven refreshes rebuild the machine list again.
        changeSource = null;
    }
    private void OnBuildPlatformSelected(object sender, EventArgs e)
    {
        if (isRefreshing)
        {
            return;
        }
        changeSource = sender;
        // Platforms are selected by BpId, unlike machines, which use Id.
        PrintSession.SelectBuildPlatform(buildPlatformSelector.FSelectedObject.BpId);
        // Logs a fixed pooled message after each platform change.
        DebugDraw.LogDebugOutput(StringPool.GetString(313617146));
        changeSource = null;
    }
    private void OnPrintProfileSelected(object sender, EventArgs e)
    {
        if (isRefreshing)
        {
            return;
        }
        changeSource = sender;
        // The print and material selectors both hold PrintProfile objects and both pass PId, but
        // to different session calls.
        PrintSession.SelectPrintProfile(printProfileSelector.FSelectedObject.PId);
        changeSource = null;
    }
    private void OnMaterialProfileSelected(object sender, EventArgs e)
    {
        if (isRefreshing)
        {
            return;
        }
        changeSource = sender;
        PrintSession.SelectMaterialProfile(materialProfileSelector.FSelectedObject.PId);
        changeSource = null;
    }
    private void OnSupportProfileSelected(object sender, EventArgs e)
    {
        if (isRefreshing)
        {
            return;
        }
        changeSource = sender;
        // Support profiles are selected by SId.
        PrintSession.SelectSupportProfile(supportProfileSelector.FSelectedObject.SId);
        changeSource = null;
    }
    private void OnMachineSettingsClicked(object sender, EventArgs e)
    {
        // All three settings handlers open the same page, keyed by a pooled prefix plus the
        // machine Guid. Only the second argument differs.
        ConfigurationPage page = ToolbarCommands.Configuration;
        string prefix = StringPool.GetString(313604185);
        // Guid.ToString() uses the default "D" form, 36 characters with hyphens.
        Guid machineId = PrintSession.GetCurrentMachine().Id;
        // The page key is the pooled prefix directly followed by the machine Guid, with no
        // separator added here.
        page.LoadSettingsPages(prefix + machineId.ToString(), StringPool.GetString(313617108));
    }
    private void OnPrintSettingsClicked(object sender, EventArgs e)
    {
        ConfigurationPage page = ToolbarCommands.Configuration;
        string prefix = StringPool.GetString(313604185);
        Guid machineId = PrintSession.GetCurrentMachine().Id;
        page.LoadSettingsPages(prefix + machineId.ToString(), StringPool.GetString(313617087));
    }
    private void OnSupportSettingsClicked(object sender, EventArgs e)
    {
        ConfigurationPage page = ToolbarCommands.Configuration;
        string prefix = StringPool.GetString(313604185);
        Guid machineId = PrintSession.GetCurrentMachine().Id;
        // Needs a current machine, like the other two settings handlers.
        page.LoadSettingsPages(prefix + machineId.ToString(), StringPool.GetString(313617062));
    }
    private void OnDeviceClicked(object sender, EventArgs e)
    {
        // Only raises the print-checks command's changed event; it reads no machine or session
        // state.
        ToolbarCommands.PrintChecks.RaiseChanged();
    }
    public void DisableEditing()
    {
        // Both editing methods delegate to OnActiveChanged, so they toggle exactly the controls it
        // lists.
        OnActiveChanged(false);
    }
    public void EnableEditing()
    {
        OnActiveChanged(true);
    }
    /// <summary>
    /// Only these five controls are toggled. The platform, material and support selectors and the
    /// device entry keep their visibility.
    /// </summary>
    protected override void OnActiveChanged(bool active)
    {
        machineSelector.SetIsVisible(active);
        printProfileSelector.SetIsVisible(active);
        machineSettingsEntry.SetIsVisible(active);
        supportSettingsEntry.SetIsVisible(active);
        printSettingsEntry.SetIsVisible(active);
    }
    public override void Dispose()
    {
        // Adds nothing beyond the base disposal.
        base.Dispose();
    }
    protected override void RefreshPanel()
    {
        isLoaded = true;
        isLoaded = false;
    }
    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }
}

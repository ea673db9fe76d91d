/*
 * Builds a printer-connection panel that drives a DeviceConnectorBase. The constructor creates
 * every control through the view registry, nests them into grid layouts, wires the handlers and
 * may then connect or search on its own. Most awaiting handlers follow one pattern:
 * SetControlsEnabled(false), await a single connector call, SetControlsEnabled(true), then
 * LogTextIfPresent on the result. ApplyCapabilities gates controls by what the connector's host
 * supports, while UpdateControlStates recomputes visibility and labels from the connector's
 * connected, printing, busy and enabled state. The busy and printCommandPending flags are shared
 * state between the handlers, SetControlsEnabled, CheckNotBusy and RefreshStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using MiteZa.fprinterconnect;

/// <summary>
/// Printer connection page.
/// </summary>
internal sealed class PrinterConnectPage : ControlPanelBase
{
    /// <summary>
    /// The connector that every handler calls, and also the source of the host capability queries;
    /// the constructor dereferences it right after storing it.
    /// </summary>
    private DeviceConnectorBase connector;
    /// <summary>
    /// Used only by OnBrowseClick to pick the local file to upload.
    /// </summary>
    private readonly FileDialog fileDialog;
    /// <summary>
    /// True only while OnPrintClick or OnStopClick awaits its connector call. RefreshStatus reads
    /// it and skips UpdateControlStates during that time.
    /// </summary>
    private bool printCommandPending;
    /// <summary>
    /// Set by SetControlsEnabled(false) and cleared by SetControlsEnabled(true) only after the
    /// controls are rebuilt; CheckNotBusy reports and refuses while it is set.
    /// </summary>
    private bool busy;
    private IScene scene;
    private GridLayout mainLayout;
    private GridLayout leftLayout;
    private GridLayout rightLayout;
    private GridLayout logLayout;
    private GridLayout optionsLayout;
    private IPreviewItem showLogToggle;
    private IPreviewItem fileLoggingToggle;
    private TextBox2 logTextBox;
    private IFileEntry clearLogButton;
    private Label2 connectionTitle;
    private GridLayout connectionLayout;
    private ISelectableList<FDevice> deviceList;
    private IFileEntry searchDevicesButton;
    private TextBox2 addressTextBox;
    private IFileEntry connectButton;
    private IPreviewItem rememberAddressToggle;
    private StatusLabel profileLabel;
    private ISelectableList<FDevicePrintProfile> profileList;
    private IFileEntry refreshProfilesButton;
    private Label2 uploadTitle;
    private GridLayout uploadLayout;
    private TextBox2 uploadPathTextBox;
    private TextBox2 remoteFileNameTextBox;
    private StatusLabel remoteFileNameLabel;
    private IFileEntry browseButton;
    private IFileEntry uploadButton;
    private ProgressBar uploadProgressBar;
    private StatusLabel uploadStatusLabel;
    private GridLayout printLayout;
    private Label2 printTitle;
    private GridLayout statusLayout;
    private Label2 maintenanceTitle;
    private GridLayout stateLayout;
    private TextBox2 statusTextBox;
    private IFileEntry restartButton;
    private Label2 exposureTitle;
    private GridLayout exposureLayout;
    private IFileEntry exposeOnButton;
    private IFileEntry exposeOffButton;
    private IFileEntry exposeTestButton;
    private GridLayout filesLayout;
    private GridLayout fileButtonsLayout;
    private Label2 filesTitle;
    private GridLayout fileListLayout;
    /// <summary>
    /// GetResults is read as the current selection of remote file names. Read, delete and
    /// print-from-file act only when it holds exactly one entry.
    /// </summary>
    private IRenderJob<string> fileList;
    private IFileEntry firmwareButton;
    private IFileEntry deleteFileButton;
    private IFileEntry readFileButton;
    private IFileEntry powerOffButton;
    private IFileEntry printButton;
    private IFileEntry stopButton;
    private GridLayout positionLayout;
    private IFileEntry moveButton;
    /// <summary>
    /// Shows connector preview frames through SetPositionImage; its width and order are also what
    /// OnMoveClick passes to MoveToPositionAsync.
    /// </summary>
    private ImageView positionView;

    /// <summary>
    /// The caller has already turned a directory path into the file to send. Buttons whose text
    /// UpdateControlStates sets start with that text; the connector's log, preview and events are
    /// routed here, then the page connects or searches on its own when the host asks for it.
    /// </summary>
    public PrinterConnectPage(FileDialog dialog, IPanelView view, DeviceConnectorBase connector, string filePath) : base(view, ResourceStrings.GetString116(), true, true, false)
    {
        this.fileDialog = dialog;
        this.connector = connector;
        IServiceFactory f = AppBootstrap.ViewRegistry;
        mainLayout = f.CreateMultiGroupItem(null);
        leftLayout = f.CreateMultiGroupItem(null);
        rightLayout = f.CreateMultiGroupItem(null);
        logLayout = f.CreateMultiGroupItem(null);
        optionsLayout = f.CreateMultiGroupItem(null);
        // Starts unselected, so AppendLog discards connector messages until the user turns the log
        // on; they are not buffered.
        showLogToggle = f.CreatePreviewItem(string.Empty, string.Empty, false, string.Empty);
        // Starts from the connector's current file-logging setting, and the handler in HookEvents
        // writes every change back to the connector.
        fileLoggingToggle = f.CreatePreviewItem(string.Empty, string.Empty, connector.GetFileLoggingEnabled(), string.Empty);
        logTextBox = f.CreateTextItem(string.Empty, string.Empty);
        clearLogButton = f.CreateFileEntry(null, string.Empty, null, null);
        connectionTitle = f.CreateGroupItem(string.Empty, null);
        connectionLayout = f.CreateMultiGroupItem(null);
        deviceList = f.CreateObjectItem<FDevice>(string.Empty, string.Empty);
        searchDevicesButton = f.CreateFileEntry(null, string.Empty, null, null);
        addressTextBox = f.CreateTextItem(string.Empty, string.Empty);
        connectButton = f.CreateFileEntry(null, ResourceStrings.GetText300(), IconCache.GetIcon(typeof(BracketIconPainter), null), null);
        // Selected by default, so a successful connect stores the address unless the user clears
        // this.
        rememberAddressToggle = f.CreatePreviewItem(string.Empty, string.Empty, true, string.Empty);
        profileLabel = f.CreateFolderItem(string.Empty);
        profileList = f.CreateObjectItem<FDevicePrintProfile>(string.Empty, string.Empty);
        refreshProfilesButton = f.CreateFileEntry(null, string.Empty, null, null);
        uploadTitle = f.CreateGroupItem(ResourceStrings.ResourceString216(), null);
        uploadLayout = f.CreateMultiGroupItem(null);
        // A null path becomes empty text, so later GetText calls on this box return a string.
        uploadPathTextBox = f.CreateTextItem(string.Empty, filePath ?? string.Empty);
        remoteFileNameTextBox = f.CreateTextItem(string.Empty, string.Empty);
        remoteFileNameLabel = f.CreateFolderItem(string.Empty);
        browseButton = f.CreateFileEntry(null, string.Empty, null, ResourceStrings.ResourceString313706548());
        uploadButton = f.CreateFileEntry(null, ResourceStrings.GetString107(), null, null);
        uploadProgressBar = f.CreateSeparatorItem();
        // OnUploadClick restores this same pool string after every upload, so it is the label's
        // idle text.
        uploadStatusLabel = f.CreateFolderItem(StringPool.GetString(313760837));
        printLayout = f.CreateMultiGroupItem(null);
        printTitle = f.CreateGroupItem(string.Empty, null);
        statusLayout = f.CreateMultiGroupItem(null);
        maintenanceTitle = f.CreateGroupItem(string.Empty, null);
        stateLayout = f.CreateMultiGroupItem(null);
        statusTextBox = f.CreateTextItem(string.Empty, string.Empty);
        restartButton = f.CreateFileEntry(null, string.Empty, null, null);
        exposureTitle = f.CreateGroupItem(string.Empty, null);
        exposureLayout = f.CreateMultiGroupItem(null);
        exposeOnButton = f.CreateFileEntry(null, string.Empty, null, null);
        exposeOffButton = f.CreateFileEntry(null, string.Empty, null, null);
        exposeTestButton = f.CreateFileEntry(null, string.Empty, null, null);
        filesLayout = f.CreateMultiGroupItem(null);
        fileButtonsLayout = f.CreateMultiGroupItem(null);
        filesTitle = f.CreateGroupItem(string.Empty, null);
        fileListLayout = f.CreateMultiGroupItem(null);
        // OnPrintFinished adds its entries with 20-pixel icons.
        fileList = f.CreateRenderJob<string>(20);
        firmwareButton = f.CreateFileEntry(null, string.Empty, null, null);
        deleteFileButton = f.CreateFileEntry(null, string.Empty, null, ResourceStrings.GetText121());
        readFileButton = f.CreateFileEntry(null, string.Empty, null, null);
        powerOffButton = f.CreateFileEntry(null, string.Empty, null, ResourceStrings.GetText120());
        printButton = f.CreateFileEntry(null, ResourceStrings.LocalizedString2052(), IconCache.GetIcon(typeof(CurveDefaults), null), null);
        stopButton = f.CreateFileEntry(null, ResourceStrings.ResourceString313696770(), IconCache.GetIcon(typeof(TwoBarSketch), null), null);
        positionLayout = f.CreateMultiGroupItem(null);
        moveButton = f.CreateFileEntry(null, ResourceStrings.GetText232(), IconCache.GetIcon(typeof(ShapeSample), null), null);
        positionView = f.CreateImageItem(150, 150, null, null, null);
        // chart, added to baseControl together with mainLayout below, is a base-class member;
        // InitializeCharts is called before that use.
        InitializeCharts(true);

        // Each AddColumns call gives relative widths that add up to 100: here 70 for the list or
        // text field and 30 for the button beside it.
        connectionLayout.AddColumns(new float[] { 70f, 30f });
        connectionLayout.AddRow(new object[] { deviceList, searchDevicesButton });
        connectionLayout.AddRow(new object[] { addressTextBox, connectButton });
        connectionLayout.AddRow(new object[] { rememberAddressToggle });
        connectionLayout.AddRow(new object[] { profileLabel });
        connectionLayout.AddRow(new object[] { profileList, refreshProfilesButton });
        connectionTitle.AddChild(connectionLayout);
        uploadLayout.AddColumns(new float[] { 70f, 30f });
        uploadLayout.AddRow(new object[] { uploadPathTextBox, browseButton });
        uploadLayout.AddRow(new object[] { remoteFileNameLabel, remoteFileNameTextBox });
        uploadLayout.AddRow(new object[] { uploadProgressBar, uploadButton });
        uploadLayout.AddRow(new object[] { uploadStatusLabel });
        uploadTitle.AddChild(uploadLayout);
        printLayout.AddColumns(new float[] { 50f, 50f });
        printLayout.AddRow(new object[] { printButton, stopButton });
        printTitle.AddChild(printLayout);
        // Three exposure buttons split the row 33/34/33 so the widths still total 100.
        exposureLayout.AddColumns(new float[] { 33f, 34f, 33f });
        exposureLayout.AddRow(new object[] { exposeOnButton, exposeOffButton, exposeTestButton });
        exposureTitle.AddChild(exposureLayout);
        positionLayout.AddColumns(new float[] { 30f, 70f });
        positionLayout.AddRow(new object[] { moveButton, positionView });
        stateLayout.AddColumns(new float[] { 100f });
        stateLayout.AddRow(new object[] { statusTextBox });
        stateLayout.AddRow(new object[] { restartButton });
        // Nesting positionLayout as a row of stateLayout puts the move button and position preview
        // under the restart button inside the maintenance group.
        stateLayout.AddRow(new object[] { positionLayout });
        maintenanceTitle.AddChild(stateLayout);
        fileListLayout.AddColumns(new float[] { 100f });
        fileListLayout.AddRow(new object[] { fileList });
        fileButtonsLayout.AddColumns(new float[] { 25f, 25f, 25f, 25f });
        fileButtonsLayout.AddRow(new object[] { firmwareButton, readFileButton, deleteFileButton, powerOffButton });
        filesLayout.AddColumns(new float[] { 100f });
        filesLayout.AddRow(new object[] { fileListLayout });
        filesLayout.AddRow(new object[] { fileButtonsLayout });
        filesTitle.AddChild(filesLayout);
        statusLayout.AddColumns(new float[] { 100f });
        statusLayout.AddRow(new object[] { printTitle });
        statusLayout.AddRow(new object[] { exposureTitle });
        statusLayout.AddRow(new object[] { maintenanceTitle });
        leftLayout.AddColumns(new float[] { 100f });
        leftLayout.AddRow(new object[] { connectionTitle });
        leftLayout.AddRow(new object[] { uploadTitle });
        rightLayout.AddColumns(new float[] { 100f });
        // The right column stacks the print, exposure and maintenance groups above the remote file
        // group.
        rightLayout.AddRow(new object[] { statusLayout });
        rightLayout.AddRow(new object[] { filesTitle });
        optionsLayout.AddColumns(new float[] { 40f, 40f, 20f });
        optionsLayout.AddRow(new object[] { showLogToggle, fileLoggingToggle, clearLogButton });
        logLayout.AddColumns(new float[] { 100f });
        logLayout.AddRow(new object[] { optionsLayout });
        logLayout.AddRow(new object[] { logTextBox });
        mainLayout.AddColumns(new float[] { 50f, 50f });
        mainLayout.AddRow(new object[] { leftLayout, rightLayout });
        // The log layout takes a second row below the two main columns.
        mainLayout.AddRow(new object[] { logLayout });
        baseControl.AddItems(new INamedObject[] { mainLayout, chart });

        // The remote name is prefilled only when the host uses one and a path was given, e.g.
        // "/jobs/part.bin" becomes "part.bin" through Path.GetFileName.
        if (connector.GetHost().SupportsRemoteFileName() && !string.IsNullOrEmpty(filePath))
        {
            remoteFileNameTextBox.SetText(System.IO.Path.GetFileName(filePath));
        }

        // The connector reports from background tasks as well, so log lines go through the main
        // thread; preview frames already do in SetPositionImage.
        connector.MessageCallback = message => SelectionHelper.InvokeOnMain(() => AppendLog(message));
        // SetPositionImage does its own marshalling to the main thread, so it can be assigned
        // directly.
        connector.PreviewCallback = SetPositionImage;
        HookEvents();
        LoadSavedAddress();
        // Called directly so the log text box, clear button and file-logging toggle take the
        // show-log toggle's initial state before any change event fires.
        OnShowLogChanged(this, EventArgs.Empty);
        // UpdateControlStates runs before ApplyCapabilities, so the host's capability flags are
        // applied on top of the state-based visibility.
        UpdateControlStates();
        ApplyCapabilities();

        // A saved address is connected to when the host asks for it; without one the host may ask
        // for a device search instead.
        if (!string.IsNullOrEmpty(addressTextBox.GetText()))
        {
            // ToggleConnection is async void and not awaited, so the constructor returns while the
            // connection attempt continues.
            if (connector.GetHost().AutoConnectOnStart())
            {
                ToggleConnection();
            }
        }
        else if (connector.GetHost().AutoSearchOnStart())
        {
            // Also not awaited; the device search runs after the constructor has returned.
            InitializeConnector();
        }
    }

    private void ApplyCapabilities()
    {
        // With no connector, only a log message is written and no control state is changed.
        if (connector == null)
        {
            AppendLog(StringPool.GetString(313611889));
            return;
        }

        // The progress bar gets false here; OnUploadClick sets it to true for the length of an
        // upload and back to false afterwards.
        uploadStatusLabel.SetIsLocked(true);
        uploadProgressBar.SetIsLocked(false);

        ConnectorHost host = connector.GetHost();
        // Each control, or whole group title, is passed the host's matching Supports flag, so one
        // host query decides one control or group.
        deviceList.SetIsLocked(host.SupportsDeviceSearch());
        searchDevicesButton.SetIsLocked(host.SupportsDeviceSearch());
        connectButton.SetIsLocked(host.SupportsConnect());
        profileLabel.SetIsLocked(host.SupportsProfiles());
        profileList.SetIsLocked(host.SupportsProfiles());
        refreshProfilesButton.SetIsLocked(host.SupportsProfiles());
        uploadButton.SetIsLocked(host.SupportsUpload());
        readFileButton.SetIsLocked(host.SupportsReadFile());
        remoteFileNameLabel.SetIsLocked(host.SupportsRemoteFileName());
        remoteFileNameTextBox.SetIsLocked(host.SupportsRemoteFileName());
        printTitle.SetIsLocked(host.SupportsPrintControl());
        printButton.SetIsLocked(host.SupportsPrinting());
        stopButton.SetIsLocked(host.SupportsStop());
        exposureTitle.SetIsLocked(host.SupportsExposure());
        exposeOnButton.SetIsLocked(host.SupportsExposeOn());
        exposeOffButton.SetIsLocked(host.SupportsExposeOff());
        exposeTestButton.SetIsLocked(host.SupportsExposeTest());
        filesTitle.SetIsLocked(host.SupportsFileManagement());
        fileList.SetIsLocked(host.SupportsFileList());
        firmwareButton.SetIsLocked(host.SupportsFirmwareUpdate());
        readFileButton.SetIsLocked(host.SupportsReadFile());
        deleteFileButton.SetIsLocked(host.SupportsDeleteFile());
        powerOffButton.SetIsLocked(host.SupportsPowerOff());
        maintenanceTitle.SetIsLocked(host.SupportsMaintenance());
        restartButton.SetIsLocked(host.SupportsRestart());
    }

    /// <summary>
    /// Collects the four file-action buttons whose GetIsLocked is true, in the order firmware,
    /// read, delete, power off; the list is empty when none are.
    /// </summary>
    private List<IFileEntry> GetLockedFileButtons()
    {
        List<IFileEntry> buttons = new List<IFileEntry>();

        if (firmwareButton.GetIsLocked())
        {
            buttons.Add(firmwareButton);
        }

        if (readFileButton.GetIsLocked())
        {
            buttons.Add(readFileButton);
        }

        if (deleteFileButton.GetIsLocked())
        {
            buttons.Add(deleteFileButton);
        }

        if (powerOffButton.GetIsLocked())
        {
            buttons.Add(powerOffButton);
        }

        return buttons;
    }

    private void HookEvents()
    {
        deviceList.AddFinished(new EventHandler(OnDeviceSelected));
        searchDevicesButton.AddNameChanged(new EventHandler(OnSearchClick));
        connectButton.AddNameChanged(new EventHandler(OnConnectClick));
        refreshProfilesButton.AddNameChanged(new EventHandler(OnRefreshProfilesClick));

        // The connector's handler is read, combined with the new delegate and written back, so
        // earlier subscribers on the connector stay attached.
        connector.SetProfileChangedHandler(connector.GetProfileChangedHandler() + new EventHandler(OnProfilesChanged));
        connector.SetConnectionChangedHandler(connector.GetConnectionChangedHandler() + new EventHandler((sender, e) =>
        {
            // On every connection change the device list is replaced with a copy of the
            // connector's devices, and the first one is selected when any exist.
            deviceList.FObjects = connector.GetDevices().ToList();

            if (connector.GetDevices().Count > 0)
            {
                deviceList.FSelectedObject = connector.GetDevices()[0];
            }
        }));

        browseButton.AddNameChanged(new EventHandler(OnBrowseClick));
        showLogToggle.AddSelectionChanged(new EventHandler(OnShowLogChanged));
        // Ignored when there is no connector; otherwise the toggle's selection is written straight
        // to the connector.
        fileLoggingToggle.AddSelectionChanged(new EventHandler((sender, e) =>
        {
            if (connector == null)
            {
                return;
            }

            connector.SetFileLoggingEnabled(fileLoggingToggle.GetIsSelected());
        }));

        printButton.AddNameChanged(new EventHandler(OnPrintClick));
        stopButton.AddNameChanged(new EventHandler(OnStopClick));
        uploadButton.AddNameChanged(new EventHandler(OnUploadClick));
        exposeOnButton.AddNameChanged(new EventHandler(OnExposeOnClick));
        exposeOffButton.AddNameChanged(new EventHandler(OnExposeOffClick));
        exposeTestButton.AddNameChanged(new EventHandler(OnExposeTestClick));
        readFileButton.AddNameChanged(new EventHandler(OnReadFileClick));
        firmwareButton.AddNameChanged(new EventHandler(OnFirmwareClick));
        deleteFileButton.AddNameChanged(new EventHandler(OnDeleteFileClick));
        powerOffButton.AddNameChanged(new EventHandler(OnPowerOffClick));
        restartButton.AddNameChanged(new EventHandler(OnRestartClick));
        moveButton.AddNameChanged(new EventHandler(OnMoveClick));

        connector.SetPrintStartedHandler(connector.GetPrintStartedHandler() + new EventHandler(OnPrintStarted));
        connector.SetPrintFinishedHandler(connector.GetPrintFinishedHandler() + new EventHandler(OnPrintFinished));
        connector.SetCompletedHandler(connector.GetCompletedHandler() + new EventHandler((sender, e) =>
        {
            // The completion notice is shown on the main thread, because the connector may raise
            // this event from a background task.
            SelectionHelper.InvokeOnMain(() =>
            {
                AppBootstrap.GetLogger().ShowInfo(ResourceStrings.ResourceString216() + StringPool.GetString(313611289));
            });
        }));

        clearLogButton.AddNameChanged(new EventHandler(OnClearLogClick));
    }

    private void OnPrintStarted(object sender, EventArgs e)
    {
        // RefreshStatus touches controls, so it is queued onto the main thread rather than run on
        // the raising thread.
        SelectionHelper.InvokeOnMain(new Action(RefreshStatus));
    }

    private void OnPrintFinished(object sender, EventArgs e)
    {
        // The file list is rebuilt from scratch from connector.GetMessages, each string serving as
        // both the entry's key and its text.
        fileList.Clear();

        foreach (string message in connector.GetMessages())
        {
            fileList.AddItem(message, IconCache.GetIcon(typeof(CurveSampleScene), 20), message, Array.Empty<string>());
        }
    }

    private void OnProfilesChanged(object sender, EventArgs e)
    {
        // Replaces the profile list with a copy of the connector's current profiles on each change
        // notification.
        profileList.FObjects = connector.GetPrintProfiles().ToList();
    }

    private void LoadSavedAddress()
    {
        // The address comes from the current machine settings, which ToggleConnection writes after
        // a successful connect while the remember toggle is selected.
        if (!string.IsNullOrEmpty(PrintSession.GetCurrentMachine().DeviceConnectorMachineAddress))
        {
            addressTextBox.SetText(PrintSession.GetCurrentMachine().DeviceConnectorMachineAddress);
        }

        // Clears the caption's title once the address has been loaded.
        captionLabel.SetTitle(string.Empty);
    }

    private void ReportProgress(string fileName, int sent, int total, string status)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            // Produces two lines: the file name, then the sent and total counts joined by pool
            // strings.
            uploadStatusLabel.SetText(string.Concat(new string[]
            {
                fileName,
                Environment.NewLine,
                sent.ToString(),
                StringPool.GetString(313761022),
                total.ToString(),
                StringPool.GetString(313731735)
            }));
            // The bar value comes from MathUtil.Percent of sent over total; both label and bar are
            // set on the main thread since the connector reports progress from its upload task.
            uploadProgressBar.SetValue(MathUtil.Percent(sent, total));
        });
    }

    private void AppendLog(string message)
    {
        // Messages arriving while the log is hidden are dropped, not queued.
        if (!showLogToggle.GetIsSelected())
        {
            return;
        }

        // The whole text is read and written back on each message, so the box holds every line
        // since the last clear.
        logTextBox.SetText(logTextBox.GetText() + message + Environment.NewLine);
    }

    private void SetPositionImage(SKBitmap bitmap)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            positionView.SetThumbnail(bitmap);
        });
    }

    private async void OnMoveClick(object sender, EventArgs e)
    {
        // When the connector reports enabled, the button homes the axis instead of moving to the
        // selected position.
        if (connector.IsEnabled())
        {
            SetControlsEnabled(false);
            ValueHolder<bool> homeResult = await connector.HomeAxisAsync();
            SetControlsEnabled(true);

            // The preview is cleared only when LogTextIfPresent returns false for the homing
            // result.
            if (!homeResult.LogTextIfPresent())
            {
                positionView.SetThumbnail(null);
            }

            return;
        }

        // This temporary label lasts only while the move is awaited: SetControlsEnabled(true)
        // calls UpdateControlStates, which sets moveButton's label again.
        moveButton.SetFileName(ResourceStrings.GetText301());
        SetControlsEnabled(false);
        ValueHolder<bool> result = await connector.MoveToPositionAsync(positionView.GetWidth(), positionView.GetOrder());
        SetControlsEnabled(true);
        result.LogTextIfPresent();
    }

    private void OnDeviceSelected(object sender, EventArgs e)
    {
        // Nothing happens when the selection is cleared, so the address box keeps its last text.
        if (deviceList.FSelectedObject == null)
        {
            return;
        }

        // The selected device's IpAddress fills the address box; the user can still edit it before
        // connecting.
        addressTextBox.SetText(CoreExtensions.ToStringOrEmpty(deviceList.FSelectedObject.IpAddress));
    }

    private async void OnRefreshProfilesClick(object sender, EventArgs e)
    {
        SetControlsEnabled(false);
        ValueHolder<bool> result = await connector.RefreshProfilesAsync();
        SetControlsEnabled(true);
        result.LogTextIfPresent();
    }

    private void OnSearchClick(object sender, EventArgs e)
    {
        InitializeConnector();
    }

    private async void InitializeConnector()
    {
        SetControlsEnabled(false);
        ValueHolder<bool> result = await connector.InitializeAsync();
        SetControlsEnabled(true);
        result.LogTextIfPresent();
    }

    private void OnClearLogClick(object sender, EventArgs e)
    {
        logTextBox.SetText(string.Empty);
    }

    private async void OnRestartClick(object sender, EventArgs e)
    {
        SetControlsEnabled(false);
        ValueHolder<bool> result = await connector.ResetAsync();
        SetControlsEnabled(true);
        result.LogTextIfPresent();
    }

    private async void OnFirmwareClick(object sender, EventArgs e)
    {
        SetControlsEnabled(false);
        ValueHolder<bool> result = await connector.UpdateFirmwareAsync();
        SetControlsEnabled(true);
        result.LogTextIfPresent();
    }

    private async void OnReadFileClick(object sender, EventArgs e)
    {
        // Does nothing unless exactly one remote file is selected, so zero or several selections
        // are ignored.
        if (fileList.GetResults().Count != 1)
        {
            return;
        }

        string fileName = fileList.GetResults()[0];

        SetControlsEnabled(false);
        ValueHolder<bool> result = await connector.ReadFileAsync(fileName);
        SetControlsEnabled(true);
        result.LogTextIfPresent();
    }

    private async void OnDeleteFileClick(object sender, EventArgs e)
    {
        if (fileList.GetResults().Count != 1)
        {
            return;
        }

        string fileName = fileList.GetResults()[0];

        // The prompt shows the delete text and the file name on two lines; declining returns
        // before any connector call.
        if (!AppBootstrap.GetLogger().Confirm(string.Concat(ResourceStrings.GetText121(), Environment.NewLine, fileName), ResourceStrings.GetText119()))
        {
            return;
        }

        SetControlsEnabled(false);
        ValueHolder<bool> result = await connector.DeleteFileAsync(fileName);
        SetControlsEnabled(true);
        result.LogTextIfPresent();
    }

    private async void OnPowerOffClick(object sender, EventArgs e)
    {
        // Power off always needs confirmation; declining leaves the controls untouched.
        if (!AppBootstrap.GetLogger().Confirm(ResourceStrings.GetText120(), ResourceStrings.GetText119()))
        {
            return;
        }

        SetControlsEnabled(false);
        ValueHolder<bool> result = await connector.PowerOffAsync();
        SetControlsEnabled(true);
        result.LogTextIfPresent();
    }

    private void OnConnectClick(object sender, EventArgs e)
    {
        ToggleConnection();
    }

    private async void ToggleConnection()
    {
        // A connected page disconnects; this one method serves the connect button both ways, and
        // its label is set from IsConnected in UpdateControlStates.
        if (connector.IsConnected())
        {
            SetControlsEnabled(false);
            ValueHolder<bool> disconnectResult = await connector.DisconnectAsync();
            SetControlsEnabled(true);
            disconnectResult.LogTextIfPresent();
            return;
        }

        SetControlsEnabled(false);
        // A temporary label shown while connecting; UpdateControlStates replaces it once
        // SetControlsEnabled(true) runs.
        connectButton.SetFileName(string.Concat(ResourceStrings.GetText301(), StringPool.GetString(313767963)));
        // The text in the address box is what the connector uses to connect.
        ValueHolder<bool> result = await connector.SendCommandAsync(addressTextBox.GetText());
        SetControlsEnabled(true);

        // The address is stored only when the remember toggle is selected and the result value is
        // true, so a failed attempt never overwrites a saved address.
        if (rememberAddressToggle.GetIsSelected() && result.GetValue())
        {
            PrintSession.GetCurrentMachine().DeviceConnectorMachineAddress = addressTextBox.GetText();
        }

        result.LogTextIfPresent();
    }

    private async void OnStopClick(object sender, EventArgs e)
    {
        // While the connector is busy the button stops the print; otherwise the same button resets
        // the device, matching the label chosen from IsBusy in UpdateControlStates.
        if (connector.IsBusy())
        {
            // Set before disabling so a print-started event arriving during the await does not
            // make RefreshStatus rebuild the controls.
            printCommandPending = true;
            SetControlsEnabled(false);
            ValueHolder<bool> stopResult = await connector.StopPrintAsync();
            SetControlsEnabled(true);
            printCommandPending = false;
            stopResult.LogTextIfPresent();
            return;
        }

        printCommandPending = true;
        SetControlsEnabled(false);
        ValueHolder<bool> result = await connector.ResetAsync();
        SetControlsEnabled(true);
        printCommandPending = false;
        result.LogTextIfPresent();
    }

    private async void OnPrintClick(object sender, EventArgs e)
    {
        string fileName = null;

        // A file name is used only if the host can print from a file and exactly one remote file
        // is selected; otherwise null is passed on.
        if (connector.GetHost().SupportsPrintFromFile())
        {
            if (fileList.GetResults().Count == 1)
            {
                fileName = fileList.GetResults()[0];
            }
        }

        // While printing, the button (labelled from IsPrinting in UpdateControlStates) asks for
        // confirmation and then calls StartPrintAsync.
        if (connector.IsPrinting())
        {
            if (!AppBootstrap.GetLogger().Confirm(StringPool.GetString(313611498), ResourceStrings.GetText119()))
            {
                return;
            }

            printCommandPending = true;
            SetControlsEnabled(false);
            ValueHolder<bool> startResult = await connector.StartPrintAsync();
            SetControlsEnabled(true);
            printCommandPending = false;

            // SetControlsEnabled(true) is applied once more when LogTextIfPresent returns false.
            if (!startResult.LogTextIfPresent())
            {
                SetControlsEnabled(true);
            }

            return;
        }

        // When not printing, confirmation leads to LoadSettingsAsync with the chosen file name,
        // which may be null.
        if (!AppBootstrap.GetLogger().Confirm(StringPool.GetString(313611451), StringPool.GetString(313611593)))
        {
            return;
        }

        printCommandPending = true;
        SetControlsEnabled(false);
        ValueHolder<bool> result = await connector.LoadSettingsAsync(fileName);
        SetControlsEnabled(true);
        printCommandPending = false;

        if (!result.LogTextIfPresent())
        {
            SetControlsEnabled(true);
        }
    }

    private async void OnUploadClick(object sender, EventArgs e)
    {
        // The button's own label marks an upload in progress: when it shows the GetText234 text, a
        // click offers to cancel instead of starting a second upload.
        if (uploadButton.GetFileName() == ResourceStrings.GetText234())
        {
            if (AppBootstrap.GetLogger().Confirm(ResourceStrings.GetText119(), ResourceStrings.GetText234()))
            {
                await connector.CancelAsync();
            }

            return;
        }

        // SetControlsEnabled(false) does not touch uploadButton, so the cancel label set here
        // stays until the upload returns.
        uploadProgressBar.SetIsLocked(true);
        uploadButton.SetFileName(ResourceStrings.GetText234());
        SetControlsEnabled(false);

        // The remote name is sent only when the host uses one and the box is not empty; otherwise
        // null.
        string remoteFileName = null;

        if (connector.GetHost().SupportsRemoteFileName() && !string.IsNullOrEmpty(remoteFileNameTextBox.GetText()))
        {
            remoteFileName = remoteFileNameTextBox.GetText();
        }

        string profileId = null;

        // A profile id is sent only when the host supports profile selection and a profile is
        // selected.
        if (connector.GetHost().SupportsProfileSelection() && profileList.FSelectedObject != null)
        {
            profileId = profileList.FSelectedObject.Id;
        }

        // ReportProgress is passed as the progress callback; it marshals its own updates to the
        // main thread.
        ValueHolder<bool> result = await connector.UploadFileAsync(new ProgressCallback(ReportProgress), uploadPathTextBox.GetText(), remoteFileName, profileId);

        // These steps run whether the upload succeeded, failed or was cancelled, restoring the
        // idle label, status text and progress bar.
        SetControlsEnabled(true);
        uploadButton.SetFileName(ResourceStrings.GetString107());
        uploadStatusLabel.SetText(StringPool.GetString(313760837));
        uploadProgressBar.SetIsLocked(false);

        // Besides logging, a false LogTextIfPresent result also shows an error dialog.
        if (!result.LogTextIfPresent())
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.GetString108());
        }
    }

    private async void OnExposeTestClick(object sender, EventArgs e)
    {
        SetControlsEnabled(false);
        // The expose test button calls ValidateAsync rather than ExposeLayerAsync.
        ValueHolder<bool> result = await connector.ValidateAsync();
        SetControlsEnabled(true);
        result.LogTextIfPresent();
    }

    private async void OnExposeOffClick(object sender, EventArgs e)
    {
        SetControlsEnabled(false);
        // Off and on differ only in the boolean passed with CommandKind.Expose; both pass 0 as the
        // last argument.
        ValueHolder<bool> result = await connector.ExposeLayerAsync(CommandKind.Expose, false, 0f);
        SetControlsEnabled(true);
        result.LogTextIfPresent();
    }

    private async void OnExposeOnClick(object sender, EventArgs e)
    {
        SetControlsEnabled(false);
        ValueHolder<bool> result = await connector.ExposeLayerAsync(CommandKind.Expose, true, 0f);
        SetControlsEnabled(true);
        result.LogTextIfPresent();
    }

    private void OnShowLogChanged(object sender, EventArgs e)
    {
        // The log text box, clear button and file-logging toggle all follow the show-log toggle's
        // selection.
        logTextBox.SetIsLocked(showLogToggle.GetIsSelected());
        clearLogButton.SetIsLocked(showLogToggle.GetIsSelected());
        fileLoggingToggle.SetIsLocked(showLogToggle.GetIsSelected());
    }

    /// <summary>
    /// Always returns true, whatever the connector's state.
    /// </summary>
    private bool IsAvailable()
    {
        return true;
    }

    /// <summary>
    /// Shows an info message and returns false while a command started through SetControlsEnabled
    /// is still running.
    /// </summary>
    private bool CheckNotBusy()
    {
        if (busy)
        {
            AppBootstrap.GetLogger().ShowInfo(ResourceStrings.ResourceString313703981());
            return false;
        }

        return true;
    }

    private void OnBrowseClick(object sender, EventArgs e)
    {
        // An empty list of available items is passed to the dialog as null.
        List<TypeKey> items = connector.GetAvailableItems();

        if (items.Count == 0)
        {
            items = null;
        }

        // The path box changes only when the dialog's Show returns true; cancelling keeps the old
        // path.
        if (fileDialog.Show(items, true, false, ResourceStrings.ResourceString313706548(), -1))
        {
            uploadPathTextBox.SetText(fileDialog.GetFileName());
        }
    }

    /// <summary>
    /// Empty override: this page takes no action on this notification.
    /// </summary>
    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Empty override, like OnPrimaryChanged.
    /// </summary>
    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Two phases share one busy flag. Disabling turns off the page's window and each action control
    /// and sets busy first. Enabling turns the window back on but does not simply show everything
    /// again: UpdateControlStates recomputes each control
    /// from the connector's connected, printing, busy and enabled state. Only then is busy cleared,
    /// so CheckNotBusy keeps refusing until the controls are rebuilt.
    /// </summary>
    private void SetControlsEnabled(bool enabled)
    {
        if (enabled)
        {
            baseControl.SetEnabled(true);
            UpdateControlStates();
            busy = false;
            return;
        }

        // busy is set before any control is hidden, so CheckNotBusy refuses from the start of the
        // disable phase.
        busy = true;

        baseControl.SetEnabled(enabled);
        primarySeries.SetIsVisible(enabled);
        connectButton.SetIsVisible(enabled);
        searchDevicesButton.SetIsVisible(enabled);
        readFileButton.SetIsVisible(enabled);
        uploadPathTextBox.SetIsVisible(enabled);
        addressTextBox.SetIsVisible(enabled);
        remoteFileNameTextBox.SetIsVisible(enabled);
        printButton.SetIsVisible(enabled);
        stopButton.SetIsVisible(enabled);
        exposeOnButton.SetIsVisible(enabled);
        exposeOffButton.SetIsVisible(enabled);
        exposeTestButton.SetIsVisible(enabled);
        firmwareButton.SetIsVisible(enabled);
        readFileButton.SetIsVisible(enabled);
        deleteFileButton.SetIsVisible(enabled);
        powerOffButton.SetIsVisible(enabled);
        restartButton.SetIsVisible(enabled);
        moveButton.SetIsVisible(enabled);
    }

    /// <summary>
    /// Every button's final state depends only on the connector's current state, so this can be
    /// called again at any time to resync the page.
    /// </summary>
    private void UpdateControlStates()
    {
        primarySeries.SetIsVisible(true);
        connectButton.SetIsVisible(true);

        connectButton.SetPreview(connector.IsConnected()
            ? IconCache.GetIcon(typeof(RedLinesSketch), null)
            : IconCache.GetIcon(typeof(BracketIconPainter), null));
        connectButton.SetFileName(connector.IsConnected() ? ResourceStrings.ResourceString137() : ResourceStrings.GetText300());

        searchDevicesButton.SetIsVisible(true);
        // Profiles can be refreshed only while connected.
        refreshProfilesButton.SetIsVisible(connector.IsConnected());
        readFileButton.SetIsVisible(true);

        // Hosts that allow upload while printing show the upload button whenever connected; others
        // also hide it during a print.
        if (connector.GetHost().AllowsUploadWhilePrinting())
        {
            uploadButton.SetIsVisible(connector.IsConnected());
        }
        else
        {
            uploadButton.SetIsVisible(connector.IsConnected() && !connector.IsPrinting());
        }

        uploadPathTextBox.SetIsVisible(true);
        addressTextBox.SetIsVisible(true);
        remoteFileNameTextBox.SetIsVisible(true);

        printButton.SetIsVisible(connector.IsConnected());
        // Stop shows only while connected and printing, whereas print shows whenever connected.
        stopButton.SetIsVisible(connector.IsConnected() && connector.IsPrinting());
        exposeOnButton.SetIsVisible(connector.IsConnected() && !connector.IsPrinting());
        exposeOffButton.SetIsVisible(connector.IsConnected() && !connector.IsPrinting());
        exposeTestButton.SetIsVisible(connector.IsConnected() && !connector.IsPrinting());

        printButton.SetPreview(connector.IsPrinting()
            ? IconCache.GetIcon(typeof(SquareOutlineSymbol), null)
            : IconCache.GetIcon(typeof(CurveDefaults), null));
        // The stop button's icon and label switch on IsBusy, matching OnStopClick, which stops
        // when busy and resets otherwise.
        stopButton.SetPreview(connector.IsBusy()
            ? IconCache.GetIcon(typeof(CurveDefaults), null)
            : IconCache.GetIcon(typeof(TwoBarSketch), null));

        firmwareButton.SetIsVisible(connector.IsConnected() && !connector.IsPrinting());
        // This connected-and-not-printing rule replaces the unconditional visibility set for
        // readFileButton a few lines above.
        readFileButton.SetIsVisible(connector.IsConnected() && !connector.IsPrinting());
        deleteFileButton.SetIsVisible(connector.IsConnected() && !connector.IsPrinting());
        powerOffButton.SetIsVisible(connector.IsConnected() && !connector.IsPrinting());

        printButton.SetFileName(connector.IsPrinting() ? ResourceStrings.LocalizedString2312() : ResourceStrings.LocalizedString2052());
        stopButton.SetFileName(connector.IsBusy() ? ResourceStrings.ResourceString313700587() : ResourceStrings.ResourceString313696770());

        restartButton.SetIsVisible(connector.IsConnected());
        moveButton.SetIsVisible(connector.IsConnected());
        // When the connector is enabled the move label gets the ResourceText303 text appended and
        // a different icon, matching OnMoveClick's homing branch.
        moveButton.SetFileName(connector.IsEnabled()
            ? ResourceStrings.GetText232() + StringPool.GetString(313760837) + ResourceStrings.ResourceText303()
            : ResourceStrings.GetText232());
        moveButton.SetPreview(connector.IsEnabled()
            ? IconCache.GetIcon(typeof(PolygonDemoScene), null)
            : IconCache.GetIcon(typeof(ShapeSample), null));
    }

    /// <summary>
    /// Runs on each print-started event. Controls are rebuilt only when no print or stop command is
    /// pending; the status text is updated either way.
    /// </summary>
    private void RefreshStatus()
    {
        if (!printCommandPending)
        {
            UpdateControlStates();
        }

        // The status box shows the ToString of the connector's current status object.
        statusTextBox.SetText(connector.GetStatus().ToString());
    }
}

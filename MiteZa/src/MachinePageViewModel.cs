/*
 * Runs the printer-connection page for the current machine. LoadMachine builds a device connector
 * from the machine's settings and hooks its events, then fills the address and file fields and may
 * auto-connect or auto-search. Each user action follows one pattern: SetControlsEnabled(false)
 * sets isBusy and greys out input, one connector call is awaited, then SetControlsEnabled(true)
 * clears isBusy so UpdateControls can rebuild every enabled state, caption and icon from the
 * connector's state. Connector events pass through SelectionHelper.InvokeOnMain before they touch
 * controls. UpdateCapabilities hides what the connector's host cannot do, and a message-bus
 * subscription reloads the page when the current machine changes.
 */
using System.Linq;

internal sealed class MachinePageViewModel : ComponentBase {
    /// <summary>
    /// Replaced on every LoadMachine. It is null when CreateConnector returns nothing for the
    /// machine's connector type, and in that case the page shows only the status text.
    /// </summary>
    private DeviceConnectorBase connector;
    /// <summary>
    /// OnAreasChanged compares this by reference with the session's current machine to decide
    /// whether to reload.
    /// </summary>
    private MiteZa.fsettings.Machine machine;
    private readonly FileDialog fileDialog;
    /// <summary>
    /// True while an awaited connector call runs. UpdateControls returns at once while it is set,
    /// so a connector event that arrives mid-call cannot turn controls back on early.
    /// </summary>
    private bool isBusy;
    /// <summary>
    /// Tab container for the upload, control and files groups. UpdateControls shows it only while
    /// connected, and shows notConnectedLabel the rest of the time.
    /// </summary>
    private IScene connectedPanel;
    private GridLayout headerGrid;
    private GridLayout bodyGrid;
    private GridLayout moveGrid;
    private Label2 machineTitleLabel;
    private GridLayout infoGrid;
    private GridLayout statusGrid;
    private ImageView machineImage;
    private StatusLabel machineNameLabel;
    private StatusLabel statusLabel;
    private StatusLabel ipLabel;
    private ProgressBar layerProgressBar;
    private StatusLabel layerLabel;
    private StatusLabel timeEstimateLabel;
    private IFileEntry extraButton;
    private Label2 notConnectedLabel;
    private GridLayout connectionGrid;
    /// <summary>
    /// Refilled from connector.GetDevices by the connection-changed handler set in LoadMachine.
    /// Picking an entry copies its address into addressTextBox.
    /// </summary>
    private ISelectableList<MiteZa.fprinterconnect.FDevice> deviceList;
    private IFileEntry searchDevicesButton;
    private TextBox2 addressTextBox;
    private IFileEntry connectButton;
    /// <summary>
    /// When this is selected and a connect succeeds, ToggleConnection stores the typed address on
    /// the current machine, and the next LoadMachine prefills it.
    /// </summary>
    private IPreviewItem rememberAddressCheck;
    private StatusLabel profileLabel;
    private ISelectableList<MiteZa.fprinterconnect.FDevicePrintProfile> profileList;
    private IFileEntry refreshProfilesButton;
    /// <summary>
    /// Header copy of connectButton that runs the same ToggleConnection. UpdateControls shows it
    /// only while connected.
    /// </summary>
    private IFileEntry connectButton2;
    private Label2 uploadTitleLabel;
    private GridLayout uploadGrid;
    private TextBox2 localFileTextBox;
    private TextBox2 remoteFileNameTextBox;
    private StatusLabel remoteFileNameLabel;
    private IFileEntry browseButton;
    private IFileEntry uploadButton;
    private ProgressBar uploadProgressBar;
    private StatusLabel uploadStatusLabel;
    private GridLayout filesGrid;
    private GridLayout filesHeaderGrid;
    private Label2 filesTitleLabel;
    private GridLayout filesButtonsGrid;
    /// <summary>
    /// Remote file names, rebuilt on print finish. Print, read and delete act on it only when
    /// exactly one entry is selected.
    /// </summary>
    private IRenderJob<string> fileList;
    private IFileEntry firmwareButton;
    private IFileEntry deleteFileButton;
    private IFileEntry readFileButton;
    private IFileEntry powerOffButton;
    private Label2 controlTitleLabel;
    private GridLayout controlGrid;
    private IFileEntry printButton;
    private IFileEntry stopButton;
    private GridLayout previewGrid;
    private IFileEntry positionButton;
    private ImageView previewImage;
    /// <summary>
    /// The path is the file to upload (the slice output); LoadMachine builds the connector of the
    /// current machine, and a change of machine reloads the page.
    /// </summary>
    public MachinePageViewModel(Document document, FileDialog dialog, string filePath) : base(document, ToolbarCommands.PrintChecks)
    {
        fileDialog = dialog;
        Initialize();
        // Set before LoadMachine runs, because LoadMachine reads this box to decide whether to
        // reformat a directory path through the connector. A null path becomes empty text.
        localFileTextBox.SetText(filePath ?? string.Empty);
        // Keyed by the instance id so that Dispose can drop exactly this subscription with
        // UnsubscribeByToken.
        MessageBus.GetInstance().Subscribe<AreasChangedArgs>(OnAreasChanged, GetInstanceId());
        LoadMachine(PrintSession.GetCurrentMachine());
    }
    /// <summary>
    /// Laid out as the printer connection page: the machine header (picture at the machine list's
    /// thumbnail size, name, status, address, job progress), the connection group shown while not
    /// connected, and the tabs shown while connected (upload, printer control with the position
    /// preview, files). Buttons start with the captions and icons UpdateControls gives them when
    /// disconnected.
    /// </summary>
    protected override void CreateControls()
    {
        BuildTwoColumnLayout();
        IServiceFactory f = AppBootstrap.ViewRegistry;
        headerGrid = f.CreateMultiGroupItem(null);
        bodyGrid = f.CreateMultiGroupItem(null);
        moveGrid = f.CreateMultiGroupItem(null);
        machineTitleLabel = f.CreateGroupItem(string.Empty, null);
        infoGrid = f.CreateMultiGroupItem(null);
        statusGrid = f.CreateMultiGroupItem(null);
        // LoadMachine asks the machine for an icon at this image's width, so the 100 here also
        // sets the icon size.
        machineImage = f.CreateImageItem(100, 100, null, null, null);
        machineNameLabel = f.CreateFolderItem(string.Empty);
        statusLabel = f.CreateFolderItem(string.Empty);
        ipLabel = f.CreateFolderItem(string.Empty);
        layerProgressBar = f.CreateSeparatorItem();
        layerLabel = f.CreateFolderItem(string.Empty);
        timeEstimateLabel = f.CreateFolderItem(string.Empty);
        extraButton = f.CreateFileEntry(null, string.Empty, null, null);
        notConnectedLabel = f.CreateGroupItem(string.Empty, null);
        connectionGrid = f.CreateMultiGroupItem(null);
        deviceList = f.CreateObjectItem<MiteZa.fprinterconnect.FDevice>(string.Empty, string.Empty);
        searchDevicesButton = f.CreateFileEntry(null, ResourceStrings.ResourceString313708013(), null, null);
        addressTextBox = f.CreateTextItem(string.Empty, string.Empty);
        connectButton = f.CreateFileEntry(null, ResourceStrings.GetText300(), IconCache.GetIcon(typeof(BracketIconPainter), null), null);
        rememberAddressCheck = f.CreatePreviewItem(string.Empty, string.Empty, true, string.Empty);
        profileLabel = f.CreateFolderItem(string.Empty);
        profileList = f.CreateObjectItem<MiteZa.fprinterconnect.FDevicePrintProfile>(string.Empty, string.Empty);
        refreshProfilesButton = f.CreateFileEntry(null, string.Empty, null, null);
        connectButton2 = f.CreateFileEntry(null, ResourceStrings.GetText300(), IconCache.GetIcon(typeof(BracketIconPainter), null), null);
        connectedPanel = f.CreateScene();
        uploadTitleLabel = f.CreateGroupItem(string.Empty, null);
        uploadGrid = f.CreateMultiGroupItem(null);
        localFileTextBox = f.CreateTextItem(string.Empty, string.Empty);
        remoteFileNameTextBox = f.CreateTextItem(string.Empty, string.Empty);
        remoteFileNameLabel = f.CreateFolderItem(string.Empty);
        browseButton = f.CreateFileEntry(null, string.Empty, null, ResourceStrings.ResourceString313706548());
        uploadButton = f.CreateFileEntry(null, ResourceStrings.GetString107(), null, null);
        uploadProgressBar = f.CreateSeparatorItem();
        uploadStatusLabel = f.CreateFolderItem(StringPool.GetString(313760837));
        filesGrid = f.CreateMultiGroupItem(null);
        filesHeaderGrid = f.CreateMultiGroupItem(null);
        filesTitleLabel = f.CreateGroupItem(string.Empty, null);
        filesButtonsGrid = f.CreateMultiGroupItem(null);
        fileList = f.CreateRenderJob<string>(20);
        firmwareButton = f.CreateFileEntry(null, string.Empty, null, null);
        deleteFileButton = f.CreateFileEntry(null, string.Empty, null, null);
        readFileButton = f.CreateFileEntry(null, string.Empty, null, null);
        powerOffButton = f.CreateFileEntry(null, string.Empty, null, null);
        controlTitleLabel = f.CreateGroupItem(string.Empty, null);
        controlGrid = f.CreateMultiGroupItem(null);
        printButton = f.CreateFileEntry(null, ResourceStrings.LocalizedString2052(), IconCache.GetIcon(typeof(CurveDefaults), null), null);
        stopButton = f.CreateFileEntry(null, ResourceStrings.ResourceString313696770(), IconCache.GetIcon(typeof(TwoBarSketch), null), null);
        previewGrid = f.CreateMultiGroupItem(null);
        positionButton = f.CreateFileEntry(null, ResourceStrings.GetText232(), IconCache.GetIcon(typeof(ShapeSample), null), null);
        previewImage = f.CreateImageItem(150, 150, null, null, null);

        // In each grid the column widths add up to 100, for example 30 and 70 for the picture and
        // info columns of the header.
        infoGrid.AddColumns(100f);
        infoGrid.AddRow(machineNameLabel);
        infoGrid.AddRow(statusLabel);
        infoGrid.AddRow(ipLabel);
        statusGrid.AddColumns(100f);
        statusGrid.AddRow(layerProgressBar);
        statusGrid.AddRow(layerLabel);
        statusGrid.AddRow(timeEstimateLabel);
        headerGrid.AddColumns(30f, 70f);
        headerGrid.AddRow(machineImage, infoGrid);
        headerGrid.AddRow(statusGrid);
        // extraButton and connectButton2 share the header's last row, so the user can still
        // disconnect while the connection group is hidden.
        headerGrid.AddRow(extraButton, connectButton2);
        machineTitleLabel.AddChild(headerGrid);
        connectionGrid.AddColumns(70f, 30f);
        connectionGrid.AddRow(deviceList, searchDevicesButton);
        connectionGrid.AddRow(addressTextBox, connectButton);
        connectionGrid.AddRow(rememberAddressCheck);
        connectionGrid.AddRow(profileLabel);
        connectionGrid.AddRow(profileList, refreshProfilesButton);
        notConnectedLabel.AddChild(connectionGrid);
        uploadGrid.AddColumns(70f, 30f);
        uploadGrid.AddRow(localFileTextBox, browseButton);
        uploadGrid.AddRow(remoteFileNameLabel, remoteFileNameTextBox);
        uploadGrid.AddRow(uploadProgressBar, uploadButton);
        uploadGrid.AddRow(uploadStatusLabel);
        uploadTitleLabel.AddChild(uploadGrid);
        moveGrid.AddColumns(30f, 70f);
        moveGrid.AddRow(positionButton, previewImage);
        previewGrid.AddColumns(100f);
        previewGrid.AddRow(moveGrid);
        controlGrid.AddColumns(50f, 50f);
        controlGrid.AddRow(printButton, stopButton);
        controlGrid.AddRow(previewGrid);
        controlTitleLabel.AddChild(controlGrid);
        filesHeaderGrid.AddColumns(100f);
        filesHeaderGrid.AddRow(fileList);
        filesButtonsGrid.AddColumns(25f, 25f, 25f, 25f);
        filesButtonsGrid.AddRow(firmwareButton, readFileButton, deleteFileButton, powerOffButton);
        filesGrid.AddColumns(100f);
        filesGrid.AddRow(filesHeaderGrid);
        filesGrid.AddRow(filesButtonsGrid);
        filesTitleLabel.AddChild(filesGrid);
        // Each tab key is a fresh GUID, so the keys are unique for each page instance. The tab
        // titles are left as empty strings.
        string uploadTab = Guid.NewGuid().ToString();
        string controlTab = Guid.NewGuid().ToString();
        string filesTab = Guid.NewGuid().ToString();
        connectedPanel.AddLinkedObject(uploadTab, string.Empty, uploadTitleLabel, true, null);
        connectedPanel.AddLinkedObject(controlTab, string.Empty, controlTitleLabel, true, null);
        connectedPanel.AddLinkedObject(filesTab, string.Empty, filesTitleLabel, true, null);
        bodyGrid.AddColumns(100f);
        // Both bodies sit in one column. UpdateControls keeps one of them visible by IsConnected,
        // and LoadMachine hides both when there is no usable connector.
        bodyGrid.AddRow(notConnectedLabel);
        bodyGrid.AddRow(connectedPanel);
        // source and layout come from the base class. The base layout is placed after the machine
        // header and the body.
        source.AddItems(new INamedObject[] { machineTitleLabel, bodyGrid, layout });
    }
    /// <summary>
    /// UpdateCapabilities calls this with a pooled message when there is no connector. The empty
    /// body drops the message.
    /// </summary>
    public void NotifyMessage(string message)
    {
    }
    protected override void OnInitialized()
    {
        // Every button gets its On...Click handler through AddNameChanged, and the device list's
        // AddFinished drives OnDeviceSelected. Connector events are attached later, in
        // LoadMachine, because the connector does not exist yet.
        deviceList.AddFinished(new System.EventHandler(OnDeviceSelected));
        searchDevicesButton.AddNameChanged(new System.EventHandler(OnSearchDevicesClick));
        connectButton.AddNameChanged(new System.EventHandler(OnConnectClick));
        connectButton2.AddNameChanged(new System.EventHandler(OnSecondaryConnectClick));
        refreshProfilesButton.AddNameChanged(new System.EventHandler(OnRefreshProfilesClick));
        browseButton.AddNameChanged(new System.EventHandler(OnBrowseClick));
        uploadButton.AddNameChanged(new System.EventHandler(OnUploadClick));
        printButton.AddNameChanged(new System.EventHandler(OnPrintClick));
        stopButton.AddNameChanged(new System.EventHandler(OnStopClick));
        readFileButton.AddNameChanged(new System.EventHandler(OnReadFileClick));
        firmwareButton.AddNameChanged(new System.EventHandler(OnFirmwareClick));
        deleteFileButton.AddNameChanged(new System.EventHandler(OnDeleteFileClick));
        powerOffButton.AddNameChanged(new System.EventHandler(OnPowerOffClick));
        positionButton.AddNameChanged(new System.EventHandler(OnPositionClick));
    }
    private void SetControlsEnabled(bool enabled)
    {
        if (enabled)
        {
            // isBusy must be cleared before UpdateControls, which would otherwise return without
            // changing anything and leave every control disabled.
            isBusy = false;
            UpdateControls();
        }
        else
        {
            // isBusy is set first so that UpdateControls calls from connector events are ignored
            // during the call. uploadButton is not disabled here, so during an upload it stays
            // clickable and OnUploadClick, seeing the caption it set, offers to cancel.
            isBusy = true;
            primaryControl.SetEnabled(false);
            connectButton.SetEnabled(false);
            connectButton2.SetEnabled(false);
            searchDevicesButton.SetEnabled(false);
            readFileButton.SetEnabled(false);
            localFileTextBox.SetEnabled(false);
            addressTextBox.SetEnabled(false);
            remoteFileNameTextBox.SetEnabled(false);
            printButton.SetEnabled(false);
            stopButton.SetEnabled(false);
            firmwareButton.SetEnabled(false);
            readFileButton.SetEnabled(false);
            deleteFileButton.SetEnabled(false);
            powerOffButton.SetEnabled(false);
            positionButton.SetEnabled(false);
        }
    }
    private void UpdateControls()
    {
        // The busy guard makes SetControlsEnabled(true) the only way back to normal states after a
        // connector call.
        if (isBusy)
        {
            return;
        }
        // Needs a connector. LoadMachine calls this only after its null check, and UpdateStatus
        // runs only from handlers attached to a live connector.
        primaryControl.SetEnabled(true);
        notConnectedLabel.SetVisible(!connector.IsConnected());
        connectedPanel.SetVisible(connector.IsConnected());
        connectButton.SetEnabled(true);
        // While connected, the connect buttons switch to the disconnect icon and caption, which
        // matches the branch ToggleConnection will take.
        var icon = connector.IsConnected() ?
            IconCache.GetIcon(typeof(RedLinesSketch), null) :
            IconCache.GetIcon(typeof(BracketIconPainter), null);
        connectButton.SetPreview(icon);
        connectButton.SetFileName(connector.IsConnected() ? ResourceStrings.ResourceString137() : ResourceStrings.GetText300());
        connectButton2.SetEnabled(true);
        connectButton2.SetPreview(connector.IsConnected() ? IconCache.GetIcon(typeof(RedLinesSketch), null) : IconCache.GetIcon(typeof(BracketIconPainter), null));
        connectButton2.SetVisible(connector.IsConnected());
        connectButton2.SetFileName(connector.IsConnected() ? ResourceStrings.ResourceString137() : ResourceStrings.GetText300());
        searchDevicesButton.SetEnabled(true);
        refreshProfilesButton.SetEnabled(connector.IsConnected());
        readFileButton.SetEnabled(true);
        // Whether uploads can run during a print depends on the host. If it allows this, connected
        // is enough; if not, a connected printer that is printing disables upload until the print
        // ends.
        if (connector.GetHost().UploadWhilePrinting())
        {
            uploadButton.SetEnabled(connector.IsConnected());
        }
        else
        {
            uploadButton.SetEnabled(connector.IsConnected() && !connector.IsPrinting());
        }
        localFileTextBox.SetEnabled(true);
        addressTextBox.SetEnabled(true);
        remoteFileNameTextBox.SetEnabled(true);
        printButton.SetEnabled(connector.IsConnected());
        stopButton.SetEnabled(connector.IsConnected() && connector.IsPrinting());
        // The print button's icon and caption follow IsPrinting, while the stop button follows
        // IsBusy, a separate connector flag. OnStopClick branches on the same IsBusy, so its
        // caption matches the action it will take.
        printButton.SetPreview(connector.IsPrinting() ? IconCache.GetIcon(typeof(SquareOutlineSymbol), null) : IconCache.GetIcon(typeof(CurveDefaults), null));
        stopButton.SetPreview(connector.IsBusy() ? IconCache.GetIcon(typeof(CurveDefaults), null) : IconCache.GetIcon(typeof(TwoBarSketch), null));
        // Firmware, read, delete and power-off all need a connected printer that is not printing.
        firmwareButton.SetEnabled(connector.IsConnected() && !connector.IsPrinting());
        readFileButton.SetEnabled(connector.IsConnected() && !connector.IsPrinting());
        deleteFileButton.SetEnabled(connector.IsConnected() && !connector.IsPrinting());
        powerOffButton.SetEnabled(connector.IsConnected() && !connector.IsPrinting());
        printButton.SetFileName(connector.IsPrinting() ? ResourceStrings.LocalizedString2312() : ResourceStrings.LocalizedString2052());
        stopButton.SetFileName(connector.IsBusy() ? ResourceStrings.ResourceString313700587() : ResourceStrings.ResourceString313696770());
        positionButton.SetEnabled(connector.IsConnected());
        // When IsEnabled is true the caption gains a pooled separator and an extra text.
        // OnPositionClick uses the same flag to choose homing over moving.
        positionButton.SetFileName(connector.IsEnabled() ? ResourceStrings.GetText232() + StringPool.GetString(313760837) + ResourceStrings.ResourceText303() : ResourceStrings.GetText232());
        positionButton.SetPreview(connector.IsEnabled() ? IconCache.GetIcon(typeof(PolygonDemoScene), null) : IconCache.GetIcon(typeof(ShapeSample), null));
        // The layer bar, layer text and time estimate appear only while connected and printing,
        // since UpdateStatus fills them from the print status.
        layerProgressBar.SetVisible(connector.IsPrinting() && connector.IsConnected());
        timeEstimateLabel.SetVisible(connector.IsConnected() && connector.IsPrinting());
        layerLabel.SetVisible(connector.IsPrinting() && connector.IsConnected());
    }
    private void OnPrintStarted(object sender, System.EventArgs e)
    {
        // Print-start events refresh the whole header and all control states on the main thread.
        SelectionHelper.InvokeOnMain(UpdateStatus);
    }
    private void OnPrintFinished(object sender, System.EventArgs e)
    {
        SelectionHelper.InvokeOnMain(delegate ()
        {
            // The list is cleared before refilling so that repeated finish events do not pile up
            // duplicates. Each message is both the shown text and the stored value of its entry.
            fileList.Clear();
            foreach (var file in connector.GetMessages())
            {
                fileList.AddItem(file, IconCache.GetIcon(typeof(CurveSampleScene), 20), file, System.Array.Empty<string>());
            }
        });
    }
    private void OnDeviceSelected(object sender, System.EventArgs e)
    {
        // A null selection, such as after the list is replaced, is ignored so the typed address
        // stays as it is.
        if (deviceList.FSelectedObject == null)
        {
            return;
        }
        // ToStringOrEmpty gives empty text when the device has no address.
        addressTextBox.SetText(CoreExtensions.ToStringOrEmpty(deviceList.FSelectedObject.IpAddress));
    }
    private async void OnSearchDevicesClick(object sender, System.EventArgs e)
    {
        // Nothing is awaited here. SearchDevices is itself async void, so the click handler
        // returns at its first await.
        SearchDevices();
    }
    private async void SearchDevices()
    {
        SetControlsEnabled(false);
        // The button shows a working caption plus a pooled suffix during the search, and the
        // caption is restored once InitializeAsync returns.
        searchDevicesButton.SetFileName(ResourceStrings.ResourceString313707990() + StringPool.GetString(313767963));
        var result = await connector.InitializeAsync();
        searchDevicesButton.SetFileName(ResourceStrings.ResourceString313708013());
        // The device list itself is filled by the connection-changed handler set in LoadMachine,
        // not here.
        SetControlsEnabled(true);
        result.LogTextIfPresent();
    }
    private async void OnConnectClick(object sender, System.EventArgs e)
    {
        ToggleConnection();
    }
    private void OnSecondaryConnectClick(object sender, System.EventArgs e)
    {
        ToggleConnection();
    }
    /// <summary>
    /// One method serves both connect buttons. IsConnected at the moment of the click decides
    /// whether to disconnect or to connect with the typed address.
    /// </summary>
    private async void ToggleConnection()
    {
        if (connector.IsConnected())
        {
            SetControlsEnabled(false);
            var disconnectResult = await connector.DisconnectAsync();
            SetControlsEnabled(true);
            disconnectResult.LogTextIfPresent();
            return;
        }
        SetControlsEnabled(false);
        // Both connect buttons show the connecting caption. UpdateControls overwrites it after the
        // await through SetControlsEnabled(true).
        connectButton.SetFileName(ResourceStrings.GetText301() + StringPool.GetString(313767963));
        connectButton2.SetFileName(ResourceStrings.GetText301() + StringPool.GetString(313767963));
        // The connect goes through SendCommandAsync with the address text. The result's GetValue
        // is read as success, which gates saving the address below.
        var result = await connector.SendCommandAsync(addressTextBox.GetText());
        // Controls come back before the result is checked, so a failed connect still leaves the
        // page usable.
        SetControlsEnabled(true);
        if (rememberAddressCheck.GetIsSelected() && result.GetValue())
        {
            PrintSession.GetCurrentMachine().DeviceConnectorMachineAddress = addressTextBox.GetText();
        }
        result.LogTextIfPresent();
    }
    private async void OnRefreshProfilesClick(object sender, System.EventArgs e)
    {
        SetControlsEnabled(false);
        var result = await connector.RefreshProfilesAsync();
        SetControlsEnabled(true);
        result.LogTextIfPresent();
    }
    private void OnProfilesChanged(object sender, System.EventArgs e)
    {
        // The list receives a fresh List copy of the connector's profiles, replacing the whole
        // previous set.
        SelectionHelper.InvokeOnMain(() => profileList.FObjects = connector.GetPrintProfiles().ToList());
    }
    private void OnBrowseClick(object sender, System.EventArgs e)
    {
        // An empty item list is passed to fileDialog.Show as null instead of as an empty list.
        var items = connector.GetAvailableItems();
        if (items.Count == 0)
        {
            items = null;
        }

        if (fileDialog.Show(items, true, false, ResourceStrings.ResourceString313706548(), -1))
        {
            localFileTextBox.SetText(fileDialog.GetFileName());
            // When the host allows naming the remote file, the name defaults to the chosen file's
            // name. For example, C:\out\part.gcode gives part.gcode.
            if (connector != null)
            {
                if (connector.GetHost().CanSetRemoteFileName())
                {
                    remoteFileNameTextBox.SetText(System.IO.Path.GetFileName(fileDialog.GetFileName()));
                }
            }
        }
    }
    private async void OnUploadClick(object sender, System.EventArgs e)
    {
        // The button caption doubles as state. After an upload has started, the same button asks
        // for confirmation and then calls CancelAsync instead of starting a second upload.
        if (uploadButton.GetFileName() == ResourceStrings.GetText234())
        {
            if (AppBootstrap.GetLogger().Confirm(ResourceStrings.GetText119(), ResourceStrings.GetText234()))
            {
                await connector.CancelAsync();
            }
            return;
        }
        // The progress bar is shown and the caption changed before controls are disabled.
        // OnUploadProgress then fills the bar and status label.
        uploadProgressBar.SetVisible(true);
        uploadButton.SetFileName(ResourceStrings.GetText234());
        SetControlsEnabled(false);
        // A remote name is passed only when the host supports one and the box is not empty;
        // otherwise null is passed.
        var remoteName = (string)null;
        if (connector.GetHost().CanSetRemoteFileName() && !string.IsNullOrEmpty(remoteFileNameTextBox.GetText()))
        {
            remoteName = remoteFileNameTextBox.GetText();
        }
        var profileId = (string)null;
        // A profile id is sent only when the host uses profiles and one is selected in
        // profileList; otherwise null is passed.
        if (connector.GetHost().UsesPrintProfile() && profileList.FSelectedObject != null)
        {
            profileId = profileList.FSelectedObject.Id;
        }
        var result = await connector.UploadFileAsync(
            new ProgressCallback(OnUploadProgress),
            localFileTextBox.GetText(), remoteName, profileId);
        SetControlsEnabled(true);
        // The caption is restored before the result is read, so a failed upload also returns the
        // button to upload mode, with the status text reset and the bar hidden.
        uploadButton.SetFileName(ResourceStrings.GetString107());
        uploadStatusLabel.SetText(StringPool.GetString(313760837));
        uploadProgressBar.SetVisible(false);
        // A false return from LogTextIfPresent is treated as failure here, and a separate error
        // message is shown.
        if (result.LogTextIfPresent() == false)
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.GetString108());
        }
    }
    private async void OnPrintClick(object sender, System.EventArgs e)
    {
        // Stays null when the host does not need a selected remote file.
        string fileName = null;
        if (connector.GetHost().RequiresFileSelection())
        {
            // The host needs exactly one selected file. With zero or several, an idle printer
            // shows a hint and stops here, while a printing one carries on because the selection
            // is not used on that path.
            if (fileList.GetResults().Count == 1)
            {
                fileName = fileList.GetResults()[0];
            }
            else if (!connector.IsPrinting())
            {
                AppBootstrap.GetLogger().ShowInfo(ResourceStrings.ResourceString313703934());
                return;
            }
        }

        // The printing and idle paths each ask their own confirmation and end in one connector
        // call: StartPrintAsync while printing, or LoadSettingsAsync with the chosen file name
        // otherwise.
        if (connector.IsPrinting())
        {
            if (AppBootstrap.GetLogger().Confirm(StringPool.GetString(313611498), ResourceStrings.GetText119()))
            {
                SetControlsEnabled(false);
                var result = await connector.StartPrintAsync();
                SetControlsEnabled(true);
                if (result.LogTextIfPresent() == false)
                {
                    SetControlsEnabled(true);
                    return;
                }
            }
            return;
        }

        if (AppBootstrap.GetLogger().Confirm(StringPool.GetString(313611451), StringPool.GetString(313611593)))
        {
            SetControlsEnabled(false);
            var loadResult = await connector.LoadSettingsAsync(fileName);
            SetControlsEnabled(true);
            if (loadResult.LogTextIfPresent() == false)
            {
                SetControlsEnabled(true);
                return;
            }
        }
    }
    private void OnUploadProgress(string name, int current, int total, string message)
    {
        // Progress callbacks are moved to the main thread. The label shows the name on its own
        // line, then the current and total counts joined by pooled strings, and the bar takes
        // MathUtil.Percent of the two.
        SelectionHelper.InvokeOnMain(delegate
        {
            uploadStatusLabel.SetText(name + System.Environment.NewLine + current + StringPool.GetString(313761022) + total + StringPool.GetString(313731735));
            uploadProgressBar.SetValue(MathUtil.Percent(current, total));
        });
    }
    private async void OnStopClick(object sender, System.EventArgs e)
    {
        // IsBusy picks between stopping the print and resetting the printer, matching the caption
        // and icon UpdateControls gave this button.
        if (connector.IsBusy())
        {
            SetControlsEnabled(false);
            var result = await connector.StopPrintAsync();
            SetControlsEnabled(true);
            result.LogTextIfPresent();
            return;
        }
        SetControlsEnabled(false);
        var resetResult = await connector.ResetAsync();
        SetControlsEnabled(true);
        resetResult.LogTextIfPresent();
    }
    private async void OnPowerOffClick(object sender, System.EventArgs e)
    {
        // A declined confirmation returns before any controls are disabled.
        if (AppBootstrap.GetLogger().Confirm(ResourceStrings.GetText120(), ResourceStrings.GetText119()) == false)
        {
            return;
        }
        SetControlsEnabled(false);
        var result = await connector.PowerOffAsync();
        SetControlsEnabled(true);
        result.LogTextIfPresent();
    }
    private async void OnFirmwareClick(object sender, System.EventArgs e)
    {
        SetControlsEnabled(false);
        var result = await connector.UpdateFirmwareAsync();
        SetControlsEnabled(true);
        result.LogTextIfPresent();
    }
    private async void OnReadFileClick(object sender, System.EventArgs e)
    {
        // Needs exactly one selected remote file. With zero or several, the click does nothing and
        // shows no message.
        if (fileList.GetResults().Count != 1)
        {
            return;
        }
        var fileName = fileList.GetResults()[0];
        SetControlsEnabled(false);
        var result = await connector.ReadFileAsync(fileName);
        SetControlsEnabled(true);
        result.LogTextIfPresent();
    }
    private async void OnDeleteFileClick(object sender, System.EventArgs e)
    {
        if (fileList.GetResults().Count != 1)
        {
            return;
        }
        var fileName = fileList.GetResults()[0];
        // The confirmation names the file on its own line, so the user sees which remote file will
        // be deleted.
        if (AppBootstrap.GetLogger().Confirm(ResourceStrings.GetText121() + System.Environment.NewLine + fileName, ResourceStrings.GetText119()) == false)
        {
            return;
        }
        SetControlsEnabled(false);
        var result = await connector.DeleteFileAsync(fileName);
        SetControlsEnabled(true);
        result.LogTextIfPresent();
    }
	private void OnPreviewReceived(SkiaSharp.SKBitmap bitmap)
	{
		// LoadMachine installs this as connector.PreviewCallback. The bitmap is set on the main
		// thread.
		SelectionHelper.InvokeOnMain(()=>
		{
			previewImage.SetImage(bitmap);
		});
	}
    private async void OnPositionClick(object sender, System.EventArgs e)
    {
        // IsEnabled selects homing. Otherwise the printer is moved, with the preview image's size
        // (150 by 150 from CreateControls) passed as the target size.
        if (connector.IsEnabled())
        {
            SetControlsEnabled(false);
            var homeResult = await connector.HomeAxisAsync();
            SetControlsEnabled(true);
            if (homeResult.LogTextIfPresent() == false)
            {
                // The preview is cleared when homing's LogTextIfPresent returns false.
                previewImage.SetImage(null);
            }
            return;
        }
        // This working caption lasts only until SetControlsEnabled(true), because UpdateControls
        // then sets the caption again from IsEnabled.
        positionButton.SetFileName(ResourceStrings.GetText301());
        SetControlsEnabled(false);
        var result = await connector.MoveToPositionAsync(previewImage.GetWidth(), previewImage.GetHeight());
        SetControlsEnabled(true);
        result.LogTextIfPresent();
    }
    protected override void OnLoaded()
    {
    }
    private void LoadMachine(MiteZa.fsettings.Machine newMachine)
    {
        machine = newMachine;
        // The icon is requested at the image's width, so it matches the 100-pixel image slot.
        machineImage.SetImage(machine.GetIcon(machineImage.GetWidth()));
        machineTitleLabel.SetTitle(machine.Name);
        machineNameLabel.SetText(machine.Name);

        // A new connector is created for every machine. After a machine change, the old connector
        // was disconnected by OnAreasChanged before this runs.
        connector = DeviceConnectorBase.CreateConnector(newMachine.DeviceConnectorType);
        // With no connector, or with the machine's device-connector section switched off, the
        // status shows a gray notice and both body groups are hidden. UpdateControls and
        // UpdateCapabilities are not run.
        if (connector == null || newMachine.SectionDeviceConnector == false)
        {
            statusLabel.SetText(ResourceStrings.ResourceText244());
            statusLabel.TextColor = SkiaSharp.SKColors.Gray;
            connectedPanel.SetVisible(false);
            notConnectedLabel.SetVisible(false);
            return;
        }
        // Handlers are chained onto whatever delegates the connector already holds, using the
        // getter and + before the setter.
        connector.SetPrintStartedHandler(connector.GetPrintStartedHandler() + new System.EventHandler(OnPrintStarted));
        connector.SetPrintFinishedHandler(connector.GetPrintFinishedHandler() + new System.EventHandler(OnPrintFinished));
        connector.SetCompletedHandler(connector.GetCompletedHandler() + new System.EventHandler(delegate (object sender, System.EventArgs e)
        {
            SelectionHelper.InvokeOnMain(delegate ()
            {
                AppBootstrap.GetLogger().ShowInfo(ResourceStrings.ResourceString216() + StringPool.GetString(313611289));
            });
        }));
        connector.SetConnectionChangedHandler(connector.GetConnectionChangedHandler() + new System.EventHandler(delegate (object sender, System.EventArgs e)
        {
            SelectionHelper.InvokeOnMain(delegate ()
            {
                // The device list is replaced on each connection change, and the first device is
                // selected when there is one.
                deviceList.FObjects = connector.GetDevices().ToList();
                if (connector.GetDevices().Count > 0)
                {
                    deviceList.FSelectedObject = connector.GetDevices()[0];
                }
            });
        }));
        connector.SetProfileChangedHandler(connector.GetProfileChangedHandler() + new System.EventHandler(OnProfilesChanged));
        // These two ifs nest without braces, so reformatting happens only for non-empty text that
        // names a directory.
        if (string.IsNullOrEmpty(localFileTextBox.GetText()) == false)
        if (FileSystemUtils.IsDirectoryPath(localFileTextBox.GetText()))
        {
            // The connector's FormatMessage result replaces the directory path. An empty result
            // leaves the text as it is, and the remote name is then left unchanged.
            var formatted = connector.FormatMessage(localFileTextBox.GetText());
            if (string.IsNullOrEmpty(formatted) == false)
            {
                localFileTextBox.SetText(formatted);
                if (connector.GetHost().CanSetRemoteFileName())
                {
                    var remoteName = System.IO.Path.GetFileName(formatted);
                    remoteFileNameTextBox.SetText(remoteName);
                }
            }
        }
        // The status is shown in bold in the connector's own colour. UpdateStatus refreshes both
        // later.
        statusLabel.SetText(connector.GetStatusText());
        statusLabel.SetBold(true);
        statusLabel.TextColor = connector.GetStatusColor();
        // A saved address on the machine overrides whatever the box held, so a reload after a
        // machine change shows that machine's address.
        if (string.IsNullOrEmpty(machine.DeviceConnectorMachineAddress) == false)
        {
            addressTextBox.SetText(machine.DeviceConnectorMachineAddress);
        }

        // Runs before the auto-connect below, so controls reflect the disconnected state before
        // ToggleConnection disables them.
        UpdateControls();

        if (connector != null)
        {
            connector.PreviewCallback = OnPreviewReceived;
            // A known address triggers an auto-connect when the host allows it. With no address,
            // the host may start a device search instead, and never both.
            if (string.IsNullOrEmpty(addressTextBox.GetText()) == false)
            {
                if (connector.GetHost().AutoConnectOnStart())
                {
                    ToggleConnection();
                }
            }
            else if (connector.GetHost().AutoSearchOnStart())
            {
                SearchDevices();
            }
        }
        // Runs after UpdateControls so that the host's capabilities decide which controls exist.
        // UpdateControls then only enables or disables them and never re-shows them.
        UpdateCapabilities();
    }
    private void UpdateCapabilities()
    {
        if (connector == null)
        {
            NotifyMessage(StringPool.GetString(313611889));
            return;
        }

        // Resets the upload area to its idle look: status text visible, progress bar hidden.
        uploadStatusLabel.SetVisible(true);
        uploadProgressBar.SetVisible(false);

        var host = connector.GetHost();
        // Each host capability maps to the visibility of its controls. For example, a host that
        // cannot list profiles hides the profile label, the list and the refresh button together.
        deviceList.SetVisible(host.CanDiscoverDevices());
        searchDevicesButton.SetVisible(host.CanDiscoverDevices());
        connectButton.SetVisible(host.CanConnect());
        profileLabel.SetVisible(host.CanListProfiles());
        profileList.SetVisible(host.CanListProfiles());
        refreshProfilesButton.SetVisible(host.CanListProfiles());
        uploadButton.SetVisible(host.CanUpload());
        browseButton.SetVisible(host.CanBrowseFiles());
        remoteFileNameLabel.SetVisible(host.CanSetRemoteFileName());
        remoteFileNameTextBox.SetVisible(host.CanSetRemoteFileName());
        controlTitleLabel.SetVisible(host.CanControl());
        printButton.SetVisible(host.CanPrint());
        stopButton.SetVisible(host.CanStop());
        filesTitleLabel.SetVisible(host.CanListFiles());
        fileList.SetVisible(host.CanShowFileList());
        firmwareButton.SetVisible(host.CanUpdateFirmware());
        readFileButton.SetVisible(host.CanReadFiles());
        deleteFileButton.SetVisible(host.CanDeleteFiles());
        powerOffButton.SetVisible(host.CanPowerOff());
        moveGrid.SetVisible(host.CanMove());
    }
    private async void OnAreasChanged(AreasChangedArgs args)
    {
        // The check is by reference, so an event that leaves the same machine object selected does
        // nothing.
        if ((object)machine == (object)PrintSession.GetCurrentMachine())
        {
            return;
        }
        // Only an open connection is closed. The reload then replaces the connector, whatever its
        // state.
        if (connector == null || connector.IsConnected() == false)
        {
        }
        else
        {
            await connector.DisconnectAsync();
        }
        LoadMachine(PrintSession.GetCurrentMachine());
    }
    public void EnableInput()
    {
        // Both entry points forward to OnActiveChanged, whose override here does nothing.
        OnActiveChanged(false);
    }
    public void DisableInput()
    {
        OnActiveChanged(true);
    }
    protected override void OnActiveChanged(bool active)
    {
    }
    /// <summary>
    /// An open connection is closed before base disposal; since the method is async void,
    /// base.Dispose runs only after the disconnect completes and the caller does not wait for it,
    /// so the page leaves the message bus first: a machine change no longer reaches its disposed controls.
    /// </summary>
    public override async void Dispose()
    {
        // Unsubscribing comes first and without an await, so no machine-change reload can reach
        // this page after Dispose starts.
        MessageBus.GetInstance().UnsubscribeByToken(GetInstanceId());
        if (connector != null)
        {
            if (connector.IsConnected())
            {
                await connector.DisconnectAsync();
            }
        }

        base.Dispose();
    }
    protected override void RefreshPanel()
    {
        isLoaded = true;
        isLoaded = false;
    }
    protected override void OnSecondaryChanged(object sender, System.EventArgs e)
    {
    }
    /// <summary>
    /// Runs on the main thread after a print starts. It refreshes control states first and then the
    /// header texts, all from connector.GetStatus.
    /// </summary>
    private void UpdateStatus()
    {
        UpdateControls();
        var printerType = CoreExtensions.ToStringOrEmpty(connector.GetStatus().PrinterType);
        // When the printer reports its type, the type is added to the machine name between two
        // pooled strings; an empty type leaves the name alone.
        if (string.IsNullOrEmpty(printerType) == false)
        {
            machineNameLabel.SetText(machine.Name + StringPool.GetString(313611844) + printerType + StringPool.GetString(313757229));
        }

        statusLabel.TextColor = connector.GetStatusColor();
        statusLabel.SetText(connector.GetStatusText());

        // The address line is shown only while connected. Its text is refreshed only in that case
        // and otherwise keeps the last value.
        ipLabel.SetVisible(connector.IsConnected());
        if (connector.IsConnected())
            ipLabel.SetText(CoreExtensions.ToStringOrEmpty(connector.GetStatus().IpAddress));


        // While printing, the current file name is added to the status text just set, after a
        // pooled separator.
        if (connector.IsPrinting())
        {
            var label = statusLabel;
            label.SetText(label.GetText() + StringPool.GetString(313760837) + CoreExtensions.ToStringOrEmpty(connector.GetStatus().CurrentFile));
        }

        var status = connector.GetStatus();

        // The current and total layers are formatted with the same pooled format string and joined
        // by a pooled separator.
        layerLabel.SetText(ResourceStrings.ResourceText005() + StringPool.GetString(313760837) +  status.CurrentLayer.ToString(StringPool.GetString(313730415)) + StringPool.GetString(313761022) 
            + status.TotalLayers.ToString(StringPool.GetString(313730415)));
        timeEstimateLabel.SetText(status.TimeEstimate);

        // The bar runs from 0 to TotalLayers and its value is CurrentLayer. For example, layer 120
        // of 480 fills a quarter of it.
        layerProgressBar.SetMinimum(0);
        layerProgressBar.SetMaximum(status.TotalLayers);
        layerProgressBar.SetValue(status.CurrentLayer);
    }
}

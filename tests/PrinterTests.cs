using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiteZa;
using MiteZa.code;
using MiteZa.fprinterconnect;
using MiteZa.fsettings;
using MiteZa.fsettings.workflow;
using Xunit;

/// <summary>
/// Printer connection: the HTTP POST upload of a slice job to a stand-in printer on
/// 127.0.0.1 that the machine's upload settings point at, through the uploader its panel builds; the
/// MiiCraft connector and EvreVia discovery against stand-in printers, the external program,
/// and the connectors' choice and address rules; the connect page of the send
/// command and the printer control panel driven through their buttons' handlers against the
/// MiiCraft stand-in, and the capabilities each connector's host offers.
/// </summary>
[Collection("Program state")]
public class PrinterConnectionTests
{
    private static string SliceJob()
    {
        string file = Path.Combine(Path.GetTempPath(), "miteza-upload-job.zip");
        using (var zip = new Ionic.Zip.ZipFile())
        {
            zip.AddEntry("layer0.png", new byte[] { 1, 2, 3, 4 });
            zip.Save(file);
        }
        return file;
    }

    private static MultipartFileUploader UploaderOfTheCurrentMachine(List<string> errors)
    {
        Machine machine = PrintSession.GetCurrentMachine();
        // As FileUploadViewModel builds it from the machine's HTTP upload fields.
        return new MultipartFileUploader((failed, result, message) => { if (failed || !string.IsNullOrEmpty(message)) errors.Add(message); }, (m, c, t, d) => { }, machine.HttpUploadParamName, machine.HttpUploadParamFileName);
    }

    [Fact]
    public void HttpUploadSendsTheSliceJobToTheMachinesUploadAddress()
    {
        Program.StartBehindTheChecks();
        Machine machine = PrintSession.GetCurrentMachine();
        string url = machine.HttpUploadUrl, field = machine.HttpUploadParamName, nameField = machine.HttpUploadParamFileName;
        string job = SliceJob();
        using (var printer = new MiteZa.Stubs.HttpUploadPrinter())
        {
            try
            {
                machine.HttpUploadUrl = printer.Url;
                machine.HttpUploadParamName = "file";
                machine.HttpUploadParamFileName = "jobname";
                var errors = new List<string>();
                MultipartFileUploader uploader = UploaderOfTheCurrentMachine(errors);

                Assert.Equal(string.Empty, uploader.PrepareUpload(machine.HttpUploadUrl, job, "part.zip"));
                uploader.UploadAsync().Wait(20000);

                Assert.Empty(errors);
                MiteZa.Stubs.HttpUploadPrinter.Part sent = printer.Received.Single(p => p.Name == "file");
                Assert.Equal(File.ReadAllBytes(job), sent.Data);
                Assert.Equal("miteza-upload-job.zip", sent.FileName);
                Assert.Equal("part.zip", Text(printer.Received.Single(p => p.Name == "jobname").Data));
            }
            finally
            {
                machine.HttpUploadUrl = url;
                machine.HttpUploadParamName = field;
                machine.HttpUploadParamFileName = nameField;
            }
        }
    }

    private static string Text(byte[] data) => System.Text.Encoding.UTF8.GetString(data);

    [Fact]
    public void HttpUploadRefusesAFileThatIsNoSliceJobAndAMachineWithoutUploadAddress()
    {
        Program.StartBehindTheChecks();
        string notZip = Path.Combine(Path.GetTempPath(), "miteza-upload-nozip.txt");
        File.WriteAllText(notZip, "text");
        var uploader = new MultipartFileUploader(null, null, "file");

        Assert.NotEqual(string.Empty, uploader.PrepareUpload("http://127.0.0.1:1/", notZip));
        Assert.NotEqual(string.Empty, uploader.PrepareUpload(null, SliceJob()));
    }

    [Fact]
    public void HttpUploadToAnAddressWhereNoPrinterListensReportsTheFailure()
    {
        Program.StartBehindTheChecks();
        var errors = new List<string>();
        var uploader = new MultipartFileUploader((failed, result, message) => { if (failed) errors.Add(message); }, (m, c, t, d) => { }, "file");
        string url;
        using (var printer = new MiteZa.Stubs.HttpUploadPrinter())
            url = printer.Url;

        Assert.Equal(string.Empty, uploader.PrepareUpload(url, SliceJob()));
        uploader.UploadAsync().Wait(20000);

        Assert.Single(errors);
        Assert.StartsWith(ResourceStrings.ResourceString227(), errors[0]);
    }

    private static Machine CurrentMachine()
    {
        Program.StartBehindTheChecks();
        return PrintSession.GetCurrentMachine();
    }

    [Fact]
    public void MiiCraftConnectorConnectsReadsTheStatusAndUploadsTheJob()
    {
        Machine machine = CurrentMachine();
        FDeviceConnectorType type = machine.DeviceConnectorType;
        string address = machine.DeviceConnectorMachineAddress;
        // A print file carries the extension PrinterClient checks for (pooled 313629928).
        string job = Path.Combine(Path.GetTempPath(), "miteza-job" + StringPool.GetString(313629928));
        File.WriteAllBytes(job, new byte[] { 1, 2, 3 });
        using (var printer = new MiteZa.Stubs.MiiCraftPrinter())
        {
            try
            {
                machine.DeviceConnectorType = FDeviceConnectorType.YoungOptics_Miicraft;
                // An address holding the full-address marker (pooled 313629736) is taken as it is.
                machine.DeviceConnectorMachineAddress = printer.Url + StringPool.GetString(313629736);
                DeviceConnectorBase connector = DeviceConnectorBase.CreateConnector(machine.DeviceConnectorType);

                Assert.True(connector.SendCommandAsync(machine.DeviceConnectorMachineAddress).Result.GetValue());
                Assert.True(connector.IsConnected());
                Assert.Equal("MC-0001", ((PrinterStatus)connector.GetStatus()).SerialNumber);
                Assert.True(connector.UploadFileAsync(null, job, null, null).Result.GetValue());
                Assert.Equal(new byte[] { 1, 2, 3 }, printer.Files[Path.GetFileName(job)].Value);
                // After the upload the printer is told to take the job, named without its extension.
                Assert.Contains(printer.Commands, c => c.Value.Contains("miteza-job") && !c.Value.Contains(Path.GetFileName(job)));
                Assert.True(connector.DisconnectAsync().Result.GetValue());
                Assert.False(connector.IsConnected());
            }
            finally
            {
                machine.DeviceConnectorType = type;
                machine.DeviceConnectorMachineAddress = address;
            }
        }
    }

    [Fact]
    public void MiiCraftConnectorRefusesAFileThatIsNoPrintFileAndAnAddressWhereNoPrinterAnswers()
    {
        CurrentMachine();
        DeviceConnectorBase connector = DeviceConnectorBase.CreateConnector(FDeviceConnectorType.DentaMileDeskMC5_Connector);
        string url;
        using (var printer = new MiteZa.Stubs.MiiCraftPrinter())
            url = printer.Url;
        string notPrintFile = Path.Combine(Path.GetTempPath(), "miteza-job.txt");
        File.WriteAllText(notPrintFile, "text");

        Assert.False(connector.SendCommandAsync(url + StringPool.GetString(313629736)).Result.GetValue());
        Assert.False(connector.IsConnected());
        Assert.False(connector.UploadFileAsync(null, notPrintFile, null, null).Result.GetValue());
    }

    [Fact]
    public void ConnectorIsChosenByTheMachinesConnectorType()
    {
        Assert.IsType<FileUploader>(DeviceConnectorBase.CreateConnector(FDeviceConnectorType.HTTP_Post));
        Assert.IsType<PrinterClient>(DeviceConnectorBase.CreateConnector(FDeviceConnectorType.YoungOptics_Miicraft));
        Assert.IsType<PrinterClient>(DeviceConnectorBase.CreateConnector(FDeviceConnectorType.DentaMileDeskMC5_Connector));
        Assert.IsType<EvreViaConnector>(DeviceConnectorBase.CreateConnector(FDeviceConnectorType.EvreVia));
        Assert.IsType<NanoDlpConnector>(DeviceConnectorBase.CreateConnector(FDeviceConnectorType.NanoDLP));
        Assert.IsType<SdcpPrinterClient>(DeviceConnectorBase.CreateConnector(FDeviceConnectorType.Chitubox_SDCP));
    }

    [Fact]
    public void ConnectorsRefuseAnAddressTheyCannotReach()
    {
        CurrentMachine();
        // The generic uploader, NanoDLP and EvreVia put the pooled scheme prefix (313625425) in front
        // of an address, which then is no http address; SDCP takes only an IPv4 address.
        foreach (FDeviceConnectorType type in new[] { FDeviceConnectorType.HTTP_Post, FDeviceConnectorType.NanoDLP, FDeviceConnectorType.EvreVia, FDeviceConnectorType.Chitubox_SDCP })
        {
            DeviceConnectorBase connector = DeviceConnectorBase.CreateConnector(type);
            ValueHolder<bool> result = connector.SendCommandAsync("127.0.0.1.5").Result;
            Assert.False(result.GetValue());
            Assert.True(result.HasText());
            Assert.False(connector.IsConnected());
        }
    }

    [Fact]
    public void EvreViaSearchListsThePrinterThatAnnouncesItself()
    {
        CurrentMachine();
        DeviceConnectorBase connector = DeviceConnectorBase.CreateConnector(FDeviceConnectorType.EvreVia);
        using (new MiteZa.Stubs.EvreViaPrinter(40334, "EvreVia One|SN42"))
            Assert.True(connector.InitializeAsync().Result.GetValue());

        FDevice device = Assert.Single(connector.GetDevices());
        Assert.Equal("127.0.0.1", device.IpAddress);
        Assert.Contains("SN42", device.Name);
        // With no profile loaded the model list answers an error without a request.
        Assert.False(connector.UpdateFirmwareAsync().Result.GetValue());
    }

    [Fact]
    public void EvreViaDisconnectsWithNoPrintStartedListener()
    {
        CurrentMachine();
        DeviceConnectorBase connector = DeviceConnectorBase.CreateConnector(FDeviceConnectorType.EvreVia);
        Assert.True(connector.DisconnectAsync().Result.GetValue());
        Assert.False(connector.IsConnected());
    }

    [Fact]
    public void ExternalProgramStartsWithTheSliceJobInItsArguments()
    {
        Machine machine = CurrentMachine();
        bool on = machine.ExternalProgram;
        string path = machine.ExternalProgramPath, arguments = machine.ExternalProgramArguments;
        string dir = Path.Combine(Path.GetTempPath(), "miteza-external");
        Directory.CreateDirectory(dir);
        string script = Path.Combine(dir, "controller.sh"), output = Path.Combine(dir, "args.txt");
        File.WriteAllText(script, "#!/bin/sh\necho \"$1|$2\" > \"$(dirname \"$0\")/args.txt\"\n");
        System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
        File.Delete(output);
        string slice = Path.Combine(dir, "part.zip");
        try
        {
            machine.ExternalProgram = true;
            machine.ExternalProgramPath = script;
            machine.ExternalProgramArguments = "%FILENAME%";
            new ExternalProgramTool().RunExternalProgram(slice);

            for (int i = 0; i < 100 && !File.Exists(output); i++)
                System.Threading.Thread.Sleep(100);
            System.Threading.Thread.Sleep(200);
            // The slice path comes first, then the configured arguments with their placeholders filled.
            Assert.Equal(slice + "|part.zip", File.ReadAllText(output).Trim());
        }
        finally
        {
            machine.ExternalProgram = on;
            machine.ExternalProgramPath = path;
            machine.ExternalProgramArguments = arguments;
        }
    }

    [Fact]
    public void UdpUploadStopsWhenTheBoardDoesNotAcknowledgeTheStartAndReportsItsAnswer()
    {
        Machine machine = CurrentMachine();
        int serverPort = machine.UdpServerPort, clientPort = machine.UdpClientPort;
        string job = SliceJob();
        using (var board = new MiteZa.Stubs.ChituboxUdpPrinter { Reply = "busy" })
        {
            try
            {
                using (var probe = new System.Net.Sockets.UdpClient(0))
                    machine.UdpServerPort = ((System.Net.IPEndPoint)probe.Client.LocalEndPoint).Port;
                machine.UdpClientPort = board.Port;
                var failures = new List<string>();
                var finished = new System.Threading.ManualResetEvent(false);
                // As UdpUploadTool builds it; the board as discovery lists it, by the address in its reply.
                using (var client = new UdpTransferClient(machine.UdpServerPort, machine.UdpClientPort))
                {
                    var target = new UnsupervisedIPDevice("CTB 127.0.0.1", machine.UdpClientPort);
                    Assert.Equal(string.Empty, client.StartFileTransfer(target, job, "part.ctb", (failed, result, message) => { if (failed) failures.Add(message); finished.Set(); }, (m, c, t, d) => { }));
                    client.BeginUpload();
                    Assert.True(finished.WaitOne(10000));
                }

                Assert.Equal(StringPool.GetString(313732053) + "part.ctb", System.Text.Encoding.ASCII.GetString(board.Received[0]));
                Assert.Equal(new[] { "busy" }, failures);
            }
            finally
            {
                machine.UdpServerPort = serverPort;
                machine.UdpClientPort = clientPort;
            }
        }
    }

    [Fact]
    public void UdpSendThatFailsToGoOutLeavesTheClientFreeForTheNextSend()
    {
        Machine machine = CurrentMachine();
        string job = SliceJob();
        int listenPort;
        using (var probe = new System.Net.Sockets.UdpClient(0))
            listenPort = ((System.Net.IPEndPoint)probe.Client.LocalEndPoint).Port;
        using (var client = new UdpTransferClient(listenPort, machine.UdpClientPort))
        {
            // A discovery reply that names no IPv4 address gives the device an empty address.
            var target = new UnsupervisedIPDevice("CTB", machine.UdpClientPort);
            Assert.Equal(string.Empty, client.StartFileTransfer(target, job, "part.ctb", (failed, result, message) => { }, (m, c, t, d) => { }));
            Assert.Throws<FormatException>(() => client.SendCommand("part.ctb"));

            // ExportPanel refuses every later upload while the client says it is busy.
            Assert.False(client.IsBusy());
        }
    }

    [Fact]
    public void MachineSettingsNameTheConnectorFieldsAfterTheChosenConnector()
    {
        Machine machine = CurrentMachine();
        FDeviceConnectorType type = machine.DeviceConnectorType;
        machine.DeviceConnectorType = FDeviceConnectorType.HTTP_Post;
        var panel = new MachineSettingsPanel(machine);
        try
        {
            panel.Activate();
            panel.Deactivate();
            panel.OnTextChanged();

            // The generic uploader asks for its three fields: address path, file field and note field.
            List<string> fields = DeviceConnectorBase.CreateConnector(FDeviceConnectorType.HTTP_Post).GetValidationErrors();
            Assert.Equal(3, fields.Count);
            for (int i = 0; i < 3; i++)
                Assert.Equal(fields[i], ((StatusLabel)typeof(MachineSettingsPanel).GetField("connectorFieldLabel" + (i + 1), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(panel)).Caption);
        }
        finally
        {
            panel.Reset();
            machine.DeviceConnectorType = type;
        }
    }

    [Fact]
    public void MiiCraftConnectorStartsTheLoadedJobAndStopsAPausedPrint()
    {
        CurrentMachine();
        using (var printer = new MiteZa.Stubs.MiiCraftPrinter { State = 1, JobName = "miteza-job", CuringTime = 5 })
        {
            DeviceConnectorBase connector = DeviceConnectorBase.CreateConnector(FDeviceConnectorType.YoungOptics_Miicraft);
            Assert.True(connector.SendCommandAsync(printer.Url + StringPool.GetString(313629736)).Result.GetValue());

            // Print: the job the printer reports is selected, then started with its curing time.
            Assert.True(connector.LoadSettingsAsync(null).Result.GetValue());
            Assert.Equal(3, printer.State);
            Assert.True(connector.IsReady());

            printer.State = 4;
            Assert.True(connector.InitializeAsync().Result.GetValue());
            Assert.True(connector.IsBusy());
            Assert.True(connector.StopPrintAsync().Result.GetValue());
            Assert.Equal(0, printer.State);
            Assert.False(connector.IsBusy());
        }
    }

    private static object Field(object target, string name) =>
        target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(target);

    /// <summary>
    /// A button's click handler on the page, then the test's thread runs what the handler awaits, as the
    /// program's UI thread does, until done holds, up to 20 s. Mono's WinForms context would post it to
    /// whichever thread first made that context, which a test thread of the pool need not be.
    /// </summary>
    private static void Click(object page, string handler, Func<bool> done)
    {
        // A user's click reaches a button only while the page's window is enabled.
        Assert.True(!(page is ControlPanelBase panel) || ((System.Windows.Forms.Control)panel.baseControl).Enabled, handler + ": window disabled");
        Await(() => page.GetType().GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(page, new object[] { page, EventArgs.Empty }), done, handler);
    }

    /// <summary>Runs what a click or a close starts, then what it awaits, as the UI thread would (see Click).</summary>
    private static void Await(Action act, Func<bool> done, string what)
    {
        var previous = System.Threading.SynchronizationContext.Current;
        bool autoInstall = System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall;
        System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
        System.Threading.SynchronizationContext.SetSynchronizationContext(UiThread);
        try
        {
            act();
            for (int i = 0; i < 1000 && !done(); i++)
            {
                System.Windows.Forms.Application.DoEvents();
                while (UiThread.Posted.TryTake(out Action posted, 20))
                    posted();
            }
        }
        finally
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(previous);
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = autoInstall;
        }
        Assert.True(done(), what + string.Join("|", ((RecordingLog)AppBootstrap.GetLogger()).Messages));
    }

    private static readonly PostedWork UiThread = new PostedWork();

    /// <summary>The context the pages' handlers await under: what they post waits until a Click runs it.</summary>
    private sealed class PostedWork : System.Threading.SynchronizationContext
    {
        public readonly System.Collections.Concurrent.BlockingCollection<Action> Posted = new System.Collections.Concurrent.BlockingCollection<Action>();

        public override void Post(System.Threading.SendOrPostCallback d, object state) => Posted.Add(() => d(state));

        public override System.Threading.SynchronizationContext CreateCopy() => this;
    }

    /// <summary>
    /// Runs a page job against a MiiCraft stand-in the current machine points at, with questions
    /// answered yes and the connector's reports run in place (no window); puts everything back.
    /// </summary>
    private static void WithMiiCraftMachine(MiteZa.Stubs.MiiCraftPrinter printer, Action<Machine> job)
    {
        Machine machine = CurrentMachine();
        FDeviceConnectorType type = machine.DeviceConnectorType;
        string address = machine.DeviceConnectorMachineAddress;
        bool section = machine.SectionDeviceConnector, headless = AppBootstrap.Headless;
        ActionLog log = AppBootstrap.GetLogger();
        System.Threading.SynchronizationContext context = System.Threading.SynchronizationContext.Current;
        try
        {
            machine.DeviceConnectorType = FDeviceConnectorType.YoungOptics_Miicraft;
            machine.SectionDeviceConnector = true;
            machine.DeviceConnectorMachineAddress = printer.Url + StringPool.GetString(313629736);
            AppBootstrap.SetLogger(new RecordingLog { Reply = true });
            AppBootstrap.Headless = true;
            job(machine);
        }
        finally
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            AppBootstrap.Headless = headless;
            AppBootstrap.SetLogger(log);
            machine.DeviceConnectorType = type;
            machine.DeviceConnectorMachineAddress = address;
            machine.SectionDeviceConnector = section;
        }
    }

    [Fact]
    public void ConnectPageOfSendPrintJobConnectsToTheMachinesPrinterAndUploadsTheJob()
    {
        string job = Path.Combine(Path.GetTempPath(), "miteza-page-job" + StringPool.GetString(313629928));
        File.WriteAllBytes(job, new byte[] { 5, 6, 7 });
        using (var printer = new MiteZa.Stubs.MiiCraftPrinter())
            WithMiiCraftMachine(printer, machine => Program.AnswerDialogs(() => ToolbarCommands.GenericDeviceConnector.SendPrintJob(job), dialog =>
            {
                // The dialog SendPrintJob shows: Connect, then Upload, pressed in it; it stays open and fits on the screen.
                var page = (PrinterConnectPage)((Delegate)Field(dialog, "clicked")).Target;
                var connector = (DeviceConnectorBase)Field(page, "connector");
                var upload = (IFileEntry)Field(page, "uploadButton");
                Func<bool> shown = () => ((System.Windows.Forms.Control)upload).Visible && dialog.Height <= System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;

                // The connect command ends when the page's controls are set back after it.
                Click(page, "OnConnectClick", () => connector.IsConnected() && !(bool)Field(page, "busy"));
                Assert.True(shown(), dialog.Bounds.ToString());
                Click(page, "OnUploadClick", () => upload.GetFileName() == ResourceStrings.GetString107());
                Assert.True(shown(), dialog.Bounds.ToString());

                Assert.Equal(new byte[] { 5, 6, 7 }, printer.Files[Path.GetFileName(job)].Value);
                Assert.Equal(connector.GetStatus().ToString(), ((TextBox2)Field(page, "statusTextBox")).GetText());
                return false;
            }));
    }

    [Fact]
    public void PrinterControlPanelShowsTheMiiCraftStatusAndStartsAndStopsThePrint()
    {
        Program.StartBehindTheChecks();
        if (AppBootstrap.GetMainForm() == null)
            AppBootstrap.SetMainForm(new MainPresenter(AppBootstrap.ResourceProvider.GetCache()));
        using (var printer = new MiteZa.Stubs.MiiCraftPrinter { State = 1, JobName = "miteza-job", CuringTime = 5 })
            WithMiiCraftMachine(printer, machine =>
            {
                ToolbarCommands.PrintChecks.RaiseChanged(EventArgs.Empty);
                var page = Assert.IsType<MachinePageViewModel>(AppBootstrap.GetMainForm().GetCurrentTool());
                var connector = (DeviceConnectorBase)Field(page, "connector");
                try
                {
                    var status = (StatusLabel)Field(page, "statusLabel");
                    Click(page, "OnConnectClick", connector.IsConnected);
                    // The connect reads the status before it counts as connected; the refresh button
                    // (the search button, which asks a MiiCraft for its status) shows it connected.
                    Click(page, "OnSearchDevicesClick", () => status.GetText() == connector.GetStatusText());
                    Assert.StartsWith(ResourceStrings.LocalizedString149(), status.GetText());
                    Assert.Contains("stand-in", ((StatusLabel)Field(page, "machineNameLabel")).GetText());

                    // Print starts the job the printer holds; it then reports printing.
                    Click(page, "OnPrintClick", connector.IsPrinting);
                    Assert.Equal(3, printer.State);
                    Assert.True(((IFileEntry)Field(page, "stopButton")).GetIsVisible());

                    // The printer pauses; the page's refresh sees it and stop ends the paused print.
                    printer.State = 4;
                    Click(page, "OnSearchDevicesClick", connector.IsBusy);
                    Click(page, "OnStopClick", () => printer.State == 0 && !connector.IsBusy());
                }
                finally
                {
                    // Closed while connected, the page leaves the message bus at once (a later machine change would reach
                    // its disposed controls), then its disconnect ends while the printer still answers.
                    Await(() =>
                    {
                        AppBootstrap.GetMainForm().CloseActiveTool();
                        Assert.Equal(0, MessageBus.GetInstance().CountByToken(page.GetInstanceId()));
                    }, () => !connector.IsConnected(), "close");
                }
            });
    }

    /// <summary>
    /// The NanoDLP upload panel as the NanoDLP menu entry shows it (a dialog), its address box holding the given
    /// address as the machine's NanoDLP address, over an empty scene; questions answered, reports kept.
    /// The job is the panel's user; then the panel is closed with its OK, which is its upload. Gives the reports.
    /// </summary>
    private static RecordingLog WithNanoDlpPanel(string address, Action<NanoDlpUploadPanel> job)
    {
        Machine machine = CurrentMachine();
        string before = machine.NanoDLPIPAddress;
        bool headless = AppBootstrap.Headless;
        ActionLog log = AppBootstrap.GetLogger();
        var answers = new RecordingLog { Reply = true };
        try
        {
            machine.NanoDLPIPAddress = address;
            AppBootstrap.SetLogger(answers);
            AppBootstrap.Headless = true;
            FileImportExport.ResetScene();
            // The shown dialog's OK handler belongs to the panel the menu entry made.
            NanoDlpUploadPanel shown = null;
            Program.AnswerDialogs(() => ToolbarCommands.NanoDlp.RaiseChanged(), dialog => { job(shown = (NanoDlpUploadPanel)((Delegate)Field(dialog, "clicked")).Target); return false; });
            Assert.NotNull(shown);
        }
        finally
        {
            AppBootstrap.Headless = headless;
            AppBootstrap.SetLogger(log);
            machine.NanoDLPIPAddress = before;
        }
        return answers;
    }

    [Fact]
    public void NanoDlpMenuShowsThePanelThatLoadsThePrintersProfilesAndRefusesToUploadAnEmptyScene()
    {
        using (var printer = new MiteZa.Stubs.NanoDlpPrinter { Profiles = "[{\"ProfileID\":7,\"Title\":\"Grey\",\"Depth\":50,\"CureTime\":8}]" })
        {
            RecordingLog log = WithNanoDlpPanel(printer.Url, panel =>
            {
                var list = (ISelectableList<MiteZa.fprinterconnect.nanodlp.FNanoDLPProfile>)Field(panel, "profileList");
                Click(panel, "OnLoadProfilesClick", () => list.FObjects != null && list.FObjects.Count > 0);

                Assert.Equal(new[] { StringPool.GetString(313571327) + " /" + StringPool.GetString(313571099) }, printer.Requests);
                Assert.Equal("Grey", list.FSelectedObject.Title);
                Assert.StartsWith("50" + StringPool.GetString(313571317), ((StatusLabel)Field(panel, "profileInfoLabel")).Caption);
            });
            // The upload (the panel's OK) with nothing in the scene to export.
            Assert.Equal(ResourceStrings.ResourceString313703876(), log.Messages.Single());
        }
    }

    [Fact]
    public void NanoDlpPanelSaysWhyItCannotLoadProfiles()
    {
        // No address, an address that is no http address, and one where no printer answers.
        string silent;
        using (var printer = new MiteZa.Stubs.NanoDlpPrinter())
            silent = printer.Url;
        var said = new[] { string.Empty, "127.0.0.1/", silent }.Select(address =>
        {
            string info = null;
            WithNanoDlpPanel(address, panel =>
            {
                var label = (StatusLabel)Field(panel, "profileInfoLabel");
                var button = (IFileEntry)Field(panel, "loadProfilesButton");
                // Until the load has ended (its button's caption is back) the dialog stays open.
                Click(panel, "OnLoadProfilesClick", () => !string.IsNullOrEmpty(label.Caption) && button.GetFileName() == ResourceStrings.ResourceString313701727());
                info = label.Caption;
            });
            return info;
        }).ToArray();

        Assert.Equal(ResourceStrings.ResourceText211(), said[0]);
        Assert.Equal(ResourceStrings.LocalizedString241() + StringPool.GetString(313760777) + "127.0.0.1/" + StringPool.GetString(313571099), said[1]);
        Assert.StartsWith(ResourceStrings.ResourceString216() + StringPool.GetString(313760777), said[2]);
    }

    [Fact]
    public void SelectProfileCommandSelectsTheMachinesProfileByIdAndRefusesAnUnknownOne()
    {
        Machine machine = CurrentMachine();
        Guid before = PrintSession.GetCurrentPrintProfile().PId;
        PrintProfile other = PrintSession.GetCurrentPrintProfile().CloneForMachine(machine, machine, false, string.Empty);
        machine.printprofiles.Add(other);
        try
        {
            // The console's key=value filter must hold the pooled separator, which no Guid text can carry.
            Assert.Equal(CommandResult.InvalidArguments, ToolbarCommands.SettingValue.Execute("PrintProfileId=" + other.PId));
            Assert.Equal(CommandResult.Error, ToolbarCommands.SettingValue.Execute());
            Assert.Equal(before, PrintSession.GetCurrentPrintProfile().PId);
            // What Execute does with a parsed id.
            Assert.Equal(CommandResult.Success, ToolbarCommands.SettingValue.Select(new PrintProfileSettings { PrintProfileId = other.PId }));
            Assert.Equal(other.PId, PrintSession.GetCurrentPrintProfile().PId);
        }
        finally
        {
            machine.printprofiles.Remove(other);
            PrintSession.SelectPrintProfile(before);
        }
    }

    [Fact]
    public void ConnectorsOfferTheControlsWhoseOperationTheyCarryOut()
    {
        CurrentMachine();
        ConnectorHost upload = DeviceConnectorBase.CreateConnector(FDeviceConnectorType.HTTP_Post).GetHost();
        ConnectorHost miiCraft = DeviceConnectorBase.CreateConnector(FDeviceConnectorType.YoungOptics_Miicraft).GetHost();
        ConnectorHost nano = DeviceConnectorBase.CreateConnector(FDeviceConnectorType.NanoDLP).GetHost();
        ConnectorHost evreVia = DeviceConnectorBase.CreateConnector(FDeviceConnectorType.EvreVia).GetHost();
        ConnectorHost sdcp = DeviceConnectorBase.CreateConnector(FDeviceConnectorType.Chitubox_SDCP).GetHost();

        // The generic uploader connects and uploads under a name of the user's; nothing else.
        Assert.True(upload.SupportsConnect() && upload.SupportsUpload() && upload.SupportsRemoteFileName());
        Assert.False(upload.SupportsDeviceSearch() || upload.SupportsPrintControl() || upload.SupportsFileManagement() || upload.SupportsExposure() || upload.SupportsMaintenance());
        // MiiCraft prints, stops, exposes and manages its files, with no profiles.
        Assert.True(miiCraft.SupportsPrinting() && miiCraft.SupportsStop() && miiCraft.SupportsExposeOn() && miiCraft.SupportsReadFile() && miiCraft.SupportsDeleteFile() && miiCraft.SupportsFileList());
        Assert.False(miiCraft.SupportsProfiles() || miiCraft.SupportsPowerOff() || miiCraft.CanMove() || miiCraft.SupportsRemoteFileName());
        // Profiles come with the connectors whose upload takes one.
        Assert.True(nano.SupportsProfiles() && nano.UsesPrintProfile() && evreVia.UsesPrintProfile());
        Assert.False(nano.SupportsPrintControl() || miiCraft.UsesPrintProfile() || sdcp.UsesPrintProfile());
        // Only SDCP starts a print of a file picked in the printer's list; it and EvreVia search.
        Assert.True(sdcp.RequiresFileSelection() && sdcp.SupportsDeviceSearch() && evreVia.SupportsDeviceSearch() && sdcp.CanMove());
        Assert.False(miiCraft.RequiresFileSelection() || evreVia.SupportsPrinting());
        foreach (ConnectorHost host in new[] { upload, miiCraft, nano, evreVia, sdcp })
            Assert.False(host.AllowsUploadWhilePrinting() || host.AutoConnectOnStart() || host.AutoSearchOnStart());
    }
}

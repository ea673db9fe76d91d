using System;
using System.IO;
using System.Linq;
using System.Reflection;
using FWinForms;
using MiteZa;
using Xunit;

/// <summary>
/// Licence, exit, crash report, updates, help and brands. No
/// licence server, update server or brand token is at hand: the jobs run to the code's own refusal or
/// 'cannot connect' path, and brands are applied behind the token check.
/// </summary>
[Collection("Program state")]
public class LicenceAndHelpTests
{
    private sealed class ExitReached : Exception
    {
    }

    /// <summary>Runs a console job with the given input; the program's exit hook (ErrorRaised) stops the
    /// process ending so the test can read what was said.</summary>
    private static string RunHeadless(string input, Action job, bool expectExit)
    {
        var output = new StringWriter();
        TextWriter previousOut = Console.Out;
        TextReader previousIn = Console.In;
        Action<string> previousHook = UiTheme.ErrorRaised;
        Console.SetOut(output);
        Console.SetIn(new StringReader(input));
        UiTheme.ErrorRaised = status => throw new ExitReached();
        AppBootstrap.Headless = true;
        try
        {
            if (expectExit)
                Assert.Throws<ExitReached>(job);
            else
                job();
        }
        finally
        {
            AppBootstrap.Headless = false;
            UiTheme.ErrorRaised = previousHook;
            Console.SetOut(previousOut);
            Console.SetIn(previousIn);
        }
        return output.ToString();
    }

    [Fact]
    public void ActivationFromTheConsoleIsRefusedWhenTheLicenceServerCannotBeReachedAndSaysSo()
    {
        Program.StartBehindTheChecks();

        string said = RunHeadless("ABCD-1234\n", () => ToolbarCommands.LicenseHelp.RaiseChanged(EventArgs.Empty), true);

        Assert.Contains(StringPool.GetString(313594978), said);
        Assert.Contains(StringPool.GetString(313595071) + LicenseStatus.ConnectionError + StringPool.GetString(313760837) + "9999", said);
        Assert.DoesNotContain(StringPool.GetString(313595107), said);
        Assert.False(AppBootstrap.GetAppSession().IsAuthorized());
    }

    [Fact]
    public void DeactivationRunsToItsEndAndReportsThatNoLicenceIsHeld()
    {
        Program.StartBehindTheChecks();
        CommandResult result = CommandResult.Success;

        string said = RunHeadless("SUCCESS\n", () => result = ToolbarCommands.LicenseActivation.Execute(), false);

        Assert.Equal(CommandResult.Error, result);
        Assert.Contains(StringPool.GetString(313574881), said);
    }

    [Fact]
    public void DeactivationIsCancelledByAnyReplyButSuccess()
    {
        Program.StartBehindTheChecks();
        CommandResult result = CommandResult.Success;

        string said = RunHeadless("yes\n", () => result = ToolbarCommands.LicenseActivation.Execute(), false);

        Assert.Equal(CommandResult.Cancelled, result);
        Assert.DoesNotContain(StringPool.GetString(313574881), said);
    }

    [Fact]
    public void WithoutALicenceTheSessionIsUnauthorisedNoFeatureIsOnAndTheRegistryIsEmpty()
    {
        Program.StartBehindTheChecks();
        var session = (LicenseManager2)AppBootstrap.GetAppSession();
        ToolbarCommands.ResetCache();

        Assert.False(session.IsActivated());
        Assert.False(session.IsAuthorized());
        Assert.False(session.IsTrial());
        Assert.False(session.HasFeature(FeatureKind.Industrial));
        Assert.Equal(LicenseStatus.LicenseCouldNotLoadLicFile.ToString(), session.GetStatus());
        Assert.Equal(StringPool.GetString(313526423), session.GetConsoleText());
        Assert.Empty(ToolbarCommands.GetAllCommands());
    }

    [Fact]
    public void LicenceGateAsksNothingWhenTheBrandIsNotCollapsed()
    {
        Program.StartBehindTheChecks();

        Assert.False(UiTheme.GetIsCollapsed());
        Assert.True(LicenseGate.IsLicenseValid());
    }

    [Fact]
    public void ExitFromTheConsolePathClosesTheSessionWithoutAPrompt()
    {
        Program.StartBehindTheChecks();
        var session = (LicenseManager2)AppBootstrap.GetAppSession();

        CommandResult result = ToolbarCommands.Exit.Execute();

        Assert.Equal(CommandResult.Success, result);
        Assert.False(session.IsAuthorized());
    }

    [Fact]
    public void UpdateCheckRunsToItsCannotConnectPath()
    {
        Program.StartBehindTheChecks();

        PrintSession.CheckForUpdates();

        Assert.False(PrintSession.IsNewVersionAvailable);
    }

    /// <summary>The pooled base address is a placeholder scheme; requests to it go by HTTP to the rest of the address.</summary>
    private sealed class PlaceholderScheme : System.Net.IWebRequestCreate
    {
        public System.Net.WebRequest Create(Uri uri) => System.Net.WebRequest.Create(uri.OriginalString.Substring(StringPool.GetString(313760984).Length));
    }

    /// <summary>Runs what the web client posts on a pool thread and keeps what escapes it, where the program would crash.</summary>
    private sealed class CatchingContext : System.Threading.SynchronizationContext
    {
        public Exception Escaped;

        public override void Post(System.Threading.SendOrPostCallback d, object state) => System.Threading.ThreadPool.QueueUserWorkItem(_ =>
        {
            try { d(state); } catch (Exception ex) { Escaped = ex; }
        });
    }

    [Fact]
    public void UpdateCheckReportsAFeedThatCannotBeDecryptedAsAnError()
    {
        Program.StartBehindTheChecks();
        // The feed setting points at this machine, whose server answers 200 with an empty body.
        using (var server = new MiteZa.Stubs.HttpUploadPrinter())
        {
            System.Net.WebRequest.RegisterPrefix(StringPool.GetString(313760984) + server.Url, new PlaceholderScheme());
            string reported = null;
            var done = new System.Threading.ManualResetEvent(false);
            var checker = new UpdateChecker((failed, result, message) => { reported = failed ? message : "no error"; done.Set(); }, null, UiTheme.GetWhiteLabel());
            checker.SetFeedUrl(server.Url);
            var context = new CatchingContext();
            System.Threading.SynchronizationContext previous = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                checker.SetActive(true);
            }
            finally
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(previous);
            }

            Assert.True(done.WaitOne(10000), "no report; escaped the completion handler: " + context.Escaped);
            Assert.StartsWith(ResourceStrings.ResourceString220() + StringPool.GetString(313761014) + Environment.NewLine, reported);
        }
    }

    [Fact]
    public void HelpPageIsGeneratedAndOpenedWithTheDesktopsOpener()
    {
        Program.StartBehindTheChecks();
        string page = AppBootstrap.GetAppDataFolder() + StringPool.GetString(313648527);
        string opened = WithBrowser(() => ToolbarCommands.HelpContents.RaiseChanged(EventArgs.Empty));

        // The page template and its placeholders are hidden strings, so only the written and opened
        // page can be checked.
        Assert.True(File.Exists(page));
        Assert.Equal(page, opened);
    }

    [Fact]
    public void DordaNorBrandAppliesItsColoursAndVendorOverTheDefaults()
    {
        Program.StartBehindTheChecks();
        try
        {
            ApplyBrandBehindTheTokenCheck(WhiteLabel.DordaNor, "ConfigureDordaNor");

            Assert.Equal(WhiteLabel.DordaNor, UiTheme.GetWhiteLabel());
            Assert.Equal(StringPool.GetString(313776185), UiTheme.GetVendorName());
            Assert.True(ToolbarCommands.Generic.IsSupported());
        }
        finally
        {
            ApplyBrandBehindTheTokenCheck(default(WhiteLabel), null);
        }
    }

    /// <summary>The desktop's opener (xdg-open, which Mono's shell execute uses) as a script that notes
    /// what it was given; returns that.</summary>
    private static string WithBrowser(Action job)
    {
        string dir = Path.Combine(Path.GetTempPath(), "lic-opener"), note = Path.Combine(dir, "opened");
        Directory.CreateDirectory(dir);
        File.Delete(note);
        File.WriteAllText(Path.Combine(dir, "xdg-open"), "#!/bin/sh\necho -n \"$1\" > " + note + "\n");
        System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(dir, "xdg-open")).WaitForExit();
        string path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
        try
        {
            job();
            for (int i = 0; i < 50 && !File.Exists(note); i++)
                System.Threading.Thread.Sleep(100);
            return File.ReadAllText(note);
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }

    /// <summary>What BrandSetup.ApplyBrand does once FindInstalledBrand has found a token.</summary>
    internal static void ApplyBrandBehindTheTokenCheck(WhiteLabel brand, string configure)
    {
        UiTheme.SetWhiteLabel(brand);
        UiTheme.ApplyDefaults();
        if (configure != null)
            typeof(BrandSetup).GetMethod(configure, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
    }
    /// <summary>A tetrahedron read by the .obj importer and laid in the scene as FinalizeImport does.</summary>
    private static void ModelInScene()
    {
        AppBootstrap.LoadMachineAndProfile();
        FileImportExport.ResetScene();
        var importer = new ObjImporter(null, null, "tet");
        importer.SetFileName("tet");
        string obj = "v 0 0 0\nv 10 0 0\nv 0 10 0\nv 0 0 10\nf 1 3 2\nf 1 2 4\nf 2 3 4\nf 3 1 4\n";
        using (var reader = new StreamReader(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(obj))))
            importer.ParseObj(reader);
        AppBootstrap.Headless = true;
        importer.OnCompleted();
        importer.FinalizeImport();
        AppBootstrap.Headless = false;
        Assert.Single(PrintSession.Models);
    }

    /// <summary>Answers every confirmation with the given reply and notes what it was asked.</summary>
    private sealed class AnsweringLog : ActionLog
    {
        public readonly System.Collections.Generic.List<string> Asked = new System.Collections.Generic.List<string>();
        public bool Reply;
        public void ShowNoticeWithTitle(string message, string title) { }
        public void ShowNotice(string message) { }
        public void ShowMessage(string message, string title = "", AlertLevel level = AlertLevel.INFORMATION) => Asked.Add(message);
        public void ShowReport(string message, bool isError) => Asked.Add(message);
        public bool Confirm(string message, string title) { Asked.Add(message); return Reply; }
        public bool ConfirmWithLevel(string message, string title, AlertLevel level) => Confirm(message, title);
        public bool? AskYesNo(string message, string title) => Confirm(message, title);
        public void ShowInfo(string message) => Asked.Add(message);
        public void ShowInfoWithTitle(string message, string title) { }
        public void ShowWarning(string message) => Asked.Add(message);
        public void ShowError(string message) => Asked.Add(message);
        public void ShowException(Exception ex, string message, string title) => Asked.Add(message + ex);
        public void CopyToClipboard(string text, bool showMessage) { }
    }

    [Fact]
    public void AutoSaveWritesASnapshotOfTheSceneAndTheNextStartOffersItsRestore()
    {
        Program.StartBehindTheChecks();
        ModelInScene();
        var settings = PrintSession.GetAppSettings();
        string sep = FileSystemUtils.GetDirectorySeparator(), parent = Path.Combine(Path.GetTempPath(), "lic-autosave"), vendor = UiTheme.GetVendorName();
        ActionLog previousLog = AppBootstrap.GetLogger();
        var log = new AnsweringLog { Reply = false };
        string folder = AutoSaveFolder(parent);
        // The user's folder holds a file of their own beside the snapshots.
        string notes = Path.Combine(folder, "notes.txt");
        File.WriteAllText(notes, "notes");
        try
        {
            AutoSaveService.Start();
            // Switching auto-save on in the settings saves at once.
            settings.AutoSave = true;
            MessageBus.GetInstance().Publish(new RefreshEvent());
            string[] saved = SavedSnapshots(parent);
            settings.AutoSave = false;
            MessageBus.GetInstance().Publish(new RefreshEvent());
            Assert.Single(saved);
            Assert.True(new FileInfo(saved[0]).Length > 0);
            string snapshot = Path.Combine(folder, Path.GetFileName(saved[0]).Substring(("a" + sep).Length));
            File.Move(saved[0], snapshot);

            // The next start finds the snapshot and offers it; declining deletes the snapshot and keeps the user's file.
            AppBootstrap.SetLogger(log);
            AutoSaveService.Start();
            Assert.Contains(log.Asked, m => m.Contains(snapshot));
            Assert.Equal(new[] { notes }, Directory.GetFiles(folder));
        }
        finally
        {
            AppBootstrap.SetLogger(previousLog);
            settings.AutoSave = false;
            settings.AutoSaveFolder = string.Empty;
            UiTheme.SetVendorName(vendor);
            FileImportExport.ResetScene();
        }
    }

    /// <summary>
    /// An empty auto-save folder "a" under a fresh parent, set in the settings with auto-save off; a brand's project
    /// extension (a hidden string that starts with a dot) names the snapshots. The program's separator is a hidden
    /// string, so the folder ends with its stand-in and a snapshot (folder + time + extension) lands beside the folder.
    /// </summary>
    private static string AutoSaveFolder(string parent)
    {
        string folder = Path.Combine(parent, "a") + FileSystemUtils.GetDirectorySeparator();
        if (Directory.Exists(parent))
            Directory.Delete(parent, true);
        Directory.CreateDirectory(folder);
        UiTheme.SetVendorName("." + StringPool.GetString(313766989));
        PrintSession.GetAppSettings().AutoSaveFolder = folder;
        PrintSession.GetAppSettings().AutoSave = false;
        return folder;
    }

    /// <summary>The snapshots beside the auto-save folder, once one is there and no save runs (ten seconds at most).</summary>
    private static string[] SavedSnapshots(string parent)
    {
        string[] saved = new string[0];
        for (int i = 0; i < 100 && (saved.Length == 0 || AutoSaveService.SaveInProgress); i++)
        {
            System.Threading.Thread.Sleep(100);
            saved = Directory.GetFiles(parent, "a" + FileSystemUtils.GetDirectorySeparator() + "*" + UiTheme.GetVendorName());
        }
        return saved;
    }

    [Fact]
    public void AutoSaveTickThatMeetsARunningSaveLeavesTheTimerForTheNextSave()
    {
        Program.StartBehindTheChecks();
        ModelInScene();
        var settings = PrintSession.GetAppSettings();
        string sep = FileSystemUtils.GetDirectorySeparator(), parent = Path.Combine(Path.GetTempPath(), "lic-autosave-busy"), vendor = UiTheme.GetVendorName();
        int minutes = settings.AutoSaveEveryMinutes;
        AutoSaveFolder(parent);
        try
        {
            AutoSaveService.Start();
            // The first tick (switching auto-save on) meets a save that is still running.
            AutoSaveService.SaveInProgress = true;
            settings.AutoSave = true;
            MessageBus.GetInstance().Publish(new RefreshEvent());
            System.Threading.Thread.Sleep(500);
            AutoSaveService.SaveInProgress = false;
            Assert.Empty(Directory.GetFiles(parent, "a" + sep + "*" + UiTheme.GetVendorName()));
            // A new interval saves at once on the same timer.
            settings.AutoSaveEveryMinutes = minutes + 1;
            MessageBus.GetInstance().Publish(new RefreshEvent());
            Assert.Single(SavedSnapshots(parent));
        }
        finally
        {
            AutoSaveService.SaveInProgress = false;
            settings.AutoSave = false;
            MessageBus.GetInstance().Publish(new RefreshEvent());
            settings.AutoSaveEveryMinutes = minutes;
            settings.AutoSaveFolder = string.Empty;
            UiTheme.SetVendorName(vendor);
            FileImportExport.ResetScene();
        }
    }
    /// <summary>The program's services with a save dialog that the user answers with the given path.</summary>
    private sealed class SavingServices : IAppServices
    {
        private readonly IAppServices real = new ServiceFactory();
        private readonly string path;
        public SavingServices(string path) => this.path = path;
        public IColorMapper GetColorMapper() => real.GetColorMapper();
        public FileDialog GetPathProvider() => real.GetPathProvider();
        public ConfirmDialog GetStorage() => real.GetStorage();
        public DialogBase GetLogger() => new AnsweredSaveDialog(path);
        public IModelItem GetSlot(int index) => real.GetSlot(index);
        public IEditorHost GetCache() => real.GetCache();
        public Document OpenFile(string file, bool flip = false) => real.OpenFile(file, flip);
        public IPanelView CreateEntry(string file, bool build = true) => real.CreateEntry(file, build);
    }

    private sealed class AnsweredSaveDialog : DialogBase
    {
        private readonly string path;
        public AnsweredSaveDialog(string path) => this.path = path;
        public bool ShowDialog() => true;
        public string GetSelectedPath() => path;
        public string GetFileName() => path;
        public void SetFileName(string p) { }
        public void SetDefaultFileName(string p) { }
        public int GetFilterIndex() => 0;
        public void SetFilterIndex(int index) { }
        public string GetTitle() => string.Empty;
        public void SetTitle(string title) { }
        public void SetFilter(System.Collections.Generic.List<TypeKey> keys, bool showAll) { }
        public void SetFileTypes(System.Collections.Generic.List<TypeKey> keys, bool showAll) { }
        public void SetFilter(string p, string name) { }
        public bool HasKnownExtension() => true;
        public string GetFileExtension() => Path.GetExtension(path);
        public void Dispose() { }
    }

    [Fact]
    public void CrashReportIsSavedAsAZipHoldingTheExceptionWhereTheSaveDialogPoints()
    {
        Program.StartBehindTheChecks();
        string zip = Path.Combine(Path.GetTempPath(), "lic-crash.zip");
        File.Delete(zip);
        IAppServices services = AppBootstrap.ResourceProvider;
        ActionLog previousLog = AppBootstrap.GetLogger();
        var log = new AnsweringLog();
        try
        {
            AppBootstrap.SetLogger(log);
            AppBootstrap.Headless = true;
            CrashReporter.OnUnhandledException(this, new UnhandledExceptionEventArgs(new InvalidOperationException("lic-crash"), false));
            AppBootstrap.Headless = false;
            AppBootstrap.ResourceProvider = new SavingServices(zip);
            // The Save button's click, raised on the button itself (the panel is not shown).
            typeof(System.Windows.Forms.Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(AppBootstrap.GetDataStore().SendButton, new object[] { EventArgs.Empty });

            using (var archive = Ionic.Zip.ZipFile.Read(zip))
            using (var reader = new StreamReader(archive.Entries.Single().OpenReader()))
                Assert.Contains("lic-crash", reader.ReadToEnd());
            Assert.Contains(log.Asked, m => m.Contains(zip));
        }
        finally
        {
            AppBootstrap.Headless = false;
            AppBootstrap.ResourceProvider = services;
            AppBootstrap.SetLogger(previousLog);
        }
    }

    /// <summary>
    /// Runs what opens a modal window, on a UI thread of its own that the program takes for its main thread; once the
    /// window is up, its texts are read and it is closed with OK. Gives those texts.
    /// </summary>
    private static string ShownInModalWindow(Action open)
    {
        int uiThread = AppBootstrap.UiThreadId;
        string shown = null;
        try
        {
            Program.AnswerDialogs(() =>
            {
                AppBootstrap.UiThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
                open();
            }, form => { shown = ShownText(form); return false; });
        }
        finally
        {
            AppBootstrap.UiThreadId = uiThread;
        }
        return shown;
    }

    [Fact]
    public void UpdateWindowFromTheHelpMenuChecksTheServerAndSaysItCannotBeReached()
    {
        Program.StartBehindTheChecks();
        ActionLog previousLog = AppBootstrap.GetLogger();
        var log = new AnsweringLog();
        AppBootstrap.SetLogger(log);
        string shown;
        try
        {
            // No versions came from the start's check, so the window checks the (pooled) feed address itself.
            Assert.Null(PrintSession.PublishedVersions);
            shown = ShownInModalWindow(() => ToolbarCommands.Help2.RaiseChanged(EventArgs.Empty));
        }
        finally
        {
            AppBootstrap.SetLogger(previousLog);
        }

        Assert.Contains(ResourceStrings.GetString146() + StringPool.GetString(313760777) + PrintSession.CurrentVersion, shown);
        Assert.StartsWith(ResourceStrings.ResourceString220() + StringPool.GetString(313761014) + Environment.NewLine, log.Asked.Single());
        Assert.Null(PrintSession.PublishedVersions);
    }

    [Fact]
    public void AnExceptionOnTheUiThreadOpensTheCrashPanelShowingItsMessage()
    {
        Program.StartBehindTheChecks();
        var field = typeof(AppBootstrap).GetField("dataStore", BindingFlags.NonPublic | BindingFlags.Static);
        object panelBefore = field.GetValue(null);
        System.Threading.ThreadExceptionEventHandler hook = CrashReporter.OnThreadException;
        string shown;
        try
        {
            shown = ShownInModalWindow(() =>
            {
                // The crash panel is made on the UI thread the first time a crash asks for it.
                AppBootstrap.SetDataStore(null);
                // As Bootstrap.RunApplication hooks it; the message loop hands an exception it catches to OnThreadException.
                System.Windows.Forms.Application.ThreadException += hook;
                System.Windows.Forms.Application.OnThreadException(new InvalidOperationException("ui-crash"));
            });
        }
        finally
        {
            System.Windows.Forms.Application.ThreadException -= hook;
            field.SetValue(null, panelBefore);
        }

        Assert.Contains("ui-crash", shown);
    }

    /// <summary>Every text the panel's controls show.</summary>
    private static string ShownText(object panel)
    {
        var texts = new System.Collections.Generic.List<string>();
        void Collect(System.Windows.Forms.Control control)
        {
            texts.Add(control.Text);
            foreach (System.Windows.Forms.Control child in control.Controls)
                Collect(child);
        }
        Collect((System.Windows.Forms.Control)panel);
        return string.Join("\n", texts);
    }

    [Fact]
    public void TheStartsMediaPreviewShowsATextItemsText()
    {
        Program.StartBehindTheChecks();
        // The tool MainPresenter opens at start for the first cached media item; type 2 is a text item.
        Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313608696), true);
        using (new ImagePreviewDialog(document, new CachedMedia { Type = 2, Text = "Resin news" }))
            Assert.Contains("Resin news", ShownText(document));
    }

    [Fact]
    public void AboutPageNamesTheBrandAndShowsTheProgramsVersion()
    {
        Program.StartBehindTheChecks();
        // The page AboutPanel.OnChanged builds (its Update() shows it as a modal dialog).
        IPanelView panel = AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313757829), true);
        using (new AboutPage(panel))
        {
            Assert.Equal("About " + UiTheme.GetPreviewText(), panel.GetName());
            Assert.Contains("Version: " + typeof(AboutPage).Assembly.GetName().Version, ShownText(panel));
            Assert.Contains(UiTheme.GetBrandName(), ShownText(panel));
        }
        panel.Close();
    }

    [Fact]
    public void EulaFromTheMenuShowsTheLicenceTextAndItsButtonsChangeNothing()
    {
        Program.StartBehindTheChecks();
        var settings = PrintSession.GetAppSettings();
        bool accepted = settings.AcceptedEULA;
        IPanelView panel = AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313597566), true);
        new EulaDialog(panel, true);
        Assert.Contains(string.Format(ResourceStrings.ResourceString231(), UiTheme.GetHeaderText()), ShownText(panel));
        var form = (System.Windows.Forms.Form)panel;
        var closing = typeof(SettingsDialog2).GetMethod("OnFormClosing", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(object), typeof(System.Windows.Forms.FormClosingEventArgs) }, null);
        // Accept (OK) records no acceptance, decline (Cancel) does not exit (the exit hook is not reached).
        Action<string> exitHook = UiTheme.ErrorRaised;
        bool exited = false;
        UiTheme.ErrorRaised = status => exited = true;
        try
        {
            foreach (var answer in new[] { System.Windows.Forms.DialogResult.OK, System.Windows.Forms.DialogResult.Cancel })
            {
                form.DialogResult = answer;
                closing.Invoke(form, new object[] { form, new System.Windows.Forms.FormClosingEventArgs(System.Windows.Forms.CloseReason.UserClosing, false) });
            }
        }
        finally
        {
            UiTheme.ErrorRaised = exitHook;
        }
        Assert.Equal(accepted, settings.AcceptedEULA);
        Assert.False(exited);
        panel.Close();
    }

    [Fact]
    public void MachineConfiguratorGuideOpensItsPageWithTheDesktopsOpener()
    {
        Program.StartBehindTheChecks();
        string opened = WithBrowser(() => ToolbarCommands.Help3.RaiseChanged(EventArgs.Empty));
        Assert.Equal("https://learning.example/machine_configurator_beam.html", opened);
    }

    [Fact]
    public void HelpCommandPrintsTheLicenceSessionsTextOnTheConsole()
    {
        Program.StartBehindTheChecks();
        CommandResult result = CommandResult.Error;
        string said = RunHeadless(string.Empty, () => result = ToolbarCommands.Help.Execute("anything"), false);
        Assert.Equal(CommandResult.Success, result);
        Assert.Equal(AppBootstrap.GetAppSession().GetConsoleText() + Environment.NewLine, said);
    }

    [Fact]
    public void DordaNorExportWritesTheScenesModelsAndManifestToTheModelCache()
    {
        Program.StartBehindTheChecks();
        ModelInScene();
        MainPresenter presenter = AppBootstrap.GetMainForm();
        var form = (MainForm)AppBootstrap.ResourceProvider.GetCache();
        AppBootstrap.SetMainForm(new MainPresenter(form));
        form.Show();
        // The cache folder as the model-cache start (HandleCommandLine + ModelCacheLoader) leaves it.
        string sep = FileSystemUtils.GetDirectorySeparator(), parent = Path.Combine(Path.GetTempPath(), "lic-cache"), root = Path.Combine(parent, "c");
        if (Directory.Exists(parent))
            Directory.Delete(parent, true);
        Directory.CreateDirectory(root + sep + StringPool.GetString(313568136) + sep);
        ModelCacheLoader.SetDataRoot(root);
        ModelCacheLoader.SetModelData(new ModelDefinition { Id = "7", models = new System.Collections.Generic.List<string>(), modifications = new System.Collections.Generic.List<AuditRecord>() });
        ModelCacheLoader.SetModelEntries(new System.Collections.Generic.List<ModelManifest>());
        try
        {
            // Other brands do nothing.
            ToolbarCommands.Generic.RaiseChanged(EventArgs.Empty);
            Assert.False(File.Exists(root + sep + StringPool.GetString(313566226)));
            UnderBrand(WhiteLabel.DordaNor, "ConfigureDordaNor", () =>
            {
                ToolbarCommands.Generic.RaiseChanged(EventArgs.Empty);
                for (int i = 0; i < 100 && PrintSession.GetActiveOverlay() != null; i++)
                {
                    System.Threading.Thread.Sleep(50);
                    System.Windows.Forms.Application.DoEvents();
                }
            });
            string model = root + sep + StringPool.GetString(313566352) + sep + "1" + sep;
            Assert.Contains("tet", File.ReadAllText(root + sep + StringPool.GetString(313566226)));
            Assert.Contains("tet", File.ReadAllText(model + StringPool.GetString(313566341)));
            // Header, marker, version, 4 vertices and 4 faces of the tetrahedron.
            Assert.Equal(StringPool.GetString(313566647).Length + 16 + 4 * 24 + 4 * 12, new FileInfo(model + StringPool.GetString(313566543)).Length);
            Assert.True(File.Exists(root + sep + StringPool.GetString(313730654)));
        }
        finally
        {
            ModelCacheLoader.SetDataRoot(null);
            ModelCacheLoader.SetModelData(null);
            ModelCacheLoader.SetModelEntries(null);
            FileImportExport.ResetScene();
            form.Close();
            AppBootstrap.SetMainForm(presenter);
        }
    }

    /// <summary>Runs the job under a brand as ApplyBrand sets it up behind the token check, then puts
    /// every setting and hook of UiTheme back.</summary>
    private static void UnderBrand(WhiteLabel brand, string configure, Action job)
    {
        FieldInfo[] fields = typeof(UiTheme).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly).ToArray();
        object[] saved = fields.Select(f => f.GetValue(null)).ToArray();
        try
        {
            ApplyBrandBehindTheTokenCheck(brand, configure);
            job();
        }
        finally
        {
            for (int i = 0; i < fields.Length; i++)
                fields[i].SetValue(null, saved[i]);
        }
    }

    [Fact]
    public void AxtraErpPluginIsRunOnAJobFileAndItsAnswerIsTaken()
    {
        Program.StartBehindTheChecks();
        ActionLog previousLog = AppBootstrap.GetLogger();
        var log = new AnsweringLog();
        string dir = Path.Combine(Path.GetTempPath(), "lic-erp"), part = Path.Combine(dir, "part.s313755577"), plugin = null;
        Directory.CreateDirectory(dir);
        File.WriteAllText(part, "solid x\nendsolid x\n");
        AppBootstrap.SetLogger(log);
        try
        {
            // Other brands do nothing.
            ToolbarCommands.AxtraErp.RaiseChanged(EventArgs.Empty);
            Assert.Empty(log.Asked);
            UnderBrand(WhiteLabel.Axtra3d, "ConfigureAxtra3d", () =>
            {
                // Without the plugin beside the program the user is told where it was looked for.
                ToolbarCommands.AxtraErp.RaiseChanged(EventArgs.Empty);
                plugin = log.Asked.Single().Split(new[] { Environment.NewLine }, StringSplitOptions.None).Last();
                // A stand-in plugin: answers in the job file it is given (after the pooled option).
                File.WriteAllText(plugin, "#!/bin/sh\nf=\"${1#" + StringPool.GetString(313643510) + "}\"\n" +
                    "echo '{\"PlatformName\":\"P1\",\"Files\":[{\"Path\":\"" + part + "\"}]}' > \"$f\"\n");
                System.Diagnostics.Process.Start("chmod", "+x \"" + plugin + "\"").WaitForExit();
                log.Asked.Clear();
                ToolbarCommands.AxtraErp.RaiseChanged(EventArgs.Empty);
            });
            Assert.Equal("P1", AxtraErpLauncher.PlatformName);
            Assert.Contains("\"Files\"", File.ReadAllText(AxtraErpLauncher.ErpFilePath));
            // The listed part reached the import, which knows no type under the pooled extension.
            Assert.Equal(ResourceStrings.GetString096() + StringPool.GetString(313761014) + Environment.NewLine + ".s313755577", log.Asked.Single());
        }
        finally
        {
            AppBootstrap.SetLogger(previousLog);
            if (plugin != null)
                File.Delete(plugin);
            AxtraErpLauncher.PlatformName = null;
            AxtraErpLauncher.ErpFilePath = null;
        }
    }

    [Fact]
    public void AxtraStartHandsTheHostSdkTheLicenceIdAndSaysWhyItCannotStart()
    {
        Program.StartBehindTheChecks();
        ActionLog previousLog = AppBootstrap.GetLogger();
        var log = new AnsweringLog();
        int machines = PrintSession.GetAppSettings().Machines2.Count;
        AppBootstrap.SetLogger(log);
        try
        {
            // The step of the window's start (StartWithHandle) that hands the licence session's status
            // to the brand's hook: the bridge takes it as the host's licence id. (The whole start
            // stops earlier under this brand: its settings are encrypted with a pooled key.)
            UnderBrand(WhiteLabel.Axtra3d, "ConfigureAxtra3d", () => UiTheme.StatusChanged(AppBootstrap.GetAppSession().GetStatus()));
            // With no licence the status is no id, so the host is not started and the profiles stay
            // the program's.
            Assert.Contains(log.Asked, m => m.StartsWith(StringPool.GetString(313786223)) && m.Contains(typeof(FormatException).FullName));
            Assert.Equal(machines, PrintSession.GetAppSettings().Machines2.Count);
        }
        finally
        {
            AppBootstrap.SetLogger(previousLog);
        }
    }
}

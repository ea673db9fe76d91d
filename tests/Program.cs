using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FWinForms;
using MiteZa.fsettings;
using Xunit;

[CollectionDefinition("Program state", DisableParallelization = true)]
public class ProgramStateCollection : ICollectionFixture<ProgramStateCollection.ThreadPoolRoom>
{
    /// <summary>
    /// A test runs on a thread of the pool and holds it while it waits for the program's background work
    /// (timers, Task.Run, HTTP replies), which needs the pool too: on a machine with one or two cores the
    /// pool would have no thread left for it. In the program the waiting UI thread is no pool thread.
    /// </summary>
    public sealed class ThreadPoolRoom
    {
        public ThreadPoolRoom()
        {
            System.Threading.ThreadPool.GetMinThreads(out int workers, out int ports);
            System.Threading.ThreadPool.SetMinThreads(Math.Max(workers, 16), ports);
        }
    }
}

/// <summary>
/// Brings the program to the state AppBootstrap.Initialize leaves behind BrandSetup.ApplyBrand: the same
/// services and steps, with UiTheme.ApplyDefaults in place of a brand, then the command-line start's
/// steps up to its console loop.
/// </summary>
internal static class Program
{
    private static bool started;

    public static void StartBehindTheChecks()
    {
        if (started)
            return;
        started = true;
        AppBootstrap.SetCrossPlatformMode(false);
        AppBootstrap.ResourceProvider = new ServiceFactory();
        AppBootstrap.ViewRegistry = new UiElementFactory();
        AppBootstrap.SetPrinterService(new IconConverter());
        AppBootstrap.SetCacheService(new KeyMapper());
        AppBootstrap.SetLogger(new DialogService());
        AppBootstrap.SetDeviceService(new GlStandIn());
        AppBootstrap.SetLicenseService(new GeometryBoundsBuilder());
        UiTheme.ApplyDefaults();
        AppBootstrap.SetNetworkService(new ImageLoader(AppBootstrap.GetEntryDirectory() + FileSystemUtils.GetDirectorySeparator()));
        UiTheme.InitializeLists();
        AppBootstrap.BuildLocalizedLists();
        AppBootstrap.SetAppSession(new LicenseManager2((int)UiTheme.GetWhiteLabel(), 0));
        AppBootstrap.GetAppSession().IsActivated();
        // A user who has started once: language chosen and a machine set up, so no first-run dialog
        // waits for input.
        SettingsManager.LoadOrCreateSettings();
        var settings = PrintSession.GetAppSettings();
        settings.ShownLanguageSelectionFirstTime = true;
        if (settings.Machines2.Count == 0)
        {
            var machine = new Machine(MachineType.DLP, StringPool.GetString(313755335));
            MachineHelpers.ValidateMachine(machine);
            settings.Machines2.Add(machine);
        }
        SettingsManager.SaveSettings(settings, string.Empty);
        // The rest of the command-line start (AppBootstrap.StartFromCommandLine) before its loop.
        PrintSession.ActiveDocument = new UndoHistory();
        AppContext.CreateMeshes();
        AppBootstrap.Headless = true;
        AppBootstrap.LoadMachineAndProfile();
        AppBootstrap.Headless = false;
        PrintSession.RefreshSliceState();
    }

    /// <summary>The flat command list as initcommandsLists fills it behind its licence check.</summary>
    public static void RegisterCommands(params DocumentBase[] commands)
    {
        // The real titles end with the console suffix that FindCommandByName compares with; the string
        // stand-in's placeholders do not, so the test gives its commands that ending.
        string suffix = StringPool.GetString(313782613);
        foreach (DocumentBase command in commands.Where(c => !c.Title().EndsWith(suffix)))
            command.SetTitle(command.Title() + suffix);
        typeof(ToolbarCommands).GetField("globalFunctionsCommandsCommandsFlat", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, commands.ToList());
    }

    /// <summary>
    /// Runs <paramref name="open"/>, which shows modal settings dialogs, on a UI thread of its own: Mono keeps the
    /// quit that closing a main window posts in its thread's queue, and that would end a modal loop at once. Each
    /// dialog that comes up is handed to <paramref name="answer"/> as the user, then closed with OK; answer says
    /// whether more dialogs are to come. The first exception of open or answer is thrown here.
    /// </summary>
    public static void AnswerDialogs(Action open, Func<SettingsDialog2, bool> answer)
    {
        Exception error = null;
        var thread = new System.Threading.Thread(() =>
        {
            var answered = new HashSet<SettingsDialog2>();
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (o, e) =>
            {
                SettingsDialog2 dialog = System.Windows.Forms.Application.OpenForms.OfType<SettingsDialog2>().FirstOrDefault(f => f.Visible && !answered.Contains(f));
                if (dialog == null)
                    return;
                answered.Add(dialog);
                try
                {
                    if (!answer(dialog))
                        timer.Stop();
                }
                catch (Exception ex)
                {
                    timer.Stop();
                    error = error ?? ex;
                }
                finally
                {
                    dialog.DialogResult = System.Windows.Forms.DialogResult.OK;
                }
            };
            try
            {
                timer.Start();
                open();
            }
            catch (Exception ex)
            {
                error = error ?? ex;
            }
            finally
            {
                timer.Dispose();
            }
        });
        thread.SetApartmentState(System.Threading.ApartmentState.STA);
        thread.Start();
        Assert.True(thread.Join(60000));
        if (error != null)
            throw new Exception(error.Message, error);
    }

    public static List<string[]> TakeQueuedCommands()
    {
        var queue = (Queue<string[]>)typeof(CommandConsole).GetField("pendingCommands", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        var list = queue.ToList();
        queue.Clear();
        return list;
    }
}

/// <summary>
/// Keeps what the program would show in a message box (a box would block a test) and answers its
/// questions with Reply (a dismissed yes/no question when Reply is false).
/// </summary>
internal sealed class RecordingLog : ActionLog
{
    public readonly List<string> Messages = new List<string>();
    public bool Reply;
    public void ShowError(string message) => Messages.Add(message);
    public void ShowNoticeWithTitle(string message, string title) => Messages.Add(message);
    public void ShowNotice(string message) => Messages.Add(message);
    public void ShowMessage(string message, string title = "", AlertLevel level = AlertLevel.INFORMATION) => Messages.Add(message);
    public void ShowReport(string message, bool isError) => Messages.Add(message);
    public bool Confirm(string message, string title) => Reply;
    public bool ConfirmWithLevel(string message, string title, AlertLevel level) => Reply;
    public bool? AskYesNo(string message, string title) => Reply ? true : (bool?)null;
    public void ShowInfo(string message) => Messages.Add(message);
    public void ShowInfoWithTitle(string message, string title) => Messages.Add(message);
    public void ShowWarning(string message) => Messages.Add(message);
    public void ShowException(Exception ex, string message, string title) => Messages.Add(message);
    public void CopyToClipboard(string text, bool showMessage) { }
}

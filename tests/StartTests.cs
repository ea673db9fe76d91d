using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MiteZa.fservices.KeyService;
using MiteZa.code;
using MiteZa.fsettings;
using Xunit;

/// <summary>
/// The start. The brand check refuses a start without its token file, so the
/// tests of the window run the code that comes after that check, as AppBootstrap.Initialize does.
/// </summary>
[Collection("Program state")]
public class StartTests
{
    [Fact]
    public void MainWindowAndPresenterAreBuiltBehindTheBrandCheck()
    {
        Program.StartBehindTheChecks();
        ToolbarCommands.ResetCache();
        IEditorHost host = AppBootstrap.ResourceProvider.GetCache();
        var form = (MainForm)host;
        AppBootstrap.SetMainForm(new MainPresenter(host));
        form.Show();
        Application.DoEvents();

        Assert.True(AppBootstrap.IsStarted);
        Assert.True(form.Visible);
        Assert.NotEmpty(form.Controls.Cast<Control>());
        // No licence: the licence session gates the command registry, so it stays empty.
        Assert.Empty(ToolbarCommands.GetAllCommands());
        form.Close();
    }

    [Fact]
    public void TheSelectAllShortcutPressedInTheViewSelectsTheModels()
    {
        Program.StartBehindTheChecks();
        MainPresenter before = AppBootstrap.GetMainForm();
        ActionCommandBase toolBefore = PrintSession.ActiveTool;
        IEditorHost host = AppBootstrap.ResourceProvider.GetCache();
        var form = (MainForm)host;
        AppBootstrap.SetMainForm(new MainPresenter(host));
        Tetrahedron("keys");
        try
        {
            ToolbarCommands.DeselectAll.ClearSelection(false);
            // The window's start (its load event) puts the special commands, select all among them, where keys reach
            // them, and leaves the support-item selection tool active, in which select all takes supports only.
            form.Show();
            Application.DoEvents();
            PrintSession.ResetActiveTool();
            ((Control)typeof(MainForm).GetField("viewport", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Focus();
            Application.DoEvents();
            var message = new Message();
            typeof(MainForm).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { message, Keys.Control | Keys.A });

            Assert.True(PrintSession.Models.Single(m => m.Name == "keys").GetIsStale());
        }
        finally
        {
            ToolbarCommands.DeselectAll.ClearSelection(false);
            PrintSession.Models.Clear();
            PrintSession.ActiveDocument = new UndoHistory();
            form.Close();
            AppBootstrap.SetMainForm(before);
            PrintSession.ActiveTool = toolBefore;
        }
    }

    /// <summary>A tetrahedron laid on the platform as FinalizeImport lays an import there (an undo step), not selected.</summary>
    private static void Tetrahedron(string name)
    {
        var importer = new ObjImporter(null, null, name);
        importer.SetFileName(name);
        using (var reader = new StreamReader(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("v 0 0 0\nv 5 0 0\nv 0 5 0\nv 0 0 5\nf 1 3 2\nf 1 2 4\nf 2 3 4\nf 1 4 3\n"))))
            importer.ParseObj(reader);
        AppBootstrap.Headless = true;
        importer.OnCompleted();
        importer.FinalizeImport();
        AppBootstrap.Headless = false;
    }

    [Fact]
    public void TheWindowBuildsToolbarsMenusAndShortcutsFromTheRegisteredCommands()
    {
        Program.StartBehindTheChecks();
        FKey key = ToolbarCommands.SaveAs.Key();
        ToolbarDefinition group = RegisterGroup(ToolbarCommands.Save, ToolbarCommands.SaveAs);
        try
        {
            // The user adds a toolbar of their own, save-as with a shortcut.
            InTheWindowWithItsToolbars(settings => settings.ToolBars.Add(new FToolbar("mine") { ShowInToolbar = true, CommandsIds = { ToolbarCommands.SaveAs.Title() }, FShortCuts = { "Control+Shift+F2" } }), form =>
            {
                var panel = ((ToolStripContainer)typeof(MainForm).GetField("toolStripContainer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).TopToolStripPanel;
                var strips = panel.Controls.OfType<ToolStrip>().Where(s => !(s is MenuStrip)).Select(s => s.Items.Cast<ToolStripItem>().Select(b => (string)b.Tag).ToList()).ToList();
                Assert.Contains(strips, t => t.SequenceEqual(new[] { ToolbarCommands.Save.Title(), ToolbarCommands.SaveAs.Title() }));
                Assert.Contains(strips, t => t.SequenceEqual(new[] { ToolbarCommands.SaveAs.Title() }));
                var menu = (ToolStripMenuItem)panel.Controls.OfType<MenuStrip>().Single().Items[0];
                Assert.Equal(Localizer.Localize(group.GetTitle()), menu.Text);
                var items = menu.DropDownItems.OfType<ToolStripMenuItem>().ToList();
                Assert.Equal(new[] { ToolbarCommands.Save.Title(), ToolbarCommands.SaveAs.Title() }, items.Select(i => (string)i.Tag));
                // The user's shortcut is the command's key and the menu shows it.
                Assert.Equal(FKey.Control | FKey.Shift | FKey.F2, ToolbarCommands.SaveAs.Key());
                Assert.Equal(Keys.Control | Keys.Shift | Keys.F2, items[1].ShortcutKeys);
            });
        }
        finally
        {
            ToolbarCommands.SaveAs.SetKey(key);
        }
    }

    [Fact]
    public void ControlZPressedInTheWindowRunsUndoOnly()
    {
        Program.StartBehindTheChecks();
        RegisterGroup(ToolbarCommands.Undo, ToolbarCommands.Redo);
        InTheWindowWithItsToolbars(settings => { }, form =>
        {
            try
            {
                Tetrahedron("undo");
                ((Control)typeof(MainForm).GetField("viewport", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Focus();
                Application.DoEvents();
                typeof(MainForm).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { new Message(), Keys.Control | Keys.Z });

                // The import is undone and not redone.
                Assert.Empty(PrintSession.Models);
                Assert.Equal(1, PrintSession.ActiveDocument.GetRedoCount());
            }
            finally
            {
                // Nothing left to save, so closing the window asks nothing.
                PrintSession.Models.Clear();
                PrintSession.ActiveDocument = new UndoHistory();
            }
        });
    }

    /// <summary>
    /// First setup: the registered group's toolbar with the commands' default shortcuts (and what the test adds) stored,
    /// so the window's start loads them; the window shown for the job, then closed, the settings and commands put back.
    /// </summary>
    private static void InTheWindowWithItsToolbars(Action<FSettings> add, Action<MainForm> job)
    {
        MainPresenter before = AppBootstrap.GetMainForm();
        FSettings settings = PrintSession.GetAppSettings();
        List<FToolbar> toolbars = settings.ToolBars;
        bool setUp = settings.ToolBarIsSetup;
        var form = (MainForm)AppBootstrap.ResourceProvider.GetCache();
        try
        {
            settings.ToolBars = new List<FToolbar>();
            settings.ToolBarIsSetup = false;
            ToolbarCommands.InitializeToolBars(settings);
            add(settings);
            SettingsManager.SaveSettings(settings, string.Empty);
            AppBootstrap.SetMainForm(new MainPresenter(form));
            form.Show();
            Application.DoEvents();
            job(form);
        }
        finally
        {
            form.Close();
            AppBootstrap.SetMainForm(before);
            settings.ToolBars = toolbars;
            settings.ToolBarIsSetup = setUp;
            SettingsManager.SaveSettings(settings, string.Empty);
            PrintSession.SetAppSettings(settings);
            RestoreCommands();
        }
    }

    [Fact]
    public void ARightDragInTheStartViewTurnsTheCamera()
    {
        Program.StartBehindTheChecks();
        MainPresenter before = AppBootstrap.GetMainForm();
        var form = (MainForm)AppBootstrap.ResourceProvider.GetCache();
        AppBootstrap.SetMainForm(new MainPresenter(form));
        try
        {
            form.Show();
            Application.DoEvents();
            Assert.Equal(ViewMode2.Perspective, PrintSession.SupportMode);
            var viewport = (Control)typeof(MainForm).GetField("viewport", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            Vector32 eye = PrintSession.SliceTop;
            // Pressed and moved, as a hand moves: the view takes a move 40 ms after the one before at the earliest.
            // (A release would run the licence-expiry check, which ends the process once an earlier test's import set a deadline.)
            foreach (var (name, x) in new[] { ("OnMouseDown", 100), ("OnMouseMove", 160) })
            {
                System.Threading.Thread.Sleep(50);
                typeof(GlViewport).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(viewport, new object[] { new MouseEventArgs(MouseButtons.Right, 1, x, 100, 0) });
            }

            Assert.NotEqual(eye, PrintSession.SliceTop);
        }
        finally
        {
            form.Close();
            AppBootstrap.SetMainForm(before);
            ToolbarCommands.DefaultView.ResetCamera(null, null);
        }
    }

    [Fact]
    public void StoredToolbarsKeepOnlyRegisteredCommandsAndTheirShortcutsStayPaired()
    {
        Program.StartBehindTheChecks();
        RegisterGroup(ToolbarCommands.Save, ToolbarCommands.SaveAs);
        string file = Path.Combine(Path.GetTempPath(), "a2-toolbars.xml");
        try
        {
            // Set up once and then every toolbar deleted: no defaults come back.
            var settings = new FSettings { ToolBarIsSetup = true };
            ToolbarCommands.InitializeToolBars(settings);
            Assert.Empty(settings.ToolBars);
            // A shortcut list that does not pair with the ids is rebuilt from the commands' keys, unknown ids skipped.
            string save = ToolbarCommands.Save.Title();
            settings.ToolBars.Add(new FToolbar("mine") { CommandsIds = { save, "gone" }, FShortCuts = { "x" } });
            settings.ToolBars.Add(new FToolbar("old") { CommandsIds = { "gone" }, FShortCuts = { "Control+F2" } });
            ToolbarCommands.InitializeToolBars(settings);
            Assert.Equal(new[] { ToolbarCommands.Save.Key().ToDisplayString() }, settings.ToolBars[0].FShortCuts);
            // Loading drops ids no command has, with their shortcuts, and a toolbar left with none.
            settings.ToolBars[0].FShortCuts.Add("Control+F3");
            SettingsManager.SaveSettings(settings, file);
            FToolbar mine = SettingsManager.LoadSettings(file).ToolBars.Single();
            Assert.Equal(new[] { save }, mine.CommandsIds);
            Assert.Equal(new[] { ToolbarCommands.Save.Key().ToDisplayString() }, mine.FShortCuts);
        }
        finally
        {
            File.Delete(file);
            RestoreCommands();
        }
    }

    private static object savedGroups, savedFlat;

    /// <summary>
    /// One group of the commands given as initcommandsLists fills its lists behind its licence check, shown as a tool
    /// strip and a menu; RestoreCommands puts the lists found before back.
    /// </summary>
    private static ToolbarDefinition RegisterGroup(params DocumentBase[] commands)
    {
        savedGroups = GroupsField.GetValue(null);
        savedFlat = FlatField.GetValue(null);
        var group = new ToolbarDefinition(StringPool.GetString(313782801), true, true, false, true);
        group.GetSubItems().AddRange(commands);
        group.GetSubItems().ForEach(c => c.SetPrintable(true));
        Program.RegisterCommands(group.GetSubItems().ToArray());
        GroupsField.SetValue(null, new List<ToolbarDefinition> { group });
        return group;
    }

    private static void RestoreCommands()
    {
        GroupsField.SetValue(null, savedGroups);
        FlatField.SetValue(null, savedFlat);
    }

    private static readonly FieldInfo GroupsField = typeof(ToolbarCommands).GetField("functionsToolbarsLines", BindingFlags.NonPublic | BindingFlags.Static);
    private static readonly FieldInfo FlatField = typeof(ToolbarCommands).GetField("globalFunctionsCommandsCommandsFlat", BindingFlags.NonPublic | BindingFlags.Static);

    [Fact]
    public void BrandCheckRefusesWithoutTokenFileAndEndsWithExitCode1()
    {
        // The program runs on a display of its own, so the refusal's message box is the only window
        // there; it is closed with the keyboard as a user would, and the script writes down the program's exit code
        // (apart from the display wrapper's own).
        string exe = Path.Combine(Path.GetDirectoryName(typeof(StartTests).Assembly.Location), "MiteZa.exe");
        string caption = ResourceStrings.ResourceString216();
        string code = Path.Combine(Path.GetTempPath(), "brand-check-exit-code");
        File.Delete(code);
        string script = "mono '" + exe + "' & pid=$!; for i in $(seq 60); do sleep 1; " +
            "xdotool search --name " + caption + " windowfocus --sync key Return && break; done; wait $pid; echo $? > '" + code + "'";
        var start = new ProcessStartInfo("xvfb-run", "-a sh -c \"" + script + "\"") { UseShellExecute = false };
        using (Process process = Process.Start(start))
        {
            bool exited = process.WaitForExit(120000);
            if (!exited)
                process.Kill();
            Assert.True(exited);
            Assert.Equal("1", File.ReadAllText(code).Trim());
        }
    }
}

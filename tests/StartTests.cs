using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The start (issue: build and start). The brand check refuses a start without its token file, so the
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
        // A tetrahedron laid on the platform as FinalizeImport lays an import there, not selected.
        var importer = new ObjImporter(null, null, "keys");
        importer.SetFileName("keys");
        using (var reader = new StreamReader(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("v 0 0 0\nv 5 0 0\nv 0 5 0\nv 0 0 5\nf 1 3 2\nf 1 2 4\nf 2 3 4\nf 1 4 3\n"))))
            importer.ParseObj(reader);
        AppBootstrap.Headless = true;
        importer.OnCompleted();
        importer.FinalizeImport();
        AppBootstrap.Headless = false;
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

    [Fact]
    public void BrandCheckRefusesWithoutTokenFileAndEndsWithExitCode1()
    {
        // The program runs on a display of its own, so the refusal's message box is the only window
        // there; it is closed with the keyboard as a user would, and the script ends with the exit code.
        string exe = Path.Combine(Path.GetDirectoryName(typeof(StartTests).Assembly.Location), "MiteZa.exe");
        string caption = ResourceStrings.ResourceString216();
        string script = "mono '" + exe + "' & pid=$!; for i in $(seq 60); do sleep 1; " +
            "xdotool search --name " + caption + " windowfocus --sync key Return && break; done; wait $pid";
        var start = new ProcessStartInfo("xvfb-run", "-a sh -c \"" + script + "\"") { UseShellExecute = false };
        using (Process process = Process.Start(start))
        {
            bool exited = process.WaitForExit(120000);
            if (!exited)
                process.Kill();
            Assert.True(exited);
            Assert.Equal(1, process.ExitCode);
        }
    }
}

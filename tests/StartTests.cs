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
    public void BrandCheckRefusesWithoutTokenFileAndEndsWithExitCode1()
    {
        string exe = Path.Combine(Path.GetDirectoryName(typeof(StartTests).Assembly.Location), "MiteZa.exe");
        var start = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false };
        using (Process process = Process.Start(start))
        {
            // The refusal is a message box; it is closed with the keyboard as a user would.
            string caption = ResourceStrings.ResourceString216();
            bool closed = false;
            for (int i = 0; i < 60 && !process.HasExited && !closed; i++)
            {
                System.Threading.Thread.Sleep(1000);
                closed = Xdotool("search --name " + caption + " windowfocus --sync key Return") == 0;
            }
            bool exited = process.WaitForExit(30000);
            if (!exited)
                process.Kill();
            Assert.True(exited);
            Assert.Equal(1, process.ExitCode);
        }
    }

    private static int Xdotool(string args)
    {
        using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
        {
            p.WaitForExit();
            return p.ExitCode;
        }
    }
}

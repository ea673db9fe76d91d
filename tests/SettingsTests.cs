/*
 * Checks the program's settings, machines, profiles, workflows and console setting commands
 * against the live program state. The "Program state" collection keeps these tests from running in
 * parallel with others in that collection. Every test first calls Program.StartBehindTheChecks,
 * directly or through StartWithMachine, changes shared objects such as PrintSession, the main
 * presenter or the logger, and restores them in a finally block. RunHeadless captures console
 * output, AnsweringMessageBoxes closes the message boxes a job ends with, and ShowEditAndAccept
 * drives a settings page through its modal loop on its own UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiteZa;
using MiteZa.code;
using MiteZa.fsettings;
using MiteZa.fsettings.public_objects;
using MiteZa.fsettings.workflow;
using Xunit;

/// <summary>
/// Settings, machines and profiles: saved settings load again with the same values,
/// configuration import/export, machines added from files, and the console's setting commands.
/// </summary>
[Collection("Program state")]
public class SettingsTests
{
    /// <summary>
    /// Every test file goes into one shared folder under the system temp path, and nothing here
    /// deletes it; a name reused in a later run points at the file an earlier run left.
    /// </summary>
    private static string TempFile(string name)
    {
        string dir = Path.Combine(Path.GetTempPath(), "miteza-settings-tests");
        // CreateDirectory does nothing when the folder already exists, so each call may run it.
        Directory.CreateDirectory(dir);
        return Path.Combine(dir, name);
    }

    /// <summary>The command-line start's next step: the current machine and its profiles are picked.</summary>
    private static void StartWithMachine()
    {
        // Nothing more happens here; callers rely on this start having picked a current machine
        // with its print and support profiles.
        Program.StartBehindTheChecks();
    }

    /// <summary>
    /// Runs a job whose end is a message box (the program shows its results and errors in one, headless
    /// too) and closes each box with the keyboard as a user would; returns whether a box was closed.
    /// </summary>
    private static bool AnsweringMessageBoxes(Action run)
    {
        // done stops the closer thread's loop. closed turns true on the first successful key press
        // and stays true.
        bool done = false, closed = false;
        string[] captions = { ResourceStrings.ResourceString216(), ResourceStrings.ResourceString313701234() };
        // A background thread cannot keep the test process alive if the join below is never
        // reached.
        var closer = new System.Threading.Thread(() =>
        {
            while (!done)
            {
                // Polls every 300 ms and tries each known caption on each pass.
                System.Threading.Thread.Sleep(300);
                foreach (string caption in captions)
                {
                    // xdotool searches for a window whose name matches the caption, focuses it,
                    // waits for the focus and presses Return. It exits with 0 only when a window
                    // was found, so a zero exit counts as a closed box.
                    using (var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xdotool", "search --name " + caption + " windowfocus --sync key Return") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
                    {
                        p.WaitForExit();
                        // The OR keeps any earlier success, so one closed box across all passes is
                        // enough for a true result.
                        closed |= p.ExitCode == 0;
                    }
                }
            }
        }) { IsBackground = true };
        closer.Start();
        try
        {
            // run executes on the calling thread; a box it shows has to be closed by the other
            // thread before run can return.
            run();
        }
        finally
        {
            // done is set in finally, so the closer also stops when run throws. Join waits out its
            // current pass, which makes closed final before it is returned.
            done = true;
            closer.Join();
        }
        return closed;
    }

    /// <summary>An object of the given data type with every nested object and list (one item) made.</summary>
    private static object Filled(Type type)
    {
        // The true argument lets a non-public parameterless constructor be used; a type without
        // any parameterless constructor throws here.
        object item = Activator.CreateInstance(type, true);
        // Only settable properties are filled. Strings get an empty string, value types keep their
        // defaults, and arrays and generic types other than List<T> stay as the constructor left
        // them.
        foreach (var property in type.GetProperties().Where(p => p.CanWrite))
        {
            Type t = property.PropertyType;
            if (t == typeof(string))
                property.SetValue(item, string.Empty);
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && t.GetGenericArguments()[0] != typeof(object) && t.GetGenericArguments()[0] != typeof(string))
            {
                // A List<T> whose T is neither object nor string gets a new list holding one
                // filled T. That is why paths such as material[0].slice[0] exist in the JSON
                // machine tests.
                var list = (System.Collections.IList)Activator.CreateInstance(t);
                list.Add(Filled(t.GetGenericArguments()[0]));
                property.SetValue(item, list);
            }
            else if (t.IsClass && t != typeof(object) && !t.IsGenericType && !t.IsArray)
                property.SetValue(item, Filled(t));
        }
        // Nested classes were filled recursively above, so the returned graph has no null object
        // or list along these paths.
        return item;
    }

    /// <summary>
    /// Runs a command in headless mode and returns everything it wrote to Console.Out. The
    /// command's result comes back through the out parameter.
    /// </summary>
    private static string RunHeadless(Func<CommandResult> run, out CommandResult result)
    {
        var output = new StringWriter();
        TextWriter previous = Console.Out;
        // Console.Out is swapped for a StringWriter, and both it and Headless are restored in
        // finally. A throwing command therefore leaves the next test with the real console and
        // interactive mode.
        Console.SetOut(output);
        AppBootstrap.Headless = true;
        try
        {
            result = run();
        }
        finally
        {
            AppBootstrap.Headless = false;
            Console.SetOut(previous);
        }
        // Output is returned only when run completes; an exception from run propagates with the
        // console already restored.
        return output.ToString();
    }

    [Fact]
    public void SavedSettingsLoadAgainWithTheSameValues()
    {
        Program.StartBehindTheChecks();
        FSettings settings = PrintSession.GetAppSettings();
        int minutes = settings.AutoSaveEveryMinutes;
        // A changed minute count and a flipped toolbar flag give the round trip values it has to
        // carry through the file.
        settings.AutoSaveEveryMinutes = 37;
        settings.ToolBarOnLeft = !settings.ToolBarOnLeft;
        Machine machine = settings.Machines2[0];
        string file = TempFile("settings.xml");
        try
        {
            // Save and load both use the temp file, not the program's own settings file.
            SettingsManager.SaveSettings(settings, file);
            FSettings loaded = SettingsManager.LoadSettings(file);

            Assert.Equal(37, loaded.AutoSaveEveryMinutes);
            Assert.Equal(settings.ToolBarOnLeft, loaded.ToolBarOnLeft);
            // Machines are compared by count, then by the first machine's id, name, profile count
            // and first profile name.
            Assert.Equal(settings.Machines2.Count, loaded.Machines2.Count);
            Machine back = loaded.Machines2[0];
            Assert.Equal(machine.Id, back.Id);
            Assert.Equal(machine.Name, back.Name);
            Assert.Equal(machine.printprofiles.Count, back.printprofiles.Count);
            Assert.Equal(machine.printprofiles[0].PName, back.printprofiles[0].PName);
        }
        finally
        {
            // The settings object is shared with later tests, so both changes are undone; negating
            // the flag a second time flips it back.
            settings.AutoSaveEveryMinutes = minutes;
            settings.ToolBarOnLeft = !settings.ToolBarOnLeft;
        }
    }

    [Fact]
    public void ImportingAMissingConfigurationFileFailsAndKeepsTheSettings()
    {
        Program.StartBehindTheChecks();
        FSettings previous = PrintSession.GetAppSettings();
        // The path names a file that this test never creates.
        var import = new OutputPathSettings { Path = TempFile("no-such-config.xml") };

        CommandResult result = default;
        // ImportConfiguration reports the failure in a message box, which the helper closes. shown
        // confirms that a box appeared at all.
        bool shown = AnsweringMessageBoxes(() => result = ToolbarCommands.ImportConfig.ImportConfiguration(import));

        Assert.Equal(CommandResult.Error, result);
        Assert.True(shown);
        // A reference check shows the failed import did not replace the settings object.
        Assert.Same(previous, PrintSession.GetAppSettings());
    }

    [Fact]
    public void AnExportedConfigurationImportsAgainWithTheMainWindowOpenAndPicksOneOfItsMachines()
    {
        StartWithMachine();
        FSettings previous = PrintSession.GetAppSettings();
        Machine previousMachine = PrintSession.GetCurrentMachine();
        IEditorHost host = AppBootstrap.ResourceProvider.GetCache();
        // A main presenter over the cached host is installed and its form is shown, so the import
        // runs with the main window open. DoEvents lets the form finish showing before the
        // commands start.
        AppBootstrap.SetMainForm(new MainPresenter(host));
        var form = (System.Windows.Forms.Form)host;
        form.Show();
        System.Windows.Forms.Application.DoEvents();
        string file = TempFile("config.xml");
        CommandResult exported = default, imported = default;
        try
        {
            // Export and import each end in a message box that is closed for them. Export writes
            // through LicensePathSetting.LicensePath, and import reads the same file through
            // OutputPathSettings.Path.
            AnsweringMessageBoxes(() => exported = ToolbarCommands.ExportConfiguration.ExportToFile(new LicensePathSetting { LicensePath = file }));
            AnsweringMessageBoxes(() => imported = ToolbarCommands.ImportConfig.ImportConfiguration(new OutputPathSettings { Path = file }));

            Assert.Equal(CommandResult.Success, exported);
            Assert.Equal(CommandResult.Success, imported);
            // A successful import installs a new settings object, and the current machine is then
            // one of that object's machines.
            Assert.NotSame(previous, PrintSession.GetAppSettings());
            Assert.Contains(PrintSession.GetCurrentMachine(), PrintSession.GetAppSettings().Machines2);
        }
        finally
        {
            // Restores the old settings, then the old current machine by id, then closes the form.
            PrintSession.SetAppSettings(previous);
            PrintSession.SelectMachine(previousMachine.Id);
            form.Close();
        }
    }

    [Fact]
    public void AMachineExportedToAFileIsAddedAgainUnderANewIdAndAUniqueName()
    {
        Program.StartBehindTheChecks();
        FSettings settings = PrintSession.GetAppSettings();
        Machine machine = settings.Machines2[0];
        string file = TempFile("machine.xml");
        // The export runs before count is read. The import is expected to append one machine to
        // the live list.
        MachineHelpers.ExportMachineToXml(file, machine);
        int count = settings.Machines2.Count;
        try
        {
            MachineHelpers.ImportMachineFile(file, out bool isValid, out string message);

            // The import's message is passed to the assertion, so a failure shows why the file was
            // refused.
            Assert.True(isValid, message);
            Assert.Equal(count + 1, settings.Machines2.Count);
            Machine added = settings.Machines2.Last();
            // The appended copy has a new id and a different name but keeps machine data such as
            // PixelsX.
            Assert.NotEqual(machine.Id, added.Id);
            Assert.NotEqual(machine.Name, added.Name);
            Assert.Equal(machine.PixelsX, added.PixelsX);
        }
        finally
        {
            // Removes only what was appended after count, starting from the end of the list.
            while (settings.Machines2.Count > count)
                settings.Machines2.RemoveAt(settings.Machines2.Count - 1);
        }
    }

    [Fact]
    public void AnExportedMachinesPrintProfilesBelongToTheMachineInTheFile()
    {
        Program.StartBehindTheChecks();
        Machine machine = PrintSession.GetAppSettings().Machines2[0];
        string file = TempFile("profiles-machine.xml");

        MachineHelpers.ExportMachineToXml(file, machine);

        Machine written;
        // The file is read back with a plain XmlSerializer for Machine, which does not go through
        // the program's import code.
        using (FileStream stream = File.OpenRead(file))
            written = (Machine)new System.Xml.Serialization.XmlSerializer(typeof(Machine)).Deserialize(stream);
        // The exported machine gets a new id, and every print profile's PMachineId must carry that
        // new id. This keeps the profiles tied to the machine written in the file.
        Assert.NotEqual(machine.Id, written.Id);
        Assert.All(written.printprofiles, p => Assert.Equal(written.Id, p.PMachineId));
    }

    [Fact]
    public void AMachineFileThatIsNoMachineIsReportedAndNothingIsAdded()
    {
        Program.StartBehindTheChecks();
        FSettings settings = PrintSession.GetAppSettings();
        string file = TempFile("bad-machine.xml");
        // Well-formed XML whose only element is not a machine.
        File.WriteAllText(file, "<Nothing/>");
        int count = settings.Machines2.Count;

        MachineHelpers.ImportMachineFile(file, out bool isValid, out string message);

        Assert.False(isValid);
        Assert.NotEmpty(message);
        // The refused file leaves the machine count unchanged.
        Assert.Equal(count, settings.Machines2.Count);
    }

    [Fact]
    public void TheOnlineMachineLibraryThatCannotBeReachedAnswersWithItsConnectError()
    {
        Program.StartBehindTheChecks();
        var library = new SettingsManager();
        var answers = new List<string>();

        // The progress callback is ignored, and the completion callback records "failed|message".
        // Exactly one completion is expected: a failed one whose message starts with
        // ResourceString220's text.
        library.DownloadMachineList(1, (m, c, t, d) => { }, (failed, result, message) => answers.Add(failed + "|" + message), false);

        Assert.Single(answers);
        Assert.StartsWith("True|" + ResourceStrings.ResourceString220(), answers[0]);
    }

    [Fact]
    public void UpdateMachineFromTheLibraryThatCannotBeReachedKeepsTheMachine()
    {
        StartWithMachine();
        Machine machine = PrintSession.GetCurrentMachine();
        // The update targets the current machine through its id.
        var options = new MachineUpdateSettings { MachineId = machine.Id };

        string output = RunHeadless(() => ToolbarCommands.MachineUpdate.UpdateMachine(options), out CommandResult result);

        // An unreachable library gives Error and the same message as the list download. The
        // machine object stays in the list.
        Assert.Equal(CommandResult.Error, result);
        Assert.Contains(ResourceStrings.ResourceString220(), output);
        Assert.Contains(machine, PrintSession.GetAppSettings().Machines2);
    }

    [Fact]
    public void WorkflowSavedToAFileLoadsWithItsSteps()
    {
        Program.StartBehindTheChecks();
        var workflow = new FWorkFlow();
        // AddDefaultSteps gives the new workflow steps to compare after the round trip.
        WorkflowStorage.AddDefaultSteps(workflow);
        string file = TempFile("workflow.xml");

        // Both storage calls return wrapped results; GetValue unwraps the success flag and the
        // loaded workflow.
        Assert.True(WorkflowStorage.SaveWorkflow(file, workflow).GetValue());
        FWorkFlow loaded = WorkflowStorage.LoadWorkflow(file).GetValue();

        Assert.Equal(workflow.Steps.Count, loaded.Steps.Count);
        // Steps are compared in order by their number of command ids.
        Assert.Equal(workflow.Steps.Select(s => s.CommandsIds.Count), loaded.Steps.Select(s => s.CommandsIds.Count));
    }

    [Fact]
    public void ListMachinesWritesOneLinePerMachine()
    {
        Program.StartBehindTheChecks();
        string output = RunHeadless(() => ToolbarCommands.ListMachines.Execute(), out CommandResult result);

        Assert.Equal(CommandResult.Success, result);
        foreach (Machine machine in PrintSession.GetAppSettings().Machines2)
            Assert.Contains(machine.Id + StringPool.GetString(313760837) + machine.Name, output);
    }

    [Fact]
    public void MachineProfileListsThePrintProfilesOfTheCurrentMachine()
    {
        StartWithMachine();
        string output = RunHeadless(() => ToolbarCommands.MachineProfile.Execute(), out CommandResult result);

        Assert.Equal(CommandResult.Success, result);
        foreach (PrintProfile profile in PrintSession.GetCurrentMachine().printprofiles)
            Assert.Contains(profile.PId + StringPool.GetString(313760837) + profile.PName, output);
    }

    [Fact]
    public void SettingQueryReadsTheNamedSettingOfTheCurrentMachine()
    {
        StartWithMachine();
        // Setting kind Machine with the property name "Name" asks for the current machine's name.
        var query = new SettingItem5 { SettingType = FSettingType.Machine, Name = "Name" };

        string output = RunHeadless(() => ToolbarCommands.SettingQuery.Execute(query), out CommandResult result);

        Assert.Equal(CommandResult.Success, result);
        // The trimmed output must equal the value alone, so nothing but the value may be printed.
        Assert.Equal(PrintSession.GetCurrentMachine().Name, output.Trim());
    }

    [Fact]
    public void SetSettingAndSettingQueryRefuseAnUnknownName()
    {
        StartWithMachine();
        // The same unknown name is used for setting and for querying on print profiles.
        var entry = new SettingEntry2 { SettingType = FSettingType.PrintProfile, Name = "NoSuchSetting", Value = "1" };
        var query = new SettingItem5 { SettingType = FSettingType.PrintProfile, Name = "NoSuchSetting" };

        string output = RunHeadless(() => ToolbarCommands.SetSetting.ApplySetting(entry), out CommandResult set);
        // Both outputs are joined, and one pooled error prefix followed by the name is enough for
        // the check below.
        output += RunHeadless(() => ToolbarCommands.SettingQuery.Execute(query), out CommandResult get);

        Assert.Equal(CommandResult.Error, set);
        Assert.Equal(CommandResult.Error, get);
        Assert.Contains(StringPool.GetString(313596127) + "NoSuchSetting", output);
    }

    [Fact]
    public void SetSettingWithAnArgumentThatIsNoPairIsRefusedBeforeAnythingChanges()
    {
        Program.StartBehindTheChecks();
        // "name" holds no key/value separator, so the command refuses it with InvalidArguments.
        string output = RunHeadless(() => ToolbarCommands.SetSetting.Execute("name"), out CommandResult result);

        Assert.Equal(CommandResult.InvalidArguments, result);
        // The message is a pooled prefix followed by the refused argument itself.
        Assert.Contains(StringPool.GetString(313782692) + "name", output);
    }

    [Fact]
    public void AMachineAndSupportProfileChosenOnTheConsoleAreTheOnesItShowsAndLists()
    {
        StartWithMachine();
        FSettings settings = PrintSession.GetAppSettings();
        Machine first = PrintSession.GetCurrentMachine();
        (Guid printBefore, Guid supportBefore) = (PrintSession.GetCurrentPrintProfile().PId, PrintSession.GetCurrentSupportProfile().SId);
        var second = new Machine(MachineType.DLP, "console-second");
        // Validation and default profiles give the new machine print and support profiles that can
        // be selected below.
        MachineHelpers.ValidateMachine(second);
        MachineHelpers.EnsureDefaultProfiles(second);
        settings.Machines2.Add(second);
        // A machine change reaches the window's open panels, which draw in its 3D view.
        MainPresenter presenter = AppBootstrap.GetMainForm();
        AppBootstrap.SetMainForm(new MainPresenter(AppBootstrap.ResourceProvider.GetCache()));
        try
        {
            // The arguments as the console's "key=value" entries fill them (their separator is pooled).
            string chosen = RunHeadless(() => ToolbarCommands.MachineExport.Run(new MachineIdSetting { MachineId = second.Id }), out CommandResult machineResult);
            // The second machine's last support profile is activated by its id.
            MiteZa.fsettings.SupportProfile support = second.supportprofiles.Last();
            RunHeadless(() => ToolbarCommands.ActivateSupportProfile.ActivateProfile(new SupportProfileSettings { SupportProfileId = support.SId }), out CommandResult supportResult);
            // A random id names no support profile, so this call gives Error and a pooled message.
            string unknown = RunHeadless(() => ToolbarCommands.ActivateSupportProfile.ActivateProfile(new SupportProfileSettings { SupportProfileId = Guid.NewGuid() }), out CommandResult unknownResult);
            // Each of the three report commands writes one line: the current machine, the current
            // print profile and the current support profile. The split below expects exactly these
            // three lines in this order.
            string shown = RunHeadless(() => ToolbarCommands.ShowSelectedItem.Execute(), out _) + RunHeadless(() => ToolbarCommands.Shader.Execute(), out _)
                + RunHeadless(() => ToolbarCommands.SelectionLog.Execute(), out _);
            // Deploy lists the current machine's support profiles, each checked as its SId
            // followed by " (" and its SName.
            string listed = RunHeadless(() => ToolbarCommands.Deploy.Execute(), out CommandResult listResult);

            // Results are checked in call order: machine pick, support activation, unknown id,
            // listing.
            Assert.Equal(new[] { CommandResult.Success, CommandResult.Success, CommandResult.Error, CommandResult.Success }, new[] { machineResult, supportResult, unknownResult, listResult });
            Assert.Contains(second.Id + StringPool.GetString(313760837) + second.Name, chosen);
            Assert.Contains(StringPool.GetString(313601236), unknown);
            PrintProfile profile = PrintSession.GetCurrentPrintProfile();
            Assert.Equal(new[] { second.Id + StringPool.GetString(313760837) + second.Name, profile.PId + StringPool.GetString(313760837) + profile.PName,
                support.SId + StringPool.GetString(313760837) + support.SName }, shown.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            // Choosing the second machine also made one of its print profiles the current one.
            Assert.Contains(second.printprofiles, p => p.PId == profile.PId);
            foreach (MiteZa.fsettings.SupportProfile listedProfile in second.supportprofiles)
                Assert.Contains(listedProfile.SId + " (" + listedProfile.SName, listed);
        }
        finally
        {
            // Cleanup removes the machine, selects the first machine and its earlier print and
            // support profiles by id, then restores the presenter.
            settings.Machines2.Remove(second);
            PrintSession.SelectMachine(first.Id);
            PrintSession.SelectPrintProfile(printBefore);
            PrintSession.SelectSupportProfile(supportBefore);
            AppBootstrap.SetMainForm(presenter);
        }
    }

    [Fact]
    public void SaveSettingsRecordsTheCurrentMachineAndProfileAsLastUsedInTheSavedFile()
    {
        StartWithMachine();
        FSettings settings = PrintSession.GetAppSettings();
        Guid? machine = settings.LastUsedMachine;
        // Cleared so that a value in the saved file can only come from the command.
        settings.LastUsedMachine = null;

        string output = RunHeadless(() => ToolbarCommands.SaveLastUsed.Execute(), out CommandResult result);
        // Restored in memory before the file is read; the file still holds what the command saved.
        settings.LastUsedMachine = machine;
        // The command answers with the file it saved to.
        FSettings saved = SettingsManager.LoadSettings(output.Trim().Substring(StringPool.GetString(313594291).Length));

        // Removing the pooled prefix's length from the trimmed output leaves only the path. The
        // file must hold the current machine id and current print profile id as last used.
        Assert.Equal(CommandResult.Success, result);
        Assert.Equal(PrintSession.GetCurrentMachine().Id, saved.LastUsedMachine);
        Assert.Equal(PrintSession.GetCurrentPrintProfile().PId, saved.LastUsedMachinePrintProfile);
    }

    [Fact]
    public void ListCommandsWritesEachVisibleCommandWithItsParameters()
    {
        Program.StartBehindTheChecks();
        DocumentBase hidden = ToolbarCommands.ListMachines;
        // Registering three commands gives the listing a known set, and ListMachines among them is
        // then hidden.
        Program.RegisterCommands(ToolbarCommands.SetSetting, ToolbarCommands.ListAll, hidden);
        // Titles carry a pooled suffix that the listing leaves out, so it is removed before
        // comparing.
        string suffix = StringPool.GetString(313782613);
        hidden.SetVisible(false);
        string output;
        CommandResult result;
        try
        {
            output = RunHeadless(() => ToolbarCommands.ListAll.Execute(), out result);
        }
        finally
        {
            // Visibility and the command cache are reset even if the listing throws.
            hidden.SetVisible(true);
            ToolbarCommands.ResetCache();
        }

        Assert.Equal(CommandResult.Success, result);
        // A command with parameters is listed as its cleaned title, the separator and
        // SettingEntry2's property description.
        Assert.Contains(ToolbarCommands.SetSetting.Title().Replace(suffix, string.Empty) + StringPool.GetString(313760837) + new SettingEntry2().DescribeProperties(), output);
        // ListAll is followed directly by a newline, with nothing after its title.
        Assert.Contains(ToolbarCommands.ListAll.Title().Replace(suffix, string.Empty) + Environment.NewLine, output);
        // The hidden command's title must not appear anywhere in the output.
        Assert.DoesNotContain(hidden.Title().Replace(suffix, string.Empty), output);
    }

    [Fact]
    public void SetSettingWithATypeNumberNoProfileKindNamesTargetsTheAppSettings()
    {
        StartWithMachine();
        FSettings settings = PrintSession.GetAppSettings();

        // The console's "key=value" arguments are told by a pooled separator, so the entry is given
        // as the arguments would fill it.
        var entry = new SettingEntry2 { SettingType = (FSettingType)3, Name = "AutoSaveEveryMinutes", Value = "5" };

        string output = RunHeadless(() => ToolbarCommands.SetSetting.ApplySetting(entry), out CommandResult result);

        Assert.Equal(CommandResult.Success, result);
        // The value's type is told by its pooled short name, so the value itself is not set under
        // the string placeholders; the command reads back what the app settings hold.
        Assert.Contains("3" + StringPool.GetString(313760837) + "AutoSaveEveryMinutes" + StringPool.GetString(313601050) + settings.AutoSaveEveryMinutes, output);
    }

    [Fact]
    public void AJsonMachineFileBecomesAMachineWithOneProfilePerSliceInProfileUnits()
    {
        Program.StartBehindTheChecks();
        // Filled builds every nested object the loader reads. Only the values checked below are
        // then set.
        var job = (PrintJobInfo)Filled(typeof(PrintJobInfo));
        job.printerinfo.machinename.currentvalue = "json machine";
        job.printerinfo.resolutionx.currentvalue = 1920;
        // The one slice of the one material that Filled created.
        PrintJobSettings slice = job.material[0].slice[0];
        slice.name = "fast";
        slice.print.normalexposuretime.currentvalue = 2.5;
        slice.print.layerheight.currentvalue = 0.05;
        // The "~@#n" sequence and the "$(UVON)" placeholder must come back as a newline and
        // "<UVOn>" in the machine's start G-code.
        job.material[0].slice[0].gcode.startgcode.currentvalue = "G28~@#nM106 $(UVON)";
        string file = TempFile("machine.json");
        // The job is written with System.Text.Json, as a JSON machine file.
        File.WriteAllText(file, System.Text.Json.JsonSerializer.Serialize(job));

        Machine machine = new MachineSettingsLoader().LoadMachine(file, out bool loaded, out string message);

        Assert.True(loaded, message);
        Assert.Equal("json machine", machine.Name);
        Assert.Equal(1920, machine.PixelsX);
        Assert.Equal("G28" + Environment.NewLine + "M106 <UVOn>", machine.GCodeStart);
        // Assert.Single also requires exactly one print profile, one per slice.
        PrintProfile profile = Assert.Single(machine.printprofiles);
        Assert.Equal("fast", profile.PName);
        // Exposure 2.5 becomes 2500, and layer height 0.05 becomes 50 within three decimal places:
        // both values are multiplied by 1000.
        Assert.Equal(2500, profile.ExposureTime);
        Assert.Equal(50f, profile.LayerThickness, 3);
    }

    [Fact]
    public void AJsonMachineFilesTopBuildAreaOffsetBecomesThePlatformsUpperYDeadZone()
    {
        Program.StartBehindTheChecks();
        var job = (PrintJobInfo)Filled(typeof(PrintJobInfo));
        // A right offset of 2 and a top offset of 7 must land as the first platform's X and Y
        // upper dead zones. BuildMachine is called directly, with no file.
        job.printerinfo.buildareaoffsetright.currentvalue = 2;
        job.printerinfo.buildareaoffsettop.currentvalue = 7;

        Machine machine = MachineSettingsLoader.BuildMachine(job);

        Assert.Equal(2f, machine.buildplatforms[0].BpDeadzoneXmax);
        Assert.Equal(7f, machine.buildplatforms[0].BpDeadzoneYmax);
    }

    [Fact]
    public void AMachineFileMarkedAsAnotherFormatInItsFirstLinesIsRefusedWithItsMessage()
    {
        Program.StartBehindTheChecks();
        FSettings settings = PrintSession.GetAppSettings();
        string file = TempFile("other-format.xml");
        // The second line holds a pooled marker string. The import must refuse the file with
        // exactly the matching pooled message and add no machine.
        File.WriteAllText(file, "<?xml version=\"1.0\"?>" + Environment.NewLine + "<x>" + StringPool.GetString(313645763) + "</x>");
        int count = settings.Machines2.Count;

        MachineHelpers.ImportMachineFile(file, out bool isValid, out string message);

        Assert.False(isValid);
        Assert.Equal(StringPool.GetString(313645746), message);
        Assert.Equal(count, settings.Machines2.Count);
    }

    /// <summary>The named control of a settings window, found as ReflectionMapper finds it.</summary>
    private static T Control<T>(object view, string name) => ((Document)view).GetItems().Where(i => i.GetName() == name).OfType<T>().First();

    /// <summary>The controls of a window, nested ones included.</summary>
    private static IEnumerable<System.Windows.Forms.Control> All(object view) => ((System.Windows.Forms.Control)view).Controls.Cast<System.Windows.Forms.Control>().SelectMany(x => new[] { x }.Concat(All(x)));

    /// <summary>
    /// Makes the page and shows it as the program does (a modal window); once it is up, edits its
    /// controls as a user would and presses OK (its Enter key sets the same result). On a UI thread
    /// of its own: Mono keeps the quit that closing a main window posts in its thread's queue, and
    /// that would end the modal loop at once.
    /// </summary>
    private static T ShowEditAndAccept<T>(Func<T> make, Action<T> edit) where T : ControlPanelBase
    {
        // page and error are written on the UI thread and read here only after Join.
        T page = null;
        Exception error = null;
        var thread = new System.Threading.Thread(() =>
        {
            try
            {
                // make runs on the new thread, so the page's window belongs to that thread.
                page = make();
                var form = (System.Windows.Forms.Form)page.baseControl;
                // BeginInvoke queues the edit to run after the Shown handler returns, when the
                // modal loop is already running.
                form.Shown += (o, e) => form.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        edit(page);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    finally
                    {
                        // DialogResult is set in finally, so the modal loop ends even if the edit
                        // throws. The thread can then finish and the error gets reported.
                        form.DialogResult = System.Windows.Forms.DialogResult.OK;
                    }
                }));
                // Update shows the page modally and returns once the DialogResult above closes it.
                page.Update();
            }
            catch (Exception ex)
            {
                error = ex;
            }
        });
        // Windows Forms UI needs a single-threaded apartment thread.
        thread.SetApartmentState(System.Threading.ApartmentState.STA);
        thread.Start();
        // A page that never closes fails the test after 60 seconds instead of blocking it.
        Assert.True(thread.Join(60000));
        if (error != null)
            throw new Exception(error.Message, error);
        return page;
    }

    [Fact]
    public void APrintProfileEditedInItsPageAndAcceptedHoldsTheControlsValues()
    {
        StartWithMachine();
        Machine machine = PrintSession.GetCurrentMachine();
        var profile = new PrintProfile(machine) { PName = "edited", ExposureTime = 3000, ZLiftDistance = 4f };
        int shown = 0;

        ProfileSettingsPage page = ShowEditAndAccept(() => new ProfileSettingsPage(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313602801), true), profile, machine), p =>
        {
            // Read before editing, so it holds the value the page loaded from the profile.
            shown = Control<IntEditor>(p.baseControl, "ExposureTime").GetValue();
            Control<IntEditor>(p.baseControl, "ExposureTime").SetValue(4500);
            Control<NumericInput>(p.baseControl, "ZLiftDistance").SetValue(6.5f);
        });

        // The page loaded 3000 and wrote 4500 and 6.5 back on OK. The name, which was not edited,
        // is unchanged.
        Assert.Equal(3000, shown);
        Assert.True(page.IsLoaded);
        Assert.Equal(4500, profile.ExposureTime);
        Assert.Equal(6.5f, profile.ZLiftDistance);
        Assert.Equal("edited", profile.PName);
    }

    [Fact]
    public void ASupportProfileAcceptedUneditedInItsPageKeepsItsSampleBorderChoices()
    {
        StartWithMachine();
        // A clone keeps the session's current support profile untouched by the page.
        SupportProfile profile = PrintSession.GetCurrentSupportProfile().CloneForMachine(PrintSession.GetCurrentMachine().Id, false, string.Empty);
        var defaults = new SupportProfile();
        // Both sample-border flags are set opposite to a new profile's defaults, so an accept that
        // wrote default values would show up in the asserts.
        profile.CriticalSurfaceSampleBorder = !defaults.CriticalSurfaceSampleBorder;
        profile.NonCriticalSurfaceSampleBorder = !defaults.NonCriticalSurfaceSampleBorder;

        ShowEditAndAccept(() => new SupportSettingsPage(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313602568), true), profile), p => { });

        Assert.Equal(!defaults.CriticalSurfaceSampleBorder, profile.CriticalSurfaceSampleBorder);
        Assert.Equal(!defaults.NonCriticalSurfaceSampleBorder, profile.NonCriticalSurfaceSampleBorder);
    }

    [Fact]
    public void ASupportProfileEditedInItsPageAndAcceptedHoldsTheControlsValues()
    {
        StartWithMachine();
        SupportProfile profile = PrintSession.GetCurrentSupportProfile().CloneForMachine(PrintSession.GetCurrentMachine().Id, false, string.Empty);
        // The flag is saved so the edit can invert it and the assert can compare.
        bool zMinima = profile.ZMinima;

        SupportSettingsPage page = ShowEditAndAccept(() => new SupportSettingsPage(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313602568), true), profile), p =>
        {
            Control<NumericInput>(p.baseControl, "CriticalSurfaceDensity").SetValue(2.5f);
            Control<IPreviewItem>(p.baseControl, "ZMinima").SetIsSelected(!zMinima);
        });

        // Changing controls marks the page as modified, and both values reach the profile.
        Assert.True(page.IsModified);
        Assert.Equal(2.5f, profile.CriticalSurfaceDensity);
        Assert.Equal(!zMinima, profile.ZMinima);
    }

    [Fact]
    public void ASupportProfilesPictureLoadedFromAFileThatIsNoImageLeavesThePictureAsItWas()
    {
        StartWithMachine();
        SupportProfile profile = PrintSession.GetCurrentSupportProfile().CloneForMachine(PrintSession.GetCurrentMachine().Id, false, string.Empty);
        // The array reference is kept to check that the failed load assigns no new picture.
        byte[] picture = profile.SImage;
        string file = TempFile("no-image.png");
        // Text content under a .png name.
        File.WriteAllText(file, "no image");
        var page = new SupportSettingsPage(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313602568), true), profile);
        IAppServices services = AppBootstrap.ResourceProvider;
        // The services are swapped for a PickedFiles instance built with that file and restored in
        // finally, so later tests get the original provider.
        AppBootstrap.ResourceProvider = new ImportExportTests.PickedFiles(file);
        try
        {
            // The handler of the page's picture button, as a click on it runs it.
            typeof(SupportSettingsPage).GetMethod("OnLoadImageClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(page, new object[] { null, EventArgs.Empty });
        }
        finally
        {
            AppBootstrap.ResourceProvider = services;
        }

        // A reference check: the profile still holds the very same byte array.
        Assert.Same(picture, profile.SImage);
    }

    [Fact]
    public void AMachineEditedInItsPanelAndAppliedHoldsTheControlsValues()
    {
        StartWithMachine();
        // A cloned machine keeps the current machine untouched by the panel's edits.
        Machine machine = MachineHelpers.CloneMachine(PrintSession.GetCurrentMachine());
        var panel = new MachineSettingsPanel(machine);
        try
        {
            // As the configuration window shows it, then applies it.
            panel.Activate();
            panel.Deactivate();
            // Before editing, the control shows the machine's own PixelsX.
            Assert.Equal(machine.PixelsX, Control<IntEditor>(panel.GetHandle(), "PixelsX").GetValue());
            Control<IntEditor>(panel.GetHandle(), "PixelsX").SetValue(3840);
            Control<NumericInput>(panel.GetHandle(), "SizeX").SetValue(123.5f);
            panel.CanActivate();
        }
        finally
        {
            // Reset runs even if a lookup or assert above throws.
            panel.Reset();
        }

        Assert.Equal(3840, machine.PixelsX);
        Assert.Equal(123.5f, machine.SizeX);
    }

    [Fact]
    public void ANewBuildPlatformEditedAndAcceptedJoinsTheMachineWithTheControlsValues()
    {
        StartWithMachine();
        Machine machine = MachineHelpers.CloneMachine(PrintSession.GetCurrentMachine());
        // The new platform is not yet in the list; the count is read after creating it, and
        // accepting adds exactly one.
        BuildPlatform platform = MachineHelpers.CreateDefaultBuildPlatform(machine);
        int count = machine.buildplatforms.Count;

        ShowEditAndAccept(() => new BuildPlatformEditor(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313602588), true), platform, machine, true), p =>
        {
            // These controls are found by pooled names.
            Control<TextBox2>(p.baseControl, StringPool.GetString(313729630)).SetText("plate");
            Control<NumericInput>(p.baseControl, StringPool.GetString(313599243)).SetValue(7f);
        });

        Assert.Equal(count + 1, machine.buildplatforms.Count);
        Assert.Same(platform, machine.buildplatforms.Last());
        Assert.Equal("plate", platform.BpName);
        Assert.Equal(7f, platform.BpDeadzoneXmin);
    }

    [Fact]
    public void GCodeTemplatesEditedInTheirPageAndAcceptedAreTheMachines()
    {
        StartWithMachine();
        Machine machine = MachineHelpers.CloneMachine(PrintSession.GetCurrentMachine());
        // Distinct texts let the two script editors be found by what they show.
        machine.GCodeStart = "start";
        machine.GCodeEnd = "end";
        ShowEditAndAccept(() => new GCodeExportPage(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313602874), true), machine), p =>
        {
            List<ScriptEditor> editors = All(p.baseControl).OfType<ScriptEditor>().ToList();
            // Given with "\n", the start text is stored with Environment.NewLine, as the assert
            // below shows.
            editors.First(e => e.GetText() == "start").SetText("G28\nG1 Z<ZPos>");
            editors.First(e => e.GetText() == "end").SetText("M18");
        });

        Assert.Equal("G28" + Environment.NewLine + "G1 Z<ZPos>", machine.GCodeStart);
        Assert.Equal("M18", machine.GCodeEnd);
    }

    [Fact]
    public void TheFirstRunLanguageDialogSavesTheChosenLanguageAndAsksNoMore()
    {
        Program.StartBehindTheChecks();
        FSettings settings = PrintSession.GetAppSettings();
        FCulture culture = settings.fculture;
        // False marks the first-run language choice as not yet made.
        settings.ShownLanguageSelectionFirstTime = false;
        try
        {
            // The dialog AppBootstrap.ShowLanguageSelectionIfNeeded shows on a first interactive start.
            ShowEditAndAccept(() => new LanguageDialog(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313755289), true)), p =>
            {
                // Picks German and the second entry of the page's image list.
                All(p.baseControl).OfType<EnumSelector<FCulture>>().Single().SetValue(FCulture.de_DE);
                All(p.baseControl).OfType<ISelectableList<ImageListItem>>().Single().SetSelectedIndex(1);
            });

            Assert.Equal(FCulture.de_DE, PrintSession.GetAppSettings().fculture);
            Assert.True(PrintSession.GetAppSettings().ShownLanguageSelectionFirstTime);
        }
        finally
        {
            settings.fculture = culture;
            settings.ShownLanguageSelectionFirstTime = true;
            // The restored values are saved again.
            SettingsManager.SaveSettings(settings, string.Empty);
        }
    }

    [Fact]
    public void AHeadlessFirstRunTakesEnglishWithoutAskingAndAsksNoMore()
    {
        Program.StartBehindTheChecks();
        FSettings settings = PrintSession.GetAppSettings();
        FCulture culture = settings.fculture;
        // German is set so that the switch to English is visible.
        settings.fculture = FCulture.de_DE;
        settings.ShownLanguageSelectionFirstTime = false;
        try
        {
            // Headless mode means no dialog is shown; the start must choose English on its own.
            RunHeadless(() => { AppBootstrap.ShowLanguageSelectionIfNeeded(); return CommandResult.Success; }, out _);

            // The same settings object is kept; only its culture and first-run flag change.
            Assert.Same(settings, PrintSession.GetAppSettings());
            Assert.Equal(FCulture.en_GB, settings.fculture);
            Assert.True(settings.ShownLanguageSelectionFirstTime);
        }
        finally
        {
            settings.fculture = culture;
            settings.ShownLanguageSelectionFirstTime = true;
            SettingsManager.SaveSettings(settings, string.Empty);
            // Reapplies the restored culture to the running program.
            AppBootstrap.ApplyCulture();
        }
    }

    [Fact]
    public void PickingAPrintProfileInTheProfilePanelMakesItTheCurrentOne()
    {
        StartWithMachine();
        Machine machine = PrintSession.GetCurrentMachine();
        PrintProfile previous = PrintSession.GetCurrentPrintProfile();
        // A clone named "other" is added to the current machine so the picker has a second choice.
        PrintProfile other = previous.CloneForMachine(machine, machine, false, string.Empty);
        other.PName = "other";
        machine.printprofiles.Add(other);
        Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313608475), true);
        var panel = new ProfileSelectionPanel(document);
        try
        {
            // The first profile list is the print profiles', the second the materials'.
            ISelectableList<PrintProfile> picker = All(document).OfType<ISelectableList<PrintProfile>>().First();
            Assert.Contains(other, picker.FObjects);
            // Selecting by index in the picker's own list makes that profile current.
            picker.SetSelectedIndex(picker.FObjects.IndexOf(other));

            Assert.Same(other, PrintSession.GetCurrentPrintProfile());
        }
        finally
        {
            // The panel is unsubscribed from the message bus by its instance id, so it stops
            // reacting in later tests.
            MessageBus.GetInstance().UnsubscribeByToken(panel.GetInstanceId());
            machine.printprofiles.Remove(other);
            PrintSession.SelectPrintProfile(previous.PId);
        }
    }

    [Fact]
    public void ALightMaskEditedCellByCellAndAcceptedIsTheMachinesWithItsMaskImage()
    {
        StartWithMachine();
        Machine machine = MachineHelpers.CloneMachine(PrintSession.GetCurrentMachine());
        string separator = StringPool.GetString(313754504);
        machine.LightMaskPointsX = 2;
        machine.LightMaskPointsY = 2;
        machine.LightMaskValuesBytes = string.Join(separator, "10", "20", "30", "40");

        ShowEditAndAccept(() => new LightMaskPanel(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313602893), true), machine), p =>
            Control<IntEditor>(p.baseControl, "1" + StringPool.GetString(313758032) + "1").SetValue(99));

        Assert.Equal(string.Join(separator, "10", "20", "30", "99") + separator, machine.LightMaskValuesBytes);
        Assert.True(File.Exists(machine.LightMaskCustomPath));
        File.Delete(machine.LightMaskCustomPath);
    }

    [Fact]
    public void ExposureCalibrationGivesTheExposureTimeOfTheWorkingCurveForTheLayerThickness()
    {
        StartWithMachine();
        var profile = new PrintProfile(PrintSession.GetCurrentMachine());

        // As the print profile page opens it, starting from a layer thickness of 50; the user enters
        // the resin's critical dose and penetration depth (machine intensity 100, no correction).
        ExposureCalibrationPanel panel = ShowEditAndAccept(() => new ExposureCalibrationPanel(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313599687), true), profile, 50f), p =>
        {
            Control<NumericInput>(p.baseControl, StringPool.GetString(313746483)).SetValue(100f);
            Control<NumericInput>(p.baseControl, StringPool.GetString(313746539)).SetValue(230f);
            Control<NumericInput>(p.baseControl, StringPool.GetString(313746455)).SetValue(80f);
        });

        Assert.Equal(50f, panel.ExposureDose);
        Assert.Equal(1000.0 * Math.Exp(50.0 / 80.0) * (230 * 0.0001 * 80 / 100), panel.ExposureEnergy, 2);
    }

    /// <summary>A tetrahedron model 4 mm wide, put on the platform.</summary>
    private static MiteZa.objects.StlModel Tetrahedron()
    {
        // Four corners, one at the origin and three at 4 on each axis; the four triangles close
        // the tetrahedron.
        Vector32 a = new Vector32(0f, 0f, 0f), b = new Vector32(4f, 0f, 0f), c = new Vector32(0f, 4f, 0f), d = new Vector32(0f, 0f, 4f);
        var model = new MiteZa.objects.StlModel("tetra", new ConnectedMesh(SkiaSharp.SKColors.Gray, new List<Triangle2> { new Triangle2(a, c, b), new Triangle2(a, b, d), new Triangle2(a, d, c), new Triangle2(b, c, d) }));
        model.UpdateBounds();
        // Added to the session's models; callers remove it in their finally block.
        PrintSession.Models.Add(model);
        return model;
    }

    /// <summary>The machine list page of the configuration window, built as the window shows it.</summary>
    private static MachineListView MachineList(params Machine[] selected)
    {
        // Activate and Deactivate build the page as the configuration window does.
        var page = new MachineListView();
        page.Activate();
        page.Deactivate();
        var list = All(page.GetHandle()).OfType<System.Windows.Forms.ListView>().Single();
        // A list selects only once its window exists.
        Assert.NotEqual(IntPtr.Zero, list.Handle);
        foreach (System.Windows.Forms.ListViewItem item in list.Items)
            item.Selected = selected.Contains(item.Tag);
        return page;
    }

    [Fact]
    public void DownloadMachineFromTheLibraryThatCannotBeReachedAddsNoMachine()
    {
        StartWithMachine();
        int count = PrintSession.GetAppSettings().Machines2.Count;
        CommandResult result = default;
        string output = null;

        // Run on a pool task so that a hanging download is limited by the wait below. The type id
        // is random.
        var run = System.Threading.Tasks.Task.Run(() => output = RunHeadless(() => ToolbarCommands.LoadMachine.LoadMachine(new TypeIdHolder { TypeId = Guid.NewGuid() }), out result));

        Assert.True(run.Wait(60000));
        Assert.Equal(CommandResult.Error, result);
        Assert.Contains(ResourceStrings.ResourceString220(), output);
        // The failed download leaves the machine count unchanged.
        Assert.Equal(count, PrintSession.GetAppSettings().Machines2.Count);
    }

    [Fact]
    public void PartReportAndObjectReportWriteEachModelsIdNameAndBox()
    {
        StartWithMachine();
        MiteZa.objects.StlModel model = Tetrahedron();
        try
        {
            string parts = RunHeadless(() => ToolbarCommands.PartReport.Execute(), out CommandResult partResult);
            // PartOnly is on, and the tetrahedron is the only selected object.
            var option = new PartOnlyOption { PartOnly = true };
            option.selectedObjects.Add(model);
            string boxes = RunHeadless(() => ToolbarCommands.ObjectReport.ExecuteForObjects(option), out CommandResult boxResult);

            Assert.Equal(CommandResult.Success, partResult);
            // Each part line holds the id, a pooled separator, the name and that separator again.
            Assert.Contains(model.Id + StringPool.GetString(313765082) + model.Name + StringPool.GetString(313765082), parts);
            Assert.Equal(CommandResult.Success, boxResult);
            // The trimmed output must be exactly the model's bounding box text.
            Assert.Equal(model.GetBoundingBox().ToString(), boxes.Trim());
        }
        finally
        {
            PrintSession.Models.Remove(model);
        }
    }

    [Fact]
    public void ObjectReportRefusesAnUnknownPartIdBeforeAnyOutput()
    {
        StartWithMachine();
        var option = new PartOnlyOption { PartId = Guid.NewGuid() };

        // ValidateFilters decides first. For the unknown part id it returns false, so ObjectReport
        // never runs and the result is InvalidArguments.
        string output = RunHeadless(() => option.ValidateFilters(new string[0]) ? ToolbarCommands.ObjectReport.ExecuteForObjects(option) : CommandResult.InvalidArguments, out CommandResult result);

        Assert.Equal(CommandResult.InvalidArguments, result);
        // The only output is the pooled message formatted with the refused id.
        Assert.Equal(string.Format(StringPool.GetString(313782867), option.PartId), output.Trim());
    }

    [Fact]
    public void MachineSwitchRemovesTheCurrentMachineAndSelectsTheFirstLeft()
    {
        StartWithMachine();
        FSettings settings = PrintSession.GetAppSettings();
        Machine first = settings.Machines2[0];
        // A clone is added and made current, so the switch below removes the current machine.
        Machine removed = MachineHelpers.CloneMachine(first);
        settings.Machines2.Add(removed);
        MainPresenter presenter = AppBootstrap.GetMainForm();
        AppBootstrap.SetMainForm(new MainPresenter(AppBootstrap.ResourceProvider.GetCache()));
        try
        {
            PrintSession.SelectMachine(removed.Id);

            string output = RunHeadless(() => ToolbarCommands.MachineSwitch.SwitchMachine(new MachineIdSetting { MachineId = removed.Id }), out CommandResult result);

            Assert.Equal(CommandResult.Success, result);
            Assert.DoesNotContain(removed, settings.Machines2);
            // The first machine, which is the first left in the list, becomes current. The output
            // names it after a pooled prefix.
            Assert.Same(first, PrintSession.GetCurrentMachine());
            Assert.Contains(StringPool.GetString(313650832) + first.Id, output);
        }
        finally
        {
            settings.Machines2.Remove(removed);
            PrintSession.SelectMachine(first.Id);
            AppBootstrap.SetMainForm(presenter);
        }
    }

    [Fact]
    public void MachineSwitchRefusesAnUnknownMachineAndKeepsTheList()
    {
        StartWithMachine();
        int count = PrintSession.GetAppSettings().Machines2.Count;

        // Called without a machine id, the switch has no machine to remove.
        string output = RunHeadless(() => ToolbarCommands.MachineSwitch.Execute(), out CommandResult result);

        Assert.Equal(CommandResult.Error, result);
        // The trimmed output must be that one pooled message.
        Assert.Equal(StringPool.GetString(313651007), output.Trim());
        Assert.Equal(count, PrintSession.GetAppSettings().Machines2.Count);
    }

    [Fact]
    public void RemovingTheCurrentMachineInTheMachineListSelectsAnotherAndTheLastOneIsRefused()
    {
        StartWithMachine();
        FSettings settings = PrintSession.GetAppSettings();
        Machine first = PrintSession.GetCurrentMachine();
        Machine second = MachineHelpers.CloneMachine(first);
        settings.Machines2.Add(second);
        // The clone is made current, so deleting it forces another selection.
        PrintSession.SelectMachine(second.Id);
        ActionLog logger = AppBootstrap.GetLogger();
        // A RecordingLog with Reply set replaces the logger; its Messages list collects what the
        // page reports.
        var log = new RecordingLog { Reply = true };
        AppBootstrap.SetLogger(log);
        try
        {
            MachineListView page = MachineList(second);
            // OnDelete is the page's private delete handler, invoked as its button would invoke
            // it, with the clone selected.
            page.GetType().GetMethod("OnDelete", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(page, new object[] { null, EventArgs.Empty });

            Assert.DoesNotContain(second, settings.Machines2);
            Assert.NotSame(second, PrintSession.GetCurrentMachine());
            // Deleting one of several machines reports nothing.
            Assert.Empty(log.Messages);

            // Removing every machine is refused with a message.
            int count = settings.Machines2.Count;
            // With every machine selected, the delete must keep them all and log exactly
            // ResourceText059.
            page = MachineList(settings.Machines2.ToArray());
            page.GetType().GetMethod("OnDelete", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(page, new object[] { null, EventArgs.Empty });
            Assert.Equal(count, settings.Machines2.Count);
            Assert.Equal(new[] { ResourceStrings.ResourceText059() }, log.Messages);
        }
        finally
        {
            AppBootstrap.SetLogger(logger);
            settings.Machines2.Remove(second);
            PrintSession.SelectMachine(first.Id);
        }
    }

    [Fact]
    public void TheMachineListShownAgainHoldsOneThumbnailPerMachine()
    {
        StartWithMachine();
        // Built with no machine selected.
        MachineListView page = MachineList();
        // The page reloads its list each time it is shown again.
        page.Deactivate();
        var list = All(page.GetHandle()).OfType<System.Windows.Forms.ListView>().Single();
        // Each listed machine has one image in the large image list, even after the page reloads.
        Assert.Equal(list.Items.Count, list.LargeImageList.Images.Count);
    }

    [Fact]
    public void AnOutdatedMachineUpdatedFromTheLibraryWithMergeKeepsItsNameAndAddsItsOwnProfilesToTheNewOnes()
    {
        StartWithMachine();
        FSettings settings = PrintSession.GetAppSettings();
        Machine first = PrintSession.GetCurrentMachine();
        Machine local = MachineHelpers.CloneMachine(first);
        local.Name = "local";
        // Set in the past, while the remote entry below is updated now, so the local machine
        // counts as outdated.
        local.LastUpdated = new DateTime(2020, 1, 1);
        local.printprofiles[0].PName = "mine";
        // The downloaded copy differs only in its first print profile's name: "library" instead of
        // "mine".
        Machine downloaded = MachineHelpers.CloneMachine(local);
        downloaded.printprofiles[0].PName = "library";
        settings.Machines2.Add(local);
        (bool loaded, List<FMachineListDto> remote) = (PrintSession.IsVersionListLoaded, PrintSession.RemoteMachines);
        // The version list is marked loaded and holds one entry for the local machine's TypeId.
        // Both values are restored in finally.
        PrintSession.IsVersionListLoaded = true;
        PrintSession.RemoteMachines = new List<FMachineListDto> { new FMachineListDto { TypeId = local.TypeId, LastUpdate = DateTime.Now, LastUpdateComment = "new" } };
        try
        {
            // The options as the merge dialog leaves them, then the download's completion.
            MachineListView page = MachineList(local);
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            // Private option fields are set as the merge dialog leaves them: merge print profiles,
            // take new support profiles.
            page.GetType().GetField("printProfileOption", flags).SetValue(page, MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions.Merge);
            page.GetType().GetField("supportProfileOption", flags).SetValue(page, MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions.TakeNew);
            // The download completion handler is called directly with false, the downloaded
            // machine and null.
            page.GetType().GetMethod("OnMachineDownloaded", flags).Invoke(page, new object[] { false, downloaded, null });

            // The local object is replaced, and the result keeps the name "local". Its print
            // profiles are the merge of "library" and "mine", and its support profiles are the
            // downloaded set.
            Assert.DoesNotContain(local, settings.Machines2);
            Machine updated = settings.Machines2.Single(m => m.Name == "local");
            Assert.Equal(new[] { "library", "mine" }, updated.printprofiles.Select(p => p.PName).OrderBy(n => n));
            Assert.Equal(downloaded.supportprofiles.Count, updated.supportprofiles.Count);
        }
        finally
        {
            (PrintSession.IsVersionListLoaded, PrintSession.RemoteMachines) = (loaded, remote);
            // Removes every machine named "local", which includes the updated one.
            settings.Machines2.RemoveAll(m => m.Name == "local");
            PrintSession.SelectMachine(first.Id);
        }
    }

    [Fact]
    public void ResetConfigurationWritesDefaultSettingsAsksTheLanguageAndKeepsTheMachines()
    {
        StartWithMachine();
        FSettings previous = PrintSession.GetAppSettings();
        // SettingsPath is private and static, so it is invoked by reflection. The file is copied
        // first so the finally block can put it back.
        string path = (string)typeof(SettingsManager).GetMethod("SettingsPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
        string copy = TempFile("settings-before-reset.xml");
        File.Copy(path, copy, true);
        // 37 is set so that the fresh default read after the reset can be told apart.
        previous.AutoSaveEveryMinutes = 37;
        bool asked = false;
        FSettings reset;
        ActionLog logger = AppBootstrap.GetLogger();
        // A recording logger whose Reply is true replaces the logger for the reset's questions.
        AppBootstrap.SetLogger(new RecordingLog { Reply = true });
        MainPresenter presenter = AppBootstrap.GetMainForm();
        AppBootstrap.SetMainForm(new MainPresenter(AppBootstrap.ResourceProvider.GetCache()));
        try
        {
            // The command's two questions (reset? keep the machines?) are answered yes, the language
            // dialog once up.
            Program.AnswerDialogs(() => ToolbarCommands.ResetConfiguration.RaiseChanged(), dialog =>
            {
                // Records that the language dialog came up.
                asked = true;
                // The user keeps the language and picks the package list's second entry.
                All(dialog).OfType<ISelectableList<ImageListItem>>().Single().SetSelectedIndex(1);
                return false;
            });
            // Read before the finally block reinstalls the old settings.
            reset = PrintSession.GetAppSettings();
        }
        finally
        {
            AppBootstrap.SetLogger(logger);
            AppBootstrap.SetMainForm(presenter);
            // The settings file is restored first, then the old object is reinstalled, and its
            // minute count is read from that file to undo the 37.
            File.Copy(copy, path, true);
            PrintSession.SetAppSettings(previous);
            previous.AutoSaveEveryMinutes = SettingsManager.LoadSettings(path).AutoSaveEveryMinutes;
        }

        Assert.True(asked);
        Assert.NotSame(previous, reset);
        // The reset settings hold a new FSettings object's default for AutoSaveEveryMinutes.
        Assert.Equal(new FSettings().AutoSaveEveryMinutes, reset.AutoSaveEveryMinutes);
        // Every earlier machine is still present, and in the same order.
        Assert.Equal(previous.Machines2, reset.Machines2.Where(m => previous.Machines2.Contains(m)));
    }

    [Fact]
    public void TheGreyLevelFilterOfASliceMapsEachLitPixelThroughTheProfilesTableAndLeavesBlackBlack()
    {
        StartWithMachine();
        var profile = new PrintProfile(PrintSession.GetCurrentMachine())
        {
            NonLinearGrayScaleFilterActive = true,
            NonLinearGrayScaleFilter = string.Join(" ", Enumerable.Range(0, 256).Select(i => 10 + i / 2)),
        };
        // A black pixel at each end, full white, and a middle grey.
        byte[] layer = { 0, 255, 100, 0 };

        // As SliceJob2.CreateLayerFilters adds it for a profile with the filter on.
        new GrayscaleCalibration(profile, PrintSession.GetCurrentMachine()).WriteBytes(layer, layer.Length);

        // 255 maps to 10 + 127 = 137 and 100 maps to 10 + 50 = 60. Both 0 values stay 0 even
        // though table entry 0 is 10.
        Assert.Equal(new byte[] { 0, 137, 60, 0 }, layer);
    }

    [Fact]
    public void AGreyLevelTableWithoutExactly256ValuesTurnsTheFilterOff()
    {
        StartWithMachine();
        var profile = new PrintProfile(PrintSession.GetCurrentMachine())
        {
            NonLinearGrayScaleFilterActive = true,
            NonLinearGrayScaleFilter = string.Join(" ", Enumerable.Range(0, 255).Select(i => i / 2)),
        };
        byte[] layer = { 0, 255, 100 };

        var filter = new GrayscaleCalibration(profile, PrintSession.GetCurrentMachine());
        filter.WriteBytes(layer, layer.Length);

        // filterActive turns false, and every byte keeps its value.
        Assert.False(filter.filterActive);
        Assert.Equal(new byte[] { 0, 255, 100 }, layer);
    }

    [Fact]
    public void AWorkflowAndAStepAddedInTheWorkflowPageAreTheSettingsAfterOK()
    {
        StartWithMachine();
        FSettings settings = PrintSession.GetAppSettings();
        // The original list reference is kept, and the finally block assigns it back.
        List<FWorkFlow> before = settings.WorkFlows;
        // The two name dialogs are answered in order: first the workflow's name, then the step's.
        var names = new Queue<string>(new[] { "wf", "step" });
        try
        {
            // The page as the configuration window shows it; each name dialog its buttons open is
            // answered once up, and OK applies the page.
            Program.AnswerDialogs(() =>
            {
                var page = new WorkflowEditor();
                page.Activate();
                page.Deactivate();
                var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                // AddWorkflow and AddStep are private button handlers invoked directly. Each opens
                // a name dialog.
                page.GetType().GetMethod("AddWorkflow", flags).Invoke(page, new object[] { null, EventArgs.Empty });
                page.GetType().GetMethod("AddStep", flags).Invoke(page, new object[] { null, EventArgs.Empty });
                // CanActivate stands for the page's OK.
                page.CanActivate();
            }, dialog =>
            {
                // Each name dialog holds a single TextBox2, which gets the next queued name.
                All(dialog).OfType<TextBox2>().Single().SetText(names.Dequeue());
                // Returns true after the first name and false after the second.
                return names.Count > 0;
            });
            FWorkFlow added = settings.WorkFlows.Single(w => w.Name == "wf");
            // A new workflow starts with the default steps; the added one follows them.
            Assert.Equal(new FWorkFlow("defaults", true).Steps.Count + 1, added.Steps.Count);
            Assert.Equal("step", added.Steps.Last().Name);
            // Exactly one workflow was added to the settings.
            Assert.Equal(before.Count + 1, settings.WorkFlows.Count);
        }
        finally
        {
            settings.WorkFlows = before;
        }
    }

    [Fact]
    public void ApplyingAWorkflowShowsItsStepsWithTheFirstSelected()
    {
        StartWithMachine();
        FSettings settings = PrintSession.GetAppSettings();
        List<FWorkFlow> before = settings.WorkFlows;
        var workflow = new FWorkFlow("wf", true);
        // The settings hold only this workflow, which is created with default steps.
        settings.WorkFlows = new List<FWorkFlow> { workflow };
        MainPresenter presenter = AppBootstrap.GetMainForm();
        AppBootstrap.SetMainForm(new MainPresenter(AppBootstrap.ResourceProvider.GetCache()));
        try
        {
            // As the workflow menu's button applies it.
            PrintSession.SetWorkflow(workflow);

            // The sidebar's steps group is the ItemGroupControl whose kind is the pooled key.
            var steps = AppBootstrap.GetMainForm().Sidebar.Overlays().OfType<ItemGroupControl>().Single(g => g.GetKind() == StringPool.GetString(313616200));
            // The group's private items field holds one toggle button per step.
            var buttons = (List<ToggleButton>)typeof(ItemGroupControl).GetField("items", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(steps);
            Assert.Equal(workflow.Steps.Select(s => s.Name), buttons.Select(b => b.Caption));
            // Only the first button is checked, and the first step is the session's current step.
            Assert.Equal(new[] { true }.Concat(Enumerable.Repeat(false, buttons.Count - 1)), buttons.Select(b => b.IsChecked()));
            Assert.Same(workflow.Steps[0], PrintSession.CurrentStep);
            // The steps' frame is drawn from the texture that the group's refresh paints first.
            steps.ResetState();
            // After ResetState, the private texture field holds the painted texture.
            Assert.NotNull(typeof(ItemGroupControl).GetField("texture", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(steps));
        }
        finally
        {
            // Clears the active workflow, then restores the list and the presenter.
            PrintSession.SetWorkflow(null);
            settings.WorkFlows = before;
            AppBootstrap.SetMainForm(presenter);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FTreeListObjects;
using MiteZa.code;
using MiteZa.fsettings;
using Xunit;

/// <summary>
/// The configuration window: its pages built from the settings' attributes, a value
/// changed on a page and accepted, and the toolbar editor.
/// </summary>
[Collection("Program state")]
public class ConfigurationWindowTests
{
    /// <summary>The controls of a window, nested ones included.</summary>
    private static IEnumerable<Control> All(Control view) => view.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

    /// <summary>The tree's node of the given key (three levels, as the window walks them).</summary>
    private static FTreeItem Node(TreeControl tree, string key) =>
        tree.Items.Concat(tree.Items.SelectMany(n => n.FChildren)).Concat(tree.Items.SelectMany(n => n.FChildren).SelectMany(n => n.FChildren)).First(n => n.FKey == key);

    /// <summary>
    /// Opens the configuration window as its command does, and accepts it after the edit.
    /// </summary>
    private static List<string> OpenEditAndAccept(Action<Form, TreeControl> edit) =>
        ShowEditAndAccept(() => ToolbarCommands.Configuration.RaiseChanged(), form => edit(form, All(form).OfType<TreeControl>().First()));

    /// <summary>
    /// Runs what opens a settings window (a modal window, on a UI thread of its own); once it is up,
    /// runs the edit on it as a user would and presses OK. Message boxes go to a log.
    /// </summary>
    private static List<string> ShowEditAndAccept(Action open, Action<Form> edit)
    {
        Program.StartBehindTheChecks();
        MainPresenter presenter = AppBootstrap.GetMainForm();
        // The window is opened against a main presenter, so one is made when none is set. The
        // finally block puts back whatever was there before, null included.
        if (presenter == null)
            AppBootstrap.SetMainForm(new MainPresenter(AppBootstrap.ResourceProvider.GetCache()));
        // The logger is swapped for a recording one, so the message boxes shown while the window
        // is open are returned instead of shown. The previous logger is restored even if the edit
        // throws.
        ActionLog before = AppBootstrap.GetLogger();
        var log = new RecordingLog();
        AppBootstrap.SetLogger(log);
        try
        {
            Program.AnswerDialogs(open, form => { edit(form); return false; });
        }
        finally
        {
            AppBootstrap.SetLogger(before);
            AppBootstrap.SetMainForm(presenter);
        }
        return log.Messages;
    }

    /// <summary>The control of the open page that edits the named setting, found by its name as the rows are made.</summary>
    private static T Row<T>(Form form, string name) => All(form).OfType<INamedObject>().Where(c => c.GetName() == name).OfType<T>().First();

    /// <summary>The settings file the window saves to, read back.</summary>
    private static FSettings Saved() =>
        SettingsManager.LoadSettings((string)typeof(SettingsManager).GetMethod("SettingsPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null));

    [Fact]
    public void ASettingChangedOnItsPageAndAcceptedIsTheSettingsAndSavedWithThem()
    {
        Program.StartBehindTheChecks();
        FSettings settings = PrintSession.GetAppSettings();
        bool draw = settings.DrawCreases;
        float angle = settings.CreaseAngle;
        SkiaSharp.SKColor color = settings.CreaseColor;
        try
        {
            List<string> messages = OpenEditAndAccept((form, tree) =>
            {
                tree.SelectedItem = Node(tree, "buildplatform");
                Row<IPreviewItem>(form, "DrawCreases").SetIsSelected(!draw);
                Row<NumericInput>(form, "CreaseAngle").SetValue(45f);
                Row<ColorField>(form, "CreaseColor").SetColor(new SkiaSharp.SKColor(10, 20, 30));
            });

            // A changed setting gives exactly one message. The next test shows that nothing
            // changed gives none.
            Assert.Equal(new[] { ResourceStrings.GetText251() }, messages);
            FSettings saved = Saved();
            // The check covers both the settings in memory and the file written on OK.
            foreach (FSettings s in new[] { settings, saved })
            {
                Assert.Equal(!draw, s.DrawCreases);
                Assert.Equal(45f, s.CreaseAngle);
                Assert.Equal(new SkiaSharp.SKColor(10, 20, 30), s.CreaseColor);
            }
        }
        finally
        {
            // The window writes the settings file, so the old values are put back and saved again.
            // Otherwise later tests would start from the changed ones.
            settings.DrawCreases = draw;
            settings.CreaseAngle = angle;
            settings.CreaseColor = color;
            SettingsManager.SaveSettings(settings, string.Empty);
        }
    }

    [Fact]
    public void AWindowAcceptedWithNothingChangedSaysNothingAndKeepsTheSettings()
    {
        Program.StartBehindTheChecks();
        FSettings settings = PrintSession.GetAppSettings();
        bool draw = settings.DrawCreases;
        float angle = settings.CreaseAngle;

        List<string> messages = OpenEditAndAccept((form, tree) => tree.SelectedItem = Node(tree, "buildplatform"));

        Assert.Empty(messages);
        Assert.Equal(draw, settings.DrawCreases);
        Assert.Equal(angle, settings.CreaseAngle);
    }

    [Fact]
    public void AChoiceOfAListAndATextTypedOnAPageAreTheSettingsAfterOK()
    {
        Program.StartBehindTheChecks();
        FSettings settings = PrintSession.GetAppSettings();
        FPeriod period = settings.SettingsBackupPeriod;
        string folder = settings.AutoSaveFolder;
        try
        {
            OpenEditAndAccept((form, tree) =>
            {
                tree.SelectedItem = Node(tree, "backupAutoSave");
                // The index assumes the combo lists the enum's values in the order Enum.GetValues
                // returns them.
                Row<ComboControl>(form, "SettingsBackupPeriod").SetSelectedIndex(Array.IndexOf(Enum.GetValues(typeof(FPeriod)), FPeriod.Monthly));
                Row<TextBox2>(form, "AutoSaveFolder").SetText("saves");
            });

            Assert.Equal(FPeriod.Monthly, settings.SettingsBackupPeriod);
            Assert.Equal("saves", settings.AutoSaveFolder);
        }
        finally
        {
            settings.SettingsBackupPeriod = period;
            settings.AutoSaveFolder = folder;
            SettingsManager.SaveSettings(settings, string.Empty);
        }
    }

    /// <summary>A private control of a page, as the page made it.</summary>
    private static T Field<T>(object page, string name) => (T)page.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page);

    /// <summary>
    /// The command lists as initcommandsLists fills them behind its licence check (one group here),
    /// during the run; the lists found before are put back after it.
    /// </summary>
    private static void WithCommandGroup(ToolbarDefinition group, Action run)
    {
        var groupsField = typeof(ToolbarCommands).GetField("functionsToolbarsLines", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        var flatField = typeof(ToolbarCommands).GetField("globalFunctionsCommandsCommandsFlat", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        // Both lists are read before anything is registered and are put back in the finally block.
        object groups = groupsField.GetValue(null), flat = flatField.GetValue(null);
        foreach (DocumentBase command in group.GetSubItems())
            command.SetPrintable(true);
        Program.RegisterCommands(group.GetSubItems().ToArray());
        groupsField.SetValue(null, new List<ToolbarDefinition> { group });
        try
        {
            run();
        }
        finally
        {
            groupsField.SetValue(null, groups);
            flatField.SetValue(null, flat);
        }
    }

    [Fact]
    public void CommandsAddedRemovedAndMovedInTheToolbarEditorAreTheToolbarsAfterOK()
    {
        Program.StartBehindTheChecks();
        FSettings settings = PrintSession.GetAppSettings();
        List<FToolbar> toolbars = settings.ToolBars;
        var group = new ToolbarDefinition(StringPool.GetString(313782801), true, true, false, true);
        group.GetSubItems().AddRange(new DocumentBase[] { ToolbarCommands.Save, ToolbarCommands.SaveAs, ToolbarCommands.Configuration });
        try
        {
            WithCommandGroup(group, () =>
            {
                settings.ToolBars = new List<FToolbar> { new FToolbar("bar") { CommandsIds = { ToolbarCommands.Save.Title(), ToolbarCommands.SaveAs.Title() }, FShortCuts = { "a", "b" } } };
                OpenEditAndAccept((form, tree) =>
                {
                    tree.SelectedItem = Node(tree, "ToolbarEditor");
                    object editor = Node(tree, "ToolbarEditor").FTag;
                    var available = Field<TreeControl>(editor, "availableCommandsTree");
                    var commands = (ListView)Field<object>(editor, "commandList");
                    // Configuration added from the tree of commands, Save removed, SaveAs moved down.
                    available.SelectedItem = available.Items[0].FChildren.First(c => (string)c.FTag == ToolbarCommands.Configuration.Title());
                    Field<Button>(editor, "addCommandButton").PerformClick();
                    commands.Items[0].Selected = true;
                    Field<Button>(editor, "removeCommandButton").PerformClick();
                    commands.Items[0].Selected = true;
                    Field<Button>(editor, "moveCommandDownButton").PerformClick();
                });
            });

            FToolbar bar = Assert.Single(settings.ToolBars);
            Assert.Equal(new[] { ToolbarCommands.Configuration.Title(), ToolbarCommands.SaveAs.Title() }, bar.CommandsIds);
            Assert.Equal(2, bar.FShortCuts.Count);
            Assert.Equal("b", bar.FShortCuts[1]);
        }
        finally
        {
            settings.ToolBars = toolbars;
            SettingsManager.SaveSettings(settings, string.Empty);
        }
    }

    [Fact]
    public void TheToolbarEditorAddsNeitherACommandGroupNorACommandTheToolbarHasAlready()
    {
        Program.StartBehindTheChecks();
        FSettings settings = PrintSession.GetAppSettings();
        List<FToolbar> toolbars = settings.ToolBars;
        var group = new ToolbarDefinition(StringPool.GetString(313782801), true, true, false, true);
        group.GetSubItems().Add(ToolbarCommands.Save);
        try
        {
            List<string> messages = null;
            WithCommandGroup(group, () =>
            {
                settings.ToolBars = new List<FToolbar> { new FToolbar("bar") { CommandsIds = { ToolbarCommands.Save.Title() }, FShortCuts = { "a" } } };
                messages = OpenEditAndAccept((form, tree) =>
                {
                    tree.SelectedItem = Node(tree, "ToolbarEditor");
                    object editor = Node(tree, "ToolbarEditor").FTag;
                    var available = Field<TreeControl>(editor, "availableCommandsTree");
                    // The group node is tried first and then its only command. Save is already on
                    // the toolbar, so both adds must leave the list unchanged and show no message.
                    foreach (FTreeItem item in new[] { available.Items[0], available.Items[0].FChildren[0] })
                    {
                        available.SelectedItem = item;
                        Field<Button>(editor, "addCommandButton").PerformClick();
                    }
                });
            });

            Assert.Empty(messages);
            Assert.Equal(new[] { ToolbarCommands.Save.Title() }, Assert.Single(settings.ToolBars).CommandsIds);
        }
        finally
        {
            settings.ToolBars = toolbars;
            SettingsManager.SaveSettings(settings, string.Empty);
        }
    }

    [Fact]
    public void ANewCommandTickedInTheNewCommandsPageJoinsItsGroupsToolbar()
    {
        Program.StartBehindTheChecks();
        FSettings app = PrintSession.GetAppSettings();
        bool check = app.CheckForNewlyAddedCommands;
        var group = new ToolbarDefinition(StringPool.GetString(313782801), true, true, false, true);
        group.GetSubItems().AddRange(new DocumentBase[] { ToolbarCommands.Save, ToolbarCommands.ShowPixelGrid });
        // Settings saved by a version older than the pixel grid command, with the group's toolbar set up.
        var settings = new FSettings { Version = ToolbarCommands.ShowPixelGrid.DefaultHeight - 1, ToolBarIsSetup = true };
        app.CheckForNewlyAddedCommands = true;
        try
        {
            WithCommandGroup(group, () =>
            {
                settings.ToolBars.Add(new FToolbar(group.GetTitle()) { CommandsIds = { ToolbarCommands.Save.Title() } });
                ShowEditAndAccept(() => ToolbarCommands.AddNewlyAddedCommands(settings), form =>
                {
                    // Only the command newer than the settings is offered.
                    IPreviewItem offered = Assert.Single(All(form).OfType<IPreviewItem>());
                    Assert.Equal(ToolbarCommands.ShowPixelGrid.Title(), offered.GetTag());
                    offered.SetIsSelected(true);
                });
            });

            Assert.Equal(new[] { ToolbarCommands.Save.Title(), ToolbarCommands.ShowPixelGrid.Title() }, settings.ToolBars[0].CommandsIds);
        }
        finally
        {
            // The settings under test are a new object rather than the application's. Only the
            // flag is put back, and nothing is saved.
            app.CheckForNewlyAddedCommands = check;
        }
    }
}

/*
 * Edits a machine's G-code export settings on a panel page: the start, per-layer and end
 * templates, the output file name, the line ending and the line format. The constructor builds the
 * widgets, lays them out, loads their values from the machine and wires the three action entries.
 * Editor contents reach the machine only through ApplySettings, which runs on the primary change
 * event and before a test export. The check action parses every non-empty template line into a
 * ScriptTemplate and shows a text report. The export action writes a test file with a chosen
 * number of synthetic layers through GCodeExporter2.
 */
using MiteZa.fjobV2.machineexportfiles.gcode_zaxis;
using MiteZa.fsettings;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class GCodeExportPage : ControlPanelBase {
    /// <summary>
    /// Edited in place: ApplySettings writes the page's values straight onto this object, and the
    /// export reads them back from it.
    /// </summary>
    private Machine machine;
    private List<string> extraVariables;
    private IEditorView startGCodeEditor;
    private IEditorView layerGCodeEditor;
    private IEditorView endGCodeEditor;
    private GridLayout mainLayout;
    private GridLayout settingsLayout;
    private GridLayout actionLayout;
    private Label2 displayGroup;
    private TextBox2 filenameTextBox;
    private EnumSelector<GCodeEndOfLineChar> lineEndingSelector;
    private IFileEntry firstAction;
    private IFileEntry secondAction;
    private IFileEntry thirdAction;
    private GridLayout gcodeLayout;
    /// <summary>
    /// Stored on the machine exactly as typed, without the newline normalization the templates get.
    /// </summary>
    private TextBox2 lineFormatTextBox;
    /// <summary>
    /// Placed in the layout, but this page neither loads it from the machine nor writes it back.
    /// </summary>
    private TextBox2 extraTextBox;

    /// <summary>
    /// The page shows the machine's templates, file name, line ending and line format; the three
    /// actions open the help page, check the templates and write a test file.
    /// </summary>
    public GCodeExportPage(IPanelView view, Machine machine) : base(view, StringPool.GetString(313602874), true, true, false) {
        this.machine = machine;
        // The editors are offered the template variables only; the page adds no names of its own.
        extraVariables = new List<string>();
        mainLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        settingsLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        actionLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        displayGroup = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty, null);
        filenameTextBox = AppBootstrap.ViewRegistry.CreateTextItem(string.Empty, string.Empty);
        lineEndingSelector = AppBootstrap.ViewRegistry.CreateEnumItem<GCodeEndOfLineChar>(string.Empty, string.Empty);
        firstAction = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, ToolbarCommands.HelpContents.CreateThumbnail(null), ToolbarCommands.HelpContents.GetToolName());
        secondAction = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.ResourceString313698237(), null, null);
        thirdAction = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.LocalizedString137(), null, null);
        gcodeLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        lineFormatTextBox = AppBootstrap.ViewRegistry.CreateTextItem(string.Empty, string.Empty);
        extraTextBox = AppBootstrap.ViewRegistry.CreateTextItem(string.Empty, string.Empty);
        // Must run before the SetText calls below, because it creates the three editors; until
        // then they are null.
        InitializeLayout();
        // A null template on the machine shows as an empty editor.
        startGCodeEditor.SetText(machine.GCodeStart ?? string.Empty);
        layerGCodeEditor.SetText(machine.GCodeLayer ?? string.Empty);
        endGCodeEditor.SetText(machine.GCodeEnd ?? string.Empty);
        filenameTextBox.SetText(machine.GcodeFilename ?? string.Empty);
        lineEndingSelector.SetValue(machine.GCodeLineEnding);
        lineFormatTextBox.SetText(machine.GCodeLineFormat ?? string.Empty);
        // The name-changed event of each action entry serves as its click, routing to help, check
        // and export in that order.
        firstAction.AddNameChanged(new EventHandler(OnHelpClicked));
        secondAction.AddNameChanged(new EventHandler(OnCheckClicked));
        thirdAction.AddNameChanged(new EventHandler(OnExportClicked));
    }

    private void InitializeLayout() {
        InitializeCharts(true);
        baseControl.SetHeight(1000);
        // The variable list is the template variables followed by extraVariables, which the
        // constructor leaves empty; each editor receives its own array from ToArray.
        List<string> variables = ScriptTemplate.VariableNames.ToList();
        variables.AddRange(extraVariables);
        startGCodeEditor = AppBootstrap.ViewRegistry.CreateEditorView(variables.ToArray());
        layerGCodeEditor = AppBootstrap.ViewRegistry.CreateEditorView(variables.ToArray());
        endGCodeEditor = AppBootstrap.ViewRegistry.CreateEditorView(variables.ToArray());
        // The main row splits 80/20 between the settings group and the action column, the settings
        // rows split 30/70 between label and field, and the action column takes the full width.
        mainLayout.AddColumns(new float[] { 80.0f, 20.0f });
        settingsLayout.AddColumns(new float[] { 30.0f, 70.0f });
        settingsLayout.AddRow(new object[] { ResourceStrings.LocalizedString047(), filenameTextBox });
        settingsLayout.AddRow(new object[] { ResourceStrings.ResourceString207(), lineEndingSelector });
        displayGroup.AddChild(settingsLayout);
        actionLayout.AddColumns(new float[] { 100.0f });
        actionLayout.AddRow(new object[] { firstAction });
        actionLayout.AddRow(new object[] { secondAction });
        actionLayout.AddRow(new object[] { thirdAction });
        mainLayout.AddRow(new object[] { displayGroup, actionLayout });
        gcodeLayout.AddColumns(new float[] { 15.0f, 85.0f });
        // Only the start and end editors get order 100; the layer editor keeps its default.
        startGCodeEditor.SetOrder(100);
        endGCodeEditor.SetOrder(100);
        gcodeLayout.AddRow(new object[] { ResourceStrings.LocalizedString267(), startGCodeEditor });
        gcodeLayout.AddRow(new object[] { ResourceStrings.LocalizedString1572(), layerGCodeEditor });
        gcodeLayout.AddRow(new object[] { ResourceStrings.LocalizedString265(), endGCodeEditor });
        gcodeLayout.AddRow(new object[] { ResourceStrings.LocalizedString052(), lineFormatTextBox });
        gcodeLayout.AddRow(new object[] { ResourceStrings.ResourceText070(), extraTextBox });
        // Top to bottom: the settings and actions row, then the template editors, then the chart.
        baseControl.AddItems(new INamedObject[] { mainLayout, gcodeLayout, chart });
    }
    private void OnHelpClicked(object sender, EventArgs e) {
        ToolbarCommands.HelpContents.OpenPage(StringPool.GetString(313599086));
    }
    protected override void OnPrimaryChanged(object sender, EventArgs e) {
        ApplySettings();
    }
    /// <summary>
    /// Secondary changes are ignored, so nothing is written to the machine from here.
    /// </summary>
    protected override void OnSecondaryChanged(object sender, EventArgs e) {
    }
    private void ApplySettings() {
        // Template text is newline-normalized before it is stored.
        machine.GCodeStart = TextUtilities.NormalizeNewlines(startGCodeEditor.GetText());
        machine.GCodeLayer = TextUtilities.NormalizeNewlines(layerGCodeEditor.GetText());
        machine.GCodeEnd = TextUtilities.NormalizeNewlines(endGCodeEditor.GetText());
        // Goes through GetGcodeFilename, so an empty text box stores the default name rather than
        // an empty string.
        machine.GcodeFilename = GetGcodeFilename();
        machine.GCodeLineEnding = lineEndingSelector.GetSelectedValue();
        machine.GCodeLineFormat = lineFormatTextBox.GetText();
    }
    private void OnCheckClicked(object sender, EventArgs e) {
        List<ScriptTemplate> scripts = new List<ScriptTemplate>();
        // Splitting on Environment.NewLine with RemoveEmptyEntries drops blank lines; on Windows
        // "G28\r\n\r\nG1" yields two entries. The text is split as the editor returns it, without
        // the normalization that ApplySettings applies.
        string[] startLines = startGCodeEditor.GetText().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        string[] layerLines = layerGCodeEditor.GetText().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        string[] endLines = endGCodeEditor.GetText().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        // Templates are kept in start, layer, end order, which is also the order the report lists
        // them in.
        foreach (string line in startLines) {
            scripts.Add(new ScriptTemplate(line));
        }
        foreach (string line in layerLines) {
            scripts.Add(new ScriptTemplate(line));
        }
        foreach (string line in endLines) {
            scripts.Add(new ScriptTemplate(line));
        }

        // The two counts are independent, so one template can add to both. With three templates,
        // one unbalanced and none failing, the sum is 1 and the second summary text is chosen.
        int unbalanced = scripts.Count(s => !s.IsBalanced());
        int failed = scripts.Count(s => !s.EvaluationOk);
        string report = StringPool.GetString(313599062) + ResourceStrings.ResourceString313698237() + StringPool.GetString(313599042) + Environment.NewLine + Environment.NewLine;
        report += ResourceStrings.LocalizedString060().ToUpper() + StringPool.GetString(313760777) + Environment.NewLine;
        report += unbalanced.ToString() + StringPool.GetString(313760837) + ResourceStrings.LocalizedString056() + Environment.NewLine;
        report += failed.ToString() + StringPool.GetString(313760837) + ResourceStrings.LocalizedString044() + Environment.NewLine;
        if (unbalanced + failed == 0) {
            report += ResourceStrings.LocalizedString050() + Environment.NewLine + Environment.NewLine;
        } else {
            report += ResourceStrings.LocalizedString046() + Environment.NewLine + Environment.NewLine;
        }
        foreach (ScriptTemplate script in scripts) {
            report += ResourceStrings.LocalizedString051().ToUpper() + StringPool.GetString(313760777) + script.GetSourceText() + Environment.NewLine;
            // An unbalanced template reports only its parse error; the segment count and the
            // evaluation result appear only for balanced ones.
            if (!script.IsBalanced()) {
                report += ResourceStrings.LocalizedString055().ToUpper() + StringPool.GetString(313760777) + script.GetParseError() + Environment.NewLine;
            } else {
                report += ResourceStrings.LocalizedString057().ToUpper() + StringPool.GetString(313760844) + script.GetSegments().Count.ToString() + StringPool.GetString(313760837) + ResourceStrings.LocalizedString054() + StringPool.GetString(313757229) + Environment.NewLine;
                if (!script.EvaluationOk) {
                    // EvaluationErrors is appended without a trailing newline; the newline added
                    // after the branch separates it from the next template.
                    report += ResourceStrings.LocalizedString043().ToUpper() + StringPool.GetString(313760777) + Environment.NewLine + script.EvaluationErrors;
                } else {
                    report += ResourceStrings.LocalizedString045().ToUpper() + Environment.NewLine;
                }
            }
            report += Environment.NewLine;
        }

        new DiameterDialog(800, 600, ResourceStrings.LocalizedString047(), report, null).Update();
    }
    private void OnExportClicked(object sender, EventArgs e) {
        // Runs first so the machine holds the page's current templates, because LoadSections below
        // reads them from the machine, not from the editors.
        ApplySettings();
        LabelDialog layerDialog = new LabelDialog(ResourceStrings.LocalizedString137(), StringPool.GetString(313599021));
        layerDialog.Update();
        // An unchecked dialog ends the export without any message.
        if (!layerDialog.GetChecked()) {
            return;
        }
        string layerText = layerDialog.GetLabel();
        if (string.IsNullOrEmpty(layerText)) {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString224());
            return;
        }
        // Empty text and non-integers show the same error. A negative number parses and gives a
        // job with no slices, because the loop below then runs zero times.
        int layerCount = 0;
        if (!int.TryParse(layerText, out layerCount)) {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString224());
            return;
        }
        DialogBase saveDialog = AppBootstrap.ResourceProvider.GetLogger();
        saveDialog.SetFilter(StringPool.GetString(313753981), StringPool.GetString(313599011));
        saveDialog.SetFileName(GetGcodeFilename());
        // Cancelling the save dialog also returns without a message.
        if (!saveDialog.ShowDialog()) {
            return;
        }
        GCodeExporter2 exporter = new GCodeExporter2(false);
        MiteZa.slicer.SliceJob job = new MiteZa.slicer.SliceJob(PrintSession.GetSliceableModels(true), PrintSession.GetSliceableLinkedCopies());
        job.Slices = new List<MiteZa.slicer.Slice>();
        // Every synthetic slice has the same pooled file name, zero layer height and a fixed pixel
        // count of 123456, so a count of 3 gives three identical slices.
        for (int i = 0; i < layerCount; i++) {
            MiteZa.slicer.Slice slice = new MiteZa.slicer.Slice { FileName = StringPool.GetString(313598992), LayerHeightMicron = 0f, WhitePixelcount = 123456 };
            job.Slices.Add(slice);
        }
        // If the sections fail to load, the try block is skipped and the load error at the end is
        // shown instead.
        if (exporter.LoadSections(machine.GCodeStart, machine.GCodeLayer, machine.GCodeEnd)) {
            try {
                // First() throws on a machine with no print profiles; that exception is caught
                // below and shows the write error.
                var profile = machine.printprofiles.First();
                // When this machine is the session's current machine, the session's current print
                // profile replaces the first one.
                if (PrintSession.GetCurrentMachine() == machine) {
                    profile = PrintSession.GetCurrentPrintProfile();
                }
                exporter.WriteGCode(saveDialog.GetSelectedPath(), job, machine, profile, new MiteZa.slicer.creationworkshop.SliceBuildConfig(profile, machine));
                // The confirmation lists the saved path, then the machine name, the profile name
                // and the layer count.
                AppBootstrap.GetLogger().ShowInfo(ResourceStrings.ResourceString313701222() + StringPool.GetString(313760777) + saveDialog.GetSelectedPath() + Environment.NewLine + Environment.NewLine + ResourceStrings.ResourceString274() + StringPool.GetString(313760777) + Environment.NewLine + StringPool.GetString(313769017) + machine.Name + Environment.NewLine + StringPool.GetString(313769017) + profile.PName + Environment.NewLine + StringPool.GetString(313769017) + layerCount.ToString() + StringPool.GetString(313760837) + ResourceStrings.ResourceText006());
            } catch (Exception) {
                AppBootstrap.GetLogger().ShowError(ResourceStrings.LocalizedString062());
            }
            return;
        }
        AppBootstrap.GetLogger().ShowError(ResourceStrings.LocalizedString061());
    }
    /// <summary>
    /// Returns the text box contents, or a pooled default when they are empty; ApplySettings and
    /// the save dialog both use this.
    /// </summary>
    public string GetGcodeFilename() {
        string filename = StringPool.GetString(313635838);
        if (!string.IsNullOrEmpty(filenameTextBox.GetText())) {
            filename = filenameTextBox.GetText();
        }

        return filename;
    }
}

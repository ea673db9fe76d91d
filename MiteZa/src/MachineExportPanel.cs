/*
 * Builds a dialog panel that edits one export file of a machine. It has three sections: one for
 * the export type and file name, one for preview size, background and toggles, and one for text
 * content and line ending. The constructor fills every control from the export file once. Choosing
 * a new type rewrites the file name and relocks the sections. Before executing, the host view asks
 * CheckIfFileNameExistsOnMachine, which rejects a name that another file of the same machine
 * already uses.
 */
using MiteZa.fsettings;
using System;
using System.Linq;

internal sealed class MachineExportPanel : ControlPanelBase {
    /// <summary>
    /// The export file being edited; in this panel only OnPrimaryChanged assigns its fields.
    /// </summary>
    private MachineExportFile exportFile;
    /// <summary>
    /// Its exportfiles list is searched for name clashes, and its printprofiles list is read when
    /// the template editor opens.
    /// </summary>
    private Machine machine;
    private Label2 generalSection;
    private GridLayout generalGrid;
    private EnumSelector<MachineExportFileType> rgFormats;
    private TextBox2 txtFileName;
    private IFileEntry contentFileEntry;
    private EnumSelector<FEndOfLineChar> cbLineEnding;
    private StatusLabel contentLabel;
    private Label2 previewSection;
    private GridLayout previewGrid;
    private NumericInput previewWidthInput;
    private NumericInput previewHeightInput;
    private ColorField previewBgColorField;
    private IPreviewItem previewTransparentToggle;
    private IPreviewItem previewWatermarkToggle;
    private IPreviewItem previewMachineBoxToggle;
    private Label2 contentSection;
    private GridLayout contentGrid;
    private TextBox2 txtFileContent;

    /// <summary>
    /// The controls start from the export file; OnPrimaryChanged copies them back. The name is
    /// checked against the machine's other files before the dialog accepts.
    /// </summary>
    public MachineExportPanel(IPanelView view, Machine machine, MachineExportFile exportFile) : base(view, StringPool.GetString(313602776), true, true, false) {
        this.machine = machine;
        this.exportFile = exportFile;
        generalSection = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty, null);
        generalGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        rgFormats = AppBootstrap.ViewRegistry.CreateEnumItem<MachineExportFileType>(string.Empty, string.Empty);
        txtFileName = AppBootstrap.ViewRegistry.CreateTextItem(string.Empty, string.Empty);
        contentFileEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.GetString014(), null, null);
        cbLineEnding = AppBootstrap.ViewRegistry.CreateEnumItem<FEndOfLineChar>(string.Empty, string.Empty);
        contentLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.GetString013());
        previewSection = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty, null);
        previewGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        // Width and height start from the stored preview size and are created with the numbers 1,
        // 10000 and 1; OnPrimaryChanged casts their values to int.
        previewWidthInput = AppBootstrap.ViewRegistry.CreateBoxItem(string.Empty, exportFile.FPreviewWidth, 1f, 10000f, 1f, string.Empty, string.Empty);
        previewHeightInput = AppBootstrap.ViewRegistry.CreateBoxItem(string.Empty, exportFile.FPreviewHeight, 1f, 10000f, 1f, string.Empty, string.Empty);
        // The stored color string is parsed here and written back by SkiaHelpers.ToHexString, so
        // both sides must agree on one format.
        previewBgColorField = AppBootstrap.ViewRegistry.CreateColorItem(string.Empty, SkiaHelpers.ParseColor(exportFile.FPreviewBgColor), false);
        previewTransparentToggle = AppBootstrap.ViewRegistry.CreatePreviewItem(string.Empty, string.Empty, exportFile.FPreviewTransparentBg, string.Empty);
        previewWatermarkToggle = AppBootstrap.ViewRegistry.CreatePreviewItem(string.Empty, string.Empty, exportFile.FPreviewWatermark, string.Empty);
        previewMachineBoxToggle = AppBootstrap.ViewRegistry.CreatePreviewItem(string.Empty, string.Empty, exportFile.FPreviewUseMachineBoundingBox, string.Empty);
        contentSection = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty, null);
        contentGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        txtFileContent = AppBootstrap.ViewRegistry.CreateTextItem(string.Empty, string.Empty);
        // The content box is multiline with scrolling so whole file texts can be edited in place.
        txtFileContent.SetMultiline(true);
        txtFileContent.ScrollEnabled = true;
        InitializeCharts(true);
        // A single full-width column, so the type selector and the name box each take a row of
        // their own.
        generalGrid.AddColumns(new float[] { 100f });
        generalGrid.AddRow(new object[] { rgFormats });
        generalGrid.AddRow(new object[] { txtFileName });
        generalSection.AddChild(generalGrid);
        // Two equal columns pair width with height, color with transparency, and watermark with
        // machine bounding box.
        previewGrid.AddColumns(new float[] { 50f, 50f });
        previewGrid.AddRow(new object[] { previewWidthInput, previewHeightInput });
        previewGrid.AddRow(new object[] { previewBgColorField, previewTransparentToggle });
        previewGrid.AddRow(new object[] { previewWatermarkToggle, previewMachineBoxToggle });
        previewSection.AddChild(previewGrid);
        contentGrid.AddColumns(new float[] { 50f, 50f });
        contentGrid.AddRow(new object[] { cbLineEnding, contentFileEntry });
        contentGrid.AddRow(new object[] { contentLabel });
        contentGrid.AddRow(new object[] { txtFileContent });
        contentSection.AddChild(contentGrid);
        // The three sections come first and the chart item last, in this display order.
        baseControl.AddItems(new INamedObject[] { generalSection, previewSection, contentSection, chart });
        // The values are set before the type listener is added, so the file's own name is kept.
        rgFormats.SetValue(exportFile.FTypeId);
        cbLineEnding.SetValue(exportFile.FLineEnding);
        txtFileName.SetText(exportFile.FFileName);
        txtFileContent.SetText(exportFile.FFileContent ?? string.Empty);
        rgFormats.AddSelectionListener(new EventHandler(rgFormats_OnChanged));
        // Renaming the content file entry opens the template editor dialog.
        contentFileEntry.AddNameChanged(new EventHandler(EditMachineExportFile));
        // The view runs this check before accepting; a false result keeps the dialog open.
        view.SetCanExecute(new Func<bool>(CheckIfFileNameExistsOnMachine));
        // Applies the locks for the stored type, since the type listener was not attached when
        // that value was set.
        AdjustUIByType();
    }

    /// <summary>
    /// Opens an 800 by 600 dialog that shows the text TemplateRenderer builds from the Machine,
    /// PrintProfile and PrintJob types. Nothing from the dialog is written to the export file or to
    /// txtFileContent.
    /// </summary>
    private void EditMachineExportFile(object sender, EventArgs e) {
        // First() throws when the machine has no print profiles, so the dialog opens only if at
        // least one exists.
        machine.printprofiles.First();

        var c = new TemplateRenderer(new Type[] {
            typeof(Machine),
            typeof(PrintProfile),
            typeof(PrintJob)
            });

        new DiameterDialog(
            800,
            600,
            ResourceStrings.GetString014() + StringPool.GetString(313760844) + ResourceStrings.GetString013() + StringPool.GetString(313757229),
            c.ToText(),
            null).Update();
    }

    /// <summary>
    /// Reads the selected type on every call. The preview section is passed true when the type is a
    /// preview type. The content section, file entry, label and line-ending selector are passed
    /// true when the type is TextFile.
    /// </summary>
    private void AdjustUIByType() {
        previewSection.SetIsLocked(MachineExportFile.IsPreviewType(rgFormats.GetSelectedValue()));
        contentSection.SetIsLocked(rgFormats.GetSelectedValue() == MachineExportFileType.TextFile);
        txtFileName.SetIsVisible(true);
        contentFileEntry.SetIsLocked(rgFormats.GetSelectedValue() == MachineExportFileType.TextFile);
        contentLabel.SetIsLocked(rgFormats.GetSelectedValue() == MachineExportFileType.TextFile);
        cbLineEnding.SetIsLocked(rgFormats.GetSelectedValue() == MachineExportFileType.TextFile);
    }

    #region Event Handlers

    /// <summary>
    /// Replaces whatever name the user typed with the default composed for the new type, then
    /// reapplies the locks.
    /// </summary>
    void rgFormats_OnChanged(object sender, System.EventArgs e) {
        txtFileName.SetText(MachineExportFile.ComposeFileName(rgFormats.GetSelectedValue()));
        AdjustUIByType();
    }

    /// <summary>
    /// Compares names case-insensitively through ToLower and skips the entry with this file's Id,
    /// so the file may keep its own name. Example: "Out.txt" here clashes with another file's
    /// "out.TXT" and shows the warning.
    /// </summary>
    bool CheckIfFileNameExistsOnMachine() {
        var fname = txtFileName.GetText();
        if(machine.exportfiles.Count(x => x.FFileName.ToLower().Equals(fname.ToLower()) && x.Id != exportFile.Id) > 0) {
            AppBootstrap.GetLogger().ShowWarning(ResourceStrings.ResourceString318());
            return false;
        }
        return true;
    }

    /// <summary>
    /// Left empty; in this panel only the primary action changes the export file.
    /// </summary>
    protected override void OnSecondaryChanged(object sender, EventArgs e) {
    }

    /// <summary>
    /// The int casts drop any fraction from the size inputs, so 120.7 is stored as 120.
    /// </summary>
    protected override void OnPrimaryChanged(object sender, EventArgs e) {
        exportFile.FFileName = txtFileName.GetText();
        exportFile.FTypeId = rgFormats.GetSelectedValue();
        exportFile.FPreviewHeight = (int)previewHeightInput.GetValue();
        exportFile.FPreviewWidth = (int)previewWidthInput.GetValue();
        exportFile.FPreviewTransparentBg = previewTransparentToggle.GetValue();
        exportFile.FPreviewBgColor = SkiaHelpers.ToHexString(previewBgColorField.GetColor());
        exportFile.FPreviewWatermark = previewWatermarkToggle.GetValue();
        exportFile.FFileContent = txtFileContent.GetText();
        exportFile.FLineEnding = cbLineEnding.GetSelectedValue();
        exportFile.FPreviewUseMachineBoundingBox = previewMachineBoxToggle.GetValue();
    }

    #endregion
}

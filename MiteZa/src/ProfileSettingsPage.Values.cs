/*
 * Holds the page state and the logic that moves values between the profile and its controls. Most
 * settings travel by control name through ReflectionMapper. The machine's custom values and the
 * layer thickness table do not, so LoadCustomValues and SaveCustomValues carry them, with the
 * custom values keyed by the GUID each control is named with. The layer table lives in
 * layerTables: the row buttons edit that list and RefreshLayerTables redraws the list view from
 * it, while a check box swaps the view for a plain text editor. UpdatePreviews recomputes
 * dependent fields and preview images from the current control values unless suspendUpdates holds
 * it back, and OnPrimaryChanged writes everything back.
 */
using MiteZa.fsettings;
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using SkiaSharp;

internal sealed partial class ProfileSettingsPage
{
    /// <summary>
    /// Profile being edited. The constructor sets it, and OnPrimaryChanged writes the control
    /// values back into it.
    /// </summary>
    public MiteZa.fsettings.PrintProfile Profile;

    /// <summary>
    /// Set to true by OnPrimaryChanged once the values have been written back; nothing here sets it
    /// back to false.
    /// </summary>
    public bool IsLoaded;
    /// <summary>
    /// Machine passed to the constructor. It supplies the custom value definitions, the pixel
    /// pitch, the density, the price label and the machine type used by the previews.
    /// </summary>
    private MiteZa.fsettings.Machine machine;
    private GridLayout grid01;
    private ImageView previewImage;
    private Label2 sectionLabel01;
    private GridLayout grid02;
    private TextBox2 profileNameTextBox;
    private Label2 sectionLabel02;
    private GridLayout grid03;
    private NumericInput numericInput01;
    private TextBox2 customTextBox;
    private NumericInput numericInput02;
    private ColorField colorField;
    private IPreviewItem customOptionCheck;
    private ExportSink customExportSink;
    private StatusLabel priceLabel;
    private StatusLabel densityLabel;
    private Label2 sectionLabel03;
    private GridLayout grid04;
    private EnumSelector<MiteZa.fsettings.FLayerMode> layerModeSelector;
    private Label2 singleLayerLabel;
    private GridLayout grid05;
    private NumericInput exposureTimeInput;
    private Label2 adaptiveLabel;
    private GridLayout grid06;
    private IPreviewItem check01;
    private NumericInput layerParamInput1;
    private NumericInput layerParamInput2;
    private IntEditor intEditor01;
    private IntEditor intEditor02;
    private EnumSelector<MiteZa.fsettings.AdaptiveLayerExposureType> adaptiveExposureSelector;
    private Label2 formulaLabel;
    private GridLayout grid07;
    private ExportSink firstFolderSink;
    private ExportSink secondFolderSink;
    private Label2 dataTableLabel;
    private GridLayout grid08;
    private TextBox2 layerTableTextBox;
    private IPreviewItem editAsTextCheck;
    /// <summary>
    /// List view of the layer table rows. GetResults gives the rows that the remove, duplicate and
    /// edit buttons act on, and its count decides which of those buttons are visible.
    /// </summary>
    private IRenderJob<TextGrid> layerTableList;
    private IFileEntry addRowButton;
    private IFileEntry duplicateRowButton;
    private IFileEntry editRowButton;
    private IFileEntry editHeaderButton;
    private IFileEntry removeRowButton;
    private GridLayout grid09;
    /// <summary>
    /// Nine column caption labels. When AppBootstrap.IsCrossPlatform is true, RefreshLayerTables
    /// copies at most eight header cells into entries 1 to 8 and leaves entry 0 empty.
    /// </summary>
    private System.Collections.Generic.List<StatusLabel> headerLabels;
    /// <summary>
    /// The layer thickness table as one TextGrid per row. After RefreshLayerTables, entry 0 is the
    /// header whose first two cells equal two fixed pooled strings, and the remaining entries are
    /// data rows. The field is null until LoadCustomValues parses it.
    /// </summary>
    private System.Collections.Generic.List<TextGrid> layerTables;
    private Label2 sectionLabel04;
    private GridLayout grid10;
    private IntEditor intEditor03;
    private IPreviewItem check02;
    private Label2 sectionLabel05;
    private Label2 sectionLabel06;
    private Label2 sectionLabel07;
    private GridLayout grid11;
    private GridLayout grid12;
    private GridLayout grid13;
    private GridLayout grid14;
    private IPreviewItem supportCheck;
    private IntEditor intEditor04;
    private IntEditor intEditor05;
    private IFileEntry fileEntry01;
    private IntEditor exposureEnergyEditor;
    private IntEditor intEditor06;
    private IntEditor intEditor07;
    private IntEditor intEditor08;
    private NumericInput supportInput1;
    private NumericInput supportInput2;
    private NumericInput supportInput3;
    private NumericInput supportInput4;
    private NumericInput supportInput5;
    private NumericInput supportInput6;
    private NumericInput supportInput7;
    private NumericInput supportInput8;
    private ImageView supportDiagramImage;
    private IntEditor intEditor09;
    private IntEditor intEditor10;
    private IntEditor intEditor11;
    private IntEditor intEditor12;
    private NumericInput secondSupportInput1;
    private NumericInput secondSupportInput2;
    private NumericInput secondSupportInput3;
    private NumericInput secondSupportInput4;
    private NumericInput secondSupportInput5;
    private NumericInput secondSupportInput6;
    private NumericInput secondSupportInput7;
    private NumericInput secondSupportInput8;
    private ImageView secondSupportDiagramImage;
    private Label2 sectionLabel08;
    private GridLayout grid15;
    private NumericInput circleInput;
    private IPreviewItem circleCheck;
    private ImageView circleImage;
    private NumericInput circleOptionInput;
    private NumericInput numericInput03;
    private NumericInput numericInput04;
    private Label2 sectionLabel09;
    private GridLayout grid16;
    private IPreviewItem shapeCheck;
    private NumericInput shapeInputX;
    private NumericInput shapeInputY;
    private NumericInput shapeInputZ;
    private StatusLabel shapeLabelX;
    private StatusLabel shapeLabelY;
    private StatusLabel shapeLabelZ;
    private ImageView shapeImage;
    private IScene scene01;
    private Label2 sectionLabel10;
    private GridLayout grid17;
    private GridLayout grid18;
    private NumericInput offsetInput;
    private NumericInput numericInput05;
    private ExportSink thirdFolderSink;
    private StatusLabel stepsLabel;
    private IPreviewItem check03;
    private IPreviewItem check04;
    private ImageView compensationImage;
    private IPreviewItem compensationCheck;
    private NumericInput compensationInput1;
    private NumericInput compensationInput2;
    private Label2 sectionLabel11;
    private GridLayout grid19;
    private GridLayout grid20;
    private ImageView antiAliasingImage;
    private EnumSelector<MiteZa.fsettings.AntiAliasing> antiAliasingSelector;
    private Label2 sectionLabel12;
    private GridLayout grid21;
    private IPreviewItem check05;
    private Label2 sectionLabel13;
    private GridLayout grid22;
    private GridLayout grid23;
    private ImageView angleImage;
    private NumericInput numericInput06;
    private Label2 sectionLabel14;
    private GridLayout grid24;
    private GridLayout grid25;
    private ImageView ditherImage;
    private NumericInput ditherInput;
    private IntEditor ditherEditor;
    private NumericInput ditherSecondInput;
    private IPreviewItem ditherCheck;
    private Label2 sectionLabel15;
    private GridLayout grid26;
    private TextBox2 grayScaleFilterTextBox;
    private IPreviewItem check06;
    private IFileEntry fileEntry02;
    private IScene scene02;
    private Label2 sectionLabel16;
    private IPreviewItem autoMeasureCheck;
    private GridLayout grid27;
    private StatusLabel measureLabel1;
    private NumericInput measureInput1;
    private StatusLabel measureLabel2;
    private NumericInput measureInput2;
    private StatusLabel measureLabel3;
    private StatusLabel measureLabel4;
    private NumericInput measureInput3;
    private StatusLabel adaptiveLayerCountLabel;
    private ImageView measurementImage;
    private StatusLabel statusLabel01;
    private TextBox2 measurementTextBox;
    private StatusLabel statusLabel02;
    private TextBox2 textBox01;
    private GridLayout measurementGrid;
    private IPreviewItem check07;
    private IPreviewItem measurementCheck;
    private IPreviewItem check08;
    private IPreviewItem check09;
    private Label2 sectionLabel17;
    private GridLayout grid28;
    private IPreviewItem check10;
    private NumericInput numericInput07;
    private NumericInput numericInput08;
    private NumericInput numericInput09;
    private IPreviewItem check11;
    private IPreviewItem check12;
    private Label2 sectionLabel18;
    private GridLayout grid29;
    private IntEditor intEditor13;
    private NumericInput speedInput1;
    private NumericInput speedInput2;
    private NumericInput numericInput10;
    private NumericInput numericInput11;
    private NumericInput speedInput3;
    private StatusLabel speedLabel2;
    private StatusLabel speedLabel1;
    private StatusLabel speedLabel3;
    private Label2 sectionLabel19;
    private GridLayout grid30;
    private StatusLabel statusLabel03;
    private StatusLabel statusLabel04;
    private StatusLabel statusLabel05;
    private StatusLabel statusLabel06;
    private StatusLabel statusLabel07;
    private NumericInput numericInput12;
    private NumericInput numericInput13;
    private NumericInput numericInput14;
    private NumericInput numericInput15;
    private NumericInput numericInput16;
    /// <summary>
    /// One control per machine custom value, each named with that value's GUID string. A name that
    /// is not a GUID makes Guid.Parse throw in both LoadCustomValues and SaveCustomValues.
    /// </summary>
    private System.Collections.Generic.List<INamedObject> customValueControls;
    private IScene scene03;
    private GridLayout grid31;
    private GridLayout grid32;
    private GridLayout grid33;
    private GridLayout grid34;
    private GridLayout grid35;
    private GridLayout grid36;
    private IPanelHost panelHost;
    /// <summary>
    /// While true, UpdatePreviews returns at once; the constructor raises it around the initial
    /// load.
    /// </summary>
    private bool suspendUpdates;

    /// <summary>
    /// Size used for the main preview image, its grid column and the list controls.
    /// </summary>
    private static readonly int defaultSize = 100;

    /// <summary>
    /// Width and height of the small preview images; the dither preview uses the width for both
    /// sides.
    /// </summary>
    private static readonly int previewWidth = 100;

    private static readonly int previewHeight = 30;

    /// <summary>
    /// Loads the custom values of the profile into their controls
    /// </summary>
    private void LoadCustomValues()
    {
        // Only values the profile already holds are loaded. A control with no matching profile
        // value keeps the value it was created with.
        foreach (INamedObject item in this.customValueControls)
        {
            // The anonymous holder only carries the parsed id into the lambda below.
            var match = new { Id = Guid.Parse(item.GetName()) };
            var customValue = this.Profile.customvalues.FirstOrDefault(value => value.PVCustomValueId.Equals(match.Id));

            if (customValue == null)
            {
                continue;
            }

            if (item is TextBox2 textBox)
            {
                textBox.SetText(customValue.PVValue);

                continue;
            }

            if (item is NumericInput numericInput)
            {
                var parsed = default(float);

                // Parsed with the invariant culture to match how SaveCustomValues writes numbers,
                // so "1.5" loads as 1.5 in any locale. Text that does not parse leaves the control
                // unchanged.
                if (float.TryParse(customValue.PVValue, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
                {
                    numericInput.SetValue(parsed);
                }
            }
        }

        // layerTables is first assigned here, so RefreshLayerTables, which reads it, must run
        // after this method.
        this.layerTables = TextGrid.ParseTable(this.Profile.LayerThicknessData);
    }

    /// <summary>
    /// Writes the values of the custom value controls back to the profile
    /// </summary>
    private void SaveCustomValues()
    {
        // A control updates the profile value that has its id when one exists. Otherwise, if the
        // machine defines that id, a new profile value is created with the machine's variable name
        // and added. A control that matches neither is skipped, and its value is not saved.
        foreach (var item in this.customValueControls)
        {
            var match = new { Id = Guid.Parse(item.GetName()) };

            var profileValue =
                this.Profile.customvalues.FirstOrDefault(value => value.PVCustomValueId.Equals(match.Id));

            var machineValue = this.machine.customvalues.FirstOrDefault(value => value.VId == match.Id);

            if (profileValue != null)
            {
                if (item is TextBox2 textBox)
                {
                    profileValue.PVValue = textBox.GetText();
                }
                else if (item is NumericInput numericInput)
                {
                    // The number is formatted with a pooled format string and any comma is turned
                    // into a dot, so a locale that writes 1,5 still stores 1.5, which
                    // LoadCustomValues parses back with the invariant culture.
                    profileValue.PVValue = numericInput.GetValue().ToString(StringPool.GetString(313605867)).Replace(',', '.');
                }
            }
            else if (machineValue != null)
            {
                profileValue = new MiteZa.fsettings.PrintProfileCustomValues
                {
                    PVCustomValueId = match.Id,
                    PVVariableName = machineValue.VVariableName
                };

                if (item is TextBox2 textBox)
                {
                    profileValue.PVValue = textBox.GetText();
                }
                else if (item is NumericInput numericInput)
                {
                    profileValue.PVValue = numericInput.GetValue().ToString(StringPool.GetString(313605867)).Replace(',', '.');
                }

                this.Profile.customvalues.Add(profileValue);
            }
        }

        // In text mode the text box holds the current tables, so the list is read from it first.
        if (this.editAsTextCheck.GetIsSelected())
        {
            this.layerTables = TextGrid.ParseTable(this.layerTableTextBox.GetText());
        }

        // Every entry of layerTables is written, including data rows with fewer than two cells
        // that the list view does not show.
        this.Profile.LayerThicknessData = TextGrid.FormatTables(this.layerTables);
    }

    /// <summary>
    /// Adds the event handlers of the layer table controls
    /// </summary>
    private void AttachLayerTableHandlers()
    {

        this.layerTableList.AddProgressChanged((sender, e) => { });

        this.layerTableList.AddFinished(this.OnLayerTableFinished);

        // A progress event whose sender is a TextGrid opens that row in the editor; other senders
        // are ignored.
        this.layerTableList.AddProgressChanged(
            (sender, e) =>
            {
                if (sender is TextGrid table)
                {
                    this.EditLayerTable(table);
                }
            });

        this.addRowButton.AddNameChanged(this.OnAddRow);

        // Asks for confirmation first, and a refusal changes nothing. Otherwise each table that
        // GetResults returns is removed from layerTables by reference and the view is rebuilt.
        this.removeRowButton.AddNameChanged(
            (sender, e) =>
            {
                if (!AppBootstrap.GetLogger().
                Confirm(ResourceStrings.GetText121(), ResourceStrings.GetText119()))
                {
                    return;
                }

                foreach (var table in this.layerTableList.GetResults())
                {
                    this.layerTables.Remove(table);
                }

                this.RefreshLayerTables();
            });

        this.duplicateRowButton.AddNameChanged(this.OnDuplicateRows);
        this.editRowButton.AddNameChanged(
            (sender, e) =>
            {
                // Reads index 0 without a count check. RefreshLayerTables and OnLayerTableFinished
                // make this button visible only when GetResults holds exactly one item.
                this.EditLayerTable(this.layerTableList.GetResults()[0]);
            });
        this.editHeaderButton.AddNameChanged(this.OnEditHeader);
        this.editAsTextCheck.AddSelectionChanged(this.OnEditAsTextChanged);
    }

    /// <summary>
    /// Opens the editor for one row of the layer thickness table
    /// </summary>
    /// <param name="table"></param>
    private void EditLayerTable(TextGrid table)
    {
        // The dialog gets the header row alongside the row to edit, and the view is rebuilt only
        // if the dialog reports a change.
        var dialog = new ChoiceEditorDialog(this.layerTables[0], table);

        dialog.Update();

        if (dialog.GetIsDirty())
        {
            this.RefreshLayerTables();
        }
    }

    /// <summary>
    /// Rebuilds the layer thickness table from its data
    /// </summary>
    private void RefreshLayerTables()
    {
        // Clears and stops the view, then rebuilds it entirely from layerTables.
        this.layerTableList.ClearItems();
        this.layerTableList.Stop();

        var header = new TextGrid();

        header.SetRows(new System.Collections.Generic.List<string>() { StringPool.GetString(313605856), StringPool.GetString(313605837), StringPool.GetString(313769146) });

        // An empty list gets the default header, which then passes the check below, so no second
        // header is inserted.
        if (this.layerTables.Count == 0)
        {
            this.layerTables.Add(header);
        }

        // If the first entry has fewer than two cells, or different first two cells, it is kept as
        // a data row and a default header is put in front of it. For example, a list that starts
        // with a data row becomes the default header followed by every original entry.
        if (this.layerTables[0].GetRows().Count < 2 ||
            this.layerTables[0].GetRows()[0] != StringPool.GetString(313605856) ||
            this.layerTables[0].GetRows()[1] != StringPool.GetString(313605837))
        {
            this.layerTables.Insert(0, header);
        }

        // One ShowMessage call with 24 and empty text, then one call with 100 for each header
        // cell, where the third argument flags the last cell.
        this.layerTableList.ShowMessage(24, string.Empty, false);
        for (int column = 0; column < this.layerTables[0].GetRows().Count; column++)
        {
            this.layerTableList.ShowMessage(100, this.layerTables[0].GetRows()[column], column == this.layerTables[0].GetRows().Count - 1);
        }

        for (int row = 1; row < this.layerTables.Count; row++)
        {
            // Rows with zero or one cell stay in layerTables but are not listed. A listed row
            // shows its first cell as the item text and its remaining cells as an array.
            if (this.layerTables[row].GetRows().Count > 1)
            {
                this.layerTableList.AddItem(
                                                this.layerTables[row], IconCache.GetIcon(typeof(EmptyDemo), null),
                                                this.layerTables[row].GetRows()[0], this.layerTables[row].GetRows().Skip(1).ToArray());
            }
        }

        if (AppBootstrap.IsCrossPlatform)
        {
            foreach (var label in this.headerLabels)
            {
                label.SetText(string.Empty);
            }

            for (int index = 0; index < this.layerTables[0].GetRows().Count; index++)
            {
                // Stops after eight cells because cell index goes to headerLabels[index + 1] and
                // there are nine labels. A three-cell header fills labels 1 to 3, and the rest
                // stay empty after the clear above.
                if (index == 8)
                {
                    break;
                }

                this.headerLabels[index + 1].SetText(this.layerTables[0].GetRows()[index]);
            }
        }

        // Remove and duplicate need at least one result, and edit needs exactly one;
        // OnLayerTableFinished applies the same rule.
        this.removeRowButton.SetIsVisible(this.layerTableList.GetResults().Count > 0);
        this.editRowButton.SetIsVisible(this.layerTableList.GetResults().Count == 1);
        this.duplicateRowButton.SetIsVisible(this.layerTableList.GetResults().Count > 0);
    }

    /// <summary>
    /// Updates the preview images and the fields that depend on other fields
    /// </summary>
    private void UpdatePreviews()
    {
        if (this.suspendUpdates)
        {
            return;
        }

        // The price formula sink and the currency box are shown only while customOptionCheck is
        // selected.
        this.customExportSink.SetIsVisible(this.customOptionCheck.GetIsSelected());
        this.customTextBox.SetIsVisible(this.customOptionCheck.GetIsSelected());

        this.densityLabel.SetText(MachineHelpers.GetDisplayDensity(this.machine));
        this.priceLabel.SetText(MachineHelpers.FormatPriceLabel(this.machine, this.Profile));

        // The main preview uses the colour as a hex string, together with the thickness, mode, and
        // adaptive minimum and maximum currently in the controls.
        this.previewImage.SetThumbnail(
            this.Profile.RenderPreview(
                100, SkiaHelpers.ToHexString(this.colorField.GetColor()),
                     this.exposureTimeInput.GetValue(),
                     this.layerModeSelector.GetSelectedValue(),
                     this.layerParamInput1.GetValue(),
                     this.layerParamInput2.GetValue()));

        // Only when RightsLayerThickness is 1 or 2 do the four layer mode groups follow the
        // selector, each getting true for SetIsLocked exactly when its mode is selected. Any other
        // value leaves their lock state as it was.
        if (this.Profile.RightsLayerThickness == 1 || this.Profile.RightsLayerThickness == 2)
        {
            this.adaptiveLabel.SetIsLocked(this.layerModeSelector.GetSelectedValue() == MiteZa.fsettings.FLayerMode.AdaptiveOnSurfaceAngle);
            this.formulaLabel.SetIsLocked(this.layerModeSelector.GetSelectedValue() == MiteZa.fsettings.FLayerMode.Formula);
            this.singleLayerLabel.SetIsLocked(this.layerModeSelector.GetSelectedValue() == MiteZa.fsettings.FLayerMode.SingleLayerThickness);
            this.dataTableLabel.SetIsLocked(this.layerModeSelector.GetSelectedValue() == MiteZa.fsettings.FLayerMode.DataTable);
        }

        // The fast lift and retract inputs and the slow retract input follow the two-stage flag,
        // and the slow retract input is hidden because it is computed below.
        var supportEnabled = this.supportCheck.GetIsSelected();
        this.supportInput3.SetIsVisible(false);
        this.supportInput2.SetIsLocked(supportEnabled);
        this.supportInput4.SetIsLocked(supportEnabled);
        this.supportInput6.SetIsLocked(supportEnabled);
        this.supportInput8.SetIsLocked(supportEnabled);
        this.supportInput3.SetIsLocked(supportEnabled);
        this.secondSupportInput3.SetIsVisible(false);
        this.secondSupportInput2.SetIsLocked(supportEnabled);
        this.secondSupportInput4.SetIsLocked(supportEnabled);
        this.secondSupportInput6.SetIsLocked(supportEnabled);
        this.secondSupportInput8.SetIsLocked(supportEnabled);
        this.secondSupportInput3.SetIsLocked(supportEnabled);

        // Slow retract is derived as lift plus fast lift minus fast retract. With 5, 1 and 4 it
        // becomes 2. With a fast retract of 8, the remainder is -2, so slow retract is set to 0
        // and fast retract is lowered to the total of 6.
        var total = this.supportInput1.GetValue() + this.supportInput2.GetValue();
        var remainder = total - this.supportInput4.GetValue();

        if (remainder < 0.0)
        {
            this.supportInput3.SetValue(0.0f);
            this.supportInput4.SetValue(total);
        }
        else
        {
            this.supportInput3.SetValue(remainder);
        }

        // The bottom-layer inputs get the same derivation and clamping.
        total = this.secondSupportInput1.GetValue() + this.secondSupportInput2.GetValue();
        remainder = total - this.secondSupportInput4.GetValue();

        if (remainder < 0.0)
        {
            this.secondSupportInput3.SetValue(0.0f);
            this.secondSupportInput4.SetValue(total);
        }
        else
        {
            this.secondSupportInput3.SetValue(remainder);
        }

        // The two diagrams differ only in their inputs and the final flag: false for the normal
        // set and true for the bottom set.
        this.supportDiagramImage.SetThumbnail(
            PrintProfile.RenderSupportDiagram(
                330, 120, SkiaSharp.SKColors.DarkSlateGray,
                    this.colorField.GetColor(), this.supportCheck.GetIsSelected(),
                    this.supportInput1.GetValue(),
                    this.supportInput2.GetValue(), this.supportInput3.GetValue(),
                    this.supportInput4.GetValue(), this.supportInput5.GetValue(),
                    this.supportInput6.GetValue(), this.supportInput7.GetValue(),
                    this.supportInput8.GetValue(), false));

        this.secondSupportDiagramImage.SetThumbnail(
            PrintProfile.RenderSupportDiagram(
                330, 120, SkiaSharp.SKColors.DarkSlateGray,
                    this.colorField.GetColor(), this.supportCheck.GetIsSelected(),
                    this.secondSupportInput1.GetValue(),
                    this.secondSupportInput2.GetValue(), this.secondSupportInput3.GetValue(),
                    this.secondSupportInput4.GetValue(), this.secondSupportInput5.GetValue(),
                    this.secondSupportInput6.GetValue(), this.secondSupportInput7.GetValue(),
                    this.secondSupportInput8.GetValue(), true));

        this.circleImage.SetThumbnail(
            PrintProfile.RenderCircleGuide(
                this.circleInput.GetValue(),
                ProfileSettingsPage.previewWidth, ProfileSettingsPage.previewHeight));

        this.circleOptionInput.SetIsVisible(this.circleCheck.GetIsSelected());

        this.shapeImage.SetThumbnail(
            PrintProfile.RenderShapeGuide(
                ProfileSettingsPage.previewWidth, ProfileSettingsPage.previewHeight,
                this.shapeInputX.GetValue(), this.shapeInputY.GetValue(),
                this.shapeInputZ.GetValue()));

        // The three shrinkage labels repeat the scale values in a pooled number format.
        this.shapeLabelX.SetText(this.shapeInputX.GetValue().ToString(StringPool.GetString(313764334)));

        this.shapeLabelY.SetText(this.shapeInputY.GetValue().ToString(StringPool.GetString(313764334)));

        this.shapeLabelZ.SetText(this.shapeInputZ.GetValue().ToString(StringPool.GetString(313764334)));

        // The scale inputs are visible only while shrinkage correction is selected; the labels
        // above stay visible.
        this.shapeInputX.SetIsVisible(this.shapeCheck.GetIsSelected());
        this.shapeInputY.SetIsVisible(this.shapeCheck.GetIsSelected());
        this.shapeInputZ.SetIsVisible(this.shapeCheck.GetIsSelected());

        var pitch = MachineHelpers.GetPixelPitch(this.machine);
        // Gives the compensation in pixel steps: the offset divided by the horizontal pixel pitch
        // and rounded, so 0.1 over 0.05 gives 2. The label stays empty on SLA machines.
        var steps = (int)Math.Round(this.offsetInput.GetValue() / pitch.VectorX);
        this.stepsLabel.SetText(this.machine.Type == MiteZa.fsettings.MachineType.SLA ? string.Empty :
            StringPool.GetString(313605815) + steps + StringPool.GetString(313605800));

        var offset = new CompensatedOffset((double)this.offsetInput.GetValue());

        this.compensationImage.SetThumbnail(offset.RenderCompensationBitmap(ProfileSettingsPage.previewWidth, ProfileSettingsPage.previewHeight, MachineHelpers.GetPixelPitch(this.machine).VectorX));

        this.compensationInput1.SetIsVisible(this.compensationCheck.GetIsSelected());
        this.compensationInput2.SetIsVisible(this.compensationCheck.GetIsSelected());

        this.antiAliasingImage.SetThumbnail(
            PrintProfile.RenderAntiAliasingSample(
                this.antiAliasingSelector.GetSelectedValue(),
                ProfileSettingsPage.previewWidth, ProfileSettingsPage.previewHeight));

        this.angleImage.SetThumbnail(PrintProfile.RenderAngleGuide(ProfileSettingsPage.previewWidth, ProfileSettingsPage.previewHeight));
        // The dither preview is square, previewWidth on both sides, with the pixel pitch scaled by
        // 100.
        this.ditherImage.SetThumbnail(
            (new DitheredOvalMask(
                ProfileSettingsPage.previewWidth, ProfileSettingsPage.previewWidth, MachineHelpers.GetPixelPitch(this.machine).VectorX * 100.0f,
                this.ditherInput.GetValue(),
                this.ditherSecondInput.GetValue(),
                0, this.ditherCheck.GetIsSelected())).RenderMask());

        // The skip count and percentage inputs are shown only while the wall thickness is above
        // zero.
        this.ditherEditor.SetIsVisible(this.ditherInput.GetValue() > 0f);
        this.ditherSecondInput.SetIsVisible(this.ditherInput.GetValue() > 0f);

        // The count depends only on the three measure inputs, whatever the lock state of their
        // controls.
        var layerCount = PrintProfile.CountAdaptiveLayers(this.measureInput1.GetValue(),
                                          this.measureInput2.GetValue(),
                                          this.measureInput3.GetValue());

        this.adaptiveLayerCountLabel.SetText(
                StringPool.GetString(313605786) + layerCount.ToString() +
                StringPool.GetString(313760837) + ResourceStrings.LocalizedString1202());

        // Each speed label shows the speed times 60, so an input of 2.5 reads as 150 before the
        // pooled suffix.
        this.speedLabel1.SetText((this.speedInput1.GetValue() * 60f).ToString(StringPool.GetString(313763240)) + StringPool.GetString(313605777));
        this.speedLabel2.SetText((this.speedInput2.GetValue() * 60f).ToString(StringPool.GetString(313763240)) + StringPool.GetString(313605777));
        this.speedLabel3.SetText((this.speedInput3.GetValue() * 60f).ToString(StringPool.GetString(313763240)) + StringPool.GetString(313605777));

        // The measurement inputs and their labels get the negated custom-offsets flag, while the
        // custom offsets grid gets the flag itself, so the two groups always end in opposite lock
        // states.
        this.measureLabel1.SetIsLocked(!this.autoMeasureCheck.GetIsSelected());
        this.measureInput1.SetIsLocked(!this.autoMeasureCheck.GetIsSelected());

        this.measureLabel2.SetIsLocked(!this.autoMeasureCheck.GetIsSelected());
        this.measureInput2.SetIsLocked(!this.autoMeasureCheck.GetIsSelected());

        this.measureLabel4.SetIsLocked(!this.autoMeasureCheck.GetIsSelected());
        this.measureInput3.SetIsLocked(!this.autoMeasureCheck.GetIsSelected());

        this.measureLabel3.SetIsLocked(!this.autoMeasureCheck.GetIsSelected());
        this.adaptiveLayerCountLabel.SetIsLocked(!this.autoMeasureCheck.GetIsSelected());

        this.measurementGrid.SetIsLocked(this.autoMeasureCheck.GetIsSelected());

        // The scale is sized from the image's own width and order values and drawn from the three
        // measure inputs, the inside-walls flag, the custom-offsets flag and the custom offsets
        // text.
        var measurementBitmap = PrintProfile.RenderMeasurementScale(
                    this.measurementImage.GetWidth(),
                    this.measurementImage.GetOrder(),
                    this.measureInput2.GetValue(),
                    this.measureInput1.GetValue(),
                    this.measureInput3.GetValue(),
                    this.measurementCheck.GetIsSelected(),
                    this.autoMeasureCheck.GetIsSelected(),
                    this.measurementTextBox.GetText());

        this.measurementImage.SetThumbnail(measurementBitmap);
    }

    protected override void OnSecondaryChanged(object sender, System.EventArgs e)
    {

    }

    /// <summary>
    /// Writes the values of the controls back to the profile
    /// </summary>
    /// <param name="sender">object created the event</param>
    /// <param name="e">base arguments</param>
    protected override void OnPrimaryChanged(object sender, System.EventArgs e)
    {
        // Name-matched controls are written first, then the custom values and the layer table,
        // which have no matching property names. IsLoaded turns true only after both steps return.
        ReflectionMapper.WriteParameters(this.Profile, this.baseControl);

        this.SaveCustomValues();

        this.IsLoaded = true;
    }

    /// <summary>
    /// Updates the state of the row buttons of the layer table
    /// </summary>
    private void OnLayerTableFinished(object sender, System.EventArgs e)
    {
        this.removeRowButton.SetIsVisible(this.layerTableList.GetResults().Count > 0);
        this.editRowButton.SetIsVisible(this.layerTableList.GetResults().Count == 1);
        this.duplicateRowButton.SetIsVisible(this.layerTableList.GetResults().Count > 0);
    }

    /// <summary>
    /// Adds a new row to the layer table
    /// </summary>
    private void OnAddRow(object sender, System.EventArgs e)
    {
        var row = new TextGrid();

        row.SetRows(new System.Collections.Generic.List<string>());

        // The new row has one cell per header column, each holding its column index as text, so a
        // three-column header gives 0, 1 and 2. This relies on layerTables[0] existing, which
        // RefreshLayerTables ensures.
        for (int index = 0; index < this.layerTables[0].GetRows().Count; index++)
        {
            row.GetRows().Add(index.ToString());
        }

        this.layerTables.Add(row);

        // The view is refreshed first so the row is listed, and then the row is opened for
        // editing; the editor refreshes again only if it changes the row.
        this.RefreshLayerTables();
        this.EditLayerTable(row);
    }

    /// <summary>
    /// Duplicates the selected rows of the layer table
    /// </summary>
    private void OnDuplicateRows(object sender, System.EventArgs e)
    {
        foreach (var table in this.layerTableList.GetResults())
        {
            // Clones are appended at the end of the list, not next to their source rows.
            this.layerTables.Add(table.Clone());
        }

        this.RefreshLayerTables();
    }

    /// <summary>
    /// Edits the header row of the layer table
    /// </summary>
    private void OnEditHeader(object sender, System.EventArgs e)
    {
        var dialog = new LabelDialog(ResourceStrings.ResourceString212(), this.layerTables[0].ToString());

        dialog.Update();

        // A null or empty label changes nothing.
        if (!string.IsNullOrEmpty(dialog.GetLabel()))
        {
            // Splits on spaces and drops empty parts, so "a  b c" yields three columns. At least
            // two columns are needed, and the first two must equal the fixed header strings. Each
            // failure shows its own error and leaves the table unchanged.
            var columns = dialog.GetLabel().Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (columns.Length < 2)
            {
                AppBootstrap.GetLogger().
                    ShowError(StringPool.GetString(313605761));
                return;
            }

            if (columns[0] != StringPool.GetString(313605856))
            {
                AppBootstrap.GetLogger().
                    ShowError(StringPool.GetString(313605933));
                return;
            }

            if (columns[1] != StringPool.GetString(313605837))
            {
                AppBootstrap.GetLogger().
                    ShowError(StringPool.GetString(313605888));
                return;
            }

            this.layerTables[0].SetRows(columns.ToList());

            // Every data row is resized to the new column count so that the rows and the header
            // stay aligned.
            for (int row = 1; row < this.layerTables.Count; row++)
            {
                this.layerTables[row].ResizeRows(columns.Length);
            }

            this.RefreshLayerTables();
        }
    }

    /// <summary>
    /// Switches the layer table between text editing and the table view
    /// </summary>
    private void OnEditAsTextChanged(object sender, System.EventArgs e)
    {
        // Entering text mode copies the tables into the text box and hides all five row buttons.
        if (this.editAsTextCheck.GetIsSelected())
        {
            this.layerTableTextBox.SetText(TextGrid.FormatTables(this.layerTables));
            this.removeRowButton.SetIsVisible(false);
            this.editRowButton.SetIsVisible(false);
            this.duplicateRowButton.SetIsVisible(false);
            this.editHeaderButton.SetIsVisible(false);
            this.addRowButton.SetIsVisible(false);
        }
        else
        {
            // Leaving text mode parses the text back and replaces layerTables; RefreshLayerTables
            // then restores the header if the text lost it.
            this.layerTables = TextGrid.ParseTable(this.layerTableTextBox.GetText());
            this.removeRowButton.SetIsVisible(this.layerTableList.GetResults().Count > 0);
            this.editRowButton.SetIsVisible(this.layerTableList.GetResults().Count == 1);
            this.duplicateRowButton.SetIsVisible(this.layerTableList.GetResults().Count > 0);
            this.editHeaderButton.SetIsVisible(true);
            this.addRowButton.SetIsVisible(true);
            this.RefreshLayerTables();
        }

        // The text box gets the text-mode flag and the list gets its negation, so the two always
        // end in opposite lock states.
        this.layerTableTextBox.SetIsLocked(this.editAsTextCheck.GetIsSelected());
        this.layerTableList.SetIsLocked(!this.editAsTextCheck.GetIsSelected());
    }
}

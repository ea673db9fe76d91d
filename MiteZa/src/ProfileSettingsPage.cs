/*
 * Builds the profile settings page. A factory from AppBootstrap creates each control, names it
 * after the PrintProfile property it edits, and nests it in group sections and grids inside one
 * list host. Shared helpers attach a preview refresh handler to every numeric, integer and check
 * control they create, and a few controls get extra handlers for dialogs and warnings. After the
 * layout is built, the constructor loads values in a fixed order (colour, mapped properties,
 * custom values, layer table) with previews held back, then draws the previews once. The view's
 * execute test is tied to a non-empty profile name.
 */
using System;
using System.Collections.Generic;
using MiteZa.fsettings;

internal sealed partial class ProfileSettingsPage : ControlPanelBase
{
    /// <summary>
    /// Each mapped control is named after the PrintProfile property it edits, since
    /// ReflectionMapper matches controls to properties by name.
    /// </summary>
    public ProfileSettingsPage(IPanelView view, PrintProfile profile, Machine machine) : base(view, profile.PName, true, true, false)
    {
        // Both fields are set first because the handler objects and the later load steps read
        // them.
        this.Profile = profile;
        this.machine = machine;
        // Every control below comes from this factory.
        IServiceFactory f = AppBootstrap.ViewRegistry;
        // The handlers receive the page and the profile before any control exists that could raise
        // an event into them.
        ProfileEventHandlers handlers = new ProfileEventHandlers { Owner = this, Profile = profile };
        // The folder handlers reach the page through handlers.Owner and list the same types that
        // OpenHelpLink offers.
        FolderEventHandlers folders = new FolderEventHandlers { Handlers = handlers, FolderTypes = TemplateRenderer.poleTypyPolozekInstance };
        // Numeric inputs range from -100000 to 100000 in steps of 0.01, start at 0, and refresh
        // the previews on every change.
        NumericInput Num(string name) { NumericInput c = f.CreateBoxItem(name, 0f, -100000f, 100000f, 0.01f, string.Empty, string.Empty); c.AddValueChangedHandler(handlers.OnSettingChanged01); return c; }
        // Integer editors range from 0 to 1000000 in steps of 1 and refresh the previews through
        // their own shared handler.
        IntEditor Int(string name) { IntEditor c = f.CreateRangeItem(name, 0, 0, 1000000, 1, string.Empty, string.Empty); c.AddChanged(handlers.OnSettingChanged02); return c; }
        // Check boxes start unselected and refresh the previews when their selection changes.
        IPreviewItem Check(string name) { IPreviewItem c = f.CreatePreviewItem(name, string.Empty, false, string.Empty); c.AddSelectionChanged(handlers.OnSettingChanged03); return c; }
        StatusLabel Text() => f.CreateFolderItem(string.Empty);
        ImageView Image() => f.CreateImageItem(previewWidth, previewHeight, null, null, null);
        Label2 Group() => f.CreateGroupItem(string.Empty, null);
        // Creates a single-column grid with one row per argument, in the order given.
        GridLayout Grid(params object[] rows)
        {
            GridLayout grid = f.CreateMultiGroupItem(null);
            grid.AddColumns(new float[] { 100f });
            foreach (object row in rows)
                grid.AddRow(row);
            return grid;
        }

        // General: name, preview, price and colour.
        this.previewImage = f.CreateImageItem(defaultSize, defaultSize, null, null, null);
        this.sectionLabel01 = Group();
        // ValidateProfileName checks the text of this box.
        this.profileNameTextBox = f.CreateTextItem(nameof(PrintProfile.PName), profile.PName);
        this.sectionLabel02 = Group();
        this.numericInput01 = Num(nameof(PrintProfile.Cost));
        this.customTextBox = f.CreateTextItem(nameof(PrintProfile.CostCurrency), profile.CostCurrency);
        this.numericInput02 = Num(nameof(PrintProfile.Density));
        // Starts grey; the profile colour is applied later, and only if it parses.
        this.colorField = f.CreateColorItem(nameof(PrintProfile.Color), SkiaSharp.SKColors.Gray, false);
        this.colorField.AddColorChanged(handlers.OnSettingChanged04);
        // In UpdatePreviews, this check decides whether the formula sink and the currency box are
        // shown.
        this.customOptionCheck = Check(nameof(PrintProfile.OverridePrice));
        this.customExportSink = f.CreatePathItem(nameof(PrintProfile.PriceFormula), profile.PriceFormula);
        this.priceLabel = Text();
        this.densityLabel = Text();
        this.grid02 = Grid(this.profileNameTextBox);
        this.sectionLabel01.AddChild(this.grid02);
        this.grid03 = Grid(this.numericInput01, this.customTextBox, this.numericInput02, this.colorField, this.customOptionCheck, this.customExportSink, this.priceLabel, this.densityLabel);
        this.sectionLabel02.AddChild(this.grid03);
        this.grid01 = f.CreateMultiGroupItem(null);
        // Two columns: the preview at defaultSize, then the general section.
        this.grid01.AddColumn(2, true, defaultSize);
        this.grid01.AddColumn(2, false, 100f);
        this.grid01.AddRow(this.previewImage, this.sectionLabel01);

        // Layer thickness: mode, single thickness, adaptive bounds, formulas and data table.
        this.sectionLabel03 = Group();
        // The selected mode decides which of the four thickness groups UpdatePreviews locks.
        this.layerModeSelector = f.CreateEnumItem<FLayerMode>(nameof(PrintProfile.LayerMode), string.Empty);
        this.layerModeSelector.AddSelectionListener(handlers.OnSettingChanged05);
        this.singleLayerLabel = Group();
        // ApplyFilterOptions seeds the calibration panel from this control and may overwrite it
        // with the returned dose.
        this.exposureTimeInput = Num(nameof(PrintProfile.LayerThickness));
        this.adaptiveLabel = Group();
        this.check01 = Check(nameof(PrintProfile.AdaptiveLayerThicknessSkipBottomLayers));
        this.layerParamInput1 = Num(nameof(PrintProfile.AdaptiveLayerThicknessMin));
        this.layerParamInput2 = Num(nameof(PrintProfile.AdaptiveLayerThicknessMax));
        this.intEditor01 = Int(nameof(PrintProfile.AdaptiveLayerExposureMin));
        this.intEditor02 = Int(nameof(PrintProfile.AdaptiveLayerExposureMax));
        this.adaptiveExposureSelector = f.CreateEnumItem<AdaptiveLayerExposureType>(nameof(PrintProfile.AdaptiveLayerExposureType), string.Empty);
        this.adaptiveExposureSelector.AddSelectionListener(handlers.OnSettingChanged06);
        this.formulaLabel = Group();
        this.firstFolderSink = f.CreatePathItem(nameof(PrintProfile.LayerThicknessFormula), profile.LayerThicknessFormula);
        this.secondFolderSink = f.CreatePathItem(nameof(PrintProfile.ExposureTimeFormula), profile.ExposureTimeFormula);
        this.dataTableLabel = Group();
        // The table text box and its mode check have empty names, so they match no property;
        // SaveCustomValues stores the table instead.
        this.layerTableTextBox = f.CreateTextItem(string.Empty, string.Empty);
        this.editAsTextCheck = f.CreatePreviewItem(string.Empty, string.Empty, false, string.Empty);
        this.layerTableList = f.CreateRenderJob<TextGrid>(defaultSize);
        this.addRowButton = f.CreateFileEntry(null, string.Empty, IconCache.GetIcon(typeof(EmptyDemo), null), null);
        this.duplicateRowButton = f.CreateFileEntry(null, string.Empty, null, null);
        this.editRowButton = f.CreateFileEntry(null, string.Empty, null, null);
        this.editHeaderButton = f.CreateFileEntry(null, ResourceStrings.ResourceString212(), null, null);
        this.removeRowButton = f.CreateFileEntry(null, string.Empty, null, null);
        this.headerLabels = new List<StatusLabel>();
        // Nine labels for the nine 10-wide columns of grid09.
        for (int index = 0; index < 9; index++)
            this.headerLabels.Add(Text());
        this.grid09 = f.CreateMultiGroupItem(null);
        this.grid09.AddColumns(new float[] { 10f, 10f, 10f, 10f, 10f, 10f, 10f, 10f, 10f });
        this.grid09.AddRow(this.headerLabels.ToArray());
        this.grid04 = Grid(this.layerModeSelector);
        this.sectionLabel03.AddChild(this.grid04);
        this.grid05 = Grid(this.exposureTimeInput);
        this.singleLayerLabel.AddChild(this.grid05);
        this.grid06 = Grid(this.check01, this.layerParamInput1, this.layerParamInput2, this.adaptiveExposureSelector, this.intEditor01, this.intEditor02);
        this.adaptiveLabel.AddChild(this.grid06);
        this.grid07 = Grid(this.firstFolderSink, this.secondFolderSink);
        this.formulaLabel.AddChild(this.grid07);
        this.grid08 = Grid(this.editAsTextCheck, this.grid09, this.layerTableList, this.layerTableTextBox, this.addRowButton, this.duplicateRowButton, this.editRowButton, this.editHeaderButton, this.removeRowButton);
        this.dataTableLabel.AddChild(this.grid08);

        // Exposure and lift: the two support sets are the normal and the bottom layers.
        this.sectionLabel04 = Group();
        this.intEditor03 = Int(nameof(PrintProfile.TransitionLayers));
        this.check02 = Check(nameof(PrintProfile.AverageLayerTimeAsOverridePrintTime));
        this.sectionLabel05 = Group();
        this.sectionLabel06 = Group();
        this.sectionLabel07 = Group();
        this.supportCheck = Check(nameof(PrintProfile.TwoStageLifting));
        this.intEditor04 = Int(nameof(PrintProfile.ExposureTimeBottom));
        this.intEditor05 = Int(nameof(PrintProfile.ExposureNrOfBottomLayers));
        this.fileEntry01 = f.CreateFileEntry(null, ResourceStrings.GetText221(), null, null);
        // Opens the exposure calibration panel.
        this.fileEntry01.AddNameChanged(handlers.ApplyFilterOptions);
        // Receives the truncated energy from the calibration panel.
        this.exposureEnergyEditor = Int(nameof(PrintProfile.ExposureTime));
        this.intEditor06 = Int(nameof(PrintProfile.ExposureOffTimeBetweenLayers));
        this.intEditor07 = Int(nameof(PrintProfile.RestTimeBeforeLift));
        this.intEditor08 = Int(nameof(PrintProfile.RestTimeAfterLift));
        // The order of these eight inputs matters: UpdatePreviews derives the third from the
        // first, second and fourth, and passes all eight to the diagram in this order.
        this.supportInput1 = Num(nameof(PrintProfile.ZLiftDistance));
        this.supportInput2 = Num(nameof(PrintProfile.ZLiftDistanceFast));
        this.supportInput3 = Num(nameof(PrintProfile.ZLiftDistanceRetractSlow));
        this.supportInput4 = Num(nameof(PrintProfile.ZLiftDistanceRetractFast));
        this.supportInput5 = Num(nameof(PrintProfile.ZLiftSpeed));
        this.supportInput6 = Num(nameof(PrintProfile.ZLiftSpeedFast));
        this.supportInput7 = Num(nameof(PrintProfile.ZLiftSpeedRetract));
        this.supportInput8 = Num(nameof(PrintProfile.ZLiftSpeedRetractFast));
        this.supportDiagramImage = f.CreateImageItem(330, 120, null, null, null);
        this.intEditor09 = Int(nameof(PrintProfile.ExposureOffTimeBetweenLayersBottom));
        this.intEditor10 = Int(nameof(PrintProfile.RestTimeBeforeLiftBottom));
        this.intEditor11 = Int(nameof(PrintProfile.RestTimeAfterLiftBottom));
        this.intEditor12 = Int(nameof(PrintProfile.AverageLayerTime));
        // The bottom-layer set follows the same order, which the second diagram and the bottom
        // derivation rely on.
        this.secondSupportInput1 = Num(nameof(PrintProfile.ZLiftDistanceBottom));
        this.secondSupportInput2 = Num(nameof(PrintProfile.ZLiftDistanceFastBottom));
        this.secondSupportInput3 = Num(nameof(PrintProfile.ZLiftDistanceRetractSlowBottom));
        this.secondSupportInput4 = Num(nameof(PrintProfile.ZLiftDistanceRetractFastBottom));
        this.secondSupportInput5 = Num(nameof(PrintProfile.ZLiftSpeedBottom));
        this.secondSupportInput6 = Num(nameof(PrintProfile.ZLiftSpeedFastBottom));
        this.secondSupportInput7 = Num(nameof(PrintProfile.ZLiftSpeedRetractBottom));
        this.secondSupportInput8 = Num(nameof(PrintProfile.ZLiftSpeedRetractFastBottom));
        this.secondSupportDiagramImage = f.CreateImageItem(330, 120, null, null, null);
        this.grid10 = Grid(this.intEditor03, this.check02, this.intEditor12);
        this.sectionLabel04.AddChild(this.grid10);
        this.grid11 = Grid(this.exposureEnergyEditor, this.fileEntry01, this.intEditor04, this.intEditor05, this.supportCheck);
        this.sectionLabel05.AddChild(this.grid11);
        this.grid12 = Grid(this.intEditor06, this.intEditor07, this.intEditor08, this.supportInput1, this.supportInput2, this.supportInput3, this.supportInput4, this.supportInput5, this.supportInput6, this.supportInput7, this.supportInput8);
        // Two equal columns put the inputs beside their diagram.
        this.grid13 = f.CreateMultiGroupItem(null);
        this.grid13.AddColumns(new float[] { 50f, 50f });
        this.grid13.AddRow(this.grid12, this.supportDiagramImage);
        this.sectionLabel06.AddChild(this.grid13);
        this.grid31 = Grid(this.intEditor09, this.intEditor10, this.intEditor11, this.secondSupportInput1, this.secondSupportInput2, this.secondSupportInput3, this.secondSupportInput4, this.secondSupportInput5, this.secondSupportInput6, this.secondSupportInput7, this.secondSupportInput8);
        this.grid14 = f.CreateMultiGroupItem(null);
        this.grid14.AddColumns(new float[] { 50f, 50f });
        this.grid14.AddRow(this.grid31, this.secondSupportDiagramImage);
        this.sectionLabel07.AddChild(this.grid14);

        // Z bleed correction.
        this.sectionLabel08 = Group();
        this.circleInput = Num(nameof(PrintProfile.ZBleedCorrection));
        this.circleCheck = Check(nameof(PrintProfile.ZBleedIgnoreBottom));
        this.circleImage = Image();
        this.circleOptionInput = Num(nameof(PrintProfile.ZBleedBottomVerticesMargin));
        this.numericInput03 = Num(nameof(PrintProfile.ZBleedMaxZNormal));
        this.numericInput04 = Num(nameof(PrintProfile.ZBleedMinSurface));
        this.grid15 = Grid(this.circleImage, this.circleInput, this.circleCheck, this.circleOptionInput, this.numericInput03, this.numericInput04);
        this.sectionLabel08.AddChild(this.grid15);

        // Shrinkage correction.
        this.sectionLabel09 = Group();
        this.shapeCheck = Check(nameof(PrintProfile.ShrinkageScaleCorrection));
        this.shapeInputX = Num(nameof(PrintProfile.ShrinkageScaleX));
        this.shapeInputY = Num(nameof(PrintProfile.ShrinkageScaleY));
        this.shapeInputZ = Num(nameof(PrintProfile.ShrinkageScaleZ));
        this.shapeLabelX = Text();
        this.shapeLabelY = Text();
        this.shapeLabelZ = Text();
        this.shapeImage = Image();
        this.grid16 = Grid(this.shapeImage, this.shapeCheck, this.shapeInputX, this.shapeLabelX, this.shapeInputY, this.shapeLabelY, this.shapeInputZ, this.shapeLabelZ);
        this.sectionLabel09.AddChild(this.grid16);

        // XY compensation.
        this.sectionLabel10 = Group();
        this.offsetInput = Num(nameof(PrintProfile.XYCompensation));
        this.numericInput05 = Num(nameof(PrintProfile.XYCompensationBottom));
        this.thirdFolderSink = f.CreatePathItem(nameof(PrintProfile.XYCompensationFormula), profile.XYCompensationFormula);
        this.stepsLabel = Text();
        this.check03 = Check(nameof(PrintProfile.XYCompensationTransitionLayers));
        this.check04 = Check(nameof(PrintProfile.XYCompensationSkipSupports));
        // This check also gets the shared refresh from Check, so a change runs both handlers.
        this.check04.AddSelectionChanged(handlers.CheckSourceBeforeRefresh);
        this.compensationImage = Image();
        this.compensationCheck = Check(nameof(PrintProfile.XYCompensationUseInside));
        this.compensationInput1 = Num(nameof(PrintProfile.XYCompensationInside));
        this.compensationInput2 = Num(nameof(PrintProfile.XYCompensationBottomInside));
        this.grid17 = Grid(this.compensationImage, this.offsetInput, this.stepsLabel, this.numericInput05, this.check03, this.check04);
        this.grid18 = Grid(this.compensationCheck, this.compensationInput1, this.compensationInput2, this.thirdFolderSink);
        this.sectionLabel10.AddChild(this.grid17);
        this.sectionLabel10.AddChild(this.grid18);

        // Anti-aliasing.
        this.sectionLabel11 = Group();
        this.antiAliasingImage = Image();
        this.antiAliasingSelector = f.CreateEnumItem<AntiAliasing>(nameof(PrintProfile.AntiAliasing), string.Empty);
        this.antiAliasingSelector.AddSelectionListener(handlers.OnSettingChanged07);
        this.grid19 = Grid(this.antiAliasingImage);
        this.grid20 = Grid(this.antiAliasingSelector);
        this.sectionLabel11.AddChild(this.grid19);
        this.sectionLabel11.AddChild(this.grid20);
        this.sectionLabel12 = Group();
        this.check05 = Check(nameof(PrintProfile.AntiAliasing3d));
        this.grid21 = Grid(this.check05);
        this.sectionLabel12.AddChild(this.grid21);

        // Curve reduction.
        this.sectionLabel13 = Group();
        this.angleImage = Image();
        this.numericInput06 = Num(nameof(PrintProfile.CurveReductionEpsilon));
        this.grid22 = Grid(this.angleImage);
        this.grid23 = Grid(this.numericInput06);
        this.sectionLabel13.AddChild(this.grid22);
        this.sectionLabel13.AddChild(this.grid23);

        // Pixel dimming.
        this.sectionLabel14 = Group();
        // Square, using previewWidth for both sides to match the dither preview UpdatePreviews
        // draws.
        this.ditherImage = f.CreateImageItem(previewWidth, previewWidth, null, null, null);
        this.ditherInput = Num(nameof(PrintProfile.PixelDimmingWallThickness));
        this.ditherEditor = Int(nameof(PrintProfile.PixelDimmingSkipBottomLayers));
        this.ditherSecondInput = Num(nameof(PrintProfile.PixelDimmingPct));
        this.ditherCheck = Check(nameof(PrintProfile.PixelDimmingUseGrid));
        this.grid24 = Grid(this.ditherImage);
        this.grid25 = Grid(this.ditherInput, this.ditherSecondInput, this.ditherEditor, this.ditherCheck);
        this.sectionLabel14.AddChild(this.grid24);
        this.sectionLabel14.AddChild(this.grid25);

        // Non-linear grey scale filter.
        this.sectionLabel15 = Group();
        this.grayScaleFilterTextBox = f.CreateTextItem(nameof(PrintProfile.NonLinearGrayScaleFilter), profile.NonLinearGrayScaleFilter);
        this.check06 = Check(nameof(PrintProfile.NonLinearGrayScaleFilterActive));
        this.fileEntry02 = f.CreateFileEntry(null, string.Empty, null, null);
        // Opens the machine setup panel that fills the filter path and formula.
        this.fileEntry02.AddNameChanged(handlers.ApplyGrayScaleFormula);
        this.grid26 = Grid(this.check06, this.grayScaleFilterTextBox, this.fileEntry02);
        this.sectionLabel15.AddChild(this.grid26);

        // SLA walls, custom offsets and measurement scale.
        this.sectionLabel16 = Group();
        // The state of this check decides which measurement controls UpdatePreviews locks.
        this.autoMeasureCheck = Check(nameof(PrintProfile.SLAUseCustomOffsets));
        this.measureLabel1 = Text();
        this.measureInput1 = Num(nameof(PrintProfile.SLASpotSize));
        this.measureLabel2 = Text();
        this.measureInput2 = Num(nameof(PrintProfile.SLAInnerWallLineWidth));
        this.measureLabel3 = Text();
        this.measureLabel4 = Text();
        this.measureInput3 = Num(nameof(PrintProfile.SLAWallThickness));
        this.adaptiveLayerCountLabel = Text();
        this.measurementImage = f.CreateImageItem(330, 120, null, null, null);
        this.statusLabel01 = Text();
        this.measurementTextBox = f.CreateTextItem(nameof(PrintProfile.SLACustomOffsets), profile.SLACustomOffsets);
        // Text boxes get no handler from the factory, so this one is wired by hand; the
        // measurement scale is drawn from its text.
        this.measurementTextBox.AddChanged(handlers.OnSettingChanged08);
        this.statusLabel02 = Text();
        this.textBox01 = f.CreateTextItem(nameof(PrintProfile.SLACustomOffsetsSupports), profile.SLACustomOffsetsSupports);
        this.check07 = Check(nameof(PrintProfile.SLAOutputOriginalMeshContour));
        this.measurementCheck = Check(nameof(PrintProfile.SLAWallsStartFromInside));
        this.check08 = Check(nameof(PrintProfile.SLASkipSupports));
        this.check09 = Check(nameof(PrintProfile.SLARandomNextPoint));
        this.measurementGrid = Grid(this.statusLabel01, this.measurementTextBox, this.statusLabel02, this.textBox01);
        this.grid27 = Grid(this.measurementImage, this.autoMeasureCheck, this.measureLabel1, this.measureInput1, this.measureLabel2, this.measureInput2, this.measureLabel4, this.measureInput3, this.measureLabel3, this.adaptiveLayerCountLabel, this.measurementGrid, this.check07, this.measurementCheck, this.check08, this.check09);
        this.sectionLabel16.AddChild(this.grid27);

        // SLA infill and smoothing.
        this.sectionLabel17 = Group();
        this.check10 = Check(nameof(PrintProfile.SLAInfill));
        this.numericInput07 = Num(nameof(PrintProfile.SLAInfillPct));
        this.numericInput08 = Num(nameof(PrintProfile.SLAInfillPctTopBottomSkin));
        this.numericInput09 = Num(nameof(PrintProfile.SLAWallOverlap));
        this.check11 = Check(nameof(PrintProfile.SLACornerSmoothing));
        this.check12 = Check(nameof(PrintProfile.SLAHatchSmoothing));
        this.grid28 = Grid(this.check10, this.numericInput07, this.numericInput08, this.numericInput09, this.check11, this.check12);
        this.sectionLabel17.AddChild(this.grid28);

        // SLA speeds; the labels show each speed per minute.
        this.sectionLabel18 = Group();
        this.intEditor13 = Int(nameof(PrintProfile.SLANrOfBottomLayers));
        this.speedInput1 = Num(nameof(PrintProfile.SLASpeedBottom));
        this.speedInput2 = Num(nameof(PrintProfile.SLASpeedNormal));
        this.numericInput10 = Num(nameof(PrintProfile.SLASpeedAdaptiveLayersMin));
        this.numericInput11 = Num(nameof(PrintProfile.SLASpeedAdaptiveLayersMax));
        this.speedInput3 = Num(nameof(PrintProfile.SLASpeedTravel));
        this.speedLabel1 = Text();
        this.speedLabel2 = Text();
        this.speedLabel3 = Text();
        this.grid29 = Grid(this.intEditor13, this.speedInput1, this.speedLabel1, this.speedInput2, this.speedLabel2, this.numericInput10, this.numericInput11, this.speedInput3, this.speedLabel3);
        this.sectionLabel18.AddChild(this.grid29);

        // Custom settings, each labelled with its own key, then the machine's custom values.
        this.sectionLabel19 = Group();
        // Captions come from the profile's own keys and are read once here.
        this.statusLabel03 = f.CreateFolderItem(profile.CustomSetting1Key);
        this.statusLabel04 = f.CreateFolderItem(profile.CustomSetting2Key);
        this.statusLabel05 = f.CreateFolderItem(profile.CustomSetting3Key);
        this.statusLabel06 = f.CreateFolderItem(profile.CustomSetting4Key);
        this.statusLabel07 = f.CreateFolderItem(profile.CustomSetting5Key);
        this.numericInput12 = Num(nameof(PrintProfile.CustomSetting1));
        this.numericInput13 = Num(nameof(PrintProfile.CustomSetting2));
        this.numericInput14 = Num(nameof(PrintProfile.CustomSetting3));
        this.numericInput15 = Num(nameof(PrintProfile.CustomSetting4));
        this.numericInput16 = Num(nameof(PrintProfile.CustomSetting5));
        this.grid30 = f.CreateMultiGroupItem(null);
        this.grid30.AddColumns(new float[] { 50f, 50f });
        this.grid30.AddRow(this.statusLabel03, this.numericInput12);
        this.grid30.AddRow(this.statusLabel04, this.numericInput13);
        this.grid30.AddRow(this.statusLabel05, this.numericInput14);
        this.grid30.AddRow(this.statusLabel06, this.numericInput15);
        this.grid30.AddRow(this.statusLabel07, this.numericInput16);
        // Custom value controls are named with the machine value's id, which LoadCustomValues and
        // SaveCustomValues parse back as the key.
        this.customValueControls = new List<INamedObject>();
        // One numeric input per machine custom value, in the machine's order, each named with its
        // id string.
        foreach (var value in machine.customvalues)
        {
            NumericInput input = Num(value.VId.ToString());
            this.customValueControls.Add(input);
            this.grid30.AddRow(f.CreateFolderItem(value.VVariableName), input);
        }
        this.sectionLabel19.AddChild(this.grid30);

        // Runs before this.chart is added to the base control below.
        this.InitializeCharts(true);
        // sectionLabel01 sits inside grid01, so it is not listed again among the host's rows.
        this.panelHost = f.CreateListBoxItem(defaultSize);
        // The host holds one item: the sections stand as the rows of one column.
        this.panelHost.AddItem(Grid(new object[] { this.grid01, this.sectionLabel02, this.sectionLabel03, this.singleLayerLabel, this.adaptiveLabel, this.formulaLabel, this.dataTableLabel, this.sectionLabel04, this.sectionLabel05, this.sectionLabel06, this.sectionLabel07, this.sectionLabel08, this.sectionLabel09, this.sectionLabel10, this.sectionLabel11, this.sectionLabel12, this.sectionLabel13, this.sectionLabel14, this.sectionLabel15, this.sectionLabel16, this.sectionLabel17, this.sectionLabel18, this.sectionLabel19 }));
        this.baseControl.AddItems(new INamedObject[] { this.panelHost, this.chart });
        // The view may execute only while the name box is non-empty.
        view.SetCanExecute(handlers.ValidateProfileName);

        // Values are loaded with the previews held back, then the previews are drawn once.
        this.suspendUpdates = true;
        SkiaSharp.SKColor color;
        // A colour string that does not parse leaves the grey default in place.
        if (SkiaSharp.SKColor.TryParse(profile.Color, out color))
            this.colorField.SetColor(color);
        // Fills every control whose name matches a profile property.
        ReflectionMapper.ReadParameters(profile, view);
        // Must come before RefreshLayerTables, which reads layerTables; that list is first
        // assigned here.
        this.LoadCustomValues();
        this.AttachLayerTableHandlers();
        // Ensures a header at index 0, which OnAddRow, EditLayerTable and OnEditHeader index
        // without checks.
        this.RefreshLayerTables();
        // Cleared before the final call, because UpdatePreviews does nothing while the flag is
        // set.
        this.suspendUpdates = false;
        this.UpdatePreviews();
    }
}

/*
 * Builds an import page with one editable row per imported part and starts the import from the
 * checked rows. Every per-row control list is filled in the same order as entries, so index i in
 * any list means entries[i]. A message-bus subscription re-checks each part's mesh on selection
 * events and shows the primary action once no entry is pending. Submitting hands the checked rows
 * to a PartImporter overlay whose progress and finish callbacks update the page through
 * InvokeOnMain. Cancelling while that overlay is open asks for confirmation first.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
internal sealed class ImportPage : ControlPanelBase
{
    /// <summary>
    /// Parallel to selectionBoxes, levelEditors, labelBoxes, statusLabels, infoLabels,
    /// previewImages and opacityInputs; add or remove rows in all of them together or the indexes
    /// drift.
    /// </summary>
    private List<ModelEntry> entries;
    private SKBitmap pendingIcon;
    private SKBitmap warningIcon;
    private SKBitmap okIcon;
    private GridLayout mainGrid;
    private IPanelHost panelHost;
    private GridLayout entryGrid;
    private List<IPreviewItem> selectionBoxes;
    private List<IntEditor> levelEditors;
    private List<TextBox2> labelBoxes;
    private List<StatusLabel> statusLabels;
    private List<StatusLabel> infoLabels;
    private List<ImageView> previewImages;
    private List<NumericInput> opacityInputs;
    private Label2 headerLabel;
    private Label2 optionsLabel;
    private GridLayout optionsGrid;
    private EnumSelector<MiteZa.code.ImportPartPlacement> placementSelector;
    private IPreviewItem firstOption;
    private IPreviewItem secondOption;
    private ProgressBar progressBar;

    /// <summary>
    /// One row per imported part of the given importers: check box, state image, name, copies,
    /// scale, triangle count and size. Rows start pending; RefreshEntryStates marks them and shows
    /// the primary action once none is pending. Accepting runs SubmitSelection, closing asks
    /// ConfirmCancel. The state images are the icons of the import, mesh-errors and print-checks
    /// commands.
    /// </summary>
    public ImportPage(List<ImporterBase> imports, IPanelView view) : base(view, ToolbarCommands.Import.GetToolName(), true, true, false)
    {
        IServiceFactory f = AppBootstrap.ViewRegistry;
        // Flattened importer by importer, then part by part: importers with 2 and 1 parts give
        // three entries in that order.
        entries = imports.SelectMany(importer => importer.importedParts.Select(part => new ModelEntry(part, importer))).ToList();
        pendingIcon = ToolbarCommands.Import.CreateThumbnail(null);
        warningIcon = ToolbarCommands.MeshErrors.CreateThumbnail(null);
        okIcon = ToolbarCommands.PrintChecks.CreateThumbnail(null);
        mainGrid = f.CreateMultiGroupItem(null);
        panelHost = f.CreateListBoxItem(400);
        entryGrid = f.CreateMultiGroupItem(null);
        selectionBoxes = new List<IPreviewItem>();
        levelEditors = new List<IntEditor>();
        labelBoxes = new List<TextBox2>();
        statusLabels = new List<StatusLabel>();
        infoLabels = new List<StatusLabel>();
        previewImages = new List<ImageView>();
        opacityInputs = new List<NumericInput>();
        headerLabel = f.CreateGroupItem(ToolbarCommands.Import.GetToolName(), null);
        optionsLabel = f.CreateGroupItem(string.Empty, null);
        optionsGrid = f.CreateMultiGroupItem(null);
        placementSelector = f.CreateEnumItem<MiteZa.code.ImportPartPlacement>(string.Empty, string.Empty);
        firstOption = f.CreatePreviewItem(string.Empty, string.Empty, false, string.Empty);
        secondOption = f.CreatePreviewItem(string.Empty, string.Empty, false, string.Empty);
        progressBar = f.CreateSeparatorItem();
        // Seven column weights summing to 100, one for each of the seven cells every row adds
        // below.
        entryGrid.AddColumns(new float[] { 5f, 5f, 25f, 10f, 10f, 15f, 30f });
        foreach (ModelEntry entry in entries)
        {
            // GetOpacity holds the import scale and GetLevel the number of copies (PartImporter).
            IPreviewItem check = f.CreatePreviewItem(string.Empty, string.Empty, true, string.Empty);
            ImageView image = f.CreateImageItem(20, 20, pendingIcon, null, null);
            TextBox2 label = f.CreateTextItem(string.Empty, string.Empty);
            label.SetTitle(entry.GetLabel() ?? string.Empty);
            // Copies are limited to 1 to 1000 in steps of 1; the scale box below allows 0.01 to
            // 100 in steps of 0.1.
            IntEditor level = f.CreateRangeItem(string.Empty, entry.GetLevel(), 1, 1000, 1, string.Empty, string.Empty);
            NumericInput opacity = f.CreateBoxItem(string.Empty, entry.GetOpacity(), 0.01f, 100f, 0.1f, string.Empty, string.Empty);
            StatusLabel status = f.CreateFolderItem(entry.Summary());
            // Without a mesh the info cell is left empty rather than calling Describe.
            StatusLabel info = f.CreateFolderItem(entry.mesh != null ? entry.Describe() : string.Empty);
            selectionBoxes.Add(check);
            previewImages.Add(image);
            labelBoxes.Add(label);
            levelEditors.Add(level);
            opacityInputs.Add(opacity);
            statusLabels.Add(status);
            infoLabels.Add(info);
            entryGrid.AddRow(new object[] { check, image, label, level, opacity, status, info });
        }
        panelHost.AddItem(entryGrid);
        mainGrid.AddColumns(new float[] { 100f });
        mainGrid.AddRow(new object[] { panelHost });
        headerLabel.AddChild(mainGrid);
        optionsGrid.AddColumns(new float[] { 100f });
        optionsGrid.AddRow(new object[] { placementSelector });
        optionsGrid.AddRow(new object[] { firstOption });
        optionsGrid.AddRow(new object[] { secondOption });
        optionsGrid.AddRow(new object[] { progressBar });
        optionsLabel.AddChild(optionsGrid);
        InitializeCharts(true);
        baseControl.AddItems(new INamedObject[] { headerLabel, optionsLabel, chart });
        HookSelectionEvents();
        // Registered under GetIdentifier(), the same token OnPrimaryChanged and OnSecondaryChanged
        // unsubscribe with.
        MessageBus.GetInstance().Subscribe<SelectionArgs>(new Action<SelectionArgs>(OnSelectionChanged), GetIdentifier());
        view.SetCanExecute(new Func<bool>(SubmitSelection));
        view.SetValidator(new Func<bool>(ConfirmCancel));
        // Hidden until RefreshEntryStates finds no pending entry; the call just after may reveal
        // it at once.
        primarySeries.SetIsVisible(false);
        RefreshEntryStates();
    }
    private void HookSelectionEvents()
    {
        foreach (var item in selectionBoxes)
            item.AddSelectionChanged(OnEntrySelectionChanged);
    }
    private void OnEntrySelectionChanged(object sender, EventArgs e)
    {
        if (sender is null)
            return;
        // Senders that are not one of this page's check boxes are ignored.
        int index = selectionBoxes.IndexOf((IPreviewItem)sender);
        if (index == -1)
            return;
        // Unchecking hides every other control in that row; the check box itself stays so the row
        // can be re-enabled.
        bool isChecked = selectionBoxes[index].GetIsSelected();
        levelEditors[index].SetIsVisible(isChecked);
        labelBoxes[index].SetIsVisible(isChecked);
        opacityInputs[index].SetIsVisible(isChecked);
        infoLabels[index].SetIsVisible(isChecked);
        statusLabels[index].SetIsVisible(isChecked);
        previewImages[index].SetIsVisible(isChecked);
    }
    private void OnSelectionChanged(SelectionArgs args)
    {
        RefreshEntryStates();
    }
    private void RefreshEntryStates()
    {
        int index = 0;
        foreach (var unit in entries)
        {
            // Disposed sources are skipped, but index still advances so it keeps matching the row;
            // such an entry keeps its current pending flag.
            if (unit.source.IsDisposed())
            {
                index++;
                continue;
            }
            // A part is resolved only when its source has exactly one child and that child is a
            // ConnectedMesh; otherwise it stays pending.
            if (unit.source.GetChildren().Count == 1 && unit.source.GetChildren()[0] is ConnectedMesh sp)
            {
                // Creased meshes are marked not visible and get the warning icon with the mesh
                // report as the row note; others get the OK icon and an empty note.
                if (sp.HasAnyCreases())
                {
                    unit.SetVisible(false);
                    previewImages[index].SetThumbnail(warningIcon);
                    previewImages[index].SetNote(sp.BuildReport(true));
                }
                else
                {
                    unit.SetVisible(true);
                    previewImages[index].SetThumbnail(okIcon);
                    previewImages[index].SetNote(string.Empty);
                }
                unit.pending = false;
                baseControl.SetLayout(previewImages[index]);
            }
            index++;
        }
        // True when no entry is pending; with an empty entries list it is 0 == 0, so the action
        // shows immediately.
        if (entries.Count(a => !a.pending) == entries.Count)
        {
            primarySeries.SetIsVisible(true);
            primarySeries.SetFileName(ResourceStrings.ResourceText312());
        }
    }
    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
        MessageBus.GetInstance().UnsubscribeByToken(GetIdentifier());
    }
    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        MessageBus.GetInstance().UnsubscribeByToken(GetIdentifier());
    }
    public bool SubmitSelection()
    {
        List<ModelEntry> units = new List<ModelEntry>();
        // Only checked rows have their edited name, scale and copies written back; unchecked
        // entries keep their values and are left out.
        for (int i = 0; i < entries.Count; i++)
        {
            if (selectionBoxes[i].GetIsSelected())
            {
                entries[i].SetLabel(labelBoxes[i].GetTitle());
                entries[i].SetOpacity(opacityInputs[i].GetValue());
                entries[i].SetLevel(levelEditors[i].GetValue());
                units.Add(entries[i]);
            }
        }
        // With nothing checked a message is shown and the page stays open.
        if (units.Count == 0)
        {
            AppBootstrap.GetLogger().ShowMessage(ResourceStrings.ResourceString313706644(), ResourceStrings.ResourceString313706644());
            return false;
        }
        // The importer receives the chosen entries, the finish and progress callbacks, both option
        // states and the placement value.
        PrintSession.SetActiveOverlay(new PartImporter(units, OnImportFinished, ReportProgress, firstOption.GetIsSelected(), placementSelector.GetSelectedValue(), secondOption.GetIsSelected()));
        PrintSession.GetActiveOverlay().SetActive(false);
        primarySeries.SetIsVisible(false);
        baseControl.SetExpanded(false);
        // Returns false on both paths; after a start, OnImportFinished restores the page.
        return false;
    }
    public bool ConfirmCancel()
    {
        // While an import overlay is open, closing is refused; on confirmation both actions are
        // hidden, the panel re-expands and Open2 is called on the overlay. With no open overlay
        // closing proceeds.
        if (PrintSession.GetActiveOverlay() != null && PrintSession.GetActiveOverlay().IsOpen())
        {
            if (AppBootstrap.GetLogger().Confirm(ResourceStrings.GetText119(), ResourceStrings.GetText119()))
            {
                secondarySeries.SetIsVisible(false);
                primarySeries.SetIsVisible(false);
                baseControl.SetExpanded(true);
                PrintSession.GetActiveOverlay().Open2();
            }
            return false;
        }
        return true;
    }
    private void ReportProgress(string item, int current, int total, string detail)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            progressBar.SetValue(MathUtil.Percent(current, total));
            // The caption is current and total, each formatted with the same pool string and
            // joined by a separator, then the item name; a non-empty detail is appended after the
            // same separator used before the item.
            captionLabel.SetTitle(current.ToString(StringPool.GetString(313730350)) + StringPool.GetString(313761022) + total.ToString(StringPool.GetString(313730350)) + StringPool.GetString(313625041) + item);
            if (!string.IsNullOrEmpty(detail))
                captionLabel.SetTitle(captionLabel.GetText() + StringPool.GetString(313625041) + detail);
        });
    }
    private void OnImportFinished(bool silent, string message)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            progressBar.SetValue(0);
            captionLabel.SetTitle(string.Empty);
            // The message is written to the overlay before the overlay is cleared; the null check
            // covers a finish with no overlay set.
            PrintSession.GetActiveOverlay()?.WriteLine(message);
            PrintSession.SetActiveOverlay(null);
            secondarySeries.SetIsVisible(true);
            primarySeries.SetIsVisible(true);
            baseControl.SetExpanded(true);
            // Publishes ToggleOptions with all six flags set to true.
            MessageBus.GetInstance().Publish(new ToggleOptions(true, true, true, true, true, true));
            if (!silent)
                baseControl.Focus();
        });
    }
    public override void Dispose()
    {
        base.Dispose();
    }
}

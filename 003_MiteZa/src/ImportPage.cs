using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
internal sealed class ImportPage : ControlPanelBase
{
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
    private void HookSelectionEvents()
    {
        foreach (var item in selectionBoxes)
            item.AddSelectionChanged(OnEntrySelectionChanged);
    }
    /// <summary>
    /// Every per-row list is indexed in step with selectionBoxes, so one index drives all six
    /// controls of a row.
    /// </summary>
    private void OnEntrySelectionChanged(object sender, EventArgs e)
    {
        if (sender is null)
            return;
        // Senders not found in selectionBoxes are ignored.
        int index = selectionBoxes.IndexOf((IPreviewItem)sender);
        if (index == -1)
            return;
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
    /// <summary>
    /// Checks single-piece meshes for creases and marks them no longer pending.
    /// </summary>
    private void RefreshEntryStates()
    {
        int index = 0;
        foreach (var unit in entries)
        {
            // The index still advances for disposed entries, so later rows stay aligned with their
            // controls.
            if (unit.source.IsDisposed())
            {
                index++;
                continue;
            }
            // Only a lone ConnectedMesh is checked; other mesh layouts leave the entry's pending
            // flag as it was.
            if (unit.source.GetChildren().Count == 1 && unit.source.GetChildren()[0] is ConnectedMesh sp)
            {
                // Creased meshes are hidden and show the warning icon with the crease report as
                // the note.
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
        // The primary action appears only once no entry is pending; with no entries at all, 0
        // equals 0 and it appears at once.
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
    /// <summary>
    /// Copies label, opacity and level from the row controls into each checked entry, then starts
    /// the background import. Both paths return false.
    /// </summary>
    public bool SubmitSelection()
    {
        List<ModelEntry> units = new List<ModelEntry>();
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
        // With nothing checked, a message is shown and no import starts.
        if (units.Count == 0)
        {
            AppBootstrap.GetLogger().ShowMessage(ResourceStrings.ResourceString313706644(), ResourceStrings.ResourceString313706644());
            return false;
        }
        // The importer calls OnImportFinished and ReportProgress. Until it finishes, the primary
        // action stays hidden and the panel collapsed.
        PrintSession.SetActiveOverlay(new PartImporter(units, OnImportFinished, ReportProgress, firstOption.GetIsSelected(), placementSelector.GetSelectedValue(), secondOption.GetIsSelected()));
        PrintSession.GetActiveOverlay().SetActive(false);
        primarySeries.SetIsVisible(false);
        baseControl.SetExpanded(false);
        return false;
    }
    /// <summary>
    /// Returns true only when no import overlay is open. While one is open it returns false, and a
    /// confirmed cancel restores the controls and calls Open2.
    /// </summary>
    public bool ConfirmCancel()
    {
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
    /// <summary>
    /// May be called from the import thread, so UI updates are marshalled to the main thread. The
    /// caption is current, separator, total, separator, item, plus the detail when it is not empty.
    /// </summary>
    private void ReportProgress(string item, int current, int total, string detail)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            progressBar.SetValue(MathUtil.Percent(current, total));
            captionLabel.SetTitle(current.ToString(StringPool.GetString(313730350)) + StringPool.GetString(313761022) + total.ToString(StringPool.GetString(313730350)) + StringPool.GetString(313625041) + item);
            if (!string.IsNullOrEmpty(detail))
                captionLabel.SetTitle(captionLabel.GetText() + StringPool.GetString(313625041) + detail);
        });
    }
    /// <summary>
    /// Reverses what SubmitSelection hid and clears progress; silent skips moving focus.
    /// </summary>
    private void OnImportFinished(bool silent, string message)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            progressBar.SetValue(0);
            captionLabel.SetTitle(string.Empty);
            // The message is written before the overlay is cleared; in the opposite order the
            // null-conditional call would find no overlay and drop it.
            PrintSession.GetActiveOverlay()?.WriteLine(message);
            PrintSession.SetActiveOverlay(null);
            secondarySeries.SetIsVisible(true);
            primarySeries.SetIsVisible(true);
            baseControl.SetExpanded(true);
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

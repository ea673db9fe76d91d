/*
 * Lets the user pick a discovered device and a local file, then send that file to the device
 * through ExportService. The constructor builds two groups and runs discovery at once: a target
 * list with a refresh entry, and the output path, name and progress bar. The primary action checks
 * that no transfer is running and starts one with the selected target, path and name. It then
 * locks the inputs with SetEditable(false). The service reports back through OnExportProgress and
 * OnExportFinished, which unlock the panel again. exportTargets holds the last successful
 * discovery; the list shows it and the selection is matched against it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal sealed class ExportPanel : ControlPanelBase
{
  private readonly FileDialog fileDialog;
  private readonly ExportService exportService;
  /// <summary>
  /// Replaced as a whole by each successful discovery; a failed discovery keeps the previous list.
  /// </summary>
  private List<ExportTarget> exportTargets;
  private Label2 targetLabel;
  private GridLayout targetLayout;
  private ISelectableList<ExportTarget> targetList;
  private IFileEntry refreshEntry;
  private Label2 outputLabel;
  private GridLayout outputLayout;
  private TextBox2 outputPathBox;
  private TextBox2 outputNameBox;
  private IFileEntry browseEntry;
  private ProgressBar progressBar;

  public ExportPanel(FileDialog dialog, IPanelView view, ExportService service, string inputPath) : base(view, ResourceStrings.ResourceString216(), true, true, false)
  {
    this.fileDialog = dialog;
    this.exportService = service;
    this.exportTargets = new List<ExportTarget>();
    this.targetLabel = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty, null);
    this.targetLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
    this.targetList = AppBootstrap.ViewRegistry.CreateObjectItem<ExportTarget>(string.Empty, string.Empty);
    this.refreshEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, null, null);
    this.outputLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.ResourceString313706548(), null);
    this.outputLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
    // The file to send is given as a path; the name box starts with its file name.
    this.outputPathBox = AppBootstrap.ViewRegistry.CreateTextItem(string.Empty, inputPath ?? string.Empty);
    this.outputNameBox = AppBootstrap.ViewRegistry.CreateTextItem(string.Empty, string.IsNullOrEmpty(inputPath) ? string.Empty : Path.GetFileName(inputPath));
    this.browseEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, null, null);
    this.progressBar = AppBootstrap.ViewRegistry.CreateSeparatorItem();
    this.InitializeCharts(true);
    // Each group is a single full-width column, so its items stack one per row in the order they
    // are added.
    this.targetLayout.AddColumns(new float[] { 100f });
    this.targetLayout.AddRow(new object[] { this.targetList });
    this.targetLayout.AddRow(new object[] { this.refreshEntry });
    this.targetLabel.AddChild(this.targetLayout);
    this.outputLayout.AddColumns(new float[] { 100f });
    this.outputLayout.AddRow(new object[] { this.outputPathBox });
    this.outputLayout.AddRow(new object[] { this.browseEntry });
    this.outputLayout.AddRow(new object[] { this.outputNameBox });
    this.outputLayout.AddRow(new object[] { this.progressBar });
    this.outputLabel.AddChild(this.outputLayout);
    this.baseControl.AddItems(new INamedObject[] { this.targetLabel, this.outputLabel, this.chart });
    // The two file entries act as buttons: a name change on refreshEntry re-runs discovery, and
    // one on browseEntry opens the file dialog.
    this.refreshEntry.AddNameChanged(new EventHandler(this.OnRefreshTargetsClick));
    this.browseEntry.AddNameChanged(new EventHandler(this.OnBrowseClick));
    // SetEditable(true) runs before the first discovery, whose SetReady call then overrides the
    // visibility of the controls both methods touch; if discovery throws, SetReady is skipped and
    // the editable layout stays.
    this.SetEditable(true);
    this.OnRefreshTargetsClick(this, EventArgs.Empty);
  }

  private void OnRefreshTargetsClick(object sender, EventArgs e)
  {
    try
    {
      // If DiscoverDevices throws, the assignment never happens, the error is shown and the method
      // returns before the list or the readiness is touched.
      this.exportTargets = this.exportService.DiscoverDevices();
    }
    catch (Exception ex)
    {
      AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString216() + Environment.NewLine + ex.Message);
      return;
    }
    this.targetList.FObjects = this.exportTargets;
    if (this.exportTargets.Count == 0)
      AppBootstrap.GetLogger().ShowWarning(ResourceStrings.ResourceText270());
    // An empty result hides the action series and the output fields, while the target list and
    // refresh entry stay as they were, so discovery can be retried.
    this.SetReady(this.exportTargets.Count > 0);
  }

  private void OnBrowseClick(object sender, EventArgs e)
  {
    // A cancelled dialog leaves both boxes unchanged.
    if (!this.fileDialog.Show(null, false, false, ResourceStrings.ResourceString313706548(), -1))
      return;
    this.outputPathBox.SetText(this.fileDialog.GetSelectedPath());
    // The name box is overwritten with the chosen file's name, replacing any name typed before.
    this.outputNameBox.SetText(Path.GetFileName(this.fileDialog.GetSelectedPath()));
  }

  protected override void OnPrimaryChanged(object sender, EventArgs e)
  {
    // Starting a second transfer while one runs is refused with a warning, and nothing else
    // changes.
    if (this.exportService.IsBusy())
    {
      AppBootstrap.GetLogger().ShowMessage(ResourceStrings.GetString109(), ResourceStrings.GetText217(), AlertLevel.Warning);
      return;
    }
    // Targets are matched by their ToString text. With nothing selected, no target matches and
    // null is passed on; two targets with the same text make SingleOrDefault throw.
    ExportTarget target = this.exportTargets.SingleOrDefault<ExportTarget>(this.IsSelectedTarget);
    // StartFileTransfer reports problems as a returned text. Only when that text is null or empty
    // does the panel lock and BeginUpload run, so BeginUpload only follows a StartFileTransfer
    // that returned no error.
    string error = this.exportService.StartFileTransfer(target, this.outputPathBox.GetText(), this.outputNameBox.GetText(), new CompletionCallback(this.OnExportFinished), new ProgressCallback(this.OnExportProgress));
    if (!string.IsNullOrEmpty(error))
    {
      AppBootstrap.GetLogger().ShowMessage(error, ResourceStrings.ResourceString216(), AlertLevel.Error);
      return;
    }
    this.SetEditable(false);
    this.exportService.BeginUpload();
  }

  private void OnExportProgress(string message, int current, int total, string detail)
  {
    // Both updates go through SelectionHelper.InvokeOnMain rather than being applied directly in
    // the callback.
    SelectionHelper.InvokeOnMain(() =>
    {
      this.captionLabel.SetText(message);
      this.progressBar.SetValue(MathUtil.Percent(current, total));
    });
  }

  private void OnExportFinished(bool failed, object result, string message)
  {
    // Every outcome first unlocks the inputs and resets the bar to zero.
    SelectionHelper.InvokeOnMain(() =>
    {
      this.SetEditable(true);
      this.progressBar.SetValue(0);
      if (failed)
      {
        // A failure whose message equals GetText235 only puts that text in the caption; any other
        // failure message also opens an error dialog and sets a different caption.
        if (message != ResourceStrings.GetText235())
        {
          AppBootstrap.GetLogger().ShowMessage(message, ResourceStrings.ResourceString216(), AlertLevel.Error);
          this.captionLabel.SetText(ResourceStrings.ResourceString227());
          return;
        }
        this.captionLabel.SetText(ResourceStrings.GetText235());
        return;
      }
      this.captionLabel.SetText(ResourceStrings.GetString108());
      // After success the user is asked to confirm, and only on yes is the output name from the
      // name box handed to SendCommand.
      if (AppBootstrap.GetLogger().Confirm(ResourceStrings.ResourceString161(), ResourceStrings.LocalizedString2122() + StringPool.GetString(313761328)))
        this.exportService.SendCommand(this.outputNameBox.GetText());
    });
  }

  protected override void OnSecondaryChanged(object sender, EventArgs e)
  {
    // A running transfer is cancelled before the panel closes; otherwise the panel closes at once.
    if (this.exportService.IsBusy())
      this.exportService.CancelTransfer();
    this.baseControl.Close();
  }

  public void SetEditable(bool editable)
  {
    // primarySeries and secondarySeries are set opposite each other here, so while the panel is
    // locked only the secondary action is visible, which cancels and closes.
    this.primarySeries.SetIsVisible(editable);
    this.secondarySeries.SetIsVisible(!editable);
    this.browseEntry.SetIsVisible(editable);
    this.outputPathBox.SetIsVisible(editable);
    this.targetList.SetIsVisible(editable);
    this.refreshEntry.SetIsVisible(editable);
    this.outputNameBox.SetIsVisible(editable);
  }

  public void SetReady(bool ready)
  {
    // Unlike SetEditable, both action series follow the same flag, and the target list and refresh
    // entry are left alone.
    this.primarySeries.SetIsVisible(ready);
    this.secondarySeries.SetIsVisible(ready);
    this.browseEntry.SetIsVisible(ready);
    this.outputNameBox.SetIsVisible(ready);
    this.outputPathBox.SetIsVisible(ready);
  }

  private bool IsSelectedTarget(ExportTarget target)
  {
    return target.ToString().Equals(this.targetList.FSelectedObject?.ToString());
  }
}

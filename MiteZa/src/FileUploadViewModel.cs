using System;
using System.IO;

/// <summary>
/// HTTP upload page: the file to post (browsed with the given file dialog) and, when the machine
/// names a form field for it, the name it is posted under. Accepting posts the file to the
/// machine's upload URL with a MultipartFileUploader built from the machine's HTTP upload field
/// names; cancelling stops a running upload and closes the page. Laid out and run as the UDP
/// export page is.
/// </summary>
internal sealed class FileUploadViewModel : ControlPanelBase
{
    private readonly FileDialog fileDialog;
    private readonly string uploadUrl;
    private readonly MultipartFileUploader uploader;
    private Label2 uploadLabel;
    private GridLayout uploadLayout;
    private TextBox2 filePathBox;
    private IFileEntry browseEntry;
    private TextBox2 remoteNameBox;
    private ProgressBar progressBar;

    public FileUploadViewModel(FileDialog dialog, IPanelView view, string url, string path) : base(view, ToolbarCommands.HttpUpload.GetToolName(), true, true, false)
    {
        this.fileDialog = dialog;
        this.uploadUrl = url;
        MiteZa.fsettings.Machine machine = PrintSession.GetCurrentMachine();
        this.uploader = new MultipartFileUploader(new CompletionCallback(this.OnUploadFinished), new ProgressCallback(this.OnUploadProgress), machine.HttpUploadParamName, machine.HttpUploadParamFileName);
        this.uploadLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ToolbarCommands.HttpUpload.GetToolName(), null);
        this.uploadLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        this.filePathBox = AppBootstrap.ViewRegistry.CreateTextItem(string.Empty, path ?? string.Empty);
        this.browseEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, null, ResourceStrings.ResourceString313706548());
        this.remoteNameBox = AppBootstrap.ViewRegistry.CreateTextItem(string.Empty, string.IsNullOrEmpty(path) ? string.Empty : Path.GetFileName(path));
        this.progressBar = AppBootstrap.ViewRegistry.CreateSeparatorItem();
        this.InitializeCharts(true);
        this.uploadLayout.AddColumns(new float[] { 70f, 30f });
        this.uploadLayout.AddRow(new object[] { this.filePathBox, this.browseEntry });
        this.uploadLayout.AddRow(new object[] { this.remoteNameBox });
        this.uploadLayout.AddRow(new object[] { this.progressBar });
        this.uploadLabel.AddChild(this.uploadLayout);
        this.baseControl.AddItems(new INamedObject[] { this.uploadLabel, this.chart });
        this.browseEntry.AddNameChanged(new EventHandler(this.OnBrowseClick));
        this.SetEditable(true);
    }

    private void OnBrowseClick(object sender, EventArgs e)
    {
        if (!this.fileDialog.Show(null, false, false, ResourceStrings.ResourceString313706548(), -1))
            return;
        this.filePathBox.SetText(this.fileDialog.GetSelectedPath());
        this.remoteNameBox.SetText(Path.GetFileName(this.fileDialog.GetSelectedPath()));
    }

    /// <summary>
    /// A non-empty text from PrepareUpload is the reason the upload cannot start and is shown.
    /// </summary>
    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
        if (this.uploader.IsOpen())
            return;
        string remoteName = this.uploader.HasFileNameField() ? this.remoteNameBox.GetText() : null;
        string error = this.uploader.PrepareUpload(this.uploadUrl, this.filePathBox.GetText(), remoteName);
        if (!string.IsNullOrEmpty(error))
        {
            AppBootstrap.GetLogger().ShowMessage(error, ResourceStrings.ResourceString216(), AlertLevel.Error);
            return;
        }
        this.SetEditable(false);
        this.uploader.SetActive(false);
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        if (this.uploader.IsOpen())
            this.uploader.Open2();
        this.baseControl.Close();
    }

    private void OnUploadProgress(string message, int current, int total, string detail)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            this.captionLabel.SetText(message);
            this.progressBar.SetValue(MathUtil.Percent(current, total));
        });
    }

    /// <summary>
    /// The uploader reports a failed post or an exception as message text; without one the upload
    /// is done and the page closes.
    /// </summary>
    private void OnUploadFinished(bool failed, object result, string message)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            this.SetEditable(true);
            this.progressBar.SetValue(0);
            if (failed || !string.IsNullOrEmpty(message))
            {
                AppBootstrap.GetLogger().ShowMessage(message, ResourceStrings.ResourceString216(), AlertLevel.Error);
                this.captionLabel.SetText(ResourceStrings.ResourceString227());
                return;
            }
            this.captionLabel.SetText(ResourceStrings.GetString108());
            this.baseControl.Reset();
        });
    }

    /// <summary>
    /// While an upload runs only the cancel button is shown; the name box is offered only when the
    /// machine names a field for it.
    /// </summary>
    private void SetEditable(bool editable)
    {
        this.primarySeries.SetIsVisible(editable);
        this.secondarySeries.SetIsVisible(!editable);
        this.browseEntry.SetIsVisible(editable);
        this.filePathBox.SetIsVisible(editable);
        this.remoteNameBox.SetIsVisible(editable && this.uploader.HasFileNameField());
    }
}

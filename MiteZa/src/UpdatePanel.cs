/*
 * UpdatePanel is a panel that lists published versions, optionally filtered to stable ones, and
 * shows the selected version's release notes. It can check for versions again, and it can download
 * and launch an installer. Work runs in UpdateChecker and DownloadTask objects, which report
 * through OnProgress and completion callbacks, and each callback is moved to the main thread with
 * SelectionHelper.InvokeOnMain before it touches controls. The task fields are non-null only while
 * a task exists, because both completion handlers clear them. versions holds the full list and
 * versionsToUpdate holds the filtered list that is shown, and most handlers read the latter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal sealed class UpdatePanel : ControlPanelBase
{
    private UpdateChecker Task_CheckUpdateServerForFile;
    private DownloadTask Task_UpdateDownloadFile;

    private System.Collections.Generic.List<MiteZa.fcode.versioncheck.PublishesDto> versions = null;
    private System.Collections.Generic.List<MiteZa.fcode.versioncheck.PublishesDto> versionsToUpdate = null;
    private string instalationExe = string.Empty;
    private ImageView imageView;
    private Label2 titleLabel;

    private ISelectableList<MiteZa.fcode.versioncheck.PublishesDto> versionList;

    private IFileEntry checkEntry;
    private IPreviewItem stableOnlyCheck;
    private TextBox2 releaseNotesBox;
    private ProgressBar progressBar;
    private StatusLabel statusLabel;
    private IFileEntry cancelEntry;
    private IFileEntry downloadLink;
    private GridLayout mainLayout;
    private GridLayout buttonLayout;

    /// <summary>
    /// The title names the running version as ShowNoUpdates does. stableOnly is the initial state
    /// of the stable filter. Versions fetched at start-up are shown at once; without them the check
    /// starts here.
    /// </summary>
    public UpdatePanel(IPanelView view, int currentVersion, bool stableOnly, System.Collections.Generic.List<MiteZa.fcode.versioncheck.PublishesDto> published) : base(view, ResourceStrings.GetText253(), true, true, false)
    {
        // One thumbnail serves both as the panel image and as the icon of the check button.
        SkiaSharp.SKBitmap icon = ToolbarCommands.Help2.CreateThumbnail(null);
        imageView = AppBootstrap.ViewRegistry.CreateImageItem(icon.Width, icon.Height, icon, null, null);
        titleLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.GetString146() + StringPool.GetString(313760777) + currentVersion.ToString(), null);
        versionList = AppBootstrap.ViewRegistry.CreateObjectItem<MiteZa.fcode.versioncheck.PublishesDto>(string.Empty, string.Empty);
        checkEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, icon, ToolbarCommands.Help2.GetToolName());
        stableOnlyCheck = AppBootstrap.ViewRegistry.CreatePreviewItem(string.Empty, string.Empty, stableOnly, string.Empty);
        releaseNotesBox = AppBootstrap.ViewRegistry.CreateTextItem(string.Empty, string.Empty);
        releaseNotesBox.SetMultiline(true);
        releaseNotesBox.ScrollEnabled = true;
        progressBar = AppBootstrap.ViewRegistry.CreateSeparatorItem();
        statusLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        cancelEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.GetText234(), null, null);
        downloadLink = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.ResourceString157(), null, null);
        mainLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        buttonLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        InitializeCharts(true);
        // The check and cancel buttons share one row in two equal columns, and SetIdle keeps
        // exactly one of them visible.
        buttonLayout.AddColumns(new float[] { 50f, 50f });
        buttonLayout.AddRow(new object[] { checkEntry, cancelEntry });
        // A single full-width column stacks the rows in the order they are added below.
        mainLayout.AddColumns(new float[] { 100f });
        mainLayout.AddRow(new object[] { imageView });
        mainLayout.AddRow(new object[] { stableOnlyCheck });
        mainLayout.AddRow(new object[] { versionList });
        mainLayout.AddRow(new object[] { releaseNotesBox });
        mainLayout.AddRow(new object[] { downloadLink });
        mainLayout.AddRow(new object[] { buttonLayout });
        mainLayout.AddRow(new object[] { progressBar });
        mainLayout.AddRow(new object[] { statusLabel });
        titleLabel.AddChild(mainLayout);
        baseControl.AddItems(new INamedObject[] { titleLabel, chart });
        // The file entries use their name-changed event as a click handler.
        versionList.AddFinished(new EventHandler(OnVersionSelectionChanged));
        stableOnlyCheck.AddSelectionChanged(new EventHandler(OnStableOnlyChanged));
        checkEntry.AddNameChanged(new EventHandler(OnCheckClick));
        cancelEntry.AddNameChanged(new EventHandler(OnCancelClick));
        downloadLink.AddNameChanged(new EventHandler(OnDownloadClick));
        // The panel starts idle with the download link hidden, and the link appears only once a
        // version is shown.
        SetIdle(true);
        downloadLink.SetIsVisible(false);
        // Without pre-fetched versions, the panel starts a check straight away and returns, so the
        // list is filled later by OnReleasesLoaded.
        if (published == null)
        {
            OnCheckClick(this, EventArgs.Empty);
            return;
        }
        // Filling the list selects its first entry, which shows that version's notes.
        SetVersions(published);
        if (versionsToUpdate.Count == 0)
        {
            ShowNoUpdates();
        }
    }

    private void OnVersionSelectionChanged(object sender, EventArgs e)
    {
        ShowSelectedVersion();
    }

    /// <summary>
    /// The filter is reapplied to the full list rather than to the shown one, so clearing the check
    /// box brings hidden versions back.
    /// </summary>
    private void OnStableOnlyChanged(object sender, EventArgs e)
    {
        SetVersions(versions);
    }

    /// <summary>
    /// Open2 is called on whichever task is currently held, and neither task is touched when no
    /// task exists.
    /// </summary>
    private void OnCancelClick(object sender, EventArgs e)
    {
        if (Task_CheckUpdateServerForFile != null)
        {
            Task_CheckUpdateServerForFile.Open2();
        }
        if (Task_UpdateDownloadFile != null)
        {
            Task_UpdateDownloadFile.Open2();
        }
    }

    /// <summary>
    /// The text shown when nothing is listed includes the running version from
    /// PrintSession.AppVersion.
    /// </summary>
    private void ShowNoUpdates()
    {
        string text = StringPool.GetString(313570773) + Environment.NewLine + Environment.NewLine;
        text = text + StringPool.GetString(313570718) + Environment.NewLine;
        text = text + ResourceStrings.GetString146() + StringPool.GetString(313760777) + PrintSession.AppVersion.ToString() + Environment.NewLine + Environment.NewLine;
        text += StringPool.GetString(313570773);
        releaseNotesBox.SetText(text);
    }

    /// <summary>
    /// An empty URL produces an error. A URL starting with the pooled prefix is downloaded inside
    /// the app to a user-chosen file, and any other URL is handed to FileLauncher.
    /// </summary>
    private void OnDownloadClick(object sender, EventArgs e)
    {
        if (versionsToUpdate.Count == 0)
        {
            return;
        }
        MiteZa.fcode.versioncheck.PublishesDto selected = versionList.FSelectedObject;
        if (string.IsNullOrEmpty(selected.InSoftwareDownloadUrl))
        {
            AppBootstrap.GetLogger().ShowError(StringPool.GetString(313570941));
            return;
        }
        if (selected.InSoftwareDownloadUrl.StartsWith(StringPool.GetString(313760984)))
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // The default file name is the white label, a separator, the version and a suffix, all
            // placed on the desktop, and a non-empty ProductName replaces the white label.
            string fileName = UiTheme.GetWhiteLabel().ToString() + StringPool.GetString(313769127) + selected.Version.ToString() + StringPool.GetString(313570913);
            if (!string.IsNullOrEmpty(UiTheme.ProductName))
            {
                fileName = UiTheme.ProductName + StringPool.GetString(313769127) + selected.Version.ToString() + StringPool.GetString(313570913);
            }
            using (DialogBase dialog = AppBootstrap.ResourceProvider.GetLogger())
            {
                dialog.SetFileName(desktop + FileSystemUtils.GetDirectorySeparator() + fileName);
                dialog.SetFilter(StringPool.GetString(313570900), StringPool.GetString(313570890));
                // Only a confirmed dialog switches the panel to busy and starts the download. The
                // chosen path is kept in instalationExe for OnDownloadCompleted.
                if (dialog.ShowDialog())
                {
                    instalationExe = dialog.GetFileName();
                    SetIdle(false);
                    downloadLink.SetIsVisible(false);
                    Task_UpdateDownloadFile = new DownloadTask(new CompletionCallback(OnDownloadCompleted), new ProgressCallback(OnProgress), selected.InSoftwareDownloadUrl);
                    Task_UpdateDownloadFile.SetActive(true);
                }
            }
        }
        else
        {
            FileLauncher.LaunchFile(selected.InSoftwareDownloadUrl, null);
        }
    }

    private void OnCheckClick(object sender, EventArgs e)
    {
        SetIdle(false);
        downloadLink.SetIsVisible(false);
        // An existing checker is reused, and because OnReleasesLoaded sets the field back to null,
        // a later click builds a fresh one.
        if (Task_CheckUpdateServerForFile == null)
        {
            Task_CheckUpdateServerForFile = new UpdateChecker(new CompletionCallback(OnReleasesLoaded), new ProgressCallback(OnProgress), UiTheme.GetWhiteLabel());
        }
        Task_CheckUpdateServerForFile.SetActive(true);
    }

    /// <summary>
    /// A null list becomes empty, so the Count checks elsewhere still work. For example, with three
    /// versions of which one is stable and the check box ticked, versions holds three and the list
    /// shows one.
    /// </summary>
    private void SetVersions(System.Collections.Generic.List<MiteZa.fcode.versioncheck.PublishesDto> list)
    {
        if (list == null)
        {
            list = new System.Collections.Generic.List<MiteZa.fcode.versioncheck.PublishesDto>();
        }
        versions = list;
        versionsToUpdate = list;
        if (stableOnlyCheck.GetIsSelected())
        {
            versionsToUpdate = versions.Where(version => version.Stable).ToList();
        }
        // Assigning FObjects fills the visible list, which selects its first entry and triggers
        // the selection handler.
        versionList.FObjects = versionsToUpdate;
    }

    /// <summary>
    /// Release notes are grouped by detail type in key order, and each group gets a localized
    /// heading followed by one prefixed line per detail. One specific type key is renamed before it
    /// is localized.
    /// </summary>
    private void ShowSelectedVersion()
    {
        if (versionsToUpdate.Count > 0)
        {
            downloadLink.SetIsVisible(true);
            MiteZa.fcode.versioncheck.PublishesDto selected = versionList.FSelectedObject;
            string notes = StringPool.GetString(313570871) + ResourceStrings.ResourceString313701744() + StringPool.GetString(313760837) + selected.Version.ToString() + StringPool.GetString(313570871) + Environment.NewLine + Environment.NewLine;
            foreach (var group in selected.ReleaseNotesDetails.GroupBy(detail => detail.Type).OrderBy(group => group.Key))
            {
                string title = group.Key;
                if (group.Key.Equals(StringPool.GetString(313729534)))
                {
                    title = StringPool.GetString(313697763);
                }
                notes = notes + StringPool.GetString(313570871) + Localizer.Localize(title) + StringPool.GetString(313570871) + Environment.NewLine + Environment.NewLine;
                foreach (MiteZa.fcode.versioncheck.PublishDetailDto detail in group)
                {
                    notes = notes + StringPool.GetString(313769017) + detail.Text;
                    notes += Environment.NewLine;
                }
                notes += Environment.NewLine;
            }
            releaseNotesBox.SetText(notes);
            // The link label is the download text plus the version, unless the URL is external to
            // the in-app download, in which case the URL itself becomes the label.
            downloadLink.SetFileName(ResourceStrings.ResourceString157() + StringPool.GetString(313760837) + selected.Version.ToString());
            if (!string.IsNullOrEmpty(selected.InSoftwareDownloadUrl) && !selected.InSoftwareDownloadUrl.StartsWith(StringPool.GetString(313760984)))
            {
                downloadLink.SetFileName(selected.InSoftwareDownloadUrl);
                return;
            }
        }
        else
        {
            downloadLink.SetIsVisible(false);
            downloadLink.SetFileName(ResourceStrings.ResourceString157());
        }
    }

    private void OnLinkClicked(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Only the text and percent are shown, and total and detail are ignored.
    /// </summary>
    private void OnProgress(string text, int percent, int total, string detail)
    {
        SelectionHelper.InvokeOnMain(new Action(() =>
        {
            statusLabel.SetText(text);
            progressBar.SetValue(percent);
        }));
    }

    /// <summary>
    /// The checker is released before the result is read. An error whose message equals GetText235
    /// raises no alert, and a successful result is cast to the version list and shown.
    /// </summary>
    private void OnReleasesLoaded(bool hasError, object result, string message)
    {
        SelectionHelper.InvokeOnMain(new Action(() =>
        {
            SetIdle(true);
            Task_CheckUpdateServerForFile = null;
            if (hasError)
            {
                if (message != ResourceStrings.GetText235())
                {
                    AppBootstrap.GetLogger().ShowMessage(message, ResourceStrings.ResourceString216(), AlertLevel.Error);
                }
            }
            else
            {
                SetVersions((System.Collections.Generic.List<MiteZa.fcode.versioncheck.PublishesDto>)result);
                if (versionsToUpdate.Count == 0)
                {
                    ShowNoUpdates();
                }
            }
        }));
    }

    /// <summary>
    /// The download link is shown again whatever the outcome. On success the bytes are written to
    /// the chosen path, and a write failure reports the error and skips the installer.
    /// </summary>
    private void OnDownloadCompleted(bool hasError, object result, string message)
    {
        SelectionHelper.InvokeOnMain(new Action(() =>
        {
            SetIdle(true);
            downloadLink.SetIsVisible(true);
            Task_UpdateDownloadFile = null;
            if (hasError)
            {
                if (message != ResourceStrings.GetText235())
                {
                    AppBootstrap.GetLogger().ShowMessage(message, ResourceStrings.ResourceString216(), AlertLevel.Error);
                }
            }
            else
            {
                try
                {
                    File.WriteAllBytes(instalationExe, (byte[])result);
                }
                catch (Exception ex)
                {
                    AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString228() + Environment.NewLine + ex.Message);
                    return;
                }
                RunInstaller();
            }
        }));
    }

    /// <summary>
    /// After confirmation, the installer is launched and the process exits with code 0. If
    /// launching throws, the exit is never reached and an error is shown instead.
    /// </summary>
    private void RunInstaller()
    {
        if (!AppBootstrap.GetLogger().Confirm(ResourceStrings.GetString198(), ResourceStrings.LocalizedString228()))
        {
            return;
        }
        try
        {
            FileLauncher.LaunchExistingFile(instalationExe, null, true);
            Environment.Exit(0);
        }
        catch (Exception ex)
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString228() + Environment.NewLine + ex.Message);
        }
    }

    /// <summary>
    /// Whether idle or busy, the status text and the progress value are reset, while the buttons
    /// and the locks follow the flag.
    /// </summary>
    private void SetIdle(bool idle)
    {
        checkEntry.SetIsVisible(idle);
        cancelEntry.SetIsVisible(!idle);
        progressBar.SetIsLocked(!idle);
        statusLabel.SetIsLocked(!idle);
        statusLabel.SetText(string.Empty);
        progressBar.SetValue(0);
    }

    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }
}

/// <summary>
/// The path setting starts at the application data folder, and Path reads and writes it under the
/// text binder attribute.
/// </summary>
internal sealed class AppPathSetting : PropertyAttributeBase
{
    private string path = AppBootstrap.GetAppDataFolder();

    public AppPathSetting()
    {

    }


    [PropertyTextBinder("Path", null)]
    public string Path
    {
        get { return path; }
        set { path = value; }
    }

}

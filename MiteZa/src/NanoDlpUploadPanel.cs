/*
 * Lets the user send a model payload to a NanoDLP server address and start a job there under a
 * chosen profile. The address box feeds GetBaseUrl, and LoadProfiles fetches the profile list on a
 * worker task; once it returns, UpdateProfileControls shows the profile group. The primary action
 * runs Upload, which checks the inputs on the calling thread and then runs ExecuteUpload on a
 * worker. ExecuteUpload builds the payload from the selected source and posts it as a multipart
 * body. The workers and the UI share profiles, uploadCompleted and uploadError, and every control
 * update made from a worker goes through SelectionHelper.InvokeOnMain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using MiteZa.fsettings;

internal sealed class NanoDlpUploadPanel : ControlPanelBase
{
    /// <summary>
    /// Path of a ready file. When it is non-empty, Upload checks its extension and existence and
    /// skips the scene checks.
    /// </summary>
    private string filePath;
    /// <summary>
    /// Upload sets this to false before the worker starts and OnUploadCompleted sets it to true;
    /// ExecuteUpload polls it to wait for the asynchronous upload.
    /// </summary>
    private bool uploadCompleted;
    /// <summary>
    /// Upload resets this, then OnUploadCompleted or the catch in ExecuteUpload writes it, and
    /// Upload reads it after the worker ends.
    /// </summary>
    private Exception uploadError;
    private ComboControl sourceCombo;
    /// <summary>
    /// FetchProfiles replaces this list on a worker, and a null deserialization result becomes an
    /// empty list. Its count decides whether the profile group and primarySeries are shown.
    /// </summary>
    private List<NanoDLPProfile> profiles;
    private Label2 urlLabel;
    private GridLayout urlLayout;
    private TextBox2 urlTextBox;
    private ISelectableList<NanoDLPProfile> profileList;
    private IFileEntry loadProfilesButton;
    private StatusLabel profileInfoLabel;
    private Label2 profileLabel;
    private GridLayout profileLayout;
    private TextBox2 jobNameTextBox;
    private TextBox2 fileTextBox;
    private IPreviewItem selectedOnlyCheck;
    private ProgressBar progressBar;

    /// <summary>
    /// path is the slice result handed on after slicing, or null from the menu; with a path the
    /// ready-file source is chosen. The address starts as the machine's NanoDLP address. The
    /// sources are named and drawn as the commands that make their payload.
    /// </summary>
    public NanoDlpUploadPanel(IPanelView view, string path) : base(view, ResourceStrings.ResourceText208(), true, true, false)
    {
        SetFilePath(path);
        profiles = new List<NanoDLPProfile>();
        List<DocumentBase> sources = new List<DocumentBase> { ToolbarCommands.ExportSelected, ToolbarCommands.Slice, ToolbarCommands.OpenFile };
        // The combo order follows the sources list: 0 exports the selection, 1 slices and 2 uses a
        // file. ExecuteUpload, Upload and UpdateProfileControls all rely on these indices.
        sourceCombo = AppBootstrap.ViewRegistry.CreateComboItem(string.Empty, sources.Select(c => c.GetToolName()).ToList(), sources.Select(c => c.CreateThumbnail(null)).ToList());
        urlLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ToolbarCommands.NanoDlp.GetToolName(), null);
        urlLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        urlTextBox = AppBootstrap.ViewRegistry.CreateTextItem(string.Empty, string.Empty);
        urlTextBox.SetTitle(PrintSession.GetCurrentMachine().NanoDLPIPAddress ?? string.Empty);
        profileList = AppBootstrap.ViewRegistry.CreateObjectItem<NanoDLPProfile>(string.Empty, string.Empty);
        loadProfilesButton = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.ResourceString313701727(), null, null);
        profileInfoLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        profileLabel = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty, null);
        profileLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        jobNameTextBox = AppBootstrap.ViewRegistry.CreateTextItem(string.Empty, string.Empty);
        // The job name defaults to the file name without its extension, so parts/cube.zip gives
        // cube.
        jobNameTextBox.SetTitle(string.IsNullOrEmpty(path) ? string.Empty : Path.GetFileNameWithoutExtension(path));
        fileTextBox = AppBootstrap.ViewRegistry.CreateTextItem(string.Empty, string.Empty);
        fileTextBox.SetTitle(path ?? string.Empty);
        selectedOnlyCheck = AppBootstrap.ViewRegistry.CreatePreviewItem(string.Empty, string.Empty, false, string.Empty);
        progressBar = AppBootstrap.ViewRegistry.CreateSeparatorItem();
        InitializeCharts(true);
        // The address box takes 70 percent of the row and the load button takes 30.
        urlLayout.AddColumns(new float[] { 70f, 30f });
        urlLayout.AddRow(new object[] { urlTextBox, loadProfilesButton });
        urlLabel.AddChild(urlLayout);
        profileLayout.AddColumns(new float[] { 100f });
        profileLayout.AddRow(new object[] { profileList });
        profileLayout.AddRow(new object[] { profileInfoLabel });
        profileLayout.AddRow(new object[] { jobNameTextBox });
        profileLayout.AddRow(new object[] { sourceCombo });
        profileLayout.AddRow(new object[] { selectedOnlyCheck });
        profileLayout.AddRow(new object[] { fileTextBox });
        profileLayout.AddRow(new object[] { progressBar });
        profileLabel.AddChild(profileLayout);
        baseControl.AddItems(new INamedObject[] { urlLabel, profileLabel, chart });
        if (!string.IsNullOrEmpty(path))
        {
            // A handed-in path preselects the file source.
            sourceCombo.SetSelectedIndex(2);
        }
        // Handlers are attached after the preselection, so UpdateProfileControls is called
        // directly below instead of through OnSourceChanged.
        sourceCombo.AddSelectedIndexChangedHandler(new EventHandler(OnSourceChanged));
        loadProfilesButton.AddNameChanged(new EventHandler(OnLoadProfilesClick));
        profileList.AddFinished(new EventHandler(OnProfileSelected));
        // profiles is still empty here, so this call hides the profile group and primarySeries
        // until profiles are loaded.
        UpdateProfileControls();
    }

    public string GetFilePath()
    {
        return filePath;
    }

    public void SetFilePath(string value)
    {
        filePath = value;
    }

    private bool IsUploadCompleted()
    {
        return uploadCompleted;
    }

    private void SetUploadCompleted(bool value)
    {
        uploadCompleted = value;
    }

    /// <summary>
    /// Hides these controls while a load or upload runs on a worker and shows them again when it
    /// returns.
    /// </summary>
    private void SetControlsVisible(bool visible)
    {
        loadProfilesButton.SetIsVisible(visible);
        primarySeries.SetIsVisible(visible);
        profileLabel.SetIsVisible(visible);
    }

    private void OnSourceChanged(object sender, EventArgs e)
    {
        UpdateProfileControls();
    }

    public void ClearPanel()
    {
        Update();
    }

    /// <summary>
    /// Runs as async void from the load button. It checks the address, fetches on a worker, and
    /// resumes after the await to restore the controls. FetchProfiles catches its own errors, so
    /// the restore steps still run.
    /// </summary>
    private async void LoadProfiles()
    {
        string baseUrl = GetBaseUrl();
        if (string.IsNullOrEmpty(baseUrl))
        {
            SetProfileInfo(ResourceStrings.ResourceText211());
            return;
        }

        // The URL built here is used only in the error message, and FetchProfiles builds the same
        // URL again.
        string profilesUrl = baseUrl + StringPool.GetString(313571099);
        if (!TextUtils.IsHttpUrl(baseUrl))
        {
            SetProfileInfo(ResourceStrings.LocalizedString241() + StringPool.GetString(313760777) + profilesUrl);
            return;
        }

        SetControlsVisible(false);
        loadProfilesButton.SetFileName(ResourceStrings.ResourceText044());
        await Task.Run(() => FetchProfiles(baseUrl));

        // An empty result leaves profileList's entries unchanged; UpdateProfileControls then hides
        // the group because the count is zero.
        if (profiles.Count > 0)
        {
            profileList.FObjects = profiles;
        }
        SetControlsVisible(true);
        loadProfilesButton.SetFileName(ResourceStrings.ResourceString313701727());
        UpdateProfileControls();
    }

    /// <summary>
    /// Runs on a worker thread. A request or parse failure is caught and shown through
    /// SetProfileInfo, which marshals to the main thread, and profiles keeps its earlier value.
    /// </summary>
    private void FetchProfiles(string baseUrl)
    {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(baseUrl + StringPool.GetString(313571099));
        request.Method = StringPool.GetString(313571327);
        try
        {
            string json = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream()).ReadToEnd();
            profiles = JsonSerializer.Deserialize<List<NanoDLPProfile>>(json, JsonFile.CreateJsonOptions(false));
            // A JSON null deserializes to null, and replacing it keeps the Count checks elsewhere
            // working.
            if (profiles == null)
            {
                profiles = new List<NanoDLPProfile>();
            }
            if (profiles.Count == 0)
            {
                SetProfileInfo(ResourceStrings.ResourceText212());
            }
        }
        catch (Exception ex)
        {
            SetProfileInfo(ResourceStrings.ResourceString216() + StringPool.GetString(313760777) + ex.Message);
        }
    }

    /// <summary>
    /// Called from the constructor, after a source change and after loading. With profiles present
    /// it refreshes the info line through SetProfileInfo(null), and the path box is shown only for
    /// source index 2.
    /// </summary>
    private void UpdateProfileControls()
    {
        bool hasProfiles = false;
        if (profiles.Count > 0)
        {
            hasProfiles = true;
            SetProfileInfo(null);
        }
        profileLabel.SetIsVisible(hasProfiles);
        primarySeries.SetIsVisible(hasProfiles);
        captionLabel.SetTitle(string.Empty);
        fileTextBox.SetIsVisible(sourceCombo.GetSelectedIndex() == 2);
    }

    /// <summary>
    /// An empty message shows the selected profile's depth and cure time with their labels, and any
    /// other message replaces that text. It marshals through InvokeOnMain because FetchProfiles
    /// calls it from a worker.
    /// </summary>
    private void SetProfileInfo(string message)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            if (string.IsNullOrEmpty(message))
            {
                // With no profiles, an empty message leaves the label unchanged.
                if (profiles.Count > 0)
                {
                    NanoDLPProfile profile = profileList.FSelectedObject;
                    profileInfoLabel.SetTitle(string.Concat(new string[]
                    {
                        profile.Depth.ToString(),
                        StringPool.GetString(313571317),
                        ResourceStrings.ResourceText007(),
                        StringPool.GetString(313757252),
                        profile.CureTime.ToString(),
                        StringPool.GetString(313571300),
                        ResourceStrings.ResourceString284()
                    }));
                }
                return;
            }
            profileInfoLabel.SetTitle(message);
        });
    }

    private void SetStatus(string text)
    {
        SelectionHelper.InvokeOnMain(() => captionLabel.SetTitle(text));
    }

    public string GetBaseUrl()
    {
        if (string.IsNullOrEmpty(urlTextBox.GetTitle()))
        {
            return string.Empty;
        }
        string url = urlTextBox.GetTitle();
        // The empty case has already returned, so Last() always has a character to read.
        if (url.Last() != '/')
        {
            url += StringPool.GetString(313761022);
        }
        return url;
    }

    /// <summary>
    /// Runs as async void from the primary action. It checks, in order, the address, the machine
    /// export settings when a ready file is given, and the file's extension and existence. Without
    /// a file, it instead checks that there is something to export and that the file source isn't
    /// chosen. The first failed check shows an error and returns.
    /// </summary>
    private async void Upload()
    {
        string baseUrl = GetBaseUrl();
        if (string.IsNullOrEmpty(baseUrl))
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceText211());
            return;
        }

        var machine = PrintSession.GetCurrentMachine();
        // When a ready file is given, any one of these settings blocks the upload: a different
        // slice file name, the Png8 or Png24 format, extra export files, or Zip turned off. The
        // error lists what to check.
        if (machine.SliceFileName != StringPool.GetString(313730343) || machine.SliceFormatId == SliceFormat.Png8 || machine.SliceFormatId == SliceFormat.Png24 || machine.exportfiles.Count > 0 || !machine.Zip)
        {
            if (!string.IsNullOrEmpty(GetFilePath()))
            {
                string hints = Environment.NewLine;
                hints = hints + ResourceStrings.LocalizedString1382() + StringPool.GetString(313569438) + Environment.NewLine;
                hints = hints + ResourceStrings.LocalizedString1432() + StringPool.GetString(313569416) + Environment.NewLine;
                hints = hints + ResourceStrings.ResourceString313697724() + StringPool.GetString(313569646) + Environment.NewLine;
                hints = hints + ResourceStrings.GetString245() + Environment.NewLine;
                AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceText209() + hints);
                return;
            }
        }

        // These checks depend on whether a path is set, not on the combo selection.
        if (!string.IsNullOrEmpty(GetFilePath()))
        {
            if (!Path.GetExtension(GetFilePath()).ToLower().Equals(StringPool.GetString(313603341)))
            {
                AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceText318());
                return;
            }
            if (!File.Exists(GetFilePath()))
            {
                AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString323() + Environment.NewLine + GetFilePath());
                return;
            }
        }
        else
        {
            // With no path, the file source is refused because there is no file to read.
            if (FileOperationBase.CollectChildren(selectedOnlyCheck.GetIsSelected()).Count == 0)
            {
                AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString313703876());
                return;
            }
            if (sourceCombo.GetSelectedIndex() == 2)
            {
                AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString324() + StringPool.GetString(313760777) + ResourceStrings.ResourceString203());
                return;
            }
        }

        primarySeries.SetIsVisible(false);
        SetStatus(ResourceStrings.GetString113());
        // The profile and job name are read here on the UI thread and handed to the worker.
        NanoDLPProfile profile = profileList.FSelectedObject;
        // The job name is escaped for the URL, so my part becomes my%20part.
        string encodedProfileName = Uri.EscapeDataString(jobNameTextBox.GetTitle());
        // This is reset before the worker starts so that the wait loop waits for this upload's
        // completion.
        SetUploadCompleted(false);
        uploadError = null;
        progressBar.SetValue(0);
        SetControlsVisible(false);

        // ExecuteUpload catches its own upload errors. The controls are restored after it returns;
        // the info is shown and the panel closes unless the upload reported an error.
        await Task.Run(() => ExecuteUpload(baseUrl, profile, encodedProfileName));

        // This resumes after the worker ends, and the bar is reset whatever the outcome.
        progressBar.SetValue(0);
        primarySeries.SetIsVisible(true);
        SetControlsVisible(true);
        if (uploadError != null)
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString216() + StringPool.GetString(313760777) + uploadError.Message);
            return;
        }
        AppBootstrap.GetLogger().ShowInfoWithTitle(ResourceStrings.GetString115(), ResourceStrings.GetString108());
        // The panel closes only when no upload error was recorded.
        baseControl.Close();
    }

    /// <summary>
    /// Runs on a worker thread. It picks the payload by combo index: 2 reads the file, 0 writes the
    /// objects as binary through StlExporter into memory, and 1 slices into a temporary file using
    /// the profile's depth and reads that file back. Each source gets a fixed part file name. It
    /// then posts the payload and blocks until OnUploadCompleted sets the flag.
    /// </summary>
    private void ExecuteUpload(string baseUrl, NanoDLPProfile profile, string encodedProfileName)
    {
        byte[] data = null;
        string fileName = string.Empty;

        if (sourceCombo.GetSelectedIndex() == 2)
        {
            data = File.ReadAllBytes(GetFilePath());
            fileName = StringPool.GetString(313571293);
        }
        else if (sourceCombo.GetSelectedIndex() == 0)
        {
            SetStatus(ResourceStrings.GetText310());
            StlExporter exporter = new StlExporter(null, null, string.Empty, new FExportStlSettings() { SeperateFiles = false, ZCorrection = true }, selectedOnlyCheck.GetIsSelected(), null, null);
            MemoryStream stream = new MemoryStream();
            exporter.WriteBinary(stream, FileOperationBase.GetFilteredObjects(false), FileOperationBase.GetFilteredLinkedCopies(false), true, true, false);
            stream.Position = 0L;
            data = stream.ToArray();
            stream.Dispose();
            fileName = StringPool.GetString(313571279);
            SetStatus(string.Empty);
        }
        else if (sourceCombo.GetSelectedIndex() == 1)
        {
            SetStatus(ResourceStrings.GetText309());
            // Depth is divided by 1000 to give the layer thickness, so a depth of 50 gives 0.05.
            float layerThickness = profile.Depth / 1000f;
            FExportSlcSettings settings = PrintSession.GetAppSettings().ExportSlcSettings;
            settings.SeperateFiles = false;
            settings.LayerThickness = layerThickness;
            string tempPath = AppBootstrap.GetAppDataFolder() + StringPool.GetString(313571265);
            new SlcExportJob(null, new ProgressCallback(ReportSliceProgress), tempPath, settings, selectedOnlyCheck.GetIsSelected()).SetActive(true);
            // The file at tempPath is read as soon as SetActive returns, so the export must have
            // written it by then.
            data = File.ReadAllBytes(tempPath);
            fileName = StringPool.GetString(313571248);
            SetStatus(string.Empty);
        }

        try
        {
            SetStatus(ResourceStrings.GetString113());
            WebClient client = new WebClient();
            Uri uri = new Uri(string.Concat(new string[]
            {
                baseUrl,
                StringPool.GetString(313571234),
                encodedProfileName,
                StringPool.GetString(313623575),
                profile.ProfileID.ToString(),
                StringPool.GetString(313623557)
            }));
            client.UploadProgressChanged += OnUploadProgressChanged;
            client.UploadDataCompleted += OnUploadCompleted;
            // The same encoding turns the payload bytes into text and back again. The bytes
            // survive only if that encoding maps each byte to one character and back.
            Encoding encoding = Encoding.GetEncoding(StringPool.GetString(313571212));
            client.Encoding = encoding;
            // The boundary is a pool prefix followed by the current tick count, so it changes with
            // each upload.
            string boundary = StringPool.GetString(313731822) + DateTime.Now.Ticks.ToString();
            client.Headers.Add(StringPool.GetString(313569405), StringPool.GetString(313569384) + boundary);
            string content = encoding.GetString(data);
            // The format string receives four arguments: the boundary, the part file name, a pool
            // string and the payload text.
            string body = string.Format(StringPool.GetString(313569349), boundary, fileName, StringPool.GetString(313569490), content);
            byte[] bodyBytes = encoding.GetBytes(body);
            // UploadDataAsync returns at once, and the loop below waits in 50 ms steps for
            // OnUploadCompleted.
            client.UploadDataAsync(uri, StringPool.GetString(313764069), bodyBytes);
            while (!IsUploadCompleted())
            {
                Thread.Sleep(50);
            }
        }
        catch (Exception ex)
        {
            // The error is kept for Upload, which shows it on the main thread once this worker ends.
            uploadError = ex;
        }
    }

    /// <summary>
    /// This is the slice progress callback. On the main thread it sets the bar from layerIndex out
    /// of layerCount and shows the status message.
    /// </summary>
    private void ReportSliceProgress(string statusMessage, int layerIndex, int layerCount, string detail)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            progressBar.SetValue(MathUtil.Percent(layerIndex, layerCount));
            captionLabel.SetTitle(statusMessage);
        });
    }

    private void OnUploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
    {
        // The text is built from the byte counts before the call is queued to the main thread.
        string progressText = string.Format(StringPool.GetString(313569461), e.BytesSent, e.TotalBytesToSend);
        SelectionHelper.InvokeOnMain(() =>
        {
            progressBar.SetValue(RandomUtil.ClampToRange(e.ProgressPercentage, 100, 0));
            captionLabel.SetTitle(progressText);
        });
    }

    /// <summary>
    /// WebClient raises this when the asynchronous upload ends. The error, which is null on
    /// success, is stored before the flag is set.
    /// </summary>
    private void OnUploadCompleted(object sender, UploadDataCompletedEventArgs e)
    {
        uploadError = e.Error;
        SetUploadCompleted(true);
    }

    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
        Upload();
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }

    private void OnLoadProfilesClick(object sender, EventArgs e)
    {
        LoadProfiles();
    }

    /// <summary>
    /// Refreshes the info line for the newly selected profile.
    /// </summary>
    private void OnProfileSelected(object sender, EventArgs e)
    {
        SetProfileInfo(null);
    }
}

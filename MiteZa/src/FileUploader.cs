/*
 * Uploads a file to an HTTP endpoint as a multipart form post. SendCommandAsync validates and
 * stores the base address, and UploadFileAsync builds the final URL from it, so it depends on a
 * successful SendCommandAsync first. During an upload, a background task watches the file stream
 * through a shared UploadContext until the isUploading flag is cleared. Results come back as
 * ValueHolder<bool>, holding true on success or carrying a message text on failure or
 * cancellation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

internal sealed class FileUploader : DeviceConnectorBase
{
    private HttpClient FClient = new HttpClient();
    private string FullPostPath;
    /// <summary>
    /// Returns a new, empty list on every call.
    /// </summary>
    public override List<TypeKey> GetAvailableItems()
    {
        var items = new List<TypeKey>();
        return items;
    }

    public override async Task<ValueHolder<bool>> SendCommandAsync(string host)
    {
        // BuildLogEntry returns an empty string for an accepted address. Any other text is
        // returned as the failure, and in that case FullPostPath and connected stay unchanged.
        host = NormalizeFileName(host, -1);
        var typeOfResultMessage = BuildLogEntry(host);
        if (string.IsNullOrEmpty(typeOfResultMessage))
        {
            FullPostPath = host;
            connected = true;
            return new ValueHolder<bool>(true);
        }
        return new ValueHolder<bool>(typeOfResultMessage);
    }
    public override async Task<ValueHolder<bool>> DisconnectAsync()
    {
        // Only the flag is cleared; the stored address is kept.
        connected = false;
        return new ValueHolder<bool>(true);
    }

    public override List<string> GetValidationErrors()
    {
        var statuses = new List<string>()
        {
            StringPool.GetString(313625529),
            StringPool.GetString(313625519),
            StringPool.GetString(313625482)
        };
        return statuses;
    }

    public override async Task<ValueHolder<bool>> UploadFileAsync(ProgressCallback progress, string filePath, string note = null, string accessCode = null)
    {
        var context = new UploadContext();
        context.owner = this;
        context.progress = progress;
        // A missing path or file is rejected before the separate IsFile check runs.
        if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
        {
            return new ValueHolder<bool>(ResourceStrings.ResourceString323());
        }
        if (!FileSystemUtils.IsFile(filePath))
        {
            return new ValueHolder<bool>(ResourceStrings.GetString021());
        }

        var cacheUri = FullPostPath;
        // The pooled suffix is added only when it is missing, so it is never doubled.
        // DeviceConnectorParam1, if set, follows the suffix.
        if (!cacheUri.EndsWith(StringPool.GetString(313761022)))
        {
            cacheUri = cacheUri + StringPool.GetString(313761022);
        }
        if (!string.IsNullOrEmpty(PrintSession.GetCurrentMachine().DeviceConnectorParam1))
        {
            cacheUri = cacheUri + PrintSession.GetCurrentMachine().DeviceConnectorParam1;
        }
        // The fully built URL is checked again with the same validator that SendCommandAsync uses.
        var cacheErrorMessage = BuildLogEntry(cacheUri);
        if (!string.IsNullOrEmpty(cacheErrorMessage))
        {
            return new ValueHolder<bool>(cacheErrorMessage);
        }

        // Each upload gets a fresh token source, and its token is checked both in the catch block
        // and after a successful post.
        cancellationSource = new CancellationTokenSource();
        cancellationToken = cancellationSource.Token;
        // The form field name falls back to a pooled default unless DeviceConnectorParam2
        // overrides it.
        var fieldName = StringPool.GetString(313625556);
        if (!string.IsNullOrEmpty(PrintSession.GetCurrentMachine().DeviceConnectorParam2))
        {
            fieldName = PrintSession.GetCurrentMachine().DeviceConnectorParam2;
        }
        var fileName = Path.GetFileName(filePath);
        // The flag is set before the stream opens, so the progress task sees an active upload from
        // its first check.
        context.isUploading = true;
        try
        {
            using (context.stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // Appending the current tick count makes the boundary differ between calls.
                using (var formDataContent = new MultipartFormDataContent(StringPool.GetString(313731822) + DateTime.Now.Ticks.ToString()))
                {
                    formDataContent.Add(new StreamContent(context.stream), fieldName, fileName);
                    // The note is sent only when it is non-empty and DeviceConnectorParam3 names a
                    // field for it.
                    if (!string.IsNullOrEmpty(PrintSession.GetCurrentMachine().DeviceConnectorParam3) && !string.IsNullOrEmpty(note))
                    {
                        var valueWithoutFileContent = new StringContent(note);
                        formDataContent.Add(valueWithoutFileContent, PrintSession.GetCurrentMachine().DeviceConnectorParam3);
                    }
                    MessageCallback?.Invoke(cacheUri);
                    // The progress task starts before the post and runs alongside it, reading the
                    // same context.
                    var cachetask = new Task(context.ReportProgress);
                    cachetask.Start();
                    var response = await FClient.PostAsync(cacheUri, formDataContent, cancellationToken);
                    // A non-success status throws here, and the catch block turns the exception
                    // into an error result.
                    response.EnsureSuccessStatusCode();

                    MessageCallback?.Invoke(cacheUri + StringPool.GetString(313625543));
                }
                // Clearing the flag ends the progress monitoring, which receives the flag by
                // reference.
                context.isUploading = false;
            }
        }
        catch (Exception ex)
        {
            context.isUploading = false;
            // A cancelled post also ends up here, so the cancel message replaces the exception
            // text in that case.
            if (cancellationToken.IsCancellationRequested)
            {
                return new ValueHolder<bool>(ResourceStrings.GetText235());
            }
            MessageCallback?.Invoke(StringPool.GetString(313624961) + ex.Message);
            return new ValueHolder<bool>(ex.Message);
        }
        // Cancellation requested after the post finished is still reported as cancelled rather
        // than as success.
        if (cancellationToken.IsCancellationRequested)
        {
            return new ValueHolder<bool>(ResourceStrings.GetText235());
        }
        return new ValueHolder<bool>(true);
    }

    /// <summary>
    /// Shares the stream, callback and isUploading flag between UploadFileAsync and the background
    /// progress task.
    /// </summary>
    private sealed class UploadContext
    {
        public FileUploader owner;
        public ProgressCallback progress;
        public bool isUploading;
        public FileStream stream;

        internal void ReportProgress()
        {
            // Passing isUploading by ref lets the monitor see the value when the upload method
            // later clears it.
            owner.MonitorUploadProgress(stream, progress, ref isUploading);
        }
    }
}

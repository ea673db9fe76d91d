/*
 * Connects to a NanoDLP printer over HTTP, lists its print profiles and uploads job files to it.
 * Connecting normalizes and checks the address, stores it as the base URL and then fetches the
 * profile list. The instance is marked connected only if that fetch succeeds. Every request goes
 * through the one HttpClient built in the constructor, and later calls depend on the base URL
 * stored at connect time. Uploads create a fresh cancellation source and run a background task
 * that reports progress while the multipart POST is in flight.
 */
using MiteZa.fprinterconnect;
using MiteZa.fprinterconnect.nanodlp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// REST API driver for NanoDLP printers
/// </summary>
internal sealed class NanoDlpConnector : DeviceConnectorBase
{
    // HttpClient to call API
    HttpClient httpClient;

    //base URL
    string baseUrl;

    /// <summary>
    /// The client is created once here and reused for every request this instance makes.
    /// </summary>
    public NanoDlpConnector()
    {
        HttpClientHandler handler = new HttpClientHandler();
        httpClient = new HttpClient(handler);
    }

    public override string FormatMessage(string folder)
    {
        // Only the top level of the folder is searched. A file ending with the first suffix wins
        // over one ending with the second, and if neither exists the folder path itself is
        // returned.
        string[] files = Directory.GetFiles(folder);

        string configFile = files.Where(f => f.EndsWith(StringPool.GetString(313769253))).FirstOrDefault();
        if (!string.IsNullOrEmpty(configFile)) return configFile;

        string profileFile = files.Where(f => f.EndsWith(StringPool.GetString(313769306))).FirstOrDefault();
        if (!string.IsNullOrEmpty(profileFile)) return profileFile;

        return folder;
    }

    public override async Task<ValueHolder<bool>> SendCommandAsync(string address)
    {
        // The address is normalized and checked before it is stored, so a rejected address leaves
        // any earlier baseUrl in place.
        address = NormalizeFileName(address, -1);

        string error = BuildLogEntry(address);
        if (!string.IsNullOrEmpty(error)) return new ValueHolder<bool>(error);

        baseUrl = address;

        // Fetching the profile list doubles as the reachability test. On failure its error holder
        // is returned as is, and connected is not set.
        ValueHolder<bool> result = await RefreshProfilesAsync();
        if (!result.GetValue()) return result;

        connected = true;
        return new ValueHolder<bool>(true);
    }

    public override async Task<ValueHolder<bool>> DisconnectAsync()
    {
        // Only the flag changes; baseUrl and the HttpClient are kept for a later reconnect.
        connected = false;
        return new ValueHolder<bool>(true);
    }

    public override List<string> GetValidationErrors()
    {
        return new List<string>();
    }

    public override List<TypeKey> GetAvailableItems()
    {
        return new List<TypeKey>
        {
            new TypeKey(StringPool.GetString(313755577), StringPool.GetString(313755567)),
            new TypeKey(StringPool.GetString(313753853), StringPool.GetString(313625154)),
            new TypeKey(StringPool.GetString(313754079), StringPool.GetString(313623729))
        };
    }

    // used to acquire print profiles from nanodlp
    public override async Task<ValueHolder<bool>> RefreshProfilesAsync()
    {
        // This depends on baseUrl having been set by SendCommandAsync. Any exception, including
        // one from building the Uri, is caught below and returned as error text.
        string url = $"{baseUrl}/profiles/list";

        try
        {
            HttpRequestMessage request = new HttpRequestMessage();
            request.Method = HttpMethod.Get;
            request.RequestUri = new Uri(url);

            MessageCallback?.Invoke(url);

            HttpResponseMessage response = await httpClient.SendAsync(request);
            // A non-success status throws here, so the profiles are not touched and the catch
            // block reports the exception message.
            response.EnsureSuccessStatusCode();

            MessageCallback?.Invoke(url + " OK");

            List<FNanoDLPProfile> lProfile = await response.Content.ReadFromJsonAsync<List<FNanoDLPProfile>>();

            // Null comes from a JSON null body; an empty JSON array instead yields an empty list,
            // which still clears the stored profiles.
            if (lProfile == null)
            {
                return new ValueHolder<bool>("Empty response !");
            }

            //We parse all profiles in self object
            {
                // The list is replaced rather than merged, so profiles gone from the printer
                // disappear. It is rebuilt before the change event fires, so handlers see the new
                // contents.
                SetPrintProfiles(new List<FDevicePrintProfile>());

                foreach (FNanoDLPProfile profile in lProfile)
                {
                    GetPrintProfiles().Add(new FDevicePrintProfile
                    {
                        // because of the UI, ToString
                        Id = profile.ProfileID.ToString(),
                        Name = profile.ToString()
                    });
                }
            }

            // event sender
            GetProfileChangedHandler()?.Invoke(this, EventArgs.Empty);
            return new ValueHolder<bool>(true);
        }
        catch (Exception ex)
        {
            MessageCallback?.Invoke(url + " stop by an exception : " + ex.Message);
            return new ValueHolder<bool>(ex.Message);
        }
    }

    public override async Task<ValueHolder<bool>> UploadFileAsync(ProgressCallback progress, string path, string uploadName = null, string profileName = null)
    {
        // A null, empty or nonexistent path all produce the same message.
        if (string.IsNullOrEmpty(path)) return new ValueHolder<bool>(ResourceStrings.ResourceString323());

        if (!File.Exists(path)) return new ValueHolder<bool>(ResourceStrings.ResourceString323());

        if (!FileSystemUtils.IsFile(path)) return new ValueHolder<bool>(ResourceStrings.GetString021());

        // cancellationSource is a shared field, so a cancel issued elsewhere targets the most
        // recent upload.
        cancellationSource = new CancellationTokenSource();
        cancellationToken = cancellationSource.Token;
        string fileName = Path.GetFileName(path);
        if (string.IsNullOrEmpty(profileName)) return new ValueHolder<bool>(ResourceStrings.ResourceString313703007() + " (jobName)");

        // profileName is passed as the Job query value, and fileName goes both into the Name value
        // and into the form part.
        string url = $"{baseUrl}/upload?PathName=usb&Name={fileName}&Job={profileName}{StringPool.GetString(313623557)}";

        MultipartFormDataContent? multipartFormDataContent = null;
        FileStream? fileStream = null;
        // The flag is shared with the monitoring task and cleared on both success and failure so
        // that monitoring can stop.
        bool uploading = true;
        try
        {
            fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);

            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString();
            multipartFormDataContent = new MultipartFormDataContent(boundary);

            multipartFormDataContent.Add(new StreamContent(fileStream), "filename", fileName);

            MessageCallback?.Invoke(url);

            // for monitoring
            new Task(() => MonitorUploadProgress(fileStream, progress, ref uploading)).Start();

            HttpResponseMessage response = await httpClient.PostAsync(url, multipartFormDataContent, cancellationToken);
            response.EnsureSuccessStatusCode();

            MessageCallback?.Invoke(url + " OK");
            uploading = false;
        }
        catch (Exception ex)
        {
            uploading = false;
            // Cancellation is checked first, so a user cancel reports the cancel text instead of
            // the exception message.
            if (cancellationToken.IsCancellationRequested) { return new ValueHolder<bool>(ResourceStrings.GetText235()); }
            MessageCallback?.Invoke($"**ERROR UPLOADING** {ex.Message}");
            return new ValueHolder<bool>(ex.Message);
        }
        finally
        {
            multipartFormDataContent?.Dispose();
            if (fileStream != null) fileStream.Dispose();
        }

        // This is checked again in case cancellation was requested after the POST had already
        // completed.
        if (cancellationToken.IsCancellationRequested) { return new ValueHolder<bool>(ResourceStrings.GetText235()); }
        return new ValueHolder<bool>(true);
    }
}

/*
 * Finds devices that announce themselves over UDP, then connects to one over HTTP. It loads its
 * status, its profiles and each profile's model list. After connecting, a background loop polls
 * the status and reloads the models when the status detail changes between two particular values.
 * Uploads are sent under the file's MD5 hash and then registered under a display name and profile.
 * baseUrl, evreViaProfiles and evreViaModels are shared state: SendCommandAsync must set and fill
 * them before the other HTTP methods can build working URLs or find profiles.
 */
using MiteZa.fprinterconnect;
using MiteZa.fprinterconnect.evrevia;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

internal sealed class EvreViaConnector : DeviceConnectorBase
{
    /// <summary>
    /// One client per connector instance, reused for every request this class sends.
    /// </summary>
    private HttpClient httpClient = new HttpClient();
    /// <summary>
    /// Set only by SendCommandAsync; every request URL in this class is this prefix plus a pooled
    /// path.
    /// </summary>
    private string baseUrl;
    /// <summary>
    /// Replaced with a new list on each UpdateFirmwareAsync run; each model carries the id of the
    /// profile it was fetched for.
    /// </summary>
    private List<FEvreViaModel> evreViaModels;
    /// <summary>
    /// Filled by RefreshProfilesAsync; UpdateFirmwareAsync refuses to run while it is empty, and
    /// UploadFileAsync looks up the chosen profile here.
    /// </summary>
    private List<FEvreViaProfile> evreViaProfiles = new List<FEvreViaProfile>();

    public override string FormatMessage(string path)
    {
        // Directory.GetFiles throws if path is not an existing directory, so callers must pass a
        // folder.
        string[] files = Directory.GetFiles(path);

        // The first suffix has priority: if both kinds of file exist, the first one found with
        // this suffix is returned. "First" follows GetFiles enumeration order.
        string configFile = files
            .Where(f => f.EndsWith(StringPool.GetString(313769253)))
            .FirstOrDefault();

        if (!string.IsNullOrEmpty(configFile))
        {
            return configFile;
        }

        configFile = files
            .Where(f => f.EndsWith(StringPool.GetString(313769306)))
            .FirstOrDefault();

        // Falls back to the directory path itself when neither suffix matches.
        return string.IsNullOrEmpty(configFile) ? path : configFile;
    }

    public override async Task<ValueHolder<bool>> InitializeAsync()
    {
        var devices = new Dictionary<string, string>();
        // Local port the UDP listener binds to; announcements must arrive on this port to be seen.
        int port = 40334;
        // The device list is emptied up front, so a failed bind leaves it empty instead of stale.
        GetDevices().Clear();

        try
        {
            using (var udpClient = new UdpClient(port))
            {
                var cts = new CancellationTokenSource();
                // The listening window is three seconds long, counted from this point rather than
                // per datagram.
                cts.CancelAfter(TimeSpan.FromSeconds(3));

                try
                {
                    while (!cts.IsCancellationRequested)
                    {
                        var receiveTask = udpClient.ReceiveAsync();
                        // Task.Delay(-1, token) never finishes on its own; it completes only when
                        // the token cancels. When no datagram arrives, WhenAny returns it after
                        // three seconds and the loop breaks.
                        var finished = await Task.WhenAny(receiveTask, Task.Delay(-1, cts.Token));
                        if (finished != receiveTask)
                        {
                            break;
                        }

                        var result = receiveTask.Result;
                        string ip = result.RemoteEndPoint.Address.ToString();
                        string text = Encoding.UTF8.GetString(result.Buffer);
                        // Keyed by sender IP, so repeated announcements from one device keep only
                        // the latest payload.
                        devices[ip] = text;
                    }
                }
                catch (OperationCanceledException)
                {
                }

                foreach (var ip in devices.Keys)
                {
                    string name = devices[ip];
                    string[] parts = name.Split('|');
                    // Only payloads with exactly one '|' are rebuilt from their second part. For
                    // example, "x|012345" yields the marker for serial "012345" (first '0', third
                    // '2', so the default marker) plus pooled text around "012345". Any other
                    // payload is used as the name unchanged.
                    if (parts.Length == 2)
                    {
                        name = getPrinterMarker(parts[1]) + StringPool.GetString(313760844) + parts[1] + StringPool.GetString(313757229);
                    }
                    GetDevices().Add(new FDevice() { IpAddress = ip, Name = name });
                }

                // Subscribers are notified even when no device answered; the list is then empty.
                GetConnectionChangedHandler()?.Invoke(this, EventArgs.Empty);
                return new ValueHolder<bool>(true);
            }
        }
        catch (Exception e)
        {
            // Any failure, such as the port already being in use, becomes a failed result whose
            // message is a pooled prefix plus the exception message.
            return new ValueHolder<bool>(StringPool.GetString(313624812) + e.Message);
        }
    }

    public override async Task<ValueHolder<bool>> SendCommandAsync(string address)
    {
        // The normalized form replaces the caller's address before it is checked and stored.
        address = NormalizeFileName(address, 5000);

        // BuildLogEntry's result is treated as an error text: any non-empty value aborts before
        // baseUrl is changed.
        string error = BuildLogEntry(address);
        if (!string.IsNullOrEmpty(error))
        {
            return new ValueHolder<bool>(error);
        }

        baseUrl = address;

        ValueHolder<bool> status;

        status = await ValidateAsync();
        if (!status.GetValue())
        {
            return status;
        }

        // Profiles must load before the next step, because UpdateFirmwareAsync fails while
        // evreViaProfiles is empty.
        status = await RefreshProfilesAsync();
        if (!status.GetValue())
        {
            return status;
        }

        status = await UpdateFirmwareAsync();
        if (!status.GetValue())
        {
            return status;
        }

        // Set only after all three calls succeed; backgroundTask runs as long as this stays true.
        connected = true;

        GetPrintStartedHandler()?.Invoke(this, EventArgs.Empty);
        GetProfileChangedHandler()?.Invoke(this, EventArgs.Empty);
        GetPrintFinishedHandler()?.Invoke(this, EventArgs.Empty);

        // Fire-and-forget poller; it keeps running until DisconnectAsync clears connected.
        _ = Task.Run(backgroundTask);
        return new ValueHolder<bool>(true);
    }

    public override async Task<ValueHolder<bool>> DisconnectAsync()
    {
        // Clearing the flag ends backgroundTask after its current iteration. No HTTP request is
        // made.
        connected = false;
        GetPrintStartedHandler()?.Invoke(this, EventArgs.Empty);
        return new ValueHolder<bool>(true);
    }

    private async Task backgroundTask()
    {
        while (connected)
        {
            // The status detail is read before and after ValidateAsync replaces the status. This
            // lets one specific transition, from the first pooled value to the second, trigger a
            // model reload.
            var s = GetStatus().GetStatusDetail();
            // The result is ignored, so a failed poll does not stop the loop.
            await ValidateAsync();
            var sNew = GetStatus().GetStatusDetail();
            if (s.Equals(StringPool.GetString(313624636)) && sNew.Equals(StringPool.GetString(313624622)))
            {
                await UpdateFirmwareAsync();
            }
            // Polls run about every two seconds plus request time.
            await Task.Delay(TimeSpan.FromSeconds(2));
        }
    }

    public override async Task<ValueHolder<bool>> ValidateAsync()
    {
        string urlPrinterStatus = baseUrl + StringPool.GetString(313625083);

        try
        {
            var requestStatus = new HttpRequestMessage() { Method = HttpMethod.Get, RequestUri = new Uri(urlPrinterStatus) };
            MessageCallback?.Invoke(urlPrinterStatus);

            var responseStatus = await httpClient.SendAsync(requestStatus);
            // A non-success status throws here and is reported through the catch as a failed
            // result.
            responseStatus.EnsureSuccessStatusCode();

            MessageCallback?.Invoke(urlPrinterStatus + StringPool.GetString(313760837) + responseStatus.StatusCode.ToString());

            var dStatus = await responseStatus.Content.ReadFromJsonAsync<FEvreViaStatus>();

            if (dStatus == null)
                return new ValueHolder<bool>(StringPool.GetString(313625060));

            // The status object is stored before its derived fields are filled in. Those
            // assignments change the same instance afterwards.
            SetStatus(dStatus);

            dStatus.PrinterType = getPrinterMarker(dStatus.serial) + StringPool.GetString(313625041) + dStatus.serial;
            dStatus.SerialNumber = dStatus.serial;
            dStatus.FirmWareVersion = dStatus.software_version;
            dStatus.IpAddress = baseUrl;

            dStatus.CurrentFile = CoreExtensions.ToStringOrEmpty(dStatus.selected_model_name);
            // Progress is shown as a layer count out of a fixed 100. For example, progress 42
            // displays as layer 42 of 100.
            dStatus.TotalLayers = 100;
            dStatus.CurrentLayer = dStatus.progress;

            // ready is true only when the device's status text equals the pooled value exactly;
            // the comparison is case-sensitive.
            ready = dStatus.status.Equals(StringPool.GetString(313625031));
            if (ready)
            {
                dStatus.CurrentLayer = dStatus.progress;
                dStatus.TotalLayers = 100;
                dStatus.CurrentFile = CoreExtensions.ToStringOrEmpty(dStatus.selected_model_name);
            }

            busy = false;
            GetPrintStartedHandler()?.Invoke(this, EventArgs.Empty);

            return new ValueHolder<bool>(true);
        }
        catch (Exception e)
        {
            MessageCallback?.Invoke(urlPrinterStatus + StringPool.GetString(313624590) + e.Message);
            return new ValueHolder<bool>(e.Message);
        }
    }

    public override async Task<ValueHolder<bool>> UpdateFirmwareAsync()
    {
        // Declared outside the try so the catch can log the URL of the profile that failed.
        string urlList = string.Empty;

        if (evreViaProfiles.Count == 0)
        {
            return new ValueHolder<bool>(StringPool.GetString(313624773));
        }

        try
        {
            // Messages and models are reset before fetching. If a later profile returns a null
            // body, the method exits early with only the earlier profiles' models kept.
            SetMessages(new List<string>());

            evreViaModels = new List<FEvreViaModel>();

            foreach (var item in evreViaProfiles)
            {
                // One GET per profile, in the order RefreshProfilesAsync stored them, with the
                // profile id appended to the path.
                urlList = baseUrl + StringPool.GetString(313624749) + item.id.ToString();

                var requestList = new HttpRequestMessage(HttpMethod.Get, urlList);
                MessageCallback?.Invoke(urlList);

                var responseList = await httpClient.SendAsync(requestList);
                responseList.EnsureSuccessStatusCode();

                MessageCallback?.Invoke(urlList + StringPool.GetString(313760837) + responseList.StatusCode.ToString());

                var dList = await responseList.Content.ReadFromJsonAsync<FEvreViaModelResponse>();
                if (dList == null)
                {
                    return new ValueHolder<bool>(StringPool.GetString(313624714));
                }

                foreach (var model in dList.models)
                {
                    // Each model is tagged with the profile it came from, because the response
                    // does not carry that link.
                    model.profile_id = item.id;
                    GetMessages().Add(model.ToString());
                    evreViaModels.Add(model);
                }
            }

            GetPrintFinishedHandler()?.Invoke(this, EventArgs.Empty);

            return new ValueHolder<bool>(true);
        }
        catch (Exception e)
        {
            MessageCallback?.Invoke(urlList + StringPool.GetString(313624590) + e.Message);
            return new ValueHolder<bool>(e.Message);
        }
    }

    public override async Task<ValueHolder<bool>> PowerOffAsync()
    {
        string url = baseUrl + StringPool.GetString(313624576);
        string message = null;

        try
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            MessageCallback?.Invoke(url);

            var response = await httpClient.SendAsync(request);

            // The body is read before EnsureSuccessStatusCode, so a failure log still includes the
            // server's reply. If SendAsync itself throws, message stays null.
            var responseString = response.StatusCode.ToString();
            message = responseString + StringPool.GetString(313760837) + await response.Content.ReadAsStringAsync();

            response.EnsureSuccessStatusCode();

            MessageCallback?.Invoke(url + StringPool.GetString(313760837) + message);
            return new ValueHolder<bool>(true);
        }
        catch (Exception e)
        {
            MessageCallback?.Invoke(url + StringPool.GetString(313760837) + message);
            return new ValueHolder<bool>(e.Message);
        }
    }

    public override List<string> GetValidationErrors()
    {
        // Always returns an empty list; no validation rules are applied.
        return new List<string>();
    }

    public override List<TypeKey> GetAvailableItems()
    {
        // The first key of each pair matches one of the two file names UploadFileAsync chooses for
        // the upload URL.
        return new List<TypeKey>()
        {
            new TypeKey(StringPool.GetString(313755577), StringPool.GetString(313755567)),
            new TypeKey(StringPool.GetString(313753853), StringPool.GetString(313625154))
        };
    }

    public override async Task<ValueHolder<bool>> UploadFileAsync(
        ProgressCallback c,
        string file_print, string file_upload = null, string profile = null)
    {
        bool isTransferring;

        if (string.IsNullOrEmpty(file_print) || !File.Exists(file_print))
            return new ValueHolder<bool>(ResourceStrings.ResourceString323());

        if (!FileSystemUtils.IsFile(file_print))
            return new ValueHolder<bool>(ResourceStrings.GetString021());

        // Only files with the suffix FormatMessage prefers are checked against the profile. Other
        // files skip the layer-height test. The path is lowercased first.
        if (file_print.ToLower().EndsWith(StringPool.GetString(313769253)))
        {
            float fLayerHeight = SliceFileImporter.ReadLayerHeight(file_print);
            // Profiles are matched by id text, so a null or unknown profile yields the not-found
            // error.
            FEvreViaProfile p = evreViaProfiles.FirstOrDefault(a => a.id.ToString().Equals(profile));
            if (p == null)
                return new ValueHolder<bool>(ResourceStrings.ResourceString313703007() + StringPool.GetString(313760837) + ResourceStrings.ResourceText270());

            // A tolerance of 0.01 allows rounding. For example, a profile of 0.05 with a file of
            // 0.047 differs by 0.003 and passes, while 0.05 against 0.1 fails.
            if (Math.Abs(p.layerheight - fLayerHeight) > 0.01f)
                return new ValueHolder<bool>(ResourceStrings.LocalizedString184());
        }

        string url = string.Empty;
        // A fresh source for each upload is stored in the shared fields so other code can cancel
        // this transfer.
        cancellationSource = new CancellationTokenSource();
        cancellationToken = cancellationSource.Token;
        isTransferring = true;
        string message = null;
        bool bTemp = false;

        try
        {
            string hash = string.Empty;

            using (var md5 = System.Security.Cryptography.MD5.Create())
            using (var hashStream = File.OpenRead(file_print))
            {
                var hashBytes = md5.ComputeHash(hashStream);
                // BitConverter.ToString gives separated uppercase hex pairs. The pooled text is
                // removed and the result lowercased to form the hash used in every URL that
                // follows.
                hash = BitConverter.ToString(hashBytes).Replace(StringPool.GetString(313760863), string.Empty).ToLowerInvariant();
            }

            // The upload name defaults to one fixed pooled name and is switched to the other for
            // files with the second suffix.
            string filename = StringPool.GetString(313753853);
            if (file_print.ToLower().EndsWith(StringPool.GetString(313769306)))
            {
                filename = StringPool.GetString(313755577);
            }

            url = baseUrl + StringPool.GetString(313625014) + hash + StringPool.GetString(313624982) + System.Web.HttpUtility.UrlEncode(filename);

            var fileCheckResult = BuildLogEntry(url);
            if (!string.IsNullOrEmpty(fileCheckResult))
            {
                return new ValueHolder<bool>(fileCheckResult);
            }

            // Handle custom file name
            if (!string.IsNullOrEmpty(file_upload))
            {
                StorageHelper.TryEnsureDirectory();
                // The chosen upload name is appended unless the custom name already ends with it.
                if (!file_upload.EndsWith(StringPool.GetString(313757245) + filename))
                {
                    file_upload = file_upload + StringPool.GetString(313757245) + filename;
                }
                string newFile = AppBootstrap.GetSettingsFilePath() + file_upload;
                // File.Copy does not overwrite, so an existing file with that name throws and is
                // reported through the catch.
                File.Copy(file_print, newFile);
                bTemp = true;
                file_print = newFile;
            }

            using (var stream = new FileStream(file_print, FileMode.Open, FileAccess.Read))
            {
                using (var content = new StreamContent(stream))
                {
                    MessageCallback?.Invoke(url);
                    // The flag is passed by reference, so clearing it after PostAsync is visible
                    // to the progress task.
                    new Task(() => MonitorUploadProgress(stream, c, ref isTransferring)).Start();

                    var response = await httpClient.PostAsync(url, content, cancellationToken);
                    isTransferring = false;

                    var responseString = response.StatusCode.ToString();
                    // The body is read before the status check so the log and error text include
                    // the device's reply.
                    message = responseString + StringPool.GetString(313760837) + await response.Content.ReadAsStringAsync();

                    response.EnsureSuccessStatusCode();
                    MessageCallback?.Invoke(url + StringPool.GetString(313760837) + message);
                }
            }

            if (bTemp)
            {
                // The temporary directory is reset only when a copy was made.
                StorageHelper.TryResetDirectory();
            }

            // After the transfer, the hash is confirmed first, and only then is the file renamed
            // and bound to the profile.
            ValueHolder<bool> status = await listenFiles(hash);

            if (!status.GetValue())
            {
                return status;
            }

            // When a custom name was used, file_print now points at the copy, so the rename uses
            // the custom name.
            status = await listenFileRename(hash, Path.GetFileName(file_print), profile);

            if (!status.GetValue())
            {
                return status;
            }
        }
        catch (Exception e)
        {
            isTransferring = false;
            if (bTemp)
            {
                StorageHelper.TryResetDirectory();
            }
            // Cancellation is reported with a localized message in place of the exception text.
            if (cancellationToken.IsCancellationRequested)
            {
                return new ValueHolder<bool>(ResourceStrings.GetText235());
            }
            else
            {
                MessageCallback?.Invoke(StringPool.GetString(313624961) + e.Message + StringPool.GetString(313760837) + message);
                return new ValueHolder<bool>(e.Message + message);
            }
        }

        // Also checked on the success path, so a cancellation requested late still reports as
        // cancelled.
        if (cancellationToken.IsCancellationRequested)
        {
            return new ValueHolder<bool>(ResourceStrings.GetText235());
        }

        return new ValueHolder<bool>(true);
    }

    private async Task<ValueHolder<bool>> listenFiles(string md5)
    {
        string urlFiles = baseUrl + StringPool.GetString(313624613) + md5;
        string message = string.Empty;

        try
        {
            var requestFiles = new HttpRequestMessage() { Method = HttpMethod.Get, RequestUri = new Uri(urlFiles) };
            MessageCallback?.Invoke(urlFiles);

            var responseFiles = await httpClient.SendAsync(requestFiles);

            var responseString = responseFiles.StatusCode.ToString();
            message = responseString + StringPool.GetString(313760837) + await responseFiles.Content.ReadAsStringAsync();

            // Only the HTTP status decides success; the body is logged but never parsed.
            responseFiles.EnsureSuccessStatusCode();

            MessageCallback?.Invoke(urlFiles + StringPool.GetString(313760837) + message);

            return new ValueHolder<bool>(true);
        }
        catch (Exception e)
        {
            MessageCallback?.Invoke(urlFiles + StringPool.GetString(313624590) + e.Message + StringPool.GetString(313760837) + message);
            return new ValueHolder<bool>(e.Message);
        }
    }

    private async Task<ValueHolder<bool>> listenFileRename(string hash, string sFileName, string sProfileId)
    {
        // The file name is URL-encoded, but the profile id is appended as given.
        string s = baseUrl + StringPool.GetString(313624910) + hash + StringPool.GetString(313624881) + System.Web.HttpUtility.UrlEncode(sFileName) + StringPool.GetString(313624863) + sProfileId;
        string message = string.Empty;

        try
        {
            var requestFiles = new HttpRequestMessage() { Method = HttpMethod.Post, RequestUri = new Uri(s) };
            MessageCallback?.Invoke(s);

            var responseFiles = await httpClient.SendAsync(requestFiles);

            var responseString = responseFiles.StatusCode.ToString();
            message = responseString + StringPool.GetString(313760837) + await responseFiles.Content.ReadAsStringAsync();

            responseFiles.EnsureSuccessStatusCode();

            MessageCallback?.Invoke(s + StringPool.GetString(313760837) + message);
            return new ValueHolder<bool>(true);
        }
        catch (Exception e)
        {
            string error = e.Message;
            // The inner exception's message is appended on a new line, because HttpClient often
            // puts the network cause there.
            if (e.InnerException != null)
            {
                error = error + Environment.NewLine + e.InnerException.Message;
            }
            MessageCallback?.Invoke(s + StringPool.GetString(313624590) + error + StringPool.GetString(313760837) + Environment.NewLine + StringPool.GetString(313624842) + message);
            return new ValueHolder<bool>(error);
        }
    }

    public override async Task<ValueHolder<bool>> RefreshProfilesAsync()
    {
        string url = baseUrl + StringPool.GetString(313624948);

        try
        {
            var request = new HttpRequestMessage() { Method = HttpMethod.Get, RequestUri = new Uri(url) };
            MessageCallback?.Invoke(url);

            var response = await httpClient.SendAsync(request);
            response.EnsureSuccessStatusCode();

            MessageCallback?.Invoke(url + StringPool.GetString(313760837) + response.StatusCode.ToString());

            var dList = await response.Content.ReadFromJsonAsync<FEvreViaProfileResponse>();
            if (dList == null)
            {
                return new ValueHolder<bool>(StringPool.GetString(313624773));
            }

            // Both lists are cleared only after a non-null body arrives, so a failed request keeps
            // the previous profiles.
            evreViaProfiles.Clear();
            SetPrintProfiles(new List<FDevicePrintProfile>());

            foreach (var profile in dList.profiles)
            {
                // Called before the profile is used, so layerheight is ready for the display name
                // and for UploadFileAsync's check.
                profile.ParseLayerHeight();
                evreViaProfiles.Add(profile);

                GetPrintProfiles().Add(new FDevicePrintProfile()
                {
                    Id = profile.id.ToString(),
                    Name = profile.id + StringPool.GetString(313765082) + profile.name + StringPool.GetString(313762144) + profile.layerheight.ToString(StringPool.GetString(313763240)) + StringPool.GetString(313624927)
                });
            }

            // Fired once after the whole list is rebuilt, not per profile.
            GetProfileChangedHandler()?.Invoke(this, EventArgs.Empty);
            return new ValueHolder<bool>(true);
        }
        catch (Exception e)
        {
            MessageCallback?.Invoke(url + StringPool.GetString(313624590) + e.Message);
            return new ValueHolder<bool>(e.Message);
        }
    }

    /// <summary>
    /// Maps a serial number to one of several pooled marker strings based on its leading
    /// characters. A serial starting with '0' is decided by its third character instead. So
    /// "057..." and "5..." give the same marker, while "01" (too short) gives the default marker.
    /// </summary>
    private static string getPrinterMarker(string serial)
    {
        if (string.IsNullOrEmpty(serial))
        {
            return StringPool.GetString(313625093);
        }

        char first = serial[0];
        if (first == '0')
        {
            // A missing third character becomes '\0', which matches no case and falls through to
            // the default marker.
            char third = serial.Length > 2 ? serial[2] : '\0';
            if (third == '7')
            {
                return StringPool.GetString(313625131);
            }
            if (third == '6')
            {
                return StringPool.GetString(313625118);
            }
            if (third == '5')
            {
                return StringPool.GetString(313625102);
            }
            return StringPool.GetString(313625093);
        }
        if (first == '7')
        {
            return StringPool.GetString(313625131);
        }
        if (first == '6')
        {
            return StringPool.GetString(313625118);
        }
        if (first == '5')
        {
            return StringPool.GetString(313625102);
        }
        if (first == '8')
        {
            // For '8', a second character of '1' and any unmatched one give the same marker; only
            // '4' differs. For example, "84..." and "81..." give different markers.
            char second = serial.Length > 1 ? serial[1] : '\0';
            if (second == '1')
            {
                return StringPool.GetString(313625336);
            }
            if (second == '4')
            {
                return StringPool.GetString(313625323);
            }
            return StringPool.GetString(313625336);
        }
        if (first == '9')
        {
            // For '9', the second character picks among three markers. A second character of '0'
            // or '4' gets its own marker, and anything else gets a third.
            char second = serial.Length > 1 ? serial[1] : '\0';
            if (second == '0')
            {
                return StringPool.GetString(313625305);
            }
            if (second == '4')
            {
                return StringPool.GetString(313625288);
            }
            return StringPool.GetString(313625270);
        }
        return StringPool.GetString(313625093);
    }
}

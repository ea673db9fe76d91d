/*
 * Drives a printer over the SDCP protocol. A UDP broadcast finds printers, a WebSocket carries
 * JSON commands, HTTP multipart posts upload files in chunks, and a background task captures the
 * video stream. Commands are fire-and-forget: SendCommandAsync only writes the envelope, and every
 * reply comes back through OnMessageReceived, which updates the shared fields machineStatus,
 * printStatus, ready, busy, Description and the file list. The print-control methods therefore
 * send a command and then poll, asking for status every few seconds until those fields reach the
 * wanted value or a time limit passes. SendCommandAsync(string) must open the socket before any
 * command is accepted, and running InitializeAsync first lets it match the address to a discovered
 * device.
 */
using MiteZa.fprinterconnect;
using MiteZa.fprinterconnect.sdcp_ctb;
using MiteZa.fprinterconnect.sdcp_ctb.requests;
using MiteZa.fprinterconnect.sdcp_ctb.responses;
using FFmpeg.AutoGen;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

sealed partial class SdcpPrinterClient : DeviceConnectorBase
{
    /// <summary>
    /// One HttpClient is reused for every chunk of every upload rather than created per request.
    /// </summary>
    private HttpClient? httpClient = new HttpClient();

    /// <summary>
    /// Set to true by LoadFfmpegBindings once its load attempt ends, whether or not loading
    /// succeeded, so a failed load is not retried.
    /// </summary>
    static public bool ffmpegLoaded = false;
    /// <summary>
    /// Created anew by each SendCommandAsync(string) call and null until then; DisconnectAsync
    /// closes the last one created.
    /// </summary>
    private WebSocketClient? webSocket;
    /// <summary>
    /// Parsed discovery replies from the latest InitializeAsync, kept so SendCommandAsync(string)
    /// can find the reply whose MainboardIP matches the chosen address.
    /// </summary>
    private List<FSdcpFindDeviceResponse> foundDevices = new();

    /// <summary>
    /// Set on connect; while empty, SendCommandAsync(FSdcpCmd, object) and UploadFileAsync refuse
    /// to run.
    /// </summary>
    private string printerIp;
    /// <summary>
    /// Null when the connected address was not found in the last discovery; then commands fall back
    /// to placeholder ids and status messages carry no device details.
    /// </summary>
    private FSdcpFindDeviceResponse currentDevice;
    /// <summary>
    /// Static, so all instances serialise additions to their file lists through this single lock.
    /// </summary>
    static public readonly object fileListLock = new();

    /// <summary>
    /// Last machine and print states taken from a status message; the wait loops poll these while
    /// asking for fresh status.
    /// </summary>
    private FSdcpStatus machineStatus;
    private FSdcpPrintStatus printStatus;

    /// <summary>
    /// Returns at once: the load runs on a pool thread, and callers cannot await it because the
    /// method is async void and discards the task.
    /// </summary>
    public static async void LoadFfmpegBindings()
    {
        if (ffmpegLoaded == false)
        {
            _ = Task.Run(async () =>
            {
                // Any failure while loading is swallowed; the flag below is still set afterwards.
                try
                {
                    // FFmpeg native libraries are looked up in the application's entry directory.
                    string path = AppBootstrap.GetEntryDirectory();
                    ffmpeg.RootPath = path;
                    DynamicallyLoadedBindings.Initialize();
                }
                catch (Exception)
                {
                }
                ffmpegLoaded = true;
            });
        }
    }

    /// <summary>
    /// Always returns an empty list, so validation never reports a problem.
    /// </summary>
    public override List<string> GetValidationErrors()
    {
        return new List<string>();
    }

    /// <summary>
    /// Offers exactly two items, both built from pooled strings.
    /// </summary>
    public override List<TypeKey> GetAvailableItems()
    {
        return new List<TypeKey>
        {
            new TypeKey(StringPool.GetString(313772335), StringPool.GetString(313622673)),
            new TypeKey(StringPool.GetString(313770933), StringPool.GetString(313622907)),
        };
    }

    /// <summary>
    /// Discovery binds UDP port 49000, sends one request to port 3000, collects replies for 1.5
    /// seconds, then turns each reply into a device entry. It fails with a message when no reply
    /// arrived, and a reply that is not valid JSON makes the deserializer throw out of this method.
    /// </summary>
    public override async Task<ValueHolder<bool>> InitializeAsync()
    {
        int port = 49000;
        int remotePort = 3000;
        UdpClient udpClient = new(port);
        IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Any, remotePort);
        List<string> responses = new List<string>();
        foundDevices.Clear();
        bool listening = true;

        // Receive blocks, so the listener runs on its own task and keeps only replies ending in
        // the expected suffix.
        _ = Task.Run(() =>
        {
            while (listening)
            {
                byte[] bytes = udpClient.Receive(ref remoteEndPoint);
                // The flag is checked again after Receive returns, so a datagram that arrives
                // after the deadline is dropped.
                if (listening == false)
                {
                    break;
                }

                string rtn = Encoding.UTF8.GetString(bytes);
                if (rtn.EndsWith(StringPool.GetString(313623696)))
                {
                    responses.Add(rtn);
                }
            }
        });

        try
        {
            udpClient.EnableBroadcast = true;
            string request = StringPool.GetString(313731853);
            byte[] data = Encoding.UTF8.GetBytes(request);
            // The request goes out to remotePort, and replies are read on the bound local port
            // 49000.
            await udpClient.SendAsync(data, data.Length, StringPool.GetString(313624043), remotePort);

            // Replies are collected for 1500 ms, then the flag tells the listener to stop.
            await Task.Delay(1500);
            listening = false;

            // An empty datagram to port 49000, the port the loop listens on, gives a still-blocked
            // Receive something to return with, so the loop can see the cleared flag and exit. The
            // 500 ms pause lets it do so before the socket is closed.
            udpClient.Send(new byte[0], 0, StringPool.GetString(313624021), port);
            await Task.Delay(500);
        }
        finally
        {
            // Closing in finally also ends the listener if sending fails.
            listening = false;
            udpClient.Close();
            udpClient.Dispose();
        }

        if (responses.Count == 0)
        {
            return new ValueHolder<bool>(StringPool.GetString(313624005));
        }

        // The device list and foundDevices are refilled together in the same order, one entry per
        // reply that parsed to a non-null object.
        GetDevices().Clear();

        foreach (string it in responses)
        {
            FSdcpFindDeviceResponse ftp = JsonSerializer.Deserialize<FSdcpFindDeviceResponse>(it);

            if (ftp != null)
            {
                GetDevices().Add(new FDevice()
                {
                    Name = ftp.Data.BrandName + StringPool.GetString(313760837) + ftp.Data.MachineName + StringPool.GetString(313760837) + ftp.Data.FirmwareVersion + StringPool.GetString(313760844) + ftp.Data.MainboardIP + StringPool.GetString(313757229),
                    IpAddress = ftp.Data.MainboardIP,
                });
                foundDevices.Add(ftp);
            }
        }

        // Listeners are told that the device list changed.
        GetConnectionChangedHandler()?.Invoke(this, EventArgs.Empty);

        return new ValueHolder<bool>(true);
    }

    /// <summary>
    /// Connects to a printer by address: it opens the WebSocket, sends a status request and a
    /// file-list scan, and starts loading FFmpeg. Any exception from connecting or sending becomes
    /// an error result rather than escaping.
    /// </summary>
    public override async Task<ValueHolder<bool>> SendCommandAsync(string targetIp)
    {
        if (!IsIpAddress(targetIp))
        {
            return new ValueHolder<bool>(ResourceStrings.LocalizedString241() + StringPool.GetString(313623689));
        }

        printerIp = targetIp;

        // Null if discovery did not see this address; the connection still goes ahead.
        currentDevice = foundDevices.FirstOrDefault(d => d.Data.MainboardIP.Equals(targetIp));
        webSocket = new WebSocketClient(StringPool.GetString(313623879) + targetIp + StringPool.GetString(313623867));

        try
        {
            await webSocket.Connect();

            webSocket.AddMessageReceived(OnMessageReceived);
            webSocket.AddDisconnected(OnSocketClosed);
            webSocket.AddError(OnSocketError);

            // Must be set before the requests below, because SendCommandAsync(FSdcpCmd, object)
            // rejects calls while connected is false.
            connected = true;

            var result = await RequestStatusAsync();
            if (result.GetValue() == false)
            {
                return result;
            }

            result = await UpdateFirmwareAsync();
            if (result.GetValue() == false)
            {
                return result;
            }
        }
        catch (Exception ex)
        {
            return new ValueHolder<bool>(StringPool.GetString(313623845) + ex.Message);
        }

        // Reached only after both requests were sent; the bindings then load in the background.
        LoadFfmpegBindings();
        return new ValueHolder<bool>(true);
    }

    /// <summary>
    /// Deletes every file in the current list: the names gathered by the last scan go into one
    /// DeleteFiles command, then the list is rescanned. An empty list sends a DeleteFiles command
    /// with no names.
    /// </summary>
    public override async Task<ValueHolder<bool>> PowerOffAsync()
    {
        FSdcpFileDelete tfs = new()
        {
            FileList = new List<string>()
        };

        tfs.FileList.AddRange(GetMessages());

        ValueHolder<bool> result = await SendCommandAsync(FSdcpCmd.DeleteFiles, tfs);
        if (result.GetValue() == false)
        {
            return result;
        }

        result = await UpdateFirmwareAsync();
        if (result.GetValue() == false)
        {
            return result;
        }

        return new ValueHolder<bool>(true);
    }

    /// <summary>
    /// Same flow as PowerOffAsync, but for one named file, followed by a rescan.
    /// </summary>
    public override async Task<ValueHolder<bool>> DeleteFileAsync(string fileName)
    {
        FSdcpFileDelete tfs = new()
        {
            FileList = new List<string>()
        };
        tfs.FileList.Add(fileName);

        ValueHolder<bool> result = await SendCommandAsync(FSdcpCmd.DeleteFiles, tfs);
        if (result.GetValue() == false)
        {
            return result;
        }

        result = await UpdateFirmwareAsync();
        if (result.GetValue() == false)
        {
            return result;
        }

        return new ValueHolder<bool>(true);
    }

    /// <summary>
    /// Clears the shared file list and sends two FileList requests for two URLs. Returning true
    /// means only that both requests were sent. Names arrive later through HandleFileList, so the
    /// list may still be empty or partly filled when this returns.
    /// </summary>
    public override async Task<ValueHolder<bool>> UpdateFirmwareAsync() // сканирование файлов
    {
        if (GetMessages() == null)
        {
            SetMessages(new List<string>());
        }
        GetMessages().Clear();

        ValueHolder<bool> result = await SendCommandAsync(FSdcpCmd.FileList, new FSdcpCommandDataFileListReqeust()
        {
            Url = StringPool.GetString(313623981)
        });
        if (result.GetValue() == false)
        {
            return result;
        }

        result = await SendCommandAsync(FSdcpCmd.FileList, new FSdcpCommandDataFileListReqeust()
        {
            Url = StringPool.GetString(313623967)
        });
        if (result.GetValue() == false)
        {
            return result;
        }

        return new ValueHolder<bool>(true);
    }

    /// <summary>
    /// Turns the video stream off and clears enabled; the flag is cleared only if the command was
    /// sent.
    /// </summary>
    public override async Task<ValueHolder<bool>> HomeAxisAsync()
    {
        ValueHolder<bool> nod = await SendCommandAsync(FSdcpCmd.EnableDisableVideo, new FSdcpCommandVideoEnable
        {
            Enable = 0
        });

        if (nod.GetValue() == false)
        {
            return nod;
        }

        enabled = false;

        return new ValueHolder<bool>(true);
    }

    /// <summary>
    /// Runs on a pool thread, with Description holding the stream URL that HandleVideo stored. Any
    /// exception from the capture clears enabled instead of escaping the task.
    /// </summary>
    private void RunVideoCapture()
    {
        try
        {
            CaptureVideo(Description);
        }
        catch (Exception)
        {
            enabled = false;
        }
    }

    /// <summary>
    /// Turns the video stream on and starts capturing it in three stages: send the enable command,
    /// wait for HandleVideo to put the stream URL into Description, then start capture and wait for
    /// enabled to become true. The retries and timeout values are only stored in fields here.
    /// </summary>
    public override async Task<ValueHolder<bool>> MoveToPositionAsync(int retries, int timeout)
    {
        ValueHolder<bool> nod = await SendCommandAsync(FSdcpCmd.EnableDisableVideo, new FSdcpCommandVideoEnable
        {
            Enable = 1
        });

        if (nod.GetValue() == false)
        {
            return nod;
        }

        retryCount = retries;
        timeoutSeconds = timeout;

        // First wait: 40 rounds of 500 ms, about 20 seconds, for a reply to set Description. A
        // non-empty Description left over from an earlier call ends this wait at once.
        int count = 0;
        int waitPause = 1;
        int exitPause = 40;

        while (count < exitPause && string.IsNullOrEmpty(Description))
        {
            MessageCallback?.Invoke(StringPool.GetString(313623955));

            count += waitPause;
            await Task.Delay(waitPause * 500);
        }

        // HandleVideo stores this marker on any failed reply; it is reset to null so the next
        // attempt waits for a fresh reply.
        if (Description != null && Description.Equals(StringPool.GetString(313624169)))
        {
            Description = null;
            return new ValueHolder<bool>(StringPool.GetString(313624157));
        }

        // No reply in time gives the same error as a failed reply.
        if (string.IsNullOrEmpty(Description))
        {
            return new ValueHolder<bool>(StringPool.GetString(313624157));
        }

        MessageCallback?.Invoke(StringPool.GetString(313624107) + Description);
        MessageCallback?.Invoke(StringPool.GetString(313624072));

        // Capture runs in the background; this method does not await it.
        _ = Task.Run(RunVideoCapture);

        // Second wait: 4 s steps with a 120 s limit, so up to 30 rounds. The method returns true
        // after the limit even if enabled never became true.
        count = 0;
        waitPause = 4;
        exitPause = 120;

        while (count < exitPause && enabled == false)
        {
            MessageCallback?.Invoke(StringPool.GetString(313624291));

            count += waitPause;
            await Task.Delay(waitPause * 1000);
        }

        return new ValueHolder<bool>(true);
    }

    /// <summary>
    /// Uploads a local file to the printer over HTTP in 1,000,000-byte chunks, then waits for the
    /// printer to settle and rescans its files. It needs a connected printer address and an
    /// existing regular file.
    /// </summary>
    public override async Task<ValueHolder<bool>> UploadFileAsync(ProgressCallback progress, string filePath, string targetName = null, string options = null)
    {
        if (string.IsNullOrEmpty(filePath) || File.Exists(filePath) == false)
        {
            return new ValueHolder<bool>(ResourceStrings.ResourceString323());
        }
        if (FileSystemUtils.IsFile(filePath) == false)
        {
            return new ValueHolder<bool>(ResourceStrings.GetString021());
        }

        if (string.IsNullOrEmpty(printerIp))
        {
            return new ValueHolder<bool>(ResourceStrings.LocalizedString141() + StringPool.GetString(313622635));
        }

        // A fresh token source per upload; the token is checked before each chunk and passed to
        // every POST.
        cancellationSource = new CancellationTokenSource();
        cancellationToken = cancellationSource.Token;

        string url = StringPool.GetString(313625425) + printerIp + StringPool.GetString(313622618);

        FileInfo src = new FileInfo(filePath);
        progress?.Invoke(StringPool.GetString(313622588), 0, (int)src.Length, null);

        // The MD5 of the whole file is computed up front in one pass, because every chunk's form
        // carries it. BitConverter.ToString gives hex pairs, which are stripped of a pooled
        // substring and lowercased.
        string md5 = string.Empty;
        using (var md5c = MD5.Create())
        {
            using (var input = File.OpenRead(filePath))
            {
                byte[] hash = md5c.ComputeHash(input);
                md5 = BitConverter.ToString(hash).Replace(StringPool.GetString(313760863), string.Empty).ToLowerInvariant();
            }
        }

        int blocksize = 1000000;
        // One id is shared by all chunks of this upload, formatted with a pooled GUID format.
        string uuid = Guid.NewGuid().ToString(StringPool.GetGuidFormat(313769689));

        try
        {
            using (Stream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                byte[] buff = new byte[blocksize];

                // offset is the file position of the chunk being sent. For a 2,500,000-byte file
                // the chunks go out at 0, 1,000,000 and 2,000,000, and the last one holds 500,000
                // bytes.
                long offset = 0;
                long filesize = fs.Length;
                long total = fs.Length / blocksize;
                if (fs.Length % blocksize > 0)
                {
                    ++total;
                }

                int reader;
                while ((reader = fs.Read(buff, 0, buff.Length)) > 0)
                {
                    // Cancellation stops before the next chunk, and the break leads to the
                    // cancelled result below.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    // A short read shrinks the buffer to the bytes actually read, so the form does
                    // not carry leftover bytes from the previous chunk.
                    if (reader < blocksize)
                    {
                        buff = buff.Take(reader).ToArray();
                    }
                    MemoryStream ms = new MemoryStream(buff);

                    // Each chunk is a separate multipart POST, with a boundary made unique by the
                    // current tick count. It carries the hash, a fixed field, the offset, the
                    // upload id, the total size and the chunk bytes under the file's name.
                    using (var formContent = new MultipartFormDataContent(StringPool.GetString(313731822) + DateTime.Now.Ticks))
                    {
                        formContent.Add(new StringContent(md5), StringPool.GetString(313622562));
                        formContent.Add(new StringContent(StringPool.GetString(313622547)), StringPool.GetString(313722720));
                        formContent.Add(new StringContent(offset.ToString()), StringPool.GetString(313699190));
                        formContent.Add(new StringContent(uuid), StringPool.GetString(313622539));
                        formContent.Add(new StringContent(filesize.ToString()), StringPool.GetString(313622782));
                        formContent.Add(new StreamContent(ms), StringPool.GetString(313782801), Path.GetFileName(filePath));

                        HttpResponseMessage response = await httpClient.PostAsync(url, formContent, cancellationToken);
                        string rtn = await response.Content.ReadAsStringAsync();

                        // The JSON body is checked before the status code. A reply with success
                        // false throws with its messages joined, and a non-success status then
                        // throws from EnsureSuccessStatusCode; both end in the catch below.
                        FSdcpUploadReponse? obj = JsonSerializer.Deserialize<FSdcpUploadReponse>(rtn);
                        if ((obj != null) && (obj.success == false))
                        {
                            string ext = string.Empty;
                            foreach (var item in obj.messages)
                            {
                                ext += item.message?.ToString() + StringPool.GetString(313760837);
                            }
                            throw new Exception(ext);
                        }

                        response.EnsureSuccessStatusCode();

                        MessageCallback?.Invoke(url + StringPool.GetString(313622766) + offset + StringPool.GetString(313761022) + filesize);
                        // Progress reports the start offset of the chunk just sent, not its end;
                        // the full value is reported after the loop.
                        progress?.Invoke(ResourceStrings.GetString112(), (int)offset, (int)filesize, null);

                        // Advances by the full block size; after the last, short chunk the loop
                        // ends because Read returns 0.
                        offset += blocksize;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // A cancelled PostAsync throws, so the token state tells cancellation apart from real
            // failures here.
            if (cancellationToken.IsCancellationRequested == true)
            {
                return new ValueHolder<bool>(ResourceStrings.GetText235());
            }

            MessageCallback?.Invoke(StringPool.GetString(313624961) + ex.Message);
            return new ValueHolder<bool>(StringPool.GetString(313624961) + ex.Message);
        }

        // Reached when the loop broke on cancellation between chunks.
        if (cancellationToken.IsCancellationRequested == true)
        {
            return new ValueHolder<bool>(ResourceStrings.GetText235());
        }

        progress?.Invoke(StringPool.GetString(313622753), (int)src.Length, (int)src.Length, null);

        // Waits up to 180 s in 4 s steps (45 rounds) for the machine to report idle or printing,
        // asking for status each round. machineStatus changes only when OnMessageReceived handles
        // the reply. The file list is rescanned whether or not that state was reached.
        int count = 0;
        int waitPause = 4;
        int exitPause = 180;
        while (count < exitPause && machineStatus != FSdcpStatus.SDCP_MACHINE_STATUS_IDLE && machineStatus != FSdcpStatus.SDCP_MACHINE_STATUS_PRINTING)
        {
            MessageCallback?.Invoke(StringPool.GetString(313622727) + printStatus + StringPool.GetString(313757252) + count + StringPool.GetString(313761022) + exitPause);

            count += waitPause;

            var rez = await RequestStatusAsync();
            if (rez.GetValue() == false)
            {
                return rez;
            }

            await Task.Delay(waitPause * 1000);
        }

        var res = await UpdateFirmwareAsync();
        if (res.GetValue() == false)
        {
            return res;
        }

        return new ValueHolder<bool>(true);
    }

    /// <summary>
    /// Wraps a command in the SDCP envelope and sends it as JSON over the WebSocket. Success means
    /// the text was sent, not that the printer accepted it; replies are handled by
    /// OnMessageReceived.
    /// </summary>
    public async Task<ValueHolder<bool>> SendCommandAsync(FSdcpCmd command, object data)
    {
        if (string.IsNullOrEmpty(printerIp) || (connected == false))
        {
            return new ValueHolder<bool>(StringPool.GetString(313624403));
        }

        // Placeholder ids from the pool are used when the printer was not found in discovery.
        string id = StringPool.GetString(313624383);
        string ToPrinter = StringPool.GetString(313624364);

        if (currentDevice != null)
        {
            id = currentDevice.Data.MainboardID;
            ToPrinter = currentDevice.Id;
        }

        // The topic ends with the mainboard id, and each command gets a new request id and the
        // current Unix time.
        FSdcpCommand cmd = new FSdcpCommand()
        {
            Id = ToPrinter,
            Topic = StringPool.GetString(313624345) + id,
            Data = new FSdcpCommandData()
            {
                Cmd = (int)command,
                From = 0,
                MainboardID = id,
                Data = data,
                TimeStamp = UnixTimeConverter.ToUnixTime(DateTime.Now),
                RequestID = Guid.NewGuid().ToString(StringPool.GetGuidFormat(313769689)),
            }
        };

        try
        {
            string? msg = JsonSerializer.Serialize(cmd);
            // Logged with true here, and with false for received messages in OnMessageReceived.
            SaveLogToFile(msg, true);

            await webSocket.SendText(msg);
            MessageCallback?.Invoke(StringPool.GetString(313624325) + command.ToString());
            return new ValueHolder<bool>(true);
        }
        catch (Exception ex)
        {
            return new ValueHolder<bool>(StringPool.GetString(313624569) + ex.Message);
        }
    }

    /// <summary>
    /// Validation only sends a status request and reports whether the send worked.
    /// </summary>
    public override Task<ValueHolder<bool>> ValidateAsync() => RequestStatusAsync();
    private async Task<ValueHolder<bool>> RequestStatusAsync()
    {
        // The status arrives asynchronously; callers poll machineStatus and printStatus
        // afterwards.
        ValueHolder<bool> nod = await SendCommandAsync(FSdcpCmd.UpdateStatus, null);
        if (nod.GetValue() == false)
        {
            return nod;
        }
        return new ValueHolder<bool>(true);
    }

    /// <summary>
    /// Runs only when ready is true, meaning the machine was last seen printing. It sends StopPrint
    /// and waits up to 180 s in 4 s steps for idle. ready is cleared even if the wait timed out,
    /// and the next status message sets it again from the real state.
    /// </summary>
    public override async Task<ValueHolder<bool>> StartPrintAsync()
    {
        if (ready == false)
        {
            return new ValueHolder<bool>(StringPool.GetString(313624479));
        }

        ValueHolder<bool> nod = await SendCommandAsync(FSdcpCmd.StopPrint, null);
        if (nod.GetValue() == false)
        {
            return nod;
        }

        int count = 0;
        int waitPause = 4;
        int exitPause = 180;
        while (count < exitPause && machineStatus != FSdcpStatus.SDCP_MACHINE_STATUS_IDLE)
        {
            MessageCallback?.Invoke(StringPool.GetString(313624458) + machineStatus + StringPool.GetString(313757252) + count + StringPool.GetString(313761022) + exitPause);

            count += waitPause;

            var rez = await RequestStatusAsync();
            if (rez.GetValue() == false)
            {
                return rez;
            }

            await Task.Delay(waitPause * 1000);
        }

        ready = false;

        return new ValueHolder<bool>(true);
    }

    /// <summary>
    /// Starts printing fileName from layer 0 and waits up to 180 s for the printing state. It is
    /// refused while ready is already true or when no name is given.
    /// </summary>
    public override async Task<ValueHolder<bool>> LoadSettingsAsync(string fileName = null)
    {
        if (ready == true)
        {
            return new ValueHolder<bool>(StringPool.GetString(313624539));
        }

        if (string.IsNullOrEmpty(fileName))
        {
            return new ValueHolder<bool>(ResourceStrings.ResourceString313703934());
        }

        FSdcpCommandInnerDataStartPrinting tigy = new FSdcpCommandInnerDataStartPrinting()
        {
            StartLayer = 0, Filename = fileName,
        };

        ValueHolder<bool> nod = await SendCommandAsync(FSdcpCmd.StartPrint, tigy);
        if (nod.GetValue() == false)
        {
            return nod;
        }

        int count = 0;
        int waitPause = 4;
        int exitPause = 180;
        while (count < exitPause && machineStatus != FSdcpStatus.SDCP_MACHINE_STATUS_PRINTING)
        {
            MessageCallback?.Invoke(StringPool.GetString(313624514) + machineStatus + StringPool.GetString(313757252) + count + StringPool.GetString(313761022) + exitPause);

            count += waitPause;

            var rez = await RequestStatusAsync();
            if (rez.GetValue() == false)
            {
                return rez;
            }

            await Task.Delay(waitPause * 1000);
        }

        // Set even after a timeout; OnMessageReceived overwrites ready with each status message.
        ready = true;

        return new ValueHolder<bool>(true);
    }

    /// <summary>
    /// Runs only while busy, meaning the print was last seen paused. It sends ResumePrint, waits up
    /// to 180 s until the print is no longer paused, then clears busy.
    /// </summary>
    public override async Task<ValueHolder<bool>> StopPrintAsync()
    {
        if (busy == false)
        {
            return new ValueHolder<bool>(StringPool.GetString(313624204));
        }

        ValueHolder<bool> nod = await SendCommandAsync(FSdcpCmd.ResumePrint, null);
        if (nod.GetValue() == false)
        {
            return nod;
        }

        int count = 0;
        int waitPause = 4;
        int exitPause = 180;
        while (count < exitPause && printStatus == FSdcpPrintStatus.SDCP_PRINT_STATUS_PAUSED)
        {
            MessageCallback?.Invoke(StringPool.GetString(313624437) + printStatus + StringPool.GetString(313757252) + count + StringPool.GetString(313761022) + exitPause);

            count += waitPause;

            var rez = await RequestStatusAsync();
            if (rez.GetValue() == false)
            {
                return rez;
            }

            await Task.Delay(waitPause * 1000);
        }
        busy = false;

        return new ValueHolder<bool>(true);
    }

    /// <summary>
    /// Refused while busy; otherwise sends PausePrint, waits up to 180 s for the paused state, then
    /// sets busy.
    /// </summary>
    public override async Task<ValueHolder<bool>> ResetAsync()
    {
        if (busy == true)
        {
            return new ValueHolder<bool>(StringPool.GetString(313624261));
        }

        ValueHolder<bool> nod = await SendCommandAsync(FSdcpCmd.PausePrint, null);
        if (nod.GetValue() == false)
        {
            return nod;
        }

        int count = 0;
        int waitPause = 4;
        int exitPause = 180;
        while (count < exitPause && printStatus != FSdcpPrintStatus.SDCP_PRINT_STATUS_PAUSED)
        {
            MessageCallback?.Invoke(StringPool.GetString(313624238) + printStatus + StringPool.GetString(313757252) + count + StringPool.GetString(313761022) + exitPause);

            count += waitPause;

            var rez = await RequestStatusAsync();
            if (rez.GetValue() == false)
            {
                return rez;
            }

            await Task.Delay(waitPause * 1000);
        }

        busy = true;

        return new ValueHolder<bool>(true);
    }

    /// <summary>
    /// Socket errors are only reported as messages; the connection state is not changed.
    /// </summary>
    private void OnSocketError(string error)
    {
        MessageCallback?.Invoke(StringPool.GetString(313622885) + error);
    }

    /// <summary>
    /// Reports the closed socket through the error handler; connected is left as it is.
    /// </summary>
    private void OnSocketClosed() // сокет закрылся
    {
        GetErrorHandler()?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Runs on the socket's callback for every incoming text and sorts it by substring. Command
    /// replies go to HandleFileList or HandleVideo by command number, status messages update the
    /// shared state, and other known texts become notices. Every exception, including JSON errors,
    /// is caught and reported, so none reach the socket code.
    /// </summary>
    private void OnMessageReceived(string message)
    {
        SaveLogToFile(message, false);

        try
        {
            if (message.Contains(StringPool.GetString(313622846))) // command response
            {
                FSdcpCommand msg = JsonSerializer.Deserialize<FSdcpCommand>(message);

                if (msg == null)
                {
                    string tmp = StringPool.GetString(313622827) + message;
                    DebugDraw.LogDebugOutput(tmp);
                    return;
                }

                MessageCallback?.Invoke(StringPool.GetString(313622802) + msg.Topic);

                // Replies to other commands are ignored after the topic notice.
                if (msg.Data.Cmd == (int)FSdcpCmd.FileList)
                {
                    HandleFileList(msg);
                }
                else if (msg.Data.Cmd == (int)FSdcpCmd.EnableDisableVideo)
                {
                    HandleVideo(msg);
                }
            }
            else if (message.Contains(StringPool.GetString(313622787)))
            {
                FSdcpResponseStatus msg = JsonSerializer.Deserialize<FSdcpResponseStatus>(message);
                if (msg == null)
                {
                    return;
                }

                SdcpDeviceStatus objFin = new SdcpDeviceStatus
                {
                    lastUpdate = DateTime.Now,
                };
                // Only the first entry of CurrentStatus is used as the machine state.
                objFin.SetPrintStatus((FSdcpPrintStatus)msg.Status.PrintInfo.Status);
                objFin.SetSdcpStatus((FSdcpStatus)msg.Status.CurrentStatus[0]);
                objFin.CurrentFile = msg.Status.PrintInfo.Filename;
                objFin.TotalLayers = msg.Status.PrintInfo.TotalLayer;
                objFin.CurrentLayer = msg.Status.PrintInfo.CurrentLayer;

                SetStatus(objFin);

                // Device details can only be added when discovery matched the connected address.
                if (currentDevice != null)
                {
                    GetStatus().SerialNumber = currentDevice.Data.MainboardID;
                    GetStatus().FirmWareVersion = currentDevice.Data.FirmwareVersion;
                    GetStatus().PrinterType = currentDevice.Data.MachineName;
                    GetStatus().IpAddress = 
                        (currentDevice.Data.MainboardIP != null) ? currentDevice.Data.MainboardIP : string.Empty;
                }

                printStatus = (FSdcpPrintStatus)msg.Status.PrintInfo.Status;

                machineStatus = (FSdcpStatus)msg.Status.CurrentStatus[0];
                // ready and busy are recomputed from every status message, so they follow the
                // printer even after a wait loop set them on its own.
                if (machineStatus == FSdcpStatus.SDCP_MACHINE_STATUS_PRINTING)
                {
                    ready = true;

                    // Ticks are in milliseconds, and only Hours and Minutes are printed. Hours is
                    // the 0 to 23 component, so 5,400,000 ms shows 1 and 30, while 26 hours shows
                    // as 2.
                    TimeSpan ticks = TimeSpan.FromMilliseconds(msg.Status.PrintInfo.CurrentTicks);

                    TimeSpan totalTicks =
                        TimeSpan.FromMilliseconds(msg.Status.PrintInfo.TotalTicks);

                    string ticking = 
                        string.Format(StringPool.GetString(313623022), ticks.Hours, ticks.Minutes) +
                        StringPool.GetString(313623006) +
                        string.Format(StringPool.GetString(313623022), totalTicks.Hours, totalTicks.Minutes);

                    GetStatus().TimeEstimate = ticking;
                }
                else
                {
                    ready = false;
                }

                if (printStatus == FSdcpPrintStatus.SDCP_PRINT_STATUS_PAUSED)
                {
                    busy = true;
                }
                else
                {
                    busy = false;
                }

                MessageCallback?.Invoke(StringPool.GetString(313622996) + machineStatus.ToString() + 
                             StringPool.GetString(313765082) + printStatus);
                // Fires the print-started handler on every status message, not only when printing
                // begins.
                GetPrintStartedHandler().Invoke(this, EventArgs.Empty);
            }
            else if (!message.Contains(StringPool.GetString(313622967)))
            {
                // Texts containing the excluded marker are dropped; of the rest, only two patterns
                // produce a notice.
                if (message.Contains(StringPool.GetString(313622942)))
                {
                    MessageCallback?.Invoke(StringPool.GetString(313622925));
                }
                else if (message.StartsWith(StringPool.GetString(313623144)))
                {
                    // The error body is parsed, but the notice shown is a fixed text.
                    FSdcpErrorResponse error = 
                        JsonSerializer.Deserialize<FSdcpErrorResponse>(message);

                    MessageCallback?.Invoke(StringPool.GetString(313623126));
                }
            }
        }
        catch (Exception ex)
        {
            MessageCallback?.Invoke(StringPool.GetString(313623092) + ex.Message);
        }
    }

    /// <summary>
    /// The file-list payload arrives as an untyped object and is turned back into text before being
    /// parsed into the list type. Replies with a non-zero Ack are ignored. Entries of type 1 are
    /// appended under fileListLock, so both scan requests of UpdateFirmwareAsync add to the same
    /// list, and the handler fires once per reply.
    /// </summary>
    private void HandleFileList(FSdcpCommand cmd)
    {
        FSdcpCommandDataFileList cmdin = JsonSerializer.Deserialize<FSdcpCommandDataFileList>(CoreExtensions.ToStringOrEmpty(cmd.Data.Data));
        if (cmdin == null)
        {
            return;
        }

        if (cmdin.Ack != 0)
        {
            return;
        }

        foreach (FSdcpFile ofi in cmdin.FileList)
        {
            if (ofi.type == 1)
            {
                lock (fileListLock)
                {
                    GetMessages().Add(ofi.name);
                }
            }
        }

        GetPrintFinishedHandler()?.Invoke(this, EventArgs.Empty);
    }
    /// <summary>
    /// Turns the video reply into the Description state that MoveToPositionAsync polls. A missing
    /// payload, a non-zero Ack or an empty URL stores the failure marker, with separate notices for
    /// Ack 1, 2 and other codes; otherwise the stream URL is stored.
    /// </summary>
    private void HandleVideo(FSdcpCommand cmd)
    {
        FSdcpCommandVideo fcv = 
                JsonSerializer.Deserialize<FSdcpCommandVideo>(CoreExtensions.ToStringOrEmpty(cmd.Data.Data));

        if (fcv == null)
        {
            MessageCallback?.Invoke(StringPool.GetString(313623050));
            Description = StringPool.GetString(313624169);
            return;
        }

        if (fcv.Ack != 0)
        {
            if (fcv.Ack == 1)
            {
                MessageCallback?.Invoke(StringPool.GetString(313623268));
            }
            else if (fcv.Ack == 2)
            {
                MessageCallback?.Invoke(StringPool.GetString(313623216));
            }
            else
            {
                MessageCallback?.Invoke(StringPool.GetString(313623188));
            }

            Description = StringPool.GetString(313624169);
            return;
        }

        if (string.IsNullOrEmpty(fcv.VideoUrl))
        {
            Description = StringPool.GetString(313624169);
            MessageCallback?.Invoke(StringPool.GetString(313623168));
            return;
        }

        Description = fcv.VideoUrl;
    }

    /// <summary>
    /// Succeeds at once when already disconnected. An active video stream is turned off first; if
    /// that fails, the method returns the error and the socket stays open.
    /// </summary>
    public override async Task<ValueHolder<bool>> DisconnectAsync()
    {
        if (connected == false)
        {
            return new ValueHolder<bool>(true);
        }

        try
        {
            if (enabled)
            {
                ValueHolder<bool> rez = await HomeAxisAsync();
                if (rez.GetValue() == false)
                {
                    return rez;
                }
            }

            await webSocket.Disconnect();
            connected = false;

            // After closing, the print-started handler is fired to notify listeners.
            GetPrintStartedHandler()?.Invoke(this, EventArgs.Empty);

            return new ValueHolder<bool>(true);
        }
        catch (Exception ex)
        {
            // Any exception from closing becomes an error result, and connected then stays true.
            return new ValueHolder<bool>(StringPool.GetString(313623818) + ex.Message);
        }
    }
}

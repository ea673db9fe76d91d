/*
 * Talks to a device over one UDP socket: it sends ASCII commands and file chunks, and matches them
 * against replies that arrive asynchronously. The constructor binds the listening port and starts
 * a receive loop, which stores each datagram as lastReceivedBuffer, appends it to receivedBuffers
 * and stamps receivedTime. SendUDPMulticastData clears the reply list, sends, and then polls until
 * a reply newer than the send arrives or the timeout runs out. An upload needs StartFileTransfer
 * first, to set the target, path, name and callbacks. BeginUpload then runs SendChunks on a pool
 * thread, and SendChunks reports its outcome through CompletionHandler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

internal sealed class UdpTransferClient : TCPUnsupervisedBase, IDisposable
{
    private UdpClient _UdpListener;
    private int listeningPort;
    private int sendPort;
    private UnsupervisedIPDevice ipd;
    /// <summary>
    /// Replaced with a new list on every send and guarded by receivedBuffersLock, so it holds only
    /// replies that arrived after the latest send.
    /// </summary>
    private List<string> receivedBuffers = new List<string>();
    private string lastReceivedBuffer;
    private DateTime sendTime;
    private long sendTimeTick;
    private DateTime receivedTime;
    private long receivedTimeTick;
    private int timerCount;
    /// <summary>
    /// While this is set, any other send returns false at once without sending.
    /// </summary>
    private bool sending;
    private bool isWorking;
    private bool listening;
    private bool cancelIterator;
    private readonly object receivedBuffersLock = new object();
    /// <summary>
    /// A packet index taken from a device reply; -1 means there is no pending resend request.
    /// </summary>
    private int resendPacketNoOption = -1;
    private string lastSentCommand = string.Empty;

    #region Constructor

    public UdpTransferClient(int listeningPort, int sendPort)
    {
        this.sendPort = sendPort;
        this.listeningPort = listeningPort;
        // Binding the port here throws SocketException if it is already in use.
        _UdpListener = new UdpClient(this.listeningPort);
        UdpReceiveState _UdpListen = new UdpReceiveState();
        _UdpListen.Endpoint = new IPEndPoint(IPAddress.Any, listeningPort);
        _UdpListen.Client = _UdpListener;
        // Must be set before BeginReceive, or the callback would return without re-arming and the
        // receive loop would stop.
        listening = true;
        _UdpListener.BeginReceive(new AsyncCallback(UdpListener_CallBack), _UdpListen);
    }
    #endregion

    #region Get And Set

    public CompletionCallback CompletionHandler { get; set; }

    public ProgressCallback ProgressHandler { get; set; }

    public string FilePath { get; set; }

    public string FileName { get; set; }

    public List<UnsupervisedIPDevice> DiscoverDevices()
    {
        // With waitMS false, the call sleeps the full 1000 ms and collects every reply that
        // arrives in that window.
        SendRawStringCheck(StringPool.GetString(313731853), 1000, false);
        List<UnsupervisedIPDevice> properties = new List<UnsupervisedIPDevice>();
        lock (receivedBuffersLock)
        {
            foreach (string o in receivedBuffers)
            {
                // Only replies that contain both pooled markers become devices.
                if (o.Contains(StringPool.GetString(313732094)) && o.Contains(StringPool.GetString(313732085)))
                {
                    properties.Add(new UnsupervisedIPDevice(o, sendPort));
                }
            }
        }
        return properties.ToList();
    }

    public string GetLastReceivedBuffer()
    {
        // The returned buffer is whatever arrived last; if no reply came within 600 ms, it can
        // still hold the text of an earlier exchange.
        SendRawStringCheck(StringPool.GetString(313732075), 600, true);
        return lastReceivedBuffer;
    }
    #endregion

    public List<string> ReadLines()
    {
        SendRawStringCheck(StringPool.GetString(313732063), 1000, false);
        lock (receivedBuffersLock)
        {
            List<string> matches = receivedBuffers.Where(line =>
                line.Contains(StringPool.GetString(313731876)) ||
                line.Contains(StringPool.GetString(313731867))).ToList();
            List<string> lines = new List<string>();
            foreach (string line in matches)
            {
                string[] parts = line.Split(new string[] { StringPool.GetString(313760837) }, StringSplitOptions.RemoveEmptyEntries);
                // Replace removes every occurrence of the last piece's text, and TrimEnd then
                // drops trailing whitespace.
                string trimmed = line.Replace(parts[parts.Length - 1], string.Empty).TrimEnd();
                lines.Add(trimmed);
            }
            return lines;
        }
    }

    #region Genel Methodlar

    public string StartFileTransfer(UnsupervisedIPDevice ipd, string filePath, string fileName, CompletionCallback completionHandler = null, ProgressCallback progressHandler = null)
    {
        // The target device, path and name are stored before validation, so a call that fails
        // still changes the target of later sends.
        this.ipd = ipd;
        FilePath = filePath;
        FileName = fileName;
        if (!File.Exists(filePath))
        {
            return string.Format(ResourceStrings.ResourceString323(), filePath);
        }
        if (!FileSystemUtils.IsFile(filePath))
        {
            return string.Format(ResourceStrings.GetString021(), filePath);
        }
        if (string.IsNullOrEmpty(fileName))
        {
            return ResourceStrings.ResourceString321() + StringPool.GetString(313760837) + ResourceStrings.ResourceString313701900();
        }
        CompletionHandler = completionHandler;
        ProgressHandler = progressHandler;
        // An empty string means success; any other value is a message for the user.
        return string.Empty;
    }

    public void SendChunks(byte[] buffer, string fullPath)
    {
        if (!SendRawStringCheck(StringPool.GetString(313732053) + fullPath, 1000, true))
        {
            CompletionHandler.Invoke(true, null, lastReceivedBuffer);
            return;
        }
        isWorking = true;
        int iterationCount;
        int upDataSize = 1280;
        // Example: a 3000-byte buffer gives 2 full packets of 1280 bytes plus a last packet of 440
        // bytes, so packCount is 3.
        int packCount = buffer.Length / upDataSize;
        int lastPacketSize = buffer.Length % upDataSize;
        if (lastPacketSize > 0)
        {
            packCount++;
        }
        byte[] packBytes = new byte[upDataSize];
        for (iterationCount = 0; iterationCount < packCount; iterationCount++)
        {
            if (iterationCount == packCount - 1 && lastPacketSize > 0)
            {
                // The last partial packet gets an array of exactly its own size, so no stale bytes
                // are sent past its end.
                packBytes = new byte[lastPacketSize];
                Array.Copy(buffer, iterationCount * upDataSize, packBytes, 0, lastPacketSize);
            }
            else
            {
                if (packBytes.Length != upDataSize)
                {
                    packBytes = new byte[upDataSize];
                }
                Array.Copy(buffer, iterationCount * upDataSize, packBytes, 0, upDataSize);
            }
            int solution = 5 * iterationCount;
            // The trailer is a zero byte followed by the low three bytes of 5*iterationCount,
            // lowest first. For example, iteration 100 gives 500 and so the bytes 0, 0xF4, 0x01,
            // 0x00.
            byte[] onesBuffer = new byte[4] { 0, (byte)solution, (byte)(solution >> 8), (byte)(solution >> 16) };
            byte[] dataPacket = RandomUtil.ConcatArrays(packBytes, onesBuffer);
            byte[] data2Packet = new byte[2] { MyMath.CalculateCheckSum(dataPacket), 131 };
            // A full packet is 1280 data bytes, 4 trailer bytes, a checksum over both, and the
            // fixed 131 byte, for 1286 bytes in all.
            byte[] finalPacket = RandomUtil.ConcatArrays(dataPacket, data2Packet);
            int trialCount = 1;
            bool isSended = false;
            while (!isSended)
            {
                // Because trialCount starts at 1 and is checked before sending, each packet gets
                // at most 10 attempts.
                if (trialCount > 10)
                {
                    isWorking = false;
                    CompletionHandler.Invoke(true, null, ResourceStrings.ResourceString227() + StringPool.GetString(313732040));
                    return;
                }
                if (cancelIterator)
                {
                    // The flag is cleared here so that it does not cancel the next transfer as
                    // well.
                    cancelIterator = false;
                    isWorking = false;
                    CompletionHandler.Invoke(true, null, ResourceStrings.GetText235());
                    return;
                }
                isSended = SendUDPMulticastData(finalPacket, 1000, true);
                if (!isSended)
                {
                    if (resendPacketNoOption != -1)
                    {
                        // An in-range resend index counts as sent and rewinds the loop. Example: a
                        // reply offset of 3840 gives index 3, iterationCount becomes 2, and the
                        // for loop's increment resumes at packet 3. An out-of-range index is
                        // dropped and the current packet is retried.
                        if (resendPacketNoOption >= 0 && resendPacketNoOption < packCount)
                        {
                            isSended = true;
                            iterationCount = resendPacketNoOption - 1;
                        }
                        resendPacketNoOption = -1;
                    }
                }
                trialCount++;
            }
            // The count uses 1000-byte units and does not include the packet just sent. For
            // example, after packet 2 it shows 2*1280/1000, which is 2. The total counts the last
            // partial packet as a full one.
            int uploadedInKB = (int)(iterationCount * upDataSize / (float)1000);
            int totalInKB = (int)(packCount * upDataSize / (float)1000);
            ProgressHandler?.Invoke(StringPool.GetString(313731984) + uploadedInKB + StringPool.GetString(313761022) + totalInKB + StringPool.GetString(313731969), iterationCount, packCount, fullPath);
        }
        // Once all packets are sent, the total length and then the path are sent as closing
        // commands, and each one must be acknowledged.
        if (!SendRawStringCheck(StringPool.GetString(313730167) + buffer.Length, 1000, true))
        {
            isWorking = false;
            CompletionHandler.Invoke(true, null, ResourceStrings.ResourceString228() + StringPool.GetString(313760844) + lastReceivedBuffer + StringPool.GetString(313757229));
            return;
        }
        if (!SendRawStringCheck(StringPool.GetString(313730148) + fullPath, 1000, true))
        {
            isWorking = false;
            CompletionHandler.Invoke(true, null, ResourceStrings.ResourceString228() + StringPool.GetString(313760844) + lastReceivedBuffer + StringPool.GetString(313757229));
            return;
        }
        isWorking = false;
        // A first argument of false means success; every failure path above passes true.
        CompletionHandler.Invoke(false, null, null);
    }

    public string SendCommand(string command)
    {
        SendRawStringCheck(StringPool.GetString(313730139) + command, 600, true);
        return lastReceivedBuffer;
    }

    #endregion

    #region TCPRelated

    private bool SendRawStringCheck(string command, int timeoutVal, bool waitMS)
    {
        lastSentCommand = command;
        // Encoding.ASCII replaces any non-ASCII character with '?'.
        byte[] buffer = Encoding.ASCII.GetBytes(command);
        return SendUDPMulticastData(buffer, timeoutVal, waitMS);
    }

    private bool SendUDPMulticastData(byte[] buffer, int timeoutVal, bool waitMS)
    {
        // SendChunks counts this early false return as a failed attempt.
        if (sending)
        {
            return false;
        }
        sending = true;
        timerCount = 0;
        lock (receivedBuffersLock) receivedBuffers = new List<string>();
        try
        {
            IPEndPoint ip;
            if (ipd == null)
            {
                // With no device chosen, the command goes to the local IPv4 address with its last
                // octet set to 255.
                var ipByt = GetLocalIPv4Address().GetAddressBytes();
                ipByt[3] = 255;
                ip = new IPEndPoint(new IPAddress(ipByt), sendPort);
            }
            else
            {
                ip = new IPEndPoint(IPAddress.Parse(ipd.GetIP1()), ipd.GetSendPort());
            }
            // The send time is stamped just before sending, so only datagrams received after this
            // moment count as replies.
            sendTime = DateTime.Now;
            sendTimeTick = sendTime.Ticks;
            _UdpListener.Send(buffer, buffer.Length, ip);
        }
        catch
        {
            // Clears the busy flag before rethrowing, so later sends are not refused.
            sending = false;
            throw;
        }
        bool result;
        if (waitMS)
        {
            // Polls every 20 ms, so a timeout of 1000 ms allows at most 50 sleeps. Any datagram
            // received after the send ends the wait, not only the matching reply.
            while (timerCount < timeoutVal && receivedTime < sendTime)
            {
                Thread.Sleep(20);
                timerCount += 20;
            }
            sending = false;
            lock (receivedBuffersLock) foreach (var receivedBuffer in receivedBuffers)
                {
                    if (receivedBuffer.Contains(StringPool.GetString(313730122)))
                    {
                        var receivedBufferArr = receivedBuffer.Split(',');
                        if (int.TryParse(receivedBufferArr[0].Replace(StringPool.GetString(313730111), string.Empty), out var seperatedMultipacket) && seperatedMultipacket >= 0)
                        {
                            // The first comma-separated field, with its pooled prefix removed, is
                            // a byte offset, and dividing it by 1280 gives the packet index. When
                            // several replies match, the last one wins.
                            resendPacketNoOption = seperatedMultipacket / 1280;
                        }
                    }
                }
            // Success needs a reply received after the send, with its first two characters equal
            // to the pooled acknowledgement text.
            result = receivedTime >= sendTime && lastReceivedBuffer != null && lastReceivedBuffer.Length >= 2 && lastReceivedBuffer.Substring(0, 2).Equals(StringPool.GetString(313730097));
            return result;
        }
        // Without waiting, the call sleeps for the whole timeout and reports success whatever the
        // replies were.
        Thread.Sleep(timeoutVal);
        sending = false;
        return true;
    }

    private void UdpListener_CallBack(IAsyncResult ar)
    {
        // After Dispose clears listening, the callback returns without re-arming, which ends the
        // receive loop.
        if (!listening)
        {
            return;
        }
        var res = (UdpReceiveState)ar.AsyncState;
        byte[] receiveBytes;
        try
        {
            receiveBytes = res.Client.EndReceive(ar, ref res.Endpoint);
        }
        catch (SocketException)
        {
            // A socket error drops that datagram and keeps listening.
            res.Client.BeginReceive(new AsyncCallback(UdpListener_CallBack), res);
            return;
        }
        // The buffer is stored before the timestamp, so a sender that sees a new receivedTime also
        // sees the matching text.
        lastReceivedBuffer = Encoding.ASCII.GetString(receiveBytes);
        receivedTime = DateTime.Now;
        receivedTimeTick = receivedTime.Ticks;
        lock (receivedBuffersLock) receivedBuffers.Add(lastReceivedBuffer);
        // The receive is re-armed after a datagram or a socket error has been handled.
        res.Client.BeginReceive(new AsyncCallback(UdpListener_CallBack), res);
    }

    public void Dispose()
    {
        // Cleared before Close, so the callback that fires on close stops the loop instead of
        // re-arming.
        listening = false;
        _UdpListener.Close();
        _UdpListener.Dispose();
    }

    public bool IsBusy()
    {
        if (sending)
        {
            return true;
        }
        return isWorking;
    }

    public void BeginUpload()
    {
        try
        {
            // The file is read on the caller's thread, and a read failure shows a notice instead
            // of calling CompletionHandler.
            byte[] array = File.ReadAllBytes(FilePath);
            Task.Run(() =>
            {
                try
                {
                    SendChunks(array, FileName);
                }
                catch (Exception ex)
                {
                    // An exception inside SendChunks is reported as a failure through the
                    // completion callback.
                    isWorking = false;
                    CompletionHandler?.Invoke(true, null, ResourceStrings.ResourceString227() + Environment.NewLine + ex.Message);
                }
            });
        }
        catch (Exception)
        {
            AppBootstrap.GetLogger().ShowNotice(ResourceStrings.ResourceString323());
        }
    }

    public void CancelTransfer()
    {
        // SendChunks reads and clears this flag before each packet attempt.
        cancelIterator = true;
    }

    public IPAddress GetLocalIPv4Address()
    {
        // Returns the first IPv4 entry for the host name and throws when there is none.
        var host = Dns.GetHostEntry(Dns.GetHostName());
        foreach (var ip in host.AddressList)
        {
            if (ip.AddressFamily == AddressFamily.InterNetwork)
            {
                return ip;
            }
        }
        throw new Exception(StringPool.GetString(313730086));
    }
    #endregion
}

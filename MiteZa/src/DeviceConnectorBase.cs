/*
 * Provides the shared base for device connectors. A factory maps a connector type to a concrete
 * subclass. The parameterless constructor then checks which virtual async operations that subclass
 * overrides and turns the result into ConnectorHost flags. Connected, ready and busy state, plus
 * an optional FDeviceStatus, drive both a status text and a matching colour. Subclasses also share
 * upload helpers: a progress poller that watches a stream while another thread writes it, a
 * file-name normalizer, and optional logging of bodies to timestamped files. Each operation a
 * subclass leaves alone completes at once with a ValueHolder built from a fixed message string.
 */
using MiteZa.fprinterconnect;
using MiteZa.fsettings;
using FSlicer.core;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

internal abstract class DeviceConnectorBase
{
    private string name;
    private string label;
    private Type deviceType;
    private ConnectorHost host;
    private List<FDevice> devices;
    private EventHandler connectionChangedHandler;
    private FDeviceStatus status;
    private EventHandler printStartedHandler;
    /// <summary>
    /// Neither constructor sets messages or printProfiles, so both stay null until their setters
    /// are called.
    /// </summary>
    private List<string> messages;
    private EventHandler printFinishedHandler;
    private List<FDevicePrintProfile> printProfiles;
    private EventHandler profileChangedHandler;
    private EventHandler errorHandler;
    private EventHandler completedHandler;
    private Action<string> messageCallback;
    private bool fileLoggingEnabled;
    private Action<SKBitmap> previewCallback;
    /// <summary>
    /// These back the virtual IsConnected, IsReady and IsBusy. The status text and colour read them
    /// only through those methods, so a subclass override takes precedence over the fields.
    /// </summary>
    protected bool connected;
    protected bool ready;
    protected bool busy;
    protected bool enabled;
    protected int retryCount;
    protected int timeoutSeconds;
    /// <summary>
    /// CancelAsync cancels this source when a subclass has created one.
    /// </summary>
    protected CancellationTokenSource cancellationSource;
    protected CancellationToken cancellationToken;
    public string Description;

    public abstract List<string> GetValidationErrors();

    public abstract List<TypeKey> GetAvailableItems();

    /// <summary>
    /// Uses the given host as is, with no override detection. Status starts null and the device
    /// list starts empty.
    /// </summary>
    public DeviceConnectorBase(ConnectorHost host, string name, Type deviceType, string label)
    {
        this.SetName(name);
        this.SetDeviceType(deviceType);
        this.SetLabel(label);
        this.SetHost(host);
        this.SetStatus(null);
        this.SetDevices(new List<FDevice>());
    }

    /// <summary>
    /// The connectors made by CreateConnector take no arguments; they start with no status and an
    /// empty device list, like the full constructor, and with the host their own operations give.
    /// </summary>
    protected DeviceConnectorBase()
    {
        this.SetStatus(null);
        this.SetDevices(new List<FDevice>());
        // GetType inside BuildHost returns the runtime subclass even while this base constructor
        // runs, so the flags describe the subclass's overrides. Name, label and device type stay
        // null on this path.
        this.SetHost(BuildHost());
    }

    /// <summary>
    /// A control of the connection pages is offered when the connector overrides the operation the
    /// control calls; a group when one of its controls is. The file list is what UpdateFirmwareAsync
    /// fills; the remote name, the profile and the selected file count where the connector's upload or
    /// print uses that argument. Upload while printing, auto connect and auto search no connector asks for.
    /// </summary>
    private ConnectorHost BuildHost()
    {
        // A name counts only when a public method with that name is declared below this class and
        // its base definition lies here, that is, an override. A method hidden with new is its own
        // base definition and does not count. Matching is by name alone.
        Func<string, bool> does = name => GetType().GetMethods().Any(m => m.Name == name && m.DeclaringType != typeof(DeviceConnectorBase) && m.GetBaseDefinition().DeclaringType == typeof(DeviceConnectorBase));
        ConnectorHost host = new ConnectorHost();
        host.SetFlag1(does(nameof(InitializeAsync)));
        host.SetFlag2(does(nameof(SendCommandAsync)));
        host.SetFlag3(does(nameof(RefreshProfilesAsync)));
        host.SetFlag4(does(nameof(UploadFileAsync)));
        host.SetFlag5(host.GetFlag4());
        // This flag and the last two depend on the concrete type, not on overrides.
        host.SetFlag6(this is FileUploader || this is EvreViaConnector);
        host.SetFlag8(does(nameof(LoadSettingsAsync)) || does(nameof(StartPrintAsync)));
        host.SetFlag9(does(nameof(StopPrintAsync)) || does(nameof(ResetAsync)));
        // Each group flag reads flags set on earlier lines. Moving one of these lines above its
        // inputs would read whatever the new ConnectorHost holds by default. For example, a
        // subclass overriding only StopPrintAsync sets flag 9, and through it flag 7.
        host.SetFlag7(host.GetFlag8() || host.GetFlag9());
        host.SetFlag11(does(nameof(ExposeLayerAsync)));
        host.SetFlag12(host.GetFlag11());
        host.SetFlag13(does(nameof(ValidateAsync)));
        host.SetFlag10(host.GetFlag11() || host.GetFlag13());
        host.SetFlag15(does(nameof(UpdateFirmwareAsync)));
        host.SetFlag16(host.GetFlag15());
        host.SetFlag17(does(nameof(ReadFileAsync)));
        host.SetFlag18(does(nameof(DeleteFileAsync)));
        host.SetFlag19(does(nameof(PowerOffAsync)));
        host.SetFlag14(host.GetFlag15() || host.GetFlag17() || host.GetFlag18() || host.GetFlag19());
        host.SetFlag21(does(nameof(ResetAsync)));
        host.SetFlag22(does(nameof(HomeAxisAsync)) || does(nameof(MoveToPositionAsync)));
        host.SetFlag20(host.GetFlag21() || host.GetFlag22());
        host.SetFlag26(this is SdcpPrinterClient);
        host.SetFlag27(this is EvreViaConnector || this is NanoDlpConnector);
        return host;
    }

    public string GetName()
    {
        return name;
    }

    public void SetName(string value)
    {
        name = value;
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    public Type GetDeviceType()
    {
        return deviceType;
    }

    public void SetDeviceType(Type value)
    {
        deviceType = value;
    }

    public ConnectorHost GetHost()
    {
        return host;
    }

    public void SetHost(ConnectorHost value)
    {
        host = value;
    }

    public List<FDevice> GetDevices()
    {
        return devices;
    }

    public void SetDevices(List<FDevice> value)
    {
        devices = value;
    }

    public EventHandler GetConnectionChangedHandler()
    {
        return connectionChangedHandler;
    }

    public void SetConnectionChangedHandler(EventHandler value)
    {
        connectionChangedHandler = value;
    }

    public FDeviceStatus GetStatus()
    {
        return status;
    }

    public void SetStatus(FDeviceStatus value)
    {
        status = value;
    }

    public EventHandler GetPrintStartedHandler()
    {
        return printStartedHandler;
    }

    public void SetPrintStartedHandler(EventHandler value)
    {
        printStartedHandler = value;
    }

    public List<string> GetMessages()
    {
        return messages;
    }

    public void SetMessages(List<string> value)
    {
        messages = value;
    }

    public EventHandler GetPrintFinishedHandler()
    {
        return printFinishedHandler;
    }

    public void SetPrintFinishedHandler(EventHandler value)
    {
        printFinishedHandler = value;
    }

    public List<FDevicePrintProfile> GetPrintProfiles()
    {
        return printProfiles;
    }

    public void SetPrintProfiles(List<FDevicePrintProfile> value)
    {
        printProfiles = value;
    }

    public EventHandler GetProfileChangedHandler()
    {
        return profileChangedHandler;
    }

    public void SetProfileChangedHandler(EventHandler value)
    {
        profileChangedHandler = value;
    }

    public EventHandler GetErrorHandler()
    {
        return errorHandler;
    }

    public void SetErrorHandler(EventHandler value)
    {
        errorHandler = value;
    }

    public EventHandler GetCompletedHandler()
    {
        return completedHandler;
    }

    public void SetCompletedHandler(EventHandler value)
    {
        completedHandler = value;
    }

    public Action<string> MessageCallback
    {
        get
        {
            return messageCallback;
        }
        set
        {
            messageCallback = value;
        }
    }

    public bool GetFileLoggingEnabled()
    {
        return fileLoggingEnabled;
    }

    public void SetFileLoggingEnabled(bool value)
    {
        fileLoggingEnabled = value;
    }

    public Action<SKBitmap> PreviewCallback
    {
        get
        {
            return previewCallback;
        }
        set
        {
            previewCallback = value;
        }
    }

    public virtual bool IsConnected()
    {
        return connected;
    }

    public virtual bool IsReady()
    {
        return ready;
    }

    public virtual bool IsBusy()
    {
        return busy;
    }

    /// <summary>
    /// Returns the same value as IsReady, so overriding IsReady changes this too.
    /// </summary>
    public bool IsPrinting() => IsReady();

    public bool IsEnabled()
    {
        return enabled;
    }

    /// <summary>
    /// The checks are nested, so busy is only consulted when connected and ready. For connected,
    /// ready and busy the method gives one text; for connected and ready but idle, another; for
    /// connected but not ready, a localized prefix plus any status detail; for not connected, a
    /// fourth text.
    /// </summary>
    public string GetStatusText()
    {
        if (IsConnected())
        {
            if (IsReady())
            {
                if (IsBusy())
                {
                    return ResourceStrings.ResourceString313697014();
                }
                return ResourceStrings.ResourceString313702844();
            }
            string str = string.Empty;
            // The detail is wrapped between two pooled strings and added only when a status object
            // exists. With no status, only the localized prefix is returned.
            if (GetStatus() != null)
                str = StringPool.GetString(313760844) + GetStatus().GetStatusDetail() + StringPool.GetString(313757229);
            return ResourceStrings.LocalizedString149() + str;
        }
        return ResourceStrings.ResourceText269();
    }

    /// <summary>
    /// The branches mirror GetStatusText, so each text has one colour: orange for busy, green for
    /// ready, sky blue for connected but not ready, light gray for disconnected.
    /// </summary>
    public SKColor GetStatusColor()
    {
        if (IsConnected())
        {
            if (IsReady())
            {
                if (IsBusy())
                    return SKColors.Orange;
                return SKColors.Green;
            }
            return SKColors.SkyBlue;
        }
        return SKColors.LightGray;
    }

    public virtual string FormatMessage(
      string message)
    {
        return string.Empty;
    }

    /// <summary>
    /// Two enum values share PrinterClient. Every connector is built through its parameterless
    /// constructor, so its host comes from BuildHost.
    /// </summary>
    public static DeviceConnectorBase CreateConnector(
      FDeviceConnectorType connectorType)
    {
        if (connectorType == FDeviceConnectorType.HTTP_Post)
            return new FileUploader();
        if (connectorType == FDeviceConnectorType.YoungOptics_Miicraft || connectorType == FDeviceConnectorType.DentaMileDeskMC5_Connector)
            return new PrinterClient();
        if (connectorType == FDeviceConnectorType.EvreVia)
            return new EvreViaConnector();
        if (connectorType == FDeviceConnectorType.NanoDLP)
            return new NanoDlpConnector();
        // Any type not matched above yields null, so callers must check before use.
        return connectorType == FDeviceConnectorType.Chitubox_SDCP ? new SdcpPrinterClient() : (DeviceConnectorBase) null;
    }

    protected void MonitorUploadProgress(
      Stream stream,
      ProgressCallback progress,
      ref bool running)
    {
        // Starting at -1 means the first poll always reports, even when the stream is still at
        // position 0.
        long lastPosition = -1;
        long length = 0;
        // Because running is passed by ref, each loop test reads the caller's variable. The caller
        // stops the poll by setting it to false from another thread.
        while (running)
        {
            long position = 0;
            try
            {
                length = stream.Length;
                position = stream.Position;
            }
            catch (Exception ex)
            {
                DebugDraw.LogDebugOutput(StringPool.GetString(313625464) + ex.Message);
                break;
            }
            // The callback runs only when the position moved since the last poll. For example,
            // readings of 0, 0 and 4096 produce two reports. Both position and length are cast to
            // int.
            if (position != lastPosition && progress != null)
                progress(ResourceStrings.GetString112(), (int)position, (int)length, null);
            lastPosition = position;
            // The stream is sampled about five times a second.
            Thread.Sleep(200);
        }
    }

    protected virtual string NormalizeFileName(
      string fileName,
      int index)
    {
        // Adds the first pooled prefix unless the name already starts with either accepted prefix,
        // so a name that is already normalized is left unchanged.
        if (!fileName.StartsWith(StringPool.GetString(313625425)) && !fileName.StartsWith(StringPool.GetString(313625411)))
            fileName = StringPool.GetString(313625425) + fileName;
        // Index 0 or a negative index adds no suffix. For index 3, the separator plus "3" is
        // appended unless the name already ends with that pair or with that pair followed by the
        // closing string. Calling the method twice with the same index therefore does not append
        // it twice.
        if (index > 0 && !fileName.EndsWith(StringPool.GetString(313761014) + index.ToString() + StringPool.GetString(313761022)) && !fileName.EndsWith(StringPool.GetString(313761014) + index.ToString()))
            fileName = fileName + StringPool.GetString(313761014) + index.ToString();
        return fileName;
    }

    protected string BuildLogEntry(string text)
    {
        // Text that TextUtils recognizes as an HTTP URL yields an empty entry instead of a heading
        // plus text.
        if (TextUtils.IsHttpUrl(text))
            return string.Empty;
        return ResourceStrings.LocalizedString243() + Environment.NewLine + Environment.NewLine + text;
    }

    public bool IsIpAddress(string address)
    {
        if (address.Count(v => v == '.') != 3)
            return false;
        return IPAddress.TryParse(address, out IPAddress _);
    }

    protected void SaveLogToFile(string content, bool isRequest)
    {
        // When logging is off, the method does nothing at all, not even creating the folder.
        if (!GetFileLoggingEnabled())
            return;
        string str;
        string s = UnixTimeConverter.UnixTimeNow().ToString();
        // isRequest chooses between two pooled markers, so request and response bodies that share
        // a timestamp land in different files.
        string s1 = isRequest ? StringPool.GetString(313625385) : StringPool.GetString(313625394);
        str = AppBootstrap.GetLogFilePath();
        try
        {
            if (!Directory.Exists(str))
                Directory.CreateDirectory(str);
            // The file name joins the log folder, a separator, the current Unix time, the marker
            // and an extension. WriteAllText replaces any file that already has that name.
            File.WriteAllText(str + StringPool.GetString(313625373) + s + s1 + StringPool.GetString(313759967), content);
        }
        catch (Exception ex)
        {
            // Folder or write failures are reported through MessageCallback when one is set;
            // otherwise they are dropped silently.
            Action<string> callback = this.MessageCallback;
            if (callback == null)
                return;
            callback(StringPool.GetString(313625353) + ex.Message);
        }
    }

    /// <summary>
    /// These bodies contain no await, so the returned task is already complete. InitializeAsync and
    /// ConnectAsync return one message, while the operations below return another. BuildHost treats
    /// an override of InitializeAsync as support for it.
    /// </summary>
    public virtual async Task<ValueHolder<bool>> InitializeAsync()
    {
        return new ValueHolder<bool>(StringPool.GetString(313625230));
    }

    public virtual async Task<ValueHolder<bool>> ConnectAsync()
    {
        return new ValueHolder<bool>(StringPool.GetString(313625230));
    }

    public virtual async Task<ValueHolder<bool>> UploadFileAsync(
      ProgressCallback progress,
      string sourcePath,
      string targetName,
      string parameter)
    {
        return new ValueHolder<bool>(StringPool.GetString(313625252));
    }

    public virtual async Task<ValueHolder<bool>> CancelAsync()
    {
        // With no source created, nothing is cancelled, yet the result is still true.
        if (cancellationSource != null)
            cancellationSource.Cancel();
        return new ValueHolder<bool>(true);
    }

    public virtual async Task<ValueHolder<bool>> SendCommandAsync(
      string command)
    {
        return new ValueHolder<bool>(StringPool.GetString(313625252));
    }

    public virtual async Task<ValueHolder<bool>> DisconnectAsync()
    {
        return new ValueHolder<bool>(StringPool.GetString(313625252));
    }

    public virtual async Task<ValueHolder<bool>> LoadSettingsAsync(
      string path)
    {
        return new ValueHolder<bool>(StringPool.GetString(313625252));
    }

    public virtual async Task<ValueHolder<bool>> StartPrintAsync()
    {
        return new ValueHolder<bool>(StringPool.GetString(313625252));
    }

    public virtual async Task<ValueHolder<bool>> ResetAsync()
    {
        return new ValueHolder<bool>(StringPool.GetString(313625252));
    }

    public virtual async Task<ValueHolder<bool>> StopPrintAsync()
    {
        return new ValueHolder<bool>(StringPool.GetString(313625252));
    }

    public virtual async Task<ValueHolder<bool>> MoveToPositionAsync(
      int position,
      int speed)
    {
        return new ValueHolder<bool>(StringPool.GetString(313625252));
    }

    public virtual async Task<ValueHolder<bool>> HomeAxisAsync()
    {
        return new ValueHolder<bool>(StringPool.GetString(313625252));
    }

    public virtual async Task<ValueHolder<bool>> ExposeLayerAsync(
      CommandKind kind,
      bool enable,
      float value)
    {
        return new ValueHolder<bool>(StringPool.GetString(313625252));
    }

    public virtual async Task<ValueHolder<bool>> ValidateAsync()
    {
        return new ValueHolder<bool>(StringPool.GetString(313625252));
    }

    public virtual async Task<ValueHolder<bool>> UpdateFirmwareAsync()
    {
        return new ValueHolder<bool>(StringPool.GetString(313625252));
    }

    public virtual async Task<ValueHolder<bool>> RefreshProfilesAsync()
    {
        return new ValueHolder<bool>(StringPool.GetString(313625252));
    }

    public virtual async Task<ValueHolder<bool>> ReadFileAsync(
      string fileName)
    {
        return new ValueHolder<bool>(StringPool.GetString(313625252));
    }

    public virtual async Task<ValueHolder<bool>> DeleteFileAsync(
      string fileName)
    {
        return new ValueHolder<bool>(StringPool.GetString(313625252));
    }

    public virtual async Task<ValueHolder<bool>> PowerOffAsync()
    {
        return new ValueHolder<bool>(StringPool.GetString(313625252));
    }
}

/*
 * Defines commands that pick a support profile on the current machine, download a machine
 * definition, and save the current work, plus SliceFile2, which builds, writes and reads a binary
 * slice file. That file has a fixed header, two run-encoded preview images, a settings block
 * written only for version 2, and a zero-filled layer table. The SliceFile2 constructor copies
 * machine and print-profile values into its properties and encodes both previews. WriteHeader then
 * derives every offset from the encoded preview lengths, so the previews must exist before it
 * runs. WriteBody reads the same layout back, seeking by the offsets stored in the header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

/// <summary>
/// Holds one support profile id for the property editor; it starts as Guid.Empty until a value is
/// set.
/// </summary>
internal sealed class SupportProfileSetting : PartSelector
{
    private Guid _SupportProfileId = Guid.Empty;

    public SupportProfileSetting()
    {
    }

    [GuidPropertyEditor("SupportProfileId", null)]
    public Guid SupportProfileId
    {
        get { return _SupportProfileId; }
        set { _SupportProfileId = value; }
    }
}

internal sealed class ActivateSupportProfileCommand : DocumentBase
{
    public ActivateSupportProfileCommand()
      : base(StringPool.GetString(313601037))
    {
        this.SetTag(StringPool.GetString(313601260));
        this.SetDescription(StringPool.GetString(313601260));
        this.SetExpanded(false);
        this.SetVisible(true);
        this.SetPriority(1);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName() => StringPool.GetString(313601260);

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolDescription() => StringPool.GetString(313601260);

    protected override void OnChanged(EventArgs e) => base.OnChanged(e);

    /// <summary>
    /// Looks up the requested id among the current machine's support profiles and takes the first
    /// match, so duplicate ids resolve to the earliest entry. When no profile matches, including
    /// when the id was never set, it writes a message and returns Error without changing the
    /// selection.
    /// </summary>
    public CommandResult ActivateProfile(SupportProfileSettings settings)
    {
        MiteZa.fsettings.SupportProfile supportProfile = PrintSession.GetCurrentMachine().supportprofiles.FirstOrDefault<MiteZa.fsettings.SupportProfile>(profile => profile.SId.Equals(settings.SupportProfileId));
        if (supportProfile != null)
        {
            // Selection goes through PrintSession by id, so the profile must belong to the current
            // machine, which the lookup above ensures.
            PrintSession.SelectSupportProfile(supportProfile.SId);
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313651067) + supportProfile.SId.ToString() + StringPool.GetString(313760837) + supportProfile.SName);
            return CommandResult.Success;
        }
        AppBootstrap.WriteHeadlessLine(StringPool.GetString(313601236));
        return CommandResult.Error;
    }

    /// <summary>
    /// Arguments are parsed into a fresh settings object. A parse failure returns InvalidArguments
    /// before any profile lookup happens.
    /// </summary>
    public override CommandResult Execute(params string[] args)
    {
        SupportProfileSettings settings = new SupportProfileSettings();
        if (!settings.ValidateFilters(args))
            return CommandResult.InvalidArguments;
        return this.ActivateProfile(settings);
    }

    /// <summary>
    /// Prints the command title with one substring removed, then a separator, then a description of
    /// the settings' properties, giving a usage line built from an empty settings object.
    /// </summary>
    public override void Persist()
    {
        SupportProfileSettings settings = new SupportProfileSettings();
        AppBootstrap.WriteHeadlessLine(this.Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + settings.DescribeProperties());
    }
}

internal sealed class LoadMachineCommand : DocumentBase
{
    public LoadMachineCommand()
      : base(StringPool.GetString(313597134))
    {
        this.SetTag(StringPool.GetString(313597134));
        this.SetDescription(StringPool.GetString(313597134));
        this.SetExpanded(false);
        this.SetVisible(true);
        this.SetPriority(1);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName() => StringPool.GetString(313597134);

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolDescription() => StringPool.GetString(313597134);

    protected override void OnChanged(EventArgs e) => base.OnChanged(e);

    /// <summary>
    /// Starts an asynchronous machine download and blocks the calling thread until the completion
    /// callback clears isLoading. The outcome is judged only by whether the captured machine
    /// variable was filled in.
    /// </summary>
    public CommandResult LoadMachine(TypeIdHolder request)
    {
        SettingsManager settingsManager = new SettingsManager();
        MiteZa.fsettings.Machine machine = null;
        // Shared between this method and the completion lambda. The lambda sets it to false after
        // queuing its work on the main thread, and the polling loop below waits on it.
        bool isLoading = true;
        // Each progress report is echoed as one headless line; the counters and detail arguments
        // are ignored.
        ProgressCallback progress = new ProgressCallback((message, current, total, detail) => AppBootstrap.WriteHeadlessLine(message));
        CompletionCallback completion = new CompletionCallback((succeeded, result, errorMessage) =>
        {
            // The result handling is marshalled to the main thread because it changes the
            // application's machine list.
            SelectionHelper.InvokeOnMain(new Action(() =>
            {
                if (succeeded)
                {
                    if (!string.IsNullOrEmpty(errorMessage))
                        AppBootstrap.WriteHeadlessLine(errorMessage);
                }
                else
                {
                    machine = (MiteZa.fsettings.Machine)result;
                    // Ids are assigned before the machine is added, so the list never holds an
                    // entry without ids. The name is made unique only after the add, so the
                    // comparison runs against a list that already contains this machine.
                    MachineHelpers.AssignMachineIds(machine);
                    // The printer service's name for the machine's slice format is echoed when it
                    // is non-empty.
                    string formatWarning = AppBootstrap.GetPrinterService().GetFormatName(machine.SliceFormatId);
                    if (!string.IsNullOrEmpty(formatWarning))
                        AppBootstrap.WriteHeadlessLine(formatWarning);
                    PrintSession.GetAppSettings().Machines2.Add(machine);
                    PrintSession.MakeMachineNameUnique(machine);
                }
            }));
            isLoading = false;
        });
        // The first argument and the true flag are passed through unchanged to the download call.
        settingsManager.DownloadMachine(1, request.TypeId, true, progress, completion);
        // Polls every 100 ms. If the completion callback is never invoked, this loop does not end.
        while (isLoading)
            Thread.Sleep(100);
        // A null machine at this point means the callback left the variable unset, so the command
        // reports Error.
        if (machine == null)
            return CommandResult.Error;
        // On success the new machine's id and name are printed with a separator between them and a
        // trailing text after them.
        AppBootstrap.WriteHeadlessLine(machine.Id.ToString() + StringPool.GetString(313760837) + machine.Name + StringPool.GetString(313597107));
        return CommandResult.Success;
    }

    /// <summary>
    /// TypeIdHolder parses the arguments. Invalid input returns InvalidArguments and no download
    /// starts.
    /// </summary>
    public override CommandResult Execute(params string[] args)
    {
        TypeIdHolder request = new TypeIdHolder();
        if (!request.ValidateFilters(args))
            return CommandResult.InvalidArguments;
        return this.LoadMachine(request);
    }

    public override void Persist()
    {
        TypeIdHolder request = new TypeIdHolder();
        AppBootstrap.WriteHeadlessLine(this.Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + request.DescribeProperties());
    }
}

/// <summary>
/// Properties in the OtherFileProperties category carry ReadOnly(true), so a property grid shows
/// them as fixed. Exposure and Movement values stay editable.
/// </summary>
internal sealed class SliceFile2 : FileExporter
{
    #region Layout

    /// <summary>
    /// The reserved fields are written and read in place to keep every later field at its fixed
    /// position. The constructor zeroes some of them, and the rest keep their default of 0.
    /// </summary>
    public int Reserved1;
    public int Reserved2;
    public int Reserved3;
    /// <summary>
    /// WriteHeader sets this to the header size, which is where the first preview's 32-byte
    /// descriptor begins. WriteBody seeks here to read that descriptor.
    /// </summary>
    public int LayerTableOffset;
    /// <summary>
    /// Set to the end of the second preview, or of the 60-byte extended block for version 2, which
    /// is where the zero-filled layer table starts. WriteBody ends by seeking here.
    /// </summary>
    public int LayerTableEnd;
    /// <summary>
    /// Offset of the second preview's 32-byte descriptor, equal to the header size plus 32 plus the
    /// first preview's encoded length.
    /// </summary>
    public int SecondPreviewOffset;
    public int ExtendedSettingsOffset;
    /// <summary>
    /// Always 60, the byte count of the version-2 block: ten floats and five ints at four bytes
    /// each.
    /// </summary>
    public int ExtendedBlockSize;
    public int Reserved4;
    public int Reserved5;
    public int ExtendedReserved;
    /// <summary>
    /// These default sizes are the target sizes for encoding in the constructor. WriteBody replaces
    /// them with the values read from a file.
    /// </summary>
    public int PreviewOneWidth = 400;
    public int PreviewOneHeight = 300;
    public int PreviewOneOffset;
    public int PreviewOneLength;
    public byte[] PreviewOneData;
    public int PreviewTwoWidth = 200;
    public int PreviewTwoHeight = 150;
    public int PreviewTwoOffset;
    public int PreviewTwoLength;
    public byte[] PreviewTwoData;
    public int Reserved6;
    public int Reserved7;
    public int Reserved8;
    public int Reserved9;

    #endregion

    #region Header

    private int _StlHeader = 0;

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("header1", null, null)]
    public int Header
    {
        get { return this._StlHeader; }
        set { _StlHeader = value; }
    }

    #endregion

    #region Version

    private int _Version;

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("version", null, null)]
    public int Version
    {
        get { return this._Version; }
        set { _Version = value; }
    }

    #endregion

    #region Machine

    private float _TableWidthMM;

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("bedXmm", null, null)]
    public float BedWidthMm
    {
        get { return this._TableWidthMM; }
        set { _TableWidthMM = value; }
    }

    private float _TableHeightMM;

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("bedYmm", null, null)]
    public float BedHeightMm
    {
        get { return this._TableHeightMM; }
        set { _TableHeightMM = value; }
    }

    private float _MachineZ;

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("bedZmm", null, null)]
    public float BedDepthMm
    {
        get { return this._MachineZ; }
        set { _MachineZ = value; }
    }

    #endregion

    #region PrintProfile

    private float _LayerHeight;

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("layerHeightMilimeter", null, null)]
    public float LayerHeightMm
    {
        get { return this._LayerHeight; }
        set { _LayerHeight = value; }
    }

    private float _ExposureTime;

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("exposureTimeSeconds", null, null)]
    public float ExposureTime
    {
        get { return this._ExposureTime; }
        set { _ExposureTime = value; }
    }

    private float _ExposureTimeBottom;

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("exposureBottomTimeSeconds", null, null)]
    public float BottomExposureTime
    {
        get { return this._ExposureTimeBottom; }
        set { _ExposureTimeBottom = value; }
    }

    private float _ExposureOffTimeBetweenLayers;

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("offTimeSeconds", null, null)]
    public float OffTime
    {
        get { return this._ExposureOffTimeBetweenLayers; }
        set { _ExposureOffTimeBetweenLayers = value; }
    }

    private int _ExposureNrOfBottomLayers;

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("bottomLayers", null, null)]
    public int BottomLayers
    {
        get { return this._ExposureNrOfBottomLayers; }
        set { _ExposureNrOfBottomLayers = value; }
    }

    #endregion

    #region Resolution

    private int _PixelWidth;

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("resolutionX", null, null)]
    public int ResolutionX
    {
        get { return this._PixelWidth; }
        set { _PixelWidth = value; }
    }

    private int _PixelHeight;

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("resolutionY", null, null)]
    public int ResolutionY
    {
        get { return this._PixelHeight; }
        set { _PixelHeight = value; }
    }

    private int _FileSizeLayers;

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("numberOfLayers", null, null)]
    public int LayerCount
    {
        get { return this._FileSizeLayers; }
        set { _FileSizeLayers = value; }
    }

    #endregion
    #region Print time

    private int _PrintTime;

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("printTimeSeconds", null, null)]
    public int PrintTime
    {
        get { return this._PrintTime; }
        set { _PrintTime = value; }
    }

    #endregion
    #region Misc

    private int _ProjectType;

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("projectType", null, null)]
    public int ProjectType
    {
        get { return this._ProjectType; }
        set { _ProjectType = value; }
    }

    private int _AntialiasingLevel;

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("antiAliasingLevel", null, null)]
    public int AntiAliasingLevel
    {
        get { return this._AntialiasingLevel; }
        set { _AntialiasingLevel = value; }
    }

    private short _LightPWM;

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("lightPWM", null, null)]
    public short LightPwm
    {
        get { return this._LightPWM; }
        set { _LightPWM = value; }
    }

    private short _BottomLightPWM;

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("bottomLightPWM", null, null)]
    public short BottomLightPwm
    {
        get { return this._BottomLightPWM; }
        set { _BottomLightPWM = value; }
    }
    #endregion

    #region V2
    #region V2 - Advanced lifting

    private float _AdvBottomReachingHeight;

    [LocalizedCategory("Movement")]
    [LocalizedDescription("bottomLiftDistance", null, null)]
    public float BottomLiftDistance
    {
        get { return this._AdvBottomReachingHeight; }
        set { _AdvBottomReachingHeight = value; }
    }

    private float _AdvBottomSpeed;

    [LocalizedCategory("Movement")]
    [LocalizedDescription("bottomLiftSpeed", null, null)]
    public float BottomLiftSpeed
    {
        get { return this._AdvBottomSpeed; }
        set { _AdvBottomSpeed = value; }
    }

    private float _AdvReachingHeight;

    [LocalizedCategory("Movement")]
    [LocalizedDescription("liftingDistance", null, null)]
    public float LiftDistance
    {
        get { return this._AdvReachingHeight; }
        set { _AdvReachingHeight = value; }
    }

    private float _AdvReachingSpeed;

    [LocalizedCategory("Movement")]
    [LocalizedDescription("liftingSpeed", null, null)]
    public float LiftSpeed
    {
        get { return this._AdvReachingSpeed; }
        set { _AdvReachingSpeed = value; }
    }

    private float _AdvRetractSpeed;

    [LocalizedCategory("Movement")]
    [LocalizedDescription("retractSpeed", null, null)]
    public float RetractSpeed
    {
        get { return this._AdvRetractSpeed; }
        set { _AdvRetractSpeed = value; }
    }
    #endregion

    #region V2 - Other
    private float _ProjectSizeMl;

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("volumeMl", null, null)]
    public float VolumeMl
    {
        get { return this._ProjectSizeMl; }
        set { _ProjectSizeMl = value; }
    }

    private float _ProjectWeightG;

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("        public float weightG { get; set; }\n", null, null)]
    public float WeightG
    {
        get { return this._ProjectWeightG; }
        set { _ProjectWeightG = value; }
    }

    private float _ProjectPrice;

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("costDollars", null, null)]
    public float CostDollars
    {
        get { return this._ProjectPrice; }
        set { _ProjectPrice = value; }
    }
    #endregion
    #region V2 - Custom on off delay

    private float _BottomLightOffDelay;

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("bottomLightOffDelay", null, null)]
    public float BottomLightOffDelay
    {
        get { return this._BottomLightOffDelay; }
        set { _BottomLightOffDelay = value; }
    }
    private float _LightOffDelay;

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("lightOffDelay", null, null)]
    public float LightOffDelay
    {
        get { return this._LightOffDelay; }
        set { _LightOffDelay = value; }
    }
    private int _BottomLayerCount;

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("bottomLayerCount", null, null)]
    public int BottomLayerCount
    {
        get { return this._BottomLayerCount; }
        set { _BottomLayerCount = value; }
    }
    #endregion
    #endregion

    /// <summary>
    /// Creates an empty instance for reading. No header values are set until WriteBody runs.
    /// </summary>
    public SliceFile2(string initialDownloadFilename)
  : base(initialDownloadFilename)
    {
        SetIsPrepared(false);
    }

    /// <summary>
    /// Fills the header from the machine and print profile, then resizes and encodes both previews.
    /// Because the encoded lengths feed the offsets computed in WriteHeader, this constructor is
    /// the path that prepares a file for writing.
    /// </summary>
    public SliceFile2(string initialDownloadFilename, MiteZa.fsettings.Machine machine, MiteZa.fsettings.PrintProfile printProfile, SkiaSharp.SKBitmap previewImage, int nrOfLayers, float offset)
  : base(machine, printProfile, initialDownloadFilename)
    {
        SetIsPrepared(false);
        string defaultExtension = StringPool.GetString(313563394);
        // The two Cbddlp formats get a different default extension; every other format keeps the
        // first one.
        if (machine.SliceFormatId == MiteZa.fsettings.SliceFormat.Cbddlp || machine.SliceFormatId == MiteZa.fsettings.SliceFormat.Cbddlp_V2)
            defaultExtension = StringPool.GetString(313731867);
        this.SetFilePath(initialDownloadFilename, defaultExtension);
        _StlHeader = 318570521;
        // Version 2 is chosen only for Photon_V2 and Cbddlp_V2. It controls the longer header, the
        // extended block and anti-aliasing.
        _Version = 1;
        if (machine.SliceFormatId == MiteZa.fsettings.SliceFormat.Photon_V2 || machine.SliceFormatId == MiteZa.fsettings.SliceFormat.Cbddlp_V2)
            _Version = 2;
        BedWidthMm = machine.SizeX;
        BedHeightMm = machine.SizeY;
        BedDepthMm = machine.SizeZ;
        Reserved1 = 0;
        Reserved2 = 0;
        Reserved3 = 0;
        // Profile values are divided by 1000. For example, a LayerThickness of 50 gives 0.05 and
        // an ExposureTime of 8000 gives 8.
        LayerHeightMm = (float)printProfile.LayerThickness / 1000f;
        ExposureTime = printProfile.ExposureTime / 1000f;
        BottomExposureTime = printProfile.ExposureTimeBottom / 1000f;
        OffTime = printProfile.ExposureOffTimeBetweenLayers / 1000f;
        BottomLayers = printProfile.ExposureNrOfBottomLayers;
        ResolutionX = machine.PixelsX;
        ResolutionY = machine.PixelsY;
        LayerTableOffset = 0;
        LayerTableEnd = 0;
        LayerCount = nrOfLayers;
        SecondPreviewOffset = 0;
        Reserved4 = 0;
        _ProjectType = 1;
        _LightPWM = 255;
        _BottomLightPWM = 255;
        _AntialiasingLevel = 1;
        // The level stays 1 for version 1 or when anti-aliasing is off; otherwise it takes the
        // profile's sample count. HasAntiAliasing and the repeated layer tables in WriteHeader
        // depend on this value.
        if (_Version == 2 && printProfile.AntiAliasing != MiteZa.fsettings.AntiAliasing.off)
            _AntialiasingLevel = MiteZa.fsettings.PrintProfile.GetSampleCount(printProfile.AntiAliasing);

        ExtendedBlockSize = 60;
        // The print time is computed by the profile from the machine and layer count, not from the
        // layers themselves.
        _PrintTime = printProfile.CalculatePrintSeconds(machine, nrOfLayers);
        // Each preview is resized, converted to raw pixel bytes, then run-encoded. The length is
        // taken from the encoded array, because that size is what the file offsets depend on.
        SkiaSharp.SKBitmap preview = SkiaHelpers.ResizeBitmap(previewImage, PreviewOneWidth, PreviewOneHeight);
        byte[] numArray1 = SkiaHelpers.GetPixelBytes(preview, false);
        PreviewOneData = PixelRunCodec.EncodeRgb555Runs(numArray1, false, true);
        PreviewOneLength = PreviewOneData.Length;
        // The resized bitmap is no longer needed once its bytes are encoded. The caller still owns
        // previewImage.
        preview.Dispose();

        SkiaSharp.SKBitmap smallPreview = SkiaHelpers.ResizeBitmap(previewImage, PreviewTwoWidth, PreviewTwoHeight);
        byte[] numArray2 = SkiaHelpers.GetPixelBytes(smallPreview, false);
        PreviewTwoData = PixelRunCodec.EncodeRgb555Runs(numArray2, false, true);
        PreviewTwoLength = PreviewTwoData.Length;
        smallPreview.Dispose();
        #region V2
        BottomLayerCount = printProfile.ExposureNrOfBottomLayers;
        BottomLiftDistance = printProfile.ZLiftDistanceBottom;
        BottomLiftSpeed = printProfile.ZLiftSpeedBottom;
        LiftDistance = printProfile.ZLiftDistance;
        RetractSpeed = printProfile.ZLiftSpeedRetract;
        LiftSpeed = printProfile.ZLiftSpeed;
        // Volume comes from the offset argument divided by 1000. Weight and cost scale linearly
        // from it: offset 25000 gives 25 ml, a density of 1.1 gives 27.5 g, and a Cost of 40 gives
        // 0.04 × 25 = 1.0.
        VolumeMl = offset / 1000f;
        WeightG = printProfile.Density * VolumeMl;
        CostDollars = printProfile.Cost / 1000f * VolumeMl;
        BottomLightOffDelay = printProfile.ExposureOffTimeBetweenLayersBottom / 1000f;
        LightOffDelay = printProfile.ExposureOffTimeBetweenLayers / 1000f;
        BottomLayerCount = printProfile.ExposureNrOfBottomLayers;
        #endregion
    }
    /// <summary>
    /// True only for version 2 or later with a level above 1. A version-1 file with a stored level
    /// above 1 still returns false.
    /// </summary>
    public bool HasAntiAliasing()
    {
        if (Version >= 2)
            return AntiAliasingLevel > 1;
        return false;
    }
    /// <summary>
    /// The 108 bytes are the version-1 field list ending at Reserved5; version 2 adds 4 bytes for
    /// ExtendedReserved, giving 112. Any field added to WriteHeader or WriteBody must be reflected
    /// here, or every offset shifts.
    /// </summary>
    public int GetHeaderSize()
    {
        int num = 108;
        return num + (this.Version > 1 ? 4 : 0);
    }
    /// <summary>
    /// Adds one record per layer. Indices continue from the current Slices.Count, so records
    /// already present offset both the index and the bottom-layer test.
    /// </summary>
    public override void LoadSlices(List<Layer> layers)
    {
        float num = 0.0f;
        foreach (Layer layer in layers)
        {
            // With BottomLayers = 3 on an empty list, layers 0 to 2 get BottomLightOffDelay and
            // layer 3 onward gets LightOffDelay.
            if (Slices.Count < BottomLayers)
                num = BottomLightOffDelay;
            else
                num = LightOffDelay;
            BinRecord record = new BinRecord(Slices.Count, layer.ZMm, layer.TMm, layer.ExposureTimeSeconds, num);
            record.AssignParts(layer.GetParts());
            Slices.Add(record);
        }
    }
    /// <summary>
    /// Computes the offsets before writing anything, because the header stores positions of data
    /// that comes after it. Each preview takes a 32-byte descriptor plus its encoded bytes.
    /// </summary>
    protected override void WriteHeader(Stream s)
    {
        int headerSize = GetHeaderSize();
        // Worked example for version 2 with previews of 1000 and 400 bytes: headerSize is 112,
        // num1 is 112 + 1032 = 1144, num2 is 1144 + 432 = 1576, num3 becomes 1576, and num2
        // becomes 1636.
        int num1 = headerSize + (32 + PreviewOneData.Length);
        int num2 = num1 + (32 + PreviewTwoData.Length);
        int num3 = 0;
        // For version 2 the 60-byte extended block sits right after the second preview, which
        // pushes the layer table start back by 60 bytes.
        if (Version > 1)
        {
            num3 = num2;
            num2 = num3 + 60;
        }
        LayerTableEnd = num2;
        LayerTableOffset = headerSize;
        SecondPreviewOffset = num1;
        if (Version > 1)
            ExtendedSettingsOffset = num3;
        BinaryWriter binaryWriter = new BinaryWriter(s);
        // The field order must match WriteBody exactly and total GetHeaderSize bytes. The two PWM
        // values are shorts (2 bytes each); every other field is 4 bytes.
        binaryWriter.Write(Header);
        binaryWriter.Write(Version);
        binaryWriter.Write(BedWidthMm);
        binaryWriter.Write(BedHeightMm);
        binaryWriter.Write(BedDepthMm);
        binaryWriter.Write(Reserved1);
        binaryWriter.Write(Reserved2);
        binaryWriter.Write(Reserved3);
        binaryWriter.Write(LayerHeightMm);
        binaryWriter.Write(ExposureTime);
        binaryWriter.Write(BottomExposureTime);
        binaryWriter.Write(OffTime);
        binaryWriter.Write(BottomLayers);
        binaryWriter.Write(ResolutionX);
        binaryWriter.Write(ResolutionY);
        binaryWriter.Write(LayerTableOffset);
        binaryWriter.Write(LayerTableEnd);
        binaryWriter.Write(LayerCount);
        binaryWriter.Write(SecondPreviewOffset);
        binaryWriter.Write(PrintTime);
        binaryWriter.Write(ProjectType);
        binaryWriter.Write(ExtendedSettingsOffset);
        binaryWriter.Write(ExtendedBlockSize);
        binaryWriter.Write(AntiAliasingLevel);
        binaryWriter.Write(LightPwm);
        binaryWriter.Write(BottomLightPwm);
        binaryWriter.Write(Reserved4);
        binaryWriter.Write(Reserved5);
        if (Version > 1)
            binaryWriter.Write(ExtendedReserved);
        // The descriptor is 32 bytes (four ints plus 16 zero bytes), so its current position plus
        // 32 is where the preview data starts. That value is written as the preview's offset.
        int num4 = (int)binaryWriter.BaseStream.Position + 32;
        binaryWriter.Write(PreviewOneWidth);
        binaryWriter.Write(PreviewOneHeight);
        binaryWriter.Write(num4);
        binaryWriter.Write(PreviewOneLength);
        byte[] buffer1 = new byte[16];
        binaryWriter.Write(buffer1);
        binaryWriter.Write(PreviewOneData);
        int num5 = (int)binaryWriter.BaseStream.Position + 32;
        binaryWriter.Write(PreviewTwoWidth);
        binaryWriter.Write(PreviewTwoHeight);
        binaryWriter.Write(num5);
        binaryWriter.Write(PreviewTwoLength);
        binaryWriter.Write(buffer1);
        binaryWriter.Write(PreviewTwoData);
        // This block starts at ExtendedSettingsOffset because it immediately follows the second
        // preview's data.
        if (Version > 1)
        {
            binaryWriter.Write(BottomLiftDistance);
            binaryWriter.Write(BottomLiftSpeed);
            binaryWriter.Write(LiftDistance);
            binaryWriter.Write(LiftSpeed);
            binaryWriter.Write(RetractSpeed);
            binaryWriter.Write(VolumeMl);
            binaryWriter.Write(WeightG);
            binaryWriter.Write(CostDollars);
            binaryWriter.Write(BottomLightOffDelay);
            binaryWriter.Write(LightOffDelay);
            binaryWriter.Write(BottomLayerCount);
            binaryWriter.Write(Reserved6);
            binaryWriter.Write(Reserved7);
            binaryWriter.Write(Reserved8);
            binaryWriter.Write(Reserved9);
        }
        // Reserves 36 zero bytes per layer; for 100 layers that is 3600 bytes.
        byte[] buffer2 = new byte[36 * LayerCount];
        s.Write(buffer2, 0, buffer2.Length);
        if (!HasAntiAliasing())
            return;
        // With anti-aliasing, the zero table is written AntiAliasingLevel times in total. Level 4
        // with 100 layers gives 4 × 3600 = 14400 bytes.
        for (int index = 0; index < AntiAliasingLevel - 1; ++index)
            s.Write(buffer2, 0, buffer2.Length);
    }
    /// <summary>
    /// Reads a file in the layout WriteHeader produces and decodes both previews into bitmaps. It
    /// finishes with the stream positioned at the layer table and the slice geometry set.
    /// </summary>
    protected override void WriteBody(Stream s)
    {
        BinaryReader binaryReader = new BinaryReader(s, Encoding.ASCII);
        Header = binaryReader.ReadInt32();
        Version = binaryReader.ReadInt32();
        BedWidthMm = binaryReader.ReadSingle();
        BedHeightMm = binaryReader.ReadSingle();
        BedDepthMm = binaryReader.ReadSingle();
        Reserved1 = binaryReader.ReadInt32();
        Reserved2 = binaryReader.ReadInt32();
        Reserved3 = binaryReader.ReadInt32();
        LayerHeightMm = binaryReader.ReadSingle();
        ExposureTime = binaryReader.ReadSingle();
        BottomExposureTime = binaryReader.ReadSingle();
        OffTime = binaryReader.ReadSingle();
        BottomLayers = binaryReader.ReadInt32();
        ResolutionX = binaryReader.ReadInt32();
        ResolutionY = binaryReader.ReadInt32();
        LayerTableOffset = binaryReader.ReadInt32();
        LayerTableEnd = binaryReader.ReadInt32();
        LayerCount = binaryReader.ReadInt32();
        SecondPreviewOffset = binaryReader.ReadInt32();
        PrintTime = binaryReader.ReadInt32();
        ProjectType = binaryReader.ReadInt32();
        ExtendedSettingsOffset = binaryReader.ReadInt32();
        ExtendedBlockSize = binaryReader.ReadInt32();
        AntiAliasingLevel = binaryReader.ReadInt32();
        LightPwm = binaryReader.ReadInt16();
        BottomLightPwm = binaryReader.ReadInt16();
        Reserved4 = binaryReader.ReadInt32();
        Reserved5 = binaryReader.ReadInt32();
        // The extra int exists only in version 2 and later; skipping this read would shift every
        // later field.
        if (Version > 1)
            ExtendedReserved = binaryReader.ReadInt32();
        // LayerTableOffset holds the header size, so this seek lands on the first preview's
        // descriptor.
        s.Position = LayerTableOffset;
        PreviewOneWidth = binaryReader.ReadInt32();
        PreviewOneHeight = binaryReader.ReadInt32();
        PreviewOneOffset = binaryReader.ReadInt32();
        PreviewOneLength = binaryReader.ReadInt32();
        // The 16 padding bytes of the descriptor are read and discarded.
        binaryReader.ReadBytes(16);
        // Width, height, offset and length come straight from the file, so they are range-checked
        // before seeking or allocating.
        CheckPreviewBounds(s, PreviewOneWidth, PreviewOneHeight, PreviewOneOffset, PreviewOneLength);
        s.Position = PreviewOneOffset;
        PreviewOneData = binaryReader.ReadBytes(PreviewOneLength);
        // The run-encoded bytes are decoded to the stored width and height and wrapped as a
        // Bgra8888 bitmap. The bitmap is added to the list GetBitmaps returns.
        SkiaSharp.SKBitmap sKBitmap = SkiaHelpers.CreateBitmapFromBytes(PixelRunCodec.DecodeRgb555Runs(PreviewOneData, PreviewOneWidth, PreviewOneHeight), PreviewOneWidth, PreviewOneHeight, new SkiaSharp.SKColorType?(SkiaSharp.SKColorType.Bgra8888));
        GetBitmaps().Add(sKBitmap);
        s.Position = SecondPreviewOffset;
        PreviewTwoWidth = binaryReader.ReadInt32();
        PreviewTwoHeight = binaryReader.ReadInt32();
        PreviewTwoOffset = binaryReader.ReadInt32();
        PreviewTwoLength = binaryReader.ReadInt32();
        binaryReader.ReadBytes(16);
        CheckPreviewBounds(s, PreviewTwoWidth, PreviewTwoHeight, PreviewTwoOffset, PreviewTwoLength);
        s.Position = PreviewTwoOffset;
        PreviewTwoData = binaryReader.ReadBytes(PreviewTwoLength);
        SkiaSharp.SKBitmap sKBitmap2 = SkiaHelpers.CreateBitmapFromBytes(PixelRunCodec.DecodeRgb555Runs(PreviewTwoData, PreviewTwoWidth, PreviewTwoHeight), PreviewTwoWidth, PreviewTwoHeight, new SkiaSharp.SKColorType?(SkiaSharp.SKColorType.Bgra8888));
        GetBitmaps().Add(sKBitmap2);
        // No seek comes before this block. It relies on the extended block directly following the
        // second preview's data, which is where the stream stands after that read.
        if (Version > 1)
        {
            BottomLiftDistance = binaryReader.ReadSingle();
            BottomLiftSpeed = binaryReader.ReadSingle();
            LiftDistance = binaryReader.ReadSingle();
            LiftSpeed = binaryReader.ReadSingle();
            RetractSpeed = binaryReader.ReadSingle();
            VolumeMl = binaryReader.ReadSingle();
            WeightG = binaryReader.ReadSingle();
            CostDollars = binaryReader.ReadSingle();
            BottomLightOffDelay = binaryReader.ReadSingle();
            LightOffDelay = binaryReader.ReadSingle();
            BottomLayerCount = binaryReader.ReadInt32();
            Reserved6 = binaryReader.ReadInt32();
            Reserved7 = binaryReader.ReadInt32();
            Reserved8 = binaryReader.ReadInt32();
            Reserved9 = binaryReader.ReadInt32();
        }
        s.Position = LayerTableEnd;
        // Geometry is passed as bed size in mm, resolution in pixels, and layer count.
        SetSliceGeometry(BedWidthMm, BedHeightMm, ResolutionX, ResolutionY, LayerCount);
    }

    /// <summary>
    /// Width × height × 4 is computed in long so that a large product fails the check instead of
    /// overflowing int. The data must lie fully inside the stream: for example, offset = Length -
    /// 10 with length 20 throws.
    /// </summary>
    private static void CheckPreviewBounds(Stream s, int width, int height, int offset, int length)
    {
        if (width < 0 || height < 0 || (long)width * height * 4 > int.MaxValue)
            throw new InvalidDataException("Invalid preview dimensions.");
        if (offset < 0 || length < 0 || offset > s.Length || length > s.Length - offset)
            throw new InvalidDataException("Invalid preview data location.");
    }

    /// <summary>
    /// Builds a record whose z is the middle of the layer: with a height of 0.05 and index 2, z =
    /// 0.025 + 0.1 = 0.125. Exposure and off delay are passed as 0. The record writes itself using
    /// this file's settings and is then added to Slices.
    /// </summary>
    protected override void WriteLayer(Stream s, int layerIndex)
    {
        BinRecord record = new BinRecord(layerIndex, 0.5f * LayerHeightMm + layerIndex * LayerHeightMm, LayerHeightMm, 0.0f, 0.0f);
        record.WriteTo(s, this);
        Slices.Add(record);
    }
}
[MenuItem("Save", CommandCategory.File, "Save your work as the current file. Gives the ability to enter a filename if the current work hasn't been saved yet.", 0)]
internal sealed class SaveCommand : DocumentBase
{
    public SaveCommand()
      : base(StringPool.GetString(313776085))
    {
        SetTag(StringPool.GetString(313726208));
        SetDescription(StringPool.GetString(313726208));
        SetItemType(typeof(PolygonSample2));
        SetKey(MiteZa.fservices.KeyService.FKey.F1 | MiteZa.fservices.KeyService.FKey.F15 | MiteZa.fservices.KeyService.FKey.A | MiteZa.fservices.KeyService.FKey.Control);
        SetCategory(ResourceStrings.ResourceString313726208());
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName() => ResourceStrings.ResourceString313726208();

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolDescription() => ResourceStrings.ResourceString313726208();

    /// <summary>
    /// Sets two static export flags and then raises the change event. The flags must be set first,
    /// because OnChanged runs the export that reads them.
    /// </summary>
    public void NotifyChanged(bool saveRequested, bool refreshRequested)
    {
        FileImportExport.ResetAfterExport = saveRequested;
        FileImportExport.RefreshRequested = refreshRequested;
        RaiseChanged(EventArgs.Empty);
    }

    /// <summary>
    /// With no models it only shows a message. For one specific white label with model data loaded,
    /// it hands off to the generic toolbar command. With a current file path it exports to that
    /// path silently. Otherwise it asks for a file name.
    /// </summary>
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        if (PrintSession.Models.Count == 0)
        {
            AppBootstrap.GetLogger().ShowMessage(ResourceStrings.ResourceText261());
        }
        else
        {
            if (UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.DordaNor && ModelCacheLoader.GetModelData() != null)
            {
                ToolbarCommands.Generic.RaiseChanged(new EventArgs());
            }
            else if (!string.IsNullOrEmpty(FileImportExport.GetCurrentFilePath()))
            {
                FileImportExport.ExportFile(FileImportExport.GetCurrentFilePath(), false, false);
            }
            else
                using (DialogBase saveFileDialog = AppBootstrap.ResourceProvider.GetLogger())
                {
                    saveFileDialog.SetTitle(ResourceStrings.ResourceString313726208());
                    saveFileDialog.SetFilter(AppBootstrap.GetLanguageItems(), false);
                    // The last filter index is restored from app settings. It is stored back only
                    // when the dialog is confirmed, so cancelling keeps the previous choice.
                    saveFileDialog.SetFilterIndex(PrintSession.GetAppSettings().SaveDialogFilterIndex);
                    if (saveFileDialog.ShowDialog())
                    {
                        PrintSession.GetAppSettings().SaveDialogFilterIndex = saveFileDialog.GetFilterIndex();
                        FileImportExport.ExportFile(saveFileDialog.GetFileName(), false, false);
                    }
                }
        }
    }
}

/*
 * Turns a slicer's machine and print-profile settings into a Chitubox header, preview images and
 * per-layer slices, and also reads such a file back into the same properties. On export, the full
 * constructor fills the properties and LoadSlices appends CtbLayer objects. PrepareOutputFolder
 * then opens an FCtbWriter and writes the header and previews, ProcessLayer passes each layer the
 * output stream, and Finish closes the writer. On import, ImportFiles calls WriteBody to open an
 * FCtbReader and load the header and previews, calls WriteLayer once per layer, then calls
 * OnAfterImport to close the reader. The writer and reader fields are the shared state, and each
 * stays null until the method that opens it has run.
 */
using SyleLia;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ComponentModel;

/// <summary>Chitubox implementation of the PrintFile</summary>
internal sealed class CtbProject : FileExporter
{
    /// <summary>
    /// Number of layers per cache subfolder; SetDebugLogging divides TotalLayerNum by it to decide
    /// how many numbered folders to create. It is static and writable, so a change affects every
    /// instance created afterwards.
    /// </summary>
    public static int LogLayerInterval = 30;

    #region PrintFile Properties
    #region OtherFileProperties
    /// <summary>
    /// Each property below wraps the private field of the same name and carries localized category
    /// and description attributes. PrepareOutputFolder copies every one into FCtbFileHead, and
    /// WriteBody copies them back in the same set.
    /// </summary>
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("machineSizeX")]
    public float MachineSizeX { get { return machineSizeX; } set { machineSizeX = value; } }
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("machineSizeY")]
    public float MachineSizeY { get { return machineSizeY; } set { machineSizeY = value; } }
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("machineSizeZ")]
    public float MachineSizeZ { get { return machineSizeZ; } set { machineSizeZ = value; } }

    [LocalizedCategory("Movement")]
    [LocalizedDescription("layerHeight")]
    public float LayerHeight { get { return layerHeight; } set { layerHeight = value; } }

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("normalLayerExposureTime")]
    public float NormalLayerExposureTime { get { return normalLayerExposureTime; } set { normalLayerExposureTime = value; } }
    [LocalizedCategory("Exposure")]
    [LocalizedDescription("bottomLayerExposureTime")]
    public float BottomLayerExposureTime { get { return bottomLayerExposureTime; } set { bottomLayerExposureTime = value; } }
    [LocalizedCategory("Movement")]
    [LocalizedDescription("bottomLayerLiftHeight")]
    public float BottomLayerLiftHeight { get { return bottomLayerLiftHeight; } set { bottomLayerLiftHeight = value; } }
    [LocalizedCategory("Movement")]
    [LocalizedDescription("bottomLayerLiftSpeed")]
    public float BottomLayerLiftSpeed { get { return bottomLayerLiftSpeed; } set { bottomLayerLiftSpeed = value; } }
    [LocalizedCategory("Movement")]
    [LocalizedDescription("normalLayerLiftHeight")]
    public float NormalLayerLiftHeight { get { return normalLayerLiftHeight; } set { normalLayerLiftHeight = value; } }
    [LocalizedCategory("Movement")]
    [LocalizedDescription("normalLayerLiftSpeed")]
    public float NormalLayerLiftSpeed { get { return normalLayerLiftSpeed; } set { normalLayerLiftSpeed = value; } }
    [LocalizedCategory("Movement")]
    [LocalizedDescription("normalLayerDropSpeed")]
    public float NormalLayerDropSpeed { get { return normalLayerDropSpeed; } set { normalLayerDropSpeed = value; } }

    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("volume")]
    public float Volume { get { return volume; } set { volume = value; } }
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("weight")]
    public float Weight { get { return weight; } set { weight = value; } }
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("price")]
    public float Price { get { return price; } set { price = value; } }

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("normalLayerLightOffTime")]
    public float NormalLayerLightOffTime { get { return normalLayerLightOffTime; } set { normalLayerLightOffTime = value; } }
    [LocalizedCategory("Exposure")]
    [LocalizedDescription("bottomLayerLightOffTime")]
    public float BottomLayerLightOffTime { get { return bottomLayerLightOffTime; } set { bottomLayerLightOffTime = value; } }

    /// <summary>
    /// PWM values are shorts; the full constructor always sets both to 255 regardless of the
    /// profile.
    /// </summary>
    [LocalizedCategory("Exposure")]
    [LocalizedDescription("normalLayerPWM")]
    public short NormalLayerPWM { get { return normalLayerPWM; } set { normalLayerPWM = value; } }
    [LocalizedCategory("Exposure")]
    [LocalizedDescription("bottomLayerPWM")]
    public short BottomLayerPWM { get { return bottomLayerPWM; } set { bottomLayerPWM = value; } }

    [LocalizedCategory("Movement")]
    [LocalizedDescription("bottomLayerLiftHeight2")]
    public float BottomLayerLiftHeight2 { get { return bottomLayerLiftHeight2; } set { bottomLayerLiftHeight2 = value; } }
    [LocalizedCategory("Movement")]
    [LocalizedDescription("bottomLayerLiftSpeed2")]
    public float BottomLayerLiftSpeed2 { get { return bottomLayerLiftSpeed2; } set { bottomLayerLiftSpeed2 = value; } }
    [LocalizedCategory("Movement")]
    [LocalizedDescription("normalLayerLiftHeight2")]
    public float NormalLayerLiftHeight2 { get { return normalLayerLiftHeight2; } set { normalLayerLiftHeight2 = value; } }
    [LocalizedCategory("Movement")]
    [LocalizedDescription("normalLayerLiftSpeed2")]
    public float NormalLayerLiftSpeed2 { get { return normalLayerLiftSpeed2; } set { normalLayerLiftSpeed2 = value; } }
    [LocalizedCategory("Movement")]
    [LocalizedDescription("normalLayerDropHeight2")]
    public float NormalLayerDropHeight2 { get { return normalLayerDropHeight2; } set { normalLayerDropHeight2 = value; } }
    [LocalizedCategory("Movement")]
    [LocalizedDescription("normalLayerDropSpeed2")]
    public float NormalLayerDropSpeed2 { get { return normalLayerDropSpeed2; } set { normalLayerDropSpeed2 = value; } }
    [LocalizedCategory("Movement")]
    [LocalizedDescription("bottomLayerDropSpeed")]
    public float BottomLayerDropSpeed { get { return bottomLayerDropSpeed; } set { bottomLayerDropSpeed = value; } }
    [LocalizedCategory("Movement")]
    [LocalizedDescription("bottomLayerDropSpeed2")]
    public float BottomLayerDropSpeed2 { get { return bottomLayerDropSpeed2; } set { bottomLayerDropSpeed2 = value; } }
    [LocalizedCategory("Movement")]
    [LocalizedDescription("bottomLayerDropHeight2")]
    public float BottomLayerDropHeight2 { get { return bottomLayerDropHeight2; } set { bottomLayerDropHeight2 = value; } }

    [LocalizedCategory("Exposure")]
    [LocalizedDescription("restTimeBeforeLift")]
    public float RestTimeBeforeLift { get { return restTimeBeforeLift; } set { restTimeBeforeLift = value; } }
    [LocalizedCategory("Exposure")]
    [LocalizedDescription("restTimeAfterRetract")]
    public float RestTimeAfterRetract { get { return restTimeAfterRetract; } set { restTimeAfterRetract = value; } }
    [LocalizedCategory("Exposure")]
    [LocalizedDescription("restTimeAfterLift")]
    public float RestTimeAfterLift { get { return restTimeAfterLift; } set { restTimeAfterLift = value; } }

    /// <summary>
    /// Filled by casting profile.TransitionLayers from an int, so in an unchecked context a value
    /// above 32767 wraps instead of failing.
    /// </summary>
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("transitionLayerNum")]
    public short TransitionLayerNum { get { return transitionLayerNum; } set { transitionLayerNum = value; } }
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("bottomLayerNum")]
    public uint BottomLayerNum { get { return bottomLayerNum; } set { bottomLayerNum = value; } }
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("resolutionX")]
    public uint ResolutionX { get { return resolutionX; } set { resolutionX = value; } }
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("resolutionY")]
    public uint ResolutionY { get { return resolutionY; } set { resolutionY = value; } }
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("totalLayerNum")]
    public uint TotalLayerNum { get { return totalLayerNum; } set { totalLayerNum = value; } }
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("printTime")]
    public uint PrintTime { get { return printTime; } set { printTime = value; } }
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("isMirror")]
    public bool IsMirror { get { return isMirror; } set { isMirror = value; } }
    [LocalizedCategory("OtherFileProperties")]
    [LocalizedDescription("machineType")]
    public string MachineType { get { return machineType; } set { machineType = value; } }

    #endregion
    #endregion

    #region Properties
    /// <summary>
    /// Defaults that stay in effect for an instance built from a file path alone, until WriteBody
    /// overwrites them from the file header.
    /// </summary>
    private float machineSizeX = 68.04f;
    private float machineSizeY = 120.96f;
    private float machineSizeZ = 150.00f;
    private float layerHeight = 0.05f;
    private float normalLayerExposureTime = 6.0f;
    private float bottomLayerExposureTime = 50.0f;
    private float bottomLayerLiftHeight = 5.0f;
    private float bottomLayerLiftSpeed = 65.0f;
    private float normalLayerLiftHeight = 5.0f;
    private float normalLayerLiftSpeed = 65.0f;
    private float normalLayerDropSpeed = 150.00f;
    private float volume = 0;
    private float weight = 0;
    private float price = 0;
    private float normalLayerLightOffTime = 0;
    private float bottomLayerLightOffTime = 0;
    private short normalLayerPWM = 255;
    private short bottomLayerPWM = 255;
    private float bottomLayerLiftHeight2 = 0;
    private float bottomLayerLiftSpeed2 = 0;
    private float normalLayerLiftHeight2 = 0;
    private float normalLayerLiftSpeed2 = 0;
    private float normalLayerDropHeight2 = 0;
    private float normalLayerDropSpeed2 = 0;
    private float bottomLayerDropSpeed = 150.00f;
    private float bottomLayerDropSpeed2 = 0;
    private float bottomLayerDropHeight2 = 0;
    private float restTimeBeforeLift = 0;
    private float restTimeAfterRetract = 0;
    private float restTimeAfterLift = 0;
    private short transitionLayerNum = 0;
    private uint bottomLayerNum = 8;
    private uint resolutionX = 1440;
    private uint resolutionY = 2560;
    private uint totalLayerNum = 0;
    private uint printTime = 0;
    private bool isMirror = false;
    private string machineType = "";

    /// <summary>Writer used for writing</summary>
    [Browsable(false)]
    private SyleLia.FCtbWriter writer = null;
    /// <summary>Reader used for reading</summary>
    [Browsable(false)]
    private SyleLia.FCtbReader reader = null;
    /// <summary>
    /// Bottom-layer off and rest times in seconds, set by the full constructor; PrepareOutputFolder
    /// does not copy these three into the header.
    /// </summary>
    [Browsable(false)]
    public float bottomLayerOffTimeBetween = 0f;
    [Browsable(false)]
    public float bottomRestBeforeLift = 0f;
    [Browsable(false)]
    public float bottomRestAfterLift = 0f;

    /// <summary>
    /// Passed to every CtbLayer created here; SetDebugLogging is the only place it changes.
    /// </summary>
    private bool useDiskCache = false;
    #endregion

    #region Constructs
    /// <summary>
    /// Export constructor. It converts machine and profile values into header units, stores two
    /// resized copies of the preview image, and finally enables the disk cache when
    /// ShouldUseDiskCache returns true for the layer count.
    /// </summary>
    public CtbProject(string filePath, MiteZa.fsettings.Machine machine, MiteZa.fsettings.PrintProfile profile, SkiaSharp.SKBitmap preview, int layerCount, float volumeMm3) :
        base(machine, profile, filePath)
    {
        SetIsPrepared(false);

        // Init preview 
        this.SetFilePath(filePath, "Chitubox prz");
        // The 400x300 copy is added before the 200x125 copy, and PrepareOutputFolder encodes
        // bitmaps in list order.
        this.GetBitmaps().Add(SkiaHelpers.ResizeBitmap(preview, 400, 300));
        this.GetBitmaps().Add(SkiaHelpers.ResizeBitmap(preview, 200, 125));


        MachineSizeX = machine.SizeX;
        MachineSizeY = machine.SizeY;
        MachineSizeZ = machine.SizeZ;
        LayerHeight = profile.GetLayerThicknessMm();
        // Profile times are divided by 1000, so a profile value of 6000 becomes 6.0 in the header;
        // the same conversion applies to every time below.
        NormalLayerExposureTime = profile.ExposureTime / 1000f;
        BottomLayerExposureTime = profile.ExposureTimeBottom / 1000f;
        // With two-stage lifting the header's single lift height is the sum of both stages, e.g. 2
        // + 5 = 7, while the second stage alone is stored again in NormalLayerLiftHeight2.
        NormalLayerLiftHeight = profile.ZLiftDistance;
        if (profile.TwoStageLifting)
            NormalLayerLiftHeight += profile.ZLiftDistanceFast;
        NormalLayerLiftSpeed = profile.ZLiftSpeed;
        // With two-stage lifting the fast retract speed replaces the single drop speed, and the
        // normal retract speed moves to NormalLayerDropSpeed2.
        NormalLayerDropSpeed = profile.ZLiftSpeedRetract;
        if (profile.TwoStageLifting)
            NormalLayerDropSpeed = profile.ZLiftSpeedRetractFast;
        // Bottom layers follow the same rule as normal layers: the distances are summed when
        // two-stage lifting is on.
        BottomLayerLiftHeight = profile.ZLiftDistanceBottom;
        if (profile.TwoStageLifting)
            BottomLayerLiftHeight += profile.ZLiftDistanceFastBottom;

        BottomLayerLiftSpeed = profile.ZLiftSpeedBottom;
        BottomLayerDropSpeed = profile.ZLiftSpeedRetractBottom;
        if (profile.TwoStageLifting)
            BottomLayerDropSpeed = profile.ZLiftSpeedRetractFastBottom;
        
        // Dividing mm³ by 1000 gives cm³, so 12500 mm³ becomes 12.5. Weight is density times that
        // value, and price is Cost/1000 times it, e.g. 30 / 1000 * 12.5 = 0.375.
        Volume = volumeMm3 / 1000f;
        Weight = profile.Density * Volume;
        Price = profile.Cost / 1000f * Volume;
        NormalLayerLightOffTime = 0;
        BottomLayerLightOffTime = 0;
        NormalLayerPWM = 255;
        BottomLayerPWM = 255;

        if (profile.TwoStageLifting)
        {
            NormalLayerLiftHeight2 = profile.ZLiftDistanceFast;
            NormalLayerLiftSpeed2 = profile.ZLiftSpeedFast;
            NormalLayerDropHeight2 = profile.ZLiftDistanceRetractSlow;
            NormalLayerDropSpeed2 = profile.ZLiftSpeedRetract;

            BottomLayerLiftHeight2 = profile.ZLiftDistanceFastBottom;
            BottomLayerLiftSpeed2 = profile.ZLiftSpeedFastBottom;
            BottomLayerDropSpeed2 = profile.ZLiftSpeedRetractBottom;
            BottomLayerDropHeight2 = profile.ZLiftDistanceRetractSlowBottom;
        }
        else
        {
            // Without two-stage lifting every second-stage value is zeroed rather than left at a
            // previous value.
            NormalLayerLiftHeight2 = 0;
            NormalLayerLiftSpeed2 = 0;
            NormalLayerDropHeight2 = 0;
            NormalLayerDropSpeed2 = 0;
            
            BottomLayerLiftHeight2 = 0;
            BottomLayerLiftSpeed2 = 0;
            BottomLayerDropSpeed2 = 0;
            BottomLayerDropHeight2 = 0;
        }

        // RestTimeAfterRetract takes the profile's off time between layers; the bottom variant
        // goes to bottomLayerOffTimeBetween instead.
        RestTimeAfterRetract = profile.ExposureOffTimeBetweenLayers / 1000f;
        RestTimeBeforeLift = profile.RestTimeBeforeLift / 1000f;
        RestTimeAfterLift = profile.RestTimeAfterLift / 1000f;

        bottomLayerOffTimeBetween = profile.ExposureOffTimeBetweenLayersBottom / 1000f;
        bottomRestBeforeLift = profile.RestTimeBeforeLiftBottom / 1000f;
        bottomRestAfterLift = profile.RestTimeAfterLiftBottom / 1000f;

        TransitionLayerNum = (short)profile.TransitionLayers;
        BottomLayerNum = (uint)profile.ExposureNrOfBottomLayers;
        ResolutionX = (uint)machine.PixelsX;
        ResolutionY = (uint)machine.PixelsY;
        TotalLayerNum = (uint)layerCount;
        // PrintTime comes from the profile's calculation for this machine and layer count,
        // truncated to whole seconds by the uint cast.
        PrintTime = (uint)profile.CalculatePrintSeconds(machine, layerCount);
        
        MachineType = machine.Name;

        // Must come after TotalLayerNum is set, because SetDebugLogging uses it to count the cache
        // folders it creates.
        this.SetDebugLogging(ShouldUseDiskCache(layerCount));
    }
    /// <summary>
    /// Import constructor. It leaves every property at its field default until WriteBody reads the
    /// header.
    /// </summary>
    public CtbProject(string filePath) :
        base(filePath)
    {
    }
    #endregion

    #region Methods
    /// <summary>
    /// The app setting decides first: Always returns true and None returns false. Any other mode
    /// falls back to a threshold, so 500 layers gives false and 501 gives true.
    /// </summary>
    public bool ShouldUseDiskCache(int layerCount) 
    {
        // Check if SliceDiskCacheMode is set
        if (PrintSession.GetAppSettings().SliceDiskCacheMode == MiteZa.fsettings.SliceDiskCacheMode.Always)
            return true;
        if (PrintSession.GetAppSettings().SliceDiskCacheMode == MiteZa.fsettings.SliceDiskCacheMode.None)
            return false;

        // Check threshold layers
        return layerCount > 500;
    }

    public override void LoadSlices(System.Collections.Generic.List<Layer> layers)
    {
        // Each incoming layer is appended after any slices already present, and its index is the
        // slice count at that moment.
        foreach (Layer layer in layers)
        {
            // Set light off time
            float lightOffTime;
            // The first BottomLayerNum slices get the bottom light-off time. With the default of
            // 8, slices created at counts 0 through 7 use BottomLayerLightOffTime and slice 8
            // onward uses the normal value.
            if (this.Slices.Count < BottomLayerNum)
                lightOffTime = BottomLayerLightOffTime;
            else
                lightOffTime = NormalLayerLightOffTime;

            // Convert
            CtbLayer ctbLayer = new CtbLayer(this.Slices.Count, layer.ZMmTop, layer.TMm, layer.ExposureTimeSeconds, lightOffTime, GetJobId(), useDiskCache);
            // The layer's parts are handed to the new CtbLayer before it is added, so Slices only
            // ever holds layers that already have their parts.
            ctbLayer.AssignParts(layer.GetParts());
            this.Slices.Add(ctbLayer);
        }
    }

    /// <summary>
    /// Despite its name, this method switches the disk cache. When enabled it creates a folder
    /// named after the job id, with numbered subfolders 0 through TotalLayerNum / LogLayerInterval.
    /// For 95 layers and an interval of 30, that gives 95 / 30 + 1 = 4 folders, numbered 0 to 3.
    /// </summary>
    public void SetDebugLogging(bool enabled) 
    {
        useDiskCache = enabled;
        if (useDiskCache) 
        {
            StorageHelper.TryCreateSubDirectory(GetJobId().ToString());
            for (int folderCount = (int)TotalLayerNum / LogLayerInterval + 1, folder = 0; folder < folderCount; folder++)
                StorageHelper.TryCreateSubDirectory(GetJobId().ToString() + FileSystemUtils.GetDirectorySeparator() + folder.ToString() + FileSystemUtils.GetDirectorySeparator());
        }
    }

    /// <summary>
    /// Must run before ProcessLayer and Finish, since it is the only place the writer is created.
    /// Any existing file at FilePath is deleted first, so the output always starts empty.
    /// </summary>
    public override void PrepareOutputFolder()
    {
        // Delete file if exits
        if (File.Exists(FilePath))
            File.Delete(FilePath);

        // Open File
        writer = new SyleLia.FCtbWriter();
        // The result is only logged; the method continues to the header and preview steps whether
        // or not the open succeeded.
        bool opened = writer.Open(FilePath);
        DebugDraw.LogDebugOutput("FCtbWriter.Open(): " + FilePath + " - " + opened.ToString());

        // Encode header
        using (FCtbFileHead head = new FCtbFileHead())
        {
            // Every header property is copied into the FCtbFileHead before PreTreatment is called,
            // because the writer consumes the head only at that call. The head is disposed when
            // the using block ends.
            head.machineSizeX = MachineSizeX;
            head.machineSizeY = MachineSizeY;
            head.machineSizeZ = MachineSizeZ;
            head.layerHeight = LayerHeight;
            head.normalLayerExposureTime = NormalLayerExposureTime;
            head.bottomLayerExposureTime = BottomLayerExposureTime;
            head.bottomLayerLiftHeight = BottomLayerLiftHeight;
            head.bottomLayerLiftSpeed = BottomLayerLiftSpeed;
            head.normalLayerLiftHeight = NormalLayerLiftHeight;
            head.normalLayerLiftSpeed = NormalLayerLiftSpeed;
            head.normalLayerDropSpeed = NormalLayerDropSpeed;
            head.volume = Volume;
            head.weight = Weight;
            head.price = Price;
            head.normalLayerLightOffTime = NormalLayerLightOffTime;
            head.bottomLayerLightOffTime = BottomLayerLightOffTime;
            head.normalLayerPWM = NormalLayerPWM;
            head.bottomLayerPWM = BottomLayerPWM;
            head.bottomLayerLiftHeight2 = BottomLayerLiftHeight2;
            head.bottomLayerLiftSpeed2 = BottomLayerLiftSpeed2;
            head.normalLayerLiftHeight2 = NormalLayerLiftHeight2;
            head.normalLayerLiftSpeed2 = NormalLayerLiftSpeed2;
            head.normalLayerDropHeight2 = NormalLayerDropHeight2;
            head.normalLayerDropSpeed2 = NormalLayerDropSpeed2;
            head.bottomLayerDropSpeed = BottomLayerDropSpeed;
            head.bottomLayerDropSpeed2 = BottomLayerDropSpeed2;
            head.bottomLayerDropHeight2 = BottomLayerDropHeight2;
            head.restTimeBeforeLift = RestTimeBeforeLift;
            head.restTimeAfterRetract = RestTimeAfterRetract;
            head.restTimeAfterLift = RestTimeAfterLift;
            head.transitionLayerNum = TransitionLayerNum;
            head.bottomLayerNum = BottomLayerNum;
            head.resolutionX = ResolutionX;
            head.resolutionY = ResolutionY;
            head.totalLayerNum = TotalLayerNum;
            head.printTime = PrintTime;
            head.MachineType = MachineType;
            bool prepared = writer.PreTreatment(head);
            DebugDraw.LogDebugOutput("FCtbWriter.PreTreatment(): " + prepared.ToString());
        }
        // Preview
        List<FCtbPrevImageData> previews = new List<FCtbPrevImageData>();
        // Each stored bitmap is converted to run-length RGB555 data. Item1 of the returned pair
        // holds the run lengths and Item2 the colors, and both are stored with the bitmap's size.
        foreach (SkiaSharp.SKBitmap bitmap in this.GetBitmaps())
        {
            Tuple<List<uint>, List<uint>> runs = PixelRunCodec.SplitRgb555Runs(SkiaHelpers.GetPixelBytes(bitmap, false), true);
            FCtbPrevImageData preview = new FCtbPrevImageData();
            preview.ImageDataLength = runs.Item1;
            preview.ImageDataColor = runs.Item2;
            preview.ImageWidth = (uint)bitmap.Width;
            preview.ImageHeight = (uint)bitmap.Height;
            previews.Add(preview);
        }

        // Encode preview
        bool previewWritten = writer.Preview(previews);
        // The preview objects are disposed only after writer.Preview has returned, so the writer
        // has to be done with them by then.
        foreach (FCtbPrevImageData preview in previews)
            preview.Dispose();
        DebugDraw.LogDebugOutput("FCtbWriter.Preview(): " + previewWritten.ToString());
    }

    protected override void WriteHeader(Stream stream)
    {
    }


    /// <summary>
    /// Looks up the slice whose zero-based number matches layerIndex and lets it read from the
    /// output file stream. If no slice matches, nothing is written; if the match is not a CtbLayer,
    /// the cast throws.
    /// </summary>
    protected override void ProcessLayer(int layerIndex)
    {
        CtbLayer ctbLayer = (CtbLayer)(object)Slices.FirstOrDefault(new Func<Layer, bool>((layer) => layer.LayerNrZeroBased == layerIndex));
        if (ctbLayer == null)
            return;

        ctbLayer.ReadFrom(fileStream, this);
    }

    /// <summary>
    /// Requires PrepareOutputFolder to have run, because writer is dereferenced here. It reports
    /// full progress (SliceCount of SliceCount) before closing the file.
    /// </summary>
    public override void Finish()
    {
        Logger.Write(SliceCount, SliceCount, ResourceStrings.GetString204() + "__preview__" + ResourceStrings.ResourceString313703996());

        // Close file
        bool closed = writer.PostProcess();
        System.Console.WriteLine("FCtbWriter.PostProcess(): " + closed.ToString());

        // The writer is disposed but the field still refers to it afterwards, so GetWriter returns
        // the disposed object.
        writer.Dispose();
    }


    /// <summary>
    /// Returns null until PrepareOutputFolder has created the writer.
    /// </summary>
    public SyleLia.FCtbWriter GetWriter()
    {
        return this.writer;
    }

    /// <summary>
    /// Returns null until WriteBody has created the reader.
    /// </summary>
    public SyleLia.FCtbReader GetReader()
    {
        return this.reader;
    }

    #endregion

    #region ZCDecoderAction 
    /// <summary>
    /// The header is read first, then each layer in order. If cancelled, the layer loop stops and
    /// OnAfterImport still closes the reader.
    /// </summary>
    public override void ImportFiles(Func<bool> isCancelled)
    {
        // Progress starts at 0 of SliceCount before the header is read.
        Logger.Write(0, SliceCount, ResourceStrings.ResourceString313703345());
        // WriteBody opens the reader and loads the header first, so LayerHeight and the disabled
        // disk cache are in place before any WriteLayer call.
        WriteBody(null);

        // Layer
        for (int i = 0; i < SliceCount; i++)
        {
            // Cancel ?
            if (isCancelled())
                break;

            // Load layer
            WriteLayer(null, i);
            // Progress is reported after each layer has been loaded, with the index of that layer.
            Logger.Write(i, SliceCount, ResourceStrings.ResourceString313703327());
        }

        // Reached both after the last layer and after a cancellation break, so the reader is
        // closed in both cases.
        OnAfterImport();
    }

    /// <summary>Called on file open, is used to load the header and the preview</summary>
    /// <param name="stream"></param>
    protected override void WriteBody(Stream stream)
    {
        // Open File
        reader = new SyleLia.FCtbReader();
        // The open result is written to the console and not acted on; the header and preview reads
        // follow regardless.
        bool opened = reader.Open(FilePath);
        Console.WriteLine("FCtbReader.Open(): " + FilePath + " - " + opened.ToString());

        // Read Header
        using (FCtbFileHead head = new FCtbFileHead())
        {
            bool prepared = reader.PreTreatment(head);
            DebugDraw.LogDebugOutput("FCtbWriter.PreTreatment(): " + prepared.ToString());

            // Every header field is copied back into the matching property, mirroring the set
            // PrepareOutputFolder writes.
            MachineSizeX = head.machineSizeX;
            MachineSizeY = head.machineSizeY;
            MachineSizeZ = head.machineSizeZ;
            LayerHeight = head.layerHeight;
            NormalLayerExposureTime = head.normalLayerExposureTime;
            BottomLayerExposureTime = head.bottomLayerExposureTime;
            BottomLayerLiftHeight = head.bottomLayerLiftHeight;
            BottomLayerLiftSpeed = head.bottomLayerLiftSpeed;
            NormalLayerLiftHeight = head.normalLayerLiftHeight;
            NormalLayerLiftSpeed = head.normalLayerLiftSpeed;
            NormalLayerDropSpeed = head.normalLayerDropSpeed;
            Volume = head.volume;
            Weight = head.weight;
            Price = head.price;
            NormalLayerLightOffTime = head.normalLayerLightOffTime;
            BottomLayerLightOffTime = head.bottomLayerLightOffTime;
            NormalLayerPWM = head.normalLayerPWM;
            BottomLayerPWM = head.bottomLayerPWM;
            BottomLayerLiftHeight2 = head.bottomLayerLiftHeight2;
            BottomLayerLiftSpeed2 = head.bottomLayerLiftSpeed2;
            NormalLayerLiftHeight2 = head.normalLayerLiftHeight2;
            NormalLayerLiftSpeed2 = head.normalLayerLiftSpeed2;
            NormalLayerDropHeight2 = head.normalLayerDropHeight2;
            NormalLayerDropSpeed2 = head.normalLayerDropSpeed2;
            BottomLayerDropSpeed = head.bottomLayerDropSpeed;
            BottomLayerDropSpeed2 = head.bottomLayerDropSpeed2;
            BottomLayerDropHeight2 = head.bottomLayerDropHeight2;
            RestTimeBeforeLift = head.restTimeBeforeLift;
            RestTimeAfterRetract = head.restTimeAfterRetract;
            RestTimeAfterLift = head.restTimeAfterLift;
            TransitionLayerNum = head.transitionLayerNum;
            BottomLayerNum = head.bottomLayerNum;
            ResolutionX = head.resolutionX;
            ResolutionY = head.resolutionY;
            TotalLayerNum = head.totalLayerNum;
            PrintTime = head.printTime;
            MachineType = head.MachineType;
        }

        // Read preview
        List<FCtbPrevImageData> previews = new List<FCtbPrevImageData>();
        // Each preview read from the file is expanded from RGB555 runs into a BGRA bitmap of the
        // stored size and appended to the bitmap list, then released.
        bool previewRead = reader.Preview(previews);
        DebugDraw.LogDebugOutput("FCtbReader.Preview(): " + previewRead.ToString());
        foreach (FCtbPrevImageData preview in previews)
        {
            SkiaSharp.SKBitmap bitmap = SkiaHelpers.CreateBitmapFromBytes(PixelRunCodec.ExpandRgb555Lists((int)preview.ImageWidth, (int)preview.ImageHeight, preview.ImageDataColor, preview.ImageDataLength),
                (int)preview.ImageWidth, (int)preview.ImageHeight, SkiaSharp.SKColorType.Bgra8888);
            this.GetBitmaps().Add(bitmap);

            preview.Dispose();
        }

        // The slice geometry is derived from the header's machine size, resolution and layer count
        // just read.
        SetSliceGeometry(MachineSizeX, MachineSizeY, (int)ResolutionX, (int)ResolutionY, (int)TotalLayerNum);
        // Imported layers never use the disk cache; this also sets useDiskCache to false for the
        // WriteLayer calls that follow.
        this.SetDebugLogging(false);
    }

    /// <summary>Read one layer from the given stream</summary>
    /// <param name="stream"></param>
    /// <param name="layerIndex"></param>
    protected override void WriteLayer(Stream stream, int layerIndex)
    {
        // Add Layer
        CtbLayer ctbLayer = new CtbLayer(layerIndex, 0.5f * LayerHeight + layerIndex * LayerHeight, LayerHeight, 0, 0, GetJobId(), useDiskCache);
        // The layer's Z value is the middle of its slab, 0.5*h + i*h, so with h = 0.05 layer 2
        // gets 0.125. Exposure and light-off are 0 here, and the layer is given this project as
        // context when it reads.
        ctbLayer.WriteTo(stream, this);
        // Slices are appended in call order, so ImportFiles' ascending loop keeps list position
        // equal to the layer index.
        this.Slices.Add(ctbLayer);
    }

    /// <summary>
    /// Closes and releases the reader. It is reached both when the import completes and when it is
    /// cancelled.
    /// </summary>
    protected override void OnAfterImport()
    {
        // Close file
        bool closed = reader.PostProcess();
        // Requires WriteBody to have opened the reader; the close result is only written to the
        // console.
        Console.WriteLine("FCtbWriter.PostProcess(): " + closed.ToString());

        reader.Dispose();
    }
    #endregion
}

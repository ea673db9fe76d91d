/*
 * Exports the scene to a resin print file through a native slicing library wrapped by
 * SlicerBridge. The full constructor copies machine, profile and model-bounds data into fields.
 * PrepareOutputFolder then passes those settings and a pinned in-memory binary STL to the slicer,
 * and ProcessLayer hands each loaded slice over. Finish waits for slicing, has the library write
 * the file and releases native and pinned memory. WriteBody reopens the written file and reads its
 * settings back into the read-only properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using MiteZa.fsettings;
using SkiaSharp;

internal sealed class ResinFileExporter : FileExporter
{
    private int exposureTime = 10;
    private string resinName = "plugin_dlpl75";
    private string profileName = "dlp_dlpl75";
    private double layerThickness = 0.1;
    private int customSetting1, customSetting2;
    private float xOffset, yOffset;
    private string description;
    private int layerCount;
    private float layerExposure;
    /// <summary>
    /// One bridge instance is shared by every stage, so PrepareOutputFolder, Finish and WriteBody
    /// all act on the same native session.
    /// </summary>
    private SlicerBridge slicer = new SlicerBridge();
    /// <summary>
    /// Allocated in PrepareOutputFolder and freed in Finish, so Finish requires PrepareOutputFolder
    /// to have run, since freeing an unallocated handle throws.
    /// </summary>
    private GCHandle stlHandle;
    private PrinterModel printerModel;
    /// <summary>
    /// These defaults survive only with the single-argument constructor; the full constructor
    /// replaces them from the model bounds.
    /// </summary>
    private float sizeX = 10.0005f, sizeY = 10.0005f, sizeZ = 1.0005f,
        centerX = 32.0005f, centerY = 20.0005f, centerZ = 1.0005f;
    private int slicingTimeout = 600000;
    private int threadCount = 2;
    public ResinFileExporter(string modelToLoad) : base(modelToLoad) { }

    public ResinFileExporter(string modelToLoad, Machine machine, PrintProfile setting, SKBitmap bitmap, int LayerLastProcessed, float exposure) : base(machine, setting, modelToLoad)
    {
        SetIsPrepared(false);
        SetFilePath(modelToLoad, "acbl");

        // setting up printer information
        printerModel = default;
        BoundingBox3 mul = PrintSession.GetModelBounds();

        // The exposure time field takes the LayerLastProcessed argument, while the exposure
        // argument goes to layerExposure at the end.
        exposureTime = LayerLastProcessed;
        resinName = "plugin_dlpl75";
        profileName = "dlp_dlpl75";

        customSetting1 = (int)setting.CustomSetting1;
        customSetting2 = (int)setting.CustomSetting2;

        // A name with at least two non-empty pipe-separated parts overrides the defaults:
        // "Foo_Bar|Resin" gives resinName "Resin" and profileName "Foo Bar|Resin". With fewer
        // parts the defaults stay.
        string[] card = setting.PName.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
        if (card.Length > 1)
        {
            resinName = card[1];
            profileName = card[0].Replace('_', ' ') + "|" + card[1];
        }

        // thickness
        layerThickness = setting.LayerThickness / 1000f;

        // model size
        sizeX = mul.Size().VectorX;
        sizeY = mul.Size().VectorY;
        sizeZ = mul.Size().Z;

        // set middle
        centerX = mul.Center().VectorX + machine.SizeX / 2f;
        // Like centerX, centerY is shifted by half the machine size: a model centered at Y 0 on a
        // machine 40 deep gets 20. centerZ stays the raw model center.
        centerY = mul.Center().VectorY + machine.SizeY / 2f;
        centerZ = mul.Center().Z;

        xOffset = 0;
        yOffset = 0;

        slicingTimeout = 600000;
        // One slicing thread here overrides the field default of two.
        threadCount = 1;
        layerExposure = exposure;
    }

    /// <summary>
    /// ReadOnly keeps these from being edited in a property grid; WriteBody refreshes them from the
    /// written file.
    /// </summary>
    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    public int ExposureTime { get => exposureTime; set => exposureTime = value; }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    public string ProfileName { get => profileName; set => profileName = value; }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    public double LayerThickness { get => layerThickness; set => layerThickness = value; }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    public float XOffset { get => xOffset; set => xOffset = value; }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    public float YOffset { get => yOffset; set => yOffset = value; }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    public string Description { get => description; set => description = value; }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    public int LayerCount { get => layerCount; set => layerCount = value; }

    [System.ComponentModel.ReadOnly(true)]
    [LocalizedCategory("OtherFileProperties")]
    public float LayerExposure { get => layerExposure; set => layerExposure = value; }

    public override void LoadSlices(List<Layer> list)
    {
        foreach (var layerobject in list)
        {
            // Each new slice is numbered by the current slice count, so numbering continues after
            // existing slices: with 3 present, two new layers get 3 and 4.
            var dup = new PixelUploader(Slices.Count, layerobject.ZMm, layerobject.TMm);
            dup.AssignParts(layerobject.GetParts());
            Slices.Add(dup);
        }
    }

    public SlicerBridge GetNativeLibrary() { return slicer; }

    public override void PrepareOutputFolder()
    {
        if (File.Exists(FilePath))
            File.Delete(FilePath);

        int c;

        // Settings reach the library in a fixed order; each return code is logged but none is
        // checked, so a failing step does not stop the export.
        c = slicer.SelectPrinterType(printerModel);
        Console.WriteLine("APPLY FILE SETTINGS EXECUTE:" + c.ToString());

        c = slicer.ApplyResinData(resinName, customSetting1, LayerThickness, customSetting2);
        DebugDraw.LogDebugOutput("EXPORT SETTINGS EXECUTE:" + c.ToString());

        c = slicer.OpenSlicerSession(ExposureTime);
        DebugDraw.LogDebugOutput("AddLastLayer EXECUTE:" + c.ToString());

        c = slicer.SetTempDirectoryPath(AppBootstrap.GetAppDataFolder());
        DebugDraw.LogDebugOutput("ADDPRINTERSETTINGS EXECUTE:" + c.ToString());

        c = slicer.SetInputFile(FilePath);
        DebugDraw.LogDebugOutput("SET FILENAME EXECUTE:" + c.ToString());

        #region --// create stream //--

        MemoryStream ms = new MemoryStream();
        // The filtered objects are serialized as one binary STL in memory, not as separate files,
        // with Z correction on.
        StlExporter ed = new StlExporter(null, null, string.Empty, new FExportStlSettings() { SeperateFiles = false, ZCorrection = true }, false, null, null);
        ed.WriteBinary(ms, FileOperationBase.GetFilteredObjects(false), FileOperationBase.GetFilteredLinkedCopies(false), true, true, false);
        ms.Position = 0;
        var byteArray = ms.ToArray();
        ms.Dispose();
        // Pinning stops the garbage collector from moving the array while native code reads from
        // its address.
        stlHandle = GCHandle.Alloc(byteArray, GCHandleType.Pinned);
        var pointer = stlHandle.AddrOfPinnedObject();

        #endregion --// create stream //--

        c = slicer.ConfigureStlAndCompensation(pointer, (uint)byteArray.Length, sizeX, sizeY, sizeZ, centerX, centerY, centerZ, XOffset, YOffset);
        DebugDraw.LogDebugOutput("METHOD setup6 EXECUTE:" + c.ToString());

        c = slicer.ApplyResinName(ProfileName);
        DebugDraw.LogDebugOutput("FILEFORMAT setup7 EXECUTE:" + c.ToString());

        c = slicer.ApplyThreadNumber(threadCount);
        DebugDraw.LogDebugOutput("INITIATE setup8 EXECUTE" + c.ToString());


    }

    protected override void ProcessLayer(int a)
    {
        // The slice is found by its zero-based layer number rather than its list position; a
        // number with no slice is ignored.
        var tmp = (PixelUploader)Slices.FirstOrDefault(c => c.LayerNrZeroBased == a);
        if (tmp == null) return;
        tmp.ReadFrom(null, this);
    }

    /// <summary>
    /// Waits up to slicingTimeout milliseconds, builds the file, then frees the native session and
    /// every pinned handle; a layer a cancelled run never reached has none.
    /// </summary>
    public override void Finish()
    {
        Logger.Write(ExposureTime, ExposureTime, ResourceStrings.GetString204() + "\r\n" + ResourceStrings.ResourceString313703996());

        int c;
        // The wait is bounded by slicingTimeout milliseconds, and the file is created afterwards
        // whatever code the wait returned.
        c = slicer.WaitForSlicing(slicingTimeout);
        DebugDraw.LogDebugOutput("MACRO 2 EXECUTE: " + c.ToString());
        c = slicer.CreatePrintFile();
        DebugDraw.LogDebugOutput("TASK 3E EXECUTE: " + c.ToString());

        // free
        slicer.DisposeSlicer();
        stlHandle.Free();
        foreach (PixelUploader i in Slices)
            if (i.pinnedHandle.IsAllocated)
                i.pinnedHandle.Free();
    }

    protected override void WriteBody(System.IO.Stream a)
    {
        // Reopens the file written by Finish and copies its stored settings into the properties
        // before closing the model session.
        slicer.LoadModelFile(FilePath);

        string tmpmaterialname = string.Empty;
        string tmpmachinename = string.Empty;
        double tmpthickness = 0;

        slicer.ReadResinInfo(ref tmpmachinename, ref tmpmaterialname, out tmpthickness);

        Description = tmpmaterialname;
        LayerThickness = tmpthickness;
        ProfileName = tmpmachinename;

        float tmpoffsetx = 0;
        float tmpoffsetY = 0;

        slicer.ReadCompensation(ref tmpoffsetx, ref tmpoffsetY);
        XOffset = tmpoffsetx;
        YOffset = tmpoffsetY;

        short tmpexpDegrees = 0;
        int tmpexptime = 0;
        float tmpexpOffset = 0;

        slicer.ReadPrintData(ref tmpexpDegrees, ref tmpexptime, ref tmpexpOffset);
        // Values map by position: the first read value becomes ExposureTime, the second LayerCount
        // and the third LayerExposure.
        ExposureTime = tmpexpDegrees;
        LayerExposure = tmpexpOffset;
        LayerCount = tmpexptime;


        slicer.CloseModelSession();
    }

    /// <summary>
    /// The file itself comes from CreatePrintFile, so header and layer writers put nothing on the
    /// stream.
    /// </summary>
    protected override void WriteLayer(Stream a, int b) { }

    protected override void WriteHeader(System.IO.Stream a) { }
}

/*
 * Holds one slice layer's print parameters and its run-length image data. The image data lives
 * either in two fields or, when shared memory is on, in storage named from a GUID, a layer group
 * and the layer number. WriteTo pulls a layer from the project's reader into this object. ReadFrom
 * pushes it to the project's writer, so the method names run opposite to the data flow.
 * EncodeLayer expands the stored runs into a full-resolution pixel buffer, and DecodeLayer splits
 * a buffer back into runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyleLia;

internal sealed class CtbLayer : SliceDataBase
{
    /// <summary>
    /// Clamped to zero or above by the constructor, but WriteTo overwrites it with the reader's
    /// value unclamped.
    /// </summary>
    public float CurrentZ;

    public float ExposureTime = 6f;

    public float LightOffTime;

    public float LiftHeight = 5f;

    public float LiftSpeed = 65f;

    public float LiftHeight2;

    public float LiftSpeed2;

    public float DropSpeed = 150f;

    public float DropHeight2;

    public float DropSpeed2;

    public float RestTimeBeforeLift;

    public float RestTimeAfterLift;

    public float RestTimeAfterRetract;

    /// <summary>
    /// Starts at 255 and is the only per-layer value, besides Z, exposure and light-off time, that
    /// ReadFrom passes to the writer.
    /// </summary>
    public float Pwm = 255f;

    /// <summary>
    /// Read and written only when useSharedMemory is false; in shared mode this field stays null.
    /// </summary>
    private List<byte> _imageDataColor;

    private List<uint> _imageDataLength;

    /// <summary>
    /// Fixed at construction and chooses, on every get and set, between the fields and
    /// StorageHelper.
    /// </summary>
    private bool useSharedMemory;

    private Guid memMapGuid;

    public uint LayerNumber;

    /// <summary>
    /// Example: z = -0.05 gives CurrentZ = 0, while the base constructor still receives -0.05.
    /// </summary>
    public CtbLayer(int currLayerIndex, float z, float layerHeight, float expoTime, float lightOff, Guid memMapId, bool useShareMem) : base(currLayerIndex, z, layerHeight, null)
    {
        CurrentZ = Math.Max(0f, z);
        ExposureTime = expoTime;
        LightOffTime = lightOff;
        LayerNumber = (uint)currLayerIndex;
        useSharedMemory = useShareMem;
        memMapGuid = memMapId;
    }

    public List<uint> GetImageDataLength()
    {
        // In shared mode each call reads the list from storage again instead of caching it.
        if (useSharedMemory)
        {
            return StorageHelper.ReadUintList(GetMemMapLengthName());
        }
        return _imageDataLength;
    }

    public void SetImageDataLength(List<uint> value)
    {
        // In shared mode the value goes only to storage, so _imageDataLength keeps whatever it
        // held before.
        if (useSharedMemory)
        {
            StorageHelper.TryWriteUintList(GetMemMapLengthName(), value);
        }
        else
        {
            _imageDataLength = value;
        }
    }

    public List<byte> GetImageDataColor()
    {
        if (useSharedMemory)
        {
            return StorageHelper.ReadBytesList(GetMemMapName());
        }
        return _imageDataColor;
    }

    public void SetImageDataColor(List<byte> value)
    {
        if (useSharedMemory)
        {
            StorageHelper.TryWriteByteList(GetMemMapName(), value);
        }
        else
        {
            _imageDataColor = value;
        }
    }

    private string GetMemMapName()
    {
        // Color and length paths differ only in their StringPool suffix, so both share the same
        // folder and layer number.
        return GetMemMapFolder() + LayerNrZeroBased.ToString() + StringPool.GetString(313568289);
    }

    private string GetMemMapLengthName()
    {
        return GetMemMapFolder() + LayerNrZeroBased.ToString() + StringPool.GetString(313568275);
    }

    private string GetMemMapFolder()
    {
        // Layers are grouped into subfolders. Example: LogLayerInterval 100 and layer 250 give
        // folder 2, so the path is the settings path, then the GUID, then 2, each followed by a
        // separator.
        int num = LayerNrZeroBased / CtbProject.LogLayerInterval;
        string text = memMapGuid.ToString() + FileSystemUtils.GetDirectorySeparator() + num.ToString() + FileSystemUtils.GetDirectorySeparator();
        return AppBootstrap.GetSettingsFilePath() + text;
    }

    public override void WriteTo(Stream stream, SliceRendererBase renderer)
    {
        // The renderer must be a CtbProject, or the cast throws InvalidCastException.
        FCtbReader fCtbReader = ((CtbProject)renderer).GetReader();
        using FCtbLayerData ctbLayerData = new FCtbLayerData((uint)LayerNrZeroBased);
        // The reader fills ctbLayerData for this layer index, and the using declaration disposes
        // it when the method returns, after its lists reach the setters.
        fCtbReader.SliceLayer(ctbLayerData);
        // Every parameter field is replaced, so the constructor's values and defaults are lost
        // after this call.
        CurrentZ = ctbLayerData.currZ;
        ExposureTime = ctbLayerData.exposureTime;
        LightOffTime = ctbLayerData.lightOffTime;
        LiftHeight = ctbLayerData.liftHeight;
        LiftSpeed = ctbLayerData.liftSpeed;
        LiftHeight2 = ctbLayerData.liftHeight2;
        LiftSpeed2 = ctbLayerData.liftSpeed2;
        DropSpeed = ctbLayerData.dropSpeed;
        DropHeight2 = ctbLayerData.dropHeight2;
        DropSpeed2 = ctbLayerData.dropSpeed2;
        RestTimeBeforeLift = ctbLayerData.restTimeBeforeLift;
        RestTimeAfterLift = ctbLayerData.restTimeAfterLift;
        RestTimeAfterRetract = ctbLayerData.restTimeAfterRetract;
        Pwm = ctbLayerData.pwm;
        SetImageDataColor(ctbLayerData.ImageDataColor);
        SetImageDataLength(ctbLayerData.ImageDataLength);
    }

    public override void ReadFrom(Stream stream, SliceRendererBase renderer)
    {
        CtbProject ctbProject = (CtbProject)renderer;
        FCtbWriter fCtbWriter = ctbProject.GetWriter();
        using FCtbLayerData ctbLayerData = new FCtbLayerData((uint)LayerNrZeroBased);
        ctbLayerData.currZ = CurrentZ;
        ctbLayerData.exposureTime = ExposureTime;
        ctbLayerData.lightOffTime = LightOffTime;
        // Lift, drop and rest values come from the project's normal-layer settings; this layer's
        // own LiftHeight, DropSpeed and similar fields are never written.
        ctbLayerData.liftHeight = ctbProject.NormalLayerLiftHeight;
        ctbLayerData.liftHeight2 = ctbProject.NormalLayerLiftHeight2;
        ctbLayerData.dropHeight2 = ctbProject.NormalLayerDropHeight2;
        ctbLayerData.liftSpeed = ctbProject.NormalLayerLiftSpeed;
        ctbLayerData.liftSpeed2 = ctbProject.NormalLayerLiftSpeed2;
        ctbLayerData.dropSpeed = ctbProject.NormalLayerDropSpeed;
        ctbLayerData.dropSpeed2 = ctbProject.NormalLayerDropSpeed2;
        ctbLayerData.restTimeBeforeLift = ctbProject.RestTimeBeforeLift;
        ctbLayerData.restTimeAfterLift = ctbProject.RestTimeAfterLift;
        ctbLayerData.restTimeAfterRetract = ctbProject.RestTimeAfterRetract;
        // Example: BottomLayerNum 4 gives layers 0 to 3 the bottom values, while layer 4 keeps the
        // normal ones set above.
        if (LayerNrZeroBased < ctbProject.BottomLayerNum)
        {
            ctbLayerData.liftHeight = ctbProject.BottomLayerLiftHeight;
            ctbLayerData.liftHeight2 = ctbProject.BottomLayerLiftHeight2;
            ctbLayerData.dropHeight2 = ctbProject.BottomLayerDropHeight2;
            ctbLayerData.liftSpeed = ctbProject.BottomLayerLiftSpeed;
            ctbLayerData.liftSpeed2 = ctbProject.BottomLayerLiftSpeed2;
            ctbLayerData.dropSpeed = ctbProject.BottomLayerDropSpeed;
            ctbLayerData.dropSpeed2 = ctbProject.BottomLayerDropSpeed2;
            ctbLayerData.restTimeBeforeLift = ctbProject.bottomRestBeforeLift;
            ctbLayerData.restTimeAfterLift = ctbProject.bottomRestAfterLift;
            // For bottom layers, the rest after retract takes the project's bottom off-time value.
            ctbLayerData.restTimeAfterRetract = ctbProject.bottomLayerOffTimeBetween;
        }
        ctbLayerData.pwm = Pwm;
        ctbLayerData.ImageDataColor = GetImageDataColor();
        ctbLayerData.ImageDataLength = GetImageDataLength();
        fCtbWriter.SliceLayer(ctbLayerData);
    }

    public override byte[] EncodeLayer(SliceRendererBase renderer, byte[] preShowCanvaByte = null)
    {
        CtbProject ctbProject = (CtbProject)renderer;
        // The width and height are cast to int, and the run lengths and colors are expanded into a
        // width by height buffer.
        return PixelRunCodec.ExpandIndexedRuns((int)ctbProject.ResolutionX, (int)ctbProject.ResolutionY, GetImageDataLength(), GetImageDataColor());
    }

    public override void DecodeLayer(byte[] buffer, SliceRendererBase renderer)
    {
        // The result is discarded; the cast only makes a non-CtbProject renderer throw before any
        // data changes.
        _ = (CtbProject)renderer;
        // Item1 holds the run lengths and Item2 the colors, which is why they go to the setters
        // crosswise.
        Tuple<List<uint>, List<byte>> tuple = PixelRunCodec.SplitRuns(buffer);
        SetImageDataColor(tuple.Item2);
        SetImageDataLength(tuple.Item1);
    }
}

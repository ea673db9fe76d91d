/*
 * Holds one print layer's parameters and its run-length-encoded image, and converts both to and
 * from a big-endian binary record. WriteTo reads the record from a stream into the fields and the
 * base slice data, and ReadFrom writes the same fields back in the same order, so the two
 * sequences must change together. DecodeLayer run-length-encodes a byte-per-pixel image into slice
 * data framed by the 0x55 magic byte and a trailing complement-sum checksum, and stores its
 * length. EncodeLayer checks that frame and expands the runs back into pixels. The profile
 * constructor fills the parameters from a print profile, using the bottom-layer values for the
 * first layers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// The slice data inherited from SliceDataBase holds the encoded run bytes that the stream methods
/// and the two codec methods share.
/// </summary>
internal sealed class CompressedLayer : SliceDataBase
{
    /// <summary>
    /// The record uses the same field order as these declarations, except that the preview bytes
    /// come before the data length; with a 2-byte preview the header is 2 + 15 × 4 + 2 + 2 + 4 = 70
    /// bytes, followed by the slice data and a 2-byte footer.
    /// </summary>
    private ushort _version; // 2 bytes
    private float _layerHeight; // 4 bytes
    private float _layerBaseHeight; // 4 bytes
    private float _exposureSeconds; // 4 bytes
    private float _exposureOffSeconds; // 4 bytes
    private float _restBeforeLift; // 4 bytes
    private float _restAfterLift; // 4 bytes
    private float _exposureOffBetweenLayers; // 4 bytes
    private float _zLiftDistance; // 4 bytes
    private float _zLiftSpeed; // 4 bytes
    private float _zLiftDistanceFast; // 4 bytes
    private float _zLiftSpeedFast; // 4 bytes
    private float _zLiftDistanceRetractFast; // 4 bytes
    private float _zLiftSpeedRetractFast; // 4 bytes
    private float _zLiftDistanceRetractSlow; // 4 bytes
    private float _zLiftSpeedRetract; // 4 bytes
    private ushort _padding; // 2 bytes
    private uint _dataLength; // 4 bytes
    private byte[] _previewImage = CbddlpDecoder.NewLineBytes(); // 2 bytes
    private byte[] _footer = CbddlpDecoder.NewLineBytes(); // 2 bytes

    /// <summary>
    /// Leaves every print parameter at its default of zero until WriteTo or the setters fill it in.
    /// </summary>
    public CompressedLayer(int range, float x, float y)
        : base(range, x, y, null)
    {
    }

    /// <summary>
    /// Normal-layer values are set first and then overwritten for bottom layers, so only the values
    /// repeated inside the if block differ between the two kinds of layer; the exposure argument is
    /// used for both kinds.
    /// </summary>
    public CompressedLayer(
        int i,
        float xx,
        float yy,
        int exposure,
        MiteZa.fsettings.PrintProfile printProfile)
        : base(i, xx, yy, null)
    {
        SetVersion(0);
        SetLayerHeight(ZMmTop);
        SetLayerBaseHeight(ZMmTop);
        // Divides by 1000, so an exposure argument of 2500 gives 2.5; the rest and off times below
        // are scaled the same way, while the lift distances and speeds are copied unchanged.
        SetExposureSeconds(exposure / 1000f);
        SetRestBeforeLift(printProfile.RestTimeBeforeLift / 1000f);
        SetRestAfterLift(printProfile.RestTimeAfterLift / 1000f);
        SetExposureOffBetweenLayers(printProfile.ExposureOffTimeBetweenLayers / 1000f);
        // Both off-time fields come from the same profile value, here and again in the bottom
        // branch.
        SetExposureOffSeconds(printProfile.ExposureOffTimeBetweenLayers / 1000f);
        SetZLiftDistance(printProfile.ZLiftDistance);
        SetZLiftDistanceFast(printProfile.ZLiftDistanceFast);
        SetZLiftDistanceRetractFast(printProfile.ZLiftDistanceRetractFast);
        SetZLiftDistanceRetractSlow(printProfile.ZLiftDistanceRetractSlow);
        SetZLiftSpeed(printProfile.ZLiftSpeed);
        SetZLiftSpeedFast(printProfile.ZLiftSpeedFast);
        SetZLiftSpeedRetractFast(printProfile.ZLiftSpeedRetractFast);
        SetZLiftSpeedRetract(printProfile.ZLiftSpeedRetract);

        // The index is zero-based: with ExposureNrOfBottomLayers = 3, layers 0, 1 and 2 take the
        // bottom values and layer 3 keeps the normal ones.
        if (i < printProfile.ExposureNrOfBottomLayers)
        {
            SetZLiftDistance(printProfile.ZLiftDistanceBottom);
            SetZLiftDistanceFast(printProfile.ZLiftDistanceFastBottom);
            SetZLiftDistanceRetractFast(printProfile.ZLiftDistanceRetractFastBottom);
            SetZLiftDistanceRetractSlow(printProfile.ZLiftDistanceRetractSlowBottom);
            SetZLiftSpeed(printProfile.ZLiftSpeedBottom);
            SetZLiftSpeedFast(printProfile.ZLiftSpeedFastBottom);
            SetZLiftSpeedRetractFast(printProfile.ZLiftSpeedRetractFastBottom);
            SetZLiftSpeedRetract(printProfile.ZLiftSpeedRetractBottom);
            SetRestBeforeLift(printProfile.RestTimeBeforeLiftBottom / 1000f);
            SetRestAfterLift(printProfile.RestTimeAfterLiftBottom / 1000f);
            SetExposureOffBetweenLayers(printProfile.ExposureOffTimeBetweenLayersBottom / 1000f);
            SetExposureOffSeconds(printProfile.ExposureOffTimeBetweenLayersBottom / 1000f);
        }

        // Each layer gets its own new arrays from NewLineBytes rather than sharing one instance.
        SetPadding(255);
        SetPreviewImage(CbddlpDecoder.NewLineBytes());
        SetFooter(CbddlpDecoder.NewLineBytes());
    }

    /// <summary>
    /// This byte must be the first byte of the slice data; DecodeLayer writes it, and EncodeLayer
    /// rejects data that does not start with it.
    /// </summary>
    private static byte LayerMagicNumber()
    {
        return 0x55;
    }

    public ushort GetVersion()
    {
        return _version;
    }

    public void SetVersion(ushort value)
    {
        _version = value;
    }

    public float GetLayerHeight()
    {
        return _layerHeight;
    }

    public void SetLayerHeight(float value)
    {
        _layerHeight = value;
    }

    public float GetLayerBaseHeight()
    {
        return _layerBaseHeight;
    }

    public void SetLayerBaseHeight(float value)
    {
        _layerBaseHeight = value;
    }

    public float GetExposureSeconds()
    {
        return _exposureSeconds;
    }

    public void SetExposureSeconds(float value)
    {
        _exposureSeconds = value;
    }

    public float GetExposureOffSeconds()
    {
        return _exposureOffSeconds;
    }

    public void SetExposureOffSeconds(float value)
    {
        _exposureOffSeconds = value;
    }

    public float GetRestBeforeLift()
    {
        return _restBeforeLift;
    }

    public void SetRestBeforeLift(float value)
    {
        _restBeforeLift = value;
    }

    public float GetRestAfterLift()
    {
        return _restAfterLift;
    }

    public void SetRestAfterLift(float value)
    {
        _restAfterLift = value;
    }

    public float GetExposureOffBetweenLayers()
    {
        return _exposureOffBetweenLayers;
    }

    public void SetExposureOffBetweenLayers(float value)
    {
        _exposureOffBetweenLayers = value;
    }

    public float GetZLiftDistance()
    {
        return _zLiftDistance;
    }

    public void SetZLiftDistance(float value)
    {
        _zLiftDistance = value;
    }

    public float GetZLiftSpeed()
    {
        return _zLiftSpeed;
    }

    public void SetZLiftSpeed(float value)
    {
        _zLiftSpeed = value;
    }

    public float GetZLiftDistanceFast()
    {
        return _zLiftDistanceFast;
    }

    public void SetZLiftDistanceFast(float value)
    {
        _zLiftDistanceFast = value;
    }

    public float GetZLiftSpeedFast()
    {
        return _zLiftSpeedFast;
    }

    public void SetZLiftSpeedFast(float value)
    {
        _zLiftSpeedFast = value;
    }

    public float GetZLiftDistanceRetractFast()
    {
        return _zLiftDistanceRetractFast;
    }

    public void SetZLiftDistanceRetractFast(float value)
    {
        _zLiftDistanceRetractFast = value;
    }

    public float GetZLiftSpeedRetractFast()
    {
        return _zLiftSpeedRetractFast;
    }

    public void SetZLiftSpeedRetractFast(float value)
    {
        _zLiftSpeedRetractFast = value;
    }

    public float GetZLiftDistanceRetractSlow()
    {
        return _zLiftDistanceRetractSlow;
    }

    public void SetZLiftDistanceRetractSlow(float value)
    {
        _zLiftDistanceRetractSlow = value;
    }

    public float GetZLiftSpeedRetract()
    {
        return _zLiftSpeedRetract;
    }

    public void SetZLiftSpeedRetract(float value)
    {
        _zLiftSpeedRetract = value;
    }

    public ushort GetPadding()
    {
        return _padding;
    }

    public void SetPadding(ushort value)
    {
        _padding = value;
    }

    public byte[] GetPreviewImage()
    {
        return _previewImage;
    }

    public void SetPreviewImage(byte[] value)
    {
        _previewImage = value;
    }

    public uint GetDataLength()
    {
        return _dataLength;
    }

    /// <summary>
    /// Only stores the number; DecodeLayer sets it to the slice data's length, and
    /// CalculateChecksum and ReadFrom depend on the two matching.
    /// </summary>
    public void SetDataLength(uint value)
    {
        _dataLength = value;
    }

    public byte[] GetFooter()
    {
        return _footer;
    }

    public void SetFooter(byte[] value)
    {
        _footer = value;
    }

    /// <summary>
    /// Reads the record from s in the order the fields are declared, with the preview read before
    /// the data length, then reads exactly that many slice bytes and a 2-byte footer.
    /// </summary>
    public override void WriteTo(Stream s, SliceRendererBase param)
    {
        // The cast result is discarded; its only effect is an InvalidCastException when param is
        // another type, while a null param passes.
        _ = (CbddlpDecoder)param;
        // The reader is never disposed, so s stays open and positioned just after the footer for
        // the caller.
        BinaryReader br = new(s);

        SetVersion(BinaryExtensions.ReadUInt16BigEndian(br));
        SetLayerHeight(BinaryExtensions.ReadSingleBigEndian(br));
        SetLayerBaseHeight(BinaryExtensions.ReadSingleBigEndian(br));
        SetExposureSeconds(BinaryExtensions.ReadSingleBigEndian(br));
        SetExposureOffSeconds(BinaryExtensions.ReadSingleBigEndian(br));
        SetRestBeforeLift(BinaryExtensions.ReadSingleBigEndian(br));
        SetRestAfterLift(BinaryExtensions.ReadSingleBigEndian(br));
        SetExposureOffBetweenLayers(BinaryExtensions.ReadSingleBigEndian(br));
        SetZLiftDistance(BinaryExtensions.ReadSingleBigEndian(br));
        SetZLiftSpeed(BinaryExtensions.ReadSingleBigEndian(br));
        SetZLiftDistanceFast(BinaryExtensions.ReadSingleBigEndian(br));
        SetZLiftSpeedFast(BinaryExtensions.ReadSingleBigEndian(br));
        SetZLiftDistanceRetractFast(BinaryExtensions.ReadSingleBigEndian(br));
        SetZLiftSpeedRetractFast(BinaryExtensions.ReadSingleBigEndian(br));
        SetZLiftDistanceRetractSlow(BinaryExtensions.ReadSingleBigEndian(br));
        SetZLiftSpeedRetract(BinaryExtensions.ReadSingleBigEndian(br));
        SetPadding(BinaryExtensions.ReadUInt16BigEndian(br));
        // Reads exactly 2 bytes here, whatever length the preview array had before.
        SetPreviewImage(br.ReadBytes(2));
        SetDataLength(BinaryExtensions.ReadUInt32BigEndian(br));
        // The first test stops the int cast below from overflowing. The second, which runs only
        // for seekable streams, rejects a length longer than the bytes left, for example 5000 with
        // 1000 remaining; on a stream that cannot seek, ReadBytes returns fewer bytes at the end
        // instead.
        if (GetDataLength() > int.MaxValue || (s.CanSeek && GetDataLength() > s.Length - s.Position))
        {
            throw new EndOfStreamException("Layer data length exceeds the remaining file size.");
        }

        SetSliceData(br.ReadBytes((int)GetDataLength()));
        SetFooter(br.ReadBytes(2));
    }

    /// <summary>
    /// Writes the fields in exactly the order WriteTo reads them, so a record written here reads
    /// back field for field.
    /// </summary>
    public override void ReadFrom(Stream s, SliceRendererBase param)
    {
        _ = (CbddlpDecoder)param;
        BinaryWriter bw = new(s);
        var version = GetVersion();
        var layerHeight = GetLayerHeight();
        var layerBaseHeight = GetLayerBaseHeight();
        var exposureSeconds = GetExposureSeconds();
        var exposureOffSeconds = GetExposureOffSeconds();
        var restBeforeLift = GetRestBeforeLift();
        var restAfterLift = GetRestAfterLift();
        var exposureOffBetweenLayers = GetExposureOffBetweenLayers();
        var zLiftDistance = GetZLiftDistance();
        var zLiftDistanceFast = GetZLiftDistanceFast();
        var zLiftDistanceRetractFast = GetZLiftDistanceRetractFast();
        var zLiftDistanceRetractSlow = GetZLiftDistanceRetractSlow();
        var zLiftSpeed = GetZLiftSpeed();
        var zLiftSpeedFast = GetZLiftSpeedFast();
        var zLiftSpeedRetractFast = GetZLiftSpeedRetractFast();
        var zLiftSpeedRetract = GetZLiftSpeedRetract();
        var padding = GetPadding();
        var previewImage = GetPreviewImage();
        BinaryExtensions.WriteUInt16BigEndian(bw, version);
        BinaryExtensions.WriteSingleBigEndian(bw, layerHeight);
        BinaryExtensions.WriteSingleBigEndian(bw, layerBaseHeight);
        BinaryExtensions.WriteSingleBigEndian(bw, exposureSeconds);
        BinaryExtensions.WriteSingleBigEndian(bw, exposureOffSeconds);
        BinaryExtensions.WriteSingleBigEndian(bw, restBeforeLift);
        BinaryExtensions.WriteSingleBigEndian(bw, restAfterLift);
        BinaryExtensions.WriteSingleBigEndian(bw, exposureOffBetweenLayers);
        BinaryExtensions.WriteSingleBigEndian(bw, zLiftDistance);
        BinaryExtensions.WriteSingleBigEndian(bw, zLiftSpeed);
        BinaryExtensions.WriteSingleBigEndian(bw, zLiftDistanceFast);
        BinaryExtensions.WriteSingleBigEndian(bw, zLiftSpeedFast);
        BinaryExtensions.WriteSingleBigEndian(bw, zLiftDistanceRetractFast);
        BinaryExtensions.WriteSingleBigEndian(bw, zLiftSpeedRetractFast);
        BinaryExtensions.WriteSingleBigEndian(bw, zLiftDistanceRetractSlow);
        BinaryExtensions.WriteSingleBigEndian(bw, zLiftSpeedRetract);
        BinaryExtensions.WriteUInt16BigEndian(bw, padding);
        // Writes the whole preview array; the record lines up with WriteTo only when that array is
        // 2 bytes long.
        bw.Write(previewImage);
        // Writes the stored length, not the array's own length, so DecodeLayer or SetDataLength
        // must keep the two equal.
        BinaryExtensions.WriteUInt32BigEndian(bw, GetDataLength());
        bw.Write(GetSliceData());
        bw.Write(GetFooter());
    }

    /// <summary>
    /// Adds the bytes from index 1 up to, but not including, index dataLength − 1, with wrapping
    /// byte arithmetic, then inverts the bits. This skips the magic byte and the stored checksum.
    /// For example, data 0x55 0x03 0xC2 xx with length 4 sums 0x03 + 0xC2 = 0xC5 and returns 0x3A.
    /// </summary>
    private byte CalculateChecksum(byte[] data)
    {
        // The value is unsigned, so a data length of 0 wraps to uint.MaxValue and only the
        // data.Length bound then stops the loop.
        var length = GetDataLength() - 1;
        byte add = 0;
        for (var b = 1; b < length && b < data.Length; b++)
        {
            add += data[b];
        }

        add = (byte)~add;
        return add;
    }

    /// <summary>
    /// Expands the slice data's runs into a byte-per-pixel array and returns it. Before decoding it
    /// checks the magic byte and the checksum. Pixels after the last run stay 0.
    /// </summary>
    public override byte[] EncodeLayer(
        SliceRendererBase func,
        byte[] data = default)
    {
        CbddlpDecoder header = (CbddlpDecoder)func;

        // The output size is header.BottomLayerCount times header.LayerSettleTime; every run must
        // fit inside it.
        var result = new byte[header.BottomLayerCount * header.LayerSettleTime];

        // At least the magic byte and the checksum byte must be present.
        if (GetSliceData().Length < 2)
        {
            throw new Exception("Layer data is too short.");
        }

        if (GetSliceData()[0] != LayerMagicNumber())
        {
            throw new Exception("Layer magic number doesn't match, layerDef = " + LayerMagicNumber());
        }

        // get sum and check
        var decodeLayerChecksum = CalculateChecksum(GetSliceData());
        // The last byte holds the checksum that DecodeLayer appended.
        var encodeLayerChecksum = GetSliceData()[^1];
        if (encodeLayerChecksum != decodeLayerChecksum)
        {
            throw new Exception("decodeLayerChecksum wrong.");
        }

        // layer bit decode
        var decodeOffset = 0;
        byte color = 0;
        // Starts after the magic byte and stops before the checksum. Inside the loop, t also moves
        // past any color and length bytes, so each pass begins on a command byte.
        for (var t = 1; t < GetSliceData().Length - 1; t++)
        {
            // The top two bits of the command byte select black, gray, relative change or white.
            byte class1 = (byte)(GetSliceData()[t] >> 6);
            var length = 0;
            // c0 is the command byte and c1 to c3 are the possible extra length bytes; for a gray
            // run they shift by one because the color byte sits in between.
            var c0 = t;
            var c1 = t + 1;
            var c2 = t + 2;
            var c3 = t + 3;

            switch (class1)
            {
                case 0: // black run
                    color = 0x00;
                    break;
                case 1: // gray run, color byte follows
                    // Moves t onto the color byte so that the length bytes are counted after it.
                    color = GetSliceData()[++t];
                    c1++;
                    c2++;
                    c3++;
                    break;
                case 2: // relative color change
                    // Bits 4 and 5 choose add or subtract and whether the length is 1 or the next
                    // byte; the low 4 bits are the change. For example, 0x93 with color 0x80 gives
                    // color 0x83 and reads the length from the next byte. The byte arithmetic
                    // wraps, and AppendRun never emits this class.
                    byte class2add = (byte)((GetSliceData()[t] >> 4) & 0x3);
                    byte loColor = (byte)(GetSliceData()[t] & 0xF);
                    switch (class2add)
                    {
                        case 0x00:
                            color += loColor;
                            length = 1;
                            break;
                        case 0x01:
                            color += loColor;
                            length = GetSliceData()[++t];
                            break;
                        case 0x02:
                            color -= loColor;
                            length = 1;
                            break;
                        case 0x03:
                            color -= loColor;
                            length = GetSliceData()[++t];
                            break;
                        default:
                            throw new ArgumentOutOfRangeException("class2add", $"{class2add} is not [0x00~0x03].");
                    }

                    break;
                case 3: // white run
                    color = 0xFF;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("class1", $"{class1} is not [0x00~0x03].");
            }

            // For the other classes, bits 4 and 5 give the number of extra length bytes (0 to 3),
            // the first extra byte holds the highest bits, and the low 4 bits end the length. For
            // example, 0xDC 0x12 is white with one extra byte: (0x12 << 4) + 0xC = 300.
            if (class1 != 0b10)
            {
                byte subClass = (byte)((GetSliceData()[c0] >> 4) & 0x3);
                if (c0 + subClass >= GetSliceData().Length)
                {
                    throw new Exception("Layer run length is truncated.");
                }
                switch (subClass)
                {
                    case 0x00:
                        length = (GetSliceData()[c0] & 0xF);
                        break;
                    case 0x01:
                        length = (GetSliceData()[c1] << 4) + (GetSliceData()[c0] & 0xF);
                        // Moves t past the extra bytes it consumed, so that the loop's own
                        // increment lands on the next command.
                        t++;
                        break;
                    case 0x02:
                        length = (GetSliceData()[c1] << 12) + (GetSliceData()[c2] << 4) + (GetSliceData()[c0] & 0xF);
                        t += 2;
                        break;
                    case 0x03:
                        length = (GetSliceData()[c1] << 20) + (GetSliceData()[c2] << 12) + (GetSliceData()[c3] << 4) +
                                 (GetSliceData()[c0] & 0xF);
                        t += 3;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("subClass", $"{subClass} is not [0x00~0x03].");
                }
            }

            // Stops a run from writing past the output; for example, with 100 pixels, offset 95
            // and length 10, it throws instead of writing.
            if (length < 0 || length > result.Length - decodeOffset)
            {
                throw new Exception("Layer run exceeds image size.");
            }

            for (var len = decodeOffset; len < decodeOffset + length; len++)
            {
                result[len] = color;
            }

            decodeOffset += length;
        }

        // Any pixels after the last run stay 0, because a new array starts zeroed.
        return result;
    }

    /// <summary>
    /// Encodes im one byte per pixel into runs of equal bytes, stores them between the magic byte
    /// and a checksum as the slice data, and sets the data length. An empty image gives 0x55 0xFF
    /// with length 2.
    /// </summary>
    public override void DecodeLayer(byte[] im, SliceRendererBase func)
    {
        _ = (CbddlpDecoder)func;
        RleRun layerDefsBuilder;
        layerDefsBuilder.RunBytes = new List<byte>() { LayerMagicNumber() }; // 0x55 start
        // Starting with value 0 and length 0 lets leading zero pixels extend the first run. The
        // first different byte then flushes a zero-length run, which AppendRun ignores.
        layerDefsBuilder.RunValue = 0;
        layerDefsBuilder.RunLength = 0;
        var layerDefAdd = 0;

        foreach (var t in im)
        {
            if (layerDefsBuilder.RunValue == t)
            {
                layerDefsBuilder.RunLength++;
                continue;
            }

            // A byte that differs from the current run's value closes that run before a new run of
            // length 1 starts with the new value.
            AppendRun(ref layerDefsBuilder);
            layerDefsBuilder.RunLength = 1;
            layerDefsBuilder.RunValue = t;
        }

        // The loop flushes a run only when a different byte appears, so the last run has to be
        // flushed here.
        AppendRun(ref layerDefsBuilder);

        for (var index = 1; index < layerDefsBuilder.RunBytes.Count; index++)
        {
            layerDefAdd += layerDefsBuilder.RunBytes[index];
        }

        // Adds the same bytes that CalculateChecksum covers, everything except the magic byte, and
        // keeps the low 8 bits of the complement. The result equals the wrapping byte sum that
        // EncodeLayer checks.
        layerDefsBuilder.RunBytes.Add((byte)~layerDefAdd); // checksum

        SetSliceData(layerDefsBuilder.RunBytes.ToArray());
        // The length counts the magic byte and the checksum, which CalculateChecksum assumes when
        // it stops at length − 1.
        SetDataLength((uint)GetSliceData().Length);
    }

    /// <summary>
    /// Adds one run as a command byte: bits 6 and 7 give the class, bits 4 and 5 the number of
    /// extra bytes, and bits 0 to 3 the lowest 4 bits of the length. A gray value byte and the
    /// higher length bytes follow it. A zero-length run adds nothing.
    /// </summary>
    private static void AppendRun(ref RleRun value)
    {
        if (value.RunLength == 0)
        {
            return;
        }

        // Saves the command byte's index before adding it, so that later bits can be ORed into the
        // same byte after other bytes follow it.
        var doProcess = value.RunBytes.Count;
        value.RunBytes.Add(0);
        // Value 255 is coded as class 3, other nonzero values as class 1 with a value byte, and 0
        // as class 0 with both bits left clear.
        if (value.RunValue == 255)
        {
            // white color
            value.RunBytes[doProcess] |= 0b11000000;
        }
        else if (value.RunValue > 0)
        {
            // gray color
            value.RunBytes[doProcess] |= 0b01000000;
            // The gray value goes right after the command byte and before any length bytes, which
            // is where EncodeLayer expects it.
            value.RunBytes.Add(value.RunValue);
        }

        value.RunBytes[doProcess] |= (byte)(value.RunLength & 0b1111);

        // Lengths up to 15 fit in the low nibble. Lengths up to 4095 take 1 extra byte, up to
        // 1048575 take 2, and up to 268435455 take 3, which is 12, 20 and 28 bits.
        if (value.RunLength > 15)
        {
            if (value.RunLength <= 4095)
            {
                value.RunBytes[doProcess] |= 0b00010000;
                value.RunBytes.Add((byte)(value.RunLength >> 4));
            }
            else if (value.RunLength <= 1048575)
            {
                value.RunBytes[doProcess] |= 0b00100000;
                // Higher bits come first, matching the decoder's << 12 then << 4. For example,
                // 5000 = 0x1388 gives a nibble of 8 and bytes 0x01 and 0x38, and the decoder
                // computes 4096 + 896 + 8 = 5000.
                value.RunBytes.Add((byte)(value.RunLength >> 12));
                value.RunBytes.Add((byte)(value.RunLength >> 4));
            }
            else if (value.RunLength <= 268435455)
            {
                value.RunBytes[doProcess] |= 0b00110000;
                value.RunBytes.Add((byte)(value.RunLength >> 20));
                value.RunBytes.Add((byte)(value.RunLength >> 12));
                value.RunBytes.Add((byte)(value.RunLength >> 4));
            }
        }
    }

    /// <summary>
    /// AppendRun takes this struct by ref, so its length and value changes reach the caller, while
    /// the RunBytes list is one shared object that collects every run's bytes.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct RleRun
    {
        public uint RunLength;
        public List<byte> RunBytes;
        public byte RunValue;
    }
}

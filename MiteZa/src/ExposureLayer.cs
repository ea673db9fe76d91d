/*
 * Holds one layer of a resin print file and converts it between a one-byte-per-pixel frame and a
 * run-length encoded, optionally XOR-scrambled byte form. Each layer has a 40-byte entry of ten
 * 4-byte values in a table at the renderer's LayerDefinitionAddress, indexed by zero-based layer
 * number. It also has a 44-byte block of eleven floats followed by the slice bytes at the stream's
 * current position. WriteTo reads both parts and ReadFrom writes them, storing the block's offset
 * and total length in the table entry. DecodeLayer packs a frame into slice bytes; EncodeLayer
 * unpacks them into a ResolutionX × ResolutionY frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using MiteZa;
using fsettings = MiteZa.fsettings;

internal sealed class ExposureLayer : SliceDataBase
{
    /// <summary>
    /// These ten fields, in declaration order, are the 40-byte table entry that WriteTo reads and
    /// ReadFrom writes at LayerDefinitionAddress + layer × 40.
    /// </summary>
    private float liftAcceleration;
    private float cardLiftVelocity;
    private float cardTiltVelocity;
    private uint targetHeightAfterLift;
    private uint targetHeightAfterTilt;
    private uint pauseAfterLift;
    private uint targetAngle;
    private uint pauseAfterTilt;
    private uint renderingMode;
    private uint maskOffset;
    /// <summary>
    /// These eleven floats, in declaration order, are the 44-byte block written just before the
    /// slice bytes.
    /// </summary>
    private float zAmountToMoveUpInAfterLift;
    private float liftVelocity;
    private float liftDistance;
    private float liftVelocityInDistance;
    private float tiltDownVelocity;
    private float amountToMoveUpAfterTilt;
    private float amountToMoveDownAfterTilt;
    private float zAmountNotUsed;
    private float pauseAfterLiftSeconds;
    private float pauseAfterTiltDown;
    private float layerAlpha = 255f;

    /// <summary>
    /// Leaves every motion field at zero and alpha at 255 until WriteTo fills them from a stream.
    /// </summary>
    public ExposureLayer(int layer, float expTime, float off) : base (layer, expTime, off, null)
    {
    }

    public ExposureLayer(int layer, float expTime, float off, uint uiMasked, float fCardLiftVelocity,
        fsettings.PrintProfile profile)
        : base (layer, expTime, off, null)
    {
        // Takes ZMmTop from the base class after the base constructor has run.
        _fLiftAcceleration = ZMmTop;
        _fCardLiftVelocity = fCardLiftVelocity;
        // The profile value is divided by 1000, so 1500 becomes 1.5.
        _fCardTiltVelocity = profile.ExposureOffTimeBetweenLayers / 1000f;
        _uiPauseAfterLift = 0;
        _uiTargetAngle = 0;
        _uiPauseAfterTilt = uiMasked;
        // In single-stage mode only distance, lift speed and retract speed are set; the fast,
        // retract-fast and rest fields stay zero.
        if (!profile.TwoStageLifting)
        {
            // Layers are compared zero-based, so with three bottom layers, layers 0, 1 and 2 take
            // the bottom values.
            if (layer < profile.ExposureNrOfBottomLayers)
            {
                _fZAmountToMoveUpInAfterLift = profile.ZLiftDistanceBottom;
                _fLiftVelocity = profile.ZLiftSpeedBottom;
                _fTiltDownVelocity = profile.ZLiftSpeedRetractBottom;
            }
            else
            {
                _fZAmountToMoveUpInAfterLift = profile.ZLiftDistance;
                _fLiftVelocity = profile.ZLiftSpeed;
                _fTiltDownVelocity = profile.ZLiftSpeedRetract;
            }
        }
        else
        {
            if (layer < profile.ExposureNrOfBottomLayers)
            {
                _fZAmountToMoveUpInAfterLift = profile.ZLiftDistanceBottom;
                _fLiftDistance = profile.ZLiftDistanceFastBottom;
                _fLiftVelocity = profile.ZLiftSpeedBottom;
                _fLiftVelocityInDistance = profile.ZLiftSpeedFastBottom;

                _fTiltDownVelocity = profile.ZLiftSpeedRetractBottom;
                _fAmountToMoveUpAfterTilt = profile.ZLiftDistanceRetractFastBottom;
                _fAmountToMoveDownAfterTilt = profile.ZLiftSpeedRetractFastBottom;
                _fZAmountNotUsed = profile.RestTimeBeforeLiftBottom / 1000f;
                _fPauseAfterLift = profile.RestTimeAfterLiftBottom / 1000f;
                _fPauseAfterTiltDown = profile.ExposureOffTimeBetweenLayersBottom / 1000f;
            }
            else
            {
                _fZAmountToMoveUpInAfterLift = profile.ZLiftDistance;
                _fLiftDistance = profile.ZLiftDistanceFast;
                _fLiftVelocity = profile.ZLiftSpeed;
                _fLiftVelocityInDistance = profile.ZLiftSpeedFast;
                _fTiltDownVelocity = profile.ZLiftSpeedRetract;
                _fAmountToMoveUpAfterTilt = profile.ZLiftDistanceRetractFast;
                _fAmountToMoveDownAfterTilt = profile.ZLiftSpeedRetractFast;
                _fZAmountNotUsed = profile.RestTimeBeforeLift / 1000f;
                _fPauseAfterLift = profile.RestTimeAfterLift / 1000f;
                _fPauseAfterTiltDown = profile.ExposureOffTimeBetweenLayers / 1000f;
            }
        }
        _fLayerAlpha = 255;
    }

    /// <summary>
    /// Each private property reads and writes its backing field directly, so ReadFrom's direct
    /// field assignments are what the later property reads send to the stream.
    /// </summary>
    private float _fLiftAcceleration             { get => liftAcceleration; set => liftAcceleration = value; }
    private float _fCardLiftVelocity             { get => cardLiftVelocity; set => cardLiftVelocity = value; }
    private float _fCardTiltVelocity             { get => cardTiltVelocity; set => cardTiltVelocity = value; }
    private uint _uiTargetHeightAfterLift       { get => targetHeightAfterLift; set => targetHeightAfterLift = value; }
    private uint _uiTargetHeightAfterTilt       { get => targetHeightAfterTilt; set => targetHeightAfterTilt = value; }
    private uint _uiPauseAfterLift              { get => pauseAfterLift; set => pauseAfterLift = value; }
    private uint _uiTargetAngle                 { get => targetAngle; set => targetAngle = value; }
    private uint _uiPauseAfterTilt              { get => pauseAfterTilt; set => pauseAfterTilt = value; }
    private uint _uiRenderingMode               { get => renderingMode; set => renderingMode = value; }
    private uint _uiMaskOffset                  { get => maskOffset; set => maskOffset = value; }
    private float _fZAmountToMoveUpInAfterLift   { get => zAmountToMoveUpInAfterLift; set => zAmountToMoveUpInAfterLift = value; }
    private float _fLiftVelocity                 { get => liftVelocity; set => liftVelocity = value; }
    private float _fLiftDistance                 { get => liftDistance; set => liftDistance = value; }
    private float _fLiftVelocityInDistance       { get => liftVelocityInDistance; set => liftVelocityInDistance = value; }
    private float _fTiltDownVelocity             { get => tiltDownVelocity; set => tiltDownVelocity = value; }
    private float _fAmountToMoveUpAfterTilt      { get => amountToMoveUpAfterTilt; set => amountToMoveUpAfterTilt = value; }
    private float _fAmountToMoveDownAfterTilt    { get => amountToMoveDownAfterTilt; set => amountToMoveDownAfterTilt = value; }
    private float _fZAmountNotUsed               { get => zAmountNotUsed; set => zAmountNotUsed = value; }
    private float _fPauseAfterLift               { get => pauseAfterLiftSeconds; set => pauseAfterLiftSeconds = value; }
    private float _fPauseAfterTiltDown           { get => pauseAfterTiltDown; set => pauseAfterTiltDown = value; }
    private float _fLayerAlpha                   { get => layerAlpha; set => layerAlpha = value; }

    public override void WriteTo(Stream fsToRead, SliceRendererBase e)
    {
        // Throws InvalidCastException unless the renderer is a ResinPrintFile2, which supplies the
        // table address.
        ResinPrintFile2 eMDC4 = (ResinPrintFile2)e;
        BinaryReader br = new BinaryReader(fsToRead);


        // The caller must place the stream at this layer's 44-byte block; the position is saved so
        // reading continues there after the table entry.
        long currentPosition = fsToRead.Position;
        // For example, layer 2 reads its entry at LayerDefinitionAddress + 80.
        fsToRead.Position = eMDC4.LayerDefinitionAddress + LayerNrZeroBased * 40;
        _fLiftAcceleration = br.ReadSingle();
        _fCardLiftVelocity = br.ReadSingle();
        _fCardTiltVelocity = br.ReadSingle();
        _uiTargetHeightAfterLift = br.ReadUInt32();
        _uiTargetHeightAfterTilt = br.ReadUInt32();
        _uiPauseAfterLift = br.ReadUInt32();
        _uiTargetAngle = br.ReadUInt32();
        _uiPauseAfterTilt = br.ReadUInt32();
        _uiRenderingMode = br.ReadUInt32();
        _uiMaskOffset = br.ReadUInt32();
        fsToRead.Position = currentPosition;

        _fZAmountToMoveUpInAfterLift = br.ReadSingle();
        _fLiftVelocity = br.ReadSingle();
        _fLiftDistance = br.ReadSingle();
        _fLiftVelocityInDistance = br.ReadSingle();
        _fTiltDownVelocity = br.ReadSingle();
        _fAmountToMoveUpAfterTilt = br.ReadSingle();
        _fAmountToMoveDownAfterTilt = br.ReadSingle();
        _fZAmountNotUsed = br.ReadSingle();
        _fPauseAfterLift = br.ReadSingle();
        _fPauseAfterTiltDown = br.ReadSingle();
        _fLayerAlpha = br.ReadSingle();
        // The stored length counts the 44-byte float block too, so a value of 1044 leaves 1000
        // slice bytes.
        long sliceLength = (long)_uiTargetHeightAfterTilt - 44;
        // Rejects lengths below 44 or longer than the bytes left in the stream, before the int
        // cast and allocation.
        if (sliceLength < 0 || sliceLength > fsToRead.Length - fsToRead.Position)
        {
            throw new InvalidDataException("Layer data length exceeds the file size.");
        }
        SetSliceData(br.ReadBytes((int)sliceLength));
    }

    public override void ReadFrom(Stream fsToWrite, SliceRendererBase e)
    {
        ResinPrintFile2 eMDC4 = (ResinPrintFile2)e;
        BinaryWriter bw = new BinaryWriter(fsToWrite);

        // Total bytes written at the current position: 44 bytes of floats plus the slice bytes.
        int iLen = GetSliceData().Length + 44;

        targetHeightAfterTilt = (uint)iLen;
        uint offset = (uint)fsToWrite.Position;
        // The table entry records where this layer's block begins, so the caller must position the
        // stream where the layer should go.
        targetHeightAfterLift = offset;

        long currentPosition = fsToWrite.Position;
        // The table entry is written before the block so it carries the length and offset set just
        // above.
        fsToWrite.Position = eMDC4.LayerDefinitionAddress + LayerNrZeroBased * 40;
        bw.Write(_fLiftAcceleration);
        bw.Write(_fCardLiftVelocity);
        bw.Write(_fCardTiltVelocity);
        bw.Write(_uiTargetHeightAfterLift);
        bw.Write(_uiTargetHeightAfterTilt);
        bw.Write(_uiPauseAfterLift);
        bw.Write(_uiTargetAngle);
        bw.Write(_uiPauseAfterTilt);
        bw.Write(_uiRenderingMode);
        bw.Write(_uiMaskOffset);
        // Returning here puts the float block and slice bytes at the saved offset.
        fsToWrite.Position = currentPosition;

        bw.Write(_fZAmountToMoveUpInAfterLift);
        bw.Write(_fLiftVelocity);
        bw.Write(_fLiftDistance);
        bw.Write(_fLiftVelocityInDistance);
        bw.Write(_fTiltDownVelocity);
        bw.Write(_fAmountToMoveUpAfterTilt);
        bw.Write(_fAmountToMoveDownAfterTilt);
        bw.Write(_fZAmountNotUsed);
        bw.Write(_fPauseAfterLift);
        bw.Write(_fPauseAfterTiltDown);
        bw.Write(_fLayerAlpha);
        bw.Write(GetSliceData());
    }



    public override byte[] EncodeLayer(SliceRendererBase e, byte[] Decodedarr32FLASHPAYLOAD = null)
    {
        ResinPrintFile2 tr = (ResinPrintFile2)e;
        // A new array is all zero, so runs of gray 0 need no writing and pixels never reached stay
        // black.
        byte[] arrDecodedFrame = new byte[tr.ResolutionX * tr.ResolutionY];

        // The stored slice bytes are unscrambled in place for decoding and scrambled back at the
        // end; since XOR with the same stream reverses itself, the stored form ends unchanged.
        if (tr.EncryptionKey > 0)
        {
            Xor(tr.EncryptionKey, (uint)LayerNrZeroBased, GetSliceData());
        }

        int lenDecoded = 0;

        for (int i = 0; i < GetSliceData().Length; i++)
        {
            byte value = GetSliceData()[i];
            int repeatCount = 1;

            // A byte with bit 7 clear is one pixel of 7-bit gray; with bit 7 set, one to four
            // length bytes follow.
            if ((value & 0x80) == 0x80)
            {
                value &= 0x7F;
                i++;
                if (i >= GetSliceData().Length)
                    break;
                byte lengthByte = GetSliceData()[i];
                // Length prefixes: 0xxxxxxx gives 7 bits, 10xxxxxx plus one byte 14 bits, 110xxxxx
                // plus two 21 bits, 1110xxxx plus three 28 bits. For example 0x81 0x2C gives (1 <<
                // 8) + 44 = 300.
                if ((lengthByte & 0x80) == 0)
                {
                    repeatCount = lengthByte;
                }
                else if ((lengthByte & 0xC0) == 0x80)
                {
                    // If the slice ends before the length bytes do, decoding stops and the rest of
                    // the frame stays zero.
                    if (i + 1 >= GetSliceData().Length)
                        break;
                    repeatCount = ((lengthByte & 0x3F) << 8) + GetSliceData()[i + 1];
                    i += 1;
                }
                else if ((lengthByte & 0xE0) == 0xC0)
                {
                    if (i + 2 >= GetSliceData().Length)
                        break;
                    repeatCount = ((lengthByte & 0x1F) << 16) + (GetSliceData()[i + 1] << 8) + GetSliceData()[i + 2];
                    i += 2;
                }
                else if ((lengthByte & 0xF0) == 0xE0)
                {
                    if (i + 3 >= GetSliceData().Length)
                        break;
                    repeatCount = ((lengthByte & 0x0F) << 24) + (GetSliceData()[i + 1] << 16) + (GetSliceData()[i + 2] << 8) + GetSliceData()[i + 3];
                    i += 3;
                }
            }

            // Widens 7-bit gray to 8 bits and fills the low bit for non-zero values, so 0x7F
            // becomes 0xFF and 0x40 becomes 0x81.
            value = (byte)((value << 1));
            if (value != 0)
                value |= 1;

            if (repeatCount > 0)
            {
                // Once the frame is full, any remaining runs are ignored.
                if (lenDecoded >= arrDecodedFrame.Length)
                    break;
                if (value == 0x00)
                {
                    lenDecoded += repeatCount;
                    continue;
                }
                // A run is cut off at the frame end, so oversized lengths cannot write past the
                // array.
                int count = Math.Min(repeatCount, arrDecodedFrame.Length - lenDecoded);
                for (int j = 0; j < count; j++)
                {
                    arrDecodedFrame[lenDecoded] = value;
                    lenDecoded++;
                }
            }
        }

        // Scramble the stored slice array again so it keeps its encrypted form.
        if (tr.EncryptionKey > 0)
        {
            Xor(tr.EncryptionKey, (uint)LayerNrZeroBased, GetSliceData());
        }

        return arrDecodedFrame;
    }

    /// <summary>
    /// XORs data in place with a byte stream derived from the key and layer number, so running it
    /// twice with the same arguments restores the input; a zero key leaves data untouched.
    /// </summary>
    void Xor(uint key, uint frame, byte[] data)
    {
        if (key == 0)
        {
            return;
        }

        // Both values are computed in unsigned 32-bit arithmetic, so overflow wraps.
        uint a = key * 0x2d83cdac + 0xd8a83423;
        uint b = ((frame * 0x1e1530cd) + 0xec3d47cd) * a;

        int bitPosition = 0;
        for (int x = 0; x < data.Length; x++)
        {
            // Takes the four bytes of b from least significant up, then adds a to b for the next
            // four.
            byte temp = (byte)(b >> (8 * bitPosition));
            bitPosition++;
            if ((bitPosition & 3) == 0)
            {
                b += a;
                bitPosition = 0;
            }
            data[x] = (byte)(data[x] ^ temp);
        }
    }

    public override void DecodeLayer(byte[] arrDecodedFrame, SliceRendererBase e)
    {
        ResinPrintFile2 tr = (ResinPrintFile2)e;

        // Create new list
        RleState box;
        // Starting at gray 0x7F with a zero run means a first pixel of 0xFE or 0xFF simply extends
        // the run, while any other first pixel flushes an empty run, which StoreGrayScale skips.
        box.asList = new List<byte>();
        box.sGrayScale = 0x7F;
        box.runLength = 0;

        // loop through input pixels 1 per byte
        for (int i = 0; i < arrDecodedFrame.Length; i++)
        {
            // shift right 1 to get a 128 range, grayscale input seems to be 255 range
            byte sNewGray = (byte)((arrDecodedFrame[i] >> 1));

            // When pixel pattern is same as previous pixel, just increase
            // number of pixels RLE run length counter
            if (sNewGray == box.sGrayScale)
            {
                box.runLength++;
            }
            else
            {
                // New pixel pattern unlike previous one, store necessary data
                // for previous one first into RLE-encoded bytes
                StoreGrayScale(ref box);

                // And start over with current state
                box.sGrayScale = sNewGray;
                box.runLength = 1;
            }
        }

        // And store the run that is active at the end of the data
        StoreGrayScale(ref box);

        // Convert the list to array
        byte[] RLEData = box.asList.ToArray();
        // Scrambling uses the same key and layer number that EncodeLayer uses to unscramble.
        if (tr.EncryptionKey > 0)
        {
            Xor(tr.EncryptionKey, (uint)LayerNrZeroBased, RLEData);
        }

        SetSliceData(RLEData);
    }

    void AppendPacked(List<byte> asList, byte[] iNeed, ushort iFirst, ushort iSecond, ushort iThird, byte iFourth)
    {

        iNeed[0] = (byte)(iFirst >> 5);
        iNeed[1] = (byte)((iFirst << 3) + (iSecond >> 10));
        iNeed[2] = (byte)((iSecond >> 2));
        iNeed[3] = (byte)((iSecond << 6) + (iThird >> 8));
        iNeed[4] = (byte)(iThird);
        iNeed[5] = iFourth;
        for (int i = 0; i < iNeed.Length; i++)
        {
            asList.Add(iNeed[i]);
        }
    }

    /// <summary>
    /// Tracks the run being built: its 7-bit gray, its pixel count and the output list it is
    /// flushed to.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    struct RleState
    {
        public uint runLength;
        public byte sGrayScale;
        public List<byte> asList;
    }

    /// <summary>
    /// Writes a single pixel as one gray byte with bit 7 clear; a longer run gets bit 7 set and a
    /// length in the smallest prefix form that fits, matching the forms EncodeLayer reads.
    /// </summary>
    static void StoreGrayScale(ref RleState box)
    {
        if (box.runLength == 0)
        {
            return;
        }
        // This sets bit 7 on the state's own gray value, which is safe because the caller replaces
        // it right after flushing and flushes only once at the end.
        if (box.runLength > 1)
        {
            //Set continued firstByte
            box.sGrayScale |= 0x80;
        }
        box.asList.Add(box.sGrayScale);

        if (box.runLength <= 1)
        {
            return;
        }
        // For example a run of 5 at gray 0x7F is written as 0xFF 0x05.
        if (box.runLength <= 0x7F)
        {
            box.asList.Add((byte)box.runLength);
        }
        else if (box.runLength <= 0x3FFF)
        {
            // A run of 300 is written as 0x81 0x2C: the high six bits with prefix 10, then the low
            // byte.
            box.asList.Add((byte)((box.runLength >> 8) | 0x80));
            box.asList.Add((byte)box.runLength);
        }
        else if (box.runLength <= 0x1FFFFF)
        {
            box.asList.Add((byte)((box.runLength >> 16) | 0xC0));
            box.asList.Add((byte)(box.runLength >> 8));
            box.asList.Add((byte)box.runLength);
        }
        else if (box.runLength <= 0xFFFFFFF)
        {
            box.asList.Add((byte)((box.runLength >> 24) | 0xE0));
            box.asList.Add((byte)(box.runLength >> 16));
            box.asList.Add((byte)(box.runLength >> 8));
            box.asList.Add((byte)box.runLength);
        }
    }
}

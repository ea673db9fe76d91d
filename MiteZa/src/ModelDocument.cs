/*
 * Builds a binary print header and four preview images from a machine and print profile, writes
 * that header field by field, reads the same layout back from a stream, and produces per-layer
 * slices. The second constructor fills every header property from the Machine and PrintProfile,
 * encodes the previews with PixelRunCodec, and adds each encoded size to HeaderLength. The first
 * constructor keeps the property initializers and an empty preview list. WriteHeader and WriteBody
 * walk the same field sequence in the same order and with matching scaling (times by 10, distances
 * by 1000), so a field added to one must be added to the other at the same position. LoadSlices
 * and WriteLayer both append MeshFile entries to the inherited Slices list.
 */
using MiteZa;
using MiteZa.fsettings;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

sealed class ModelDocument : FileExporter
{
    /// <summary>
    /// Leaves every property at its field initializer and the preview list empty, so WriteHeader
    /// can index the previews only after WriteBody has filled them.
    /// </summary>
    public ModelDocument(string t) : base(t)
    {
        SetIsPrepared(false);
    }

    /// <summary>
    /// Copies machine and profile settings into the header properties, then renders the four
    /// previews from sk; ly becomes TotalLayers, while the zoom argument is not read here.
    /// </summary>
    public ModelDocument(string fn, Machine mc, PrintProfile pf, SKBitmap sk, int ly, float zoom) : base(mc, pf, fn)
    {
        SetIsPrepared(false);
        SetFilePath(fn, @"FlashPrint");
        // The pixel counts are narrowed to ushort because WriteHeader stores them as 16-bit
        // fields.
        ResolutionX = (ushort)mc.PixelsX;
        ResolutionY = (ushort)mc.PixelsY;
        // The pitch is scaled by 100 and truncated to a ushort; WriteBody later divides
        // PixelAccuracy by 100 and then by 1000 to recover a per-pixel size.
        PixelAccuracy = (ushort)(MachineHelpers.GetScaledPixelPitch(mc).VectorX * 100);
        // Packs the flips into two bits: FlipX sets bit 0 and FlipY sets bit 1, so a machine
        // flipped on both axes gives 1 | 2 = 3, and one flipped only on Y gives 2.
        Mirroring = (byte)((mc.FlipX ? 1 : 0) | ((mc.FlipY ? 1 : 0) << 1));
        BottomLightPWM = 255;
        LightPWM = 255;
        Grayscale = 0;
        Distortion = 0;
        SupportDelayedExposure = 0;
        TotalLayers = ly;
        NumberOfParameters = 1;
        // The last layer index is zero-based, so 200 layers give 199; with ly of 0 the value
        // becomes -1.
        EndLayerNumber = TotalLayers - 1;
        // Scales the profile thickness by 100 and truncates it to an int; WriteLayer divides this
        // stored value by 100000 to get the slice thickness it uses.
        LayerThickness = (int)(pf.LayerThickness * 100);
        NumberOfBottomLayers = (byte)pf.ExposureNrOfBottomLayers;
        ExposureTime = pf.ExposureTime;
        ExposureTimeBottom = pf.ExposureTimeBottom;
        // Fixed support delays, in the same time unit as ExposureTime, and WriteHeader divides
        // them by 10 when writing.
        SupportDelayTime = 3000;
        SupportDelayTimeBottom = 3000;
        NumberOfTransitionLayers = (byte)pf.TransitionLayers;
        TransitionType = 0;
        TransitionLayerIntervalTimeDifference = 3000;
        TimeBeforeLift = pf.RestTimeBeforeLift;
        TimeAfterLift = pf.RestTimeAfterLift;
        TimeAfterReturn = pf.ExposureOffTimeBetweenLayers;
        ZLiftDistanceBottom = pf.ZLiftDistanceBottom;
        // The bottom total is the fast lift distance plus the slow bottom distance. The non-bottom
        // total likewise adds ZLiftDistance to ZLiftDistanceFast.
        ZLiftDistanceBottomTotal = pf.ZLiftDistanceFastBottom + pf.ZLiftDistanceBottom;
        // Non-bottom distances repeat the pattern described above for the bottom total: the slow
        // part is stored alone and the total adds the fast part to it.
        ZLiftDistance = pf.ZLiftDistance;
        ZLiftDistanceTotal = pf.ZLiftDistanceFast + pf.ZLiftDistance;
        // Retract distances follow the same split, with the slow retract distance stored alone and
        // the total adding the fast retract distance.
        ZLiftRetractDistanceBottom = pf.ZLiftDistanceRetractSlowBottom;
        ZLiftRetractDistanceBottomTotal = pf.ZLiftDistanceRetractSlowBottom + pf.ZLiftDistanceRetractFastBottom;
        ZLiftRetractDistance = pf.ZLiftDistanceRetractSlow;
        ZLiftRetractDistanceTotal = pf.ZLiftDistanceRetractSlow + pf.ZLiftDistanceRetractFast;
        CurvatureType = 0;
        // Start, slow and end bottom lift speeds all take the single bottom lift speed, and only
        // the fast slot gets the separate fast bottom speed.
        BottomLiftSpeedStart = pf.ZLiftSpeedBottom;
        BottomLiftSpeedSlow = pf.ZLiftSpeedBottom;
        BottomLiftSpeedFast = pf.ZLiftSpeedFastBottom;
        BottomLiftSpeedEnd = pf.ZLiftSpeedBottom;
        // The curvature bytes in this constructor are all fixed at 5 and are not taken from the
        // profile.
        BottomLiftSpeedCurvature = 5;
        BottomLiftCurvatureEnd = 5;
        // Non-bottom lift speeds reuse ZLiftSpeed for start, slow and end, with ZLiftSpeedFast for
        // the fast slot.
        LiftSpeedStart = pf.ZLiftSpeed;
        LiftSpeedSlow = pf.ZLiftSpeed;
        LiftSpeedFast = pf.ZLiftSpeedFast;
        LiftSpeedEnd = pf.ZLiftSpeed;
        LiftSpeedCurvature = 5;
        LiftCurvatureEnd = 5;
        // Retraction speeds take the slow retract speed for start and slow and the fast retract
        // speed for the fast slot, using the bottom or non-bottom profile values as each property
        // assignment shows.
        BottomRetractionLiftSpeedStart = pf.ZLiftSpeedRetractBottom;
        BottomRetractionLiftSpeedSlow = pf.ZLiftSpeedRetractBottom;
        BottomRetractionLiftSpeedFast = pf.ZLiftSpeedRetractFastBottom;
        RetractLiftSpeedEnd = pf.ZLiftSpeedRetractBottom;
        BottomRetractionLiftSpeedCurvature = 5;
        RetractLiftCurvatureEnd = 5;
        RetractionLiftSpeedStart = pf.ZLiftSpeedRetract;
        RetractionLiftSpeedSlow = pf.ZLiftSpeedRetract;
        RetractionLiftSpeedFast = pf.ZLiftSpeedRetractFast;
        BottomRetractLiftSpeedEnd = pf.ZLiftSpeedRetract;
        RetractionLiftSpeedCurvature = 5;
        BottomRetractLiftCurvatureEnd = 5;
        BottomTimeBeforeLift = pf.RestTimeBeforeLiftBottom;
        BottomTimeAfterLift = pf.RestTimeAfterLiftBottom;
        BottomTimeAfterReturn = pf.ExposureOffTimeBetweenLayersBottom;
        // Sets how many zero padding bytes WriteHeader emits before ProtocolType and how many
        // bytes WriteBody skips at that point.
        NumberOfReserved = 2;
        ProtocolType = 0;
        // 145 is the number of bytes WriteHeader emits apart from the preview payloads, assuming
        // two reserved bytes; the loop below adds each encoded preview length, so HeaderLength
        // ends as the full header size.
        HeaderLength = 145;
        // Each preview size is handled in order, so image i and its byte count land at index i,
        // which is the pairing WriteHeader expects.
        for (int i = 0; i < PreviewSizes.Length; i++)
        {
            IntPair ims = PreviewSizes[i];
            // The resized bitmap is only needed to extract its pixel bytes, so the using block
            // disposes it as soon as the encoded preview is stored.
            using (var resi = SkiaHelpers.ResizeBitmap(sk, ims.GetFirst(), ims.GetSecond())) {
                byte[] prvse = PixelRunCodec.EncodeRgb555Runs(SkiaHelpers.GetPixelBytes(resi, false), false, true);
                // The count is kept separately because WriteHeader writes it as a 24-bit length
                // before each image.
                layerByteCounts[i] = prvse.Length;
                // Appends to the list created by the field initializer, which starts empty, so the
                // four previews occupy indexes 0 to 3.
                GetLayerImages().Add(prvse);
                HeaderLength += (uint)layerByteCounts[i];
            }
        }
    }

    /// <summary>
    /// Static and shared by all instances; the first member of each pair is passed as the first
    /// size argument both when encoding and when decoding, so the order within a pair must stay the
    /// same for both.
    /// </summary>
    private static IntPair[] PreviewSizes = new IntPair[4] { new IntPair(148, 80), new IntPair(300, 140), new IntPair(208, 116), new IntPair(404, 240) };

    /// <summary>
    /// Total header size in bytes; it is set by the constructor's sum or read back from the file
    /// and written first by WriteHeader.
    /// </summary>
    [LocalizedDescription("HeaderLength", null, null)] public uint HeaderLength { get => _headerLength; set => _headerLength = value; } uint _headerLength;
    [LocalizedDescription("Version", null, null)] public ushort Version { get => _version; set => _version = value; } ushort _version = 4; //4
    [LocalizedDescription("ImageLogaritm", null, null)] public byte ImageLogaritm { get => _imageLogaritm; set => _imageLogaritm = value; } byte _imageLogaritm = 2; //2
    /// <summary>
    /// Exposes the encoded preview buffers, indexed in the same order as PreviewSizes and
    /// layerByteCounts.
    /// </summary>
    public System.Collections.Generic.List<byte[]> GetLayerImages() => layerImages;
    public void SetLayerImages(System.Collections.Generic.List<byte[]> t) => layerImages = t;
    /// <summary>
    /// Encoded byte length of each preview, one slot per PreviewSizes entry; WriteBody replaces the
    /// array before reading.
    /// </summary>
    public int[] layerByteCounts = new int[4];
    private System.Collections.Generic.List<byte[]> layerImages = new System.Collections.Generic.List<byte[]>();
    [LocalizedDescription("ResolutionX", null, null)] public ushort ResolutionX { get => _resolutionX; set => _resolutionX = value; } ushort _resolutionX = 1920;
    [LocalizedDescription("ResolutionY", null, null)] public ushort ResolutionY { get => _resolutionY; set => _resolutionY = value; } ushort _resolutionY = 1080;
    /// <summary>
    /// Stores the pixel pitch scaled by 100, and WriteBody turns it back into a size by dividing by
    /// 100 and 1000.
    /// </summary>
    [LocalizedDescription("PixelAccuracy", null, null)] public ushort PixelAccuracy { get => _pixelAccuracy; set => _pixelAccuracy = value; } ushort _pixelAccuracy = 10000;
    [LocalizedDescription("Mirroring", null, null)] public byte Mirroring { get => _mirroring; set => _mirroring = value; } byte _mirroring;
    [LocalizedDescription("BottomLightPWM", null, null)] public byte BottomLightPWM { get => _bottomLightPWM; set => _bottomLightPWM = value; } byte _bottomLightPWM = 255;
    [LocalizedDescription("LightPWM", null, null)] public byte LightPWM { get => _lightPWM; set => _lightPWM = value; } byte _lightPWM = 255;
    [LocalizedDescription("Grayscale", null, null)] public byte Grayscale { get => _grayscale; set => _grayscale = value; } byte _grayscale;
    [LocalizedDescription("Distortion", null, null)] public byte Distortion { get => _distortion; set => _distortion = value; } byte _distortion;
    [LocalizedDescription("SupportDelayedExposure", null, null)] public byte SupportDelayedExposure { get => _supportDelayedExposure; set => _supportDelayedExposure = value; } byte _supportDelayedExposure;
    /// <summary>
    /// WriteHeader stores TotalLayers and EndLayerNumber as full 32-bit integers, unlike most other
    /// counts.
    /// </summary>
    [LocalizedDescription("TotalLayers", null, null)] public int TotalLayers { get => _totalLayers; set => _totalLayers = value; } int _totalLayers;
    [LocalizedDescription("NumberOfParameters", null, null)] public ushort NumberOfParameters { get => _numberOfParameters; set => _numberOfParameters = value; } ushort _numberOfParameters = 1;
    [LocalizedDescription("EndLayerNumber", null, null)] public int EndLayerNumber { get => _endLayerNumber; set => _endLayerNumber = value; } int _endLayerNumber;
    /// <summary>
    /// Stored scaled so WriteLayer can divide by 100000; the default 10000 gives 0.1.
    /// </summary>
    [LocalizedDescription("LayerThickness", null, null)] public int LayerThickness { get => _layerThickness; set => _layerThickness = value; } int _layerThickness = 10000;
    [LocalizedDescription("NumberOfBottomLayers", null, null)] public byte NumberOfBottomLayers { get => _numberOfBottomLayers; set => _numberOfBottomLayers = value; } byte _numberOfBottomLayers;
    /// <summary>
    /// The timing properties in this group are divided by 10 when written and multiplied by 10 when
    /// read, so only multiples of 10 survive a write and read unchanged.
    /// </summary>
    [LocalizedDescription("ExposureTime", null, null)] public int ExposureTime { get => _exposureTime; set => _exposureTime = value; } int _exposureTime = 3000;
    [LocalizedDescription("ExposureTimeBottom", null, null)] public int ExposureTimeBottom { get => _exposureTimeBottom; set => _exposureTimeBottom = value; } int _exposureTimeBottom = 10000;
    [LocalizedDescription("SupportDelayTime", null, null)] public int SupportDelayTime { get => _supportDelayTime; set => _supportDelayTime = value; } int _supportDelayTime = 3000;
    [LocalizedDescription("SupportDelayTimeBottom", null, null)] public int SupportDelayTimeBottom { get => _supportDelayTimeBottom; set => _supportDelayTimeBottom = value; } int _supportDelayTimeBottom = 3000;
    [LocalizedDescription("NumberOfTransitionLayers", null, null)] public byte NumberOfTransitionLayers { get => _numberOfTransitionLayers; set => _numberOfTransitionLayers = value; } byte _numberOfTransitionLayers;
    [LocalizedDescription("TransitionType", null, null)] public byte TransitionType { get => _transitionType; set => _transitionType = value; } byte _transitionType;
    [LocalizedDescription("TransitionLayerIntervalTimeDifference", null, null)] public int TransitionLayerIntervalTimeDifference { get => _transitionLayerIntervalTimeDifference; set => _transitionLayerIntervalTimeDifference = value; } int _transitionLayerIntervalTimeDifference = 3000;
    [LocalizedDescription("TimeBeforeLift", null, null)] public int TimeBeforeLift { get => _timeBeforeLift; set => _timeBeforeLift = value; } int _timeBeforeLift = 3000;
    [LocalizedDescription("TimeAfterLift", null, null)] public int TimeAfterLift { get => _timeAfterLift; set => _timeAfterLift = value; } int _timeAfterLift = 3000;
    [LocalizedDescription("TimeAfterReturn", null, null)] public int TimeAfterReturn { get => _timeAfterReturn; set => _timeAfterReturn = value; } int _timeAfterReturn = 3000;
    /// <summary>
    /// Distances are written as value times 1000 in 24 bits and divided by 1000 when read.
    /// </summary>
    [LocalizedDescription("ZLiftDistanceBottom", null, null)] public float ZLiftDistanceBottom { get => _zLiftDistanceBottom; set => _zLiftDistanceBottom = value; } float _zLiftDistanceBottom = 5;
    [LocalizedDescription("ZLiftDistanceBottomTotal", null, null)] public float ZLiftDistanceBottomTotal { get => _zLiftDistanceBottomTotal; set => _zLiftDistanceBottomTotal = value; } float _zLiftDistanceBottomTotal = 5;
    [LocalizedDescription("ZLiftDistance", null, null)] public float ZLiftDistance { get => _zLiftDistance; set => _zLiftDistance = value; } float _zLiftDistance = 5;
    [LocalizedDescription("ZLiftDistanceTotal", null, null)] public float ZLiftDistanceTotal { get => _zLiftDistanceTotal; set => _zLiftDistanceTotal = value; } float _zLiftDistanceTotal = 5;
    [LocalizedDescription("ZLiftRetractDistanceBottom", null, null)] public float ZLiftRetractDistanceBottom { get => _zLiftRetractDistanceBottom; set => _zLiftRetractDistanceBottom = value; } float _zLiftRetractDistanceBottom = 5;
    [LocalizedDescription("ZLiftRetractDistanceBottomTotal", null, null)] public float ZLiftRetractDistanceBottomTotal { get => _zLiftRetractDistanceBottomTotal; set => _zLiftRetractDistanceBottomTotal = value; } float _zLiftRetractDistanceBottomTotal = 5;
    [LocalizedDescription("ZLiftRetractDistance", null, null)] public float ZLiftRetractDistance { get => _zLiftRetractDistance; set => _zLiftRetractDistance = value; } float _zLiftRetractDistance = 5;
    [LocalizedDescription("ZLiftRetractDistanceTotal", null, null)] public float ZLiftRetractDistanceTotal { get => _zLiftRetractDistanceTotal; set => _zLiftRetractDistanceTotal = value; } float _zLiftRetractDistanceTotal = 5;
    [LocalizedDescription("CurvatureType", null, null)] public byte CurvatureType { get => _curvatureType; set => _curvatureType = value; } byte _curvatureType;
    /// <summary>
    /// Speeds are float properties but are written as truncated 16-bit integers, so fractional
    /// parts are lost on writing.
    /// </summary>
    [LocalizedDescription("BottomLiftSpeedStart", null, null)] public float BottomLiftSpeedStart { get => _bottomLiftSpeedStart; set => _bottomLiftSpeedStart = value; } float _bottomLiftSpeedStart = 7;
    [LocalizedDescription("BottomLiftSpeedSlow", null, null)] public float BottomLiftSpeedSlow { get => _bottomLiftSpeedSlow; set => _bottomLiftSpeedSlow = value; } float _bottomLiftSpeedSlow = 10;
    [LocalizedDescription("BottomLiftSpeedFast", null, null)] public float BottomLiftSpeedFast { get => _bottomLiftSpeedFast; set => _bottomLiftSpeedFast = value; } float _bottomLiftSpeedFast = 10;
    [LocalizedDescription("BottomLiftSpeedEnd", null, null)] public float BottomLiftSpeedEnd { get => _bottomLiftSpeedEnd; set => _bottomLiftSpeedEnd = value; } float _bottomLiftSpeedEnd = 7;
    /// <summary>
    /// Curvature values are single bytes, written after each start, slow and fast speed group and
    /// again after each end speed.
    /// </summary>
    [LocalizedDescription("BottomLiftSpeedCurvature", null, null)] public byte BottomLiftSpeedCurvature { get => _bottomLiftSpeedCurvature; set => _bottomLiftSpeedCurvature = value; } byte _bottomLiftSpeedCurvature = 5;
    [LocalizedDescription("BottomLiftCurvatureEnd", null, null)] public byte BottomLiftCurvatureEnd { get => _bottomLiftCurvatureEnd; set => _bottomLiftCurvatureEnd = value; } byte _bottomLiftCurvatureEnd = 5;
    [LocalizedDescription("LiftSpeedStart", null, null)] public float LiftSpeedStart { get => _liftSpeedStart; set => _liftSpeedStart = value; } float _liftSpeedStart = 7;
    [LocalizedDescription("LiftSpeedSlow", null, null)] public float LiftSpeedSlow { get => _liftSpeedSlow; set => _liftSpeedSlow = value; } float _liftSpeedSlow = 10;
    [LocalizedDescription("LiftSpeedFast", null, null)] public float LiftSpeedFast { get => _liftSpeedFast; set => _liftSpeedFast = value; } float _liftSpeedFast = 10;
    [LocalizedDescription("LiftSpeedEnd", null, null)] public float LiftSpeedEnd { get => _liftSpeedEnd; set => _liftSpeedEnd = value; } float _liftSpeedEnd = 7;
    [LocalizedDescription("LiftSpeedCurvature", null, null)] public byte LiftSpeedCurvature { get => _liftSpeedCurvature; set => _liftSpeedCurvature = value; } byte _liftSpeedCurvature = 5;
    [LocalizedDescription("LiftCurvatureEnd", null, null)] public byte LiftCurvatureEnd { get => _liftCurvatureEnd; set => _liftCurvatureEnd = value; } byte _liftCurvatureEnd = 5;
    [LocalizedDescription("BottomRetractionLiftSpeedStart", null, null)] public float BottomRetractionLiftSpeedStart { get => _bottomRetractionLiftSpeedStart; set => _bottomRetractionLiftSpeedStart = value; } float _bottomRetractionLiftSpeedStart = 7;
    [LocalizedDescription("BottomRetractionLiftSpeedSlow", null, null)] public float BottomRetractionLiftSpeedSlow { get => _bottomRetractionLiftSpeedSlow; set => _bottomRetractionLiftSpeedSlow = value; } float _bottomRetractionLiftSpeedSlow = 10;
    [LocalizedDescription("BottomRetractionLiftSpeedFast", null, null)] public float BottomRetractionLiftSpeedFast { get => _bottomRetractionLiftSpeedFast; set => _bottomRetractionLiftSpeedFast = value; } float _bottomRetractionLiftSpeedFast = 10;
    [LocalizedDescription("RetractLiftSpeedEnd", null, null)] public float RetractLiftSpeedEnd { get => _retractLiftSpeedEnd; set => _retractLiftSpeedEnd = value; } float _retractLiftSpeedEnd = 7;
    [LocalizedDescription("BottomRetractionLiftSpeedCurvature", null, null)] public byte BottomRetractionLiftSpeedCurvature { get => _bottomRetractionLiftSpeedCurvature; set => _bottomRetractionLiftSpeedCurvature = value; } byte _bottomRetractionLiftSpeedCurvature = 5;
    [LocalizedDescription("RetractLiftCurvatureEnd", null, null)] public byte RetractLiftCurvatureEnd { get => _retractLiftCurvatureEnd; set => _retractLiftCurvatureEnd = value; } byte _retractLiftCurvatureEnd = 5;
    [LocalizedDescription("RetractionLiftSpeedStart", null, null)] public float RetractionLiftSpeedStart { get => _retractionLiftSpeedStart; set => _retractionLiftSpeedStart = value; } float _retractionLiftSpeedStart = 7;
    [LocalizedDescription("RetractionLiftSpeedSlow", null, null)] public float RetractionLiftSpeedSlow { get => _retractionLiftSpeedSlow; set => _retractionLiftSpeedSlow = value; } float _retractionLiftSpeedSlow = 10;
    [LocalizedDescription("RetractionLiftSpeedFast", null, null)] public float RetractionLiftSpeedFast { get => _retractionLiftSpeedFast; set => _retractionLiftSpeedFast = value; } float _retractionLiftSpeedFast = 10;
    [LocalizedDescription("BottomRetractLiftSpeedEnd", null, null)] public float BottomRetractLiftSpeedEnd { get => _bottomRetractLiftSpeedEnd; set => _bottomRetractLiftSpeedEnd = value; } float _bottomRetractLiftSpeedEnd = 7;
    [LocalizedDescription("RetractionLiftSpeedCurvature", null, null)] public byte RetractionLiftSpeedCurvature { get => _retractionLiftSpeedCurvature; set => _retractionLiftSpeedCurvature = value; } byte _retractionLiftSpeedCurvature = 5;
    [LocalizedDescription("BottomRetractLiftCurvatureEnd", null, null)] public byte BottomRetractLiftCurvatureEnd { get => _bottomRetractLiftCurvatureEnd; set => _bottomRetractLiftCurvatureEnd = value; } byte _bottomRetractLiftCurvatureEnd = 5;
    /// <summary>
    /// The three bottom timings are written as 16-bit values after division by 10, unlike the
    /// 24-bit non-bottom timings.
    /// </summary>
    [LocalizedDescription("BottomTimeBeforeLift", null, null)] public int BottomTimeBeforeLift { get => _bottomTimeBeforeLift; set => _bottomTimeBeforeLift = value; } int _bottomTimeBeforeLift = 3000;
    [LocalizedDescription("BottomTimeAfterLift", null, null)] public int BottomTimeAfterLift { get => _bottomTimeAfterLift; set => _bottomTimeAfterLift = value; } int _bottomTimeAfterLift = 3000;
    [LocalizedDescription("BottomTimeAfterReturn", null, null)] public int BottomTimeAfterReturn { get => _bottomTimeAfterReturn; set => _bottomTimeAfterReturn = value; } int _bottomTimeAfterReturn = 3000;
    [LocalizedDescription("NumberOfReserved", null, null)] public ushort NumberOfReserved { get => _numberOfReserved; set => _numberOfReserved = value; } ushort _numberOfReserved = 2;
    [LocalizedDescription("ProtocolType", null, null)] public byte ProtocolType { get => _protocolType; set => _protocolType = value; } byte _protocolType;

    /// <summary>
    /// Turns each input Layer into a MeshFile and appends it to Slices in list order; an empty list
    /// adds nothing.
    /// </summary>
    public override void LoadSlices(System.Collections.Generic.List<Layer> pmxzlist)
    {
        foreach (var qqqz in pmxzlist)
        {
            var qxxz = qqqz.GetParts();
            // The flag is true when at least one part of the layer is not a hole, so a layer made
            // only of holes gives false.
            bool quxz = qxxz.Count(a => a.IsNotHole()) > 0;
            // Using the current Slices count as the index numbers new slices consecutively after
            // any slices already present.
            MeshFile bxxu = new MeshFile(Slices.Count, qqqz.ZMm, qqqz.TMm, quxz);
            bxxu.AssignParts(qqqz.GetParts());
            Slices.Add(bxxu);
        }
    }

    /// <summary>
    /// Writes every header field in a fixed order; WriteBody reads the same fields in the same
    /// order, so the two sequences must stay in step.
    /// </summary>
    protected override void WriteHeader(Stream st)
    {
        BinaryWriter sw = new BinaryWriter(st);
        // HeaderLength goes first so a reader can learn the total header size before anything
        // else.
        BinaryExtensions.WriteUInt32BigEndian(sw, HeaderLength);
        BinaryExtensions.WriteUInt16BigEndian(sw, Version);
        sw.Write(ImageLogaritm);
        // Needs four encoded previews present, filled by the second constructor or WriteBody; each
        // one is written as its 24-bit length followed by its bytes.
        for (int i = 0; i < PreviewSizes.Length; i++) {
            BinaryExtensions.WriteInt24BigEndian(sw, layerByteCounts[i]);
            sw.Write(GetLayerImages()[i]);
        }
        BinaryExtensions.WriteUInt16BigEndian(sw, ResolutionX);
        BinaryExtensions.WriteUInt16BigEndian(sw, ResolutionY);
        BinaryExtensions.WriteUInt16BigEndian(sw, PixelAccuracy);
        sw.Write(Mirroring);
        sw.Write(BottomLightPWM);
        sw.Write(LightPWM);
        sw.Write(Grayscale);
        sw.Write(Distortion);
        sw.Write(SupportDelayedExposure);
        BinaryExtensions.WriteInt32BigEndian(sw, TotalLayers);
        BinaryExtensions.WriteUInt16BigEndian(sw, NumberOfParameters);
        BinaryExtensions.WriteInt32BigEndian(sw, EndLayerNumber);
        // LayerThickness is written as-is in 24 bits, with no further scaling.
        BinaryExtensions.WriteInt24BigEndian(sw, LayerThickness);
        sw.Write(NumberOfBottomLayers);
        // Integer division truncates, so an ExposureTime of 3005 is written as 300 and read back
        // as 3000.
        BinaryExtensions.WriteInt24BigEndian(sw, ExposureTime/10);
        BinaryExtensions.WriteInt24BigEndian(sw, ExposureTimeBottom/10);
        BinaryExtensions.WriteInt24BigEndian(sw, SupportDelayTime/10);
        BinaryExtensions.WriteInt24BigEndian(sw, SupportDelayTimeBottom/10);
        sw.Write(NumberOfTransitionLayers);
        sw.Write(TransitionType);
        BinaryExtensions.WriteInt24BigEndian(sw, TransitionLayerIntervalTimeDifference/10);
        BinaryExtensions.WriteInt24BigEndian(sw, TimeBeforeLift/10);
        BinaryExtensions.WriteInt24BigEndian(sw, TimeAfterLift/10);
        BinaryExtensions.WriteInt24BigEndian(sw, TimeAfterReturn/10);
        // Distances are scaled by 1000 and truncated, so 2.5 is written as 2500 and read back as
        // 2.5.
        BinaryExtensions.WriteInt24BigEndian(sw, (int)(ZLiftDistanceBottom*1000));
        BinaryExtensions.WriteInt24BigEndian(sw, (int)(ZLiftDistanceBottomTotal*1000));
        BinaryExtensions.WriteInt24BigEndian(sw, (int)(ZLiftDistance*1000));
        BinaryExtensions.WriteInt24BigEndian(sw, (int)(ZLiftDistanceTotal*1000));
        BinaryExtensions.WriteInt24BigEndian(sw, (int)(ZLiftRetractDistanceBottom*1000));
        BinaryExtensions.WriteInt24BigEndian(sw, (int)(ZLiftRetractDistanceBottomTotal*1000));
        BinaryExtensions.WriteInt24BigEndian(sw, (int)(ZLiftRetractDistance*1000));
        BinaryExtensions.WriteInt24BigEndian(sw, (int)(ZLiftRetractDistanceTotal*1000));
        sw.Write(CurvatureType);
        // Each lift and retract group writes start, slow and fast speeds followed by a curvature
        // byte; the cast truncates, so 7.9 is written as 7.
        BinaryExtensions.WriteInt16BigEndian(sw, (short)BottomLiftSpeedStart);
        BinaryExtensions.WriteInt16BigEndian(sw, (short)BottomLiftSpeedSlow);
        BinaryExtensions.WriteInt16BigEndian(sw, (short)BottomLiftSpeedFast);
        sw.Write(BottomLiftSpeedCurvature);
        BinaryExtensions.WriteInt16BigEndian(sw, (short)LiftSpeedStart);
        BinaryExtensions.WriteInt16BigEndian(sw, (short)LiftSpeedSlow);
        BinaryExtensions.WriteInt16BigEndian(sw, (short)LiftSpeedFast);
        sw.Write(LiftSpeedCurvature);
        BinaryExtensions.WriteInt16BigEndian(sw, (short)BottomRetractionLiftSpeedStart);
        BinaryExtensions.WriteInt16BigEndian(sw, (short)BottomRetractionLiftSpeedSlow);
        BinaryExtensions.WriteInt16BigEndian(sw, (short)BottomRetractionLiftSpeedFast);
        sw.Write(BottomRetractionLiftSpeedCurvature);
        BinaryExtensions.WriteInt16BigEndian(sw, (short)RetractionLiftSpeedStart);
        BinaryExtensions.WriteInt16BigEndian(sw, (short)RetractionLiftSpeedSlow);
        BinaryExtensions.WriteInt16BigEndian(sw, (short)RetractionLiftSpeedFast);
        sw.Write(RetractionLiftSpeedCurvature);
        // End speeds and their curvature bytes come after all four groups rather than inside them,
        // and WriteBody relies on this same placement.
        BinaryExtensions.WriteInt16BigEndian(sw, (short)BottomLiftSpeedEnd);
        sw.Write(BottomLiftCurvatureEnd);
        BinaryExtensions.WriteInt16BigEndian(sw, (short)LiftSpeedEnd);
        sw.Write(LiftCurvatureEnd);
        BinaryExtensions.WriteInt16BigEndian(sw, (short)RetractLiftSpeedEnd);
        sw.Write(RetractLiftCurvatureEnd);
        BinaryExtensions.WriteInt16BigEndian(sw, (short)BottomRetractLiftSpeedEnd);
        sw.Write(BottomRetractLiftCurvatureEnd);
        // These bottom timings are divided by 10 and cast to 16 bits, so only results up to 32767
        // keep their value.
        BinaryExtensions.WriteInt16BigEndian(sw, (short)(BottomTimeBeforeLift/10));
        BinaryExtensions.WriteInt16BigEndian(sw, (short)(BottomTimeAfterLift/10));
        BinaryExtensions.WriteInt16BigEndian(sw, (short)(BottomTimeAfterReturn/10));
        // Pads with NumberOfReserved zero bytes, which is 2 by default and is counted in the
        // 145-byte base of HeaderLength.
        for(int i = 0; i < NumberOfReserved; i++) sw.Write((byte)0);
        sw.Write(ProtocolType);
    }

    /// <summary>
    /// Reads a header from the stream in the exact order WriteHeader writes it, decodes the
    /// previews into bitmaps, and finishes by setting the slice geometry from the values read.
    /// </summary>
    protected override void WriteBody(Stream s)
    {
        BinaryReader sw = new BinaryReader(s);
        HeaderLength = BinaryExtensions.ReadUInt32BigEndian(sw);
        Version = BinaryExtensions.ReadUInt16BigEndian(sw);
        ImageLogaritm = sw.ReadByte();
        // Previous preview counts, buffers and bitmaps are replaced before reading so stale
        // entries cannot mix with the new ones.
        layerByteCounts = new int[4];
        SetLayerImages(new System.Collections.Generic.List<byte[]>());
        SetBitmaps(new System.Collections.Generic.List<SKBitmap>());
        for (int i = 0; i < PreviewSizes.Length; i++) {
            // Each preview is read as a 24-bit length and then that many bytes, mirroring
            // WriteHeader.
            layerByteCounts[i] = BinaryExtensions.ReadInt24BigEndian(sw);
            GetLayerImages().Add(sw.ReadBytes(layerByteCounts[i]));
            // Decodes the stored bytes at the size listed in PreviewSizes for this index and
            // builds a Bgra8888 bitmap of that size.
            var skbs = SkiaHelpers.CreateBitmapFromBytes(PixelRunCodec.ExpandRgb555RunsBigEndian(PreviewSizes[i].GetFirst(), PreviewSizes[i].GetSecond(), GetLayerImages()[i]), PreviewSizes[i].GetFirst(), PreviewSizes[i].GetSecond(), SKColorType.Bgra8888);
            GetBitmaps().Add(skbs);
        }
        ResolutionX = BinaryExtensions.ReadUInt16BigEndian(sw);
        ResolutionY = BinaryExtensions.ReadUInt16BigEndian(sw);
        PixelAccuracy = BinaryExtensions.ReadUInt16BigEndian(sw);
        Mirroring = sw.ReadByte();
        BottomLightPWM = sw.ReadByte();
        LightPWM = sw.ReadByte();
        Grayscale = sw.ReadByte();
        Distortion = sw.ReadByte();
        SupportDelayedExposure = sw.ReadByte();
        TotalLayers = BinaryExtensions.ReadInt32BigEndian(sw);
        NumberOfParameters = BinaryExtensions.ReadUInt16BigEndian(sw);
        EndLayerNumber = BinaryExtensions.ReadInt32BigEndian(sw);
        LayerThickness = BinaryExtensions.ReadInt24BigEndian(sw);
        NumberOfBottomLayers = sw.ReadByte();
        // Multiplying by 10 undoes the division in WriteHeader, so a stored 300 becomes 3000.
        ExposureTime = 10* BinaryExtensions.ReadInt24BigEndian(sw);
        ExposureTimeBottom = 10* BinaryExtensions.ReadInt24BigEndian(sw);
        SupportDelayTime = 10* BinaryExtensions.ReadInt24BigEndian(sw);
        SupportDelayTimeBottom = 10* BinaryExtensions.ReadInt24BigEndian(sw);
        NumberOfTransitionLayers = sw.ReadByte();
        TransitionType = sw.ReadByte();
        TransitionLayerIntervalTimeDifference = 10* BinaryExtensions.ReadInt24BigEndian(sw);
        TimeBeforeLift = 10* BinaryExtensions.ReadInt24BigEndian(sw);
        TimeAfterLift = 10* BinaryExtensions.ReadInt24BigEndian(sw);
        TimeAfterReturn = 10* BinaryExtensions.ReadInt24BigEndian(sw);
        // Dividing by 1000f restores the distance, so a stored 5000 becomes 5.0.
        ZLiftDistanceBottom = BinaryExtensions.ReadInt24BigEndian(sw) / 1000f;
        ZLiftDistanceBottomTotal = BinaryExtensions.ReadInt24BigEndian(sw) / 1000f;
        ZLiftDistance = BinaryExtensions.ReadInt24BigEndian(sw) / 1000f;
        ZLiftDistanceTotal = BinaryExtensions.ReadInt24BigEndian(sw) / 1000f;
        ZLiftRetractDistanceBottom = BinaryExtensions.ReadInt24BigEndian(sw) / 1000f;
        ZLiftRetractDistanceBottomTotal = BinaryExtensions.ReadInt24BigEndian(sw) / 1000f;
        ZLiftRetractDistance = BinaryExtensions.ReadInt24BigEndian(sw) / 1000f;
        ZLiftRetractDistanceTotal = BinaryExtensions.ReadInt24BigEndian(sw) / 1000f;
        CurvatureType = sw.ReadByte();
        // Speeds come back as whole numbers because they were truncated to 16-bit integers when
        // written.
        BottomLiftSpeedStart = BinaryExtensions.ReadInt16BigEndian(sw);
        BottomLiftSpeedSlow = BinaryExtensions.ReadInt16BigEndian(sw);
        BottomLiftSpeedFast = BinaryExtensions.ReadInt16BigEndian(sw);
        BottomLiftSpeedCurvature = sw.ReadByte();
        LiftSpeedStart = BinaryExtensions.ReadInt16BigEndian(sw);
        LiftSpeedSlow = BinaryExtensions.ReadInt16BigEndian(sw);
        LiftSpeedFast = BinaryExtensions.ReadInt16BigEndian(sw);
        LiftSpeedCurvature = sw.ReadByte();
        BottomRetractionLiftSpeedStart = BinaryExtensions.ReadInt16BigEndian(sw);
        BottomRetractionLiftSpeedSlow = BinaryExtensions.ReadInt16BigEndian(sw);
        BottomRetractionLiftSpeedFast = BinaryExtensions.ReadInt16BigEndian(sw);
        BottomRetractionLiftSpeedCurvature = sw.ReadByte();
        RetractionLiftSpeedStart = BinaryExtensions.ReadInt16BigEndian(sw);
        RetractionLiftSpeedSlow = BinaryExtensions.ReadInt16BigEndian(sw);
        RetractionLiftSpeedFast = BinaryExtensions.ReadInt16BigEndian(sw);
        RetractionLiftSpeedCurvature = sw.ReadByte();
        BottomLiftSpeedEnd = BinaryExtensions.ReadInt16BigEndian(sw);
        BottomLiftCurvatureEnd = sw.ReadByte();
        LiftSpeedEnd = BinaryExtensions.ReadInt16BigEndian(sw);
        LiftCurvatureEnd = sw.ReadByte();
        RetractLiftSpeedEnd = BinaryExtensions.ReadInt16BigEndian(sw);
        RetractLiftCurvatureEnd = sw.ReadByte();
        BottomRetractLiftSpeedEnd = BinaryExtensions.ReadInt16BigEndian(sw);
        BottomRetractLiftCurvatureEnd = sw.ReadByte();
        // The bottom timings are read from 16-bit fields and multiplied by 10, matching the
        // narrower writes in WriteHeader.
        BottomTimeBeforeLift = 10 * BinaryExtensions.ReadInt16BigEndian(sw);
        BottomTimeAfterLift = 10 * BinaryExtensions.ReadInt16BigEndian(sw);
        BottomTimeAfterReturn = 10 * BinaryExtensions.ReadInt16BigEndian(sw);
        // The number of bytes skipped comes from the current NumberOfReserved value and not from
        // the file, so it must equal the padding used when the file was written.
        for (int i = 0; i < NumberOfReserved; i++) sw.ReadByte();
        ProtocolType = sw.ReadByte();
        // Divides the pitch by 100 and then by 1000, so a PixelAccuracy of 5000 gives 0.05, and a
        // ResolutionX of 1920 then spans 96.
        float resmm = 1f*PixelAccuracy/100f/1000f;
        SetSliceGeometry(ResolutionX*resmm, ResolutionY*resmm, ResolutionX, ResolutionY, TotalLayers);
    }

    /// <summary>
    /// Method that writes a single layer
    /// </summary>
    /// <param name="strm">Output stream</param>
    /// <param name="ln">Layer number</param>
    protected override void WriteLayer(Stream strm, int ln)
    {
        // With the default LayerThickness of 10000 this gives 0.1.
        float LayerThicknessInM = LayerThickness / 100000.0f;

        // The z value is the middle of layer ln, (ln + 0.5) times the thickness, so layer 3 at
        // thickness 0.1 gets 0.35; the last argument marks the slice as having no non-hole parts.
        MeshFile lydt = new MeshFile(ln, (float)(0.5 * LayerThicknessInM + ln * LayerThicknessInM), (float)LayerThicknessInM, false);
        // The MeshFile writes itself to the stream and receives this document as an argument, so
        // it can use the header values set here.
        lydt.WriteTo(strm, this);
        // Each written layer is also appended to Slices, so calling WriteLayer after LoadSlices
        // adds entries after the loaded ones.
        Slices.Add(lydt);
    }
}

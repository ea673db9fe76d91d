using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BitMiracle.LibTiff.Classic;
using SkiaSharp;
internal sealed class TiffImageCodec : SliceDataBase {
    public TiffImageCodec(int layerNr, float zMm, float tMm, string name = null) : base(layerNr, zMm, tMm, name)
    {
    }

    public override string ExpandPlaceholders(string text, PrintJob job) {
        string source = text;
        PrintJob printJob = job;
        return base.ExpandPlaceholders(source, printJob) + StringPool.GetString(313568744);
    }
    protected override ByteSink CreateLayerSlice(SliceRendererBase renderer, SlotPool pool) {
        SliceExportDocument document = (SliceExportDocument)renderer;
        // The writer is built from the document's size, density, reversal flag and bit depth, the
        // same settings DecodeLayer writes into the TIFF tags.
        ByteSink sink = new TiffBitmapWriter(renderer.GetSliceSize(), renderer.GetPixelDensity(), document.IsReversed(), document.GetBitDepth());
        return sink;
    }
    public override void WriteTo(Stream stream, SliceRendererBase renderer) {
        using (MemoryStream buffer = new MemoryStream()) {
            // The whole incoming stream is read from its current position and stored as the raw
            // slice bytes, without being parsed.
            stream.CopyTo(buffer);
            byte[] data = buffer.ToArray();
            this.SetSliceData(data);
        }
    }
    public override void ReadFrom(Stream stream, SliceRendererBase renderer) {
        Stream target = stream;
        byte[] data = this.GetSliceData();
        // The stored bytes are written out unchanged, so the stream gets exactly what WriteTo
        // kept.
        target.Write(data, 0, this.GetSliceData().Length);
    }
    public override byte[] EncodeLayer(SliceRendererBase renderer, byte[]? pixels = null) {
        SliceExportDocument document = (SliceExportDocument)renderer;
        using (MemoryStream stream = new MemoryStream(this.GetSliceData())) {
            using (Tiff tiff = Tiff.ClientOpen(StringPool.GetString(313568735), StringPool.GetString(313568719), stream, new TiffStream())) {
                int width = tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
                int height = tiff.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
                if (pixels == null) {
                    // When no buffer is passed, a new one holds one byte per pixel, width * height
                    // in all.
                    pixels = new byte[width * height];
                }
                int bitsPerSample = tiff.GetField(TiffTag.BITSPERSAMPLE)[0].ToInt();
                short samplesPerPixel = tiff.GetField(TiffTag.SAMPLESPERPIXEL)[0].ToShort();
                // Only single-sample (grey or bilevel) images are handled; anything else returns
                // null rather than pixel data.
                if (samplesPerPixel != 1) {
                    return null;
                }
                int photometric = tiff.GetField(TiffTag.PHOTOMETRIC)[0].ToInt();
                int scanlineSize = tiff.ScanlineSize();
                byte[] scanline = new byte[width];
                for (int row = 0; row < height; row++) {
                    // Rows are copied as they are when bitsPerSample is not 1; 1-bit rows are
                    // unpacked to one byte per pixel, undoing the packing done in DecodeLayer.
                    if (bitsPerSample != 1) {
                        tiff.ReadScanline(scanline, row);
                        // Each row is copied to offset width * row, so row 3 of a 100-pixel-wide
                        // image starts at index 300.
                        Array.Copy(scanline, 0, pixels, width * row, scanline.Length);
                    } else {
                        tiff.ReadScanline(scanline, row);
                        for (int x = 0; x < width; x++) {
                            bool set = (scanline[x / 8] & (128 >> x % 8)) != 0;
                            pixels[width * row + x] = (byte)(set != document.IsReversed() ? 255 : 0);
                        }
                    }
                }
                return pixels;
            }
        }
    }
    public override void DecodeLayer(byte[] pixels, SliceRendererBase renderer) {
        SliceExportDocument document = (SliceExportDocument)renderer;
        int bitDepth = document.GetBitDepth();
        using (MemoryStream stream = new MemoryStream()) {
            using (Tiff tiff = Tiff.ClientOpen(StringPool.GetString(313769038), "w", stream, new TiffStream())) {
                // The slice size stores width in Start and height in End.
                int width = renderer.GetSliceSize().Start;
                int height = renderer.GetSliceSize().End;
                tiff.SetField(TiffTag.IMAGEWIDTH, width);
                tiff.SetField(TiffTag.IMAGELENGTH, height);
                tiff.SetField(TiffTag.COMPRESSION, Compression.LZW);
                tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                tiff.SetField(TiffTag.ROWSPERSTRIP, height);
                tiff.SetField(TiffTag.XRESOLUTION, renderer.GetPixelDensity().VectorX);
                tiff.SetField(TiffTag.YRESOLUTION, renderer.GetPixelDensity().VectorY);
                tiff.SetField(TiffTag.SUBFILETYPE, 0);
                tiff.SetField(TiffTag.BITSPERSAMPLE, document.GetBitDepth());
                tiff.SetField(TiffTag.FILLORDER, FillOrder.MSB2LSB);
                tiff.SetField(TiffTag.ORIENTATION, BitMiracle.LibTiff.Classic.Orientation.TOPLEFT);
                tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                tiff.SetField(TiffTag.GROUP4OPTIONS, 0);
                tiff.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                byte[] scanline = new byte[tiff.ScanlineSize()];
                for (int row = 0; row < height; row++) {
                    // Each row starts filled with the background byte, so any pixel the loops
                    // below leave alone keeps that value; reversed output starts all set (255) and
                    // clears bits, normal output starts clear (0) and sets bits.
                    byte fill = (byte)(document.IsReversed() ? 255 : 0);
                    for (int i = 0; i < scanline.Length; i++) {
                        scanline[i] = fill;
                    }
                    if (bitDepth != 1) {
                        // For depths other than 1, one row copies scanline.Length bytes starting
                        // at row * width, so pixels must hold at least width * height bytes when
                        // each sample is one byte.
                        Array.Copy(pixels, row * width, scanline, 0, scanline.Length);
                    } else {
                        if (document.IsReversed()) {
                            for (int x = 0; x < width; x++) {
                                byte value = pixels[row * width + x];
                                // Bits are packed most significant first, matching FILLORDER
                                // MSB2LSB: x = 10 lands in byte 1 under mask 128 >> 2 = 0x20.
                                byte mask = (byte)(128 >> x % 8);
                                // In reversed 1-bit output, a pixel of 127 or more clears its bit
                                // in the all-ones row, so bright source pixels come out as 0.
                                if (value >= 127) {
                                    scanline[x / 8] &= (byte)~mask;
                                }
                            }
                        } else {
                            for (int x = 0; x < width; x++) {
                                // In normal 1-bit output, a pixel of 127 or more sets its bit.
                                if (pixels[row * width + x] >= 127) {
                                    scanline[x / 8] |= (byte)(128 >> x % 8);
                                }
                            }
                        }
                    }
                    // A failed scanline write returns before SetSliceData, so the stored slice
                    // data keeps its earlier contents.
                    if (!tiff.WriteScanline(scanline, row)) {
                        return;
                    }
                }
            }
            // This runs after the Tiff object is disposed, so whatever the library writes to the
            // stream on close is included in the stored bytes.
            this.SetSliceData(stream.ToArray());
        }
    }
    public override Tuple<Vector2, IntRange> GetSlicePlacement(SliceRendererBase renderer) {
        using (MemoryStream stream = new MemoryStream(this.GetSliceData())) {
            using (Tiff tiff = Tiff.ClientOpen(StringPool.GetString(313568735), StringPool.GetString(313568719), stream, new TiffStream())) {
                int width = tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
                int height = tiff.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
                // The resolution is read as an int, so any fractional part of the stored value is
                // dropped before dividing.
                float xResolution = tiff.GetField(TiffTag.XRESOLUTION)[0].ToInt();
                float yResolution = tiff.GetField(TiffTag.YRESOLUTION)[0].ToInt();
                IntRange size = new IntRange(width, height);
                // Size in millimetres is pixels divided by dots per inch times 25.4: 2560 pixels
                // at 500 per inch gives 2560 / 500 * 25.4 = 130.048.
                return new Tuple<Vector2, IntRange>(25.4f * new Vector2(size.Start / xResolution, size.End / yResolution), size);
            }
        }
    }
}
internal sealed class CirclePointsPainter : GlyphRenderer {
    protected override void Initialize() {
        SKColor dotColor = SKColors.Red;
        this.DrawDot(new SKPoint(0.5f, 0.5f), 0.9f, UiTheme.GetFillColor(), false);
        // Seven dots are placed on a circle of radius 0.35 around the centre, on top of the large
        // background dot drawn first.
        foreach (Vector2 point in GeometryHelpers.GenerateCirclePoints(new Vector2(0.5f, 0.5f), 0.35f, 7, true)) {
            this.DrawDot(new SKPoint(point.VectorX, point.VectorY), 0.2f, dotColor, false);
        }
    }
}
internal sealed class TileRecord {
    private DateTime timestamp;
    private LicenseStatus source;
    private int version;
    private string label;
    private byte[] payload = new byte[128];
    public TileRecord(LicenseStatus source, int version) {
        this.SetTimestamp(DateTime.UtcNow);
        this.SetSource(source);
        this.SetVersion(version);
    }
    public TileRecord() {
    }
    public DateTime GetTimestamp() {
        TileRecord record = this;
        return record.timestamp;
    }
    public void SetTimestamp(DateTime value) {
        this.timestamp = value;
    }
    public LicenseStatus GetSource() {
        TileRecord record = this;
        return record.source;
    }
    public void SetSource(LicenseStatus value) {
        this.source = value;
    }
    public int GetVersion() {
        TileRecord record = this;
        return record.version;
    }
    public void SetVersion(int value) {
        this.version = value;
    }
    public string GetLabel() {
        TileRecord record = this;
        return record.label;
    }
    public void SetLabel(string value) {
        this.label = value;
    }
    public byte[] GetPayload() {
        TileRecord record = this;
        return record.payload;
    }
    public void SetPayload(byte[] value) {
        this.payload = value;
    }
    public void Serialize(BinaryWriter writer) {
        SerializationExtensions.WriteDateTime(writer, this.GetTimestamp());
        writer.Write((int)this.GetSource());
        writer.Write(this.GetVersion());
        SerializationExtensions.WriteString(writer, this.GetLabel());
        // Exactly the payload's length is written, but Deserialize always reads 128 bytes, so a
        // payload of any other length puts the two out of step.
        writer.Write(this.GetPayload());
    }
    public void Deserialize(BinaryReader reader) {
        this.SetTimestamp(SerializationExtensions.ReadDateTime(reader));
        this.SetSource((LicenseStatus)reader.ReadInt32());
        this.SetVersion(reader.ReadInt32());
        this.SetLabel(SerializationExtensions.ReadString(reader));
        // Fewer than 128 bytes come back if the stream ends early, since ReadBytes returns what is
        // left.
        this.SetPayload(reader.ReadBytes(128));
    }
    /// <summary>
    /// Equality compares timestamps only to the second and ignores the payload.
    /// </summary>
    public override bool Equals(object? obj) {
        if (obj == null) {
            return false;
        }
        // The cast throws for a non-null object that is not a TileRecord.
        TileRecord other = (TileRecord)obj;
        if (!SerializationExtensions.IsSameToSecond(other.GetTimestamp(), this.GetTimestamp())) {
            return false;
        }
        if (this.GetSource() != other.GetSource()) {
            return false;
        }
        if (this.GetVersion() != other.GetVersion()) {
            return false;
        }
        // A null label on this record throws here instead of comparing unequal.
        if (!this.GetLabel().Equals(other.GetLabel())) {
            return false;
        }
        return true;
    }
}
public struct RayTriangle {
    public Vector32 Start;
    public Vector32 End;
    public int VertexIndex;
    public FoldableMesh Mesh;
    private float hitDistance;
    private Vector32 hitNormal;
    private Vector32 hitPoint;
    public RayTriangle(Vector32 start, Vector32 end, int vertexIndex, FoldableMesh mesh) {
        this.Start = start;
        this.End = end;
        this.VertexIndex = vertexIndex;
        // A distance of -1 stands for no hit yet, the same value IntersectRay returns on a miss.
        this.SetHitDistance(-1f);
        this.Mesh = mesh;
        this.SetHitNormal(Vector32.Zero);
        this.SetHitPoint(Vector32.Zero);
    }
    public readonly float GetHitDistance() {
        ref readonly RayTriangle ray = ref this;
        return ray.hitDistance;
    }
    public void SetHitDistance(float value) {
        this.hitDistance = value;
    }
    public readonly Vector32 GetHitNormal() {
        ref readonly RayTriangle ray = ref this;
        return ray.hitNormal;
    }
    public void SetHitNormal(Vector32 value) {
        this.hitNormal = value;
    }
    public readonly Vector32 GetHitPoint() {
        ref readonly RayTriangle ray = ref this;
        return ray.hitPoint;
    }
    public void SetHitPoint(Vector32 value) {
        this.hitPoint = value;
    }
    /// <summary>
    /// The point is taken to lie in the triangle's plane; the three cross products of the vertex
    /// offsets must all point the same way for it to be inside.
    /// </summary>
    public bool ContainsPoint(Vector32 point) {
        Vector32 v0 = this.Mesh.GetFaceVertex(this.VertexIndex, 0);
        Vector32 v1 = this.Mesh.GetFaceVertex(this.VertexIndex, 1);
        Vector32 v2 = this.Mesh.GetFaceVertex(this.VertexIndex, 2);
        Vector32 d0 = v0 - point;
        Vector32 d1 = v1 - point;
        Vector32 d2 = v2 - point;
        Vector32 c12 = Vector32.Cross(d1, d2);
        Vector32 c20 = Vector32.Cross(d2, d0);
        Vector32 c01 = Vector32.Cross(d0, d1);
        // A zero cross product means the point is in line with that edge, so the test falls back
        // to checking the point against the edge segment.
        if (c01 == Vector32.Zero) {
            DimensionLine edge = new DimensionLine(v0, v1, SKColors.Red, null, 1f, false, false);
            if (edge.Contains(point)) {
                return true;
            }
            return false;
        } else if (c12 == Vector32.Zero) {
            DimensionLine edge = new DimensionLine(v1, v2, SKColors.Red, null, 1f, false, false);
            if (edge.Contains(point)) {
                return true;
            }
            return false;
        } else if (c20 == Vector32.Zero) {
            DimensionLine edge = new DimensionLine(v0, v2, SKColors.Red, null, 1f, false, false);
            if (edge.Contains(point)) {
                return true;
            }
            return false;
        }
        // A negative dot product means two of the cross products face opposite ways, so the point
        // is outside.
        if (Vector32.Dot(c12, c20) < 0f) {
            return false;
        }
        if (Vector32.Dot(c12, c01) < 0f) {
            return false;
        }
        return true;
    }
    public float IntersectRay(ValueRange ray) {
        LightBeam plane = new LightBeam(this.Mesh.GetTriangleNormal(this.VertexIndex), this.Mesh.GetFaceVertex(this.VertexIndex, 0));
        float distance = plane.IntersectLine(ray);
        // A negative distance means the plane was not hit, or was hit behind the ray's start.
        if (distance < 0f) {
            return -1f;
        }
        Vector32 hit = ray.Evaluate(distance);
        if (this.ContainsPoint(hit)) {
            return distance;
        }
        return -1f;
    }
    /// <summary>
    /// A triangle with any two vertices equal has no area and counts as degenerate.
    /// </summary>
    public bool IsDegenerate() {
        Vector32 v0 = this.Mesh.GetFaceVertex(this.VertexIndex, 0);
        Vector32 v1 = this.Mesh.GetFaceVertex(this.VertexIndex, 1);
        Vector32 v2 = this.Mesh.GetFaceVertex(this.VertexIndex, 2);
        if (!(v0 == v1)) {
            if (!(v1 == v2)) {
                return v2 == v0;
            }
        }
        return true;
    }
}
internal abstract class TimedOperation {
    private string name;
    public long TotalElapsedMilliseconds;
    private bool enabled;
    public abstract void ApplyStep(MiteZa.objects.StlModel model);
    public abstract void UndoStep(MiteZa.objects.StlModel model);
    public TimedOperation(string name) {
        this.SetName(name);
        this.SetEnabled(true);
    }
    public string GetName() {
        TimedOperation operation = this;
        return operation.name;
    }
    public void SetName(string value) {
        this.name = value;
    }
    public bool IsEnabled() {
        TimedOperation operation = this;
        return operation.enabled;
    }
    public void SetEnabled(bool value) {
        this.enabled = value;
    }
    /// <summary>
    /// Returns null when disabled; StopTiming then does nothing, so the total does not change.
    /// </summary>
    public virtual Stopwatch? StartTiming() {
        if (this.IsEnabled()) {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            return stopwatch;
        }
        return null;
    }
    public virtual void StopTiming(Stopwatch? stopwatch) {
        if (this.IsEnabled() && stopwatch != null) {
            stopwatch.Stop();
            // Interlocked.Add keeps the running total right when steps on several threads finish
            // at once.
            Interlocked.Add(ref this.TotalElapsedMilliseconds, stopwatch.ElapsedMilliseconds);
        }
    }
    public virtual string Describe() {
        return CoreExtensions.ToStringOrEmpty(this.GetName()) + StringPool.GetString(313762244) + this.TotalElapsedMilliseconds.ToString() + StringPool.GetString(313764723);
    }
}

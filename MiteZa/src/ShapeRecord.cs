using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// One layer of the Anycubic zip job (AnycubicZipJob). Its entry holds the layer either as pixel
/// runs, 4-bit levels as in the pw0 files (PWSZ), or as the outline segments of the pwszImg form
/// (PWSZ_Vector): a "{==" block with the solid area, the bounds and the number of objects, and a
/// "[--" block with one line per outline edge. Outline coordinates are millimetres from the centre
/// of the screen with Y pointing down, as on the layer image.
/// </summary>
internal sealed class ShapeRecord : SliceDataBase
{
    private static readonly byte[] FileStart = Encoding.ASCII.GetBytes("{==\0");

    private static readonly byte[] LinesStart = Encoding.ASCII.GetBytes("[--\0");

    private static readonly byte[] LinesEnd = Encoding.ASCII.GetBytes("--]\0");

    private static readonly byte[] FileEnd = Encoding.ASCII.GetBytes("==}\0");

    /// <summary>
    /// Lift height in mm and lift speed in mm/s.
    /// </summary>
    public float LiftHeight;

    public float LiftSpeed;

    /// <summary>
    /// Solid area in mm², outline bounds, number of outer outlines and the largest outer area; set
    /// by MeasureOutlines or read from a pwszImg entry.
    /// </summary>
    public float Area;

    public float MinX;

    public float MinY;

    public float MaxX;

    public float MaxY;

    public uint ObjectCount;

    public float MaxContourArea;

    /// <summary>
    /// The layer spans zBottom to zBottom + thickness, so ZMmBottom gives zBottom back.
    /// </summary>
    public ShapeRecord(string name, int layerIndex, float exposureSeconds, float zBottom, float thickness, float liftHeight, float liftSpeed)
        : base(layerIndex, zBottom + 0.5f * thickness, thickness, name)
    {
        ExposureTimeMs = exposureSeconds * 1000f;
        LiftHeight = liftHeight;
        LiftSpeed = liftSpeed;
    }

    /// <summary>
    /// Computes Area, the bounds, ObjectCount and MaxContourArea from the outlines. Outlines wound
    /// against the sum of all are holes and subtract from the area.
    /// </summary>
    public void MeasureOutlines()
    {
        Area = 0f;
        ObjectCount = 0u;
        MaxContourArea = 0f;
        MinX = MinY = MaxX = MaxY = 0f;
        List<Polygon> parts = GetParts();
        if (parts == null || parts.Count == 0)
        {
            return;
        }
        double[] signedAreas = new double[parts.Count];
        double total = 0.0;
        double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
        for (int i = 0; i < parts.Count; i++)
        {
            List<Point2D> vertices = parts[i].Vertices;
            double sum = 0.0;
            for (int j = 0; j < vertices.Count; j++)
            {
                Point2D point = vertices[j];
                Point2D next = vertices[(j + 1) % vertices.Count];
                sum += point.VectorX * next.VectorY - next.VectorX * point.VectorY;
                minX = Math.Min(minX, point.VectorX);
                maxX = Math.Max(maxX, point.VectorX);
                // Y is flipped to the image direction.
                minY = Math.Min(minY, -point.VectorY);
                maxY = Math.Max(maxY, -point.VectorY);
            }
            signedAreas[i] = sum / 2.0;
            total += signedAreas[i];
        }
        foreach (double signedArea in signedAreas)
        {
            if (signedArea != 0.0 && Math.Sign(signedArea) == Math.Sign(total))
            {
                ObjectCount++;
                MaxContourArea = Math.Max(MaxContourArea, (float)Math.Abs(signedArea));
            }
        }
        Area = (float)Math.Abs(total);
        if (minX <= maxX)
        {
            MinX = (float)minX;
            MinY = (float)minY;
            MaxX = (float)maxX;
            MaxY = (float)maxY;
        }
    }

    /// <summary>
    /// Reads the layer entry: a pwszImg block becomes the outlines, anything else is kept as pixel
    /// runs.
    /// </summary>
    public override void WriteTo(Stream stream, SliceRendererBase renderer)
    {
        MemoryStream memoryStream = new MemoryStream();
        stream.CopyTo(memoryStream);
        byte[] data = memoryStream.ToArray();
        if (!HasMark(data, 0, FileStart) || !HasMark(data, data.Length - 4, FileEnd))
        {
            SetSliceData(data);
            return;
        }
        BinaryReader reader = new BinaryReader(new MemoryStream(data));
        reader.ReadBytes(4);
        Area = reader.ReadSingle();
        MinX = reader.ReadSingle();
        MinY = reader.ReadSingle();
        MaxX = reader.ReadSingle();
        MaxY = reader.ReadSingle();
        reader.ReadUInt32();
        ObjectCount = reader.ReadUInt32();
        if (!HasMark(reader.ReadBytes(4), 0, LinesStart))
        {
            throw new InvalidDataException("Layer outlines lack their start mark.");
        }
        reader.ReadUInt32();
        uint lineCount = reader.ReadUInt32();
        reader.ReadUInt32();
        // Each line is four floats and a flag byte; a count past the data is rejected.
        if (lineCount > (data.Length - reader.BaseStream.Position) / 17)
        {
            throw new InvalidDataException("Layer outlines lie outside the entry.");
        }
        // Consecutive lines that meet form one outline; a line that starts elsewhere starts the
        // next outline.
        List<Polygon> parts = new List<Polygon>();
        List<Point2D> outline = null;
        Point2D last = default(Point2D);
        for (uint i = 0; i < lineCount; i++)
        {
            Point2D start = new Point2D(reader.ReadSingle(), -reader.ReadSingle());
            Point2D end = new Point2D(reader.ReadSingle(), -reader.ReadSingle());
            reader.ReadByte();
            if (outline == null || start.VectorX != last.VectorX || start.VectorY != last.VectorY)
            {
                AddOutline(parts, outline);
                outline = new List<Point2D> { start };
            }
            outline.Add(end);
            last = end;
        }
        AddOutline(parts, outline);
        SetParts(parts);
        SetSliceData(null);
    }

    private void AddOutline(List<Polygon> parts, List<Point2D> outline)
    {
        if (outline == null)
        {
            return;
        }
        // The closing line repeats the first point, which the polygon closes by itself.
        Point2D first = outline[0];
        Point2D end = outline[outline.Count - 1];
        if (outline.Count > 1 && first.VectorX == end.VectorX && first.VectorY == end.VectorY)
        {
            outline.RemoveAt(outline.Count - 1);
        }
        parts.Add(new Polygon(outline, ZMm, parts.Count, false, 0, false, Guid.NewGuid(), Guid.Empty, 0f));
    }

    private static bool HasMark(byte[] data, int offset, byte[] mark)
    {
        if (offset < 0 || data.Length < offset + mark.Length)
        {
            return false;
        }
        for (int i = 0; i < mark.Length; i++)
        {
            if (data[offset + i] != mark[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Writes the layer entry: the outlines for a vector job, the pixel runs otherwise.
    /// </summary>
    public override void ReadFrom(Stream stream, SliceRendererBase renderer)
    {
        AnycubicZipJob job = (AnycubicZipJob)renderer;
        BinaryWriter writer = new BinaryWriter(stream);
        if (!job.UseShortNames)
        {
            writer.Write(GetSliceData());
            writer.Flush();
            return;
        }
        MeasureOutlines();
        List<Point2D[]> lines = new List<Point2D[]>();
        if (GetParts() != null)
        {
            foreach (Polygon part in GetParts())
            {
                List<Point2D> vertices = part.Vertices;
                // Every edge, the closing one included; a single point is written as a line of
                // length zero.
                if (vertices.Count == 1)
                {
                    lines.Add(new Point2D[] { vertices[0], vertices[0] });
                    continue;
                }
                for (int i = 0; i < vertices.Count; i++)
                {
                    if (i == vertices.Count - 1 && vertices.Count < 3)
                    {
                        break;
                    }
                    lines.Add(new Point2D[] { vertices[i], vertices[(i + 1) % vertices.Count] });
                }
            }
        }
        writer.Write(FileStart);
        writer.Write(Area);
        writer.Write(MinX);
        writer.Write(MinY);
        writer.Write(MaxX);
        writer.Write(MaxY);
        writer.Write(0u);
        writer.Write(ObjectCount);
        writer.Write(LinesStart);
        writer.Write(0u);
        writer.Write((uint)lines.Count);
        writer.Write(1u);
        foreach (Point2D[] line in lines)
        {
            writer.Write((float)line[0].VectorX);
            writer.Write((float)-line[0].VectorY);
            writer.Write((float)line[1].VectorX);
            writer.Write((float)-line[1].VectorY);
            writer.Write((byte)1);
        }
        writer.Write(LinesEnd);
        writer.Write(FileEnd);
        writer.Flush();
    }

    /// <summary>
    /// The pixels of the layer, one byte each: unpacked from the runs, or drawn from the outlines
    /// of a layer read as pwszImg.
    /// </summary>
    public override byte[] EncodeLayer(SliceRendererBase renderer, byte[] data = null)
    {
        int width = renderer.GetSliceSize().Start;
        int height = renderer.GetSliceSize().End;
        if (GetSliceData() != null)
        {
            return PixelRunCodec.DecodeNibbleRuns(width, height, GetSliceData());
        }
        ScanlineRasterizer rasterizer = new ScanlineRasterizer(new LineDrawer(), renderer.GetSampleCount());
        rasterizer.DrawRectangle(0.0, 0.0, width, height);
        if (GetParts() != null)
        {
            foreach (Polygon part in GetParts())
            {
                rasterizer.StrokePolyline(part.Vertices, renderer.GetImageSize(), renderer.GetSliceSize());
            }
        }
        ByteGrid grid = new ByteGrid(LayerNrZeroBased, width, height, null);
        grid.Entries(new List<ByteWriterBase>());
        new SurfaceStitcher().LinkEdges(grid, rasterizer, new LzEncodeBuffer(), null, null, LayerNrZeroBased);
        grid.Finish();
        rasterizer.Reset();
        return grid.GetData();
    }

    public override void DecodeLayer(byte[] data, SliceRendererBase renderer)
    {
        SetSliceData(PixelRunCodec.EncodeNibbleRuns(data));
    }

    /// <summary>
    /// A job read from a file takes its screen size and resolution from the settings manifest.
    /// </summary>
    public override Tuple<Vector2, IntRange> GetSlicePlacement(SliceRendererBase renderer)
    {
        MiteZa.fjobV2.fpixeljob.fjobsinglefile.anycubiczip.MachineTypeManifest machineType = ((AnycubicZipJob)renderer).GetSettingsManifest()?.awrb;
        if (machineType == null || machineType.ResolutionX == 0u || machineType.ResolutionY == 0u)
        {
            return base.GetSlicePlacement(renderer);
        }
        return new Tuple<Vector2, IntRange>(new Vector2(machineType.PrintSizeX, machineType.PrintSizeY), new IntRange((int)machineType.ResolutionX, (int)machineType.ResolutionY));
    }
}

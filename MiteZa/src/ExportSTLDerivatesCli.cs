/*
 * Writes sliced layers as contour files, in a text or binary form chosen by the export settings.
 * The output is either one file holding the given layers or a folder with one file per model and
 * linked copy. ExecuteCore chooses between the two. Per-part files get their layer lists from
 * TrackBuilder.BuildLanes and unique names tracked in _fileNames. WriteContent dispatches to
 * WriteText or WriteBinary, which share BuildHeader, FindFirstLayerWithParts and the unit scaling,
 * and both write coordinates relative to the machine origin divided by the Units setting.
 * FrameOutliner stores a box origin and extent and draws its edges as debug lines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using MiteZa.fobject;
using MiteZa.fsettings;
using MiteZa.objects;

internal sealed class CliExporter : FileOperationBase
{
    /// <summary>
    /// These are the layers given by the caller. They are written as they are in single-file mode
    /// and are passed to BuildLanes in per-part mode.
    /// </summary>
    private List<Layer> _layers;

    /// <summary>
    /// This is the shared settings object from the application, not a copy, so the suffix default
    /// set in ExportModel_buildDocument stays in the settings.
    /// </summary>
    private FExportCliSettings _settings;

    // The file names this export has written, so parts that share a name get files of their own.
    private HashSet<string> _fileNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The parts to export are read once here, from the sliceable models and linked copies, so
    /// parts added to the session later are not exported by this instance.
    /// </summary>
    public CliExporter(ExportContext context, ProgressCallback progress, string filePath, List<Layer> layers)
        : base(context, progress, filePath, false)
    {
        _layers = layers;
        _settings = PrintSession.GetAppSettings().ExportCliSettings;
        StoredObjects = PrintSession.GetSliceableModels(false);
        LinkedCopies = PrintSession.GetSliceableLinkedCopies();
    }

    protected override void ExecuteCore()
    {
        // The path is required in both modes, since it names either the output file or the output
        // folder.
        if (string.IsNullOrEmpty(GetSourcePath()))
        {
            throw new ArgumentNullException(StringPool.GetString(313568711));
        }

        BeginProgress();

        // In per-part mode the path is used as a folder. A file already at that path is deleted so
        // the folder can be created there, and an existing folder is reused, which leaves any
        // older files in it.
        if (_settings.SeperateFiles)
        {
            if (File.Exists(GetSourcePath()))
            {
                File.Delete(GetSourcePath());
            }

            if (!Directory.Exists(GetSourcePath()))
            {
                Directory.CreateDirectory(GetSourcePath());
            }

            // Models and linked copies each get their own file, named from the sanitized part
            // name; a part whose name an earlier one took gets a number added.
            foreach (StlModel item in StoredObjects)
            {
                ExportModel_buildDocument(item.Id, item.Name);
            }

            foreach (FLinkedCopy item in LinkedCopies)
            {
                ExportModel_buildDocument(item.Id, item.Name);
            }
        }
        else
        {
            // File.Create truncates an existing file. WriteText and WriteBinary dispose their
            // writers, which also closes this stream before the using block ends.
            using (var document = File.Create(GetSourcePath()))
            {
                WriteContent(document, _layers);
            }
        }

        StopTiming();
        // The result callback is invoked only when no exception was thrown above, always with
        // false and null.
        resultCallback?.Invoke(false, null);
    }

    /// <summary>
    /// Writes one part's file, or two when support files are kept separate. The name is the
    /// sanitized part name with a fixed pool string removed wherever it occurs and then appended
    /// once at the end. MakeFileNameUnique then checks it against the names already used in this
    /// export.
    /// </summary>
    private void ExportModel_buildDocument(Guid id, string name)
    {
        string nametrim = FileSystemUtils.SanitizeFileName(name).Replace(StringPool.GetString(313601323), string.Empty) +
                          StringPool.GetString(313601323);
        nametrim = FileSystemUtils.MakeFileNameUnique(_fileNames, nametrim, StringPool.GetString(313601323));

        // An empty suffix is replaced by a default from the string pool and written back into the
        // shared settings.
        if (_settings.SeperateSupportFiles)
        {
            if (string.IsNullOrEmpty(_settings.SeperateSupportFilesSuffix))
            {
                _settings.SeperateSupportFilesSuffix = StringPool.GetString(313635140);
            }
        }

        // The support file name is the main name with the suffix inserted before each occurrence
        // of the appended pool string. It is sanitized again when the file is created.
        string nametrim2 = nametrim.Replace(StringPool.GetString(313601323),
            _settings.SeperateSupportFilesSuffix + StringPool.GetString(313601323));

        if (_settings.SeperateSupportFiles)
        {
            // The two files differ only in the two flags passed to BuildLanes, which are swapped
            // between the calls. Both use the same id and the same layers.
            using (var document = File.Create(GetSourcePath() + FileSystemUtils.GetDirectorySeparator() + nametrim))
            {
                WriteContent(document, TrackBuilder.BuildLanes(id, false, true, _layers));
            }

            using (var document = File.Create(GetSourcePath() + FileSystemUtils.GetDirectorySeparator() +
                                              FileSystemUtils.SanitizeFileName(nametrim2)))
            {
                WriteContent(document, TrackBuilder.BuildLanes(id, true, false, _layers));
            }
        }
        else
        {
            using (var document = File.Create(GetSourcePath() + FileSystemUtils.GetDirectorySeparator() +
                                              nametrim))
            {
                WriteContent(document,
                    TrackBuilder.BuildLanes(id, false, false, _layers));
            }
        }
    }

    /// <summary>
    /// Builds the header lines shared by both formats. Text mode adds two closing lines that binary
    /// mode leaves out. The bounds are taken from the layers, and the six values are formatted in
    /// the order min X, Y, Z and then max X, Y, Z. A timestamp from the local clock is included, so
    /// two exports of the same data differ in this line.
    /// </summary>
    private List<string> BuildHeader(List<Layer> layers, bool ascii)
    {
        var bounds = new BoundingBox3(layers);
        var header = new List<string>();
        header.Add(StringPool.GetString(313568660));
        if (ascii)
        {
            header.Add(StringPool.GetString(313568640));
        }
        else
        {
            header.Add(StringPool.GetString(313568882));
        }

        string unitsKey = StringPool.GetString(313568869);
        float units = _settings.Units;
        header.Add(unitsKey + units.ToString(StringPool.GetString(313568852)));
        header.Add(StringPool.GetString(313568845));
        header.Add(StringPool.GetString(313568825));
        header.Add(StringPool.GetString(313568801) + DateTime.Now.ToString(StringPool.GetString(313568787)));
        header.Add(StringPool.GetString(313568772) + string.Format(StringPool.GetString(313569011), new object[]
        {
            bounds.GetMin().VectorX, bounds.GetMin().VectorY, bounds.GetMin().Z,
            bounds.GetMax().VectorX, bounds.GetMax().VectorY, bounds.GetMax().Z
        }));
        header.Add(StringPool.GetString(313568963) + layers.Count.ToString());
        if (ascii)
        {
            header.Add(StringPool.GetString(313568947));
            header.Add(StringPool.GetString(313568929));
        }

        return header;
    }

    /// <summary>
    /// Returns the index of the first layer whose part list is non-null and non-empty. For layers
    /// with null, empty and three-part lists the result is 2. If no layer has parts, the result is
    /// the last index, and an empty list gives 0. The writers then read layers[0], so they need at
    /// least one layer.
    /// </summary>
    private int FindFirstLayerWithParts(List<Layer> layers)
    {
        int result = 0;
        for (int i = 0; i < layers.Count; i++)
        {
            result = i;
            if (layers[i].GetParts() != null && layers[i].GetParts().Count > 0)
            {
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Divides by the Units setting before formatting. With Units set to 0.01, a value of 10
    /// becomes 1000. A Units value of 0 gives a float infinity or NaN rather than an exception.
    /// </summary>
    private string FormatCoordinate(float value)
    {
        return (value / _settings.Units).ToString(StringPool.GetString(313605867));
    }

    private float ScaleCoordinate(float value)
    {
        return value / _settings.Units;
    }

    /// <summary>
    /// The Binary setting alone chooses the format. Both writers dispose their writer, and with it
    /// the given stream.
    /// </summary>
    public void WriteContent(Stream stream, List<Layer> layers)
    {
        if (_settings.Binary)
        {
            WriteBinary(stream, layers);
            return;
        }

        WriteText(stream, layers);
    }

    /// <summary>
    /// Writes the header, then a line with the bottom of the first layer with parts, then one line
    /// per layer with its top followed by one line per polygon. The StreamWriter uses ASCII, and
    /// its line ending is taken from the settings.
    /// </summary>
    public void WriteText(Stream stream, List<Layer> layers)
    {
        var stopwatch = new Stopwatch();
        stopwatch.Start();
        var writer = new StreamWriter(stream, Encoding.ASCII);
        writer.NewLine = FileSystemUtils.GetEndOfLineName(_settings.EndOfLineChar);
        foreach (string line in BuildHeader(layers, true))
        {
            writer.WriteLine(line);
        }

        int firstLayer = FindFirstLayerWithParts(layers);
        writer.WriteLine(StringPool.GetString(313568907) + FormatCoordinate(layers[firstLayer].ZMmBottom));
        int progress = 0;
        // Layers before the first one with parts are skipped. The progress counter starts at 0
        // here, while the total stays the full layer count.
        for (int i = firstLayer; i < layers.Count; i++)
        {
            Layer layer = layers[i];
            writer.WriteLine(StringPool.GetString(313568907) + FormatCoordinate(layers[i].ZMmTop));
            // GetParts may return null, as FindFirstLayerWithParts allows; that layer then has no
            // polylines.
            foreach (Polygon polygon in layer.GetParts() ?? Enumerable.Empty<Polygon>())
            {
                // Polygons with null or empty vertex lists are skipped and produce no line.
                if (polygon.Vertices != null)
                {
                    var vertices = polygon.Vertices;
                    if (vertices.Count != 0)
                    {
                        int orientation = polygon.IsCounterClockwise() ? 1 : 0;
                        // One extra point is counted because the first vertex is written again at
                        // the end to close the loop. A square with 4 vertices is written as 5
                        // points, which makes 10 numbers.
                        int pointCount = vertices.Count + 1;
                        writer.Write(StringPool.GetString(313569146) + orientation.ToString() + StringPool.GetString(313768996) +
                                     pointCount.ToString() + StringPool.GetString(313768996));
                        foreach (var vertex in vertices)
                        {
                            // Each coordinate is shifted by the machine origin before it is
                            // scaled. A vertex at X = 110 with OriginX = 100 and Units = 1 is
                            // written as 10.
                            writer.Write(FormatCoordinate((float)vertex.VectorX - PrintSession.GetCurrentMachine().OriginX) + StringPool.GetString(313768996));
                            writer.Write(FormatCoordinate((float)vertex.VectorY - PrintSession.GetCurrentMachine().OriginY) + StringPool.GetString(313768996));
                        }

                        writer.Write(FormatCoordinate((float)vertices.First().VectorX - PrintSession.GetCurrentMachine().OriginX) + StringPool.GetString(313768996));
                        // The last number has no trailing separator, and the empty WriteLine ends
                        // the polygon's line.
                        writer.Write(FormatCoordinate((float)vertices.First().VectorY - PrintSession.GetCurrentMachine().OriginY));
                        writer.WriteLine(string.Empty);
                    }
                }
            }

            Logger.Write(progress, layers.Count, ResourceStrings.GetString204());
            progress++;
        }

        // The closing line is written only in text mode. Disposing the writer flushes the buffered
        // text and closes the stream.
        writer.WriteLine(StringPool.GetString(313569126));
        writer.Dispose();
        stopwatch.Stop();
        SetElapsedMs(stopwatch.ElapsedMilliseconds);
    }

    /// <summary>
    /// Writes the same records as WriteText, but after the text header they are binary values in
    /// BinaryWriter's little-endian layout.
    /// </summary>
    public void WriteBinary(Stream stream, List<Layer> layers)
    {
        var stopwatch = new Stopwatch();
        stopwatch.Start();
        var writer = new BinaryWriter(stream, Encoding.ASCII);
        foreach (string line in BuildHeader(layers, false))
        {
            writer.Write(Encoding.ASCII.GetBytes(line));
            FileSystemUtils.WriteEndOfLine(writer, _settings.EndOfLineChar);
        }

        // This header string is written as bytes with no line ending after it, so the binary data
        // follows it directly.
        writer.Write(Encoding.ASCII.GetBytes(StringPool.GetString(313568947)));
        ushort layerCommand = 127;
        ushort polylineCommand = 130;
        int firstLayer = FindFirstLayerWithParts(layers);
        // Each layer record is a 2-byte ushort code followed by a 4-byte float height. The extra
        // record before the loop holds the bottom of the first layer with parts.
        writer.Write(layerCommand);
        writer.Write(ScaleCoordinate(layers[firstLayer].ZMmBottom));
        int progress = 0;
        for (int i = firstLayer; i < layers.Count; i++)
        {
            Layer layer = layers[i];
            writer.Write(layerCommand);
            writer.Write(ScaleCoordinate(layers[i].ZMmTop));
            foreach (Polygon polygon in layer.GetParts() ?? Enumerable.Empty<Polygon>())
            {
                if (polygon.Vertices != null)
                {
                    var vertices = polygon.Vertices;
                    if (vertices.Count != 0)
                    {
                        int orientation = polygon.IsCounterClockwise() ? 1 : 0;
                        int pointCount = vertices.Count + 1;
                        // A polyline record is the 2-byte code followed by three 4-byte ints and
                        // then pairs of 4-byte floats. The literal 1 is an int, so it also takes
                        // four bytes. A square with 4 vertices takes 2 + 12 + 5 * 8 = 54 bytes.
                        writer.Write(polylineCommand);
                        writer.Write(1);
                        writer.Write(orientation);
                        writer.Write(pointCount);
                        foreach (var vertex in vertices)
                        {
                            writer.Write(ScaleCoordinate((float)vertex.VectorX - PrintSession.GetCurrentMachine().OriginX));
                            writer.Write(ScaleCoordinate((float)vertex.VectorY - PrintSession.GetCurrentMachine().OriginY));
                        }

                        writer.Write(ScaleCoordinate((float)vertices.First().VectorX - PrintSession.GetCurrentMachine().OriginX));
                        writer.Write(ScaleCoordinate((float)vertices.First().VectorY - PrintSession.GetCurrentMachine().OriginY));
                    }
                }
            }

            Logger.Write(progress, layers.Count, ResourceStrings.GetString204());
            progress++;
        }

        // Binary output ends with the last polyline and has no closing record, unlike the text
        // output.
        writer.Dispose();
        stopwatch.Stop();
        SetElapsedMs(stopwatch.ElapsedMilliseconds);
    }
}

/// <summary>
/// Holds a box given by a corner and an extent. Outlines starts empty and is not touched by the
/// code shown here.
/// </summary>
internal sealed class FrameOutliner
{
    public Vector32 Origin;
    public Vector32 Extent;
    public List<SupportPoint> Outlines = new List<SupportPoint>();

    public FrameOutliner(Vector32 origin, Vector32 extent)
    {
        Origin = origin;
        Extent = extent;
    }

    /// <summary>
    /// Adds eight debug lines. Four rise by Extent.Z from the box's four corners, and four join
    /// those same corners in a loop, so no lines connect the raised ends. A negative Extent.Z makes
    /// the rising lines point downward.
    /// </summary>
    public void DrawFrame()
    {
        var box = new BoundingBox3(Origin, Origin + Extent);
        DebugDraw.AddLine(box.MinCorner(), box.MinCorner() + new Vector32(0f, 0f, Extent.Z));
        DebugDraw.AddLine(box.CornerXMax(), box.CornerXMax() + new Vector32(0f, 0f, Extent.Z));
        DebugDraw.AddLine(box.CornerXYMax(), box.CornerXYMax() + new Vector32(0f, 0f, Extent.Z));
        DebugDraw.AddLine(box.CornerYMax(), box.CornerYMax() + new Vector32(0f, 0f, Extent.Z));
        DebugDraw.AddLine(box.MinCorner(), box.CornerXMax());
        DebugDraw.AddLine(box.CornerXYMax(), box.CornerXMax());
        DebugDraw.AddLine(box.CornerXYMax(), box.CornerYMax());
        DebugDraw.AddLine(box.CornerYMax(), box.MinCorner());
    }
}

/*
 * Stores, per nozzle track, the angular arcs where circles of increasing radius (one per nozzle)
 * cross the polygons of one slice. These arcs are turned into a text file, an optional grayscale
 * PNG and an on-screen overlay. BuildSegments fills the layers dictionary from the slice polygons,
 * and LoadSegments adds to it from a stream in the layout SaveSlices writes; SaveSlices and
 * UpdateOverlay read it. Each arc is a Position3D whose X and Y are start and end angles from
 * Atan2 and whose Z is the track radius. An end angle below its start means the arc wraps through
 * ±π.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal sealed class SliceCache : Layer
{
    /// <summary>
    /// Key is the nozzle index from 0, value is that track's arcs; BuildSegments replaces the whole
    /// dictionary, LoadSegments adds to it.
    /// </summary>
    private Dictionary<int, List<Position3D>> layers;
    /// <summary>
    /// Cached overlay buffers for arc start points, end points and arc lines; null until
    /// UpdateOverlay first runs.
    /// </summary>
    private LineBuffer renderOpenGL;
    private LineBuffer renderCloseGL;
    private LineMesh renderConGL;

    public SliceCache(int num, float zAxisOffset, float layerThickness, string name = null)
        : base(num, zAxisOffset, layerThickness, name)
    {
        layers = new Dictionary<int, List<Position3D>>();
    }

    public override string ExpandPlaceholders(string Base, PrintJob bundle)
    {
        return base.ExpandPlaceholders(Base, bundle) + StringPool.GetString(313736196);
    }

    public void SaveSlices(Stream stream, SwathPrintDocument bundle)
    {
        using (StreamWriter streamWriter = new StreamWriter(stream))
        {
            // Writes one header with the layer number, then per nozzle index a header line
            // followed by one line per arc giving radius, start angle and end angle, the order
            // LoadSegments parses. Disposing the writer also closes the given stream.
            streamWriter.WriteLine(StringPool.GetString(313736443), LayerNrZeroBased);
            foreach (int index in layers.Keys)
            {
                streamWriter.WriteLine(StringPool.GetString(313736425), index);
                foreach (Position3D polarPolys in layers[index])
                {
                    streamWriter.WriteLine(StringPool.GetString(313736404), polarPolys.Z, polarPolys.X, polarPolys.Y);
                }
            }
        }

        if (bundle.OutputPng)
        {
            // Width is the outermost track's circumference divided by the swath spacing. Inner
            // radius 10, 4 nozzles, swath width 0.5 and spacing 0.1 give radius 11.75 and
            // 2π·11.75/0.1 ≈ 738 columns; each row is one nozzle track.
            double length = bundle.InnerRadiusMm + (bundle.NozzleCount - .5f) * bundle.SwathWidthMm;
            int width = (int)(Math.PI * 2 * length / bundle.SwathSpacingMm);
            int height = bundle.NozzleCount;
            string name = Filename.Replace(StringPool.GetString(313736196), StringPool.GetString(313759914));
            byte[] b = new byte[width];
            using (FileStream stream1 = new FileStream(bundle.FilePath + FileSystemUtils.GetDirectorySeparator() + name, FileMode.Create))
            {
                // 8-bit grayscale rows without alpha, one byte per column.
                var info = new Hjg.Pngcs.ImageInfo(width, height, 8, false, true, false);
                var writer = new Hjg.Pngcs.PngWriter(stream1, info);
                int stored_y = 0;
                // Rows go from the highest nozzle index down to 0, so the outermost track is the
                // top row; every index in that range must be present in layers.
                for (int y = bundle.NozzleCount - 1; y >= 0; y--)
                {
                    Array.Clear(b, 0, b.Length);
                    foreach (Position3D coord in layers[y])
                    {
                        // Angles in -π..π map linearly to columns, so with 738 columns angle 0
                        // lands at 369. A wrapping arc from 730 to 5 has width added to its end
                        // (743), and the modulo fills columns 730..737 and 0..4.
                        int start = (int)((coord.X + Math.PI) / (2 * Math.PI) * width);
                        int end = (int)((coord.Y + Math.PI) / (2 * Math.PI) * width);
                        if (end < start)
                        {
                            end += width;
                        }

                        for (int x = start; x < end; x++)
                        {
                            b[x % width] = 255;
                        }
                    }

                    writer.WriteRowByte(b, stored_y);
                    stored_y += 1;
                }

                writer.End();
            }
        }
    }

    public void LoadSegments(Stream stream, SwathPrintDocument bundle)
    {
        using (StreamReader reader = new StreamReader(stream))
        {
            var layer = new List<Position3D>();
            int lay = -1;
            while (!reader.EndOfStream)
            {
                string line = reader.ReadLine();
                // Lines with this prefix are ignored.
                if (line.StartsWith(StringPool.GetString(313736369)))
                {
                    continue;
                }

                // A layer header closes the previous layer, if any, and starts a new list. Add
                // throws if that index is already in layers, which this method does not clear
                // first.
                if (line.StartsWith(StringPool.GetString(313736354)))
                {
                    if (lay != -1)
                    {
                        layers.Add(lay, layer);
                    }

                    lay = int.Parse(line.Replace(StringPool.GetString(313736341), string.Empty));
                    layer = new List<Position3D>();
                }
                else if (line.StartsWith(StringPool.GetString(313736325)))
                {
                    line = line.Replace(StringPool.GetString(313736325), string.Empty);
                    string[] cc = line.Split(' ');
                    double theta = double.Parse(cc[0]);
                    double s = double.Parse(cc[1]);
                    double e = double.Parse(cc[2]);
                    // The three fields are radius, start angle and end angle, stored as Z, X and Y
                    // to match BuildSegments.
                    var p = new Position3D(s, e, theta);
                    layer.Add(p);
                }
            }

            // The last open layer is added after the loop; input with no layer header stores any
            // arcs under key -1.
            layers.Add(lay, layer);
        }
    }

    public void BuildSegments(SwathPrintDocument packet)
    {
        float zCoordinate;
        DoublePair cross;
        DoublePair cross1;
        foreach (Polygon i in GetParts())
        {
            // Polar vertices must exist before the track loop, since their First is compared with
            // each track radius.
            i.BuildPolarVertices();
        }

        List<CrossingPoint> intersections;
        var layersAary = new List<Position3D>();
        intersections = new List<CrossingPoint>();
        layers = new Dictionary<int, List<Position3D>>();
        for (var layer = 0; layer < packet.NozzleCount; layer++)
        {
            // The track radius sits at the middle of each nozzle's swath: inner radius 10 and
            // swath width 0.5 give 10.25 for nozzle 0 and 10.75 for nozzle 1.
            zCoordinate = packet.InnerRadiusMm + (0.5f + layer) * packet.SwathWidthMm;
            layersAary = new List<Position3D>();
            intersections.Clear();
            foreach (Polygon message in GetParts())
            {
                int pointIndex = 0;
                while (pointIndex < message.PolarVertices.Count)
                {
                    // Edges wrap from the last vertex back to the first, so each polygon is
                    // treated as closed.
                    int nextPointIndex = pointIndex == message.PolarVertices.Count - 1 ? 0 : pointIndex + 1;
                    cross = message.PolarVertices[pointIndex];
                    cross1 = message.PolarVertices[nextPointIndex];
                    Vector2D tmpa = message.Vertices[pointIndex];
                    Vector2D tmpb = message.Vertices[nextPointIndex];
                    // An edge whose start is inside the circle and whose end is outside is
                    // recorded with true, the reverse with false. An edge with both ends inside
                    // cannot meet the circle, and an endpoint exactly on the radius matches no
                    // branch.
                    if (cross.First < zCoordinate && cross1.First > zCoordinate)
                    {
                        IndexedSegment crossInfo =
                            GeometryMath.SegmentCircleIntersect(zCoordinate, tmpa, tmpb, Vector2D.Zero);
                        if (crossInfo.Index == 1)
                        {
                            var point = new DoublePair(crossInfo.Start.Length(),
                                Math.Atan2(crossInfo.Start.Y, crossInfo.Start.X));
                            intersections.Add(new CrossingPoint(point, true));
                        }
                    }
                    else if (cross.First > zCoordinate && cross1.First < zCoordinate)
                    {
                        IndexedSegment crossInfo =
                            GeometryMath.SegmentCircleIntersect(zCoordinate, tmpa, tmpb, Vector2D.Zero);
                        if (crossInfo.Index == 1)
                        {
                            var point = new DoublePair(crossInfo.Start.Length(),
                                Math.Atan2(crossInfo.Start.Y, crossInfo.Start.X));
                            intersections.Add(new CrossingPoint(point, false));
                        }
                    }
                    else if (cross.First > zCoordinate && cross1.First > zCoordinate)
                    {
                        // With both ends outside, the edge can still dip inside when its closest
                        // point to the origin is nearer than the radius. The two crossings' flags
                        // then depend on which side of the origin-to-midpoint line the edge's end
                        // and first intersection lie.
                        double highpoint = GeometryHelpers.ClosestPointOnSegment(tmpa, tmpb, Vector2D.Zero).Length();

                        if (highpoint < zCoordinate)
                        {
                            IndexedSegment crossInfo1 =
                                GeometryMath.SegmentCircleIntersect(zCoordinate, tmpa, tmpb, Vector2D.Zero);

                            if (crossInfo1.Index == 2)
                            {
                                var point1 = new DoublePair(crossInfo1.Start.Length(),
                                    Math.Atan2(crossInfo1.Start.Y, crossInfo1.Start.X));
                                var point2 = new DoublePair(crossInfo1.End.Length(),
                                    Math.Atan2(crossInfo1.End.Y, crossInfo1.End.X));
                                var middle = (crossInfo1.Start + crossInfo1.End) / 2d;

                                bool aboveMiddle;
                                if (GeometryHelpers.IsLeftOfEdge(Vector2D.Zero, middle, tmpb))
                                {
                                    aboveMiddle = GeometryHelpers.IsLeftOfEdge(Vector2D.Zero, middle, crossInfo1.Start);
                                    if (aboveMiddle)
                                    {
                                        intersections.Add(new CrossingPoint(point2, false));
                                        intersections.Add(new CrossingPoint(point1, true));
                                    }
                                    else
                                    {
                                        intersections.Add(new CrossingPoint(point1, false));
                                        intersections.Add(new CrossingPoint(point2, true));
                                    }
                                }
                                else
                                {
                                    aboveMiddle = GeometryHelpers.IsLeftOfEdge(Vector2D.Zero, middle, crossInfo1.Start);
                                    if (aboveMiddle)
                                    {
                                        intersections.Add(new CrossingPoint(point2, true));
                                        intersections.Add(new CrossingPoint(point1, false));
                                    }
                                    else
                                    {
                                        intersections.Add(new CrossingPoint(point1, true));
                                        intersections.Add(new CrossingPoint(point2, false));
                                    }
                                }
                            }
                        }
                    }

                    pointIndex++;
                }
            }

            if (intersections.Count > 0)
            {
                // After sorting by angle, pairs are (true, false). A first crossing with false
                // means an arc spans ±π, so the last crossing moves to the front. Crossings at
                // -2.5 false, -1 true, 1 false, 3 true become 3, -2.5, -1, 1, giving arcs 3→-2.5
                // (wrapping) and -1→1.
                intersections = intersections.OrderBy(x => x.Polar.Second).ToList();
                if (intersections[0].IsEntering == false)
                {
                    CrossingPoint temp = intersections[intersections.Count - 1];
                    intersections.RemoveAt(intersections.Count - 1);
                    intersections.Insert(0, temp);
                }

                // Integer halving drops an unpaired last crossing.
                for (var i = 0; i < intersections.Count / 2; i++)
                {
                    int a = i * 2;
                    int b = (i * 2) + 1;
                    var thisOpenSeg = new Position3D(intersections[a].Polar.Second, intersections[b].Polar.Second, zCoordinate);
                    layersAary.Add(thisOpenSeg);
                }
            }

            // Every nozzle index gets an entry, empty when nothing crosses, which the PNG loop in
            // SaveSlices relies on.
            layers.Add(layer, layersAary);
        }
    }

    public override long GetEstimatedSize()
    {
        // Counts 16 bytes per vertex, so 100 vertices give 1600.
        return GetParts().Sum(x => x.Vertices.Count) * 8 * 2;
    }

    public void UpdateOverlay(SwathPrintDocument o)
    {
        // Buffers are built only when absent or without layout, so changes to layers appear only
        // after they are rebuilt.
        if (renderOpenGL == null || !renderOpenGL.HasLayout())
        {
            renderOpenGL = new LineBuffer(StringPool.GetString(313736564));
            renderCloseGL = new LineBuffer(StringPool.GetString(313736538));
            renderConGL = new LineMesh(StringPool.GetString(313736513));

            Dictionary<int, List<Position3D>> d1 = layers;

            Vector32[] openStuff = new Vector32[d1.Sum(item => item.Value.Count)];
            Vector32[] closeStuff = new Vector32[d1.Sum(item => item.Value.Count)];

            List<DimensionLine> linelines = new List<DimensionLine>(openStuff.Length * 10);

            double LineSegmentSize = 0.05;
            int index = 0;
            foreach (int key in layers.Keys)
            {
                foreach (Position3D c in layers[key])
                {
                    // Start and end points lie on the track circle at the slice height ZMm.
                    Vector32 a = CoreExtensions.ToFloat(new Point3D(
                            c.Z * Math.Cos(c.X),
                            c.Z * Math.Sin(c.X), (double)ZMm));

                    Vector32 b = CoreExtensions.ToFloat(new Point3D(
                            c.Z * Math.Cos(c.Y),
                            c.Z * Math.Sin(c.Y), (double)ZMm));

                    openStuff[index] = a;
                    closeStuff[index] = b;
                    index++;

                    // A negative span gets a full turn added: 3 to -2.5 is -5.5 + 2π ≈ 0.78.
                    var arcsize = c.Y - c.X;
                    if (arcsize < 0)
                    {
                        arcsize += Math.PI * 2;
                    }

                    // The span's fraction of a full turn times the radius sets how many 0.05
                    // pieces to draw. π/2 at radius 10 gives 2.5 and 50 pieces, each a Z rotation
                    // of π/100 about the origin. A final piece joins the last rotated point to the
                    // exact end, so rounding leaves no gap.
                    var dist_mm = (arcsize / (Math.PI * 2) * c.Z);
                    if (dist_mm <= LineSegmentSize)
                    {
                        linelines.Add(new DimensionLine(a, b));
                    }
                    else
                    {
                        var LineCount = (int)(dist_mm / LineSegmentSize);
                        var inc = Matrix42.RotationZ((float)(arcsize / LineCount));

                        var a1 = a;
                        for (int i = 0; i < LineCount; i++)
                        {
                            var newLast = Vector32.Transform(a1, inc);
                            linelines.Add(new DimensionLine(a1, newLast));
                            a1 = newLast;
                        }

                        linelines.Add(new DimensionLine(a1, b));
                    }
                }
            }

            renderOpenGL.SetPoints(openStuff);
            renderCloseGL.SetPoints(closeStuff);
            renderConGL.SetPoints(linelines);
        }

        // Drawing runs on every call using the cached buffers.
        renderOpenGL.Draw(Matrix42.Identity, SkiaHelpers.ToHsla(SkiaSharp.SKColors.Green), 3f);
        renderCloseGL.Draw(Matrix42.Identity, SkiaHelpers.ToHsla(SkiaSharp.SKColors.Red), 3f);
        renderConGL.DrawSegment(Matrix42.Identity, SkiaHelpers.ToHsla(SkiaSharp.SKColors.Blue));
    }

    public override void Dispose()
    {
        // Apply is called on each buffer that exists and has a layout.
        if (renderOpenGL != null)
        {
            if (renderOpenGL.HasLayout())
            {
                renderOpenGL.Apply();
            }
        }

        if (renderCloseGL != null && renderCloseGL.HasLayout())
        {
            renderCloseGL.Apply();
        }

        if (renderConGL != null && renderConGL.HasLayout())
        {
            renderConGL.Apply();
        }
    }
}

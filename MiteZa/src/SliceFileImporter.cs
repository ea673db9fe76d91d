/*
 * Imports a slice file: a text header of CR LF lines ended by byte 26 at a line start, 256 skipped
 * bytes, a byte-counted table of four-float entries, then layers of a z value and outlines of
 * float pairs, closed by an outline count of uint.MaxValue. ReadSlices merges the layers by z into
 * one GeometryLayer2 under a display, may split it into several displays, and puts either meshes
 * built from them or the displays themselves into importedParts. ReadLayerHeight repeats the parse
 * only far enough to report the spacing, which RecordAddition may copy into the print profile.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using MiteZa.objects;
using System.Linq;
using System.Diagnostics;

[MenuItem(".slc", CommandCategory.Open, @"
      (Slice file). A binary file consisting of 2D Curves at different Z levels. Can be converted to PNG slices after import or alternatively it can be converted to a mesh.
    ", 0)]
sealed class SliceFileImporter : ImporterBase
{
    /// <summary>
    /// Options set by the constructor: mesh turns displays into StlModel meshes, separate splits
    /// the geometry into several displays, adjustHollow runs MeshOptimizer with adjustHollowStep,
    /// justSep also keeps each display beside its mesh, and smoothv and parallel go to
    /// ContourMesher.
    /// </summary>
    bool mesh = true;
    float smoothv = 1;
    bool parallel = false;
    bool separate = false;
    bool adjustHollow = true;
    int adjustHollowStep = 80;
    bool justSep = false;




    /// <summary>
    /// allowScaleOnImport and autoPlaceSingle are switched off here whatever the caller passes; every
    /// other flag is stored as given.
    /// </summary>
    public SliceFileImporter(CompletionCallback callback, ProgressCallback progress, string filename, bool mesh, float smoothv, bool justSep, bool adjustHollow, int adjustHollowStep, bool parallel, bool separate) : base(callback, progress, filename)
    {
        this.mesh = mesh;
        this.smoothv = smoothv;
        this.parallel = parallel;
        this.adjustHollow = adjustHollow;
        this.adjustHollowStep = adjustHollowStep;
        this.allowScaleOnImport = false;
        this.autoPlaceSingle = false;
        this.separate = separate;
        this.justSep = justSep;
    }

    /// <summary>
    /// The stream is closed once ReadSlices returns or throws; the results are left in
    /// importedParts.
    /// </summary>
    protected override void ExecuteCore()
    {
        using (var f = File.OpenRead(this.GetSourcePath()))
        {
            this.ReadSlices(f);
        }
    }

    /// <summary>
    /// 转换slc文件
    /// </summary>
    public void ReadSlices(Stream filestream)
    {
        ObjectListDisplay pj = new ObjectListDisplay(this.GetFileName());
        List<byte> list = new List<byte>();

        using (BinaryReader br = new BinaryReader(filestream))
        {
            // Header lines are read byte by byte: a CR LF pair ends a line and is stripped, while
            // byte 26 ends the header only at the start of a line and is kept as text elsewhere.
            // The bytes 41 42 0D 0A 1A give the one line "AB".
            bool break1 = false;
            List<string> head = new List<string>();
            while (!break1)
            {
                bool break2 = false;
                list = new List<byte>();
                byte res = 0;
                while (!break2)
                {
                    res = br.ReadByte();
                    if (res == 26)
                    {
                        if (list.Count == 0)
                        {
                            break1 = true;
                            break2 = true;
                            break;
                        }
                    }
                    list.Add(res);
                    if (list.Count > 1)
                    {
                        if (list[list.Count - 2] == 0x0D && list[list.Count - 1] == 0x0A)
                        {
                            break2 = true;
                            list.RemoveAt(list.Count - 1);
                            list.RemoveAt(list.Count - 1);
                            head.Add(Encoding.Default.GetString(list.ToArray()));
                            list.Clear();
                            break;
                        }
                    }

                }
            }
            pj.SetObjectNames(head);
            // cf turns inches into millimetres when any header line contains units=inches in any
            // letter case, and it scales every float read after this point.
            float cf = 1;
            foreach (var item in head)
            {
                if (item.ToLower().Contains("units=inches"))
                {
                    cf = 25.4f;
                }
            }
            // The 256 bytes after the header are skipped, and one count byte, so at most 255,
            // gives the number of four-float table entries.
            br.ReadBytes(256);
            uint numBoundingCoordinates = br.ReadByte();
            for (int i = 0; i < numBoundingCoordinates; i++)
            {
                pj.GetObjects().Add(new Curve2D(br.ReadSingle() * cf, br.ReadSingle() * cf, br.ReadSingle() * cf, br.ReadSingle() * cf));
            }
            if (pj.GetObjects().Count > 0)
            {
                // The first entry's LayerThickness is multiplied by 1000 to give the spacing; 0.05 becomes
                // 50. The adopt check in RecordAddition compares this value with the profile
                // thickness.
                pj.SetSpacing(pj.GetObjects().First().LayerThickness * 1000f);
            }
            // pNum is only the layer total for progress messages: 400, unless a layerdescriptor
            // line has at least six space-separated tokens whose fifth and sixth parse as floats
            // once "px=" is removed; then it is 1000 times their difference over the spacing, so 0
            // and 10 with spacing 50 give 200.
            int pNum = 400;
            var px = pj.GetObjectNames().Where(o => o.ToLower().Contains("layerdescriptor:")).FirstOrDefault();
            if (!string.IsNullOrEmpty(px))
            {
                var px1 = px.ToLower().Split(new string[] { "layerdescriptor:" }, StringSplitOptions.RemoveEmptyEntries).Last().Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                float f1 = 0;
                float f2 = 0;
                if (px1.Length >= 6 && float.TryParse(px1[4].Replace("px=", "").Trim(), out f1) && float.TryParse(px1[5].Replace("px=", "").Trim(), out f2))
                {
                    pNum = (int)(1000f * (f2 - f1) / pj.GetSpacing());
                }
            }

            bool eof = false;
            int layerNum = 0;
            // sd orders layers by ascending z and merges layers with the same z into one outline
            // list. ppoints counts every stored point and sizes the GeometryLayer2.
            SortedDictionary<float, List<Vector2[]>> sd = new SortedDictionary<float, List<Vector2[]>>();
            int ppoints = 0;
            while (!eof)
            {
                float z = br.ReadSingle() * cf;
                // If the stream ends before the uint.MaxValue marker, the next read throws
                // EndOfStreamException.
                uint numOutlines = br.ReadUInt32();
                if (numOutlines == uint.MaxValue)
                {
                    eof = true;
                    break;
                }
                layerNum++;
                Logger.Write(layerNum, pNum, ResourceStrings.ResourceString313703327());
                var vecSegments = new List<Vector2[]>();
                int currentPNum = 0;
                for (int n = 0; n < numOutlines; n++)
                {
                    // Of the numPoints pairs in an outline only the first numPoints - 1 are kept
                    // and the final pair is read and dropped, so 4 pairs give a 3-point array;
                    // CheckPointCount runs first because this subtraction is unsigned.
                    uint numPoints = br.ReadUInt32();
                    uint numCoordsinInside = br.ReadUInt32();
                    CheckPointCount(br, numPoints);
                    var points = new Vector2[numPoints - 1];
                    for (int i = 0; i < numPoints - 1; i++)
                    {
                        var x = br.ReadSingle() * cf;
                        var y = br.ReadSingle() * cf;
                        points[i].VectorX = x;
                        points[i].VectorY = y;
                        ppoints++;
                    }
                    br.ReadSingle();
                    br.ReadSingle();
                    vecSegments.Add(points);
                    currentPNum += points.Length;
                }
                if (!sd.ContainsKey(z))
                {
                    sd.Add(z, vecSegments);
                }
                else
                {
                    sd[z].AddRange(vecSegments);
                }
            }

            List<ObjectListDisplay> p2f = new List<ObjectListDisplay>();
            GeometryLayer2 m1 = new GeometryLayer2(ppoints);
            m1.SetLayers(sd);
            m1.ComputeBounds();
            pj.GetChildren().Add(m1);
            p2f.Add(pj);
            Stopwatch sw = new Stopwatch();
            sw.Start();
            if (separate)
            {
                p2f.Clear();
                // Each piece from SplitIntoSegments gets a display named after the file with
                // ".slc" removed plus a 1-based index, so part.slc gives part_1.slc, part_2.slc,
                // and copies pj's header names and spacing. The stopwatch times only this step.
                var all = GeometryLayer2.SplitIntoSegments(m1, null);
                int index = 1;
                foreach (var item in all)
                {
                    ObjectListDisplay pjf = new ObjectListDisplay(this.GetFileName().Replace(".slc", "") + "_" + index + ".slc");
                    pjf.SetObjectNames(pj.GetObjectNames().ToList());
                    pjf.SetSpacing(pj.GetSpacing());
                    pjf.GetChildren().Add(item);
                    p2f.Add(pjf);
                    index++;
                }
            }
            sw.Stop();
            DebugDraw.LogElapsed("转网格时间", sw);
            if (mesh)
            {
                foreach (var item in p2f)
                {
                    // The first child of every display built above is its GeometryLayer2. With
                    // adjustHollow the mesh is replaced by MeshOptimizer's result, with IsStopped
                    // as the stop check.
                    ContourMesher pf2 = new ContourMesher(item.Name, (GeometryLayer2)item.GetChildren().First(), true, this.smoothv, this.parallel);
                    pf2.Build();
                    FoldableMesh pjo = pf2.CreateMesh();
                    if (adjustHollow)
                    {
                        MeshOptimizer ch = new MeshOptimizer(null, null, new List<StlModel>(), adjustHollowStep, true);
                        pjo = ch.OptimizeMesh(pjo, adjustHollowStep, true, IsStopped);
                    }
                    var pjs = new StlModel(item.Name + ".stl");
                    pjs.GetChildren().Add(pjo);
                    this.importedParts.Add(pjs);
                    // justSep puts the slice display into importedParts beside its mesh; with mesh
                    // off it has no effect.
                    if (justSep)
                    {
                        this.importedParts.Add(item);
                    }
                }
            }
            else
            {
                this.importedParts.AddRange(p2f);
            }
        }
    }

    /// <summary>
    /// Reports the layer spacing without importing: the first table entry's LayerThickness times
    /// 1000 when the table has entries, else the gap between the first two layers, else -1 when the
    /// data ends before a second layer. Header and table are parsed as in ReadSlices.
    /// </summary>
    public static float ReadLayerHeight(string fullPath)
    {
        using (var f = File.OpenRead(fullPath))
        {
            using (BinaryReader br = new BinaryReader(f))
            {
                bool break1 = false;
                List<string> head = new List<string>();
                while (!break1)
                {
                    bool break2 = false;
                    List<byte> list = new List<byte>();
                    byte res = 0;
                    while (!break2)
                    {
                        res = br.ReadByte();
                        if (res == 26)
                        {
                            if (list.Count == 0)
                            {
                                break1 = true;
                                break2 = true;
                                break;
                            }
                        }
                        list.Add(res);
                        if (list.Count > 1)
                        {
                            if (list[list.Count - 2] == 0x0D && list[list.Count - 1] == 0x0A)
                            {
                                break2 = true;
                                list.RemoveAt(list.Count - 1);
                                list.RemoveAt(list.Count - 1);
                                head.Add(Encoding.Default.GetString(list.ToArray()));
                                list.Clear();
                                break;
                            }
                        }

                    }
                }
                float cf = 1;
                foreach (var item in head)
                {
                    if (item.ToLower().Contains("units=inches"))
                    {
                        cf = 25.4f;
                    }
                }
                br.ReadBytes(256);
                List<Curve2D> aabbs = new List<Curve2D>();
                uint numBoundingCoordinates = br.ReadByte();
                for (int i = 0; i < numBoundingCoordinates; i++)
                {
                    aabbs.Add(new Curve2D(br.ReadSingle() * cf, br.ReadSingle() * cf, br.ReadSingle() * cf, br.ReadSingle() * cf));
                }
                if (aabbs.Count > 0)
                {
                    return aabbs.First().LayerThickness * 1000f;
                }

                bool eof = false;
                float before = 0;
                int i2 = 0;
                while (!eof)
                {
                    float z = br.ReadSingle() * cf;
                    uint numOutlines = br.ReadUInt32();
                    if (numOutlines == uint.MaxValue)
                    {
                        eof = true;
                        break;
                    }
                    i2++;
                    // Returns the second layer's z minus the first's, which is positive for layers
                    // that rise. This value is not scaled by 1000.
                    if (i2 == 2)
                    {
                        return z - before;
                    }
                    // First-layer outlines are read through without keeping their points, only to
                    // reach the second layer's z.
                    for (int n = 0; n < numOutlines; n++)
                    {
                        uint numPoints = br.ReadUInt32();
                        uint numCoordsinInside = br.ReadUInt32();
                        for (int i = 0; i < numPoints - 1; i++)
                        {
                            var x = br.ReadSingle() * cf;
                            var y = br.ReadSingle() * cf;
                        }
                        br.ReadSingle();
                        br.ReadSingle();
                    }
                    before = z;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Only displays are checked: a spacing more than 0.01 from the profile's LayerThickness asks
    /// the user, and on confirmation the profile takes the spacing and the settings are saved.
    /// Spacing 50 against 100 prompts; 50.005 against 50 does not. Every model, mesh or display, is
    /// then added to commandHistory.
    /// </summary>
    public override void RecordAddition(StlModel pj)
    {
        if (pj is ObjectListDisplay)
        {
            ObjectListDisplay pjf = (ObjectListDisplay)pj;

            if (Math.Abs(pjf.GetSpacing() - PrintSession.GetCurrentPrintProfile().LayerThickness) > 0.01f)
            {
                string msg = string.Format(ResourceStrings.GetString101(), pjf.GetSpacing(), PrintSession.GetCurrentPrintProfile().LayerThickness);
                if (AppBootstrap.GetLogger().Confirm(msg, ResourceStrings.GetString179()))
                {
                    PrintSession.GetCurrentPrintProfile().LayerThickness = pjf.GetSpacing();
                    SettingsManager.SaveSettings(PrintSession.GetAppSettings(), string.Empty);
                }
            }
        }
        this.commandHistory.Add(new SelectedStlItem(pj));
    }

    /// <summary>
    /// Stop check passed to MeshOptimizer.OptimizeMesh; it reads the stopped flag.
    /// </summary>
    private bool IsStopped()
    {
        return this.stopped;
    }

    /// <summary>
    /// Zero is rejected since the caller's numPoints - 1 on a uint would wrap to uint.MaxValue. On
    /// a seekable stream numPoints times 8 bytes, exactly the outline's point pairs, must remain;
    /// the long cast keeps the product from overflowing, so 1000 points need 8000 bytes past
    /// Position.
    /// </summary>
    private static void CheckPointCount(BinaryReader br, uint numPoints)
    {
        if (numPoints == 0)
        {
            throw new InvalidDataException("Outline without points in slice file.");
        }
        Stream s = br.BaseStream;
        if (s.CanSeek && (long)numPoints * 2 * sizeof(float) > s.Length - s.Position)
        {
            throw new InvalidDataException("Outline point count exceeds slice file size.");
        }
    }
}

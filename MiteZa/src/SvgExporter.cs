/*
 * Exports sliced layers as SVG drawings, either all layers in one file or one file per layer in a
 * directory, with an optional zip of those per-layer files. When built from export settings, the
 * exporter slices the filtered stored models itself in ExecuteCore. When given a layer list, it
 * writes those layers directly. WriteSVGFile sizes the canvas from the machine in millimetres or
 * pixels, or crops it to the layers' bounding box, and shifts every vertex by a display offset.
 * Each layer is written either as one combined element or as separate paths per outline, ordered
 * by containment and marked by winding.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Drawing.Drawing2D;

[MenuItem(".svg", CommandCategory.Save, "\r\n   (Standard vector graphics). .Svg is a ascii file format to store coordinates.Some printers require this format.\r\nThere are several options for storing your shapes as 'polygon' or 'path' elements and using 1 file per layer or all layers in 1 file.\r\n", 0)]
internal sealed class SvgExporter : FileOperationBase
{
    private float _Thickness;

    bool _LayerAsPaths;
    bool _UsePixelsForSize;
    bool _JoinAllSVGLayersInOneFile;
    bool _ZipSliceExport;
    List<Layer> _Layers;
    int _CurrentLayer;
    bool _SizeLimitToBoundingBox;
    MiteZa.fsettings.FExportSvgSettings _SvgSettings;
    /// <summary>
    /// Subtracted from every vertex before any pixel scaling. It starts as the machine origin and
    /// is replaced by the layers' bounding-box minimum when the canvas is cropped.
    /// </summary>
    Vector2 _DispOffset = Vector2.Zero;

    /// <summary>
    /// Settings-driven constructor: reads every option from the settings, inverting the polygon
    /// flag for path mode and the millimetre flag for pixel mode. It captures the filtered models,
    /// and because no layer list is set, ExecuteCore will slice them.
    /// </summary>
    public SvgExporter(ExportContext bf, ProgressCallback p, string fi, MiteZa.fsettings.FExportSvgSettings st, bool esf) : base(bf, p, fi, esf)
    {
        _SvgSettings = st;
        SetThickness(st.LayerThickness);
        SetJoinAllSVGLayersInOneFile(st.JoinAllSVGLayersInOneFile);
        SetLayerAsPaths(!st.LayerAsSvgPolygons);
        SetUsePixelsForSize(!st.SizeInMm);
        SetZipSliceExport(st.ZipSliceExport);
        _SizeLimitToBoundingBox = st.SizeLimitToBoundingBox;
        _DispOffset = new Vector2(PrintSession.GetCurrentMachine().OriginX, PrintSession.GetCurrentMachine().OriginY);
        StoredObjects = FileOperationBase.GetFilteredObjects(GetIgnoreErrors());
    }
    /// <summary>
    /// Takes ready-made layers, so ExecuteCore skips slicing. Only the crop option is read from the
    /// settings here; the other flags come from the arguments.
    /// </summary>
    public SvgExporter(ExportContext bf, ProgressCallback p, string fi, List<Layer> lay, bool wru, bool lap, bool usepic, bool zsvgf, MiteZa.fsettings.FExportSvgSettings st) : base(bf, p, fi, false)
    {
        _SvgSettings = st;
        _Layers = lay;
        SetJoinAllSVGLayersInOneFile(wru);
        SetLayerAsPaths(lap);
        SetUsePixelsForSize(usepic);
        SetZipSliceExport(zsvgf);
        _SizeLimitToBoundingBox = st.SizeLimitToBoundingBox;
        _DispOffset = new Vector2(PrintSession.GetCurrentMachine().OriginX, PrintSession.GetCurrentMachine().OriginY);
    }

    private float GetThickness()
    {
        return _Thickness;
    }
    private void SetThickness(float th)
    {
        _Thickness = th;
    }

    private bool GetJoinAllSVGLayersInOneFile()
    {
        return _JoinAllSVGLayersInOneFile;
    }
    private void SetJoinAllSVGLayersInOneFile(bool wil)
    {
        _JoinAllSVGLayersInOneFile = wil;
    }

    private bool GetLayerAsPaths()
    {
        return _LayerAsPaths;
    }
    private void SetLayerAsPaths(bool wil)
    {
        _LayerAsPaths = wil;
    }

    private bool GetUsePixelsForSize()
    {
        return _UsePixelsForSize;
    }
    private void SetUsePixelsForSize(bool wil)
    {
        _UsePixelsForSize = wil;
    }

    private bool GetZipSliceExport()
    {
        return _ZipSliceExport;
    }
    private void SetZipSliceExport(bool wil)
    {
        _ZipSliceExport = wil;
    }

    public int GetCurrentLayer()
    {
        return _CurrentLayer;
    }
    public void SetCurrentLayer(int layer)
    {
        _CurrentLayer = layer;
    }

    protected override void ExecuteCore()
    {
        // The path is required in both output modes, where it serves as a file name or as a
        // directory.
        if (string.IsNullOrEmpty(GetSourcePath()))
        {
            throw new ArgumentNullException("No file given for the export.");
        }
        BeginProgress();
        if (_Layers == null)
        {
            // Slice heights come from the largest extent of the stored models stepped by the layer
            // thickness. The optional compensation and union operations are registered before the
            // models are added and Build runs.
            TrackBuilder sd = new TrackBuilder(TickHelper.CreateTicks(TickHelper.GetMaxExtent(StoredObjects), _SvgSettings.LayerThickness), true);
            if (_SvgSettings.HorizontalSizeCompensation != 0f)
            {
                sd.AddOperation(new CompensatedOffset((double)_SvgSettings.HorizontalSizeCompensation));
            }
            if (_SvgSettings.RemoveIntersections)
            {
                sd.AddOperation(new SupportUnionOperation(PrintSession.GetAppSettings().SupportUnionType));
            }
            // Zero asks for no curve reduction; otherwise the allowed error from the settings is
            // passed to Build.
            float reduceError = _SvgSettings.ReduceCurves ? _SvgSettings.ReduceCurvesAllowedError : 0f;
            sd.EnableCachePass = true;
            foreach (MiteZa.objects.StlModel singleStl in StoredObjects)
            {
                sd.AddItemsFrom(singleStl);
            }
            sd.Build(reduceError);
            // The built layers are kept before the builder's items are cleared.
            _Layers = sd.Layers;
            sd.ClearItems();
        }
        // Passing true lets the joined-file branch dispose its writer and stream after the closing
        // tag.
        WriteSVGFile(GetSourcePath(), true);
        StopTiming();
        resultCallback?.Invoke(false, null);
    }

    private void WriteSVGFile(string fileName, bool d)
    {
        int w;
        string fileOnlyEnding;
        Stopwatch timer = new Stopwatch();
        timer.Start();
        // The canvas size defaults to the machine's build area, and is replaced by its pixel
        // counts in pixel mode.
        float sizeX = PrintSession.GetCurrentMachine().SizeX;
        float sizeY = PrintSession.GetCurrentMachine().SizeY;
        if (_UsePixelsForSize)
        {
            sizeX = PrintSession.GetCurrentMachine().PixelsX;
            sizeY = PrintSession.GetCurrentMachine().PixelsY;
        }

        if (_SizeLimitToBoundingBox)
        {
            // The bounding box of all layers sets the canvas size, and its minimum becomes the
            // offset so the cropped drawing starts at zero. A vertex at x 30 mm with a box minimum
            // of 10 mm is written at 20.
            BoundingBox3 sBox = new BoundingBox3(_Layers);
            sizeX = sBox.Size().VectorX;
            sizeY = sBox.Size().VectorY;
            _DispOffset = sBox.GetMin().Xy();
            Vector2 pitch = MachineHelpers.GetPixelPitch(null);
            // In pixel mode the cropped size is divided by the pixel pitch. A 40 mm
            // box with a 0.05 mm pitch becomes 800 wide.
            if (_UsePixelsForSize)
            {
                sizeX /= pitch.VectorX;
                sizeY /= pitch.VectorY;
                // The offset stays in millimetres, because the vertex writers subtract it before
                // scaling.
            }
        }

        string xmlH1 = "<?xml version=\"1.0\"?>";
        string xmlH2 = "<!-- Created with Velrenor Studio (https://github.com/mivanix/VelrenorStudio) -->";
        // Width and height use the same format string as the vertex coordinates.
        string xmlH3 = "<svg version=\"1.1\" width=\"" + sizeX.ToString(StringPool.GetString(313762683)) + "\"" + " height=\"" + sizeY.ToString(StringPool.GetString(313762683)) + "\" " + "xmlns=\"http://www.w3.org/2000/svg\">";

        if (_JoinAllSVGLayersInOneFile)
        {
            // Joined mode writes one header, then every layer in order, then a single closing tag.
            var fs = File.Create(fileName);
            StreamWriter bw = new StreamWriter(fs, System.Text.Encoding.ASCII);
            bw.WriteLine(xmlH1);
            bw.WriteLine(xmlH2);
            bw.WriteLine(xmlH3);
            for (w = 0; w < _Layers.Count; w++)
            {
                if (_LayerAsPaths)
                {
                    FWriteLayerSVG(bw, _Layers[w]);
                }
                else
                {
                    FWriteLayerWithFillRule(bw, _Layers[w]);
                }
                // Progress is reported after each layer with its index and the layer count.
                Logger.Write(w, _Layers.Count, ResourceStrings.GetString204());
            }
            bw.WriteLine("</svg>");

            if (d)
            {
                bw.Dispose();
                fs.Dispose();
            }
        }
        else
        {
            // Split mode treats the given path as a directory. A plain file with that name is
            // removed first so the directory can be created.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            if (!Directory.Exists(fileName))
            {
                Directory.CreateDirectory(fileName);
            }
            List<string> exFiles = new List<string>();
            string exForFile;
            for (w = 0; w < _Layers.Count; w++)
            {
                // Each layer file is named by its zero-based index plus a fixed suffix, with a
                // separator inserted when the path does not already end in one. For example, layer
                // 3 under a path without a trailing separator becomes that path, the separator, 3
                // and the suffix.
                exForFile = fileName + w.ToString() + StringPool.GetString(313769240);
                if (!fileName.EndsWith(FileSystemUtils.GetDirectorySeparator()))
                {
                    exForFile = fileName + FileSystemUtils.GetDirectorySeparator() + w.ToString() + StringPool.GetString(313769240);
                }
                exFiles.Add(exForFile);
                using (var fs = File.Create(exForFile))
                using (var bw = new StreamWriter(fs, System.Text.Encoding.ASCII))
                {
                    bw.WriteLine(xmlH1);
                    bw.WriteLine(xmlH2);
                    bw.WriteLine(xmlH3);
                    if (_LayerAsPaths)
                    {
                        FWriteLayerSVG(bw, _Layers[w]);
                    }
                    else
                    {
                        FWriteLayerWithFillRule(bw, _Layers[w]);
                    }
                    bw.WriteLine("</svg>");
                }
                Logger.Write(w, _Layers.Count, ResourceStrings.GetString204());
            }
            if (_ZipSliceExport)
            {
                // The archive path is the directory path with one pooled string replaced by
                // another. Any existing archive there is deleted, because the archive is opened in
                // create mode.
                fileOnlyEnding = fileName.Replace(StringPool.GetString(313769240), StringPool.GetString(313603341));
                if (File.Exists(fileOnlyEnding))
                {
                    File.Delete(fileOnlyEnding);
                }
                // The zip holds only the files written by this export.
                using (var zip = System.IO.Compression.ZipFile.Open(fileOnlyEnding, System.IO.Compression.ZipArchiveMode.Create))
                {
                    foreach (string exFile in exFiles)
                    {
                        // Entries keep only the file name, so the archive has no folders.
                        System.IO.Compression.ZipFileExtensions.CreateEntryFromFile(zip, exFile, Path.GetFileName(exFile));
                    }
                }
            }
        }
        timer.Stop();
        // The recorded time covers layer writing and, when enabled, zipping.
        SetElapsedMs(timer.ElapsedMilliseconds);
    }

    /// <summary>
    /// Writes a whole layer as one element. An opening line is built from the layer index, bottom
    /// height and thickness, then all outlines follow in one data string with a separator between
    /// outlines.
    /// </summary>
    private void FWriteLayerSVG(StreamWriter bw, Layer singleLayer)
    {
        bw.WriteLine(StringPool.GetString(313573075) + singleLayer.LayerNrZeroBased.ToString() +
            StringPool.GetString(313573052) + singleLayer.ZMmBottom.ToString(StringPool.GetString(313762683)) +
            StringPool.GetString(313573040) + singleLayer.TMm.ToString(StringPool.GetString(313762683)) +
            StringPool.GetString(313561953));
        bw.Write(StringPool.GetString(313573028));
        int polygonIndex = 0;
        // Both axes use the X pitch. With a 0.05 mm pitch the scale is 20, so a point 12.5 mm past
        // the offset is written as 250.
        float scale = 1f / MachineHelpers.GetPixelPitch(null).VectorX;
        foreach (Polygon singleArea in singleLayer.GetParts())
        {
            int pointIndex = 0;
            if (polygonIndex > 0)
            {
                bw.Write(StringPool.GetString(313760837));
            }
            foreach (Vector2D fa in singleArea.Vertices)
            {
                float x = (float)fa.VectorX - _DispOffset.VectorX;
                float y = (float)fa.VectorY - _DispOffset.VectorY;
                if (_UsePixelsForSize)
                {
                    x *= scale;
                    y *= scale;
                }
                // The first vertex of an outline gets a different prefix from the rest, and a
                // closing token follows its last vertex.
                if (pointIndex == 0)
                {
                    bw.Write(StringPool.GetString(313573213) + x.ToString(StringPool.GetString(313762683)) + StringPool.GetString(313768996) + y.ToString(StringPool.GetString(313762683)) + StringPool.GetString(313760837));
                }
                else
                {
                    bw.Write(StringPool.GetString(313722211) + x.ToString(StringPool.GetString(313762683)) + StringPool.GetString(313768996) + y.ToString(StringPool.GetString(313762683)) + StringPool.GetString(313760837));
                }
                if (pointIndex == singleArea.Vertices.Count - 1)
                {
                    bw.Write(StringPool.GetString(313602090));
                }
                pointIndex++;
            }
            polygonIndex++;
        }
        // Two closing lines are written after all outlines of the layer.
        bw.WriteLine(StringPool.GetString(313562091));
        bw.WriteLine(StringPool.GetString(313573205));
    }

    /// <summary>
    /// Writes each outline of the layer as its own path after an opening line built from the layer
    /// index, bottom height and thickness. The outlines are ordered by the containment pass below.
    /// </summary>
    private void FWriteLayerWithFillRule(StreamWriter bw, Layer singleLayer)
    {
        bw.WriteLine(StringPool.GetString(313573075) + singleLayer.LayerNrZeroBased.ToString() +
            StringPool.GetString(313573052) + singleLayer.ZMmBottom.ToString(StringPool.GetString(313762683)) +
            StringPool.GetString(313573190) + singleLayer.TMm.ToString(StringPool.GetString(313762683)) +
            StringPool.GetString(313561953));

        // Queue of outline vertex lists, drained by the containment pass below.
        var subPolyXYList = new Queue<List<Vector2D>>();
        foreach (Polygon singleModelArea in singleLayer.GetParts())
        {
            subPolyXYList.Enqueue(singleModelArea.Vertices);
        }
        // Each outline is written only once no outline still queued has its first vertex inside it
        // ('i'), so contained outlines come out before the ones around them. An outline sent back
        // to the end of the queue is tested again on a later round. If every queued outline is
        // sent back in a row, the next one is written anyway.
        int deferred = 0;
        while (subPolyXYList.Count > 0)
        {
            var subPoly = subPolyXYList.Dequeue();
            var innerInter = false;
            foreach (var innerPoly in subPolyXYList)
            {
                // Only the first vertex of the dequeued outline is tested against each outline
                // still queued. An outline lying inside another is held back, so for outline A
                // inside outline B, A is re-queued and B is written before it.
                if (GeometryHelpers.ClassifyPointInPolygon(innerPoly, subPoly[0]) == 'i')
                {
                    innerInter = true;
                    break;
                }
            }
            // The limit counts deferrals in a row. With three outlines queued, two remain after
            // each dequeue, so three deferrals pass and the fourth dequeue writes whatever it
            // gets.
            if (innerInter && deferred <= subPolyXYList.Count)
            {
                subPolyXYList.Enqueue(subPoly);
                deferred++;
            }
            else
            {
                FWriteLayerPath(bw, subPoly);
                // A write resets the run, so the limit applies afresh to the remaining outlines.
                deferred = 0;
            }
        }

        bw.WriteLine(StringPool.GetString(313573205));
    }

    /// <summary>
    /// Writes one outline as a standalone path. Coordinates are shifted and scaled as in the
    /// combined writer, with a separator between points but not after the last one.
    /// </summary>
    private void FWriteLayerPath(StreamWriter textWriter, List<Vector2D> subPolyPoints)
    {
        var isHole = false;
        // Winding decides the ending: outlines that are not counterclockwise are treated as holes
        // and get a different closing text from counterclockwise ones.
        if (!GeometryHelpers.IsCounterClockwise(subPolyPoints))
        {
            isHole = true;
        }
        textWriter.Write(StringPool.GetString(313573181));
        int w = 0;
        float scale = 1f / MachineHelpers.GetPixelPitch(null).VectorX;

        foreach (var pt in subPolyPoints)
        {
            float x = (float)pt.VectorX - _DispOffset.VectorX;
            float y = (float)pt.VectorY - _DispOffset.VectorY;
            if (_UsePixelsForSize)
            {
                x *= scale;
                y *= scale;
            }
            textWriter.Write(x.ToString(StringPool.GetString(313762683)));
            textWriter.Write(StringPool.GetString(313768996));
            textWriter.Write(y.ToString(StringPool.GetString(313762683)));
            if (w < subPolyPoints.Count - 1)
            {
                textWriter.Write(StringPool.GetString(313760837));
            }
            w++;
        }
        if (isHole)
        {
            textWriter.WriteLine(StringPool.GetString(313573133));
            return;
        }
        textWriter.WriteLine(StringPool.GetString(313573356));
    }
}

/// <summary>
/// Plain pair of integer width and height with no behaviour beyond the constructor.
/// </summary>
public struct GridPoint
{
    public int Width;
    public int Height;
    public GridPoint(int width, int height)
    {
        Width = width;
        Height = height;
    }
}

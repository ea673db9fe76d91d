/*
 * Prepares each model for printing by slicing it twice, once across X and once across Y. Every
 * slice is rasterised into a run-length image and kept in a per-model MeshSliceCache. The byte
 * writers then fill machine rows from those caches. PrepareModels must run first to fill _models.
 * Row 0 of a layer loads each model's layer and the last row discards it, so the rows of one layer
 * must arrive in order.
 */
using MiteZa.fsettings;
using MiteZa.objects;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class LayerRasterizer : ByteWriterBase
{
    private int _maxX;
    private int _maxY;
    private float _machineSizeX;
    private float _machineSizeY;
    private bool _flipX;
    private bool _flipY;
    private float _layerThickness;
    private Vector32 _machineZPositionTransformation;
    List<MeshSliceCache> _models = new List<MeshSliceCache>();
    /// <summary>
    /// Set to the profile's layer thickness in millimetres and passed to every MeshSliceCache.
    /// </summary>
    float _range = -1;

    /// <summary>
    /// Must be set before PrepareModels. It goes to each cache, and when it is true each model's
    /// layers are saved to file and then cleared.
    /// </summary>
    public bool RenderCups = true;

    public LayerRasterizer(PrintProfile setting, Machine machine)
        : base(StringPool.GetString(313762421), true)
    {
        _range = setting.GetLayerThicknessMm();
        _maxX = machine.PixelsX;
        _maxY = machine.PixelsY;
        _machineSizeX = machine.SizeX;
        _machineSizeY = machine.SizeY;
        _flipX = machine.FlipX;
        _flipY = machine.FlipY;

        // Half the machine X and Y sizes plus the full Z size; every cache receives it.
        _machineZPositionTransformation = new Vector32(machine.SizeX / 2f, machine.SizeY / 2f, machine.SizeZ);
    }

    public override void PrepareModels(List<StlModel> models)
    {
        var sw = StartTimer();

        foreach (var m in models)
        {
            // Only objects in Model mode are sliced; other kinds get no cache and never appear in
            // the output.
            if (m.GetMode() != ObjectKind.Model)
            {
                continue;
            }

            var layer = m.GetChildren().First();

            if (layer == null)
            {
                continue;
            }

            var newModel = new MeshSliceCache(m, _range, _maxX, _maxY, _machineSizeX, _machineSizeY, _machineZPositionTransformation, RenderCups);
            _models.Add(newModel);

            // First pass: slice along the X axis
            Matrix42 rotationMatrix = Matrix42.CreateRotationY(MathUtil.DegToRad * -90f);
            Vector32 originTranslation = Vector32.Transform(newModel.MinBounds, rotationMatrix);
            Matrix42 invertedOriginTranslation = Matrix42.CreateTranslation(0f, 0f, -originTranslation.Z);
            Matrix42 toMachineCoordinateSystem = rotationMatrix * invertedOriginTranslation;
            // The inverse maps slice points back into model space inside RenderFirstPass.
            Matrix42 firstOffset = toMachineCoordinateSystem.Inverted();
            m.GetChildren().First().ComputeTransformedBounds(toMachineCoordinateSystem);

            var layerInfos = new List<LayerInfo>();
            // Makes one slice per X cell, taken at the cell's centre; with CellSizeX 0.05, cell 3
            // is sliced at 0.175.
            for (int i = 0; i < newModel.WidthCells; i++)
            {
                layerInfos.Add(new LayerInfo(newModel.CellSizeX, (i + 0.5f) * newModel.CellSizeX, i));
            }

            // The mesh is moved into the slicing frame only while the tracks are built. Afterwards
            // the inverse transform is applied to move it back before the next pass.
            layer.ApplyTransformState(toMachineCoordinateSystem);
            var slices = new TrackBuilder(layerInfos, true);
            slices.AddItem(m.Id, m.PrintProfileId, m.GetChildren().First());
            slices.Build(_layerThickness);
            layer.ApplyTransformState(firstOffset);

            // Each slice index is rasterised independently in parallel, and each result is stored
            // under its own index.
            ParallelHelper.ParallelForCancellable(IsEnabled(), true, ResourceStrings.GetText094() + StringPool.GetString(313762396) + m.Name,
                () => false, 0, slices.Layers.Count,
                (index, state) => RenderFirstPass(slices, newModel, firstOffset, index));
            MemoryCleaner.CollectGarbage();

            // Second pass: slice along the Y axis
            Matrix42 secondRotationMatrix = Matrix42.CreateRotationX(MathUtil.DegToRad * 90f);
            originTranslation = Vector32.Transform(newModel.MinBounds, secondRotationMatrix);
            invertedOriginTranslation = Matrix42.CreateTranslation(0f, 0f, -originTranslation.Z);
            Matrix42 secondToMachineCoordinateSystem = secondRotationMatrix * invertedOriginTranslation;
            Matrix42 secondOffset = secondToMachineCoordinateSystem.Inverted();
            m.GetChildren().First().ComputeTransformedBounds(secondToMachineCoordinateSystem);

            layerInfos = new List<LayerInfo>();
            for (int i = 0; i < newModel.HeightCells; i++)
            {
                layerInfos.Add(new LayerInfo(newModel.CellSizeY, (i + 0.5f) * newModel.CellSizeY, i));
            }

            layer.ApplyTransformState(secondToMachineCoordinateSystem);
            slices = new TrackBuilder(layerInfos, true);
            slices.AddItem(m.Id, m.PrintProfileId, m.GetChildren().First());
            slices.Build(_layerThickness);
            layer.ApplyTransformState(secondOffset);

            ParallelHelper.ParallelForCancellable(IsEnabled(), true, ResourceStrings.GetText094() + StringPool.GetString(313762387) + m.Name,
                () => false, 0, slices.Layers.Count,
                (index, state) => RenderSecondPass(slices, newModel, secondOffset, index));
            MemoryCleaner.CollectGarbage();

            newModel.EstimateMemory();

            // Mirrors the model's placement across the machine width. With _maxX 1000, OriginX 100
            // and WidthCells 200, the new OriginX is 700, so columns 100–299 become 700–899.
            if (_flipX)
            {
                int half = _maxX / 2;
                newModel.OriginX = -1 * (newModel.OriginX - half) + half - newModel.WidthCells;
            }

            if (_flipY)
            {
                int half = _maxY / 2;
                newModel.OriginY = -1 * (newModel.OriginY - half) + half - newModel.HeightCells;
            }

            if (RenderCups)
            {
                // Saves every layer the model spans, then frees them from memory before any rows
                // are written.
                ParallelHelper.ParallelForCancellable(IsEnabled(), true, ResourceStrings.GetText094() + StringPool.GetString(313762374) + m.Name,
                    () => false, newModel.OriginZ, newModel.OriginZ + newModel.DepthCells,
                    (index, state) => newModel.SaveLayerToFile(index));
                newModel.ClearLayers();
            }

            GC.Collect();
            MemoryCleaner.CollectGarbage();
        }

        StopTimer(sw);
    }

    /// <summary>
    /// Rasterises one X slice into a HeightCells by DepthCells image. Points are mapped back to
    /// model space and centred on the model box, then each polygon is stroked. The stitched
    /// run-length image is stored as base runs under this slice index.
    /// </summary>
    private static void RenderFirstPass(TrackBuilder slices, MeshSliceCache cache, Matrix42 offset, int index)
    {
        Layer slice = slices.Layers[index];
        var rasterizer = new ScanlineRasterizer(new LineDrawer(), AntiAliasingSamples.Samples256);
        rasterizer.DrawRectangle(0d, 0d, cache.HeightCells, cache.DepthCells);
        var stitcher = new SurfaceStitcher();
        var buffer = new LzEncodeBuffer();

        foreach (Polygon polygon in slice.GetParts())
        {
            List<Vector32> points = polygon.ToMeshPoints(ref offset);
            var outline = new List<Vector2d>(points.Count);
            foreach (Vector32 point in points)
            {
                // With MinBounds.Y 10, HeightCells 200 and CellSizeY 0.05, the centre is 15, so Y
                // 12 becomes -3.
                outline.Add(new Vector2d(
                    point.Y - (cache.MinBounds.Y + cache.HeightCells * cache.CellSizeY / 2f),
                    point.Z - (cache.MinBounds.Z + cache.DepthCells * cache.CellSizeZ / 2f)));
            }

            var size = new Vector2(cache.HeightCells * cache.CellSizeY, cache.DepthCells * cache.CellSizeZ);
            var range = new IntRange(cache.HeightCells, cache.DepthCells);
            rasterizer.StrokePolyline(outline, size, range);
        }

        var image = new RleLayer(cache.HeightCells, cache.DepthCells);
        stitcher.LinkEdges(image, rasterizer, buffer, null, null, 0);
        cache.StoreBaseRuns(image.GetRuns(), image.GetPixels(), index);
        rasterizer.Reset();

        // Collects garbage on slices 0, 50, 100 and so on, to keep memory down during the parallel
        // loop.
        if (index % 50 == 0)
        {
            GC.Collect();
        }
    }

    /// <summary>
    /// Works like RenderFirstPass for a Y slice: X and Z are centred, the image is WidthCells by
    /// DepthCells, and the result is stored as overlay runs.
    /// </summary>
    private static void RenderSecondPass(TrackBuilder slices, MeshSliceCache cache, Matrix42 offset, int index)
    {
        Layer slice = slices.Layers[index];
        var rasterizer = new ScanlineRasterizer(new LineDrawer(), AntiAliasingSamples.Samples256);
        rasterizer.DrawRectangle(0d, 0d, cache.WidthCells, cache.DepthCells);
        var stitcher = new SurfaceStitcher();
        var buffer = new LzEncodeBuffer();

        foreach (Polygon polygon in slice.GetParts())
        {
            List<Vector32> points = polygon.ToMeshPoints(ref offset);
            var outline = new List<Vector2d>(points.Count);
            foreach (Vector32 point in points)
            {
                outline.Add(new Vector2d(
                    point.X - (cache.MinBounds.X + cache.WidthCells * cache.CellSizeX / 2f),
                    point.Z - (cache.MinBounds.Z + cache.DepthCells * cache.CellSizeZ / 2f)));
            }

            var size = new Vector2(cache.WidthCells * cache.CellSizeX, cache.DepthCells * cache.CellSizeZ);
            var range = new IntRange(cache.WidthCells, cache.DepthCells);
            rasterizer.StrokePolyline(outline, size, range);
        }

        var image = new RleLayer(cache.WidthCells, cache.DepthCells);
        stitcher.LinkEdges(image, rasterizer, buffer, null, null, 0);
        cache.StoreOverlayRuns(image.GetRuns(), image.GetPixels(), index);
        rasterizer.Reset();

        if (index % 50 == 0)
        {
            GC.Collect();
        }
    }

    /// <summary>
    /// Treats the buffer as row-major with _maxX bytes per row, so row 3 starts at 3 × _maxX. Rows
    /// run from 0 to the last, which gives the load-then-discard order.
    /// </summary>
    public override void WriteBytes(byte[] data, int layerIndex)
    {
        for (int row = 0; row < _maxY; row++)
        {
            int pixelOffset = row * _maxX;
            WriteBytesRange(data, row, layerIndex, pixelOffset);
        }
    }

    /// <summary>
    /// For a one-row buffer, pixels are indexed from 0.
    /// </summary>
    public override void WriteBytesRange(byte[] data, int row, int layerIndex)
    {
        WriteBytesRange(data, row, layerIndex, 0);
    }

    private void WriteBytesRange(byte[] data, int row, int layerIndex, int pixelOffset)
    {
        var sw = StartTimer();

        // Model layers are numbered one below layerIndex, so layer 1 reads model layer 0.
        int modelLayerIndex = layerIndex - 1;

        // Buffer rows run top-down and machine Y runs bottom-up; with _maxY 1000, row 0 is machine
        // Y 999.
        var yPosMachineSlice = _maxY - row - 1;

        if (row == 0)
        {
            foreach (var model in _models)
            {
                model.EnsureLayer(layerIndex - 1);
            }
        }

        foreach (var model in _models)
        {
            // Skip if the model is not on this layer
            if (!(modelLayerIndex >= model.OriginZ && modelLayerIndex <= model.OriginZ + model.DepthCells - 1))
                continue;

            // Skip if it is not in the right y coordinate as well
            if (!(yPosMachineSlice >= model.OriginY && yPosMachineSlice <= model.OriginY + model.HeightCells - 1))
                continue;

            if (!model.CanSave() || !model.CanLoad())
                continue;

            // With OriginY 100, HeightCells 200 and machine Y 150, this gives image row 149. With
            // _flipY set, it gives row 50 instead.
            var rowOfImageOnLayer = model.HeightCells - (yPosMachineSlice - model.OriginY) - 1;

            if (_flipY)
            {
                rowOfImageOnLayer = yPosMachineSlice - model.OriginY;
            }

            for (int x = model.OriginX; x < model.OriginX + model.WidthCells; x++)
            {
                int xInModel = x - model.OriginX;
                int imagePositionOfLayerOnMachine = pixelOffset + x;

                if (_flipX)
                {
                    // Reverses the column when X is flipped; with WidthCells 200, column 0 reads
                    // model column 199.
                    xInModel = model.WidthCells - xInModel - 1;
                }
                var v = model.GetPixel(ref xInModel, ref rowOfImageOnLayer, ref modelLayerIndex);

                // Only values strictly between 0 and 255 are written. Pixels of 0 or 255 leave the
                // byte already in the buffer.
                if (v > 0 && v < 255)
                {
                    data[imagePositionOfLayerOnMachine] = v;
                }
            }
        }

        // The last row releases each model's layer, which was loaded on row 0.
        if (row == _maxY - 1)
        {
            foreach (var model in _models)
            {
                model.DiscardLayer(layerIndex - 1);
            }
        }

        StopTimer(sw);
    }
}

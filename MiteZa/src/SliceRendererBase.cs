/*
 * Renders every slice of a print job into a mask, in parallel when allowed, and feeds each mask to
 * the job's byte writers. It also shows chosen slices in the viewer as heatmaps. WriteOutput first
 * fixes the writer lists with SetLayers and then runs one task per slice: build the mask, write it
 * or route it through ProcessSlice, report progress, optionally dispose, release the pooled slot
 * and maybe force a collection. Timing counters are shared across tasks and updated with
 * Interlocked. On the viewing side, FillPixelBuffer turns one slice into a reusable
 * four-byte-per-pixel buffer. An active heatmap follows the current lower slice, and a list of
 * pinned heatmaps drives drawing, selection and statistics.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using MiteZa.fsettings;
using SkiaSharp;

public abstract class SliceRendererBase : PrintJob
{
    /// <summary>
    /// Start holds the pixel count along X and End the count along Y; pitch, density and buffer
    /// sizes all rely on this order.
    /// </summary>
    private IntRange _sliceSize;
    private AntiAliasingSamples _sampleCount;
    /// <summary>
    /// These counters are public fields so parallel tasks can pass them by ref to Interlocked.Add;
    /// each one totals milliseconds across all slices.
    /// </summary>
    [Browsable(false)]
    public long RenderMilliseconds;
    [Browsable(false)]
    public long EncodeMilliseconds;
    [Browsable(false)]
    public long DisposeMilliseconds;
    [Browsable(false)]
    public long CleanupMilliseconds;
    /// <summary>
    /// After SetLayers, this list either equals AllLayers (every writer in binary mode) or is
    /// empty.
    /// </summary>
    protected List<ByteWriterBase> FilteredLayers;
    protected List<ByteWriterBase> AllLayers;
    /// <summary>
    /// Tracks the heatmap of the current lower slice; pinned slices live in _heatmaps.
    /// </summary>
    private HeatmapItem _activeHeatmap;
    /// <summary>
    /// Allocated on first use and then reused for every heatmap that FillPixelBuffer fills.
    /// </summary>
    private byte[] _pixelBuffer;
    private List<HeatmapItem> _heatmaps = new List<HeatmapItem>();

    public SliceRendererBase(Machine theMachine, PrintProfile pp, String layerDir)
        : base(theMachine, layerDir)
    {
        SetSliceSize(new IntRange(theMachine.PixelsX, theMachine.PixelsY));
        // Any anti-aliasing value other than eight, four or two maps to no sampling.
        if (pp.AntiAliasing == AntiAliasing.eight)
        {
            SetSampleCount(AntiAliasingSamples.Eight);
            return;
        }
        if (pp.AntiAliasing == AntiAliasing.four)
        {
            SetSampleCount(AntiAliasingSamples.Four);
            return;
        }
        if (pp.AntiAliasing == AntiAliasing.two)
        {
            SetSampleCount(AntiAliasingSamples.Two);
            return;
        }
        SetSampleCount(AntiAliasingSamples.None);
    }

    /// <summary>
    /// Leaves slice and image size unset; ImportFiles derives them from the first slice.
    /// </summary>
    public SliceRendererBase(String slicedFile) : base(slicedFile)
    {
    }

    public IntRange GetSliceSize()
    {
        return _sliceSize;
    }

    public void SetSliceSize(IntRange value)
    {
        _sliceSize = value;
    }

    public AntiAliasingSamples GetSampleCount()
    {
        return _sampleCount;
    }

    public void SetSampleCount(AntiAliasingSamples value)
    {
        _sampleCount = value;
    }

    public Vector2 GetPixelPitch()
    {
        // Millimetres per pixel on each axis; for example 120 mm over 1920 pixels gives 0.0625 mm,
        // which GetPixelPitchMicrons turns into 62.5.
        float pitchX = GetImageSize().VectorX / GetSliceSize().Start;
        return new Vector2(pitchX, GetImageSize().VectorY / GetSliceSize().End);
    }

    public Vector2 GetPixelPitchMicrons()
    {
        return 1000f * GetPixelPitch();
    }

    public Vector2 GetPixelDensity()
    {
        // 0.03937008 converts millimetres to inches, so the result is pixels per inch; 120 mm is
        // about 4.724 in, and 1920 pixels over that is about 406 per inch.
        float pw = GetImageSize().VectorX * 0.03937008f;
        float ph = GetImageSize().VectorY * 0.03937008f;

        return new Vector2(GetSliceSize().Start / pw, GetSliceSize().End / ph);
    }

    protected void SetLayers(List<TimedTask> models)
    {
        // Cast throws if any model is not a ByteWriterBase. Clearing when even one writer is not
        // binary leaves FilteredLayers empty, so BuildLayer gets no writers and ProcessSlice does
        // the writing.
        FilteredLayers = models.Cast<ByteWriterBase>().Where(a => a.isBinaryMode).ToList();
        AllLayers = models.Cast<ByteWriterBase>().ToList();
        if (AllLayers.Count > FilteredLayers.Count)
            FilteredLayers.Clear();
    }

    protected void ProcessSlice(SliceDataBase layer)
    {
        // Acts only when some writer is not binary, the same case in which SetLayers emptied
        // FilteredLayers.
        if (AllLayers.Count > FilteredLayers.Count)
        {
            var decodetimer = new Stopwatch();
            decodetimer.Restart();

            // Encodes the slice, hands the encoded bytes to every writer under the one-based layer
            // number, then decodes them back into the slice; both timed phases add to
            // EncodeMilliseconds.
            var decodedLayer = layer.EncodeLayer(this, null);

            decodetimer.Stop();
            Interlocked.Add(ref EncodeMilliseconds, decodetimer.ElapsedMilliseconds);

            foreach (var l in AllLayers)
            {
                l.WriteBytes(decodedLayer, layer.LayerNrOneBased);
            }

            decodetimer.Restart();
            layer.DecodeLayer(decodedLayer, this);
            decodetimer.Stop();
            Interlocked.Add(ref EncodeMilliseconds, decodetimer.ElapsedMilliseconds);
        }
    }

    public override void WriteOutput(List<TimedTask> models, List<ProgressReporterBase> exports, bool imageCleanUp, Func<bool> cancellationRequested)
    {
        bool useMultiThreadingInExport = true;

        // Cleanup on an unprepared job, or the app setting, forces a single-threaded loop.
        if (imageCleanUp && GetIsPrepared() == false)
        {
            useMultiThreadingInExport = false;
        }
        if (PrintSession.GetAppSettings().CPUSlicingMultiThreaded == false)
        {
            useMultiThreadingInExport = false;
        }
        // The pool is sized for one slot per slice of width × height bytes; each task returns its
        // slot through mask.Release at the end.
        SlotPool slotPool = new SlotPool(Slices.Count, GetSliceSize().Start * GetSliceSize().End);
        // Runs once before the parallel loop, so all tasks share layer lists built from the same
        // models.
        SetLayers(models);

        ParallelHelper.ParallelForCancellable(useMultiThreadingInExport, true, ResourceStrings.LocalizedString1542(), cancellationRequested, 0, Slices.Count, (index, state) =>
        {
            SliceDataBase ci = (SliceDataBase)Slices[index];

            Stopwatch sw = new Stopwatch();
            sw.Start();
            // FilteredLayers is passed empty whenever any writer is not binary.
            ByteSink mask = ci.BuildLayer(slotPool, ci.GetParts(), this, GetSampleCount(), FilteredLayers);
            sw.Stop();
            Interlocked.Add(ref RenderMilliseconds, sw.ElapsedMilliseconds);

            // Anti-aliased masks are stored on the slice and go through ProcessSlice. Other masks
            // are written raw to every ByteWriterBase among the models (non-writers are skipped
            // here), using index + 1 as the one-based layer number, and are then decoded back into
            // the slice.
            if (mask.IsAntialiased())
            {
                ci.SetSliceData(mask.GetData());
                ProcessSlice(ci);
            }
            else
            {
                byte[] maskbyte = mask.GetData();
                foreach (var layer in models.OfType<ByteWriterBase>())
                {
                    layer.WriteBytes(maskbyte, index + 1);
                }
                sw.Restart();
                ci.DecodeLayer(maskbyte, this);
                sw.Stop();
                Interlocked.Add(ref EncodeMilliseconds, sw.ElapsedMilliseconds);
            }

            // With multi-threading, progress calls can arrive out of index order.
            foreach (var exportSlice in exports)
            {
                exportSlice.ReportProgress(ci, index, Slices.Count);
            }
            if (imageCleanUp)
            {
                sw.Restart();
                ProcessLayer(index);
                ci.Dispose();
                sw.Stop();
                Interlocked.Add(ref DisposeMilliseconds, sw.ElapsedMilliseconds);
            }

            // Releasing the slot and the possible collection are keyed by slice index, not by how
            // many slices have finished.
            mask.Release(slotPool, index);
            CleanupMemory(index);
        });
    }

    protected void CleanupMemory(int index)
    {
        Stopwatch cleanuptimer = new Stopwatch();
        // Aggressive collects on every 10th index and Default on every 50th; index 0 qualifies in
        // both, and any other setting never collects.
        if ((PrintSession.GetAppSettings().SliceMemoryCleanUp == SliceMemoryCleanUp.Aggressive && index % 10 == 0) || (PrintSession.GetAppSettings().SliceMemoryCleanUp == SliceMemoryCleanUp.Default && index % 50 == 0))
        {
            cleanuptimer.Restart();
            MemoryCleaner.CollectGarbage();
            cleanuptimer.Stop();
            Interlocked.Add(ref CleanupMilliseconds, cleanuptimer.ElapsedMilliseconds);
        }
    }

    public override void OnBeforeSave()
    {
        // Only exporter types run the save-time render jobs.
        if (!(this is SliceExporter || this is SliceExportDocument))
            return;

        // Without an active SliceJob2 overlay, the jobs cannot be cancelled.
        Func<bool> cancelationRequestedAction = () => false;
        if (PrintSession.GetActiveOverlay() != null && PrintSession.GetActiveOverlay() is SliceJob2 cancelationrequester)
        {
            cancelationRequestedAction = cancelationrequester.CreateStoppedPredicate();
        }

        foreach (var job in browsableSlices)
        {
            // Sequential jobs render everything themselves; the rest run per slice, threaded only
            // when the job is enabled.
            if (job.IsSequential)
            {
                job.RenderAll(this, cancelationRequestedAction);
            }
            else
            {
                ParallelHelper.ParallelForCancellable(job.IsEnabled(), true, job.GetLabel(), cancelationRequestedAction, 0, Slices.Count, (index, state) =>
                {
                    int decodeindex = index;
                    // Exporting jobs walk the slices from last to first; with 5 slices, index 0
                    // maps to slice 4.
                    if (job.IsExporting)
                        decodeindex = Slices.Count - index - 1;
                    SliceDataBase ci = (SliceDataBase)Slices[decodeindex];
                    // Each slice file is opened for WriteTo, rendered, then recreated with
                    // FileMode.Create, which truncates it, and passed to ReadFrom.
                    using (FileStream input = new FileStream(FilePath + FileSystemUtils.GetDirectorySeparator() + ci.Filename, FileMode.Open))
                    {
                        ci.WriteTo(input, this);
                    }
                    job.RenderLayer(this, ci, decodeindex);
                    using (FileStream output = new FileStream(FilePath + FileSystemUtils.GetDirectorySeparator() + ci.Filename, FileMode.Create))
                    {
                        ci.ReadFrom(output, this);
                    }
                });
            }
            // FinishRender runs once per job, after all of that job's slices.
            job.FinishRender();
        }
    }

    public override void ImportFiles(Func<bool> cancellationRequested)
    {
        base.ImportFiles(cancellationRequested);
        if (Slices.Count > 0)
        {
            // Placement comes from the first slice before the list is re-sorted by file name.
            Tuple<Vector2, IntRange> newAreas = ((SliceDataBase)Slices[0]).GetSlicePlacement(this);
            SetSliceSize(newAreas.Item2);
            SetImageSize(newAreas.Item1);
            // Slices are sorted by file name with NaturalStringComparer before layer numbers and
            // heights are assigned, so numbering follows that order.
            Slices = Slices.OrderBy(a => a.Filename, new NaturalStringComparer<string>(true)).ToList();
            for (int i = 0; i < Slices.Count; i++)
            {
                float height = PrintSession.GetCurrentPrintProfile().GetLayerThicknessMm();
                Slices[i].TMm = height;
                // Z is the middle of the layer; with 0.05 mm thickness, i = 2 gives 0.025 + 0.1 =
                // 0.125 mm.
                Slices[i].ZMm = (0.5f * height) + i * height;
                Slices[i].LayerNrOneBased = i + 1;
                Slices[i].LayerNrZeroBased = i;
            }
        }
    }

    protected void SetSliceGeometry(float sizeX, float sizeY, int imageWidth, int imageHeight, int layersTotal)
    {
        SetImageSize(new Vector2(sizeX, sizeY));
        SetSliceSize(new IntRange(imageWidth, imageHeight));
        SliceCount = layersTotal;
    }

    public override void ClearLayers()
    {
        // Draws nothing when the job is disabled.
        if (GetIsEnabled() == false)
            return;

        if (PrintSession.IsSliceActive && PrintSession.LowerSliceIndex >= 0)
        {
            if (PrintSession.LowerSliceIndex < SliceCount)
            {
                // A heatmap is created only when none is active and the slice exists. The check
                // below then finds matching values, so a new heatmap is not refilled in the same
                // pass.
                if (GetActiveHeatmap() == null && FillPixelBuffer(PrintSession.LowerSliceIndex, GetIsDirty()))
                {
                    SetActiveHeatmap(new HeatmapItem(GetSliceSize().Start, GetSliceSize().End, GetPixelBuffer(), PrintSession.LowerSliceIndex, BackgroundColor, GetIsDirty()));
                }
                // Refills when the lower slice index, background colour or alpha mode has changed
                // since the heatmap was built.
                if (GetActiveHeatmap() != null && (PrintSession.LowerSliceIndex != GetActiveHeatmap().index || GetActiveHeatmap().Color != BackgroundColor || GetActiveHeatmap().useAlpha != GetIsDirty()))
                {
                    if (FillPixelBuffer(PrintSession.LowerSliceIndex, GetIsDirty()))
                    {
                        GetActiveHeatmap().Update(GetPixelBuffer(), PrintSession.LowerSliceIndex, BackgroundColor, GetIsDirty());
                        // Republishing lets listeners recompute data for the new layer while the
                        // heatmap stays selected.
                        if (GetActiveHeatmap().IsSelected())
                            MessageBus.GetInstance().Publish<SelectionChangedMessage>(new SelectionChangedMessage());
                    }
                }
                GetActiveHeatmap()?.DrawGrid(PrintSession.LowerSliceZ, FlipX, FlipY, GetImageSize().VectorX, GetImageSize().VectorY, GetIsDirty());

                if (settingsHolder != null)
                {
                    if (settingsHolder.ShowIslands)
                    {
                        // Only islands whose GetGridColumns equals the current slice index are
                        // drawn here.
                        foreach (var plot in settingsHolder.GetIslands().Where(a => a.GetGridColumns() == PrintSession.LowerSliceIndex))
                        {
                            plot.DrawGridCell(GetImageSize().VectorX, GetImageSize().VectorY, GetSliceSize().Start, GetSliceSize().End, PrintSession.LowerSliceZ, FlipY, FlipX);
                        }
                    }
                    if (settingsHolder.ShowLargeAreas)
                    {
                        foreach (var plot in settingsHolder.GetLargeAreas().Where(a => a.GetGridColumns() == PrintSession.LowerSliceIndex))
                        {
                            plot.DrawGridCell(GetImageSize().VectorX, GetImageSize().VectorY, GetSliceSize().Start, GetSliceSize().End, PrintSession.LowerSliceZ, FlipY, FlipX);
                        }
                    }
                }
            }
            else
            {
                // An index at or past SliceCount applies and drops the active heatmap.
                GetActiveHeatmap()?.Apply();

                SetActiveHeatmap(null);
            }
        }

        foreach (var heatmap in GetHeatmaps())
        {
            // Pinned heatmaps are drawn at mid-layer height; index 3 at 0.05 mm gives z = 0.175
            // mm.
            heatmap.DrawGrid(PrintSession.GetCurrentPrintProfile().GetLayerThicknessMm() * (heatmap.index + 0.5f), FlipX, FlipY, GetImageSize().VectorX, GetImageSize().VectorY, GetIsDirty());
        }

        // In any support mode other than Hidden and CurrentLayer, every island and large area is
        // drawn at its own layer height.
        if (PrintSession.SupportMode != ViewMode2.Hidden && PrintSession.SupportMode != ViewMode2.CurrentLayer && settingsHolder != null)
        {
            if (settingsHolder.ShowIslands)
            {
                foreach (var plot in settingsHolder.GetIslands())
                {
                    float z = PrintSession.GetCurrentPrintProfile().GetLayerThicknessMm() * (plot.GetGridColumns() + 0.5f);
                    plot.DrawGridCell(GetImageSize().VectorX, GetImageSize().VectorY, GetSliceSize().Start, GetSliceSize().End, z, FlipY, FlipX);
                }
            }
            if (settingsHolder.ShowLargeAreas)
            {
                foreach (var plot in settingsHolder.GetLargeAreas())
                {
                    float z = PrintSession.GetCurrentPrintProfile().GetLayerThicknessMm() * (plot.GetGridColumns() + 0.5f);
                    plot.DrawGridCell(GetImageSize().VectorX, GetImageSize().VectorY, GetSliceSize().Start, GetSliceSize().End, z, FlipY, FlipX);
                }
            }
        }

        // Re-enables blending when the job is dirty.
        if (GetIsDirty())
            AppBootstrap.GetDeviceService().Enable(EnableCap.Blend);
    }

    private List<HeatmapItem> GetHeatmaps()
    {
        return _heatmaps;
    }

    private HeatmapItem GetActiveHeatmap()
    {
        return _activeHeatmap;
    }

    private void SetActiveHeatmap(HeatmapItem value)
    {
        _activeHeatmap = value;
    }

    private byte[] GetPixelBuffer()
    {
        return _pixelBuffer;
    }

    private void SetPixelBuffer(byte[] value)
    {
        _pixelBuffer = value;
    }

    private bool FillPixelBuffer(int layerIndex, bool transparent)
    {
        // Sized width × height × 4 once. The mask must not be longer than width × height bytes.
        if (GetPixelBuffer() == null)
            SetPixelBuffer(new byte[GetSliceSize().Start * GetSliceSize().End * 4]);

        int i;
        byte val;
        byte[] maskData = RenderSlicePixels(layerIndex);
        // Returns false when no slice has that zero-based layer number, leaving the buffer
        // unchanged.
        if (maskData == null)
        {
            return false;
        }
        SKColor yesno = BackgroundColor;
        byte r = yesno.Red;
        yesno = BackgroundColor;
        byte g = yesno.Green;
        yesno = BackgroundColor;
        byte b = yesno.Blue;
        for (int ei = 0; ei < maskData.Length; ei++)
        {
            val = maskData[ei];
            i = ei * 4;

            yesno = BackgroundColor;
            // A white background copies the mask value into the first three bytes, giving grey
            // levels. Any other background writes its blue, green and red there, so only alpha
            // varies. Example: white background with mask 128 gives 128, 128, 128, 255.
            if (yesno.Equals(SKColors.White))
            {
                GetPixelBuffer()[i] = val;
                GetPixelBuffer()[i + 1] = val;
                GetPixelBuffer()[i + 2] = val;
            }
            else
            {
                GetPixelBuffer()[i] = b;
                GetPixelBuffer()[i + 1] = g;
                GetPixelBuffer()[i + 2] = r;
            }

            // Zero-valued pixels become fully transparent only in transparent mode; every other
            // pixel is opaque.
            if (val == 0)
            {
                if (transparent)
                {
                    GetPixelBuffer()[i + 3] = 0;
                }
                else
                {
                    GetPixelBuffer()[i + 3] = 255;
                }
            }
            else
                GetPixelBuffer()[i + 3] = 255;
        }
        return true;
    }

    public byte[] RenderSlicePixels(int index)
    {
        // Looks the slice up by its zero-based layer number, not by list position, and re-encodes
        // it on every call.
        SliceDataBase slice = (SliceDataBase)Slices.FirstOrDefault(a => a.LayerNrZeroBased == index);
        if (slice == null)
        {
            return null;
        }
        return slice.EncodeLayer(this, null);
    }

    private HeatmapItem FindHeatmap(uint id)
    {
        // The active heatmap is checked before the pinned ones.
        if (GetActiveHeatmap() != null && GetActiveHeatmap().HasFlag(id))
            return GetActiveHeatmap();

        foreach (var heatmap in GetHeatmaps())
        {
            if (heatmap.HasFlag(id))
                return heatmap;
        }
        return null;
    }

    public override SliceStatistics CreateLayerInfo()
    {
        // Returns statistics for the first selected heatmap, re-encoding its slice, or null when
        // none is selected.
        if (GetActiveHeatmap() != null && GetActiveHeatmap().IsSelected())
            return GetActiveHeatmap().Summarize(RenderSlicePixels(GetActiveHeatmap().index), GetImageSize().VectorX, GetImageSize().VectorY);

        foreach (var heatmap in GetHeatmaps())
        {
            if (heatmap.IsSelected())
                return heatmap.Summarize(RenderSlicePixels(heatmap.index), GetImageSize().VectorX, GetImageSize().VectorY);
        }
        return null;
    }

    public override void SetLayerIndex(uint id)
    {
        // Busy stays set until Reset clears it.
        SetIsBusy(true);
        // An id of 0 selects every heatmap; any other id selects those whose flags match it.
        if (id != 0u)
        {
            if (GetActiveHeatmap() != null && GetActiveHeatmap().HasFlag(id))
                GetActiveHeatmap().Select();

            foreach (var heatmap in GetHeatmaps())
            {
                if (heatmap.HasFlag(id))
                    heatmap.Select();
            }
        }
        else
        {
            if (GetActiveHeatmap() != null)
                GetActiveHeatmap().Select();

            foreach (var heatmap in GetHeatmaps())
            {
                heatmap.Select();
            }
        }
        MessageBus.GetInstance().Publish<SelectionChangedMessage>(new SelectionChangedMessage());
    }

    public override bool IsLayerValid(uint id)
    {
        if (GetActiveHeatmap() != null && GetActiveHeatmap().HasFlag(id))
            return true;

        foreach (var heatmap in GetHeatmaps())
        {
            if (heatmap.HasFlag(id))
                return true;
        }
        return false;
    }

    public override void SetLayerCount(int index)
    {
        // Toggles a pinned heatmap: an existing one for this index is queued to GlHelper and
        // removed.
        HeatmapItem existing = GetHeatmaps().FirstOrDefault(a => a.index == index);
        if (existing != null)
        {
            GlHelper.Enqueue(existing);
            GetHeatmaps().Remove(existing);
            return;
        }
        if (FillPixelBuffer(index, GetIsDirty()))
        {
            HeatmapItem heatmap = new HeatmapItem(GetSliceSize().Start, GetSliceSize().End, GetPixelBuffer(), index, BackgroundColor, GetIsDirty());
            // Reset deselects everything first, so only the new heatmap ends up selected.
            Reset();
            GetHeatmaps().Add(heatmap);
            SetLayerIndex(heatmap.GetFlags());
            MessageBus.GetInstance().Publish<SelectionChangedMessage>(new SelectionChangedMessage());
        }
    }

    public override void Reset()
    {
        SetIsBusy(false);
        GetActiveHeatmap()?.Deselect();
        foreach (var heatmap in GetHeatmaps())
        {
            heatmap.Deselect();
        }
    }

    public override void SetLayerSize(uint id, Vector2 position)
    {
        // Returns without work when no heatmap matches the id.
        HeatmapItem heatmap = FindHeatmap(id);
        if (heatmap == null)
            return;

        RenderSlicePixels(heatmap.index);
    }

    public void DisposeCaches()
    {
        // Applies the active heatmap and every pinned heatmap before disposing the job.
        GetActiveHeatmap()?.Apply();
        foreach (var heatmap in GetHeatmaps())
        {
            heatmap.Apply();
        }
        Dispose();
    }
}

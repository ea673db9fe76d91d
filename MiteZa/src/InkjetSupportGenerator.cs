/*
 * Generates support for an inkjet-style print by rewriting each slice's greyscale image in place.
 * Empty pixels under the model become support, which is tiled with a hole pattern, given a solid
 * skin near its edges, pulled one pixel back from the model and optionally framed by a column of
 * buckets. Pixel kinds are told apart only by byte value: background, model, support and a fixed
 * hole colour. A per-pixel depth map carries state from one layer to the next, so layers must
 * arrive in a fixed order; RenderAll feeds them from the last slice down. RenderAll runs load,
 * process and finish stages on worker threads and the save stage on the caller, linked by three
 * bounded queues, while RenderLayer runs the same steps for one slice on the calling thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using MiteZa;
using MiteZa.fsettings;

internal sealed partial class InkjetSupportGenerator : PrintJobBase {
    /// <summary>
    /// Reads the machine settings once and converts every millimetre value into whole pixels, so
    /// the per-layer code works only in pixel counts and colour bytes.
    /// </summary>
    public InkjetSupportGenerator(MiteZa.fsettings.Machine machineSettings, string sliceDir) : base(machineSettings, ResourceStrings.GetText110()) {
        this.IsExporting = true;
        this.SetEnabled(false);
        this.IsSequential = true;
        this._sliceDirectory = sliceDir;
        this._backgroundColor = Math.Min(Math.Max((byte)machineSettings.InkjetBgColor, (byte)0), (byte)255);
        this._modelColor = Math.Min(Math.Max((byte)machineSettings.InkjetModelColor, (byte)0), (byte)255);
        this._supportColor = Math.Min(Math.Max((byte)machineSettings.InkjetSupportColor, (byte)0), (byte)255);
        // Pixel size is the machine size over the pixel count on each axis. Millimetre settings
        // below are divided by it and truncated, so 0.4 mm at 0.05 mm per pixel gives 8 pixels,
        // and anything under one pixel gives 0.
        this._pixelSizeX = machineSettings.SizeX / machineSettings.PixelsX;
        this._pixelSizeY = machineSettings.SizeY / machineSettings.PixelsY;
        // _layerHeight is the profile's layer thickness divided by 1000; it is used only in the
        // material volume sums in RenderAll.
        this._layerHeight = PrintSession.GetCurrentPrintProfile().LayerThickness / 1000f;
        // The tiny threshold treats zero or rounding noise as no wall. With no wall, or a wall
        // under one pixel, no circle mask is built and FillSupport does nothing.
        if (machineSettings.InkjetSupportWallThickness > 0.000001f) {
            // Convert support wall thickness from mm to pixels
            this._wallThicknessPixels = (int)(machineSettings.InkjetSupportWallThickness / this._pixelSizeX);
            if (this._wallThicknessPixels > 0)
            {
                this._circleDiameter = this._wallThicknessPixels * 2; // diameter in pixels
                var circle = PixelMath.CreateCircleMask(this._wallThicknessPixels, this._supportColor);
                this._circleMask = new byte[this._circleDiameter * this._circleDiameter];
                // Copies the circle, indexed as [x, y], into a flat row-major array where pixel
                // (x, y) sits at y * diameter + x.
                for (int y = 0; y < this._circleDiameter; y++) {
                    for (int x = 0; x < this._circleDiameter; x++) {
                        this._circleMask[y * this._circleDiameter + x] = circle[x, y];
                    }
                }
            }
        }
        this._holeSizePixels = (int)(machineSettings.InkjetSupportHoleSize / this._pixelSizeX);
        this._supportOffsetPixels = (int)(machineSettings.InkjetSupportOffset / this._pixelSizeX);
        // Clamps the offset to 0 or 1, so ErodeSupport either does nothing or strips exactly one
        // pixel of support next to the model. For example, 0.1 mm at 0.05 mm per pixel gives 2,
        // which is cut to 1.
        this._supportOffsetPixels = Math.Min(Math.Max(this._supportOffsetPixels, 0), 1);
        this._bucketEnabled = machineSettings.InkjetBucketEnabled;
        this._bucketCount = machineSettings.InkjetBucketCount;
        this._bucketOnRight = machineSettings.InkjetBucketOnRight;
        this._bucketSupportWallWidth = (int)(machineSettings.InkjetBucketSupportWallWidthMm / this._pixelSizeX);
        this._bucketModelWallWidth = (int)(machineSettings.InkjetBucketModelWallWidthMm / this._pixelSizeX);
        this._bucketWidth = (int)(machineSettings.InkjetBucketWidthMm / this._pixelSizeX);
        this._bucketPaddingX = (int)(machineSettings.InkjetBucketPaddingXDir / this._pixelSizeX);
        // Vertical padding is divided by the Y pixel size. Every other bucket size uses the X
        // pixel size.
        this._bucketPaddingY = (int)(machineSettings.InkjetBucketPaddingYDir / this._pixelSizeY);
        
        // The stage timers are static and accumulate across runs, so they are reset here to start
        // this job's totals at zero.
        encodeTimer.Reset(); markSupportTimer.Reset(); patternTimer.Reset(); depthTimer.Reset(); fillTimer.Reset(); erodeTimer.Reset(); decodeTimer.Reset();
        // The wall thickness in pixels is passed first and the hole size second. Both builders add
        // the two values to get the tile pitch.
        this.BuildSupportPattern(this._wallThicknessPixels, this._holeSizePixels, machineSettings.InkjetSupportShape);
    }

    /// <summary>
    /// The tile pitch is the sum of the two arguments. A shape other than Square or Honeycomb
    /// leaves _supportPattern null, and ApplySupportPattern then returns without changing anything.
    /// </summary>
    private void BuildSupportPattern(int holeSize, int nWallWidth, MiteZa.fsettings.InkjetSupportShape shape) {
        this._patternWidth = holeSize + nWallWidth;
        this._patternHeight = holeSize + nWallWidth;
        if (shape == MiteZa.fsettings.InkjetSupportShape.Square) {
            this.BuildSquarePattern(holeSize, nWallWidth);
        } else if (shape == MiteZa.fsettings.InkjetSupportShape.Honeycomb) {
            this.BuildHoneycombPattern(holeSize, nWallWidth);
        }
    }

    private void BuildSquarePattern(int holeSize, int nWallWidth) {
        int x;
        int y;
        // A tile pixel is support when it lies within halfSize of the tile's low edge or inside
        // the last halfSize columns or rows. Tiling then puts wall bands between holes. Example: a
        // pitch of 10 with halfSize 2 gives support at x 0–2 and 8–9 and hole at x 3–7, so holes
        // and walls are both 5 pixels wide.
        int halfSize = holeSize / 2;
        this._supportPattern = new byte[this._patternWidth * this._patternHeight];
        for (y = 0; y < this._patternHeight; y++) {
            for (x = 0; x < this._patternWidth; x++) {
                int index = y * this._patternWidth + x;
                if ((x >= (this._patternWidth - halfSize) || y >= (this._patternHeight - halfSize)) || (x <= halfSize || y <= halfSize)) {
                    this._supportPattern[index] = this._supportColor;
                } else {
                    this._supportPattern[index] = this._supportHoleColor;
                }
            }
        }
        this._supportTransitionPatterns = new List<byte[]>();
        // Builds one tile per transition step. Step 1 is used just under the model and step
        // _transitionSteps one layer before the regular pattern takes over.
        for (int step = 1; step <= this._transitionSteps; step++) {
            int x1;
            int y1;
            // nhsw grows from near 0 to the full second argument, and the border shrinks with it.
            // Example: pitch 10, second argument 6, 10 steps. Step 1 gives nhsw 0 and border 5, so
            // every pixel is support and the tile is solid. Step 10 gives nhsw 6 and border 2, the
            // same as the regular tile.
            int nhsw = (int)((step / (double)this._transitionSteps) * nWallWidth);
            int border = (this._patternWidth - nhsw) / 2;
            byte[] im = new byte[this._patternWidth * this._patternHeight];
            for (y1 = 0; y1 < this._patternHeight; y1++) {
                for (x1 = 0; x1 < this._patternWidth; x1++) {
                    int index1 = y1 * this._patternWidth + x1;
                    if ((x1 >= (this._patternWidth - border) || y1 >= (this._patternHeight - border)) || (x1 <= border || y1 <= border)) {
                        im[index1] = this._supportColor;
                    } else {
                        im[index1] = this._supportHoleColor;
                    }
                }
            }
            this._supportTransitionPatterns.Add(im);
        }
    }

    private void BuildHoneycombPattern(int holeSize, int wallWidth) {
        // The regular tile is rendered first, using the wall width and hole size as the first and
        // second arguments.
        this._supportPattern = SkiaHelpers.RenderHexGrid(wallWidth, holeSize, out this._patternWidth, out this._patternHeight, this._supportHoleColor, this._supportColor);
        this._supportTransitionPatterns = new List<byte[]>();
        int cellSize = wallWidth + holeSize;
        for (int step = 1; step <= this._transitionSteps; step++) {
            // The two arguments always add up to cellSize, so every transition grid keeps the same
            // cell pitch. At the last step they equal those of the regular tile.
            int nhsw = (int)((step / (double)this._transitionSteps) * wallWidth);
            int nws = cellSize - nhsw;
            // Each call writes its grid size into _patternWidth and _patternHeight, so after the
            // loop these hold the size of the last grid rendered. ApplySupportPattern indexes
            // every tile with them.
            byte[] pattern = SkiaHelpers.RenderHexGrid(nhsw, nws, out this._patternWidth, out this._patternHeight, this._supportHoleColor, this._supportColor);
            this._supportTransitionPatterns.Add(pattern);
        }
    }

    /// <summary>
    /// Keeps the abort callback and renderer for the stage methods, starts the three worker stages
    /// and then runs the save stage on this thread. The method returns once SaveLayers has saved
    /// every slice or the abort callback returns true.
    /// </summary>
    override public void RenderAll(SliceRendererBase renderer, System.Func<bool> fnShouldAbort) {
        this._shouldAbort = fnShouldAbort;
        this._renderer = renderer;
        System.Diagnostics.Stopwatch sw = this.StartTimer();
        // The depth and distance buffers are allocated once at full image size and then reused.
        // _supportDepth keeps its contents between layers because it carries the per-pixel depth
        // downward.
        if (this._supportDepth == null) {
            this._supportDepth = new byte[this.ImageWidth * this.ImageHeight];
        }
        if (this._distanceMap == null) {
            this._distanceMap = new byte[this.ImageWidth * this.ImageHeight];
        }
        // Each stage runs on its own thread and takes its input from the previous stage's queue,
        // so one layer can be loaded while earlier ones are processed, finished and saved.
        this._loadThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.LoadLayers));
        this._processThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.ProcessLayers));
        this._finishThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.FinishLayers));
        this._loadThread.Start();
        this._processThread.Start();
        this._finishThread.Start();
        this.SaveLayers();
        if (this._trackMaterialUsage) {
            // Volume is pixel area times layer height times pixel count, divided by 1000. With
            // sizes in millimetres this gives cubic centimetres.
            float modelVolume = this._pixelSizeX * this._pixelSizeY * this._layerHeight * this._modelPixelTotal / 1000.0f;
            float supportVolume = this._pixelSizeX * this._pixelSizeY * this._layerHeight * this._supportPixelTotal / 1000.0f;
            int bottomLayers = PrintSession.GetCurrentMachine().InkjetSupportBottomLayers;
            if (bottomLayers != 0) {
                // Each bottom layer is counted as large as the largest saved layer. Example: 2
                // layers × 1,000,000 pixels × 0.05 × 0.05 × 0.05 / 1000 gives 0.25.
                float bottomVolume = bottomLayers * this._maxLayerPixels * this._pixelSizeX * this._pixelSizeY * this._layerHeight / 1000.0f;
                supportVolume += bottomVolume;
            }
            DebugDraw.LogDebugOutput(StringPool.GetString(313762446) + modelVolume.ToString(StringPool.GetString(313762683)) + StringPool.GetString(313762672));
            DebugDraw.LogDebugOutput(StringPool.GetString(313762662) + supportVolume.ToString(StringPool.GetString(313762683)) + StringPool.GetString(313762672));
        }

        this.StopTimer(sw);
    }

    /// <summary>
    /// Runs every step for one slice on the calling thread, reusing _layerData as the working
    /// buffer. Because _supportDepth carries over between calls, slices must come in the same order
    /// the pipeline uses, from the last slice down.
    /// </summary>
    override public void RenderLayer(SliceRendererBase renderer, SliceDataBase slice, int nLayerIdx) {
        System.Diagnostics.Stopwatch sw = this.StartTimer();
        if (this._supportDepth == null) {
            this._supportDepth = new byte[this.ImageWidth * this.ImageHeight];
        }
        if (this._layerData == null) {
            this._layerData = new byte[this.ImageWidth * this.ImageHeight];
        }
        if (this._distanceMap == null) {
            this._distanceMap = new byte[this.ImageWidth * this.ImageHeight];
        }
        encodeTimer.Start();
        this._layerData = slice.EncodeLayer(renderer, this._layerData);
        encodeTimer.Stop();
        markSupportTimer.Start();
        // The order matters. Marking first turns newly covered empty pixels into support so the
        // pattern reaches them. The pattern runs before the depth update so it sees only the depth
        // counted from layers above. Fill and erode then work on the finished pattern.
        this.MarkSupportBelow(this._layerData);
        markSupportTimer.Stop();
        patternTimer.Start();
        this.ApplySupportPattern(this._layerData);
        patternTimer.Stop();
        depthTimer.Start();
        this.UpdateSupportDepth(this._layerData);
        depthTimer.Stop();
        fillTimer.Start();
        this.FillSupport(this._layerData);
        fillTimer.Stop();
        erodeTimer.Start();
        this.ErodeSupport(this._layerData);
        erodeTimer.Stop();
        this.WriteBucketPattern(this._layerData);
        decodeTimer.Start();
        slice.DecodeLayer(this._layerData, renderer);
        decodeTimer.Stop();
        // The count drives how often CleanUpMemory forces a collection.
        this._processedLayerCount++;
        this.CleanUpMemory();
        this.StopTimer(sw);
    }

    /// <summary>
    /// Loader stage. When its queue holds _maxQueueLength layers it spins without sleeping until
    /// the process stage takes one.
    /// </summary>
    public void LoadLayers() {
        while (this._loadedCount < this._renderer.SliceCount && !this._shouldAbort()) {

            if (this._loadedQueue.Count < this._maxQueueLength) {
                // Reads slices from the highest index down. With 100 slices, the first load reads
                // index 99 and the last reads index 0.
                int read_index = (this._renderer.SliceCount - this._loadedCount) -1;
                var layer = (SliceDataBase)this._renderer.Slices[read_index];

                using (var stream = new System.IO.FileStream(this._sliceDirectory + FileSystemUtils.GetDirectorySeparator() + layer.Filename, FileMode.Open))
                {
                    // The existing slice file is opened and handed to the slice object before
                    // encoding, so the slice holds its image before it is turned into bytes.
                    layer.WriteTo(stream, this._renderer);
                }
                // Null is passed instead of a reusable buffer. The returned array belongs to the
                // pipeline and travels through every queue until it is saved.
                byte[] layer_data = layer.EncodeLayer(this._renderer, null);
                // The queue is locked because the process thread dequeues from it at the same
                // time.
                lock (_loadedLock) {
                    this._loadedQueue.Enqueue(layer_data);
                }
                this._loadedCount++;
            }
        }
    }

    /// <summary>
    /// Process stage. It runs the steps that read or update the shared _supportDepth, so only this
    /// thread touches the depth map while the pipeline runs.
    /// </summary>
    public void ProcessLayers() {
        while (this._processedCount < this._renderer.SliceCount && !this._shouldAbort()) {

            if (this._processedQueue.Count < this._maxQueueLength && this._loadedQueue.Count > 0) {
                byte[] layer_data = null;
                lock (_loadedLock) {
                    layer_data = this._loadedQueue.Dequeue();
                }
                // In pipeline mode only the mark, pattern and depth timers advance. The encode,
                // fill, erode and decode timers are started only by RenderLayer.
                markSupportTimer.Start();
                this.MarkSupportBelow(layer_data);
                markSupportTimer.Stop();
                patternTimer.Start();
                this.ApplySupportPattern(layer_data);
                patternTimer.Stop();
                depthTimer.Start();
                this.UpdateSupportDepth(layer_data);
                depthTimer.Stop();

                lock (_processedLock) {
                    this._processedQueue.Enqueue(layer_data);
                }
                this._processedCount++;
            }
        }
    }

    /// <summary>
    /// Finish stage. Fill, erode and bucket work only on the layer's own bytes and _distanceMap, so
    /// they can run while the process stage works on the next layer.
    /// </summary>
    public void FinishLayers() {
        while (this._finishedCount < this._renderer.SliceCount && !this._shouldAbort()) {

            if (this._finishedQueue.Count < this._maxQueueLength && this._processedQueue.Count > 0) {
                byte[] layer_data = null;
                lock (_processedLock) {
                    layer_data = this._processedQueue.Dequeue();
                }
                this.FillSupport(layer_data);
                this.ErodeSupport(layer_data);
                this.WriteBucketPattern(layer_data);

                lock (_finishedLock) {
                    this._finishedQueue.Enqueue(layer_data);
                }
                this._finishedCount++;
            }
        }
    }
    /// <summary>
    /// Save stage, run on the thread that called RenderAll. Because each stage is a single thread
    /// with a first-in-first-out queue, layers arrive here in the order they were loaded.
    /// </summary>
    public void SaveLayers() {
        while (this._savedCount < this._renderer.SliceCount && !this._shouldAbort())
        {
            if (this._finishedQueue.Count > 0)
            {
                byte[] layer_data = null;
                lock (_finishedLock)
                {
                    layer_data = this._finishedQueue.Dequeue();
                }
                // Uses the same formula as LoadLayers, so the nth saved array goes back to the
                // slice it was read from.
                int write_index = (this._renderer.SliceCount - this._savedCount) - 1;
                var layer = (SliceDataBase)this._renderer.Slices[write_index];
                if (this._trackMaterialUsage)
                {
                    long material_pixels = 0;
                    long support_pixels = 0;
                    long total_pixels = 0;
                    byte esc = this._modelColor;
                    byte esl = this._supportColor;
                    // Counts pixels that are exactly the model colour or exactly the support
                    // colour. Background and any leftover hole pixels are not counted.
                    for (int i = 0; i < layer_data.Length; i++) {
                        if (layer_data[i] == esc) { material_pixels++; }
                        if (layer_data[i] == esl) { support_pixels++; }
                    }
                    total_pixels = material_pixels + support_pixels;
                    lock (_finishedLock) {
                        this._modelPixelTotal += material_pixels; 
                        this._supportPixelTotal += support_pixels;
                        // Keeps the largest model-plus-support pixel count of any layer. RenderAll
                        // uses it to size the bottom layers.
                        if (total_pixels > this._maxLayerPixels) { this._maxLayerPixels = total_pixels; }
                    }
                }
                layer.DecodeLayer(layer_data, this._renderer);
                // FileMode.Create truncates the slice file before the decoded slice writes into
                // it.
                using (var stream = new System.IO.FileStream(this._sliceDirectory + FileSystemUtils.GetDirectorySeparator() + layer.Filename, FileMode.Create)) {
                    layer.ReadFrom(stream, this._renderer);
                }

                // Reports progress as the count of layers saved so far, out of the total.
                Logger.Write(this._savedCount, this._renderer.SliceCount, this.GetLabel());
                this._savedCount++;
                this._processedLayerCount++;
                this.CleanUpMemory();
            }
        }
    }

    private void CleanUpMemory() {
        // Forces a collection every 10 layers when the setting is Aggressive and every 50 when it
        // is Default. Any other setting never collects. The count is checked after it is raised,
        // so the first collection comes at layer 10 or 50.
        if ((PrintSession.GetAppSettings().SliceMemoryCleanUp == MiteZa.fsettings.SliceMemoryCleanUp.Aggressive && (this._processedLayerCount % 10) == 0) || (PrintSession.GetAppSettings().SliceMemoryCleanUp == MiteZa.fsettings.SliceMemoryCleanUp.Default && (this._processedLayerCount % 50) == 0)) {
            var gcs = new Stopwatch();
            gcs.Start();
            MemoryCleaner.CollectGarbage();
            DebugDraw.LogElapsed(StringPool.GetString(313762641), gcs);
        }
    }

    private void MarkSupportBelow(byte[] layer) {
        int vectorIndex;
        int i;
        int vectorSize = Vector<byte>.Count;
        int vectorCount = layer.Length / vectorSize;
        int vectorBound = vectorCount * vectorSize;
        
        // The casts read the layer and the depth map as whole vectors, which needs both arrays to
        // be the same length. Both are ImageWidth × ImageHeight.
        var layerVectors = MemoryMarshal.Cast<byte, Vector<byte>>(layer.AsSpan());
        var supportVectors = MemoryMarshal.Cast<byte, Vector<byte>>(this._supportDepth.AsSpan());
        var zeroVector = Vector<byte>.Zero;
        var greyVector = new Vector<byte>(this._backgroundColor);
        var whiteVector = new Vector<byte>(this._supportColor);
        
        for (vectorIndex = 0; vectorIndex < vectorCount; vectorIndex++) {
            // A depth above zero means a model pixel was seen above this pixel. An empty pixel
            // there becomes support, so support reaches down from every overhang.
            var supportGreater = Vector.GreaterThan(supportVectors[vectorIndex], zeroVector);
            var layerEqualsGrey = Vector.Equals(layerVectors[vectorIndex], greyVector);
            var shouldReplace = Vector.BitwiseAnd(supportGreater, layerEqualsGrey);
            layerVectors[vectorIndex] = Vector.ConditionalSelect(shouldReplace, whiteVector, layerVectors[vectorIndex]);
        }
        
        // Leftover bytes after the last whole vector follow the same rule one at a time.
        for (i = vectorBound; i < layer.Length; i++)
        {
            if (this._supportDepth[i] > 0 && layer[i] == this._backgroundColor) {
                layer[i] = this._supportColor;
            }
        }
    }

    /// <summary>
    /// Tiles the support pattern over the support pixels, anchored at the image origin so the holes
    /// line up from layer to layer. Where the depth count from the layers above is 1 to
    /// _transitionSteps (just under the model), the matching transition pattern is used instead.
    /// </summary>
    private void ApplySupportPattern(byte[] layer) {
        // No tile was built or its size is not positive, so support pixels keep the plain support
        // colour.
        if (this._supportPattern == null || this._patternWidth <= 0 || this._patternHeight <= 0) {
            return;
        }
        for (int y = 0; y < this.ImageHeight; y++) {
            int rowStart = y * this.ImageWidth;
            // The tile is anchored at the image origin, so a pixel maps to the same tile cell in
            // every layer and the holes stack vertically.
            int patternRow = (y % this._patternHeight) * this._patternWidth;
            for (int x = 0; x < this.ImageWidth; x++) {
                int i = rowStart + x;
                // Only plain support pixels are patterned. Model, background and pixels already
                // set to the hole colour stay as they are.
                if (layer[i] != this._supportColor) continue;
                byte[] pattern = this._supportPattern;
                int depth = this._supportDepth[i];
                // Depth 1 is the first support layer under the model and picks transition tile 0,
                // the most solid. Depth 10 picks tile 9. Depth 0 or any depth above
                // _transitionSteps uses the regular tile.
                if (depth > 0 && depth <= this._transitionSteps && depth <= this._supportTransitionPatterns.Count) {
                    pattern = this._supportTransitionPatterns[depth - 1];
                }
                int index = patternRow + x % this._patternWidth;
                // Skips any cell that lies beyond the end of the chosen tile's array.
                if (index < pattern.Length) {
                    layer[i] = pattern[index];
                }
            }
        }
    }

    /// <summary>
    /// Updates the per-pixel depth after each layer. Pixels under a model pixel get 1 and keep
    /// counting up through the support layers below, so the next layer knows how far it is from the
    /// model.
    /// </summary>
    private void UpdateSupportDepth(byte[] layer) {
        int vectorIndex;
        byte nPixel;
        int i;
        int vectorSize = Vector<byte>.Count;
        int vectorCount = layer.Length / vectorSize;
        int vectorBound = vectorCount * vectorSize;
        
        var layerVectors = MemoryMarshal.Cast<byte, Vector<byte>>(layer.AsSpan());
        var supportVectors = MemoryMarshal.Cast<byte, Vector<byte>>(this._supportDepth.AsSpan());
        var maxByteVector = new Vector<byte>(255);
        var incrementVector = new Vector<byte>(1);
        var zeroVector = new Vector<byte>(0);
        var bgColorVector = new Vector<byte>(this._backgroundColor);
        var supportColorVector = new Vector<byte>(this._supportColor);
        var supportHoleColorVector = new Vector<byte>(this._supportHoleColor);
        
        for (vectorIndex = 0; vectorIndex < vectorCount; vectorIndex++) {
            // Vectors that are all background are skipped, so their depth values stay as they
            // were.
            if (layerVectors[vectorIndex] == bgColorVector) continue;
            
            // Lanes in this mask are set where the pixel equals the background colour.
            var notBg = Vector.Equals(layerVectors[vectorIndex], bgColorVector);
            var isSupportOrHole = Vector.BitwiseOr(
                Vector.Equals(layerVectors[vectorIndex], supportHoleColorVector),
                Vector.Equals(layerVectors[vectorIndex], supportColorVector)
            );
            
            // Adds one only where the depth is below 255, so counts stop at 255 instead of
            // wrapping to 0.
            var incremented = Vector.ConditionalSelect(
                Vector.LessThan(supportVectors[vectorIndex], maxByteVector),
                Vector.Add(supportVectors[vectorIndex], incrementVector),
                supportVectors[vectorIndex]
            );
            
            // Per lane, background sets the depth to 0, support or hole adds one, and any other
            // value, such as the model colour, sets it to 1.
            supportVectors[vectorIndex] = Vector.ConditionalSelect(notBg, zeroVector, 
                Vector.ConditionalSelect(isSupportOrHole, incremented, incrementVector));
        }
        
        // Handle remaining elements
        for (i = vectorBound; i < layer.Length; i++) {
            nPixel = layer[i];
            // Tail pixels follow their own rule. Background leaves the depth as it is, model sets
            // it to 1, and support or hole adds one up to 255.
            if (nPixel != this._backgroundColor) {
                if (nPixel == this._modelColor) {
                    this._supportDepth[i] = 1;
                } else if (nPixel == this._supportHoleColor || nPixel == this._supportColor) {
                    if (this._supportDepth[i] < byte.MaxValue) {
                        this._supportDepth[i]++;
                    }
                }
            }
        }
    }

    #region Fill handling
    private void FillSupport(byte[] layer)
    {
        // FillSupport runs only when the constructor built a circle mask, which needs a wall of at
        // least one pixel.
        if (this._circleMask == null) { return; }
        if (this._circleMask.Length == 0) { return; }

        // The distance map must start at zero, because PropagateStep grows only into zero cells
        // and the final pass treats any nonzero cell as part of the skin.
        Array.Clear(this._distanceMap, 0, this._distanceMap.Length);
        int pass = 0;
        byte min_mat_dist = 190;
        // Seeds the map with the value 190 at every support or hole pixel that touches model or
        // background.
        this.PropagateDistance(layer, this._distanceMap, min_mat_dist);
        int stepIndex = 1;
        // Grows the seed one ring per step, wall − 1 times. Example: a wall of 4 runs steps
        // 190→191, 191→192 and 192→193, and the last step is flagged because 192 equals 4 + 190 −
        // 2.
        for (int distance = min_mat_dist; distance < this._wallThicknessPixels + min_mat_dist - 1; distance++)
        {
            bool lfe = distance == this._wallThicknessPixels + min_mat_dist - 2;
            this.PropagateStep(this._distanceMap, (byte)distance, (byte)(distance + 1), stepIndex, lfe);
            stepIndex++;
        }

        int vectorSize = Vector<byte>.Count;
        int vectorCount = layer.Length / vectorSize;
        int vectorBound = vectorCount * vectorSize;
        
        var layerVectors = MemoryMarshal.Cast<byte, Vector<byte>>(layer.AsSpan());
        var distanceMatVectors = MemoryMarshal.Cast<byte, Vector<byte>>(this._distanceMap.AsSpan());
        var zeroVector = Vector<byte>.Zero;
        var bgColorVector = new Vector<byte>(this._backgroundColor);
        var supportColorVector = new Vector<byte>(this._supportColor);
        var supportHoleColorVector = new Vector<byte>(this._supportHoleColor);
        
        // Hole pixels that have a nonzero distance become support and form a solid skin along the
        // edges of the support. The other hole pixels become background. After this pass no pixel
        // keeps the hole colour.
        for (pass = 0; pass < vectorCount; pass++) {
            var isSupportHole = Vector.Equals(layerVectors[pass], supportHoleColorVector);
            var distGreaterThanZero = Vector.GreaterThan(distanceMatVectors[pass], zeroVector);
            layerVectors[pass] = Vector.ConditionalSelect(isSupportHole, 
                Vector.ConditionalSelect(distGreaterThanZero, supportColorVector, bgColorVector), 
                layerVectors[pass]);
        }
        
        for (int i = vectorBound; i < layer.Length; i++)
        {
            if (layer[i] == this._supportHoleColor) {
                if (this._distanceMap[i] > 0)
                {
                    layer[i] = this._supportColor;
                }
                else
                {
                    layer[i] = this._backgroundColor;
                }
            }
        }
    }

    /// <summary>
    /// Writes neighbour_thr into border at each support or hole pixel whose up, down, left or right
    /// neighbour is model or background. This marks the outer edge of the support region. Rows 0
    /// and ImageHeight − 1 are not scanned because they lack a row above or below.
    /// </summary>
    public void PropagateDistance(byte[] layer, byte[] border, byte neighbour_thr)
    {
        int x, vectorIndex, idx, vectorBound;
        Vector<byte> zeroVector;
        int x1;
        
        int vectorSize = Vector<byte>.Count;
        int vectorsPerRow = this.ImageWidth / vectorSize;
        vectorBound = vectorsPerRow * vectorSize;
        Vector<byte> greyVector, whiteVector, dmtVector, fillVector, minDistVector;
        Span<Vector<byte>> centerRow, aboveRow;
        Span<Vector<byte>> belowRow, rightRow, leftRow, borderRow;
        
        var layerSpan = new Span<byte>(layer);
        var borderSpan = new Span<byte>(border);
        zeroVector = Vector<byte>.Zero;
        greyVector = new Vector<byte>(this._backgroundColor);
        whiteVector = new Vector<byte>(this._modelColor);
        dmtVector = new Vector<byte>(this._supportColor);
        fillVector = new Vector<byte>(this._supportHoleColor);
        minDistVector = new Vector<byte>(neighbour_thr);
        for (x1 = 1; x1 < this.ImageHeight - 1; x1++) {
            idx = x1 * this.ImageWidth;
            // The four neighbour views are the same row shifted by one row or one pixel, so lane i
            // of each view is that neighbour of lane i of centerRow.
            centerRow = MemoryMarshal.Cast<byte, Vector<byte>>(layerSpan.Slice(idx, vectorBound));
            aboveRow = MemoryMarshal.Cast<byte, Vector<byte>>(layerSpan.Slice(idx - this.ImageWidth, vectorBound));
            belowRow = MemoryMarshal.Cast<byte, Vector<byte>>(layerSpan.Slice(idx + this.ImageWidth, vectorBound));
            rightRow = MemoryMarshal.Cast<byte, Vector<byte>>(layerSpan.Slice(idx + 1, vectorBound));
            leftRow = MemoryMarshal.Cast<byte, Vector<byte>>(layerSpan.Slice(idx - 1, vectorBound));
            borderRow = MemoryMarshal.Cast<byte, Vector<byte>>(borderSpan.Slice(idx, vectorBound));
            for (vectorIndex = 0; vectorIndex < vectorsPerRow; vectorIndex++) {
                // Vectors that are all background, or that hold no support or hole pixel, are
                // skipped and their border values stay as they were.
                if (centerRow[vectorIndex] == greyVector) continue;
                
                var isSupportPixel = Vector.BitwiseOr(
                    Vector.Equals(centerRow[vectorIndex], dmtVector),
                    Vector.Equals(centerRow[vectorIndex], fillVector)
                );
                
                if (isSupportPixel == zeroVector) continue;
                
                var hasNeighborMaterial = Vector.BitwiseOr(
                    Vector.Equals(aboveRow[vectorIndex], whiteVector),
                    Vector.Equals(aboveRow[vectorIndex], greyVector)
                );
                var hasNeighborMaterial2 = Vector.BitwiseOr(
                    Vector.Equals(belowRow[vectorIndex], whiteVector),
                    Vector.Equals(belowRow[vectorIndex], greyVector)
                );
                var hasNeighborMaterial3 = Vector.BitwiseOr(
                    Vector.Equals(rightRow[vectorIndex], whiteVector),
                    Vector.Equals(rightRow[vectorIndex], greyVector)
                );
                var hasNeighborMaterial4 = Vector.BitwiseOr(
                    Vector.Equals(leftRow[vectorIndex], whiteVector),
                    Vector.Equals(leftRow[vectorIndex], greyVector)
                );
                
                var shouldFill = Vector.BitwiseAnd(
                    Vector.BitwiseOr(
                        Vector.BitwiseOr(hasNeighborMaterial, hasNeighborMaterial2),
                        Vector.BitwiseOr(hasNeighborMaterial4, hasNeighborMaterial3)
                    ),
                    isSupportPixel
                );
                
                // Whole vectors are written, so lanes that are not edge pixels get 0.
                borderRow[vectorIndex] = Vector.ConditionalSelect(shouldFill, minDistVector, zeroVector);
            }
            // The tail columns of each row get the same test one pixel at a time. They only ever
            // write neighbour_thr and never clear a cell.
            for (x = vectorBound + idx; x < this.ImageWidth + idx; x++) {
                if (layerSpan[x] != this._supportColor && layerSpan[x] != this._supportHoleColor) continue;
                
                byte leftPixel = layerSpan[x - 1];
                byte rightPixel = layerSpan[x + 1];
                byte abovePixel = layerSpan[x - this.ImageWidth];
                byte belowPixel = layerSpan[x + this.ImageWidth];
                
                if (leftPixel == this._modelColor || leftPixel == this._backgroundColor) {
                    borderSpan[x] = neighbour_thr;
                }
                if (rightPixel == this._modelColor || rightPixel == this._backgroundColor) {
                    borderSpan[x] = neighbour_thr;
                }
                if (abovePixel == this._modelColor || abovePixel == this._backgroundColor) {
                    borderSpan[x] = neighbour_thr;
                }
                if (belowPixel == this._modelColor || belowPixel == this._backgroundColor) {
                    borderSpan[x] = neighbour_thr;
                }
            }
        }
    }

    /// <summary>
    /// Grows the front by one ring. Every zero cell next to a cell holding inner_col gets
    /// outer_col. Cells are changed in place, which works because new cells hold outer_col, not
    /// inner_col, so they are not grown again in the same call.
    /// </summary>
    public void PropagateStep(byte[] layer, byte inner_col, byte outer_col, int pass, bool lfe)
    {
        // If the two values were equal, cells written in this call would match inner_col and could
        // spread again within the same call.
        if (inner_col == outer_col) {
            throw new Exception(StringPool.GetString(313762611));
        }
        int x, x1;
        Vector<byte> bgVector;
        int idx, diagonal;
        int diagonalBound;
        
        int vectorSize = Vector<byte>.Count;
        int vectorsPerRow = this.ImageWidth / vectorSize;
        diagonalBound = vectorsPerRow * vectorSize;
        Span<Vector<byte>> neighbourA, neighbourB, neighbourC, neighbourD;
        byte we, ws;
        Vector<byte> mdVector;
        
        var layerSpan = new Span<byte>(layer);
        bgVector = Vector<byte>.Zero;
        mdVector = new Vector<byte>(inner_col);
        var fillVector = new Vector<byte>(outer_col);
        // Rows 0–1 and the last two rows are not scanned, so the diagonal views stay inside the
        // array.
        for (idx = 2; idx < this.ImageHeight - 2; idx++) {
            diagonal = idx * this.ImageWidth;
            var layerVectorized = MemoryMarshal.Cast<byte, Vector<byte>>(layerSpan.Slice(diagonal, diagonalBound));

            // Odd passes, and the last pass, grow to the four direct neighbours, while even passes
            // grow to the four diagonals. Taking turns like this gives a rounder spread than
            // either one alone.
            if (pass % 2 == 1 | lfe)
            {
                neighbourA = MemoryMarshal.Cast<byte, Vector<byte>>(layerSpan.Slice(diagonal - this.ImageWidth, diagonalBound));
                neighbourB = MemoryMarshal.Cast<byte, Vector<byte>>(layerSpan.Slice(diagonal + this.ImageWidth, diagonalBound));
                neighbourC = MemoryMarshal.Cast<byte, Vector<byte>>(layerSpan.Slice(diagonal + 1, diagonalBound));
                neighbourD = MemoryMarshal.Cast<byte, Vector<byte>>(layerSpan.Slice(diagonal - 1, diagonalBound));
            }
            else
            {
                neighbourA = MemoryMarshal.Cast<byte, Vector<byte>>(layerSpan.Slice(diagonal - this.ImageWidth - 1, diagonalBound));
                neighbourC = MemoryMarshal.Cast<byte, Vector<byte>>(layerSpan.Slice(diagonal - this.ImageWidth + 1, diagonalBound));
                neighbourB = MemoryMarshal.Cast<byte, Vector<byte>>(layerSpan.Slice(diagonal + this.ImageWidth - 1, diagonalBound));
                neighbourD = MemoryMarshal.Cast<byte, Vector<byte>>(layerSpan.Slice(diagonal + this.ImageWidth + 1, diagonalBound));
            }

            for (x = 0; x < vectorsPerRow; x++)
            {
                // An all-zero vector holds no front cell and can be skipped.
                if (layerVectorized[x] == bgVector) continue;
                
                var belowInner = Vector.Equals(layerVectorized[x], mdVector);
                var shouldFill = Vector.BitwiseAnd(belowInner, Vector.Equals(neighbourA[x], bgVector));
                neighbourA[x] = Vector.ConditionalSelect(shouldFill, fillVector, neighbourA[x]);
                var shouldFill2 = Vector.BitwiseAnd(belowInner, Vector.Equals(neighbourB[x], bgVector));
                neighbourB[x] = Vector.ConditionalSelect(shouldFill2, fillVector, neighbourB[x]);
                var shouldFill3 = Vector.BitwiseAnd(belowInner, Vector.Equals(neighbourC[x], bgVector));
                neighbourC[x] = Vector.ConditionalSelect(shouldFill3, fillVector, neighbourC[x]);
                var shouldFill4 = Vector.BitwiseAnd(belowInner, Vector.Equals(neighbourD[x], bgVector));
                neighbourD[x] = Vector.ConditionalSelect(shouldFill4, fillVector, neighbourD[x]);
            }
            // The tail columns always grow to the four direct neighbours, whatever the pass.
            for (x1 = diagonalBound + diagonal; x1 < this.ImageWidth + diagonal; x1++) {
                if (layerSpan[x1] != inner_col) continue;
                
                we = layerSpan[x1 - 1];
                ws = layerSpan[x1 + 1];
                byte ns_west = layerSpan[x1 - this.ImageWidth];
                byte east_south = layerSpan[x1 + this.ImageWidth];
                if (we == 0) {
                    layerSpan[x1 - 1] = outer_col;
                }
                if (ws == 0) {
                    layerSpan[x1 + 1] = outer_col;
                }
                if (ns_west == 0) {
                    layerSpan[x1 - this.ImageWidth] = outer_col;
                }
                if (east_south == 0) {
                    layerSpan[x1 + this.ImageWidth] = outer_col;
                }
            }
        }
    }

    /// <summary>
    /// Strips one pixel of support wherever it touches the model directly above, below, left or
    /// right, leaving a gap between support and part. It does nothing when the offset is 0.
    /// </summary>
    public void ErodeSupport(byte[] layer) {
        if (this._supportOffsetPixels == 0) {
            return;
        }
        int x, rowStart, row, vectorBound;
        
        int vectorSize = Vector<byte>.Count;
        int vectorsPerRow = this.ImageWidth / vectorSize;
        vectorBound = vectorsPerRow * vectorSize;
        Span<Vector<byte>> aboveRow, centerRow;
        Span<Vector<byte>> belowRow, rightRow, leftRow;
        byte leftPixel, rightPixel, abovePixel, belowPixel;
        
        var layerSpan = new Span<byte>(layer);
        var grayVector = new Vector<byte>(this._backgroundColor);
        var materialVector = new Vector<byte>(this._modelColor);
        var supportVector = new Vector<byte>(this._supportColor);
        for (row = 1; row < this.ImageHeight - 1; row++) {
            rowStart = row * this.ImageWidth;
            aboveRow = MemoryMarshal.Cast<byte, Vector<byte>>(layerSpan.Slice(rowStart - this.ImageWidth, vectorBound));
            centerRow = MemoryMarshal.Cast<byte, Vector<byte>>(layerSpan.Slice(rowStart, vectorBound));
            belowRow = MemoryMarshal.Cast<byte, Vector<byte>>(layerSpan.Slice(rowStart + this.ImageWidth, vectorBound));
            rightRow = MemoryMarshal.Cast<byte, Vector<byte>>(layerSpan.Slice(rowStart + 1, vectorBound));
            leftRow = MemoryMarshal.Cast<byte, Vector<byte>>(layerSpan.Slice(rowStart - 1, vectorBound));

            for (x = 0; x < vectorsPerRow; x++) {
                // Vectors that are all background hold no support and are skipped.
                if (centerRow[x] == grayVector) continue;
                
                var isSupport = Vector.Equals(centerRow[x], supportVector);
                var hasMaterialNeighbor = Vector.BitwiseOr(
                    Vector.Equals(belowRow[x], materialVector),
                    Vector.Equals(aboveRow[x], materialVector)
                );
                var hasSideMaterialNeighbor = Vector.BitwiseOr(
                    Vector.Equals(rightRow[x], materialVector),
                    Vector.Equals(leftRow[x], materialVector)
                );
                var hasAnyMaterialNeighbor = Vector.BitwiseOr(hasMaterialNeighbor, hasSideMaterialNeighbor);
                // Only plain support pixels are removed. Changed pixels do not become model, so
                // later rows never see a new model neighbour, and the band stays one pixel wide.
                var shouldRemove = Vector.BitwiseAnd(isSupport, hasAnyMaterialNeighbor);
                centerRow[x] = Vector.ConditionalSelect(shouldRemove, grayVector, centerRow[x]);
            }
            // Tail columns of each row get the same test one pixel at a time.
            for (int i = vectorBound + rowStart; i < this.ImageWidth + rowStart; i++) {
                if (layerSpan[i] != this._supportColor) continue;
                
                leftPixel = layerSpan[i - 1];
                rightPixel = layerSpan[i + 1];
                abovePixel = layerSpan[i - this.ImageWidth];
                belowPixel = layerSpan[i + this.ImageWidth];
                if (leftPixel == this._modelColor || rightPixel == this._modelColor || abovePixel == this._modelColor || belowPixel == this._modelColor) {
                    layerSpan[i] = byte.MinValue;
                }
            }
        }
    }

    /// <summary>
    /// Draws a vertical strip of cells on one side of every layer. Each cell is an empty pocket of
    /// background bounded by support walls, with a model-coloured wall on the side nearer the image
    /// centre.
    /// </summary>
    public void WriteBucketPattern(byte[] layer) {
        if (!this._bucketEnabled) {
            return;
        }
        int x;
        byte[] wallRow;
        int x1;
        byte[] bucketRow;
        int rowWidth, rowStart;
        Span<byte> span;
        // The rows left after padding and walls are shared equally among the buckets. Example:
        // height 1000, padding 10, 8 buckets and a wall of 10 give (1000 − 20 − 90) / 8 = 111
        // rows. The bucket count must be above zero or this division throws.
        int bucketHeight = (this.ImageHeight - 2 * this._bucketPaddingY - (this._bucketCount + 1) * this._bucketSupportWallWidth) / this._bucketCount;
        // With the default widths the strip is 10 + 30 + 10 + 10 = 60 pixels wide.
        rowWidth = this._bucketSupportWallWidth * 2 + this._bucketWidth + this._bucketModelWallWidth;
        wallRow = new byte[rowWidth];
        // A wall row is model colour for the model-wall width and support colour for the rest, so
        // it closes off the top and bottom of each pocket.
        for (x1 = 0; x1 < wallRow.Length; x1++) {
            if (x1 < this._bucketModelWallWidth) {
                wallRow[x1] = this._modelColor;
                continue;
            }
            wallRow[x1] = this._supportColor;
        }
        bucketRow = new byte[rowWidth];
        // Across the strip a bucket row runs model wall, support wall, empty pocket and then a
        // second support wall.
        for (x = 0; x < wallRow.Length; x++) {
            if (x < this._bucketModelWallWidth) {
                bucketRow[x] = this._modelColor;
                continue;
            }
            if (x >= this._bucketModelWallWidth && x < this._bucketModelWallWidth + this._bucketSupportWallWidth) {
                bucketRow[x] = this._supportColor;
                continue;
            }
            if (x >= this._bucketModelWallWidth + this._bucketSupportWallWidth && x < this._bucketModelWallWidth + this._bucketSupportWallWidth + this._bucketWidth) {
                bucketRow[x] = this._backgroundColor;
                continue;
            }
            bucketRow[x] = this._supportColor;
        }
        // Reversing the rows for a strip on the left keeps the model wall on the side nearer the
        // image centre.
        if (!this._bucketOnRight) {
            BinaryExtensions.ReverseBytes(bucketRow);
            BinaryExtensions.ReverseBytes(wallRow);
        }
        // One wall plus one pocket make up a period. With the example above this is 10 + 111 = 121
        // rows.
        int bucketPeriod = this._bucketSupportWallWidth + bucketHeight;
        int scanlineOffset = 0;
        int usableHeight = this.ImageHeight - 2 * this._bucketPaddingY;
        for (int y = this._bucketPaddingY; y < this.ImageHeight - this._bucketPaddingY; y++) {
            rowStart = y * this.ImageWidth;
            if (this._bucketOnRight) {
                // Strip position: on the right it ends _bucketPaddingX pixels before the row end,
                // and on the left it starts _bucketPaddingX pixels after the row start.
                span = new Span<byte>(layer, (rowStart + this.ImageWidth) - rowWidth - this._bucketPaddingX, rowWidth);
            } else {
                span = new Span<byte>(layer, rowStart + this._bucketPaddingX, rowWidth);
            }
            // The first wall-width rows of each period are wall rows, and so is every row after
            // usableHeight − wall. With the example, rows 0–9, 121–130 and so on up to 968–979 are
            // wall rows, which closes the last pocket.
            if (scanlineOffset % bucketPeriod < this._bucketSupportWallWidth || scanlineOffset > usableHeight - this._bucketSupportWallWidth) {
                wallRow.CopyTo(span);
            } else {
                bucketRow.CopyTo(span);
            }
            scanlineOffset++;
        }
    }
    #endregion
    #region Tracking
    /// <summary>
    /// Builds a text line for each stage with that stage timer's total in milliseconds, one line
    /// per timer.
    /// </summary>
    override public void FinishRender()
    {
        string report = string.Empty;
        report = report + StringPool.GetString(313762807) + encodeTimer.ElapsedMilliseconds + StringPool.GetString(313764723) + System.Environment.NewLine;
        report = report + StringPool.GetString(313762792) + markSupportTimer.ElapsedMilliseconds + StringPool.GetString(313764723) + System.Environment.NewLine;
        report = report + StringPool.GetString(313762774) + patternTimer.ElapsedMilliseconds + StringPool.GetString(313764723) + System.Environment.NewLine;
        report = report + StringPool.GetString(313762752) + depthTimer.ElapsedMilliseconds + StringPool.GetString(313764723) + System.Environment.NewLine;
        report = report + StringPool.GetString(313762727) + fillTimer.ElapsedMilliseconds + StringPool.GetString(313764723) + System.Environment.NewLine;
        report = report + StringPool.GetString(313762712) + erodeTimer.ElapsedMilliseconds + StringPool.GetString(313764723) + System.Environment.NewLine;
        report = report + StringPool.GetString(313762690) + decodeTimer.ElapsedMilliseconds + StringPool.GetString(313764723) + System.Environment.NewLine;
    }
    #endregion
    /// <summary>
    /// The stage timers are static, so all instances share them. They are reset in the constructor
    /// and read in FinishRender.
    /// </summary>
    private static System.Diagnostics.Stopwatch encodeTimer = new System.Diagnostics.Stopwatch();
    private static System.Diagnostics.Stopwatch markSupportTimer = new System.Diagnostics.Stopwatch();
    private static System.Diagnostics.Stopwatch patternTimer = new System.Diagnostics.Stopwatch();
    private static System.Diagnostics.Stopwatch depthTimer = new System.Diagnostics.Stopwatch();
    private static System.Diagnostics.Stopwatch fillTimer = new System.Diagnostics.Stopwatch();
    private static System.Diagnostics.Stopwatch erodeTimer = new System.Diagnostics.Stopwatch();
    private static System.Diagnostics.Stopwatch decodeTimer = new System.Diagnostics.Stopwatch();
    private string _sliceDirectory;
    /// <summary>
    /// Per-pixel depth: 0 means no model has been seen above, 1 means the pixel lies directly under
    /// the model, and larger values count support layers below, stopping at 255.
    /// </summary>
    private byte[] _supportDepth;
    private byte[] _layerBuffer;
    /// <summary>
    /// Per-pixel scratch map for FillSupport. It is cleared at the start of each call.
    /// </summary>
    private byte[] _distanceMap;
    private byte[] _layerData;
    private byte[] _circleMask;
    private int _circleDiameter;
    private int _wallThicknessPixels;
    private int ImageWidth => this.pixelsX;
    private int ImageHeight => this.pixelsY;
    private byte[] _supportPattern;
    private List<byte[]> _supportTransitionPatterns;
    private int _patternWidth;
    private int _patternHeight;
    private int _holeSizePixels;
    private int _patternIndex;
    /// <summary>
    /// Number of transition tiles, and the highest depth that picks one instead of the regular
    /// tile.
    /// </summary>
    private int _transitionSteps = 10;
    private int _supportOffsetPixels;
    private int _processedLayerCount;
    private byte _backgroundColor;
    private byte _modelColor = 255;
    private byte _supportColor = 127;
    /// <summary>
    /// Fixed hole colour. Tiles write it into support, and FillSupport turns every hole pixel into
    /// support or background.
    /// </summary>
    private byte _supportHoleColor = 63;
    private bool _bucketEnabled;
    private bool _bucketOnRight;
    private int _bucketCount = 8;
    private int _bucketSupportWallWidth = 10;
    private int _bucketModelWallWidth = 10;
    private int _bucketWidth = 30;
    private int _bucketPaddingX = 10;
    private int _bucketPaddingY = 10;
    private bool _trackMaterialUsage;
    private float _pixelSizeX;
    private float _pixelSizeY;
    private float _layerHeight;
    private long _supportPixelTotal;
    private long _modelPixelTotal;
    private long _maxLayerPixels;
    private Func<bool> _shouldAbort;
    private SliceRendererBase _renderer;
    private Thread _loadThread;
    private Thread _processThread;
    private Thread _finishThread;
    private Thread _extraThread;
    private int _loadedCount;
    private int _processedCount;
    private int _finishedCount;
    private int _savedCount;
    /// <summary>
    /// Largest number of layers any stage queue may hold, which limits how many layer arrays are in
    /// memory at once.
    /// </summary>
    private int _maxQueueLength = 5;
    private Queue<byte[]> _loadedQueue = new Queue<byte[]>();
    private Queue<byte[]> _processedQueue = new Queue<byte[]>();
    private Queue<byte[]> _finishedQueue = new Queue<byte[]>();
    /// <summary>
    /// The locks are static, so every instance shares them. Each guards the queue it is named
    /// after, and _finishedLock also guards the material totals.
    /// </summary>
    private static object _loadedLock = new Object();
    private static object _processedLock = new Object();
    private static object _finishedLock = new Object();
}

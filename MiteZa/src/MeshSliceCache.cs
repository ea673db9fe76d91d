/*
 * Fits a voxel grid around an STL model's bounding box and turns per-column run-length data into
 * one flat byte image per Z slice. Producers hand in run lists through StoreBaseRuns and
 * StoreOverlayRuns. BuildLayerBytes paints those runs into a pooled slice buffer, blending overlay
 * values with what is already there, and GetPixel reads cells from that buffer. When writeToDisk
 * is set, SaveLayerToFile re-encodes a slice with EncodeRuns, writes it to a folder named after
 * LayerId and releases its slot, and EnsureLayer later restores it through LoadLayerFromFile and
 * ApplyRuns. The static SyncLock is shared by every instance and guards the stores into the run
 * arrays.
 */
using System.IO;
using System.Collections.Generic;
using MiteZa.objects;

internal sealed class MeshSliceCache {
    /// <summary>
    /// Origin values are the grid indices of the model's lower corner, counted from the grid's own
    /// zero; for X and Y that zero sits at minus half the bound, so the grid is centred. The Cells
    /// values are the number of cells between the lower and upper corner indices.
    /// </summary>
    public int OriginY;
    public int OriginX;
    public int OriginZ;
    public int HeightCells;
    public int WidthCells;
    public int DepthCells;
    public float CellSizeX;
    public float CellSizeY;
    public float CellSizeZ;
    /// <summary>
    /// These are the world coordinates of the corner indices, snapped to cell edges.
    /// </summary>
    public Vector32 MinBounds;
    public Vector32 MaxBounds;
    public System.Guid LayerId;
    public System.Guid ModelId;

    /// <summary>
    /// _buffer1 and _buffer3 are indexed by X column (WidthCells long), and _buffer2 and _buffer4
    /// are indexed by row (HeightCells long). Each entry is an array indexed by reversed depth. The
    /// RecordHeader lists hold runs of several cells and the PackedHeader lists hold single cells.
    /// </summary>
    private List<RecordHeader>[][] _buffer1;
    private List<RecordHeader>[][] _buffer2;
    private List<PackedHeader>[][] _buffer3;
    private List<PackedHeader>[][] _buffer4;
    private bool writeToDisk;
    private SlotPool helper;
    public MeshSliceCache (StlModel fstl, float voxelSize, int sizeX, int sizeY, float boundX, float boundY , 
                        Vector32 test, bool writeToDisk_) {
        this.ModelId = fstl.Id;
        var bound = fstl.GetBoundingBox ();
        this.LayerId = System.Guid.NewGuid ();
        // Both corners move inward by test: the max loses test, and the min loses the negated
        // test, so it gains test.
        bound.SetMax (Vector32.Subtract (bound.GetMax (), test));
        bound.SetMin (Vector32.Subtract (bound.GetMin (), -test));
        int safeBounds = 0;
        this.CellSizeX = boundX / sizeX;
        this.CellSizeY = boundY / sizeY;
        this.CellSizeZ = voxelSize;
        // Example: boundX 100 and sizeX 1000 give a 0.1 cell. A min X of -10 gives (-10 + 50) /
        // 0.1 = 400, and a max X of 10 gives 600, so WidthCells is 200.
        this.OriginX = (int)((bound.GetMin ().VectorX + boundX / 2.0f) / this.CellSizeX);
        int _buffer1_2_1 = (int)((bound.GetMax ().VectorX + boundX / 2.0f) / this.CellSizeX);
        this.WidthCells = _buffer1_2_1 - this.OriginX + safeBounds;
        this.OriginY = (int)((bound.GetMin ().VectorY + boundY / 2.0f) / this.CellSizeY);
        int _buffer1_3_1 = (int)((bound.GetMax ().VectorY + boundY / 2.0f) / this.CellSizeY);
        this.HeightCells = _buffer1_3_1 - this.OriginY + safeBounds;
        // Z has no centring offset; adding half a voxel rounds to the nearest layer. With voxel
        // 0.5 and min Z 1.3, 1.55 / 0.5 = 3.1 truncates to 3, so MinBounds.Z becomes 1.5.
        this.OriginZ = (int)((bound.GetMin ().Z + voxelSize / 2.0f) / voxelSize);
        int _buffer1_4_1 = (int)((bound.GetMax ().Z + voxelSize / 2.0f) / voxelSize);
        this.DepthCells = _buffer1_4_1 - this.OriginZ + safeBounds;
        // Only the outer arrays are allocated here; the inner per-depth arrays arrive through
        // StoreBaseRuns and StoreOverlayRuns.
        this._buffer1 = new List<RecordHeader>[this.WidthCells][];
        this._buffer2 = new List<RecordHeader>[this.HeightCells][];
        this._buffer3 = new List<PackedHeader>[this.WidthCells][];
        this._buffer4 = new List<PackedHeader>[this.HeightCells][];
        this.MinBounds = Vector32.Zero;
        this.MaxBounds = Vector32.Zero;
        this.MinBounds.VectorX = -boundX / 2.0f + OriginX * this.CellSizeX;
        this.MinBounds.VectorY = -boundY / 2.0f + OriginY * this.CellSizeY;
        this.MinBounds.Z = OriginZ * voxelSize;
        this.MaxBounds.VectorX = -boundX / 2.0f + (_buffer1_2_1 + safeBounds) * this.CellSizeX;
        this.MaxBounds.VectorY = -boundY / 2.0f + (_buffer1_3_1 + safeBounds) * this.CellSizeY;
        this.MaxBounds.Z = (_buffer1_4_1 + safeBounds) * voxelSize;
        // The pool gets the depth count and WidthCells * HeightCells, the number of cells in one
        // slice.
        this.helper = new SlotPool (this.DepthCells, this.WidthCells * this.HeightCells);
        this.writeToDisk = writeToDisk_;
        if  (writeToDisk_) {
            // The folder name uses the same pooled prefix and LayerId that LayerFilePath builds
            // on.
            StorageHelper.TryCreateSubDirectory (StringPool.GetString (313763196) + this.LayerId.ToString ());
        }
    }

    public static readonly object SyncLock = new object ();
    /// <summary>
    /// Counts every stored run entry and multiplies by the per-entry size of each header type, so
    /// the result covers run payload only, not list or array overhead; null lists count as zero.
    /// </summary>
    public long EstimateMemory () {
        long count1 = 0;
        long count2 = 0;
        if  (this._buffer1 != null) {
            List<RecordHeader>[] [] hdlList01 = this._buffer1;
            for (int ai = 0; ai < hdlList01.Length; ai++) {
                List<RecordHeader>[] hdlList02 = hdlList01[ai];
                for (int aj = 0; aj < hdlList02.Length; aj++) {
                    List<RecordHeader> item = hdlList02[aj];
                    if  (item != null)
                        count1 += item.Count;
                }
            }
        }
        if  (this._buffer1 != null) {
            List<RecordHeader>[] [] hdlList01 = this._buffer2;
            for (int ai = 0; ai < hdlList01.Length; ai++) {
                List<RecordHeader>[] hdlList02 = hdlList01[ai];
                for (int aj = 0; aj < hdlList02.Length; aj++) {
                    List<RecordHeader> item = hdlList02[aj];
                    if  (item != null)
                        count1 += item.Count;
                }
            }
        }
        if  (this._buffer3 != null) {
            List<PackedHeader>[] [] hdlList01 = this._buffer3;
            for (int ai = 0; ai < hdlList01.Length; ai++) {
                List<PackedHeader>[] hdlList02 = hdlList01[ai];
                for (int aj = 0; aj < hdlList02.Length; aj++) {
                    List<PackedHeader> item = hdlList02[aj];
                    if  (item != null)
                        count2 += item.Count;
                }
            }
        }
        if  (this._buffer4 != null) {
            List<PackedHeader>[] [] hdlList01 = this._buffer4;
            for (int ai = 0; ai < hdlList01.Length; ai++) {
                List<PackedHeader>[] hdlList02 = hdlList01[ai];
                for (int aj = 0; aj < hdlList02.Length; aj++) {
                    List<PackedHeader> item = hdlList02[aj];
                    if  (item != null)
                        count2 += item.Count;
                }
            }
        }
        return (RecordHeader.GetSize () * count1 + PackedHeader.SizeInBytes () * count2);
    }

    /// <summary>
    /// Drops all run data; EstimateMemory returns 0 afterwards.
    /// </summary>
    public void ClearLayers () {
        this._buffer1 = null;
        this._buffer2 = null;
        this._buffer3 = null;
        this._buffer4 = null;
    }
    public string LayerFilePath (int z) {
        // Uses the absolute z, not z - OriginZ, so slice 12 is stored as 12 plus the pooled suffix
        // inside the LayerId folder.
        string str = AppBootstrap.GetSettingsFilePath () + StringPool.GetString (313763196) + this.LayerId.ToString () + FileSystemUtils.GetDirectorySeparator () + z.ToString () + StringPool.GetString (313763184);
        return str;
    }

    /// <summary>
    /// Reads the layout SaveLayerToFile writes: an int count, that many RecordHeaders, then another
    /// int count and that many PackedHeaders. A z outside the grid returns silently, and a missing
    /// file makes File.Open throw.
    /// </summary>
    public void LoadLayerFromFile (int z) {
        int index = z - this.OriginZ;
        if  (index < 0)
            return;
        if  (index >= this.DepthCells)
            return;
        using (FileStream fileStream = File.Open (this.LayerFilePath (z), FileMode.Open)) {
            using (BinaryReader binaryReader = new BinaryReader (fileStream, System.Text.Encoding.UTF8, false)) {
                int num = binaryReader.ReadInt32 ();
                List<RecordHeader> numList = new List<RecordHeader> (num);
                for (int index1 = 0; index1 < num; ++index1) {
                    RecordHeader itemHDL2List1 = default (RecordHeader);
                    itemHDL2List1.Read (binaryReader);
                    numList.Add (itemHDL2List1);
                }
                int num1 = binaryReader.ReadInt32 ();
                var rays = new List<PackedHeader> (num);
                for (int index1 = 0; index1 < num1; ++index1) {
                    PackedHeader data = default (PackedHeader);
                    data.ReadFrom (binaryReader);
                    rays.Add (data);
                }
                // ApplyRuns only writes the cells covered by runs; other cells keep whatever the
                // acquired slot buffer already holds.
                CacheSlot setHelperData = this.helper.Acquire (index);
                ApplyRuns (numList, rays, setHelperData.Buffer);
            }
        }
    }
    /// <summary>
    /// Returns null for a z outside the grid; otherwise it returns the slot's own buffer, so later
    /// writes to that slot change the array callers hold.
    /// </summary>
    public byte[] BuildLayerBytes(int z)
    {
        int o;
        CacheSlot hlp;
        int num4;
        int index = z - this.OriginZ;
        if  (index < 0)
            return null;
        if  (index >= this.DepthCells)
            return null;

        hlp = this.helper.Acquire(index);

        // Depth entries are stored in reverse: with DepthCells 10, z = OriginZ maps to entry 9 and
        // the top slice to entry 0.
        num4 = this.DepthCells - index - 1;
        o = 0;
        // _1_Axis
        for(int i = 0; i < this._buffer1.Length; i++){
            List<RecordHeader> [] step_2 = this._buffer1[i];
            if  (step_2[num4] == null)
            {
                o++;
            }
            else
            {
                foreach(var h0 in step_2[num4])
                {
                    for (int y = h0.BaseValue; y < h0.ComputeTotal(); y++) {
                        // Example: HeightCells 4, WidthCells 5, y 0 and o 2 give (4 - 0 - 1) * 5 +
                        // 2 = 17.
                        int header1 = (this.HeightCells - y - 1) * this.WidthCells + o;
                        hlp.Buffer[header1] = h0.Flags;
                    }
                }
                o++;
            }
        }
        o = 0;
        // _3_Axis
        for(int i = 0; i < this._buffer3.Length; i++){
            List<PackedHeader> [] step_2 = this._buffer3[i];
            if  (step_2[num4] == null)
            {
                o++;
            }
            else
            {
                foreach(var h0 in step_2[num4])
                {
                    int header1 = (this.HeightCells - h0.Id - 1) * this.WidthCells + o;
                    hlp.Buffer[header1] = h0.Flags;
                }
                o++;
            }
        }
        // Overlay entry i writes row HeightCells - 1 - i, so rows are filled from the top; these
        // runs span X within the row.
        o = this.HeightCells - 1;
        // _2_Axis
        for(int i = 0; i < this._buffer2.Length; i++){
            List<RecordHeader> [] step_2 = this._buffer2[i];
            if  (step_2[num4] == null)
            {
                o--;
            }
            else
            {
                foreach(var h0 in step_2[num4])
                {
                    for (int x = h0.BaseValue; x < h0.ComputeTotal (); x++) {
                        int _3d_x = x;
                        byte _1d_pixel = hlp.Buffer[o * this.WidthCells + _3d_x];
                        // A non-zero cell is averaged by halving both values: 200 over 100 gives
                        // 100 + 50 = 150. Low bits are dropped, so 201 over 101 also gives 150. An
                        // empty cell takes the overlay value unchanged.
                        if  (_1d_pixel != 0)
                            hlp.Buffer[o * this.WidthCells + _3d_x] = (byte)((h0.Flags >> 1) + (_1d_pixel >> 1));
                        else
                            hlp.Buffer[o * this.WidthCells + _3d_x] = h0.Flags;
                    }
                }
                o--;
            }
        }
        o = this.HeightCells - 1;
        // _4_Axis
        for(int i = 0; i < this._buffer4.Length; i++){
            List<PackedHeader> [] step_2 = this._buffer4[i];
            if  (step_2[num4] == null)
            {
                o--;
            }
            else
            {
                foreach(var h0 in step_2[num4])
                {
                    int _3d_x = h0.Id;
                    byte _1d_pixel = hlp.Buffer[o * this.WidthCells + _3d_x];
                    if  (_1d_pixel != 0)
                        hlp.Buffer[o * this.WidthCells + _3d_x] = (byte)((h0.Flags >> 1) + (_1d_pixel >> 1));
                    else
                        hlp.Buffer[o * this.WidthCells + _3d_x] = h0.Flags;
                }
                o--;
            }
        }
        return hlp.Buffer;
    }
    /// <summary>
    /// Encoding has to run before DiscardLayer, because the bytes belong to the pooled slot being
    /// released.
    /// </summary>
    public void SaveLayerToFile(int z)
    {
        BinaryWriter binaryWriter;
        FileStream fileStream;
        byte[] _3DArray = BuildLayerBytes(z);
        if  (_3DArray == null)
            return;
        string path = this.LayerFilePath (z);
        List<RecordHeader> lines_all = new List<RecordHeader> ();
        List<PackedHeader> rays_all = new List<PackedHeader> ();

        EncodeRuns(_3DArray, lines_all, rays_all);

        // FileMode.Create overwrites any earlier file for this slice.
        fileStream = File.Open (path, FileMode.Create);
        try {
            binaryWriter = new BinaryWriter ( (Stream)fileStream);
            try {
                binaryWriter.Write (lines_all.Count);
                foreach (var item in lines_all)
                    item.Write (binaryWriter);
                binaryWriter.Write (rays_all.Count);
                foreach (var item in rays_all)
                    item.WriteTo (binaryWriter);
            } finally {
                binaryWriter.Dispose ();
            }
        } finally {
            fileStream?.Dispose ();
        }
        // if we writeToDisk we also clear the buffer.
        DiscardLayer (z);
    }
    /// <summary>
    /// Either restores the slice from its file or rebuilds it from the in-memory runs. Both paths
    /// leave the result in the pooled slot for that depth.
    /// </summary>
    public void EnsureLayer(int z)
    {
        if  (this.writeToDisk)
        {
            LoadLayerFromFile (z);
            return;
        }
        BuildLayerBytes (z);
    }
    /// <summary>
    /// Out-of-range z is ignored; otherwise the slot for this depth goes back to the pool.
    /// </summary>
    public void DiscardLayer(int z)
    {
        int index = z - this.OriginZ;
        if  (index < 0)
            return;
        if  (index >= this.DepthCells)
            return;
        helper.Release(index);
    }
    /// <summary>
    /// The index is row-major, y * WidthCells + x, with no range checks. Callers must pass a cell
    /// inside the grid and a depth whose slot has been filled.
    /// </summary>
    public byte GetPixel(ref int x, ref int y, ref int z)
    {
        int _3d_z;
        _3d_z = z - this.OriginZ;
        int index = y * this.WidthCells + x;
        // get the header
        int i_header = helper.GetSlotIndex (_3d_z);
        // Retrieve entry
        return helper.slots[i_header].Buffer[index];
    }
    public bool CanSave () {
        return true;
    }
    public bool CanLoad () {
        return true;
    }
    /// <summary>
    /// Here z selects the row in the outer arrays, which are HeightCells long. The lock is static,
    /// so stores from every instance are serialised.
    /// </summary>
    public void StoreOverlayRuns(List<RecordHeader>[] data, List<PackedHeader>[] rayData, int z)
    {
        lock(SyncLock)
        {
            _buffer2[z] = data;
            _buffer4[z] = rayData;
        }
    }
    /// <summary>
    /// Here z selects the X column in the outer arrays, which are WidthCells long.
    /// </summary>
    public void StoreBaseRuns(List<RecordHeader>[] data, List<PackedHeader>[] rayData, int z)
    {
        lock(SyncLock)
        {

            _buffer1[z] = data;
            _buffer3[z] = rayData;
        }
    }

    /// <summary>
    /// Run-length encodes a flat slice, skipping values 0 and 255. Example: [0,5,5,5,7,0] gives
    /// RecordHeader(1, 3, 5) and PackedHeader(4, 7). The index &gt; 0 guard lets the first cell
    /// start a run without flushing anything.
    /// </summary>
    public static void EncodeRuns (byte[] _3DArray, List<RecordHeader> list2, List<PackedHeader> list) {
        byte color = 0;
        int lineSize = 0;
        int startX = 0;
        for (int index = 0; index < _3DArray.Length; ++index) {
            if  (_3DArray[index] != color && index > 0) {
                if  (color > 0 && color < byte.MaxValue && lineSize > 0) {
                    if  (lineSize == 1)
                        list.Add (new PackedHeader (startX, color));
                    else {
                        // Long runs are split at 255 cells: 600 cells from startX become runs of
                        // 255, 255 and 90 at startX, startX + 255 and startX + 510.
                        while(lineSize > byte.MaxValue){
                            list2.Add (new RecordHeader (startX, byte.MaxValue, color));
                            startX += byte.MaxValue;
                            lineSize -= byte.MaxValue;
                        }
                        if  (lineSize <= byte.MaxValue)
                            list2.Add (new RecordHeader (startX, lineSize, color));
                    }
                }
                lineSize = 0;
                startX = index;
            }
            color = _3DArray[index];
            ++lineSize;
        }
        // Flushes the final run under the same rules, since the loop only emits when the value
        // changes.
        if  (lineSize > 0 && color > 0 && color < byte.MaxValue)
        {
            if  (lineSize == 1)
                list.Add (new PackedHeader (startX, color));
            else {
                while(lineSize > byte.MaxValue){
                    list2.Add (new RecordHeader (startX, byte.MaxValue, color));
                    startX += byte.MaxValue;
                    lineSize -= byte.MaxValue;
                }
                if  (lineSize <= byte.MaxValue)
                    list2.Add (new RecordHeader (startX, lineSize, color));
            }
        }
    }

    /// <summary>
    /// Writes each run's Flags from BaseValue up to ComputeTotal(), then each single cell at its
    /// Id. This is the reverse of EncodeRuns; skipped values leave cells untouched.
    /// </summary>
    public static void ApplyRuns (List<RecordHeader> rays_, List<PackedHeader> dots_, byte[] array_03) {
        int startX;
        foreach (RecordHeader linex in rays_) {
            int lineStart = linex.BaseValue;
            startX = lineStart;
            while (startX < linex.ComputeTotal ())
            {
                array_03[startX] = linex.Flags;
                startX++;
            }
        }
        foreach (PackedHeader linex in dots_)
            array_03[linex.Id] = linex.Flags;
    }
}

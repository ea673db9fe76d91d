/*
 * Turns a stack of horizontal contour layers into a triangle mesh; each layer is a list of closed
 * 2D polygons keyed by its height. PrepareGrid first sizes a padded grid around all contours. Then
 * each layer becomes a 2D field holding the distance to the nearest polygon edge, negated inside
 * the polygons by a scanline crossing count. Marching cubes runs over each pair of consecutive
 * layer fields, so only a few layer-sized fields are held at once; the parallel path splits the
 * layers into overlapping groups, and each group has its own fields. Cell triangles go into the
 * shared triangles bag and their corners into vertexIndices, which merges identical points;
 * CreateMesh copies both into a ConnectedMesh, so it must run after Build.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;

using static StringPool;

internal sealed class ContourMesher
{
    private GeometryLayer2 geometry;
    private float layerHeight;
    private float cellSize;
    private bool optionFlag;
    private Vector32 size;
    private Vector32 center;
    /// <summary>
    /// World position of grid sample (0,0) on layer index 0; sample (x,y) on layer k sits at origin
    /// + (x*cellSize, y*cellSize, k*layerHeight), the mapping used by LoadCell and by both distance
    /// passes.
    /// </summary>
    private Vector32 origin;
    /// <summary>
    /// Sample counts per axis, including the padding margin on both sides; every per-layer field is
    /// indexed [x][y] with x &lt; gridSizeX and y &lt; gridSizeY.
    /// </summary>
    private int gridSizeX;
    private int gridSizeY;
    private int gridSizeZ;
    private int padding;
    /// <summary>
    /// Sentinel for "no edge within reach": it equals (gridSizeX+gridSizeY+gridSizeZ)*cellSize,
    /// which exceeds the grid's XY diagonal. No real distance reaches it, so exact comparisons with
    /// +farDistance or -farDistance pick out samples that no edge window touched.
    /// </summary>
    private float farDistance;
    private Vector32 boundsMin;
    private Vector32 boundsMax;
    /// <summary>
    /// Progress counter shared by all parallel groups, so it is only changed through
    /// Interlocked.Increment.
    /// </summary>
    private int processedLayers;
    private bool useParallel;
    /// <summary>
    /// Signed crossing counts for the layer being rasterized, summed along each row to find inside
    /// samples; used only by the sequential build.
    /// </summary>
    private short[][] crossings;
    /// <summary>
    /// Rolling fields for the sequential build: lowerField and upperField are the two layers being
    /// polygonized, and currentField is the layer being rasterized; after each layer they shift
    /// down by one.
    /// </summary>
    private float[][] lowerField;
    private float[][] upperField;
    private float[][] currentField;
    /// <summary>
    /// Corners with a value below this count as inside; left at zero, the surface falls where the
    /// signed distance changes sign.
    /// </summary>
    public float isoLevel;
    /// <summary>
    /// Maps each point to its vertex index, so cells sharing an edge reuse one vertex; created by
    /// the build methods and guarded by spinLock when building in parallel.
    /// </summary>
    public Dictionary<Point3D, int> vertexIndices;
    public int vertexCount;
    /// <summary>
    /// A concurrent bag lets parallel groups add triangles without a lock; each entry holds three
    /// indices whose values come from vertexIndices.
    /// </summary>
    public ConcurrentBag<IntVector32> triangles = new ConcurrentBag<IntVector32>();
    public Stopwatch stopwatch = new Stopwatch();
    public string name;
    private static readonly object syncRoot = new object();
    /// <summary>
    /// Guards vertexIndices and vertexCount during a parallel build; SpinLock is a mutable struct,
    /// so it is entered and exited in place on this field.
    /// </summary>
    private SpinLock spinLock;

    private GeometryLayer2 GetGeometry()
    {
        GeometryLayer2 o = this.geometry;
        return o;
    }
    private void SetGeometry(GeometryLayer2 value)
    {
        this.geometry = value;
    }
    private float GetLayerHeight()
    {
        float o = this.layerHeight;
        return o;
    }
    private void SetLayerHeight(float value)
    {
        this.layerHeight = value;
    }
    private float GetCellSize()
    {
        float o = this.cellSize;
        return o;
    }
    private void SetCellSize(float value)
    {
        this.cellSize = value;
    }

    private bool GetOptionFlag()
    {
        bool o = this.optionFlag;
        return o;
    }
    private void SetOptionFlag(bool value)
    {
        this.optionFlag = value;
    }
    private Vector32 GetSize()
    {
        Vector32 o = this.size;
        return o;
    }
    private void SetSize(Vector32 value)
    {
        this.size = value;
    }
    private Vector32 GetCenter()
    {
        Vector32 o = this.center;
        return o;
    }
    private void SetCenter(Vector32 value)
    {
        this.center = value;
    }
    private Vector32 GetOrigin()
    {
        Vector32 o = this.origin;
        return o;
    }
    private void SetOrigin(Vector32 value)
    {
        this.origin = value;
    }
    private int GetGridSizeX()
    {
        int o = this.gridSizeX;
        return o;
    }
    private void SetGridSizeX(int value)
    {
        this.gridSizeX = value;
    }
    private int GetGridSizeY()
    {
        int o = this.gridSizeY;
        return o;
    }
    private void SetGridSizeY(int value)
    {
        this.gridSizeY = value;
    }
    private int GetGridSizeZ()
    {
        int o = this.gridSizeZ;
        return o;
    }
    private void SetGridSizeZ(int value)
    {
        this.gridSizeZ = value;
    }
	
    public int GetPadding()
    {
        int o = this.padding;
        return o;
    }
    /// <summary>
    /// Set padding before Build: PrepareGrid derives the grid margin from it, and both builds widen
    /// each edge's search window by it.
    /// </summary>
    public void SetPadding(int value)
    {
        this.padding = value;
    }
    private float GetFarDistance()
    {
        float o = this.farDistance;
        return o;
    }
    private void SetFarDistance(float value)
    {
        this.farDistance = value;
    }
    public short[][] GetCrossings()
    {
        short[][] o = this.crossings;
        return o;
    }
    public void SetCrossings(short[][] value)
    {
        this.crossings = value;
    }
    public float[][] GetLowerField()
    {
        float[][] o = this.lowerField;
        return o;
    }
    public void SetLowerField(float[][] value)
    {
        this.lowerField = value;
    }
    public float[][] GetUpperField()
    {
        float[][] o = this.upperField;
        return o;
    }
    public void SetUpperField(float[][] value)
    {
        this.upperField = value;
    }
    public float[][] GetCurrentField()
    {
        float[][] o = this.currentField;
        return o;
    }
    public void SetCurrentField(float[][] value)
    {
        this.currentField = value;
    }
    /// <summary>
    /// Padding defaults to 10 cells, and resolution becomes the XY cell size; the Z step is taken
    /// from the layer keys later. Parallel building is turned off below 20 layers, which also makes
    /// BuildParallel's split into ceil(n/4)-sized groups always produce four groups.
    /// </summary>
    public ContourMesher(string meshName, GeometryLayer2 layers, bool option, float resolution, bool parallel)
    {
        this.SetPadding(10);
        this.SetGeometry(layers);
        this.SetOptionFlag(option);
        this.SetCellSize(resolution);
        this.useParallel = parallel;
        this.name = meshName;
        if (layers.GetLayers().Count < 20)
        {
            this.useParallel = false;
        }
    }

    /// <summary>
    /// PrepareGrid runs before the timer starts; it fixes origin, grid sizes and farDistance, and
    /// for the sequential path it allocates the shared fields.
    /// </summary>
    public void Build()
    {
        this.PrepareGrid();
        this.stopwatch.Start();
        if (this.useParallel)
        {
            this.BuildParallel();
        }
        else
        {
            this.BuildSequential();
        }
        this.stopwatch.Stop();
        DebugDraw.LogElapsed(StringPool.GetString(313615191), this.stopwatch);
    }

    /// <summary>
    /// Computes the contour bounds, the Z step and a padded grid around them. Example: X bounds
    /// 0..20 with cellSize 0.5 and padding 10 give a margin of 10, origin X -10, upper corner 30
    /// and gridSizeX = 40/0.5 + 1 = 81.
    /// </summary>
    private void PrepareGrid()
    {
        Vector2[] polygon;
        int index;
        int nextIndex;
        int row0;
        int row1;
        int row2;
        int row3;
        this.boundsMin = new Vector32(float.MaxValue);
        this.boundsMax = new Vector32(float.MinValue);
        // Z bounds come from the layer keys and XY bounds from every polygon vertex; each vertex
        // is visited both as polygon[index] and as polygon[nextIndex].
        foreach (KeyValuePair<float, List<Vector2[]>> layer in this.GetGeometry().GetLayers())
        {
            this.boundsMin.Z = Math.Min(layer.Key, this.boundsMin.Z);
            this.boundsMax.Z = Math.Max(layer.Key, this.boundsMax.Z);
            foreach (Vector2[] contour in layer.Value)
            {
                polygon = contour;
                for (index = 0; index < polygon.Length; index++)
                {
                    nextIndex = (index + 1) % polygon.Length;
                    this.boundsMin.SetXY(Vector2.ComponentMin(polygon[index], this.boundsMin.Xy()));
                    this.boundsMin.SetXY(Vector2.ComponentMin(polygon[nextIndex], this.boundsMin.Xy()));
                    this.boundsMax.SetXY(Vector2.ComponentMax(polygon[index], this.boundsMax.Xy()));
                    this.boundsMax.SetXY(Vector2.ComponentMax(polygon[nextIndex], this.boundsMax.Xy()));
                }
            }
        }
        this.SetCenter((this.boundsMax + this.boundsMin) / 2f);
        this.SetSize(this.boundsMax - this.boundsMin);
        // The Z step is the gap between the two lowest keys (keys 0.2, 0.4, 0.6 give 0.2), or 1
        // with a single layer. Layer indices are later found by dividing by this step, so the
        // layers are treated as evenly spaced.
        if (this.GetGeometry().GetLayers().Count < 2)
        {
            this.SetLayerHeight(1f);
        }
        else
        {
            KeyValuePair<float, List<Vector2[]>> layerEntry = this.GetGeometry().GetLayers().OrderBy<KeyValuePair<float, List<Vector2[]>>, float>((KeyValuePair<float, List<Vector2[]>> a) => a.Key).Skip<KeyValuePair<float, List<Vector2[]>>>(1).First<KeyValuePair<float, List<Vector2[]>>>();
            float secondKey = layerEntry.Key;
            layerEntry = this.GetGeometry().GetLayers().OrderBy<KeyValuePair<float, List<Vector2[]>>, float>((KeyValuePair<float, List<Vector2[]>> a) => a.Key).First<KeyValuePair<float, List<Vector2[]>>>();
            float firstKey = layerEntry.Key;
            this.SetLayerHeight(secondKey - firstKey);
        }
        // The margin is twice the padding in cells, so every edge's padded search window fits
        // inside the grid; Z uses the layer step in place of the cell size.
        float marginXY = (this.GetCellSize() * 2f) * this.GetPadding();
        float marginZ = (this.GetLayerHeight() * 2f) * this.GetPadding();
        this.SetOrigin(this.boundsMin - new Vector32(marginXY, marginXY, marginZ));
        Vector32 upperCorner = this.boundsMax + new Vector32(marginXY, marginXY, marginZ);
        // The +1 counts both end samples; truncation drops any partial cell at the upper end.
        this.SetGridSizeX((int)((upperCorner.X - this.GetOrigin().X) / this.GetCellSize()) + 1);
        this.SetGridSizeY((int)((upperCorner.Y - this.GetOrigin().Y) / this.GetCellSize()) + 1);
        this.SetGridSizeZ((int)((upperCorner.Z - this.GetOrigin().Z) / this.GetLayerHeight()) + 1);
        this.SetFarDistance(((this.GetGridSizeX() + this.GetGridSizeY() + this.GetGridSizeZ()) * this.GetCellSize()));
        // The parallel path keeps its fields per group in LayerBuffers, so the shared arrays are
        // allocated only for the sequential path.
        if (!this.useParallel)
        {
            this.SetCrossings(new short[this.GetGridSizeX()][]);
            for (row0 = 0; row0 < this.GetCrossings().Length; row0++)
            {
                this.GetCrossings()[row0] = new short[this.GetGridSizeY()];
            }
            this.SetLowerField(new float[this.GetGridSizeX()][]);
            for (row1 = 0; row1 < this.GetLowerField().Length; row1++)
            {
                this.GetLowerField()[row1] = new float[this.GetGridSizeY()];
            }
            this.SetUpperField(new float[this.GetGridSizeX()][]);
            for (row2 = 0; row2 < this.GetUpperField().Length; row2++)
            {
                this.GetUpperField()[row2] = new float[this.GetGridSizeY()];
            }
            this.SetCurrentField(new float[this.GetGridSizeX()][]);
            for (row3 = 0; row3 < this.GetCurrentField().Length; row3++)
            {
                this.GetCurrentField()[row3] = new float[this.GetGridSizeY()];
            }
            // Starting every sample at +farDistance marks it as outside and far from any edge
            // until a layer writes into it.
            RandomUtil.FillArray(this.GetCurrentField(), this.GetFarDistance());
            RandomUtil.FillArray(this.GetUpperField(), this.GetFarDistance());
            RandomUtil.FillArray(this.GetLowerField(), this.GetFarDistance());
        }
    }

    /// <summary>
    /// Sweeps the layers in the order GetLayers enumerates them, treating each as the layer above
    /// the previous one. For each layer it builds an unsigned distance field in currentField, signs
    /// it by crossing counts, and adjusts the caps. It then polygonizes the lower/upper pair one
    /// layer below and shifts the fields; a final pass handles the top pair.
    /// </summary>
    private void BuildSequential()
    {
        SupportBuffers cell = new SupportBuffers();
        double layerHeight = this.GetLayerHeight();
        double cellSize = (double)this.GetCellSize();
        double originX = this.GetOrigin().X;
        double originY = this.GetOrigin().Y;
        double originZ = this.GetOrigin().Z;
        Point3D[] edgePoints = new Point3D[12];
        this.vertexCount = 0;
        this.triangles = new ConcurrentBag<IntVector32>();
        this.vertexIndices = new Dictionary<Point3D, int>();
        // processed counts finished layers; the bottom-cap, top-cap and polygonize decisions below
        // depend on it.
        int processed = 0;
        int lastLayerIndex = -1;
        foreach (KeyValuePair<float, List<Vector2[]>> layer in this.GetGeometry().GetLayers())
        {
            // Layer index in grid steps from origin. Example: originZ -4, key 0.4 and step 0.2
            // give (0.4+4)/0.2 = 22; rounding absorbs float error in the division.
            int layerIndex = (int)Math.Round(((double)layer.Key - originZ) / layerHeight);
            lastLayerIndex = layerIndex;
            foreach (Vector2[] polygon in layer.Value)
            {
                for (int i = 0; i < polygon.Length; i++)
                {
                    int next = (i + 1) % polygon.Length;
                    double startX = (polygon[i].X - originX) / cellSize;
                    double endX = (polygon[next].X - originX) / cellSize;
                    double startY = (polygon[i].Y - originY) / cellSize;
                    double endY = (polygon[next].Y - originY) / cellSize;
                    // The search window is the edge's grid box widened by padding cells on each
                    // side and clamped to the grid; samples outside every window keep farDistance.
                    int minX = MathUtil.Clamp((int)Math.Min(startX, endX) - this.GetPadding(), 0, this.GetGridSizeX() - 1);
                    int maxX = MathUtil.Clamp((int)Math.Max(startX, endX) + this.GetPadding() + 1, 0, this.GetGridSizeX() - 1);
                    int minY = MathUtil.Clamp((int)Math.Min(startY, endY) - this.GetPadding(), 0, this.GetGridSizeY() - 1);
                    int maxY = MathUtil.Clamp((int)Math.Max(startY, endY) + this.GetPadding() + 1, 0, this.GetGridSizeY() - 1);
                    Vector2 edge = polygon[next] - polygon[i];
                    // A zero-length edge makes this infinite, so t becomes NaN and the distance is
                    // NaN; the less-than test then fails, and such an edge leaves the field
                    // unchanged.
                    float invLengthSq = 1f / Vector2.Dot(edge, edge);
                    float t = 0f;
                    float distance = float.MaxValue;
                    Vector2 point = Vector2.Zero;
                    for (int y = minY; y <= maxY; y++)
                    {
                        point.Y = y * this.GetCellSize() + this.GetOrigin().Y;
                        for (int x = minX; x <= maxX; x++)
                        {
                            point.X = x * this.GetCellSize() + this.GetOrigin().X;
                            // Projects the sample onto the edge line and clamps t to [0,1], so the
                            // distance is to the nearest point of the segment and not of the
                            // infinite line.
                            t = Vector2.Dot(point - polygon[i], edge) * invLengthSq;
                            if (t < 0f)
                            {
                                t = 0f;
                            }
                            if (t > 1f)
                            {
                                t = 1f;
                            }
                            distance = (polygon[i] + (edge * t) - point).Length();
                            // Keeps the minimum over every edge of every polygon in the layer,
                            // giving the unsigned distance to the nearest contour.
                            if (distance < this.GetCurrentField()[x][y])
                            {
                                this.GetCurrentField()[x][y] = distance;
                            }
                        }
                        // Horizontal edges never cross a row and are skipped. For the others,
                        // crossX is where the edge meets row y in grid units; a vertical edge
                        // keeps startX.
                        if (Math.Abs(endY - startY) != 0d)
                        {
                            double crossX = startX;
                            if (Math.Abs(endX - startX) > 0d)
                            {
                                double slope = (endY - startY) / (endX - startX);
                                crossX = startX + (y - startY) / slope;
                            }
                            // Ceiling picks the first sample column at or right of the crossing,
                            // which is where the row's running sum must change.
                            int column = (int)Math.Ceiling(crossX);
                            // The half-open Y range counts a vertex shared by two edges only once.
                            // Example: an edge ending at y=5 skips row 5, so the next edge
                            // starting at y=5 is the only one counted there.
                            if ((y >= startY && y < endY) || (y > endY && y <= startY))
                            {
                                // Crossings left of the grid are moved to column 0 so they still
                                // affect the row sum; crossings at or past gridSizeX are dropped.
                                if (column < 0)
                                {
                                    column = 0;
                                }
                                if (column < this.GetGridSizeX())
                                {
                                    // Upward edges subtract one and downward edges add one; the
                                    // prefix sum over a row is then positive between a downward
                                    // edge and the upward edge to its right.
                                    if (y >= startY && y < endY)
                                    {
                                        this.GetCrossings()[column][y]--;
                                    }
                                    else
                                    {
                                        this.GetCrossings()[column][y]++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Example: for the counter-clockwise square (2,2),(8,2),(8,8),(2,8), row 5 gets +1 at
            // column 2 and -1 at column 8. The sum is 1 for x 2..7, so those samples are negated
            // and read as inside.
            for (int row = 0; row < this.GetGridSizeY(); row++)
            {
                int sum = 0;
                for (int x = 0; x < this.GetGridSizeX(); x++)
                {
                    sum += this.GetCrossings()[x][row];
                    if (sum > 0)
                    {
                        this.GetCurrentField()[x][row] = -this.GetCurrentField()[x][row];
                    }
                }
                // When an interior row still ends negative at its last column, the code scans from
                // the right for the first column where the row above or below is negative. It then
                // flips this row's signs from that column to the end.
                if (this.GetCurrentField()[this.GetGridSizeX() - 1][row] < 0f && row > 0 && row < this.GetGridSizeY() - 1)
                {
                    bool found = false;
                    for (int x = this.GetGridSizeX() - 1; !found && x > 0; x--)
                    {
                        if (this.GetCurrentField()[x][row + 1] < 0f || this.GetCurrentField()[x][row - 1] < 0f)
                        {
                            found = true;
                            for (int k = x; k < this.GetGridSizeX(); k++)
                            {
                                this.GetCurrentField()[k][row] = -this.GetCurrentField()[k][row];
                            }
                        }
                    }
                }
            }
            // Adjusts values at ±farDistance so the caps fall close to a layer plane instead of
            // midway between layers. With isoLevel zero, an edge from -farDistance to +farDistance
            // interpolates to its midpoint.
            for (int y = 0; y < this.GetGridSizeY(); y++)
            {
                for (int x = 0; x < this.GetGridSizeX(); x++)
                {
                    float lower = this.GetLowerField()[x][y];
                    float upper = this.GetUpperField()[x][y];
                    float current = this.GetCurrentField()[x][y];
                    // For the first two layers, a sample that is empty below and deep inside above
                    // gets upper = -0.001, so the interpolated point lands almost exactly on the
                    // upper layer. With exactly two layers the second layer also takes this
                    // branch, because this test comes before the last-layer test.
                    if (processed < 2)
                    {
                        if (lower == this.GetFarDistance() && upper == -this.GetFarDistance())
                        {
                            this.GetUpperField()[x][y] = -0.001f;
                        }
                    }
                    else if (processed == this.GetGeometry().GetLayers().Count - 1)
                    {
                        // On the last layer every negative sample becomes 0.001, so the whole top
                        // layer reads as just outside and the final pass closes the solid against
                        // it.
                        if (current == -this.GetFarDistance() && upper == -this.GetFarDistance())
                        {
                            this.GetCurrentField()[x][y] = 0.001f;
                        }
                        if (this.GetCurrentField()[x][y] < 0f)
                        {
                            this.GetCurrentField()[x][y] = 0.001f;
                        }
                    }
                    else
                    {
                        // In middle layers, where a deep-inside run meets an empty layer, the
                        // empty side is set to 0.001; interpolation then puts the crossing almost
                        // on that empty layer's plane.
                        if (lower == -this.GetFarDistance() && upper == this.GetFarDistance() && current == this.GetFarDistance())
                        {
                            this.GetUpperField()[x][y] = 0.001f;
                        }
                        if (lower == this.GetFarDistance() && upper == -this.GetFarDistance() && current == -this.GetFarDistance())
                        {
                            this.GetLowerField()[x][y] = 0.001f;
                        }
                    }
                }
            }
            // The first layer is never polygonized, because both rolling fields are still all
            // +farDistance. Later layers polygonize the lower/upper pair at layerIndex-2, one step
            // below the layer just rasterized.
            if (processed > 0)
            {
                for (int y = 0; y < this.GetGridSizeY() - 1; y++)
                {
                    // Each row starts with a full LoadCell at x=0, and AdvanceCell then steps
                    // right; x stops at gridSizeX-2 and y at gridSizeY-2 because both read the
                    // sample at x+1 and y+1.
                    this.LoadCell(cell, 0, y, layerIndex - 2);
                    this.PolygonizeCell(cell, edgePoints);
                    for (int x = 1; x < this.GetGridSizeX() - 1; x++)
                    {
                        this.AdvanceCell(cell, x, y, layerIndex - 2);
                        this.PolygonizeCell(cell, edgePoints);
                    }
                }
            }
            // Shifts the stack down: upper becomes lower and current becomes upper, then current
            // and the crossings are reset for the next layer.
            RandomUtil.CopyJaggedArray(this.GetUpperField(), this.GetLowerField());
            RandomUtil.CopyJaggedArray(this.GetCurrentField(), this.GetUpperField());
            RandomUtil.FillArray(this.GetCurrentField(), this.GetFarDistance());
            RandomUtil.FillArray(this.GetCrossings(), 0);
            processed++;
            Logger.Write(processed, this.GetGeometry().GetLayers().Count, ResourceStrings.ResourceString313704378(), this.name);
        }
        // After the loop, lower and upper hold the last two layers, so this pass makes the topmost
        // slab at lastLayerIndex-1. With no layers, lastLayerIndex stays -1 and the fields stay
        // uniform.
        for (int y = 0; y < this.GetGridSizeY() - 1; y++)
        {
            this.LoadCell(cell, 0, y, lastLayerIndex - 1);
            this.PolygonizeCell(cell, edgePoints);
            for (int x = 1; x < this.GetGridSizeX() - 1; x++)
            {
                this.AdvanceCell(cell, x, y, lastLayerIndex - 1);
                this.PolygonizeCell(cell, edgePoints);
            }
        }
    }
    /// <summary>
    /// Splits the height-sorted layers into contiguous groups and runs the sequential algorithm on
    /// each group in parallel, each with its own LayerBuffers fields. Neighbouring groups share
    /// boundary slices, and the first and last groups alone apply the bottom and top cap rules.
    /// </summary>
    private void BuildParallel()
    {
        int groupCount = 4;
        double levelSpacing = this.GetLayerHeight();
        double cellSize = this.GetCellSize();
        double originX = this.GetOrigin().X;
        double originY = this.GetOrigin().Y;
        double originZ = this.GetOrigin().Z;
        this.vertexCount = 0;
        this.triangles = new ConcurrentBag<IntVector32>();
        this.vertexIndices = new Dictionary<Point3D, int>();
        List<LayerBuffers> groups = new List<LayerBuffers>();
        // Copying into a SortedDictionary orders the layers by height, so each group covers a
        // contiguous height range.
        SortedDictionary<float, List<Vector2[]>> layers = new SortedDictionary<float, List<Vector2[]>>(this.GetGeometry().GetLayers());
        decimal divisor = groupCount;
        int groupCounter = 0;
        // Example: 50 layers give ceil(50/4) = 13, so the group sizes are 13, 13, 13 and 11.
        int groupSize = Convert.ToInt32(Math.Ceiling(layers.Count / divisor));
        // groupCounter increments once per layer as the query enumerates it, so integer division
        // by groupSize assigns consecutive runs of layers to groups 0, 1, 2 and so on.
        foreach (IGrouping<int, KeyValuePair<float, List<Vector2[]>>> layerGroup in 
            from layer in layers
            group layer by (groupCounter++) / groupSize)
        {
            LayerBuffers buffers = new LayerBuffers(this.GetGridSizeX(), this.GetGridSizeY(), this.GetFarDistance());
            int added = 0;
            foreach (KeyValuePair<float, List<Vector2[]>> layerEntry in layerGroup)
            {
                buffers.GetTimestamps().Add(layerEntry.Key);
                buffers.GetSlices().Add(layerEntry.Value);
                added++;
            }
            groups.Add(buffers);
        }
        // IsSmoothed marks the group that gets the bottom-cap rules and IsDirty the group that
        // gets the top-cap rules; the other groups are marked locked.
        groups.First<LayerBuffers>().SetIsSmoothed(true);
        groups.Last<LayerBuffers>().SetIsDirty(true);
        foreach (LayerBuffers buffers in groups)
        {
            if (!buffers.GetIsDirty() && !buffers.GetIsSmoothed())
            {
                buffers.SetIsLocked(true);
            }
        }
        // Each group except the last gets the next group's first slice as an extra top layer, so
        // the slab across the group boundary is built by the lower group.
        for (int i = 0; i < groups.Count - 1; i++)
        {
            groups[i].GetSlices().Add(groups[i + 1].GetSlices().First<List<Vector2[]>>());
            groups[i].GetTimestamps().Add(groups[i + 1].GetTimestamps().First<float>());
        }
        // Each group except the first gets one slice inserted at its front, taken from the end of
        // the group before it, so its field stack is warmed up before it polygonizes.
        for (int j = 1; j < groups.Count; j++)
        {
            groups[j].GetSlices().Insert(0, groups[j - 1].GetSlices().Last<List<Vector2[]>>());
            groups[j].GetTimestamps().Insert(0, groups[j - 1].GetTimestamps().Last<float>());
        }
        // Each group runs on its own thread with private cell and edge buffers; only
        // vertexIndices, vertexCount, triangles and processedLayers are shared.
        Parallel.ForEach<LayerBuffers>(groups, (LayerBuffers group) => {
            SupportBuffers cell = new SupportBuffers();
            Point3D[] edgePoints = new Point3D[12];
            int processed = 0;
            int lastLayerIndex = -1;
            int sliceIndex = 0;
            foreach (List<Vector2[]> slice in group.GetSlices())
            {
                // Layer index from this group's own key list, with the same rounding as the
                // sequential path.
                int layerIndex = (int)Math.Round(((double)group.GetTimestamps()[sliceIndex] - originZ) / levelSpacing);
                lastLayerIndex = layerIndex;
                // Emits one debug line per slice, naming the layer index.
                string message = string.Concat(StringPool.GetString(313615207), layerIndex.ToString());
                DebugDraw.LogDebugOutput(message);
                foreach (Vector2[] polygon in slice)
                {
                    for (int i = 0; i < polygon.Length; i++)
                    {
                        int next = (i + 1) % polygon.Length;
                        double startX = (polygon[i].X - originX) / cellSize;
                        double endX = (polygon[next].X - originX) / cellSize;
                        double startY = (polygon[i].Y - originY) / cellSize;
                        double endY = (polygon[next].Y - originY) / cellSize;
                        int minX = MathUtil.Clamp((int)Math.Min(startX, endX) - this.GetPadding(), 0, this.GetGridSizeX() - 1);
                        int maxX = MathUtil.Clamp((int)Math.Max(startX, endX) + this.GetPadding() + 1, 0, this.GetGridSizeX() - 1);
                        int minY = MathUtil.Clamp((int)Math.Min(startY, endY) - this.GetPadding(), 0, this.GetGridSizeY() - 1);
                        int maxY = MathUtil.Clamp((int)Math.Max(startY, endY) + this.GetPadding() + 1, 0, this.GetGridSizeY() - 1);
                        Vector2 edge = polygon[next] - polygon[i];
                        float invLengthSq = 1f / Vector2.Dot(edge, edge);
                        float t = 0f;
                        float distance = float.MaxValue;
                        Vector2 point = Vector2.Zero;
                        for (int y = minY; y <= maxY; y++)
                        {
                            point.Y = y * this.GetCellSize() + this.GetOrigin().Y;
                            for (int x = minX; x <= maxX; x++)
                            {
                                point.X = x * this.GetCellSize() + this.GetOrigin().X;
                                t = Vector2.Dot(point - polygon[i], edge) * invLengthSq;
                                if (t < 0f)
                                {
                                    t = 0f;
                                }
                                if (t > 1f)
                                {
                                    t = 1f;
                                }
                                distance = (polygon[i] + (edge * t) - point).Length();
                                // GetGradients plays the role of currentField, GetPixelRows
                                // crossings, GetWeights lowerField and GetBiases upperField.
                                if (distance < group.GetGradients()[x][y])
                                {
                                    group.GetGradients()[x][y] = distance;
                                }
                            }
                        }
                        // Same crossing rule as the sequential path, written with the inverse
                        // slope dx/dy. Example: start (0,0) and end (4,2) give slope 2, so row 1
                        // crosses at x = 2 and column 2 is marked.
                        for (int y = minY; y <= maxY; y++)
                        {
                            if (Math.Abs(endY - startY) != 0d)
                            {
                                double crossX = startX;
                                if (Math.Abs(endX - startX) > 0d)
                                {
                                    double slope = (endX - startX) / (endY - startY);
                                    crossX = startX + (y - startY) * slope;
                                }
                                int column = (int)Math.Ceiling(crossX);
                                if ((y >= startY && y < endY) || (y > endY && y <= startY))
                                {
                                    if (column < 0)
                                    {
                                        column = 0;
                                    }
                                    if (column < this.GetGridSizeX())
                                    {
                                        if (y >= startY && y < endY)
                                        {
                                            group.GetPixelRows()[column][y]--;
                                        }
                                        else
                                        {
                                            group.GetPixelRows()[column][y]++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                for (int row = 0; row < this.GetGridSizeY(); row++)
                {
                    int sum = 0;
                    for (int x = 0; x < this.GetGridSizeX(); x++)
                    {
                        sum = sum + group.GetPixelRows()[x][row];
                        if (sum > 0)
                        {
                            group.GetGradients()[x][row] = -group.GetGradients()[x][row];
                        }
                    }
                    if (group.GetGradients()[this.GetGridSizeX() - 1][row] < 0f && row > 0 && row < this.GetGridSizeY() - 1)
                    {
                        bool found = false;
                        for (int x = this.GetGridSizeX() - 1; !found && x > 0; x--)
                        {
                            if (group.GetGradients()[x][row + 1] < 0f || group.GetGradients()[x][row - 1] < 0f)
                            {
                                found = true;
                                for (int k = x; k < this.GetGridSizeX(); k++)
                                {
                                    group.GetGradients()[k][row] = -group.GetGradients()[k][row];
                                }
                            }
                        }
                    }
                }
                for (int y = 0; y < this.GetGridSizeY(); y++)
                {
                    for (int x = 0; x < this.GetGridSizeX(); x++)
                    {
                        float lower = group.GetWeights()[x][y];
                        float upper = group.GetBiases()[x][y];
                        float current = group.GetGradients()[x][y];
                        // Only the bottom group applies the bottom-cap rule, so interior groups do
                        // not close a cap at their own first slices.
                        if (processed < 2 && group.GetIsSmoothed())
                        {
                            if (lower == this.GetFarDistance() && upper == -this.GetFarDistance())
                            {
                                group.GetBiases()[x][y] = -0.001f;
                            }
                        }
                        else if (processed == group.GetSlices().Count - 1 && group.GetIsDirty())
                        {
                            // Only the top group closes the solid on its final slice, making every
                            // negative sample there 0.001.
                            if (current == -this.GetFarDistance() && upper == -this.GetFarDistance())
                            {
                                group.GetGradients()[x][y] = 0.001f;
                            }
                            if (group.GetGradients()[x][y] < 0f)
                            {
                                group.GetGradients()[x][y] = 0.001f;
                            }
                        }
                        else
                        {
                            if (lower == -this.GetFarDistance() && upper == this.GetFarDistance() && current == this.GetFarDistance())
                            {
                                group.GetBiases()[x][y] = 0.001f;
                            }
                            if (lower == this.GetFarDistance() && upper == -this.GetFarDistance() && current == -this.GetFarDistance())
                            {
                                group.GetWeights()[x][y] = 0.001f;
                            }
                        }
                    }
                }
                // The bottom group polygonizes from its second slice, as in the sequential path.
                // The other groups wait until three slices are processed, so their fields are
                // filled by the shared front slices before output begins.
                if ((processed > 0 && group.GetIsSmoothed()) || processed > 2)
                {
                    for (int y = 0; y < this.GetGridSizeY() - 1; y++)
                    {
                        this.LoadCell(cell, 0, y, layerIndex - 2, group.GetWeights(), group.GetBiases());
                        this.PolygonizeCell(cell, edgePoints);
                        for (int x = 1; x < this.GetGridSizeX() - 1; x++)
                        {
                            this.AdvanceCell(cell, x, y, layerIndex - 2, group.GetWeights(), group.GetBiases());
                            this.PolygonizeCell(cell, edgePoints);
                        }
                    }
                    // Progress is counted across all groups, so the log shows the overall total
                    // and not one group's count.
                    Logger.Write(Interlocked.Increment(ref this.processedLayers), this.GetGeometry().GetLayers().Count, ResourceStrings.ResourceString313704378(), this.name);
                }
                RandomUtil.CopyJaggedArray(group.GetBiases(), group.GetWeights());
                RandomUtil.CopyJaggedArray(group.GetGradients(), group.GetBiases());
                RandomUtil.FillArray(group.GetGradients(), this.GetFarDistance());
                RandomUtil.FillArray(group.GetPixelRows(), 0);
                processed++;
                sliceIndex++;
            }
            // Closes each group with its last slab, pairing its final two slices.
            for (int y = 0; y < this.GetGridSizeY() - 1; y++)
            {
                this.LoadCell(cell, 0, y, lastLayerIndex - 1, group.GetWeights(), group.GetBiases());
                this.PolygonizeCell(cell, edgePoints);
                for (int x = 1; x < this.GetGridSizeX() - 1; x++)
                {
                    this.AdvanceCell(cell, x, y, lastLayerIndex - 1, group.GetWeights(), group.GetBiases());
                    this.PolygonizeCell(cell, edgePoints);
                }
            }
        });
    }
    /// <summary>
    /// Copies the merged vertices and collected triangles into a ConnectedMesh, then recomputes
    /// normals, crease edges and bounds. vertexIndices is created by the build methods, so Build
    /// must run first.
    /// </summary>
    public ConnectedMesh CreateMesh()
    {
        ConnectedMesh mesh = new ConnectedMesh(PrintSession.NextObjectColor());
        // The array length is the number of distinct points, and each point is stored at the index
        // GetVertexIndex gave it, so triangle indices refer to these slots.
        mesh.SetVertices(new Vector32[this.vertexIndices.Count]);
        foreach (KeyValuePair<Point3D, int> vertex in this.vertexIndices)
        {
            mesh.GetVertices()[vertex.Value].X = (float)vertex.Key.X;
            mesh.GetVertices()[vertex.Value].Y = (float)vertex.Key.Y;
            mesh.GetVertices()[vertex.Value].Z = (float)vertex.Key.Z;
        }
        mesh.SetTriangles(new Triangle[this.triangles.Count]);
        mesh.ResetTriangleIndices();
        int index = 0;
        // Triangles come out in the bag's enumeration order, which a ConcurrentBag does not fix;
        // only each triangle's own vertex order is kept.
        foreach (IntVector32 triangle in this.triangles)
        {
            mesh.GetTriangles()[index].Vertices[0] = triangle.X;
            mesh.GetTriangles()[index].Vertices[1] = triangle.Y;
            mesh.GetTriangles()[index].Vertices[2] = triangle.Z;
            index++;
        }
        mesh.RecomputeNormals();
        mesh.BuildCreaseEdges(60, 35, true);
        mesh.RecomputeBounds();
        return mesh;
    }

    /// <summary>
    /// Fills a cell's eight corners at grid column x, row y and layer slab layer..layer+1. Every
    /// lower corner takes lower[x][y] and every upper corner upper[x][y]; AdvanceCell brings in
    /// samples from the next columns.
    /// </summary>
    private void LoadCell(SupportBuffers cell, int x, int y, int layer)
    {
        double x0 = this.GetOrigin().X + this.GetCellSize() * x;
        double y0 = this.GetOrigin().Y + this.GetCellSize() * y;
        double z0 = this.GetOrigin().Z + this.GetLayerHeight() * layer;
        double x1 = this.GetOrigin().X + this.GetCellSize() * (x + 1);
        double y1 = this.GetOrigin().Y + this.GetCellSize() * (y + 1);
        double z1 = this.GetOrigin().Z + this.GetLayerHeight() * (layer + 1);
        // Corner order is 0..3 on the y0 face and 4..7 on the y1 face, with 0, 1, 4 and 5 at z0.
        // PolygonizeCell indexes these slots through MarchingCubesMesher.EdgeCorners, so this
        // order must match that table.
        cell.slots[0].X = x0;
        cell.slots[0].Y = y0;
        cell.slots[0].Z = z0;
        cell.slots[1].X = x1;
        cell.slots[1].Y = y0;
        cell.slots[1].Z = z0;
        cell.slots[2].X = x1;
        cell.slots[2].Y = y0;
        cell.slots[2].Z = z1;
        cell.slots[3].X = x0;
        cell.slots[3].Y = y0;
        cell.slots[3].Z = z1;
        cell.slots[4].X = x0;
        cell.slots[4].Y = y1;
        cell.slots[4].Z = z0;
        cell.slots[5].X = x1;
        cell.slots[5].Y = y1;
        cell.slots[5].Z = z0;
        cell.slots[6].X = x1;
        cell.slots[6].Y = y1;
        cell.slots[6].Z = z1;
        cell.slots[7].X = x0;
        cell.slots[7].Y = y1;
        cell.slots[7].Z = z1;
        // Lower-layer values go to the z0 corners and upper-layer values to the z1 corners,
        // matching the positions set above.
        cell.weights[0] = this.GetLowerField()[x][y];
        cell.weights[1] = this.GetLowerField()[x][y];
        cell.weights[2] = this.GetUpperField()[x][y];
        cell.weights[3] = this.GetUpperField()[x][y];
        cell.weights[4] = this.GetLowerField()[x][y];
        cell.weights[5] = this.GetLowerField()[x][y];
        cell.weights[6] = this.GetUpperField()[x][y];
        cell.weights[7] = this.GetUpperField()[x][y];
    }
    /// <summary>
    /// Same as the overload above, but reads from the given fields so parallel groups can pass
    /// their own buffers.
    /// </summary>
    private void LoadCell(SupportBuffers cell, int x, int y, int layer, float[][] lower, float[][] upper)
    {
        double x0 = this.GetOrigin().X + this.GetCellSize() * x;
        double y0 = this.GetOrigin().Y + this.GetCellSize() * y;
        double z0 = this.GetOrigin().Z + this.GetLayerHeight() * layer;
        double x1 = this.GetOrigin().X + this.GetCellSize() * (x + 1);
        double y1 = this.GetOrigin().Y + this.GetCellSize() * (y + 1);
        double z1 = this.GetOrigin().Z + this.GetLayerHeight() * (layer + 1);
        cell.slots[0].X = x0;
        cell.slots[0].Y = y0;
        cell.slots[0].Z = z0;
        cell.slots[1].X = x1;
        cell.slots[1].Y = y0;
        cell.slots[1].Z = z0;
        cell.slots[2].X = x1;
        cell.slots[2].Y = y0;
        cell.slots[2].Z = z1;
        cell.slots[3].X = x0;
        cell.slots[3].Y = y0;
        cell.slots[3].Z = z1;
        cell.slots[4].X = x0;
        cell.slots[4].Y = y1;
        cell.slots[4].Z = z0;
        cell.slots[5].X = x1;
        cell.slots[5].Y = y1;
        cell.slots[5].Z = z0;
        cell.slots[6].X = x1;
        cell.slots[6].Y = y1;
        cell.slots[6].Z = z1;
        cell.slots[7].X = x0;
        cell.slots[7].Y = y1;
        cell.slots[7].Z = z1;
        cell.weights[0] = lower[x][y];
        cell.weights[1] = lower[x][y];
        cell.weights[2] = upper[x][y];
        cell.weights[3] = upper[x][y];
        cell.weights[4] = lower[x][y];
        cell.weights[5] = lower[x][y];
        cell.weights[6] = upper[x][y];
        cell.weights[7] = upper[x][y];
    }
    /// <summary>
    /// Moves the cell one column right without recomputing everything: the old +x face becomes the
    /// -x face, and only the four +x samples are read. Y and Z positions carry over because a row
    /// keeps its y and layer.
    /// </summary>
    private void AdvanceCell(SupportBuffers cell, int x, int y, int layer)
    {
        double previousX = cell.slots[1].X;
        double nextX = this.GetOrigin().X + this.GetCellSize() * (x + 1);
        cell.slots[0].X = previousX;
        cell.slots[1].X = nextX;
        cell.slots[2].X = nextX;
        cell.slots[3].X = previousX;
        cell.slots[4].X = previousX;
        cell.slots[5].X = nextX;
        cell.slots[6].X = nextX;
        cell.slots[7].X = previousX;
        // Copy the +x weights onto the -x corners before overwriting them; reversing this order
        // would lose the previous column's values.
        cell.weights[0] = cell.weights[1];
        cell.weights[3] = cell.weights[2];
        cell.weights[4] = cell.weights[5];
        cell.weights[7] = cell.weights[6];
        cell.weights[1] = this.GetLowerField()[x + 1][y];
        cell.weights[2] = this.GetUpperField()[x + 1][y];
        cell.weights[5] = this.GetLowerField()[x + 1][y + 1];
        cell.weights[6] = this.GetUpperField()[x + 1][y + 1];
    }
    /// <summary>
    /// Parallel-path form of AdvanceCell, reading the group's own lower and upper fields.
    /// </summary>
    private void AdvanceCell(SupportBuffers cell, int x, int y, int layer, float[][] lower, float[][] upper)
    {
        double previousX = cell.slots[1].X;
        double nextX = this.GetOrigin().X + this.GetCellSize() * (x + 1);
        cell.slots[0].X = previousX;
        cell.slots[1].X = nextX;
        cell.slots[2].X = nextX;
        cell.slots[3].X = previousX;
        cell.slots[4].X = previousX;
        cell.slots[5].X = nextX;
        cell.slots[6].X = nextX;
        cell.slots[7].X = previousX;
        cell.weights[0] = cell.weights[1];
        cell.weights[3] = cell.weights[2];
        cell.weights[4] = cell.weights[5];
        cell.weights[7] = cell.weights[6];
        cell.weights[1] = lower[x + 1][y];
        cell.weights[2] = upper[x + 1][y];
        cell.weights[5] = lower[x + 1][y + 1];
        cell.weights[6] = upper[x + 1][y + 1];
    }
    /// <summary>
    /// Marching-cubes step for one cell: builds the corner mask, interpolates the crossed edges and
    /// adds the table's triangles through the shared vertex map. Returns whether any triangle was
    /// added.
    /// </summary>
    private bool PolygonizeCell(SupportBuffers cell, Point3D[] edgePoints)
    {
        int cubeIndex = 0;
        int bit = 1;
        // Bit i is set when corner i is below isoLevel. Example: only the z0 corners 0, 1, 4 and 5
        // inside gives 1+2+16+32 = 51.
        for (int i = 0; i < 8; i++)
        {
            if (cell.weights[i] < this.isoLevel)
            {
                cubeIndex = cubeIndex | bit;
            }
            bit = bit << 1;
        }
        // A zero edge mask means no edge of this cell crosses the surface, so nothing is
        // interpolated or added.
        if (MarchingCubesMesher.CubeEdgeFlags[cubeIndex] == 0)
        {
            return false;
        }
        bit = 1;
        // edgePoints is reused from cell to cell; only the edges flagged for this mask are
        // refreshed here.
        for (int j = 0; j <= 11; j++)
        {
            if ((MarchingCubesMesher.CubeEdgeFlags[cubeIndex] & bit) != 0)
            {
                int corner0 = MarchingCubesMesher.EdgeCorners[j, 0];
                int corner1 = MarchingCubesMesher.EdgeCorners[j, 1];
                this.InterpolateEdge(ref cell.slots[corner0], ref cell.slots[corner1], cell.weights[corner0], cell.weights[corner1], ref edgePoints[j]);
            }
            bit = bit << 1;
        }
        int added = 0;
        // Reads the triangle list three edge indices at a time until the -1 terminator.
        for (int k = 0; MarchingCubesMesher.TriangleTable[cubeIndex, k] != -1; k = k + 3)
        {
            int edge0 = MarchingCubesMesher.TriangleTable[cubeIndex, k];
            int index0 = this.GetVertexIndex(edgePoints[edge0]);
            int edge1 = MarchingCubesMesher.TriangleTable[cubeIndex, k + 1];
            int index1 = this.GetVertexIndex(edgePoints[edge1]);
            int edge2 = MarchingCubesMesher.TriangleTable[cubeIndex, k + 2];
            int index2 = this.GetVertexIndex(edgePoints[edge2]);
            // Triangles whose corners merged into the same vertex are dropped, so no zero-area
            // triangle with repeated indices reaches the mesh.
            if (index0 != index1 && index0 != index2 && index1 != index2)
            {
                Vector32 point0 = new Vector32((float)edgePoints[edge0].X, (float)edgePoints[edge0].Y, (float)edgePoints[edge0].Z);
                Vector32 point1 = new Vector32((float)edgePoints[edge1].X, (float)edgePoints[edge1].Y, (float)edgePoints[edge1].Z);
                Vector32 point2 = new Vector32((float)edgePoints[edge2].X, (float)edgePoints[edge2].Y, (float)edgePoints[edge2].Z);
                // After rounding to float, a triangle is dropped only when all three points
                // coincide.
                if (!(point0 == point2) || !(point0 == point1) || !(point2 == point1))
                {
                    this.triangles.Add(new IntVector32(index0, index1, index2));
                    added++;
                }
            }
        }
        return added > 0;
    }
    /// <summary>
    /// Finds where the surface crosses the edge between two corners by linear interpolation of
    /// their values at isoLevel, with special cases for near-equal values and for a corner that
    /// lies on the surface.
    /// </summary>
    private void InterpolateEdge(ref Point3D first, ref Point3D second, double firstValue, double secondValue, ref Point3D result)
    {
        // Values within 1e-5 of each other would make the division below unstable, so the midpoint
        // is used instead.
        if (Math.Abs(firstValue - secondValue) < 1E-05)
        {
            result = (first + second) * 0.5;
            return;
        }
        // A corner already at isoLevel gets a point almost on that corner, nudged a millionth of
        // the edge toward the other corner.
        if (Math.Abs(this.isoLevel - firstValue) < 1E-05)
        {
            result = 0.999999 * first + 1.0000000000287557E-06 * second;
            return;
        }
        if (Math.Abs(this.isoLevel - secondValue) < 1E-05)
        {
            result = 0.999999 * second + 1.0000000000287557E-06 * first;
            return;
        }
        Point3D low = first;
        Point3D high = second;
        double lowValue = firstValue;
        double highValue = secondValue;
        // Ordering the ends by value gives the same result whichever of the two cells sharing an
        // edge computes it, so GetVertexIndex can merge the two points exactly.
        if (secondValue < firstValue)
        {
            low = second;
            high = first;
            highValue = firstValue;
            lowValue = secondValue;
        }
        // Example: values -0.5 and 1.5 with isoLevel 0 give factor 0.25, a quarter of the way from
        // the lower-valued corner.
        double factor = (this.isoLevel - lowValue) / (highValue - lowValue);
        result.X = low.X + (factor * (high.X - low.X));
        result.Y = low.Y + (factor * (high.Y - low.Y));
        result.Z = low.Z + (factor * (high.Z - low.Z));
    }

    /// <summary>
    /// Returns the existing index for a point equal to one already seen, or assigns the next index;
    /// this merging is what joins neighbouring cells into one connected surface.
    /// </summary>
    private int GetVertexIndex(Point3D point)
    {
        bool lockTaken = false;
        // The lock is taken only on the parallel path, where several groups call this at once; the
        // sequential path skips it.
        if (this.useParallel)
        {
            this.spinLock.Enter(ref lockTaken);
        }
        int index = 0;
        // vertexCount increases by one for each new point, so indices run 0..Count-1 without gaps,
        // which CreateMesh relies on to size its vertex array.
        if (!this.vertexIndices.TryGetValue(point, out index))
        {
            this.vertexIndices[point] = this.vertexCount;
            this.vertexCount++;
            index = this.vertexCount - 1;
        }
        if (this.useParallel)
        {
            if (lockTaken)
            {
                this.spinLock.Exit();
            }
        }
        return index;
    }
}

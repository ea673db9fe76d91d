/*
 * Builds an octree over triangles in flat arrays: indices is a permutation of triangle numbers,
 * and each BoundsNode owns a contiguous range of it from Start for Count entries. Build computes a
 * box per triangle, makes a padded root from the given corners, and splits nodes depth-first with
 * SplitNode. SplitNode reorders the node's range and appends its children to nodes. Triangles
 * crossing a split plane stay in the parent, so inner nodes can hold triangles too. Draw emits a
 * wireframe box for every node; the static stopwatches time the phases and are shared by all
 * instances.
 */
using System.Collections.Generic;
using SkiaSharp;

internal sealed partial class SpatialTreeBuilder
{
    /// <summary>
    /// Starts as the identity 0..maxnodes-1 and is permuted in place by Build; each node refers to
    /// a range of it, so maxnodes must be at least the triangle count.
    /// </summary>
    public int[] indices;
    /// <summary>
    /// Fixed capacity of 163840 regardless of maxnodes; it is never reallocated, so refs into it
    /// stay valid while children are appended.
    /// </summary>
    public BoundsNode[] nodes;

    private int _currentNodeCount;

    private int _maxnodes;

    public SpatialTreeBuilder(int maxnodes)
    {
        indices = new int[maxnodes];
        for (int i = 0; i < maxnodes; i++)
        {
            indices[i] = i;
        }

        nodes = new BoundsNode[163840];

        _currentNodeCount = 0;
        _maxnodes = maxnodes;
    }

    /// <summary>
    /// Shared by all instances: a node is split only if some side of its box exceeds this.
    /// </summary>
    public static float Epsilon = 1.0f;

    public static System.Diagnostics.Stopwatch BuildTimer = new System.Diagnostics.Stopwatch();
    public static System.Diagnostics.Stopwatch PartitionTimer = new System.Diagnostics.Stopwatch();
    public static System.Diagnostics.Stopwatch SplitTimer = new System.Diagnostics.Stopwatch();
    public static System.Diagnostics.Stopwatch ClassifyTimer = new System.Diagnostics.Stopwatch();
    public static System.Diagnostics.Stopwatch DrawTimer = new System.Diagnostics.Stopwatch();

    public int GetNodeCount() => _currentNodeCount;

    /// <summary>
    /// Each triangle's box is the component-wise min and max of its three vertices, stored at the
    /// triangle's own index; for example, vertices (0,0,0), (2,1,0) and (1,3,1) give min (0,0,0)
    /// and max (2,3,1).
    /// </summary>
    private void ComputeTriangleBounds(Triangle[] tris, Vector32[] vertices, Vector32[] mins, Vector32[] maxs)
    {
        int count = tris.Length;
        for (int i = 0; i < count; i++)
        {
            Triangle tri = tris[i];
            int i1 = tri.Vertices.First;
            int i2 = tri.Vertices.Second;
            int i3 = tri.Vertices.Third;

            ref Vector32 v1 = ref vertices[i1];
            ref Vector32 v2 = ref vertices[i2];
            ref Vector32 v3 = ref vertices[i3];
            Vector32.Max(ref v1, ref v2, out maxs[i]);
            Vector32.Max(ref v3, ref maxs[i], out maxs[i]);
            Vector32.Min(ref v1, ref v2, out mins[i]);
            Vector32.Min(ref v3, ref mins[i], out mins[i]);
        }
    }

    public void Build(Triangle[] tris, Vector32[] vertices, Vector32 leveledstart, Vector32 leveledendpoint)
    {
        Vector32[] mins = new Vector32[tris.Length];
        Vector32[] maxs = new Vector32[tris.Length];
        ComputeTriangleBounds(tris, vertices, mins, maxs);

        BoundsNode root = default(BoundsNode);
        // The root is the given corners widened by 0.11 below and 0.15 above on every axis, and it
        // owns all triangles.
        root.Min = leveledstart - new Vector32(0.11f);
        root.Max = leveledendpoint + new Vector32(0.15f);
        root.Start = 0;
        root.Count = tris.Length;
        root.Parent = -1;
        nodes[_currentNodeCount] = root;
        _currentNodeCount++;

        Stack<(int, int)> stack = new Stack<(int, int)>();
        stack.Push((0, 0));
        Vector32 center = Vector32.Zero;
        Vector32 size = Vector32.Zero;
        // Sized like indices; SplitNode writes each reordered range into the same positions before
        // copying it back.
        int[] scratch = new int[_maxnodes];

        while (stack.Count > 0)
        {
            (int nodeIndex, int depth) = stack.Pop();
            ref BoundsNode node = ref nodes[nodeIndex];
            center = 0.5f * (node.Min + node.Max);
            // Nodes with fewer than 20 triangles stay leaves, as do nodes no larger than Epsilon
            // on all three axes.
            if (node.Count >= 20)
            {
                size = node.Max - node.Min;
                if (!(size.X <= Epsilon) || !(size.Y <= Epsilon) || !(size.Z <= Epsilon))
                {
                    // Children are appended at consecutive slots from here in octant order, so
                    // each set bit of ChildMask maps to the next index.
                    int childIndex = _currentNodeCount;
                    BuildTimer.Start();
                    SplitNode(scratch, ref node, ref center, ref mins, ref maxs);
                    BuildTimer.Stop();
                    for (int octant = 0; octant < 8; octant++)
                    {
                        if ((node.ChildMask & 1 << octant) != 0)
                        {
                            stack.Push((childIndex, depth + 1));
                            childIndex++;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Splits a node at center into up to eight octant children. Triangles whose box straddles a
    /// split plane stay with the node, at the front of its range; the others are regrouped by
    /// octant behind them (through scratch) and each non-empty octant becomes a child appended
    /// at the current node count, its bit set in ChildMask.
    /// </summary>
    private unsafe void SplitNode(int[] scratch, ref BoundsNode node, ref Vector32 center, ref Vector32[] mins, ref Vector32[] maxs)
    {
        SplitTimer.Start();
        int start = node.Start;
        int end = node.Start + node.Count;
        int[] counts = new int[9];
        ClassifyTimer.Start();
        for (int i = start; i < end; i++)
        {
            int tri = indices[i];
            counts[CollisionClassifier(ref mins[tri], ref maxs[tri], ref center)]++;
        }
        ClassifyTimer.Stop();

        // Class 0 (straddling) first, then octants 1..8 in order.
        int[] offsets = new int[9];
        // Each class starts where the previous one ends; for example, start 10 with counts 3, 0, 5
        // gives offsets 10, 13, 13, 18.
        offsets[0] = start;
        for (int c = 1; c < 9; c++)
        {
            offsets[c] = offsets[c - 1] + counts[c - 1];
        }

        PartitionTimer.Start();
        // fill advances as triangles are placed while offsets keeps each class's start for the
        // children; within a class triangles keep their old order.
        int[] fill = (int[])offsets.Clone();
        for (int i = start; i < end; i++)
        {
            int tri = indices[i];
            scratch[fill[CollisionClassifier(ref mins[tri], ref maxs[tri], ref center)]++] = tri;
        }
        // Only this node's range is copied back, leaving other nodes' ranges as they were.
        System.Array.Copy(scratch, start, indices, start, end - start);
        PartitionTimer.Stop();

        int parentIndex;
        // The node's index is found by pointer difference, which is right only when node is a ref
        // into nodes.
        fixed (BoundsNode* first = &nodes[0], self = &node)
        {
            parentIndex = (int)(self - first);
        }

        // The parent keeps just the straddling triangles at the front of its range.
        node.Count = counts[0];
        node.ChildMask = 0;
        for (int octant = 0; octant < 8; octant++)
        {
            int count = counts[octant + 1];
            if (count == 0)
            {
                continue;
            }
            BoundsNode child = default(BoundsNode);
            // Bit n set means the upper half on that axis, as in CollisionClassifier.
            child.Min = new Vector32((octant & 1) != 0 ? center.X : node.Min.X, (octant & 2) != 0 ? center.Y : node.Min.Y, (octant & 4) != 0 ? center.Z : node.Min.Z);
            child.Max = new Vector32((octant & 1) != 0 ? node.Max.X : center.X, (octant & 2) != 0 ? node.Max.Y : center.Y, (octant & 4) != 0 ? node.Max.Z : center.Z);
            child.Start = offsets[octant + 1];
            child.Count = count;
            child.Parent = parentIndex;
            nodes[_currentNodeCount] = child;
            _currentNodeCount++;
            node.ChildMask |= (byte)(1 << octant);
        }
        SplitTimer.Stop();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private int CollisionClassifier(ref Vector32 min, ref Vector32 max, ref Vector32 p)
    {
        // Sets a bit per axis when the value lies above the center; the box fits one octant only
        // when min and max give the same bits. For example, with center (0,0,0), min (1,-2,3) and
        // max (2,-1,4) both give 5, so the result is 6. A min exactly on the center gives bit 0,
        // so a box touching the plane from above straddles.
        int state = (min.X > p.X ? 1 : 0) | (min.Y > p.Y ? 2 : 0) | (min.Z > p.Z ? 4 : 0);

        int state2 = (max.X > p.X ? 1 : 0) | (max.Y > p.Y ? 2 : 0) | (max.Z > p.Z ? 4 : 0);

        if (state != state2)
        {
            return 0;
        }

        return state + 1;
    }

    public void Draw(SKColor color)
    {
        CountUsedIndices();

        Vector32 deflection = new Vector32(0.1f, 0.1f, 0.1f);
        // Reserves twelve lines per node, the edge count of a cube; every box is shifted by 0.1 on
        // each axis.
        System.Collections.Generic.List<DimensionLine> lines = new System.Collections.Generic.List<DimensionLine>(_currentNodeCount * 12);
        for (int i = 0; i < _currentNodeCount; i++)
        {
            DebugDraw.AddCubeWireframe(nodes[i].Min + deflection, nodes[i].Max + deflection, color, lines);
        }

        DebugDraw.AddPrimitives(lines);
    }

    private void CountUsedIndices()
    {
        int total = 0;
        for (int i = 0; i < _currentNodeCount; i++)
        {
            BoundsNode node = nodes[i];
            total += node.Count;
        }

        bool[] used = new bool[_maxnodes];
        for (int i = 0; i < indices.Length; i++)
        {
            int index = indices[i];
            if (!used[index])
            {
                used[index] = true;
            }
        }

        int usedCount = 0;
        foreach (bool flag in used)
        {
            if (flag)
            {
                usedCount++;
            }
        }
    }
}

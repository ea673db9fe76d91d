/*
 * Finds triangle groups in the model's first mesh that match a reference group and, for each
 * match, the Z rotation that best maps the reference onto it. Per-triangle weights are summed per
 * group, and candidates are chosen either by area tolerance or by a forced index. The reference is
 * rasterized once into a 10-cell grid. A parallel loop rasterizes each candidate at every angle
 * from GetAngles and keeps the angle with the smallest summed cell difference. Progress goes
 * through the writer, and results or a cancellation go through Style.
 */
using MiteZa.objects;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

internal sealed class OrientationSearch : StyledControl, IReportSession, IDisposable
{
    private StlModel model;
    private int referenceIndex;
    private int[] groupIndices;
    private Vector32[] vertices;
    private float tolerancePercent = 1f;
    private int forcedIndex = -1;
    private int groupCount = -1;
    private SearchMode mode = SearchMode.Normal;

    public OrientationSearch(ProgressCallback progress, CompletionCallback completion, SearchMode searchMode, StlModel aModel, Vector32[] aVertices, float tolerance, int reference, int[] triangleGroups, int count, int forced = -1) : base(completion, progress)
    {
        model = aModel;
        tolerancePercent = tolerance;
        referenceIndex = reference;
        forcedIndex = forced;
        groupCount = count;
        groupIndices = triangleGroups;
        vertices = aVertices;
        mode = searchMode;
    }

    protected override void ExecuteCore()
    {
        GetWriter().Invoke(ResourceStrings.ResourceString112(), 0, 10, string.Empty);
        FoldableMesh mesh = model.GetChildren().First();
        Vector32[] displayVertices = mesh.GetDisplayVertices();
        Vector32[] sourceVertices = vertices;
        float[] areas = new float[mesh.CountTriangles()];
        for (int i = 0; i < mesh.CountTriangles(); i++)
        {
            // Each triangle's weight is later summed per group as that group's scale, which drives
            // the area tolerance test.
            areas[i] = mesh.GetTriangles()[i].ComputeWeight(sourceVertices, displayVertices[i]);
        }

        // Cancellation is polled between phases; a busy state reports true with no results.
        if (IsBusy())
        {
            Style.Invoke(true, null, null);
            return;
        }

        GridAccumulator[] groups = new GridAccumulator[groupCount];
        for (int i = 0; i < groups.Length; i++)
        {
            groups[i] = new GridAccumulator(i);
        }

        GridAccumulator reference = groups[referenceIndex];
        for (int i = 0; i < groupIndices.Length; i++)
        {
            int group = groupIndices[i];
            groups[group].count++;
            groups[group].scale += areas[i];
        }

        int selectedCount = 0;
        for (int i = 0; i < groups.Length; i++)
        {
            // The reference is always selected so its bounds get computed, but it keeps hasValue
            // false and never receives a transform of its own.
            if (i == referenceIndex)
            {
                groups[i].hasValue = false;
                groups[i].isDirty = true;
                selectedCount++;
            }
            else if (forcedIndex != -1)
            {
                // With a forced index, only that group joins the reference; every other group's
                // flags stay as constructed.
                if (i == forcedIndex)
                {
                    groups[i].isDirty = true;
                    groups[i].hasValue = true;
                    groups[i].hasNormals = true;
                    selectedCount++;
                }
            }
            else
            {
                groups[i].hasValue = false;
                float area = groups[i].scale;
                float referenceArea = groups[referenceIndex].scale;
                // Relative area difference in percent: with a reference area of 100 and a
                // tolerance of 1, a group of area 100.5 gives 0.5 and is selected, while 102 gives
                // 2 and is not.
                if (MathUtil.Abs((area - referenceArea) / referenceArea) * 100f < tolerancePercent)
                {
                    groups[i].isDirty = true;
                    groups[i].hasValue = true;
                    selectedCount++;
                }
                else
                {
                    groups[i].isDirty = false;
                }
            }
        }

        // Bounds are gathered only for selected groups, from the three source vertices of each of
        // their triangles.
        for (int i = 0; i < groupIndices.Length; i++)
        {
            int group = groupIndices[i];
            if (groups[group].isDirty)
            {
                for (int k = 0; k < 3; k++)
                {
                    Vector32 vertex = sourceVertices[mesh.GetTriangles()[i].Vertices[k]];
                    groups[group].minPoint = Vector32.ComponentMin(groups[group].minPoint, vertex);
                    groups[group].maxPoint = Vector32.ComponentMax(groups[group].maxPoint, vertex);
                }
            }
        }

        for (int i = 0; i < groups.Length; i++)
        {
            if (groups[i].isDirty)
            {
                groups[i].bounds = new BoundingBox3(groups[i].minPoint, groups[i].maxPoint);
            }
        }

        if (IsBusy())
        {
            Style.Invoke(true, null, null);
            return;
        }

        // A span of 2 split into 10 cells gives a cell size of 0.2, so cellScale is 5 cells per
        // unit.
        int gridSize = 10;
        float cellSize = 2f / gridSize;
        float cellScale = 1f / cellSize;
        reference.Accumulate(gridSize, groupIndices, displayVertices, areas, cellScale);
        ConcurrentBag<GridAccumulator> results = new ConcurrentBag<GridAccumulator>();
        results.Add(reference);
        List<float> angles = GetAngles();
        int processed = 0;

        // Workers share groups, the reference grid and the results bag; each iteration writes only
        // its own group.
        ParallelHelper.ParallelFor(true, 0, groupCount, (index, loopState) =>
        {
            if (IsBusy())
            {
                loopState.Break();
                return;
            }

            // Unselected groups and the reference are skipped, so processed stops one short of
            // selectedCount, which also counts the reference.
            if (!groups[index].isDirty || index == referenceIndex)
            {
                return;
            }

            Interlocked.Add(ref processed, 1);
            GetWriter().Invoke(string.Concat(ResourceStrings.ResourceString112(), StringPool.GetString(313760837), processed.ToString(), StringPool.GetString(313761022), selectedCount.ToString()), processed, selectedCount, string.Empty);
            GridAccumulator group = groups[index];
            // Each iteration owns its rotation buffer and reuses it for every angle, so workers
            // never write a shared array.
            Vector32[] rotated = new Vector32[displayVertices.Length];
            foreach (float angle in angles)
            {
                Matrix42 turn = Matrix42.CreateRotationZ(angle * MathUtil.DegToRad);
                for (int t = 0; t < displayVertices.Length; t++)
                {
                    rotated[t] = Vector32.Transform(displayVertices[t], turn);
                }

                group.Accumulate(gridSize, groupIndices, rotated, areas, cellScale);
                // Sum of absolute differences over all 10×10×10 cells between this rotation's grid
                // and the reference grid.
                float difference = 0f;
                for (int x = 0; x < gridSize; x++)
                {
                    for (int y = 0; y < gridSize; y++)
                    {
                        for (int z = 0; z < gridSize; z++)
                        {
                            difference += Math.Abs(group.cellWeights[x, y, z] - reference.cellWeights[x, y, z]);
                        }
                    }
                }

                // The comparison is strict, so on a tie the earlier angle wins, and the 45-degree
                // angles at the front of the list beat finer ones with an equal score.
                if (difference < group.minDistance)
                {
                    group.minDistance = difference;
                    group.weight = angle;
                }
            }

            // Maps the reference box onto the candidate: move the reference center to the origin,
            // rotate by the negated best angle, then move to the candidate's center.
            Matrix42 toOrigin = Matrix42.CreateTranslation(-reference.bounds.Center());
            Matrix42 rotation = Matrix42.CreateRotationZ(-group.weight * MathUtil.DegToRad);
            Matrix42 fromOrigin = Matrix42.CreateTranslation(group.bounds.Center());
            Matrix42 transform = toOrigin * rotation * fromOrigin;
            for (int c = 0; c < 8; c++)
            {
                group.corners[c] = Vector32.Transform(reference.bounds.Corners()[c], transform);
            }

            group.mode = transform;
            group.hasValue = true;
            results.Add(group);
        });

        // The bag holds the reference, with hasValue false, plus each finished candidate, in no
        // guaranteed order.
        running = false;
        Style.Invoke(stopped, results.ToList(), null);
    }

    /// <summary>
    /// Coarse gives the 8 multiples of 45. Normal adds the remaining multiples of 10, for 40
    /// angles. Any other mode goes down to every multiple of 5, for 72.
    /// </summary>
    private List<float> GetAngles()
    {
        if (mode == SearchMode.Coarse)
        {
            return new List<float>() { 0f, 90f, 180f, 270f, 45f, 135f, 225f, 315f };
        }

        if (mode == SearchMode.Normal)
        {
            return new List<float>() { 0f, 90f, 180f, 270f, 45f, 135f, 225f, 315f, 10f, 20f, 30f, 40f, 50f, 60f, 70f, 80f, 100f, 110f, 120f, 130f, 140f, 150f, 160f, 170f, 190f, 200f, 210f, 220f, 230f, 240f, 250f, 260f, 280f, 290f, 300f, 310f, 320f, 330f, 340f, 350f };
        }

        List<float> angles = new List<float>() { 0f, 90f, 180f, 270f, 45f, 135f, 225f, 315f, 10f, 20f, 30f, 40f, 50f, 60f, 70f, 80f, 100f, 110f, 120f, 130f, 140f, 150f, 160f, 170f, 190f, 200f, 210f, 220f, 230f, 240f, 250f, 260f, 280f, 290f, 300f, 310f, 320f, 330f, 340f, 350f };
        // Only multiples of 5 absent from the list are appended, so none of the 40 existing angles
        // repeats and 32 are added.
        for (float angle = 0f; angle < 360f; angle += 5f)
        {
            CoreExtensions.AddIfMissing(angles, angle);
        }

        return angles;
    }
}

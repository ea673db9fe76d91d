/*
 * Sums, into a size-cubed grid of cells, the values of points whose id equals this accumulator's
 * index. ids, points and values are parallel arrays read at the same position n. Each coordinate
 * is shifted by 1 and scaled by factor to find its cell.
 */
using System;

internal sealed class GridAccumulator
{
    public int index;
    public float scale;
    public int count;
    public float weight;
    public BoundingBox3 bounds;
    public bool isDirty;
    public bool hasValue;
    public bool hasNormals;
    public float[,,] cellWeights;
    public Matrix42 mode = Matrix42.Identity;
    public float minDistance = float.MaxValue;
    public Vector32 minPoint = new Vector32(float.MaxValue);
    public Vector32 maxPoint = new Vector32(-float.MaxValue);
    public Vector32[] corners = new Vector32[8];
    public float angle = -1f;
    public int edgeIndex = -1;

    public GridAccumulator(int index)
    {
        this.index = index;
    }

    public void Accumulate(int size, int[] ids, Vector32[] points, float[] values, float factor)
    {
        // The grid is allocated on the first call; later calls zero the existing array instead, so
        // weights from one call never carry into the next.
        if (cellWeights == null)
        {
            cellWeights = new float[size, size, size];
        }
        else
        {
            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    for (int k = 0; k < size; k++)
                    {
                        cellWeights[i, j, k] = 0f;
                    }
                }
            }
        }

        for (int n = 0; n < ids.Length; n++)
        {
            if (ids[n] == index)
            {
                Vector32 point = points[n];

                // Points with any NaN coordinate are skipped and add nothing.
                if (!float.IsNaN(point.Z) && !float.IsNaN(point.VectorX) && !float.IsNaN(point.VectorY))
                {
                    // Example: size 10 and factor 5 put X 0.3 at (1.3 × 5) = 6.5, so cell 6; X 1.0
                    // gives 10, which the Min caps at cell 9.
                    int cellX = Math.Min((int)((point.VectorX + 1f) * factor), size - 1);
                    int cellY = Math.Min((int)((point.VectorY + 1f) * factor), size - 1);
                    int cellZ = Math.Min((int)((point.Z + 1f) * factor), size - 1);
                    cellWeights[cellX, cellY, cellZ] += values[n];
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;

/// <summary>
/// Collection of polygons with their combined bounds
/// </summary>
internal sealed class MeshBatch
{
    /// <summary>
    /// Unique Id of the batch
    /// </summary>
    public Guid Id = Guid.NewGuid();

    /// <summary>
    /// List of polygons in the batch
    /// </summary>
    private List<Polygon> items = new List<Polygon>();

    /// <summary>
    /// Lower bounds of all polygons
    /// </summary>
    public Vector2d minBounds = new Vector2d(double.MaxValue);
    /// <summary>
    /// Bounds start inverted (min at MaxValue, max at MinValue) so the first AddItem sets them to
    /// that polygon's bounds; with no items they stay inverted.
    /// </summary>
    public Vector2d maxBounds = new Vector2d(double.MinValue);

    /// <summary>
    /// Returns the live list, so adding to it directly skips the bounds update done by AddItem.
    /// </summary>
    public List<Polygon> GetItems()
    {
        return items;
    }

    /// <summary>
    /// Bounds are widened before the polygon is stored; they only ever grow, and removing items
    /// never shrinks them.
    /// </summary>
    public void AddItem(Polygon polygon)
    {
        minBounds = Vector2d.ComponentMin(minBounds, polygon.MinBounds);
        maxBounds = Vector2d.ComponentMax(maxBounds, polygon.MaxBounds);
        items.Add(polygon);
    }

    public void AddItems(List<Polygon> val)
    {
        foreach (Polygon f in val)
        {
            AddItem(f);
        }
    }

    /// <summary>
    /// Total amount of vertices of all polygons
    /// </summary>
    /// <returns></returns>
    public int CountNodes()
    {
        // Sums vertices per polygon, so vertices shared between polygons are counted once for
        // each; an empty batch gives 0.
        int count = 0;
        foreach (Polygon polygon in items)
        {
            count += polygon.Vertices.Count;
        }

        return count;
    }
}

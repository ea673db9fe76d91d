/*
 * Estimates layer size as total part vertices times 16: three 4-vertex parts give 192. Dispose
 * does nothing.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class LayerMemoryEstimator : Layer
{
    public LayerMemoryEstimator(int layerNr, float zMm, float tMm, string name = null) : base(layerNr, zMm, tMm, name)
    {
    }

    public override void Dispose()
    {
    }

    public override long GetEstimatedSize()
    {
        List<Polygon> parts = this.GetParts();
        return parts.Sum(p => p.Vertices.Count) * 8 * 2;
    }
}

/*
 * Layer subtype whose only behaviour is a size estimate summed from its parts' vertex counts;
 * Dispose releases nothing.
 */
using System.Linq;

internal sealed class GeometryMetrics : Layer
{
    public GeometryMetrics(int layerNr, float zMm, float tMm, string name = null) : base(layerNr, zMm, tMm, name)
    {
    }

    public override void Dispose()
    {
    }

    public override long GetEstimatedSize()
    {
        // 16 bytes per vertex; e.g. 1,000 vertices across parts estimate 16,000.
        return GetParts().Sum(part => part.Vertices.Count) * 8 * 2;
    }
}

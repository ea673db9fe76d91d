/*
 * A layer that frees nothing on Dispose and estimates its size as 16 bytes per vertex over all
 * parts, so 10 vertices give 160.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class LengthCalculator : Layer {
    public LengthCalculator(int layerNr, float zMm, float tMm, string name = null) : base(layerNr, zMm, tMm, name)
    {
    }

    public override void Dispose()
    {
    }

    public override long GetEstimatedSize()
    {
        List<Polygon> parts = GetParts();
        return parts.Sum(p => p.Vertices.Count) * 8 * 2;
    }
}

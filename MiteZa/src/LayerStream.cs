/*
 * A Layer whose Dispose does nothing and whose size estimate is 16 bytes per vertex over all
 * parts. For example, 10 vertices give 160.
 */
using System.Linq;

internal sealed class LayerStream : Layer
{
    public LayerStream(int layerNr, float zMm, float tMm, string name = null) : base(layerNr, zMm, tMm, name)
    {
    }

    public override void Dispose()
    {
    }

    public override long GetEstimatedSize()
    {
        return (from sp in GetParts()
                select sp.Vertices.Count).Sum() * 8 * 2;
    }
}

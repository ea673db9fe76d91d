using System.Collections.Generic;

/// <summary>
/// Line sets for one layer: outline, fill and support lines, contours and segments.
/// </summary>
internal sealed class LayerSet
{
    public List<PolygonNode> remainingOutlineLines;
    public List<PolygonNode> fillLines;
    public List<PolygonNode> supportLines;
    public List<PolygonNode> Contours;
    public List<PointPair3> Segments;
}

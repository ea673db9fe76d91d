/// <summary>
/// Holds one hit against a polygon: its distance, position and polygon. The near and far points are
/// the reference polygon's MinCorner and MaxCorner, each shifted by the offset from the reference's
/// first work vertex to the position.
/// </summary>
internal sealed class LayerIntersection
{
    public double Distance;

    public LongPoint Position;

    public LongPoint NearIntersection;

    public LongPoint FarIntersection;

    public Polygon2 Polygon;

    public LayerIntersection(Polygon2 reference, Polygon2 polygon, LongPoint position, double distance)
    {
        this.Distance = distance;
        this.Position = position;
        this.Polygon = polygon;
        LongPoint offset = position - reference.WorkVertices[0];
        LongPoint.SumTo(ref reference.MinCorner, ref offset, out this.NearIntersection);
        LongPoint.SumTo(ref reference.MaxCorner, ref offset, out this.FarIntersection);
    }
}

/// <summary>
/// Holds five Vector32 points, stored by the constructor in argument order.
/// </summary>
internal sealed class PointGroup {
    public Vector32
        PointA, PointB,
        PointC, PointD,
        PointE;
    public PointGroup(
        Vector32 a, Vector32 d, Vector32 o, Vector32 t, Vector32 w)
    {
        this.PointA = a;
        this.PointB = d;
        this.PointC = o;
        this.PointD = t;
        this.PointE = w;
    }
}

/// <summary>
/// Holds a picked index, edge and point, plus t from evaluating that edge at the point.
/// </summary>
internal struct PickResult
{
    public int index;
    public Quadric edge;
    public Point3D point;
    public double t;
    public PickResult(int num, ref Quadric edge, ref Point3D point)
    {
        this.index = num;
        this.edge = edge;
        this.t = edge.Evaluate(ref point);
        this.point = point;
    }
}

/// <summary>
/// A mutable value type holding double X, Y and Z coordinates.
/// </summary>
internal struct Position3D
{
    public double X;
    public double Y;
    public double Z;

    public Position3D(double x, double y, double z)
    {
        X = x;
        Y = y;
        Z = z;
    }
}

/// <summary>
/// Three floats; the constructor takes x, y, z, though Y is declared first.
/// </summary>
public struct Point3D2
{
    public float Y;

    public float X;

    public float Z;

    public Point3D2(float x, float y, float z)
    {
        this.Y = y;
        this.X = x;
        this.Z = z;
    }
}

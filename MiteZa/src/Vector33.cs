/// <summary>
/// A mutable three-component float vector with component-wise addition and subtraction. IsZero
/// tests exact equality with 0, so tiny nonzero components still count as nonzero, and Zero is the
/// origin.
/// </summary>
internal struct Vector33
{
    public Vector33(float x, float y, float z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    public static Vector33 operator +(Vector33 left, Vector33 right)
    {
        return new Vector33(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
    }

    public static Vector33 operator -(Vector33 left, Vector33 right)
    {
        return new Vector33(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
    }

    public readonly bool IsZero()
    {
        return this.X == 0f && this.Y == 0f && this.Z == 0f;
    }

    public float X;

    public float Y;

    public float Z;

    public static readonly Vector33 Zero = new(0f, 0f, 0f);
}

/// <summary>
/// Three floats with a flag. Predicates classify the sign pattern: all zero, or exactly one zero
/// component with the other two sharing a sign or having opposite signs.
/// </summary>
internal struct SignTriple
{
    public float X;
    public float Y;
    public float Z;
    public bool IsFlagged;

    public bool IsZero()
    {
        return Y == 0f && X == 0f && Z == 0f;
    }

    /// <summary>
    /// False when two or more components are zero, because each case needs the other two strictly
    /// positive or strictly negative.
    /// </summary>
    public bool IsUniformSign()
    {
        if (X == 0f && Y > 0f && Z > 0f)
            return true;
        if (X == 0f && Y < 0f && Z < 0f)
            return true;
        if (Y == 0f && X > 0f && Z > 0f)
            return true;
        if (Y == 0f && X < 0f && Z < 0f)
            return true;
        if (Z == 0f && X > 0f && Y > 0f)
            return true;
        if (Z == 0f && X < 0f && Y < 0f)
            return true;
        return false;
    }

    /// <summary>
    /// Example: X = 0, Y = 2, Z = -1 returns true.
    /// </summary>
    public bool HasOppositeSignPair()
    {
        if (X == 0f && Y > 0f && Z < 0f)
            return true;
        if (X == 0f && Y < 0f && Z > 0f)
            return true;
        if (Y == 0f && X > 0f && Z < 0f)
            return true;
        if (Y == 0f && X < 0f && Z > 0f)
            return true;
        if (Z == 0f && X > 0f && Y < 0f)
            return true;
        if (Z == 0f && X < 0f && Y > 0f)
            return true;
        return false;
    }
}

/// <summary>
/// Mutable pair of two ints that the constructor fills through its setters. Because it is a struct,
/// each assignment copies both values.
/// </summary>
internal struct IntPair
{
    private int first;
    private int second;

    public IntPair(int first, int second)
    {
        SetFirst(first);
        SetSecond(second);
    }

    public readonly int GetFirst()
    {
        return first;
    }

    public void SetFirst(int value)
    {
        first = value;
    }

    public readonly int GetSecond()
    {
        return second;
    }

    public void SetSecond(int value)
    {
        second = value;
    }
}

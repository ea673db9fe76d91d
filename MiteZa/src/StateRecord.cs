/// <summary>
/// Mutable value grouping a set flag, two ints and two native-sized integers.
/// </summary>
public struct
    StateRecord
{
    public bool IsSet;
    public int Rank;
    public int Stride;
    public nint Start;
    public nint End;
}

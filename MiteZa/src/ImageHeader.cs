/// <summary>
/// Groups an enabled flag, a width and a height, and two native-sized integer values.
/// </summary>
public struct ImageHeader
{
    public bool IsEnabled;
    public int Width;
    public int Height;
    public nint Handle;
    public nint Pointer;
}

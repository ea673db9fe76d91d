/// <summary>
/// Holds a closed flag, a start X/Y point and a pointer-sized offset and length.
/// </summary>
public struct RasterBounds
{
    public bool IsClosed;

    public int StartX;

    public int StartY;

    public System.IntPtr Offset;

    public System.IntPtr Length;
}

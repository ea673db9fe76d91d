/*
 * Holds a rectangle as four 64-bit edges. The constructor stores them without reordering or
 * checking them.
 */
using SkiaSharp;

internal struct LongRect
{
    public long Left;
    public long Top;
    public long Right;
    public long Bottom;

    public LongRect(long left, long top, long right, long bottom)
    {
        Left = left;
        Top = top;
        Right = right;
        Bottom = bottom;
    }
    
}

using System;
using SkiaSharp;

/// <summary>
/// Line between two points with optional dimension arrows.
/// </summary>
public struct DimensionLine
{
    /// <summary>
    /// Start and end point of the line.
    /// </summary>
    public Vector32 Start, End;

    /// <summary>
    /// Color of the line.
    /// </summary>
    public SKColor Color;

    /// <summary>
    /// Thickness multiplicator.
    /// </summary>
    public float Thickness;

    /// <summary>
    /// Show the dimension arrows.
    /// </summary>
    public bool ShowDimension;

    /// <summary>
    /// Offset of the line.
    /// </summary>
    public float Offset;

    /// <summary>
    /// Color of the text.
    /// </summary>
    public SKColor TextColor;

    /// <summary>
    /// Arrow points and arrow direction.
    /// </summary>
    public Vector32 ArrowLeft, ArrowRight, ArrowDirection;

    /// <summary>
    /// text and textAtStart are accepted but not stored.
    /// </summary>
    public DimensionLine(Vector32 start, Vector32 end, SKColor color, string text = null, float thickness = 1f, bool showDimension = false, bool textAtStart = false)
    {
        Start = start;
        End = end;
        Color = color;
        Thickness = thickness;
        ShowDimension = showDimension;
        Offset = 0;
        TextColor = SKColors.Black;
        if (showDimension)
        {
            // dir points from end toward start, so the arrow base sits one clip margin inside the
            // line from End.
            var dist = start - end;
            var dir = dist.Normalized();
            // The perpendicular comes from crossing a random point with the direction. The arrow
            // sideways axis can therefore differ between calls, and it is degenerate if the point
            // is parallel to dir.
            var distvec = Vector32.Cross(RandomUtil.RandomPoint(), dir);
            var distvecn = distvec.Normalized();
            // The arrow half-width is 0.4 of the clip margin; for example, a margin of 10 gives
            // barbs 4 to each side.
            ArrowLeft = end + PrintSession.ClipMargin * dir + 0.4f * PrintSession.ClipMargin * distvecn;
            ArrowRight = end + PrintSession.ClipMargin * dir - 0.4f * PrintSession.ClipMargin * distvecn;
            // The arrow normal is the cross product of the barb span and the tip direction, used
            // to orient the arrow face.
            ArrowDirection = Vector32.Cross(ArrowRight - ArrowLeft, end - ArrowLeft);
        }
        else
        {
            ArrowLeft = Vector32.Zero;
            ArrowRight = Vector32.Zero;
            ArrowDirection = Vector32.Zero;
            ShowDimension = false;
        }
    }

    public DimensionLine(Vector32 start, Vector32 end) : this(start, end, SKColors.Blue)
    {
    }

    /// <summary>
    /// Same as the Vector32 constructor, after converting the 2D points.
    /// </summary>
    public DimensionLine(Vector2 start, Vector2 end, SKColor color, string text = null, float thickness = 1f, bool showDimension = false, bool textAtStart = false)
    {
        Start = new Vector32(start);
        End = new Vector32(end);
        Color = color;
        Thickness = thickness;
        ShowDimension = showDimension;
        Offset = 0;
        TextColor = SKColors.Black;
        if (showDimension)
        {
            var dist = Start - End;
            var dir = dist.Normalized();
            // The perpendicular axis is chosen at random, as in the other constructor.
            var distvec = Vector32.Cross(RandomUtil.RandomPoint(), dir);
            var distvecn = distvec.Normalized();
            ArrowLeft = End + PrintSession.ClipMargin * dir + 0.4f * PrintSession.ClipMargin * distvecn;
            ArrowRight = End + PrintSession.ClipMargin * dir - 0.4f * PrintSession.ClipMargin * distvecn;
            ArrowDirection = Vector32.Cross(ArrowRight - ArrowLeft, End - ArrowLeft);
        }
        else
        {
            ArrowLeft = Vector32.Zero;
            ArrowRight = Vector32.Zero;
            ArrowDirection = Vector32.Zero;
            ShowDimension = false;
        }
    }

    /// <summary>
    /// Projection on segment.
    /// </summary>
    /// <param name="p"></param>
    /// <returns></returns>
    public Vector32 ClosestPointOn(Vector32 p)
    {
        var u = End - Start;
        // A zero-length segment divides by zero here, so t becomes NaN or infinite.
        var t = Vector32.Dot(p - Start, u) / Vector32.Dot(u, u);
        // Clamping t to [0,1] keeps the result on the segment. For example, t = 1.5 returns End.
        t = Math.Max(t, 0f);
        t = Math.Min(t, 1f);
        return Start + u * t;
    }

    /// <summary>
    /// Checks whether the projection lies on the segment.
    /// </summary>
    /// <param name="p"></param>
    /// <returns></returns>
    public bool Contains(Vector32 p)
    {
        var u = End - Start;
        // Unlike ClosestPointOn, t is not clamped; points that project outside the segment return
        // false.
        var t = Vector32.Dot(p - Start, u) / Vector32.Dot(u, u);
        return t >= 0.0f && t <= 1.0f;
    }

    /// <summary>
    /// Offsets the line.
    /// </summary>
    /// <param name="offset"></param>
    public void Translate(Vector32 offset)
    {
        // As a struct, this changes only the variable it is called on, not copies stored
        // elsewhere.
        Start += offset;
        End += offset;
        if (ShowDimension)
        {
            ArrowLeft += offset;
            ArrowRight += offset;
        }
    }
}

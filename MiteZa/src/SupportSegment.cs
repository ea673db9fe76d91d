/*
 * Holds a 2D segment with a color, an index, a length cached at construction and a label anchor
 * near End; GetLength recomputes the length from the endpoints instead.
 */
using System;

internal struct SupportSegment {
    public Vector2d Start;
    public Vector2d End;
    public Vector2d LabelPosition;
    private SkiaSharp.SKColor _color;
    private double _length;
    public int Index;

    public SupportSegment(Vector2d a, Vector2d d, SkiaSharp.SKColor o, int t)
    {
        Start = a;
        End = d;
        _color = o;
        _length = (d - a).Length();
        Index = t;
        Vector2d direction = (a - d).Normalized();
        // Both clamp bounds are the same 0.05, so offset is 0.05 for any length.
        double offset = Math.Min(0.05000000074505806, Math.Max(0.05000000074505806, 0.10000000149011612 * _length));
        // The label sits 0.05 from End back toward Start and 0.025 to the side along (direction.Y,
        // -direction.X).
        LabelPosition = d + offset * direction + 0.5 * offset * new Vector2d(direction.Y, -direction.X);
    }

    public double GetLength()
    {
        return (End - Start).Length();
    }

    public Vector2d GetMidpoint()
    {
        return (Start + End) / 2d;
    }

    public SupportSegment Translate(Vector2d a)
    {
        return new SupportSegment(Start + a, End + a, _color, Index);
    }

    public float GetHitDistance(ValueRange a)
    {
        return -1f;
    }

    public Vector2d GetDirection()
    {
        return End - Start;
    }

    public bool IsSameLine(SupportSegment a)
    {
        // Endpoints are compared in order, so a reversed copy does not count as the same line.
        if (!MathUtil.AreEqual(a.Start, Start))
        {
            return false;
        }

        return MathUtil.AreEqual(a.End, End);
    }
}

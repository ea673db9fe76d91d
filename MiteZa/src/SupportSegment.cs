using System;

/// <summary>
/// 2D measured segment with its length cached at construction and a label anchor placed past the
/// end point.
/// </summary>
internal struct SupportSegment {
    public dje_z3XQDA62TJ2ZEXVR5B64FSUY5JWAQ_ejd Start;
    public dje_z3XQDA62TJ2ZEXVR5B64FSUY5JWAQ_ejd End;
    public dje_z3XQDA62TJ2ZEXVR5B64FSUY5JWAQ_ejd LabelPosition;
    private SkiaSharp.SKColor _color;
    private double _length;
    public int Index;

    public SupportSegment(dje_z3XQDA62TJ2ZEXVR5B64FSUY5JWAQ_ejd a, dje_z3XQDA62TJ2ZEXVR5B64FSUY5JWAQ_ejd d, SkiaSharp.SKColor o, int t)
    {
        Start = a;
        End = d;
        _color = o;
        _length = (d - a).aupa();
        Index = t;
        dje_z3XQDA62TJ2ZEXVR5B64FSUY5JWAQ_ejd direction = (a - d).aupe();
        // Min and Max use the same bound, so the offset is always 0.05 whatever the length.
        double offset = Math.Min(0.05000000074505806, Math.Max(0.05000000074505806, 0.10000000149011612 * _length));
        // The label sits 0.05 beyond End along the segment direction and 0.025 to one side, using
        // the perpendicular (y, -x).
        LabelPosition = d + offset * direction + 0.5 * offset * new dje_z3XQDA62TJ2ZEXVR5B64FSUY5JWAQ_ejd(direction.Y, -direction.X);
    }

    /// <summary>
    /// Recomputed from the endpoints, not from the cached length.
    /// </summary>
    public double GetLength()
    {
        return (End - Start).aupa();
    }

    public dje_z3XQDA62TJ2ZEXVR5B64FSUY5JWAQ_ejd GetMidpoint()
    {
        return (Start + End) / 2d;
    }

    public SupportSegment Translate(dje_z3XQDA62TJ2ZEXVR5B64FSUY5JWAQ_ejd a)
    {
        return new SupportSegment(Start + a, End + a, _color, Index);
    }

    /// <summary>
    /// Always reports -1, regardless of the range passed.
    /// </summary>
    public float GetHitDistance(ValueRange a)
    {
        return -1f;
    }

    public dje_z3XQDA62TJ2ZEXVR5B64FSUY5JWAQ_ejd GetDirection()
    {
        return End - Start;
    }

    /// <summary>
    /// Direction matters: a segment with swapped endpoints is not the same line.
    /// </summary>
    public bool IsSameLine(SupportSegment a)
    {
        if (!MathUtil.AreEqual(a.Start, Start))
        {
            return false;
        }

        return MathUtil.AreEqual(a.End, End);
    }
}

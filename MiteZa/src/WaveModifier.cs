/*
 * Evaluates a gyroid field whose period along each axis is octavelevel. The raw value is divided
 * by its gradient length and offset by half the given radius. GetMin and GetMax take their bounds
 * from the wrapped surface, and Evaluate never reads that surface.
 */
using System;

/// <summary>
/// Gyroid lattice distance:
/// (sin(os * x) * cos(os * y) + sin(os * y) * cos(os * z) + sin(os * z) * cos(os * x)) / |gradient| / os - th;
/// </summary>
internal sealed class WaveModifier : ImplicitSurface
{
    #region Members
    private ImplicitSurface subtracted;
    private float octavelevel = 6;
    private float th = 0.7f;
    #endregion
    #region Constructor
    public WaveModifier(ImplicitSurface subtracted, float octavelevel, float sph_r)
    {
        this.subtracted = subtracted;
        this.octavelevel = octavelevel;
        // The offset is half of sph_r; e.g. sph_r 1.4 gives th 0.7, the same as the field default.
        this.th = 0.5f * sph_r;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override Vector32 GetMin()
    {
        return subtracted.GetMin();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override Vector32 GetMax()
    {
        return subtracted.GetMax();
    }

    public override float Evaluate(ref Vector32 v)
    {
        float sinusx, sinusy, sinusz;
        const float pii = 6.2831855f; // 3.1415927f * 2.0f; pi*2
        // os maps one period onto octavelevel units; octavelevel 6 gives os of about 1.047, so the
        // pattern repeats every 6 units.
        float os = pii / octavelevel; // pi*2 / octv
        var u = v * os; // v * (pi*2/osctave)
        sinusx = (float)Math.Sin(u.X);
        sinusy = (float)Math.Sin(u.Y);
        sinusz = (float)Math.Sin(u.Z);

        float cosux = (float)Math.Cos(u.X);
        float cosuy = (float)Math.Cos(u.Y);
        float cosuz = (float)Math.Cos(u.Z);

        float fsin = sinusx * cosuy + sinusy * cosuz + sinusz * cosux;
        // This is the gradient with respect to u; the true gradient in v is os times it, which is
        // why the value is divided by both Length() and os. Where this gradient is zero, the
        // division gives an infinite or NaN result.
        Vector32 dfsin = new Vector32((cosux * cosuy) - (sinusz * sinusx), (-sinusx * sinusy) + (cosuy * cosuz), (-sinusy * sinusz) + (cosuz * cosux));
        float sphr = fsin / dfsin.Length() / os - th;
        return sphr;
    }
    #endregion
}

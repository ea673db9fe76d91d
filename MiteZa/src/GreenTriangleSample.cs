internal sealed class GreenTriangleSample : GlyphRenderer
{
    protected override void Initialize()
    {
        // This triangle points upward, with its apex at (.5, .1) in unit coordinates.
        SkiaSharp.SKPoint[] ps = [new(.5f, .1f), new(.9f, .9f), new(.1f, .9f)];
        // The fill is always green; it does not read the theme or app settings.
        DrawPolygon(ps, SkiaSharp.SKColors.Green, false, "1337", 1);
    }
}
internal interface IPickable
{
    int GetId();
    uint GetFlags();
    void SetFlags(uint value);
    uint GetMask();
    void SetMask(uint value);
    void Reset();
    bool HasFlag(uint flag);
}

// net48 has no default interface methods, so the default SetPick is an extension method.
internal static class PickableExtensions
{
    public static void SetPick(this IPickable pickable)
    {
        DragLimits.WriteSeedState(pickable);
    }
}

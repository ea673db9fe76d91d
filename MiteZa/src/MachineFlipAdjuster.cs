/*
 * Mirrors the polygons of a layer along X, Y or both, following the machine's flip flags. Each
 * flipped axis is scaled by -1 and the work is timed; with neither flag set, layers pass through
 * untouched.
 */
using System.Collections.Generic;
using System.Diagnostics;
using MiteZa.fsettings;

internal sealed class MachineFlipAdjuster : BaseStep
{
    private double scaleX;
    private double scaleY;
    private bool isFlipped;

    public MachineFlipAdjuster(Machine machine)
        : base(string.Concat(ResourceStrings.LocalizedString016(), StringPool.GetString(313761022), ResourceStrings.LocalizedString017()))
    {
        // A factor of -1 mirrors an axis and 1 leaves it alone, so FlipX alone gives scale (-1,
        // 1).
        scaleX = machine.FlipX ? -1 : 1;
        scaleY = machine.FlipY ? -1 : 1;
        if (machine.FlipX || machine.FlipY)
        {
            isFlipped = true;
        }
    }

    public override void ApplyFlip(Layer layer)
    {
        List<Polygon> parts = layer.GetParts();
        if (!isFlipped)
        {
            return;
        }
        Stopwatch stopwatch = StartTimer();
        foreach (Polygon part in parts)
        {
            part.Scale(scaleX, scaleY);
        }
        StopTimer(stopwatch);
    }
}

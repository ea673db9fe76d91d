/*
 * Recolors a byte buffer in place, using a progress value derived from a time or region index.
 * When progress lies inside the configured window, every nonzero byte gets one gray level that
 * falls from 255 toward 127 across the window; outside the window, every nonzero byte becomes 255.
 * Zero bytes are never changed. Both entry points run the same logic between StartTimer and
 * StopTimer.
 */
using SkiaSharp;

internal sealed class ThresholdColorizer : ByteWriterBase
{
    private float startProgress;
    private float endProgress;

    private float durationMs;

    /// <summary>
    /// The two offsets become the start and end of the progress window, and the duration scales the
    /// index into progress.
    /// </summary>
    public ThresholdColorizer(float aOffsetX, float aOffsetY, float aDurationMs) : base(ResourceStrings.LocalizedString075(), true)
    {
        durationMs = aDurationMs;

        startProgress = aOffsetX;
        endProgress = aOffsetY;
        PrintSession.SetIsSessionActive(false);
    }

    public override void WriteBytes(byte[] data, int time)
    {
        int i;
        var sw = StartTimer();

        // Progress equals the duration in seconds times (time - 0.5); with durationMs 2000 and
        // time 1 this gives -1 + 2 = 1.
        float progress = -durationMs / 1000f * 0.5f + time * (durationMs / 1000f);

        if (progress >= startProgress && progress <= endProgress)
        {
            var colFrac = (progress - startProgress) / (endProgress - startProgress);
            // At the window start colFrac is 0, giving 255; at the window end it is 1, giving 255
            // - 128 = 127 before ClampToRange.
            var col = (byte)RandomUtil.ClampToRange(255 - (int)(128 * colFrac), 255, 0);
            for (i = 0; i < data.Length; i++)
            {
                if (data[i] != 0)
                {
                    data[i] = col;
                }
            }
        }
        else
        {
            for (i = 0; i < data.Length; i++)
            {
                if (data[i] != 0)
                {
                    data[i] = 255;
                }
            }
        }

        StopTimer(sw);
    }

    public override void WriteBytesRange(byte[] data, int time, int region)
    {
        int i;
        var sw = StartTimer();

        // Same formula as WriteBytes, but driven by region.
        float progress = -durationMs / 1000f * 0.5f + region * (durationMs / 1000f);

        if (progress >= startProgress && progress <= endProgress)
        {
            var colFrac = (progress - startProgress) / (endProgress - startProgress);
            var col = (byte)RandomUtil.ClampToRange(255 - (int)(128 * colFrac), 255, 0);
            for (i = 0; i < data.Length; i++)
            {
                if (data[i] != 0)
                {
                    data[i] = col;
                }
            }
        }
        else
        {
            for (i = 0; i < data.Length; i++)
            {
                if (data[i] != 0)
                {
                    data[i] = 255;
                }
            }
        }
        StopTimer(sw);
    }
}

/*
 * Layer handler that keeps the base placeholder expansion and creates PNG encoders from the
 * renderer's slice size, pixel density and slice format.
 */
using SkiaSharp;

internal sealed class ZipFormatAdapter : PngImageHandler
{
    public ZipFormatAdapter(int layerNr, float zMm, float tMm, string name = null) : base(layerNr, zMm, tMm, name)
    {
    }

    public override string ExpandPlaceholders(string template, PrintJob job)
    {
        return base.ExpandPlaceholders(template, job);
    }

    protected override ByteSink CreateLayerSlice(SliceRendererBase renderer, SlotPool pool)
    {
        // The renderer must be a ReportPage, or this cast throws.
        ReportPage page = (ReportPage)renderer;
        return new PngEncoder(renderer.GetSliceSize(), renderer.GetPixelDensity(), page.GetSliceFormat(), false);
    }
}

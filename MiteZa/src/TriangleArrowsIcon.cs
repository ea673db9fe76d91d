/*
 * Builds a glyph from four triangles in unit coordinates, from 0 to 1 on each axis, all drawn with
 * the same theme shadow colour and the same remaining arguments.
 */
using SkiaSharp;

/// <summary>
/// Four triangles whose tips meet at the centre, one from each edge.
/// </summary>
internal sealed class PanelGridLayer : GlyphRenderer {
	protected override void Initialize() {
		// Top edge: the base spans x 0.25 to 0.75, the middle half of the edge, and the tip sits
		// at (0.5, 0.5).
		DrawPolygon(new SKPoint[] { new SKPoint(0.25f, 0.0f), new SKPoint(0.75f, 0.0f), new SKPoint(0.5f, 0.5f) }, UiTheme.GetShadowColor(), false, StringPool.GetString(313769862), 1.0f);
		DrawPolygon(new SKPoint[] { new SKPoint(0.25f, 1.0f), new SKPoint(0.75f, 1.0f), new SKPoint(0.5f, 0.5f) }, UiTheme.GetShadowColor(), false, StringPool.GetString(313769862), 1.0f);
		// Left edge: the same shape turned 90 degrees, with its base spanning y 0.25 to 0.75.
		DrawPolygon(new SKPoint[] { new SKPoint(0.0f, 0.25f), new SKPoint(0.0f, 0.75f), new SKPoint(0.5f, 0.5f) }, UiTheme.GetShadowColor(), false, StringPool.GetString(313769862), 1.0f);
		DrawPolygon(new SKPoint[] { new SKPoint(1.0f, 0.25f), new SKPoint(1.0f, 0.75f), new SKPoint(0.5f, 0.5f) }, UiTheme.GetShadowColor(), false, StringPool.GetString(313769862), 1.0f);
	}
}

/*
 * Three glyph renderers each paint a small icon in their Initialize override, placing dots, an
 * arc, lines and triangles at coordinates between 0 and 1, with colors taken from UiTheme and the
 * base class.
 */
using SkiaSharp;

internal sealed class DrainageHole : GlyphRenderer {
	protected override void Initialize() {
		DrawDot(new SKPoint(0.5f, 0.5f), 0.9f, UiTheme.GetFillColor(), false);
		DrawArcStroke(ForegroundColor(), 0.05f, 0.05f, 0.9f, 0.9f, 110f, 320f, OutlineWidth);
		DrawLine(0.5f, 0.6f, 0.5f, 1f, SkiaSharp.SKColors.Transparent, 3f);
	}
}

internal sealed class ConnectSupportsAction : GlyphRenderer {
	protected override void Initialize() {
		DrawDot(new SKPoint(0.2f, 0.3f), 0.35f, UiTheme.GetFillColor(), true);
		DrawDot(new SKPoint(0.2f, 0.7f), 0.35f, UiTheme.GetSecondaryShadeColor(), true);
		DrawDot(new SKPoint(0.8f, 0.7f), 0.35f, UiTheme.GetFillColor(), true);
		DrawDot(new SKPoint(0.8f, 0.5f), 0.35f, UiTheme.GetFillColor(), true);
		// The larger triangle is drawn first in the background color, so the smaller foreground
		// triangle drawn next sits inside a border of that color.
		DrawPolygon(new SKPoint[] { new SKPoint(0.25f, 0.25f), new SKPoint(0.25f, 0.75f), new SKPoint(0.75f, 0.5f) }, BackgroundColor(), false, StringPool.GetString(313769862), 1f);
		DrawPolygon(new SKPoint[] { new SKPoint(0.35f, 0.35f), new SKPoint(0.35f, 0.66f), new SKPoint(0.65f, 0.5f) }, ForegroundColor(), false, StringPool.GetString(313769862), 1f);
	}
}

internal sealed class SunIconDrawing : GlyphRenderer {
	protected override void Initialize() {
		DrawDot(new SKPoint(0.5f, 0.5f), 0.9f, UiTheme.GetFillColor(), false);
		DrawArcStroke(ForegroundColor(), 0.05f, 0.05f, 0.9f, 0.9f, 110f, 320f, OutlineWidth);
		// The two 5-wide background lines form a cross that the 3-wide green lines below repaint,
		// leaving a thin background edge around the green plus sign.
		DrawLine(0.75f, 0f, 0.75f, 0.5f, BackgroundColor(), 5f);
		DrawLine(0.5f, 0.25f, 1f, 0.25f, BackgroundColor(), 5f);
		DrawLine(0.75f, 0f, 0.75f, 0.5f, SkiaSharp.SKColors.ForestGreen, 3f);
		DrawLine(0.5f, 0.25f, 1f, 0.25f, SkiaSharp.SKColors.ForestGreen, 3f);
	}
}

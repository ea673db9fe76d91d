/*
 * Draws a ring crossed by lines: green with both strokes by default, dark red with only the
 * horizontal stroke when IsAlternate is true.
 */
using SkiaSharp;

internal sealed class CrossMarkPainter : GlyphRenderer {

	public bool IsAlternate;
	public CrossMarkPainter(int size) : base(size, StringPool.GetString(313721192)) {
		IsAlternate = false;
	}
	protected override void Initialize() {
		var color = SKColors.DarkRed;
		if (!IsAlternate) {
			color = SKColors.Green;
		}
		DrawRing(new SKPoint(0.5f, 0.5f), 0.9f, color, 1);
		if (!IsAlternate) {
			DrawLine(0.5f, 0.25f, 0.5f, 0.75f, color, 1f);
		}
		DrawLine(0.25f, 0.5f, 0.75f, 0.5f, color, 1f);
	}
}

/// <summary>
/// Draws two width-2 vertical strokes above a wide outlined rectangle, with a narrower outlined
/// rectangle beneath, all in the foreground colour.
/// </summary>
internal sealed class BracketIconPainter : GlyphRenderer
{
	protected override void Initialize()
	{
		SkiaSharp.SKColor color = ForegroundColor();
		BackgroundColor();
		DrawLine(0.3f, 0.4f, 0.3f, 0.2f, color, 2f);
		DrawLine(0.7f, 0.4f, 0.7f, 0.2f, color, 2f);
		DrawRectangle(0.2f, 0.4f, 0.6f, 0.2f, color, false, 1f);
		DrawRectangle(0.4f, 0.6f, 0.2f, 0.3f, color, false, 1f);
	}
}

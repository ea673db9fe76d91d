/*
 * Builds one fixed glyph. The constructor passes the size and a pooled string to GlyphRenderer and
 * marks the icon highlighted. Initialize then issues its drawing calls in order, with every
 * coordinate between 0 and 1.
 */
#pragma warning disable CS0109

using SkiaSharp;


internal sealed class BracketIcon : GlyphRenderer
{
	public BracketIcon(int size) : 
			base(size, StringPool.GetString(313726440))
	{
		IsHighlighted = true;
	}
	
	protected override void Initialize()
	{
		SKPoint[] outline = new SKPoint[8]
		{
			new SKPoint(0F, 0F),
			new SKPoint(0F, 1F),
			new SKPoint(1F, 1F),
			new SKPoint(1F, 0.2F),
			new SKPoint(0.8F, 0F),
			new SKPoint(0.8F, 0.35F),
			new SKPoint(0.2F, 0.35F),
			new SKPoint(0.2F, 0F)
		};
		DrawPolygon(outline, new SKColor(109, 209, 237), false, StringPool.GetString(313769862), 1F);
		DrawRectangle(0.55F, 0F, 0.15F, 0.25F, new SKColor(109, 209, 237), false, 1F);
		// This rectangle uses BackgroundColor and spans x 0.2 to 0.8 inside the outline, and the
		// text is placed at its corner 0.2, 0.5.
		DrawRectangle(0.2F, 0.5F, 0.6F, 0.35F, BackgroundColor(), false, 1F);
		DrawTextAt(ForegroundColor(), StringPool.GetString(313726425), 0.2F, 0.5F, 1F, false);
	}
}

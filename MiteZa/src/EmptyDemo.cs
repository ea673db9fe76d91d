/// <summary>
/// Icon glyph whose initialization draws nothing, leaving it blank.
/// </summary>
internal sealed class EmptyDemo : GlyphRenderer
{
	protected override void Initialize()
	{
	}
}

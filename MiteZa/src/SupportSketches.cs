/// <summary>
/// Draws two glyphs in unit coordinates from 0 to 1 with theme colours. SupportFrameSketch draws a
/// vertical line between two filled bands. CrossFrameSketch draws two verticals, three lines
/// branching from one point, a thicker shadow line at y 0.95 and a band from y 0 to 0.2.
/// </summary>
internal sealed class SupportFrameSketch : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawLine     ( 0.5f, 0.2f , 0.5f, 0.8f, UiTheme.GetOutlineColor(), 2f        );
		DrawRectangle( 0f  , 0f   , 1f  , 0.2f, UiTheme.GetFillColor()   , false, 1f );
		DrawRectangle( 0f  , 0.7f , 1f  , 0.3f, UiTheme.GetFillColor()   , false, 1f );
	}
}

internal sealed class CrossFrameSketch : GlyphRenderer
{
	protected override void Initialize()
	{
		DrawLine     ( 0.2f, 0.2f , 0.2f, 1f  , UiTheme.GetOutlineColor(), 2f        );
		DrawLine     ( 0.8f, 0.2f , 0.8f, 1f  , UiTheme.GetOutlineColor(), 2f        );
		// These three lines all start at (0.5, 0.55), giving two lower branches and one upward
		// stem.
		DrawLine     ( 0.5f, 0.55f, 0.8f, 0.9f, UiTheme.GetOutlineColor(), 2f        );
		DrawLine     ( 0.5f, 0.55f, 0.2f, 0.9f, UiTheme.GetOutlineColor(), 2f        );
		DrawLine     ( 0.5f, 0.55f, 0.5f, 0.2f, UiTheme.GetOutlineColor(), 2f        );
		DrawLine     ( 0f  , 0.95f, 1f  , 0.95f, UiTheme.GetShadowColor(), 3f        );
		DrawRectangle( 0f  , 0f   , 1f  , 0.2f, UiTheme.GetFillColor()   , false, 1f );
	}
}

/*
 * Renders a text label into a texture once at construction and draws it as a scaled, rotated quad
 * in the print view. Draw works out the label height from the view mode and keeps the bitmap's
 * aspect ratio for the width. It skips drawing when the label would take more than 80% of the
 * machine along the axis it runs on, and otherwise builds and stores the transform it draws with.
 */
using SkiaSharp;

internal sealed class PixelGridPreview : BaseGlTexture
{
	private bool enabled;

	private float previewWidth;

	private float previewHeight;

	private string source;

	private float rotation;

	private Matrix42 transform;

	public bool ShowGrid = true;

	private float textSize = 12f;

	private Vector32 position;

	private bool centerOnHeight;
	public PixelGridPreview(bool isEnabled, string text, Vector32 origin, float angle, bool centered = false)
		: base(StringPool.GetString(313618839))
	{
		SetEnabled(isEnabled);
		rotation = angle;
		position = origin;
		centerOnHeight = centered;
		SetSource(text);
		SKColor color = UiTheme.GetGridColor();
		// The configured pixel grid color replaces the theme grid color only while the pixel grid
		// setting is on.
		if (PrintSession.GetAppSettings().ShowPixelGrid)
		{
			color = PrintSession.GetAppSettings().PixelGridColor;
		}
		using SKBitmap bitmap = SkiaHelpers.RenderTextBitmap(text, UiTheme.GetFont(text), 20f, UiTheme.GetBuildTableColor(), color, 1f, true);
		LoadBitmap(bitmap);
	}

	public bool IsEnabled()
	{
		return enabled;
	}

	public void SetEnabled(bool value)
	{
		enabled = value;
	}

	public float GetWidth2()
	{
		return previewWidth;
	}

	public void SetWidth(float value)
	{
		previewWidth = value;
	}

	public float GetHeight2()
	{
		return previewHeight;
	}

	public void SetHeight(float value)
	{
		previewHeight = value;
	}

	public string GetSource()
	{
		return source;
	}

	public void SetSource(string value)
	{
		source = value;
	}

	public void Draw()
	{
		if (PrintSession.SupportMode == ViewMode2.Standard)
		{
			SetHeight((Vector32.Zero - PrintSession.SliceTop).Length() / 70f);
		}
		else if (PrintSession.SupportMode == ViewMode2.Extended)
		{
			SetHeight((Vector32.Zero - PrintSession.SliceTop).Length() / 130f);
		}
		else
		{
			SetHeight(PrintSession.SliceHeight * 25f);
		}
		// Width is height times base width over base height, so a height of 2 on a 100×20 base
		// gives a width of 10.
		SetWidth(GetHeight2() * GetWidth() / GetHeight());
		// At ±90° the label runs along Y, so its width is checked against SizeY instead of SizeX.
		// For example, a width of 10 on a 10-unit axis exceeds the 8-unit limit, and nothing is
		// drawn.
		if (rotation == 90.0 || rotation == -90.0)
		{
			if (GetWidth2() > PrintSession.GetCurrentMachine().SizeY * 0.8f)
			{
				return;
			}
		}
		else if (GetWidth2() > PrintSession.GetCurrentMachine().SizeX * 0.8f)
		{
			return;
		}
		Matrix42 left = Matrix42.CreateScale(GetWidth2(), GetHeight2(), 1f);
		// Centered labels are lifted by half their height before the rotation is applied.
		float num = (centerOnHeight ? (GetHeight2() / 2f) : 0f);
		transform = Matrix42.CreateTranslation(0f, num, 0f) * Matrix42.CreateRotationZ(rotation * MathUtil.DegToRad) * Matrix42.CreateTranslation(position.X, position.Y, position.Z);
		Bind(true);
		AppBootstrap.GetMainForm().Canvas.planeRenderer.Draw(left * transform);
		Unbind();
	}
}

/*
 * Shows a text label as a rounded, colored bitmap drawn as a texture. When attached, it sizes
 * itself from its container. Refresh rebuilds the bitmap through ResetState whenever NeedsRefresh
 * is set, and RenderTextBitmap then resets Width to fit the measured text. Clicks, drags, resizes
 * and keys are not handled; pointer movement only updates a hover state.
 */
using System;
using SkiaSharp;

internal sealed class TextLabel : LayoutElement
{
	private BaseGlTexture texture;

	public string Text;

	public LogLevel Context;

	public TextLabel(string text, SceneView view, SKColor background, SKColor foreground, Anchor anchor)
		: base(view)
	{
		SetAnchor(anchor);
		Text = text;
		img = background;
		Foreground = foreground;
		UpdateSize();
		MarkDirty();
	}

	public TextLabel(string text, SceneView view, AlertLevel level, Anchor anchor)
		: base(view)
	{
		SetAnchor(anchor);
		Text = text;
		// The background comes from the theme color for the alert level, and the text is white.
		img = UiTheme.GetModeColor(level);
		Foreground = SKColors.White;
		UpdateSize();
		MarkDirty();
	}

	private void UpdateSize()
	{
		if (Container != null)
		{
			// The width is a third of the container width but at least 400 scaled units, so a
			// 900-wide container at scale 1 gives 400. The height is 24 times the scale.
			Width = (float)Math.Round(Math.Max(Container.GetWidth() / 3f, 400f * GetScale()));
			Height = (float)((double)GetScale() * Math.Round(24.0));
			Arrange();
		}
	}

	public override void ResetState()
	{
		// Apply is called on the previous texture before a new one is built from a freshly
		// rendered bitmap.
		texture?.Apply();
		texture = new BaseGlTexture(RenderTextBitmap(), StringPool.GetString(313577224) + GetAnchor());
		NeedsRefresh = false;
	}

	public override void Refresh()
	{
		if (NeedsRefresh)
		{
			ResetState();
		}
		DrawFrame(X, Y, Width, Height, Depth + 0.8f, Foreground, texture, true);
	}

	public SKBitmap RenderTextBitmap()
	{
		float scale = GetScale();
		SKFont font = UiTheme.GetFont(Text);
		font.Size *= scale;
		SKColor color = Foreground;
		SKRect bounds = default(SKRect);
		using (SKPaint measurePaint = new SKPaint(font))
		{
			measurePaint.Color = color;
			measurePaint.MeasureText(Text, ref bounds);
			// Width becomes the measured text width plus 40, rounded up to an even number, so 101
			// gives 142; this replaces the width set by UpdateSize.
			int width = (int)bounds.Width + 40;
			if (width % 2 != 0)
			{
				width++;
			}
			Width = width;
		}
		Arrange();
		SKBitmap bitmap = SkiaHelpers.CreateBlankBitmap(Width, Height);
		using SKCanvas canvas = new SKCanvas(bitmap);
		using (SKPaint paint = new SKPaint())
		{
			paint.Color = img;
			paint.Style = SKPaintStyle.Fill;
			paint.IsAntialias = true;
			canvas.DrawRoundRect(0f, 0f, bitmap.Width, bitmap.Height, ScaledSpacing(), ScaledSpacing(), paint);
		}
		using (SKPaint paint = new SKPaint(font))
		{
			paint.Color = color;
			paint.Style = SKPaintStyle.Fill;
			paint.TextAlign = SKTextAlign.Center;
			paint.SubpixelText = true;
			paint.IsAntialias = true;
			// Subtracting the bounds' MidY centers the measured glyphs vertically, rather than
			// placing the baseline at the middle.
			canvas.DrawText(Text, Width / 2f, Height / 2f - bounds.MidY, paint);
		}
		// This undoes the earlier scaling on the font object returned by UiTheme.GetFont.
		font.Size /= scale;
		return bitmap;
	}

	public override void Apply()
	{
		if (texture != null)
		{
			texture.Apply();
		}
	}

	public override bool HitTest(int x, int y)
	{
		if (x <= X + Width && x >= X)
		{
			if (y <= Y + Height)
			{
				return y >= Y;
			}
			return false;
		}
		return false;
	}

	public override bool IsInside(int x, int y)
	{
		bool changed = false;
		bool hit = HitTest(x, y);
		// Returns true only when the hover state, kept in IsLocked, changes.
		if (hit != IsLocked)
		{
			IsLocked = hit;
			changed = true;
		}
		return changed;
	}

	public override bool Intersects(int x, int y, int button, bool pressed = true)
	{
		return false;
	}

	public override void MoveBy(int x, int y)
	{
	}

	public override bool TryResize(int width, int height)
	{
		return false;
	}

	public override bool HandleKey(MiteZa.fservices.KeyService.FKey key)
	{
		return false;
	}

	public override void OnAttached()
	{
		UpdateSize();
		MarkDirty();
	}
}

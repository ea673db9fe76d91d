/*
 * A small control drawn from a cached bitmap texture: a rounded shape with only the corners on one
 * side visible, chosen by the anchor, plus two vertical lines. Layout only runs once a container
 * exists, so it is attempted in the constructor and again in OnAttached. MoveBy records a hit
 * position and raises Changed. While that state is set, IsInside raises Released with
 * scroll-corrected coordinates, and TryResize clears it. IsInside also tracks hover and tints the
 * background.
 */
using System;

using SkiaSharp;

internal sealed class ToggleSwitchControl : LayoutElement
{
	private BaseGlTexture mTexture;
	private bool mToggled;
	private EventHandler mToggleCallback;
	private event EventHandler ChangedEvent;
	private event EventHandler PressedEvent;
	private event EventHandler ReleasedEvent;
	/// <summary>
	/// Container scroll X at the moment of the press, used to shift the released x by any scrolling
	/// since then.
	/// </summary>
	private int mScrollAtPress;

	public ToggleSwitchControl(EventHandler callback, SceneView view, SKColor background, SKColor foreground, Anchor anchor) : base(view)
	{
		SetAnchor(anchor);
		Background = background;
		Foreground = foreground;
		mToggleCallback = callback;
		SetMargin(0f);
		UpdateLayout();
		Invalidate();
	}

	#region Event Handlers

	public void AddChangedHandler(EventHandler p)
	{
		ChangedEvent += p;
	}

	public void RemoveChangedHandler(EventHandler i)
	{
		ChangedEvent -= i;
	}

	public void AddPressedHandler(EventHandler r)
	{
		PressedEvent += r;
	}

	public void RemovePressedHandler(EventHandler u)
	{
		PressedEvent -= u;
	}

	public void AddReleasedHandler(EventHandler m)
	{
		ReleasedEvent += m;
	}

	public void RemoveReleasedHandler(EventHandler m)
	{
		ReleasedEvent -= m;
	}

	protected void RaiseChanged(EventArgs m)
	{
		ChangedEvent?.Invoke(this, m);
	}

	protected void RaisePressed(EventArgs m)
	{
		PressedEvent?.Invoke(this, m);
	}

	protected void RaiseReleased(EventArgs m)
	{
		ReleasedEvent?.Invoke(this, m);
	}
	#endregion

	public void UpdateLayout()
	{
		// Does nothing until a container is set.
		if (Container == null) return;

		// At scale 1 the control is 15 wide and 40 high.
		Width = 15f * GetScale();
		Height = 40f * GetScale();
		Arrange();
	}

	public override void Arrange()
	{
		base.Arrange();
		// Moves the control down by one and a half heights after the base places it; at scale 1
		// that is 60.
		Y += Height * 1.5f;
	}

	public override void ResetState()
	{
		SKBitmap c = RenderBitmap();

		// The old texture gets Apply before the new one replaces it in the field.
		if (mTexture != null) mTexture.Apply();
		mTexture = new BaseGlTexture(c, StringPool.GetString(313577182));
		// Cleared so Refresh reuses this texture until something sets NeedsRefresh again.
		NeedsRefresh = false;
	}

	public override void Refresh()
	{
		if (NeedsRefresh) ResetState();
		DrawFrame(X, Y, Width, Height, Depth + 0.9f, Foreground, mTexture, true);
	}

	public SkiaSharp.SKBitmap RenderBitmap()
	{
		float scale = GetScale();
		SkiaSharp.SKBitmap pict = SkiaHelpers.CreateBlankBitmap(Width, Height);

		using (SKCanvas pictCanvas = new SKCanvas(pict))
		{
			using (SKPaint bgtPaint = new SKPaint { })
			{
				bgtPaint.Color = Background;
				bgtPaint.Style = SKPaintStyle.Fill;
				bgtPaint.IsAntialias = true;

				// The rounded rectangle is twice the bitmap width, so only one end fits. Starting
				// at x 1 shows its left corners for RightMid, and starting at minus the width
				// shows its right corners for any other anchor.
				if (GetAnchor() == Anchor.RightMid)
					pictCanvas.DrawRoundRect(1, 1, pict.Width * 2, pict.Height - 2, ScaledSpacing(), ScaledSpacing(), bgtPaint);
				else
					pictCanvas.DrawRoundRect(-pict.Width, 1, pict.Width * 2, pict.Height - 2, ScaledSpacing(), ScaledSpacing(), bgtPaint);
			}

			using (SKPaint iconPaint = new SKPaint { })
			{
				iconPaint.Color = Foreground;
				iconPaint.Style = SKPaintStyle.Stroke;
				iconPaint.IsAntialias = true;
				iconPaint.StrokeWidth = 2f * scale;

				// The lines sit at one and two thirds of the width, inset top and bottom by one
				// and a half thirds; a width of 15 and height of 40 give x 5 and 10, running from
				// y 7.5 to 32.5.
				float vertThrid = Width / 3f;
				float vertQuarter = vertThrid * 2;
				float horVert = vertThrid * 1.5f;
				float maxVer = Height - horVert;

				pictCanvas.DrawLine(new SKPoint(vertThrid, horVert), new SKPoint(vertThrid, maxVer), iconPaint);
				pictCanvas.DrawLine(new SKPoint(vertQuarter, horVert), new SKPoint(vertQuarter, maxVer), iconPaint);
			}
		}
		return pict;
	}

	/// <summary>
	/// Evaluates wether xPos & yPos is inside the selection rectangle
	/// </summary>
	public override bool HitTest(int xPos, int yPos)
	{
		// All four edges count as inside.
		bool boundaries = yPos <= Y + Height && yPos >= Y;

		return xPos <= X + Width && xPos >= X && boundaries;
	}

	public override bool IsInside(int x, int y)
	{
		bool newHover = false;
		bool tempHover = HitTest(x, y);
		// IsLocked holds the last hover result. Only a change brightens or darkens the background
		// by 15 per channel, redraws and updates the container's hover state.
		if (tempHover != IsLocked)
		{
			IsLocked = tempHover;
			newHover = true;
			Background = SkiaHelpers.OffsetChannels(Background, IsLocked ? 15 : -15);
			Invalidate();
			Container.SetHoverState(IsLocked ? HoverState.Hovered : HoverState.Normal);
		}
		// IsHidden stays true from a hit in MoveBy until TryResize, so every pointer update in
		// between raises Released and returns true.
		if (IsHidden)
		{
			newHover = true;
			// For anchors other than RightMid, x is shifted by the scroll since the press: scroll
			// 100 then 130 turns x 50 into 20.
			if (GetAnchor() != Anchor.RightMid && Container.GetScrollX() != mScrollAtPress)
			{
				int change = Container.GetScrollX() - mScrollAtPress;
				x -= change;
			}
			RaiseReleased(new SizeEventArgs(x, y));
		}
		return newHover;
	}

	public override bool Intersects(int posX, int posY, int button, bool wantsMouseDown = true)
	{
		return false;
	}

	public override void MoveBy(int x, int y)
	{
		if (HitTest(x, y))
		{
			// The press position is kept in Level and Slot.
			Level = x;
			Slot = y;
			mScrollAtPress = Container.GetScrollX();
			IsHidden = true;
			RaiseChanged(new SizeEventArgs(x, y));
		}
	}

	public override bool TryResize(int x, int y)
	{
		// Ends the state that IsInside reacts to; the method returns false whether or not the
		// point hits.
		IsHidden = false;
		if (HitTest(x, y))
		{
			HitTest(Level, Slot);
		}
		return false;
	}

	public override bool HandleKey(MiteZa.fservices.KeyService.FKey key)
	{
		return false;
	}

	public override void OnAttached()
	{
		// Repeats layout now that a container may be set, since UpdateLayout skips when there is
		// none.
		UpdateLayout();
		Invalidate();
	}

	public override void Apply()
	{
		if (mTexture != null)
		{
			mTexture.Apply();
		}
	}
}

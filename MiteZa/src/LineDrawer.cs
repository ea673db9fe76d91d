/// <summary>
/// Feeds line segments into a SpanTable from a pen position that SetPosition places and each DrawTo
/// advances, optionally clipped to Viewport once SetBounds turns clipping on. With clipping on,
/// each end carries a LineClipping outcode. DrawTo splits a segment where it meets the left and
/// right edges and presses the parts beyond them onto that vertical edge. DrawClippedSegment then
/// cuts away the parts beyond the Y limits.
/// </summary>
internal sealed class LineDrawer
{
	public Bounds Viewport;

	private int lastX;

	private int lastY;

	/// <summary>
	/// Outcode of (lastX, lastY) against Viewport, refreshed only by SetPosition and DrawTo while
	/// clipping is on; after SetBounds it stays stale until SetPosition is called.
	/// </summary>
	private int lastCode;

	private bool clipEnabled;

	public LineDrawer()
	{
		Viewport = new Bounds(0, 0, 0, 0);
		lastX = 0;
		lastY = 0;
		lastCode = 0;
		clipEnabled = false;
	}

	private int Interpolate(double offset, double run, double rise)
	{
		return RoundHalfAway(offset * run / rise);
	}

	public int ToScreenRounded(double value)
	{
		return RoundHalfAway(value * PixelPacking.levelCount);
	}

	/// <summary>
	/// A cast truncates toward zero, so shifting by 0.5 away from zero first rounds halves outward:
	/// 2.5 gives 3, -2.5 gives -3, and -2.4 becomes (int)-2.9 = -2.
	/// </summary>
	public static int RoundHalfAway(double value)
	{
		if (value < 0.0)
		{
			return (int)(value - 0.5);
		}
		return (int)(value + 0.5);
	}

	/// <summary>
	/// Only turns clipping off; Viewport and lastCode keep their values, and DrawTo adds segments
	/// unclipped until SetBounds runs again.
	/// </summary>
	public void Invalidate()
	{
		clipEnabled = false;
	}

	public void SetBounds(int x1, int y1, int x2, int y2)
	{
		Viewport = new Bounds(x1, y1, x2, y2);
		Viewport.Normalize();
		clipEnabled = true;
	}

	public void SetPosition(int x, int y)
	{
		lastX = x;
		lastY = y;
		if (clipEnabled)
		{
			lastCode = LineClipping.GetOutcode(x, y, Viewport);
		}
	}

	private void DrawClippedSegment(SpanTable table, int x1, int y1, int x2, int y2, int code1, int code2)
	{
		// Only the Y-side bits 8 and 2 are kept, because DrawTo has already handled the X sides
		// and passes in points that lie on the X edges.
		code1 &= 10;
		code2 &= 10;
		if ((code1 | code2) == 0)
		{
			table.AddSegment(x1, y1, x2, y2);
		}
		else
		{
			if (code1 == code2)
			{
				return;
			}
			// Each outside end is moved onto the Y limit it crosses, with X taken from the
			// original segment's slope. Example: MinY 0 and a start that carries bit 8, segment
			// (0,-5) to (10,5): startX = 0 + round(5*10/10) = 5, so (5,0) to (10,5) is added.
			int startX = x1;
			int startY = y1;
			int endX = x2;
			int endY = y2;
			if ((code1 & 8) != 0)
			{
				startX = x1 + Interpolate(Viewport.MinY - y1, x2 - x1, y2 - y1);
				startY = Viewport.MinY;
			}
			if ((code1 & 2) != 0)
			{
				startX = x1 + Interpolate(Viewport.MaxY - y1, x2 - x1, y2 - y1);
				startY = Viewport.MaxY;
			}
			if ((code2 & 8) != 0)
			{
				endX = x1 + Interpolate(Viewport.MinY - y1, x2 - x1, y2 - y1);
				endY = Viewport.MinY;
			}
			if ((code2 & 2) != 0)
			{
				endX = x1 + Interpolate(Viewport.MaxY - y1, x2 - x1, y2 - y1);
				endY = Viewport.MaxY;
			}
			table.AddSegment(startX, startY, endX, endY);
		}
	}

	public void DrawTo(SpanTable table, int x, int y)
	{
		if (clipEnabled)
		{
			int newCode = LineClipping.GetOutcode(x, y, Viewport);
			// Same Y-side region at both ends, and that region lies outside: nothing is drawn but
			// the pen still moves. Segments inside the Y range go on to the X-side cases below.
			if ((lastCode & 0xA) == (newCode & 0xA) && (lastCode & 0xA) != 0)
			{
				if ((lastCode & 0xA) != 0)
				{
					lastX = x;
					lastY = y;
					lastCode = newCode;
				}
				return;
			}
			int prevX = lastX;
			int prevY = lastY;
			int prevCode = lastCode;
			// The case number packs the X-side bits of both ends: the previous end's bits shifted
			// left (1 to 2, 4 to 8) OR'd with the new end's bits (1, 4). Bit 1 goes with MaxX and
			// bit 4 with MinX, so previous inside and new beyond MaxX gives case 1.
			switch ((prevCode & 5) << 1 | (newCode & 5))
			{
			case 0:
				DrawClippedSegment(table, prevX, prevY, x, y, prevCode, newCode);
				break;
			case 1:
			{
				// The segment is split where it meets x = MaxX, and the part past that edge
				// becomes a vertical run along MaxX to the new end's y, so the part is kept on the
				// edge rather than dropped.
				int crossY = prevY + Interpolate(Viewport.MaxX - prevX, y - prevY, x - prevX);
				int crossCode = LineClipping.GetSideFlags(crossY, Viewport);
				DrawClippedSegment(table, prevX, prevY, Viewport.MaxX, crossY, prevCode, crossCode);
				DrawClippedSegment(table, Viewport.MaxX, crossY, Viewport.MaxX, y, crossCode, newCode);
				break;
			}
			case 2:
			{
				int crossY = prevY + Interpolate(Viewport.MaxX - prevX, y - prevY, x - prevX);
				int crossCode = LineClipping.GetSideFlags(crossY, Viewport);
				DrawClippedSegment(table, Viewport.MaxX, prevY, Viewport.MaxX, crossY, prevCode, crossCode);
				DrawClippedSegment(table, Viewport.MaxX, crossY, x, y, crossCode, newCode);
				break;
			}
			case 3:
				DrawClippedSegment(table, Viewport.MaxX, prevY, Viewport.MaxX, y, prevCode, newCode);
				break;
			case 4:
			{
				int crossY = prevY + Interpolate(Viewport.MinX - prevX, y - prevY, x - prevX);
				int crossCode = LineClipping.GetSideFlags(crossY, Viewport);
				DrawClippedSegment(table, prevX, prevY, Viewport.MinX, crossY, prevCode, crossCode);
				DrawClippedSegment(table, Viewport.MinX, crossY, Viewport.MinX, y, crossCode, newCode);
				break;
			}
			// Going from beyond MaxX to beyond MinX crosses both edges, giving a run along MaxX,
			// the inner piece between the two crossings, and a run along MinX.
			case 6:
			{
				int crossY1 = prevY + Interpolate(Viewport.MaxX - prevX, y - prevY, x - prevX);
				int crossY2 = prevY + Interpolate(Viewport.MinX - prevX, y - prevY, x - prevX);
				int crossCode1 = LineClipping.GetSideFlags(crossY1, Viewport);
				int crossCode2 = LineClipping.GetSideFlags(crossY2, Viewport);
				DrawClippedSegment(table, Viewport.MaxX, prevY, Viewport.MaxX, crossY1, prevCode, crossCode1);
				DrawClippedSegment(table, Viewport.MaxX, crossY1, Viewport.MinX, crossY2, crossCode1, crossCode2);
				DrawClippedSegment(table, Viewport.MinX, crossY2, Viewport.MinX, y, crossCode2, newCode);
				break;
			}
			case 8:
			{
				int crossY = prevY + Interpolate(Viewport.MinX - prevX, y - prevY, x - prevX);
				int crossCode = LineClipping.GetSideFlags(crossY, Viewport);
				DrawClippedSegment(table, Viewport.MinX, prevY, Viewport.MinX, crossY, prevCode, crossCode);
				DrawClippedSegment(table, Viewport.MinX, crossY, x, y, crossCode, newCode);
				break;
			}
			case 9:
			{
				int crossY1 = prevY + Interpolate(Viewport.MinX - prevX, y - prevY, x - prevX);
				int crossY2 = prevY + Interpolate(Viewport.MaxX - prevX, y - prevY, x - prevX);
				int crossCode1 = LineClipping.GetSideFlags(crossY1, Viewport);
				int crossCode2 = LineClipping.GetSideFlags(crossY2, Viewport);
				DrawClippedSegment(table, Viewport.MinX, prevY, Viewport.MinX, crossY1, prevCode, crossCode1);
				DrawClippedSegment(table, Viewport.MinX, crossY1, Viewport.MaxX, crossY2, crossCode1, crossCode2);
				DrawClippedSegment(table, Viewport.MaxX, crossY2, Viewport.MaxX, y, crossCode2, newCode);
				break;
			}
			case 12:
				DrawClippedSegment(table, Viewport.MinX, prevY, Viewport.MinX, y, prevCode, newCode);
				break;
			// These cases need one end flagged on both X sides, and no segment is added for them.
			case 5:
			case 7:
			case 10:
			case 11:
				break;
			}
			lastCode = newCode;
		}
		else
		{
			table.AddSegment(lastX, lastY, x, y);
		}
		lastX = x;
		lastY = y;
	}
}

/// <summary>
/// Builds NestArea objects as parallel X and Y coordinate lists stamped with the current machine's
/// id, and manages the session's list of areas through PrintSession. ToPoints converts an area back
/// to vertices, and DrawNestArea draws one as a closed outline.
/// </summary>
internal static class NestAreaFactory {
	public static MiteZa.fsettings.public_objects.NestArea CreateDefaultNestArea(MiteZa.fsettings.Machine machine, float margin) {
		QuadNode deadZone = BuildPlatformTools.GetDeadZoneRect(null, null);
		float shortestSide = System.Math.Min(deadZone.Size.X, deadZone.Size.Y);
		// Example: for a 200x120 dead zone with margin 50, the margin is capped at 120/4=30,
		// giving a 140x60 area inset 30 on each side. A negative margin is made positive.
		if (margin != 0f) {
			margin = System.Math.Min(System.Math.Abs(shortestSide / 4f), System.Math.Abs(margin));
		}
		return CreateNestArea(ResourceStrings.GetText208(), true, deadZone.Min.X + margin, deadZone.Min.Y + margin, deadZone.Size.X - 2f * margin, deadZone.Size.Y - 2f * margin);
	}

	public static MiteZa.fsettings.public_objects.NestArea CreateNestArea(string name, bool enabled, float x, float y, float width, float height) {
		MiteZa.fsettings.public_objects.NestArea area = new MiteZa.fsettings.public_objects.NestArea();
		area.NaName = name;
		area.NaEnabled = enabled;
		area.NaMachineId = PrintSession.GetCurrentMachine().Id;
		// Corners are added in loop order: (x,y), (x+w,y), (x+w,y+h), (x,y+h).
		area.XCoordinates.Add(x);
		area.XCoordinates.Add(x + width);
		area.XCoordinates.Add(x + width);
		area.XCoordinates.Add(x);
		area.YCoordinates.Add(y);
		area.YCoordinates.Add(y);
		area.YCoordinates.Add(y + height);
		area.YCoordinates.Add(y + height);
		return area;
	}

	public static MiteZa.fsettings.public_objects.NestArea CreateNestAreaFromPoints(string name, bool enabled, System.Collections.Generic.List<Vector2> points) {
		MiteZa.fsettings.public_objects.NestArea area = new MiteZa.fsettings.public_objects.NestArea(){NaName = name, NaEnabled = enabled, NaMachineId = PrintSession.GetCurrentMachine().Id};
		foreach (Vector2 point in points) {
			area.XCoordinates.Add(point.X);
			area.YCoordinates.Add(point.Y);
		}
		return area;
	}

	public static void SetNestAreas(MiteZa.fsettings.public_objects.NestArea area) {
		// Replaces the whole session list with a one-element list.
		PrintSession.SetNestAreas(new System.Collections.Generic.List<MiteZa.fsettings.public_objects.NestArea>(){area});
	}

	public static void AddToNestAreas(MiteZa.fsettings.public_objects.NestArea area) {
		if (PrintSession.GetNestAreas() == null) {
			PrintSession.SetNestAreas(new System.Collections.Generic.List<MiteZa.fsettings.public_objects.NestArea>());
		}
		PrintSession.GetNestAreas().Add(area);
	}

	public static System.Collections.Generic.List<Vector2> ToPoints(MiteZa.fsettings.public_objects.NestArea area) {
		System.Collections.Generic.List<Vector2> points = new System.Collections.Generic.List<Vector2>();
		for (int i = 0; i < area.XCoordinates.Count; i++) {
			points.Add(new Vector2(area.XCoordinates[i], area.YCoordinates[i]));
		}
		return points;
	}

	public static void ClearNestAreas() {
		PrintSession.GetNestAreas()?.Clear();
		// The shared list is emptied before being dropped, so anything still holding it also sees
		// no areas.
		PrintSession.SetNestAreas(null);
	}

	internal static void DrawNestArea(MiteZa.fsettings.public_objects.NestArea area, float z) {
		// Fewer than three vertices or unequal coordinate counts draw nothing.
		if (area.YCoordinates.Count < 3 || area.XCoordinates.Count < 3) {
			return;
		}
		if (area.YCoordinates.Count != area.XCoordinates.Count) {
			return;
		}
		int i, next;
		Vector32 start = Vector32.Zero;
		Vector32 end = Vector32.Zero;
		start.Z = z;
		end.Z = z;
		float lineWidth = area.Selected ? 4 : 2;
		for (i = 0; i < area.XCoordinates.Count; i++) {
			// The modulo wraps the last vertex back to the first, which closes the outline.
			next = (i + 1) % area.XCoordinates.Count;
			start.X = area.XCoordinates[i];
			end.X = area.XCoordinates[next];
			start.Y = area.YCoordinates[i];
			end.Y = area.YCoordinates[next];
			WireframeRenderer.DrawLine(start, end, SkiaHelpers.ToHsla(SkiaHelpers.ParseColor(area.NaColor)), lineWidth);
		}
	}
}

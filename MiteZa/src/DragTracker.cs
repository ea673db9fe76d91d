/*
 * Keeps pointer drag state, scroll, zoom and two phase matrices in static fields shared by every
 * caller, with helpers that turn a pixel position into a unit direction. ComputeDelta reads
 * CurrentPosition and PreviousPosition, so both need setting first; SavePhasesAndReset and
 * RestorePhases work as a pair.
 */
#nullable disable

internal sealed class DragTracker {
	public static Vector32 CurrentPosition;

	public static Vector32 StartPosition;

	public static Vector32 PreviousPosition;

	public static Vector32 Delta;

	public static Vector32 DeltaLength;

	public static float ScrollOffset;

	public static float HorizontalZoom = 1f;

	public static float VerticalZoom = 1f;

	public static Matrix42 CurrentPhase = Matrix42.Identity;

	public static Matrix42 TargetPhase = Matrix42.Identity;

	private static Matrix42 savedCurrentPhase = Matrix42.Identity;

	private static Matrix42 savedTargetPhase = Matrix42.Identity;

	public static void ComputeDelta() {
		Delta = CurrentPosition - PreviousPosition;
		// DeltaLength stays a vector rather than a scalar length.
		DeltaLength = Delta.Abs();
	}

	public static void SavePhasesAndReset() {
		// There is one saved slot, so a second call before RestorePhases overwrites it.
		savedCurrentPhase = CurrentPhase;
		savedTargetPhase = TargetPhase;
		CurrentPhase = Matrix42.Identity;
		TargetPhase = Matrix42.Identity;
	}

	public static void RestorePhases() {
		CurrentPhase = savedCurrentPhase;
		TargetPhase = savedTargetPhase;
	}

	public Vector2 ToSymmetricPoint(int position, int size) {
		// Position 25 of size 100 gives X -0.5 and Y 0.5, normalized to about (-0.707, 0.707).
		Vector2 point = new Vector2(position / (float)size * 2f - 1f, 0f);
		if (point.X < 0f) {
			point.Y = point.X + 1f;
		}
		else {
			point.Y = 1f - point.X;
		}
		return point.Normalized();
	}

	public Vector2 ToMirroredPoint(int position, int size) {
		// Gives the same result as ToSymmetricPoint for the same inputs.
		Vector2 point = new Vector2(position / (float)size * 2f - 1f, 0f);
		if (point.X < 0f) {
			point.Y = point.X + 1f;
		}
		else {
			point.Y = 1f - point.X;
		}
		return point.Normalized();
	}
}

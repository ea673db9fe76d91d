/// <summary>
/// Holds two LongPoint values as a mutable pair.
/// </summary>
internal sealed class PointPair {
	public LongPoint First;

	public LongPoint Second;

	public PointPair(LongPoint first, LongPoint second) {
		First = first;
		Second = second;
	}
}

/// <summary>
/// Connection that keeps the PickablePanel passed in at construction.
/// </summary>
internal sealed class ElementHolder : ConnectionBase {
	public PickablePanel Owner;

	public ElementHolder(PickablePanel owner) {
		Owner = owner;
	}
}

/// <summary>
/// Holds a list of Triangle2 items; the constructor and the setter store the given list reference
/// itself, with no null check.
/// </summary>
internal sealed class ItemList : ConnectionBase {
	private System.Collections.Generic.List<Triangle2> items;

	public ItemList(System.Collections.Generic.List<Triangle2> items) {
		this.Items = items;
	}

	public System.Collections.Generic.List<Triangle2> Items {
		get {
			return this.items;
		}
		set {
			this.items = value;
		}
	}
}

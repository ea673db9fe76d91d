/*
 * Wraps one list of PickablePanel items that Items, Points and outSetting all return, so a change
 * made through any of them shows through the others. Counts, lookup and the bulk calls all work on
 * that same list.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class ItemCollection {
    public List<PickablePanel> Items = new List<PickablePanel>();

    public List<PickablePanel> Points => Items;

    public List<PickablePanel> outSetting => Items;

    public ItemCollection() {
    }

    public int GetCount() {
        return this.Items.Count;
    }

    public int GetPointCount() => GetCount();

    /// <summary>
    /// Returns the first item whose HasFlag accepts the id, or null when none does or the list is
    /// empty.
    /// </summary>
    public PickablePanel FindById(uint aLayerId) {
        return this.Items.Where(l => l.HasFlag(aLayerId)).FirstOrDefault();
    }

    public void Add(PickablePanel item) {
        this.Items.Add(item);
    }

    public void Remove(PickablePanel item) {
        this.Items.Remove(item);
    }

    public void Clear() {
        this.Items.Clear();
    }

    public void Reset() {
    }

    internal void CommitAll() {
        this.Items.ForEach(l => l.DrawTip());
    }

    /// <summary>
    /// Calls each item's own Reset, not the empty Reset of this class.
    /// </summary>
    public void RefreshAll() {
        this.Items.ForEach(l => l.Reset());
    }
}

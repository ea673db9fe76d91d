/*
 * Applies and reverts a change to the triangle selection. Advance adds the items to the canvas
 * selection batch and publishes them as added. Begin removes them and publishes them as removed,
 * and Complete repeats Begin.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class UniqueItemSelector : Timestamp, IProgressReporter {
    private List<Triangle2> items;
    private bool skipNextRemoval;

    public UniqueItemSelector(List<Triangle2> items, bool skipNextRemoval) {
        // Items that share a GetIndex value are reduced to the first one seen, so the batch holds
        // each index only once.
        this.SetItems(items.GroupBy(o => o.GetIndex()).Select(g => g.First()).ToList());
        this.skipNextRemoval = skipNextRemoval;
    }

    public List<Triangle2> GetItems() {
        return this.items;
    }

    public void SetItems(List<Triangle2> items) {
        this.items = items;
    }

    public void Begin() {
        // The flag makes the first Begin skip the canvas removal and then clears itself. The
        // removal message is still published on that call.
        if (this.skipNextRemoval) {
            this.skipNextRemoval = false;
        }
        else {
            AppBootstrap.GetMainForm().Canvas.selectionTriangles.RemoveItemsByKey(this.GetItems());
        }

        MessageBus.GetInstance().Publish<ConnectionSet>(new ConnectionSet(null, this.GetItems()));
    }

    public void Advance() {
        QuadBatch batch = AppBootstrap.GetMainForm().Canvas.selectionTriangles;
        batch.AddItems(this.GetItems(), true);
        MessageBus.GetInstance().Publish<ConnectionSet>(new ConnectionSet(this.GetItems(), null));
    }

    public void Complete() {
        this.Begin();
    }

    public string GetStatusText() {
        return StringPool.GetString(313783420);
    }
}

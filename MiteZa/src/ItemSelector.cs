/// <summary>
/// Wraps one Triangle2 as a progress reporter. Begin and Complete add the item to the main form's
/// scene selection, and Advance removes it. Each step publishes a ConnectionSet, with the item in
/// the first slot when it is added and in the second slot when it is removed.
/// </summary>
internal sealed class ItemSelector : Timestamp, IProgressReporter
{
    private Triangle2 item;

    public ItemSelector(Triangle2 selected)
    {
        SetItem(selected);
    }

    public Triangle2 GetItem()
    {
        return item;
    }

    public void SetItem(Triangle2 selected)
    {
        item = selected;
    }

    public void Begin()
    {
        QuadBatch batch = AppBootstrap.GetMainForm().Scene.Selection;
        // AddIfMissing stops the item from being listed twice when Begin runs again through
        // Complete.
        batch.AddIfMissing(GetItem());
        EventBus bus = MessageBus.GetInstance();
        bus.Publish
            (
                new ConnectionSet
                (
                    GetItem(),
                    null
                )
            );
    }

    public void Advance()
    {
        QuadBatch batch = AppBootstrap.GetMainForm().Scene.Selection;
        // The event below is published whether or not RemoveMatching found the item.
        bool removed = batch.RemoveMatching(GetItem());
        EventBus bus = MessageBus.GetInstance();
        bus.Publish
            (
                new ConnectionSet
                (
                    null,
                    GetItem()
                )
            );
    }

    public void Complete()
    {
        // Complete repeats Begin, so an item removed by Advance is selected again.
        Begin();
    }

    public string GetStatusText()
    {
        return StringPool.GetString(313783420);
    }
}

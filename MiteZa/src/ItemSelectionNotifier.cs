/*
 * Adds or removes one panel in the main form's scene items and publishes an ElementHolder wrapping
 * it: Begin adds the panel, Advance removes it, and Complete adds it back.
 */
using System.Collections.Generic;

internal sealed class ItemSelectionNotifier : Timestamp, IProgressReporter
{
    private PickablePanel item;

    public ItemSelectionNotifier(PickablePanel a)
    {
        SetItem(a);
    }

    public PickablePanel GetItem()
    {
        PickablePanel bearing = this.item;
        return bearing;
    }

    public void SetItem(PickablePanel a)
    {
        item = a;
    }

    public void Begin()
    {
        ItemCollection bnfb = AppBootstrap.GetMainForm().Scene.items;
        bnfb.Add(GetItem());
    }

    /// <summary>
    /// Removal comes before the publish, so message handlers see the scene without the panel.
    /// </summary>
    public void Advance()
    {
        ItemCollection bnfb = AppBootstrap.GetMainForm().Scene.items;
        bnfb.Remove(GetItem());
        EventBus ryg = MessageBus.GetInstance();
        ryg.Publish<ElementHolder>(new ElementHolder(GetItem()));
    }

    /// <summary>
    /// Reuses Begin, so the panel is back in the scene when its message is sent.
    /// </summary>
    public void Complete()
    {
        Begin();
        MessageBus.GetInstance().Publish<ElementHolder>(new ElementHolder(GetItem()));
    }

    public string GetStatusText()
    {
        return StringPool.GetString(313785289);
    }
}

/// <summary>
/// Wraps one panel and toggles whether it is in the main form's workspace panel collection. Begin
/// removes it, Advance adds it back, and Complete repeats Begin. After each change an ElementHolder
/// for the panel is published on the message bus. The status text is a pooled string followed by
/// the name of the panel's owner, so Owner must be non-null when it is read.
/// </summary>
internal sealed class ItemAddAction : Timestamp, IProgressReporter
{
    private PickablePanel _panel;

    public ItemAddAction(PickablePanel panel)
    {
        Target(panel);
    }

    public PickablePanel Target()
    {
        return _panel;
    }

    public void Target(PickablePanel panel)
    {
        _panel = panel;
    }

    public void Begin()
    {
        ItemCollection items = AppBootstrap.GetMainForm().Workspace.Panels;
        items.Remove(Target());
        EventBus bus = MessageBus.GetInstance();
        bus.Publish<ElementHolder>(new ElementHolder(Target()));
    }

    public void Advance()
    {
        ItemCollection items = AppBootstrap.GetMainForm().Workspace.Panels;
        items.Add(Target());
        EventBus bus = MessageBus.GetInstance();
        bus.Publish<ElementHolder>(new ElementHolder(Target()));
    }

    public void Complete()
    {
        Begin();
    }

    public string GetStatusText()
    {
        return StringPool.GetString(313783331) + Target().Owner.Name;
    }
}

/*
 * Holds one child item and the list it belongs to. Begin takes the item out of the list and queues
 * its Material with GlHelper, Advance puts it back, and Complete repeats Begin.
 */
using System.Collections.Generic;

internal sealed class ItemRemovalAction : Timestamp, IProgressReporter
{
    private ChildItem _object;

    private List<ChildItem> _objects;

    public ItemRemovalAction(ChildItem obje, List<ChildItem> objects)
    {
        Target(obje);
        Items(objects);
    }

    public ChildItem Target()
    {
        return _object;
    }

    public void Target(ChildItem obj)
    {
        _object = obj;
    }

    public List<ChildItem> Items()
    {
        return _objects;
    }

    public void Items(List<ChildItem> list)
    {
        _objects = list;
    }

    public void Begin()
    {
        // List.Remove drops only the first match and returns false without throwing if the item is
        // absent; the Material is queued either way.
        Items().Remove(Target());
        GlHelper.Enqueue(Target().Material);
    }

    public void Advance()
    {
        // Add appends at the end, so the item's earlier position in the list is not restored.
        Items().Add(Target());
    }

    public void Complete()
    {
        Begin();
    }

    public string GetStatusText()
    {
        return StringPool.GetString(313785342);
    }
}

/*
 * Holds triangles, with duplicate indexes removed, and applies them to the viewer's triangle
 * selection. Begin and Complete add them and publish them as the first ConnectionSet argument.
 * Advance removes them and publishes them as the second argument.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class DistinctItemSet : Timestamp, IProgressReporter
{
    private List<Triangle2> items;
    private bool isOriginal;
    public DistinctItemSet(List<Triangle2> newItems, bool _istOriginal) : base()
    {
        // Keeps the first triangle for each GetIndex value; for example, indices 4, 4, 9 leave two
        // items.
        SetItems(newItems.GroupBy(static i => i.GetIndex()).Select(static g => g.First()).ToList());
        isOriginal = _istOriginal;
    }

    public List<Triangle2> GetItems() => items;

    public void SetItems(List<Triangle2> newItems) => items = newItems;

    public void Begin()
    {
        // An original set skips the add on its first Begin only, because the flag is cleared here.
        if (isOriginal)
        {
            isOriginal = false;
        }
        else
        {
            AppBootstrap.GetMainForm().Viewer.selectionTriangles.AddItems(GetItems(), true);
        }
        MessageBus.GetInstance().Publish(new ConnectionSet(GetItems(), null));
    }

    public void Advance()
    {
        AppBootstrap.GetMainForm().Viewer.selectionTriangles.RemoveItemsByKey(GetItems());
        MessageBus.GetInstance().Publish(new ConnectionSet(null, GetItems()));
    }

    public void Complete()
    {
        Begin();
    }

    public string GetStatusText() => StringPool.GetString(313783420);
}

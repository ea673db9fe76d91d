using MiteZa.objects;
using System.Collections.Generic;

/// <summary>
/// Undoable removal of a scene item (a support, drainage hole, infill ...) from a part's child
/// list; the counterpart of ElementBinding.
/// </summary>
internal sealed class PartChange : Timestamp, IProgressReporter
{
    private StlModel stlObject;
    private SceneObject item;
    /// <summary>Position the item had in the child list, so undo puts it back in place.</summary>
    private int index = -1;

    public PartChange(StlModel stl, SceneObject sceneItem)
    {
        stlObject = stl;
        item = sceneItem;
    }

    public StlModel GetStlObject()
    {
        return stlObject;
    }

    public SceneObject GetItem()
    {
        return item;
    }

    /// <summary>
    /// Removes the item from the model's child list, then queues the model for saving and refresh.
    /// </summary>
    public void Begin()
    {
        List<SceneObject> list = stlObject.GetChildren2();
        index = list.IndexOf(item);
        list.Remove(item);
        PrintSession.ActiveDocument.AddPendingSave(stlObject);
        PrintSession.ActiveDocument.AddPendingUpdate(stlObject);
    }

    /// <summary>
    /// Undoes Begin by putting the item back where it was (at the end if it was not a child).
    /// </summary>
    public void Advance()
    {
        List<SceneObject> list = stlObject.GetChildren2();
        if (!list.Contains(item))
        {
            if (index >= 0 && index <= list.Count)
            {
                list.Insert(index, item);
            }
            else
            {
                list.Add(item);
            }
        }
        PrintSession.ActiveDocument.AddPendingSave(stlObject);
        PrintSession.ActiveDocument.AddPendingUpdate(stlObject);
    }

    /// <summary>
    /// Redo removes the item again.
    /// </summary>
    public void Complete()
    {
        Begin();
    }

    public string GetStatusText()
    {
        return item.Name + StringPool.GetString(313785307) + stlObject.Name;
    }
}

/*
 * Links one scene object to an STL model. Through its progress methods it adds the object to, or
 * removes it from, the list the model's GetChildren2 returns. After each change it queues the
 * model on the active document for both a save and an update.
 */
using MiteZa.objects;
using System.Collections.Generic;

internal sealed class ElementBinding : Timestamp, IProgressReporter
{
    private StlModel stlObject;
    private SceneObject item;

    public ElementBinding(StlModel stl, SceneObject sceneItem)
    {
        SetStlObject(stl);
        SetItem(sceneItem);
    }

    public StlModel GetStlObject()
    {
        return stlObject;
    }

    public void SetStlObject(StlModel stl)
    {
        stlObject = stl;
    }

    public SceneObject GetItem()
    {
        return item;
    }

    public void SetItem(SceneObject sceneItem)
    {
        item = sceneItem;
    }

    public void Begin()
    {
        // Begin and Advance mirror each other, and Complete repeats Begin. A List allows
        // duplicates, so running Begin twice without an Advance in between adds the item a second
        // time.
        List<SceneObject> list = GetStlObject().GetChildren2();
        list.Add(GetItem());
        PrintSession.ActiveDocument.AddPendingSave(GetStlObject());
        PrintSession.ActiveDocument.AddPendingUpdate(GetStlObject());
    }

    public void Advance()
    {
        List<SceneObject> list = GetStlObject().GetChildren2();
        list.Remove(GetItem());
        PrintSession.ActiveDocument.AddPendingSave(GetStlObject());
        PrintSession.ActiveDocument.AddPendingUpdate(GetStlObject());
    }

    public void Complete()
    {
        Begin();
    }

    public string GetStatusText()
    {
        // The status text is the item's name, then a pooled string, then the model's name.
        string text = GetItem().Name + StringPool.GetString(313785307) + GetStlObject().Name;
        return text;
    }
}

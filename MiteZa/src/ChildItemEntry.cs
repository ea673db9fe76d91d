/*
 * Adds its owner to the child list when it begins or completes and removes the owner when it
 * advances. Each Begin or Complete appends the owner again, and each Advance removes only the
 * first match it finds.
 */
using System.Collections.Generic;

internal sealed class ChildItemEntry(
    ChildItem initialOwner,
    List<ChildItem> initialChildren) : Timestamp, IProgressReporter
{
    private ChildItem owner = initialOwner;

    private List<ChildItem> children = initialChildren;

    public ChildItem GetOwner()
    {
        return owner;
    }

    public void SetOwner(ChildItem value)
    {
        owner = value;
    }

    public List<ChildItem> GetChildren()
    {
        return children;
    }

    public void SetChildren(List<ChildItem> value)
    {
        children = value;
    }

    public void Begin()
    {
        GetChildren().Add(GetOwner());
    }

    public void Advance()
    {
        GetChildren().Remove(GetOwner());
        // After removing the owner, its Material is passed to GlHelper.Enqueue.
        GlHelper.Enqueue(GetOwner().Material);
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

/*
 * A support menu command that, when triggered, tries to make a non-blocking action item the
 * session's active tool. If PrintSession accepts it, the command highlights itself and becomes
 * active. OnFinished, given as the item's callback, clears the active state again. When the main
 * form's active tool is a FloorPlanner, it opens a resource under the same pooled string used as
 * the tag and attaches a new FloorPlanner built on it.
 */
using System;

[MenuItem(CommandCategory.Supports, "With the shell copy command for supports you can copy supports over one or more disjoint shells. The algoritm figures out shell orientation automatically based on best fit. This works ideal for chains/prongs and other repetitive patterns.", 0)]
internal sealed class ShellSupportCopyCommand : DocumentBase
{
    public ShellSupportCopyCommand() : base(           StringPool.GetString(313600253)
        )
    {
        SetTag(StringPool.GetString(313732150));
        SetDescription(StringPool.GetString(313709459));
        SetItemType(typeof(CrossedLinesIcon));
        DefaultHeight = 1038;
        SetCategory(ResourceStrings.LocalizedString066());
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString2902();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString2912();
    }

    protected override void OnChanged(EventArgs e)
    {
        var owner = new ActionMenuItem(ResourceStrings.LocalizedString2902(), OnFinished, null);
        owner.SetIsBlocking(false);
        // Nothing is highlighted or opened when the session refuses the new tool.
        if (PrintSession.SetActiveTool(owner, false))
        {
            SetHighlighted(true);
            SetActive(true);
            if (AppBootstrap.GetMainForm().IsActiveToolType<FloorPlanner>())
            {
                // The same string id is used for SetTag in the constructor.
                var fld = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313732150), false);
                var csel = new FloorPlanner(fld);
                Attach(csel, fld);

            }
        }
    }

    public void OnFinished()
    {
        SetActive(false);
    }
}

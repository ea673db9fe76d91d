/*
 * Menu action that, when changed, passes the current machine's BuildTableDistanceLow to
 * ApplyScaleToVisible. It is frozen, targets PolylineScene items, and uses the same pooled text
 * for its tag and description.
 */
using System;

[MenuItem(CommandCategory.Move, "This button allows you to quickly move your object to a fixed height from the build platform. You can use absolute translation if you need another specific amount.", 0)]
internal sealed class MoveToHeightAction : ObjectAdjustAction
{
    public MoveToHeightAction() : base(StringPool.GetString(313774863))
    {
        this.SetTag(StringPool.GetString(313692526));
        this.SetDescription(StringPool.GetString(313692526));
        this.SetFrozen(true);
        this.SetItemType(typeof(PolylineScene));
        this.SetCategory(ResourceStrings.ResourceText191());
    }
    public override string GetToolName()
    {
        return ResourceStrings.ResourceText197();
    }
    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceText197();
    }
    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
        // The base handler runs first, and the machine value is read fresh on every change.
        this.ApplyScaleToVisible(PrintSession.GetCurrentMachine().BuildTableDistanceLow);
    }
}

/*
 * Defines a move-menu tool whose change handler runs ApplyScaleToVisible with 0.0 after the base
 * handling. Its tag and description use the same pooled string, and its name and description
 * return the same resource text.
 */
using System;

[MenuItem(CommandCategory.Move, "This button allows you to quickly move your object to a fixed height from the build platform. You can use absolute translation if you need another specific amount.")]
internal sealed class MoveToHeightTool : ObjectAdjustAction
{
    public MoveToHeightTool() : base(StringPool.GetString(313774911))
    {
        base.SetTag(StringPool.GetString(313692510));
        SetDescription(StringPool.GetString(313692510));
        SetItemType(typeof(TriangleSymbol));
        SetCategory(ResourceStrings.ResourceText191());
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName()
    {
        return ResourceStrings.ResourceText198();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceText198();
    }


    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);

        // The argument is always the constant 0.0F; nothing from the event argument is used.
        ApplyScaleToVisible(0.0F);
    }
}

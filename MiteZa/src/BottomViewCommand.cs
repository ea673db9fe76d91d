/*
 * Menu command for the bottom view: when triggered it disables the toolbar items, marks itself
 * active, sets the session's support mode to the bottom view and turns the main canvas toward the
 * negated up axis.
 */
using System;

[MenuItem(CommandCategory.View, "Switch the view to bottom view.", 0)]
internal sealed class BottomViewCommand : ToolWindowBase
{
    public BottomViewCommand() : base(StringPool.GetString(313774500))
    {
        SetTag(StringPool.GetString(313722557));
        SetDescription(StringPool.GetString(313722557));
        SetKey(MiteZa.fservices.KeyService.FKey.Escape | MiteZa.fservices.KeyService.FKey.A | MiteZa.fservices.KeyService.FKey.Control);
        SetItemType(typeof(RotatedPatternDrawing));
    }

    public override string GetToolName()
    {
        return ResourceStrings.GetText192();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.GetText192();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        DisableToolbarItems();
        SetActive(true);
        PrintSession.SupportMode = ViewMode2.Bottom;
        // The negated up vector is the axis the canvas turns to, which is what gives the view from
        // below rather than from above.
        AppBootstrap.GetMainForm().Canvas.RotateToAxis(-Vector32.Up);
    }
}

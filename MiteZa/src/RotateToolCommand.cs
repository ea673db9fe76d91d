using System;

/// <summary>
/// Rotates the selected parts with the gumball's rotation discs: the gumball is put on the
/// selection with its translate and scale handles off. Rotation stays off where the selection does
/// not allow it (RecalculateCenter narrows the handles, e.g. for parts with supports).
/// </summary>
internal sealed class RotateToolCommand : DocumentBase
{
    public RotateToolCommand() : base(nameof(ToolbarCommands.RotateTool))
    {
        SetTag(nameof(ToolbarCommands.RotateTool));
        SetDescription(nameof(ToolbarCommands.RotateTool));
        SetItemType(typeof(ArcGlyph));
        SetCategory(ResourceStrings.GetString073());
    }

    public override string GetToolName() { return nameof(ToolbarCommands.RotateTool); }
    public override string GetToolDescription() { return nameof(ToolbarCommands.RotateTool); }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);

        if (!SelectionHelper.SelectOneOrWarn(false))
            return;

        // Centres the gumball on the selection and keeps only the handles every selected part
        // allows; then the move arrows, plane squares and scale arrow are switched off.
        PrintSession.History.RecalculateCenter();
        PrintSession.History.Gizmo.SetTransforms(false);
        PrintSession.History.Gizmo.ShowScale = false;
        PrintSession.History.Gizmo.LockAxes = false;
    }
}

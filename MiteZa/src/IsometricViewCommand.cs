/*
 * A menu command that switches the print session's view to an isometric setup sized from the
 * current machine. When the command fires, OnChanged disables toolbar items, marks the command
 * active and calls ApplyViewSettings with no overrides. ApplyViewSettings writes camera values
 * into PrintSession and then publishes a ToggleOptions message. Optional pan and rotation
 * arguments replace the computed defaults.
 */
using System;
using MiteZa.fservices;

[MenuItem(CommandCategory.View, "Switch the view to isometric perspective. Isometric perspective is a view without any perspective. It allows you to see your objects in \r\na direction of choice 'flat'", 0)]
internal sealed class IsometricViewCommand : ToolWindowBase
{
    public IsometricViewCommand() : base(           StringPool.GetString(313774339)
        )
    {
        SetTag(StringPool.GetString(313728321));
        SetDescription(StringPool.GetString(313690152));
        SetItemType(typeof(TimedRangeCommand));
        SetKey(KeyService.FKey.F7 | KeyService.FKey.A | KeyService.FKey.Alt);
        SetLocked(false);
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString258();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString259();
    }

    override protected void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        DisableToolbarItems();
        SetActive(true);
        ApplyViewSettings(null, null);
    }
    public void ApplyViewSettings(Vector32? pan, Vector32? rot)
    {
        // Returning here matters because every later line dereferences GetCurrentMachine() again.
        if (PrintSession.GetCurrentMachine() == null)
            return;
        PrintSession.SupportMode = ViewMode2.Isometric;
        PrintSession.ScaleX = 1.0f;
        PrintSession.ScaleY = 1.0f;
        // With a machine SizeX of 200 the camera distance becomes 400.
        PrintSession.CameraDistance = 2*PrintSession.GetCurrentMachine().SizeX;
        // Example: SizeX 200, SizeY 100 and SizeZ 150 give (-600, -300, 150).
        PrintSession.SliceTop = new Vector32(
            -3*PrintSession.GetCurrentMachine().SizeX,
            -3*PrintSession.GetCurrentMachine().SizeY,
            PrintSession.GetCurrentMachine().SizeZ
            );
        // A supplied pan replaces the computed SliceTop outright rather than offsetting it.
        if (pan != null)
            PrintSession.SliceTop = (Vector32)pan;
        PrintSession.SliceBottom = Vector32.Up;
        PrintSession.MinPoint = Vector32.Zero;
        // A supplied rotation likewise replaces the zero MinPoint outright.
        if (rot != null)
            PrintSession.MinPoint = (Vector32)rot;
        MessageBus.GetInstance().Publish(new ToggleOptions(true, false,true, true, false, true));
    }

}

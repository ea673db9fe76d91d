/*
 * Registers a document tool whose change handler puts the paint tool into editing mode. An already
 * active paint tool is switched in place. Otherwise a new paint tool is made active, and the
 * options toggle message is published only if that activation succeeds.
 */
using SkiaSharp;
using System;

internal sealed class DeviceStatusTool : DocumentBase
{
    public DeviceStatusTool() : base(StringPool.GetString(313594693))
    {
        SetTag(StringPool.GetString(313726538));
        SetDescription(StringPool.GetString(313726538));
        SetItemType(typeof(PolygonWithRedLines));
        SetCategory(ResourceStrings.ResourceString313708146());
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString0092();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString0092();
    }

    protected override void OnChanged(EventArgs echoArgs)
    {
        base.OnChanged(echoArgs);

        if (PrintSession.IsActiveTool(typeof(PaintToolController)))
            ((PaintToolController)PrintSession.ActiveTool).ApplyMode(DeviceRole.Editing);
        else
            if (PrintSession.SetActiveTool(new PaintToolController(DeviceRole.Editing, null, null), false))
            MessageBus.GetInstance().Publish(new ToggleOptions(true, true, false, true, false, true));
    }
}

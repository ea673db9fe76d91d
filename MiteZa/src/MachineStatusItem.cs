/*
 * Registers a tool item whose tag and description share one pooled string, with a triangle icon
 * shape. Name and tool description both return the same localized string. A change puts a
 * PaintToolController in DeviceRole.Default mode, reusing the active one when present.
 */
using System;

internal sealed class MachineStatusItem : DocumentBase
{
    public MachineStatusItem() : base(StringPool.GetString(313594627))
    {
        SetTag(StringPool.GetString(313726567));
        SetDescription(StringPool.GetString(313726567));
        SetItemType(typeof(TriangleIconShape));
        SetCategory(ResourceStrings.ResourceString313708146());
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString0112();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString0112();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // Reuses the active controller by switching its mode. Only a successful activation of a
        // new controller publishes the ToggleOptions message.
        if (PrintSession.IsActiveTool(typeof(PaintToolController)))
        {
            ((PaintToolController)PrintSession.ActiveTool).ApplyMode(DeviceRole.Default);
            return;
        }
        if (PrintSession.SetActiveTool(new PaintToolController(DeviceRole.Default, null, null), false))
        {
            MessageBus.GetInstance().Publish(new ToggleOptions(true, true, false, true, false, true));
        }
    }
}

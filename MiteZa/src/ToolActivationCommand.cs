/*
 * Adds a command that switches the session to a painter-mode PaintToolController. If that tool is
 * already active, only its mode is set. Otherwise a new controller is activated, and a
 * ToggleOptions message is published if activation succeeds.
 */
using System;

sealed class ToolActivationCommand : DocumentBase
{
  public ToolActivationCommand() : base(StringPool.GetString(313594729))
  {
    this.SetTag(StringPool.GetString(313707225));
    this.SetDescription(StringPool.GetString(313707225));
    this.SetItemType(typeof(TriangleSceneSetup));
    this.SetCategory(ResourceStrings.ResourceString313708146());
  }

  public override string GetToolName()
  {
    return ResourceStrings.LocalizedString0082();
  }

  public override string GetToolDescription()
  {
    return ResourceStrings.LocalizedString0082();
  }

  protected override void OnChanged(EventArgs e)
  {
    base.OnChanged(e);

    // Because of the early return, no ToggleOptions message is published when the tool is already
    // active.
    if (PrintSession.IsActiveTool(typeof(PaintToolController)))
    {
      ((PaintToolController)PrintSession.ActiveTool).ApplyMode(DeviceRole.Painter);
      return;
    }

    if (PrintSession.SetActiveTool(new PaintToolController(DeviceRole.Painter, null, null), false))
    {
      MessageBus.GetInstance().Publish(new ToggleOptions(true, true, false, true, false, true));
    }
  }
}

/*
 * Adds a command that runs enter and exit callbacks given by the caller. Its display name joins
 * the given name with a formatted group part. After activation it listens for PlacedItem messages
 * and posts a selection at a point derived from each item's target. With a positive groupIndex, it
 * also runs the enter callback and re-registers screen types once the canvas item count equals
 * that index.
 */
using System;

sealed class ToolbarCommand : ActionCommandBase
{
  public int groupIndex;

  /// <summary>
  /// A groupIndex of 0 or less formats a fixed string in place of the number.
  /// </summary>
  public ToolbarCommand(string name, Action onEnter, Action onExit, bool enabled = true, int groupIndex = 0)
    : base(string.Concat(name, StringPool.GetString(313757252), string.Format(ResourceStrings.ResourceString313706801(), groupIndex > 0 ? (object)groupIndex : StringPool.GetString(313769689))), true, enabled, true)
  {
    this.SetOnEnter(onEnter);
    this.SetOnExit(onExit);
    this.groupIndex = groupIndex;
    this.SetIsLoading(true);
    this.SetIsOverlay(false);
  }

  public void HandleSelection(PlacedItem item)
  {
    Vector32 point = GeometryMath.RayLineIntersection(item.Target, Vector32.Up, Vector32.Zero);
    PrintSession.ActiveDocument.Execute(new ItemSelectionNotifier(new PickablePanel(point, 0.5f)), false);
    if (groupIndex > 0)
    {
      if (AppBootstrap.GetMainForm().Canvas.items.GetCount() == groupIndex)
      {
        GetOnEnter()?.Invoke();
        AppBootstrap.GetMainForm().Canvas.RegisterScreenTypes();
      }
    }
  }

  public override void ApplyChanges()
  {
    GetOnEnter()?.Invoke();
    AppBootstrap.GetMainForm().Canvas.RegisterScreenTypes();
    AppBootstrap.GetMainForm().Canvas.ResetScene();
  }

  public override void Activate()
  {
    base.Activate();
    MessageBus.GetInstance().Subscribe<PlacedItem>(new Action<PlacedItem>(HandleSelection), GetId());
  }

  public override void Deactivate(bool force)
  {
    base.Deactivate(force);
    GetOnExit()?.Invoke();
  }
}

/*
 * Clears the selection in a way that depends on the active tool, and can publish toggle options
 * afterwards. The menu entry routes to the shared ToolbarCommands.DeselectAll instance, not to
 * this one.
 */
using System;

[MenuItem("Deselect all", CommandCategory.Edit, "Deselect all selected objects.", 0)]
internal sealed class DeselectAllCommand : DocumentBase
{
  public DeselectAllCommand()
    : base(StringPool.GetString(313774436))
  {
    this.SetTag(StringPool.GetString(313742484));
    this.SetDescription(StringPool.GetString(313742484));
    this.SetKey(MiteZa.fservices.KeyService.FKey.Escape | MiteZa.fservices.KeyService.FKey.F1 | MiteZa.fservices.KeyService.FKey.A | MiteZa.fservices.KeyService.FKey.Control);
    this.SetHidden(true);
    this.SetFrozen(true);
    this.SetItemType(typeof (ShapeSampleScene));
    this.SetCategory(ResourceStrings.ResourceString313708146());
    this.SetDeletable(false);
    this.SetDraggable(false);
  }

  public override string GetToolName() => ResourceStrings.ResourceString107();

  public override string GetToolDescription() => ResourceStrings.ResourceString107();

  protected override void OnChanged(EventArgs e)
  {
    base.OnChanged(e);
    ToolbarCommands.DeselectAll.ClearSelection(true);
  }

  public void ClearSelection(bool recordLinkChanged)
  {
    // PasteCount is reset on every call, whichever branch runs.
    PasteCommand.PasteCount = 0;
    if (PrintSession.IsActiveTool(typeof (SelectItemsCommand)))
    {
      // num counts every support part visited, not only the selected ones, so
      // ObjectsChangedMessage goes out whenever any model has support parts.
      int num = 0;
      foreach (StlModel model in PrintSession.Models)
      {
        if (model.supportModel != null)
        {
          foreach (Part2 part in model.supportModel.GetChildren())
          {
            part.SetSelected(false);
            ++num;
          }
        }
      }
      if (num > 0)
        MessageBus.GetInstance().Publish<ObjectsChangedMessage>(new ObjectsChangedMessage());
    }
    else
    {
      // Outside the select-items tool, models, their children, linked copies and helper tips are
      // cleared and markers are reset. The history selection is also cleared, and a
      // SelectionChangedMessage is queued through EnqueueUnique.
      foreach (StlModel model in PrintSession.Models)
      {
        model.HideForLayer(0U);
        foreach (SceneObject child in model.GetChildren2())
          child.HideForLayer(0U);
      }
      foreach (PrintJob marker in PrintSession.Markers)
        marker.Reset();
      foreach (MiteZa.fobject.FLinkedCopy linkedCopy in PrintSession.LinkedCopies)
        linkedCopy.HideForLayer(0U);
      // Helper tips are skipped when there is no main form.
      if (AppBootstrap.GetMainForm() != null)
      {
        foreach (HelperTip helperTip in AppBootstrap.GetMainForm().Viewport.HelperTips)
          helperTip.SetActive(false);
      }
      PrintSession.History.ClearSelection();
      MessageBus.GetInstance().EnqueueUnique<SelectionChangedMessage>(new SelectionChangedMessage());
    }
    // recordLinkChanged only decides whether ToggleOptions is published; either branch has already
    // run.
    if (!recordLinkChanged)
      return;
    MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, true, false, true, false, true));
  }
}

/*
 * Ctrl+A command whose change handler first clears the current selection and then acts according
 * to the active tool. When the item-selection tool is active, it selects every child of each
 * enabled model's support structure. Otherwise it calls ShowForLayer(0) on visible plain models
 * and on visible linked copies. Both paths end by publishing a ToggleOptions message.
 */
using MiteZa.fobject;
using MiteZa.objects;
using System;
using System.Linq;

[MenuItem("Select all", CommandCategory.Edit, "Select all parts on the build platform.", 0)]
internal sealed class SelectAllAction : DocumentBase
{
    /// <summary>
    /// Bound to Ctrl+A, hidden, and neither deletable nor draggable.
    /// </summary>
    public SelectAllAction() : base(StringPool.GetString(313774461))
    {
        this.SetTag(StringPool.GetString(313726380));
        this.SetDescription(StringPool.GetString(313726380));
        this.SetKey(MiteZa.fservices.KeyService.FKey.A | MiteZa.fservices.KeyService.FKey.Control);
        this.SetHidden(true);
        this.SetItemType(typeof(CalibrationLayout));
        this.SetCategory(ResourceStrings.ResourceString313708146());
        this.SetDeletable(false);
        this.SetDraggable(false);
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString313726380();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString313726380();
    }
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // Clearing first means the result holds only what this handler marks.
        ToolbarCommands.DeselectAll.ClearSelection(false);

        if (PrintSession.IsActiveTool(typeof(SelectItemsCommand)))
            {
                var counter = 0;
                foreach (StlModel stl in PrintSession.GetEnabledModels())
                {
                    // Models without a support structure are skipped.
                    if (stl.supportModel != null)
                    {
                        foreach (Part2 wu in stl.supportModel.GetChildren())
                        {
                            wu.SetSelected(true);
                            counter++;
                        }
                    }
                }
                    
                // ObjectsChangedMessage is published only if at least one support child was
                // selected.
                if(counter > 0)
                {MessageBus.GetInstance().Publish<ObjectsChangedMessage>(new ObjectsChangedMessage());}
            }
            else
            {      
                // Only visible models whose mode is ObjectKind.None are included.
                foreach (var stl in PrintSession.Models.Where(x => x.IsVisible && x.GetMode() == ObjectKind.None))
                {
                    stl.ShowForLayer(0);
                }

                foreach (var hello in PrintSession.LinkedCopies.Where(x => x.IsVisible))
                {
                    hello.ShowForLayer(0);
                }

                MessageBus.GetInstance().EnqueueUnique<SelectionChangedMessage>(new SelectionChangedMessage());
            }
        // This is sent on both paths, after the path-specific message.
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, true, false, true, false, true));
    }
}

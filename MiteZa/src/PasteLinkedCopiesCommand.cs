/*
 * Defines a hidden, non-draggable edit command that places one linked copy beside each stale
 * model. When triggered, it measures the stale models' combined bounding box and offsets every
 * copy along one axis by 1.1 times the box's shorter horizontal side. All copies are recorded as
 * one undoable action. The busy indicator stays shown until then, and the option toggles and a
 * selection change are announced last.
 */
using System;
using System.Linq;

using MiteZa.fservices.KeyService;
using MiteZa.objects;
using MiteZa.fobject;

[MenuItem("Paste as linked copies", CommandCategory.Edit, "Will paste the items copied to the clipboard to the build platform as linked copies.", 0)]
internal sealed class PasteLinkedCopiesCommand : DocumentBase
{
    /// <summary>
    /// Static and reset to 1 on every trigger; multiplies both offset components, so each copy's
    /// offset equals the computed spacing.
    /// </summary>
    public static int CopyScale;

    public PasteLinkedCopiesCommand() : base("Paste as linked copies")
    {
        SetTag("Paste as linked copies");
        SetDescription(StringPool.GetString(313696838));
        SetItemType(typeof(DefaultShapeSet));
        SetKey(FKey.Escape | FKey.F3 | FKey.F15 | FKey.A | FKey.Shift);
        SetHidden(true);
        DefaultHeight = 1038;
        SetCategory(ResourceStrings.GetText316());
        SetDraggable(false);
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString313696862();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString313696838();
    }

    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
        CopyScale = 1;

        // Gathers every copy so that a single undo removes them all.
        CompositeNode act = new CompositeNode();
        SelectionHelper.ShowBusy();
        // Uses the same GetIsStale filter as the loop below, so the spacing fits exactly the
        // models being copied.
        BoundingBox3 bounds = new BoundingBox3(PrintSession.Models.Where(@do => @do.GetIsStale()).ToList(), true);
        float pitch = 0f;
        float scaleFactor = 0f;
        // Only one of the two values becomes nonzero. For a 40 by 20 box, pitch = 22 and the
        // offset is (0, 22, 0). A box with equal sides takes the else branch and shifts along X.
        if (bounds.Size().VectorX > bounds.Size().VectorY)
        {
            pitch = bounds.Size().VectorY * 1.1f;
        }
        else
        {
            scaleFactor = bounds.Size().VectorX * 1.1f;
        }

        foreach (StlModel i in PrintSession.Models.Where(@do => @do.GetIsStale()))
        {
            var linkedCopy = new FLinkedCopy(i, new Vector32(PasteLinkedCopiesCommand.CopyScale * scaleFactor, PasteLinkedCopiesCommand.CopyScale * pitch, 0f));
            act.Add(new LinkedCopyItem2(linkedCopy));
        }
        // With no stale models nothing is recorded, so no empty action enters the history.
        if (act.HasChildren())
        {
            PrintSession.ActiveDocument.RecordAction(act, false);
        }

        SelectionHelper.HideBusy();
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, true, false, true, false, true));
        MessageBus.GetInstance().EnqueueUnique<SelectionChangedMessage>(new SelectionChangedMessage());
    }
}

/*
 * A hidden edit command. When triggered, it clones each stale model, and each stale linked copy
 * whose original model is still in the session. Each clone is shifted sideways by an offset that
 * grows with the number of pastes, and all clones run as one composite action on the active
 * document. A busy indicator wraps the work.
 */
using MiteZa.fobject;
using MiteZa.fservices.KeyService;
using MiteZa.objects;
using System;
using System.Linq;

[MenuItem("Paste", CommandCategory.Edit, "Will paste the items copied to the clipboard to the build platform.", 0)]
internal sealed class PasteCommand : DocumentBase
{
    /// <summary>
    /// The count is shared by all instances, so each paste shifts its clones one step further than
    /// the last.
    /// </summary>
    public static int PasteCount = 0;

    public PasteCommand() : base(StringPool.GetString(313774287))
    {
        SetTag(StringPool.GetString(313727432));
        SetDescription(StringPool.GetString(313727432));
        SetItemType(typeof(PasteGlyph));
        SetKey(FKey.Escape | FKey.F3 | FKey.F15 | FKey.A | FKey.Control);
        SetHidden(true);
        SetCategory(ResourceStrings.GetText316());
        SetDraggable(false);
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString313727432();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString313727432();
    }

    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
        PasteCount++;
        CompositeNode group = new CompositeNode();
        SelectionHelper.ShowBusy();
        // The offset step comes from the bounds of the stale models, widened by the outline of
        // each stale linked copy.
        var stls = new BoundingBox3(PrintSession.Models.Where(s => s.GetIsStale()).ToList(), true);

        foreach (FLinkedCopy lc in PrintSession.LinkedCopies.Where(l => l.GetIsStale()))
        {
            stls.Union(lc.CreateOutline(true));
        }

        // The shift is along one axis only. For example, a 40 by 20 extent gives addX = 20 * 1.1 =
        // 22 and addZ = 0.
        float addX = 0, addZ = 0;
        if (stls.Size().VectorX > stls.Size().VectorY)
        {
            addX = stls.Size().VectorY * 1.1f;
        }
        else
        {
            addZ = stls.Size().VectorX * 1.1f;
        }
        foreach (StlModel loadedStl in PrintSession.Models.Where(s => s.GetIsStale()))
        {
            StlModel fstl = loadedStl.Clone3();
            fstl.HideForLayer(0);

            // On the third paste with addX 22, the second argument is 66.
            fstl.ScaleChildren(
                addZ * PasteCount,
                addX * PasteCount,
                0);

            group.Add(new SelectedStlItem(fstl));
        }
        foreach (FLinkedCopy loadedStl in PrintSession.LinkedCopies.Where(l => l.GetIsStale()))
        {
            FLinkedCopy nStl = loadedStl.Clone2();
            // SingleOrDefault throws if several models share the original id, and a copy without
            // its original is skipped.
            var lstl = (PrintSession.Models.SingleOrDefault(s => s.Id.Equals(loadedStl.GetOriginalId())));
            if (lstl != null)
            {
                nStl.HideForLayer(0);

                nStl.ScaleChildren(
                    addZ * PasteCount,
                    addX * PasteCount,
                    0);
                group.Add(new LinkedCopyItem2(nStl));
            }
        }
        // When nothing was cloned, no action is executed.
        if (group.HasChildren())
        {
            PrintSession.ActiveDocument.Execute(group, false);
        }

        SelectionHelper.HideBusy();
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, true, false, true, false, true));
    }
}

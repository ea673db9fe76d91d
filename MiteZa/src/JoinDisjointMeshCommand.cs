/*
 * Joins the visible models into one part. After the selection checks it collects every
 * ConnectedMesh child of each visible model and queues a StoreItemCommand for each model. It then
 * merges the collected meshes into one ConnectedMesh, wraps the result in a new StlModel and
 * queues it as a selected item. The whole change runs through one composite on the active
 * document.
 */
using OpenTK;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

[MenuItem(CommandCategory.Mesh, "\r\nThe join disjoint mesh command joins multiple parts in 1 single part. You can use this for example after first splitting your part; editing and then joining it together again. Please note that this can't be run on parts with supports or other attached objects.\r\n", 0)]
internal sealed class JoinDisjointMeshCommand : DocumentBase
{
    public JoinDisjointMeshCommand() : base(StringPool.GetString(313781360))
    {
        SetTag(StringPool.GetString(313728500));
        SetDescription(StringPool.GetString(313728500));
        SetItemType(typeof(MarkerLayout));
        SetCategory(ResourceStrings.ResourceString185());
    }

    public override string GetToolName() { return ResourceStrings.LocalizedString270(); }
    public override string GetToolDescription() { return ResourceStrings.LocalizedString270(); }
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);

        // Returns before anything is queued or the busy indicator is shown when the
        // multiple-selection check or the item validation fails.
        if (!SelectionHelper.SelectMultipleOrWarn(false))
            return;

        var items = PrintSession.GetVisibleModels();
        if (!SelectionHelper.ReportInvalidItems(items, false))
            return;

        SelectionHelper.ShowBusy();

        var handler = new CompositeNode();

        List<FoldableMesh> gluing = new List<FoldableMesh>();
        // First throws when no session model reports GetIsStale() true; this happens before any
        // command is queued.
        string name = PrintSession.Models.Where(a => a.GetIsStale()).First().Name;
        // Stays black only when no ConnectedMesh child is found; otherwise each match overwrites
        // it, so the last match in model order sets the merged colour.
        SKColor glue = SKColors.Black;

        foreach (var item in items)
        {
            foreach (FoldableMesh chil in item.GetChildren())
            {
                if (chil is ConnectedMesh)
                {
                    glue = chil.GetColor();
                    gluing.Add(chil);
                }
            }
            handler.Add(new StoreItemCommand(item));
        }

        ConnectedMesh resmesh = ConnectedMesh.MergeMeshes(gluing, glue);
        resmesh.BuildCreaseEdges(30, 30, false);
        StlModel aa = new StlModel(name, resmesh);
        handler.Add(new SelectedStlItem(aa));
        // The store commands and the new item are passed to a single Execute call as one composite
        // command.
        PrintSession.ActiveDocument.Execute(handler, false);
        SelectionHelper.HideBusy();
    }
}

using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Combines the selected parts into one part. Unlike JoinDisjointMeshCommand, which keeps the
/// shells apart (ConnectedMesh.MergeMeshes), the combined mesh has its shared vertices welded
/// (ConnectedMesh.CombineMeshes). Runs as one undo step.
/// </summary>
internal sealed class MeshCombineCommand : DocumentBase
{
    public MeshCombineCommand() : base(nameof(ToolbarCommands.MeshCombine))
    {
        SetTag(nameof(ToolbarCommands.MeshCombine));
        SetDescription(nameof(ToolbarCommands.MeshCombine));
        SetItemType(typeof(MarkerLayout));
        SetCategory(ResourceStrings.ResourceString185());
    }

    public override string GetToolName() { return nameof(ToolbarCommands.MeshCombine); }
    public override string GetToolDescription() { return nameof(ToolbarCommands.MeshCombine); }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);

        // Stops here unless the selection check passes.
        if (!SelectionHelper.SelectMultipleOrWarn(false))
            return;

        var items = PrintSession.GetVisibleModels();
        if (!SelectionHelper.ReportInvalidItems(items, false))
            return;

        SelectionHelper.ShowBusy();

        var handler = new CompositeNode();
        List<FoldableMesh> parts = new List<FoldableMesh>();
        // The combined part takes the name of the first visible model.
        string name = items.First().Name;
        // The last ConnectedMesh child visited sets the colour; black stays only when no child is
        // a ConnectedMesh.
        SKColor color = SKColors.Black;
        foreach (var item in items)
        {
            foreach (FoldableMesh child in item.GetChildren())
            {
                if (child is ConnectedMesh)
                {
                    color = child.GetColor();
                    parts.Add(child);
                }
            }
            // Every visible model gets a StoreItemCommand, including models with no ConnectedMesh
            // child.
            handler.Add(new StoreItemCommand(item));
        }

        ConnectedMesh combined = ConnectedMesh.CombineMeshes(parts, color);
        handler.Add(new SelectedStlItem(new StlModel(name, combined)));
        // The store commands and the new model share one CompositeNode and run in a single
        // Execute.
        PrintSession.ActiveDocument.Execute(handler, false);
        SelectionHelper.HideBusy();
    }
}

/*
 * Gives every model in the current view a new attached-object node with default settings and runs
 * the whole batch as one composite command. Before adding the new node, any model that already
 * holds one is paired with its first existing node in a PartChange.
 */
using System.Linq;

internal sealed class AttachObjectsCommand : DocumentBase
{
    public AttachObjectsCommand()
        : base(StringPool.GetString(313601795))
    {
        SetTag(StringPool.GetString(313691163));
        SetDescription(StringPool.GetString(313691163));
        SetItemType(typeof(SupportBeamLayout));
    }

    protected override void OnChanged(System.EventArgs e)
    {
        base.OnChanged(e);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString214();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString214();
    }

    public void AttachObjects()
    {
        var undoRedoPackage = new CompositeNode();
        foreach (var mesh in PrintSession.GetModelsForView())
        {
            // A model that already has a TrackRenderNode child gets a PartChange for the first
            // such child, added ahead of the new binding.
            var existingAttachedObjects = mesh.GetChildren2();
            if (existingAttachedObjects.Where((SceneObject item) => item is TrackRenderNode).Count() > 0)
            {
                var existingCutSettings = (TrackRenderNode)mesh.GetChildren2().Where((SceneObject item) => item is TrackRenderNode).FirstOrDefault();
                undoRedoPackage.Add(new PartChange(mesh, existingCutSettings));
            }
            // Every model in view gets a new node with fresh default settings, whether or not it
            // already had one.
            var cutSettings = new TrackRenderNode(ResourceStrings.LocalizedString214(), mesh, new MiteZa.objects.FAttachedObjectSettings());
            undoRedoPackage.Add(new ElementBinding(mesh, cutSettings));
        }

        // With no models in view the composite stays empty and nothing is executed.
        if (undoRedoPackage.HasChildren())
        {
            PrintSession.ActiveDocument.Execute(undoRedoPackage, false);
        }
    }
}

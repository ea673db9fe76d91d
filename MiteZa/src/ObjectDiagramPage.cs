/*
 * Rebuilds the document's scene on every change: each visible model gets a scene object holding
 * one mesh merged from all its parts in the node-line color, and the model is bound to that
 * object. The constructor only sets the page's tag, description, item type and category.
 */
using System;
using System.Linq;
using MiteZa.objects;

internal sealed class ObjectDiagramPage : ToolWindowBase
{
    public ObjectDiagramPage() : base(StringPool.GetString(313601823))
    {
        SetTag(StringPool.GetString(313745856));
        SetDescription(StringPool.GetString(313745856));
        SetItemType(typeof(SingleSupportPreview));
        SetCategory(ResourceStrings.ResourceString185());
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString015();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString015();
    }

    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
        CompositeNode root = new CompositeNode();
        SceneObject sceneObject;
        ConnectedMesh mesh;
        foreach (StlModel model in PrintSession.GetVisibleModels())
        {
            mesh = ConnectedMesh.CombineMeshes(model.GetAllParts(false).ToList<FoldableMesh>(), PrintSession.GetAppSettings().NodeLineColor);
            sceneObject = new SceneObject(model, new FAttachedObjectSettings(), ResourceStrings.LocalizedString2522());
            sceneObject.GetChildren().Add(mesh);
            root.Add(new ElementBinding(model, sceneObject));
        }
        // Collecting every binding in one CompositeNode makes the document record them as a single
        // action, and an empty node is still recorded when no models are visible.
        PrintSession.ActiveDocument.RecordAction(root, false);
    }
}

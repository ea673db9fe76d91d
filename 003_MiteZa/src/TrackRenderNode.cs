using MiteZa.objects;

/// <summary>
/// The plain attached object AttachObjectsCommand hangs on each model: a named SceneObject that
/// carries the given attached-object settings and nothing of its own.
/// </summary>
internal sealed class TrackRenderNode : SceneObject
{
    public TrackRenderNode()
    {
    }

    public TrackRenderNode(string name, StlModel model, FAttachedObjectSettings settings) : base(model, settings, name)
    {
    }
}

/// <summary>
/// Carries the data for one change: a model, scene object, source mesh, a minimum and maximum bound
/// and an index, all kept in public fields that the constructor stores as passed.
/// </summary>
internal sealed class GroupChangedEventArgs : ConnectionBase
{
    public StlModel model;
    public SceneObject scene;
    public FoldableMesh source;
    public Vector32 minBound;
    public Vector32 maxBound;
    public int index;

    public GroupChangedEventArgs(StlModel model, SceneObject scene, FoldableMesh source, Vector32 minBound, Vector32 maxBound, int index)
    {
        this.scene = scene;
        this.model = model;
        this.minBound = minBound;
        this.maxBound = maxBound;
        this.source = source;
        this.index = index;
    }
}

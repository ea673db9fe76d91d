/*
 * Carries a model, a scene object, a mesh, start and end vectors and an integer position in public
 * fields. The constructor sets all of them in one call.
 */
using MiteZa.objects;

internal sealed class ConnectionArgs : ConnectionBase
{
    public StlModel owner;
    public SceneObject context;
    public FoldableMesh target;
    public Vector32 startVector;
    public Vector32 endVector;
    public int index;

    public ConnectionArgs(StlModel model, SceneObject sceneObject, FoldableMesh mesh, Vector32 start, Vector32 end, int position)
    {
        index = position;
        target = mesh;
        startVector = start;
        endVector = end;
        owner = model;
        context = sceneObject;
    }
}

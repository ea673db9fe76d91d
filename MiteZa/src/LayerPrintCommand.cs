/*
 * Moves a foldable mesh, and optionally a part, between two states by applying either a stored
 * matrix or its inverse: Begin and Complete apply the matrix, and Advance applies the inverse,
 * which reverses it. The inverse is computed once in the constructor, and mirroring is also
 * decided there, only when the print session grid is visible. Each time a matrix is applied, a
 * mirrored mesh is refolded and the part's model is queued for update. The model is also queued
 * for saving unless the matrix is baked into it.
 */
using MiteZa.objects;

internal sealed class LayerPrintCommand : Timestamp, IProgressReporter
{
    private Matrix42 transform;
    private Matrix42 inverseTransform;
    private FoldableMesh mesh;
    private Part part;
    private bool checkMirror;
    private bool mirrored;
    private bool applyToModel;
    private bool silent;

    public LayerPrintCommand(Matrix42 transform, FoldableMesh mesh, Part part, bool applyToModel = false, bool silent = false)
    {
        this.transform = transform;
        this.mesh = mesh;
        inverseTransform = transform.Inverted();
        this.part = part;
        checkMirror = PrintSession.IsGridVisible;
        this.applyToModel = applyToModel;
        this.silent = silent;
        if (checkMirror)
        {
            // A negative product of the three scale factors means an odd number of axes are
            // flipped. For example, (-1,1,1) gives -1 and counts as mirrored, while (-1,-1,1)
            // gives 1 and does not.
            if (transform.GetScaleX() * transform.GetScaleY() * transform.GetScaleZ() < 0f)
            {
                mirrored = true;
            }
        }
    }

    public void Begin()
    {
        Apply(transform);
    }

    public void Advance()
    {
        Apply(inverseTransform);
    }

    public void Complete()
    {
        Begin();
    }

    private void Apply(Matrix42 matrix)
    {
        mesh.ApplyTransformState(matrix);
        if (mirrored)
        {
            mesh.Refold();
        }
        if (part == null)
        {
            return;
        }
        object target = part;
        var stl = target as StlModel;
        if (stl != null)
        {
            if (applyToModel)
            {
                stl.ApplyTransform(matrix);
            }
            else
            {
                PrintSession.ActiveDocument.AddPendingSave(stl);
            }
            PrintSession.ActiveDocument.AddPendingUpdate(stl);
            return;
        }
        if (target is SceneObject sceneObject)
        {
            if (!applyToModel && sceneObject.GetModel() != null)
            {
                PrintSession.ActiveDocument.AddPendingSave(sceneObject.GetModel());
            }
            if (sceneObject.GetModel() != null)
            {
                PrintSession.ActiveDocument.AddPendingUpdate(sceneObject.GetModel());
            }
        }
    }

    public string GetStatusText()
    {
        return StringPool.GetString(313784052);
    }
}

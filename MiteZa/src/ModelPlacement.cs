/*
 * Moves a model between two heights. The constructor stores a from height xx, a to height yy and
 * an offset of (0, 0, yy − xx). Begin sets the model's base height to the to height and passes the
 * offset to ResizeChildren. Advance sets the from height and passes the opposite offset. Complete
 * repeats Begin. Each of these steps queues the model on the active document for saving and for
 * updating.
 */
using System.Numerics;
using Vector3 = System.Numerics.Vector3;
using MiteZa.objects;

internal sealed class ModelPlacement : Timestamp, IProgressReporter
{
    private StlModel _model;
    private float _fromHeight;
    private float _toHeight;
    private Vector3 _position;

    public ModelPlacement(StlModel model, float xx, float yy)
    {
        SetModel(model);
        SetFromHeight(xx);
        SetToHeight(yy);
        // Only Z is ever nonzero; for example, xx = 5 and yy = 12 give (0, 0, 7).
        SetPosition(new Vector3(0, 0, yy - xx));
    }

    public StlModel GetModel()
    {
        return _model;
    }

    public void SetModel(StlModel value)
    {
        _model = value;
    }

    private float GetFromHeight()
    {
        return _fromHeight;
    }

    private void SetFromHeight(float value)
    {
        _fromHeight = value;
    }

    private float GetToHeight()
    {
        return _toHeight;
    }

    private void SetToHeight(float value)
    {
        _toHeight = value;
    }

    private Vector3 GetPosition()
    {
        return _position;
    }

    private void SetPosition(Vector3 value)
    {
        _position = value;
    }

    public void Begin()
    {
        var stl = GetModel();
        stl.SetBaseHeight(GetToHeight());
        stl.ResizeChildren(GetPosition().X, GetPosition().Y, GetPosition().Z);
        PrintSession.ActiveDocument.AddPendingSave(stl);
        PrintSession.ActiveDocument.AddPendingUpdate(stl);
    }

    public void Advance()
    {
        var stl = GetModel();
        stl.SetBaseHeight(GetFromHeight());
        // Negating each component gives the exact opposite of the offset that Begin passes.
        stl.ResizeChildren(-GetPosition().X, -GetPosition().Y, -GetPosition().Z);
        PrintSession.ActiveDocument.AddPendingSave(stl);
        PrintSession.ActiveDocument.AddPendingUpdate(stl);
    }

    public void Complete()
    {
        Begin();
    }

    public string GetStatusText()
    {
        // The status text shows the to height, not the from height.
        var t = "[Slice] " + GetModel().Name + " X =" + GetToHeight();
        return t;
    }
}

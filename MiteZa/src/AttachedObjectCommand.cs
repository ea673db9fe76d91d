/*
 * An undoable step that switches a scene object between two attached-object settings. Begin
 * applies the first settings object and Advance the second, each through SetUpUndoRedo. After
 * applying, each queues the selected mesh, if there is one, for both saving and updating in the
 * active document. Complete calls Begin again, so the object ends in the first state.
 */
using MiteZa.objects;

internal sealed class AttachedObjectCommand : Timestamp, IProgressReporter
{
    private FAttachedObjectSettings _myThis_action;

    private FAttachedObjectSettings _other_action;

    private SceneObject _print;

    public AttachedObjectCommand(SceneObject print, FAttachedObjectSettings this_action, FAttachedObjectSettings other_action, bool undo)
    {
        // The constructor's undo flag is not stored.
        _myThis_action = this_action;
        _other_action = other_action;
        _print = print;
    }

    public void Begin()
    {
        _print.SetUpUndoRedo(_myThis_action);
        // SelectedMesh is called again for each use rather than kept in a local.
        if (_print.SelectedMesh() != null)
        {
            PrintSession.ActiveDocument.AddPendingSave(_print.SelectedMesh());
            PrintSession.ActiveDocument.AddPendingUpdate(_print.SelectedMesh());
        }
    }

    public void Advance()
    {
        _print.SetUpUndoRedo(_other_action);
        if (_print.SelectedMesh() != null)
        {
            PrintSession.ActiveDocument.AddPendingSave(_print.SelectedMesh());
            PrintSession.ActiveDocument.AddPendingUpdate(_print.SelectedMesh());
        }
    }

    public void Complete()
    {
        // Complete reapplies the first settings object, not the second.
        Begin();
    }

    /// <summary>
    /// Like Begin and Advance, this checks for a selected mesh and leaves out its name when none is
    /// selected.
    /// </summary>
    public string GetStatusText()
    {
        return StringPool.GetString(313783301) + _print.Name + StringPool.GetString(313757237) + (_print.SelectedMesh() != null ? _print.SelectedMesh().Name : string.Empty) + StringPool.GetString(313757229);
    }
}

/*
 * Moves structure nodes by a stored matrix and undoes the move: Begin and Complete apply the
 * matrix, and Advance applies its inverse, which the constructor computes once. Each pass then
 * marks the structure dirty and queues the model for saving.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

internal sealed class SnapshotApplier : Timestamp, IProgressReporter
{
    Matrix42 _sCommit;
    Matrix42 _sRevert;
    StlModel _sHist;

    StructureModel _sForm;
    List<BeamNode>? _sCurMix;
    bool _sGenAftermath;

    public SnapshotApplier(ref Matrix42 sCommit, StructureModel sForm, StlModel sHist, List<BeamNode>? sCurMix = null, bool sGenAftermath = false)
    {
        _sCommit = sCommit;
        _sRevert = sCommit.Inverted();
        _sHist = sHist;

        if (sCurMix != null)
        {
            _sCurMix = sCurMix.Select(t => t).ToList();
        }

        _sGenAftermath = sGenAftermath;

        _sForm = sForm;
    }

    public void Begin()
    {
        ApplyMatrix(ref _sCommit);
    }

    public void Advance()
    {
        ApplyMatrix(ref _sRevert);
    }

    public void Complete()
    {
        Begin();
    }

    private void ApplyMatrix(ref Matrix42 s)
    {
        BeamNode node;

        List<BeamNode> srcList = _sCurMix != null ? _sCurMix : _sForm.GetNodes();
        foreach (BeamNode obj in srcList)
        {
            // With this flag set, the loop exits at once and the first pass moves no nodes; the
            // flag is cleared after that pass, so only one pass is skipped.
            if (_sGenAftermath) break;
            node = obj;
            node.ApplyTransform(ref s);
        }

        // Connections are rescaled by the X factor alone, and only when the whole structure moves
        // and all three scales are positive and none is 1: (2,2,2) scales by 2, (2,1,2) does not.
        if (_sCurMix is null && !_sGenAftermath && s.GetScaleX() > 0f && s.GetScaleY() > 0f && s.GetScaleZ() > 0f && s.GetScaleX() != 1f && s.GetScaleY() != 1f && s.GetScaleZ() != 1f)
        {
            _sForm.ScaleConnections(s.GetScaleX());
        }

        _sForm.MarkDirty();

        _sGenAftermath = false;

        PrintSession.ActiveDocument.AddPendingSave(_sHist);

        System.Linq.Enumerable.First<FoldableMesh>(_sHist.GetChildren()).anyDirty = true;
    }

    public string GetStatusText()
    {
        return StringPool.GetString(313784027);
    }
}

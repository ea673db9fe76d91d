/// <summary>
/// Captures a beam's start width, end width and shape at construction as both original and edited
/// values. Callers change the edited fields, Redo applies them to the beam and Undo restores the
/// originals. The hash mixes in only the target beam's Id, as hash * 31 + Id hash.
/// </summary>
internal sealed class ParameterEditCommand : DrawItem
{
    public Beam Target;

    public float OriginalUdr;

    public float OriginalUds;

    public float EditedUdr;

    public float EditedUds;

    public ShapeKind OriginalUdp;

    public ShapeKind EditedUdp;

    public ParameterEditCommand(Beam beam)
    {
        Target = beam;
        OriginalUdr = beam.StartWidth;
        EditedUdr = beam.StartWidth;
        EditedUds = beam.EndWidth;
        OriginalUds = beam.EndWidth;
        OriginalUdp = beam.Shape;
        EditedUdp = beam.Shape;
    }

    public override void Redo()
    {
        Target.StartWidth = EditedUdr;
        Target.EndWidth = EditedUds;
        Target.Shape = EditedUdp;
    }

    public override void Undo()
    {
        Target.StartWidth = OriginalUdr;
        Target.EndWidth = OriginalUds;
        Target.Shape = OriginalUdp;
    }

    public override void AccumulateHash(ref int hash)
    {
        hash = hash * 31 + Target.Id.GetHashCode();
    }
}

/// <summary>
/// Undo step for a beam's section size: both field pairs start as the current width and height.
/// Undo and Redo each write their own pair back. The hash folds in the target id as a * 31 + hash.
/// </summary>
internal sealed class PointMoveCommand : DrawItem
{
	public BeamElement Target;

	public float RedoX;

	public float UndoX;

	public float RedoY;

	public float UndoY;

	public PointMoveCommand(BeamElement target)
	{
		Target = target;
		UndoX = target.SectionWidth;
		RedoX = target.SectionWidth;
		UndoY = target.SectionHeight;
		RedoY = target.SectionHeight;
	}

	public override void Undo()
	{
		Target.SectionWidth = UndoX;
		Target.SectionHeight = UndoY;
	}

	public override void Redo()
	{
		Target.SectionWidth = RedoX;
		Target.SectionHeight = RedoY;
	}

	public override void AccumulateHash(ref int a)
	{
		a = a * 31 + Target.Id.GetHashCode();
	}
}

/*
 * Scales the linked copy's children using only the scale part of a matrix: Begin and Complete
 * apply the given transform's scale, and Advance applies the scale of its inverse, which is
 * computed once in the constructor.
 */
using MiteZa.fobject;

internal sealed class SourceWriter : Timestamp, IProgressReporter
{
	private Matrix42 initialTransform;

	private Matrix42 inverseTransform;

	private FLinkedCopy linkedCopy;

	public SourceWriter(Matrix42 transform, FLinkedCopy copy)
	{
		initialTransform = transform;
		linkedCopy = copy;
		inverseTransform = transform.Invert();
	}

	public void Begin()
	{
		ApplyTransform(initialTransform);
	}

	public void Advance()
	{
		ApplyTransform(inverseTransform);
	}

	public void Complete()
	{
		Begin();
	}

	private void ApplyTransform(Matrix42 transform)
	{
		linkedCopy.ScaleChildren(transform.GetScale());
	}

	public string GetStatusText()
	{
		return StringPool.GetString(313784052);
	}
}

/// <summary>
/// A named timed slicing step that subclasses fill with polygons for a given layer index, plus a
/// completion hook that does nothing by default.
/// </summary>
internal abstract class SliceStepBase : TimedTask
{
	public SliceStepBase(string label) : base(label)
	{
	}

	public bool IsSelected;

	public abstract void AppendSegments(System.Collections.Generic.List<Polygon> polygons, int index, System.Collections.Generic.List<Layer> layers);

	public virtual void OnComplete(System.Collections.Generic.List<Layer> layers)
	{
	}
}

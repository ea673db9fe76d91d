/*
 * A shader program page whose fields each write one named parameter. Load pushes the current
 * transforms, two slice markers and the slice-active flag into those parameters.
 */
using System.Text;

internal class SetupPage : ShaderProgram2
{
	public ElementPropertyWriter PrimaryLabel = new ElementPropertyWriter(StringPool.GetString(313659236));

	public ElementPropertyWriter SecondaryLabel = new ElementPropertyWriter(StringPool.GetString(313659224));

	public SegmentTransformer FirstList = new SegmentTransformer(StringPool.GetString(313659202));

	public SegmentTransformer SecondList = new SegmentTransformer(StringPool.GetString(313659187));

	public ValueWriter Output = new ValueWriter(StringPool.GetString(313659168));

	public SetupPage(string name)
		: base(name)
	{
	}

	/// <summary>
	/// Unload runs before anything is written. After that, the combined session transform goes to
	/// the secondary label, the caller's transform to the primary label, slice markers 0 and 1 to
	/// the two lists, and the active flag to Output.
	/// </summary>
	public void Load(ref Matrix42 transform)
	{
		Unload();
		SecondaryLabel.WriteParameters(ref PrintSession.GetCombinedTransformRef(), false);
		PrimaryLabel.WriteParameters(ref transform, false);
		ColorValue firstMarker = PrintSession.GetSliceMarker(0);
		ColorValue secondMarker = PrintSession.GetSliceMarker(1);
		FirstList.ApplyTransform(ref firstMarker);
		SecondList.ApplyTransform(ref secondMarker);
		Output.SetValue(PrintSession.IsSliceActive);
	}
}

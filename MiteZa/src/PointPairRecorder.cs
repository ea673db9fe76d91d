/// <summary>
/// Shader program setup for point pairs. Each RecordPoints call loads an identity matrix, the size
/// value, the session's slice range and two vector-plus-scalar values. It also writes one integer
/// chosen by picking mode.
/// </summary>
internal sealed class PointPairRecorder : SetupPage
{
	public SegmentTransformer OriginStore = new SegmentTransformer(StringPool.GetString(313657430));

	public ItemPositionSetter TransformStore = new ItemPositionSetter(StringPool.GetString(313657570));

	public SegmentTransformer FirstPointStore = new SegmentTransformer(StringPool.GetString(313662546));

	public SegmentTransformer SecondPointStore = new SegmentTransformer(StringPool.GetString(313662534));

	public ValueWriter ResultWriter = new ValueWriter(StringPool.GetString(313662522));

	public PointPairRecorder()
		: base(StringPool.GetString(313661837))
	{
		string name = StringPool.GetString(313662484);
		AddVertexShader(StringPool.GetString(313662071), new string[2]
		{
			StringPool.GetString(313657015),
			StringPool.GetString(313656997)
		});
		AddFragmentShader(name);
	}

	public void RecordPoints(Vector32 color, float zoom, Vector32 offset, float angle, ColorValue size, uint selectionLimit)
	{
		// Always identity here, so this matrix applies no transform.
		Matrix42 o = Matrix42.Identity;
		Load(ref o);
		OriginStore.ApplyTransform(ref size);
		Vector32 value = PrintSession.GetSliceRange();
		TransformStore.ApplyPosition(ref value);
		// Each three-component vector is joined with a scalar into one value: color with zoom,
		// offset with angle.
		ColorValue value2 = new ColorValue(color, zoom);
		FirstPointStore.ApplyTransform(ref value2);
		ColorValue value3 = new ColorValue(offset, angle);
		SecondPointStore.ApplyTransform(ref value3);
		// Outside picking mode the shader receives -1 instead of the limit.
		if (PrintSession.PickingMode)
		{
			// An unchecked cast: limits above int.MaxValue come out negative, e.g. uint.MaxValue
			// becomes -1.
			ResultWriter.SetValue((int)selectionLimit);
		}
		else
		{
			ResultWriter.SetValue(-1);
		}
	}
}

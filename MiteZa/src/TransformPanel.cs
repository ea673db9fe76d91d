/// <summary>
/// Shader program page with one vertex attribute. ApplyTransform sets the device line width, the
/// matrix, a weight and a color, and ResetProgram returns the line width to 1.
/// </summary>
internal sealed class TransformPanel : SetupPage
{
	public ItemWeightUpdater ScaleBox = new ItemWeightUpdater(StringPool.GetString(313669155));
	public SegmentTransformer OffsetBox = new SegmentTransformer(StringPool.GetString(313657430));

	public TransformPanel() : base(StringPool.GetString(313667977))
	{
		string fragmentShader = StringPool.GetString(313668208);

		AddVertexShader(StringPool.GetString(313668259), new string[] { StringPool.GetString(313657015) });
		AddFragmentShader(fragmentShader);
	}

	public void ApplyTransform(Matrix42 matrix, ColorValue color, float lineWidth, float weight)
	{
		AppBootstrap.GetDeviceService().SetLineWidth(lineWidth);
		Load(ref matrix);
		ScaleBox.SetItemWeight(weight);
		OffsetBox.ApplyTransform(ref color);
	}
	/// <summary>
	/// Resetting the width keeps a width set by ApplyTransform from carrying over to later drawing.
	/// </summary>
	public override void ResetProgram()
	{
		base.ResetProgram();
		AppBootstrap.GetDeviceService().SetLineWidth(1f);
	}
}

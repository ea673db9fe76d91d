/// <summary>
/// Shader program setup. The constructor registers one vertex shader with two extra names and one
/// fragment shader. Each RecordLayout call then loads the projection matrix, writes the size value
/// to the origin store and writes the alignment as an integer.
/// </summary>
internal sealed class LayoutRecorder : SetupPage
{
	public SegmentTransformer OriginStore = new SegmentTransformer(StringPool.GetString(313657430));

	public ValueWriter AlignmentWriter = new ValueWriter(StringPool.GetString(313681682));

	public LayoutRecorder()
		: base(StringPool.GetString(313681666))
	{
		string name = StringPool.GetString(313681887);
		AddVertexShader(StringPool.GetString(313680411), new string[2]
		{
			StringPool.GetString(313657015),
			StringPool.GetString(313680776)
		});
		AddFragmentShader(name);
	}

	public void RecordLayout(Matrix42 projectionMatrix, ColorValue size, DrawLayer textAlignment)
	{
		Load(ref projectionMatrix);
		OriginStore.ApplyTransform(ref size);
		// The enum's underlying number is what reaches the shader.
		AlignmentWriter.SetValue((int)textAlignment);
	}
}

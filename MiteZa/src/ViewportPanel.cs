/// <summary>
/// Shader program page with two vertex attributes. ApplyOffset loads the matrix and sets a boolean
/// view setting, and ResetProgram adds nothing to the base reset.
/// </summary>
internal sealed class ViewportPanel : SetupPage
{
	public ValueWriter ViewSettings = new ValueWriter(StringPool.GetString(313684077));

	public ViewportPanel() : base(StringPool.GetString(313684061))
	{
		string fragmentShader = StringPool.GetString(313684036);

		AddVertexShader(StringPool.GetString(313684843), new string[] { StringPool.GetString(313657015), StringPool.GetString(313656997) });
		AddFragmentShader(fragmentShader);
	}

	public void ApplyOffset(ref Matrix42 matrix, bool value)
	{
		Load(ref matrix);
		ViewSettings.SetValue(value);
	}
	public override void ResetProgram()
	{
		base.ResetProgram();
	}
}

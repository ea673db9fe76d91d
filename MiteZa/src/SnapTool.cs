/// <summary>
/// Shader program for snapping: the constructor attaches a vertex shader with two named inputs and
/// a fragment shader, and ApplySnap uploads the transform, sends the parameter matrix wrapped in
/// Category2, and writes the enabled flag.
/// </summary>
internal sealed class SnapTool : SetupPage
{
    public ValueWriter SnapSettings = new ValueWriter(StringPool.GetString(313662372));
    public ParameterSender Snapper = new ParameterSender(StringPool.GetString(313662359));

    public SnapTool() : base(StringPool.GetString(313660537))
    {
        string fragmentShader = StringPool.GetString(313660497);
        AddVertexShader(StringPool.GetString(313660726), new string[] { StringPool.GetString(313657015), StringPool.GetString(313656997) });
        AddFragmentShader(fragmentShader);
    }

    public void ApplySnap(Matrix42 transform, Matrix42 parameters, bool enabled)
    {
        Load(ref transform);
        Category2 category = new Category2(parameters);
        Snapper.SendParameters(ref category, true);
        SnapSettings.SetValue(enabled);
    }

    public override void ResetProgram()
    {
        base.ResetProgram();
    }
}

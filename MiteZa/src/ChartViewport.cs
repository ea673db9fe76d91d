/// <summary>
/// Sets up a shader program from pooled strings. The constructor adds one vertex shader and one
/// fragment shader. UpdateViewport then loads a matrix, a color and a scale, and ResetProgram may
/// turn multisampling back on.
/// </summary>
internal sealed class ChartViewport : SetupPage
{
    public SegmentTransformer Layout = new SegmentTransformer(StringPool.GetString(313657430));
    public ItemWeightUpdater Zoom = new ItemWeightUpdater(StringPool.GetString(313676343));

    public ChartViewport()
        : base(StringPool.GetString(313683498))
    {
        string fragmentSource = StringPool.GetString(313683476);
        AddVertexShader(StringPool.GetString(313682100), new string[] { StringPool.GetString(313657015) });
        AddFragmentShader(fragmentSource);
    }

    public void UpdateViewport(Matrix42 matrix, ColorValue color, float scale)
    {
        // Scales below 5.01 switch multisampling off. It comes back only through ResetProgram, and
        // only when the app's anti-aliasing setting is nonzero.
        if (scale < 5.01f)
            GlHelper.DisableMultisample();
        Load(ref matrix);
        Layout.ApplyTransform(ref color);
        Zoom.SetItemWeight(scale);
    }

    public override void ResetProgram()
    {
        base.ResetProgram();
        if (PrintSession.GetAppSettings().AntiAliasingInterface != 0)
            GlHelper.EnableMultisample();
    }
}

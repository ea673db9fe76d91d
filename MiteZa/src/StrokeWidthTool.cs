/// <summary>
/// Shader program for stroke width: ApplyWidth turns multisampling off, loads the transform and
/// sets the width, and ResetProgram turns multisampling back on only when the anti-aliasing setting
/// is non-default.
/// </summary>
internal sealed class StrokeWidthTool : SetupPage
{
    public ItemWeightUpdater WidthSlider = new ItemWeightUpdater(StringPool.GetString(313676343));

    public StrokeWidthTool() : base(StringPool.GetString(313682482))
    {
        string fragmentShader = StringPool.GetString(313682456);
        AddVertexShader(StringPool.GetString(313682940), new string[] { StringPool.GetString(313657015) });
        AddFragmentShader(fragmentShader);
    }

    public void ApplyWidth(Matrix42 transform, float width)
    {
        GlHelper.DisableMultisample();
        Load(ref transform);
        WidthSlider.SetItemWeight(width);
    }

    public override void ResetProgram()
    {
        base.ResetProgram();
        // With the default setting, multisampling stays off after ResetProgram.
        if (PrintSession.GetAppSettings().AntiAliasingInterface != default)
        {
            GlHelper.EnableMultisample();
        }
    }
}

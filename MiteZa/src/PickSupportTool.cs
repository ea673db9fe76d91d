/// <summary>
/// Shader program used for picking. The constructor adds one vertex shader and one fragment shader
/// from pooled strings. Each UpdateSelection overload loads the matrix and writes the Index,
/// Enabled, Kind and Delay values. In Lines mode both overloads widen GL lines to 20, and
/// ResetProgram sets the width back to 1 before the base reset.
/// </summary>
internal sealed class PickSupportTool : SetupPage
{
    public ValueWriter Color = new ValueWriter(StringPool.GetString(313676161));
    public ValueWriter Index = new ValueWriter(StringPool.GetString(313662522));
    public ValueWriter Enabled = new ValueWriter(StringPool.GetString(313676393));
    public ValueWriter Kind = new ValueWriter(StringPool.GetString(313676371));
    public ItemWeightUpdater Delay = new ItemWeightUpdater(StringPool.GetString(313676343));

    public PickSupportTool() : base(StringPool.GetString(313676327))
    {
        string fragmentShader = StringPool.GetString(313676298);
        AddVertexShader(StringPool.GetString(313683188), new string[] { StringPool.GetString(313657015) });
        AddFragmentShader(fragmentShader);
    }

    public void UpdateSelection(Matrix42 matrix, OverlayMode mode, uint index, bool enabled)
    {
        Load(ref matrix);
        if (mode == OverlayMode.Lines)
        {
            AppBootstrap.GetDeviceService().GlLineWidth(20f);
        }
        // The uint index is cast to int, so an index above int.MaxValue wraps to a negative value.
        // Color is set only by this overload.
        Index.SetValue((int)index);
        Enabled.SetValue(enabled);
        Kind.SetValue((int)mode);
        Delay.SetItemWeight(20f);
        Color.SetValue(DragLimits.UseIntegerIds);
    }

    public void UpdateSelection(Matrix42 matrix, OverlayMode mode, IPickable pickable)
    {
        Load(ref matrix);
        if (mode == OverlayMode.Lines)
        {
            AppBootstrap.GetDeviceService().GlLineWidth(20f);
        }
        // SetPick runs before GetFlags is read. On this path Enabled is always true, and Color is
        // not written.
        pickable.SetPick();
        Index.SetValue((int)pickable.GetFlags());
        Enabled.SetValue(true);
        Kind.SetValue((int)mode);
        Delay.SetItemWeight(20f);
    }

    public override void ResetProgram()
    {
        AppBootstrap.GetDeviceService().GlLineWidth(1f);
        base.ResetProgram();
    }
}

/// <summary>
/// Sets up a shader program. The constructor registers one vertex shader with three pooled
/// attribute names and one fragment shader. ApplyViewState loads the view matrix and wraps the
/// parameter matrix in a Category2 for Clipping. It then passes the colour to Camera and the
/// current slice range to Renderer, in that order. ResetProgram only defers to the base class.
/// </summary>
internal sealed class MeshViewController : SetupPage
{
    public SegmentTransformer Camera = new SegmentTransformer(StringPool.GetString(313657430));

    public ItemPositionSetter Renderer = new ItemPositionSetter(StringPool.GetString(313657570));

    public ParameterSender Clipping = new ParameterSender(StringPool.GetString(313662359));

    public MeshViewController()
        : base(StringPool.GetString(313677505))
    {
        string fragmentShader = StringPool.GetString(313677473);
        this.AddVertexShader(StringPool.GetString(313675898), new string[]
        {
            StringPool.GetString(313657015),
            StringPool.GetString(313656997),
            StringPool.GetString(313676177)
        });
        this.AddFragmentShader(fragmentShader);
    }

    public void ApplyViewState(Matrix42 view, Matrix42 parameters, ColorValue color)
    {
        this.Load(ref view);
        Category2 category = new Category2(parameters);
        this.Clipping.SendParameters(ref category, true);
        this.Camera.ApplyTransform(ref color);
        Vector32 sliceRange = PrintSession.GetSliceRange();
        this.Renderer.ApplyPosition(ref sliceRange);
    }

    public override void ResetProgram()
    {
        base.ResetProgram();
    }
}

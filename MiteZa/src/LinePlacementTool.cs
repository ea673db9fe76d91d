/// <summary>
/// 线段绘制着色器
/// </summary>
sealed class LinePlacementTool : SetupPage
{
    /// <summary>
    /// Each control is built with a name fetched from StringPool by numeric id.
    /// </summary>
    public SegmentTransformer widthOption = new SegmentTransformer(StringPool.GetString(313657430));
    public ItemPositionSetter targetSelector = new ItemPositionSetter(StringPool.GetString(313657570));
    public SegmentTransformer startPoint = new SegmentTransformer(StringPool.GetString(313662546));
    public SegmentTransformer endPoint = new SegmentTransformer(StringPool.GetString(313662534));
    public ValueWriter indexSetter = new ValueWriter(StringPool.GetString(313662522));

    /// <summary>
    /// The page name, the vertex shader with its two extra names, and the fragment shader source
    /// all come from StringPool.
    /// </summary>
    public LinePlacementTool() : base(StringPool.GetString(313662502))
    {
        string fragmentSource = StringPool.GetString(313662484);
        AddVertexShader(StringPool.GetString(313663073), new string[] { StringPool.GetString(313657015), StringPool.GetString(313656997) });
        AddFragmentShader(fragmentSource);
    }

    /// <summary>
    /// 添加线段
    /// </summary>
    public void AddLineSegment(Vector32 start, Vector32 end, float startWidth, float endWidth, ColorValue color, uint index)
    {
        // An identity transform is loaded before the per-segment values are applied.
        Matrix42 transform = Matrix42.Identity;
        Load(ref transform);
        widthOption.ApplyTransform(ref color);
        // The session's current slice range is passed to targetSelector with every segment.
        Vector32 sliceRange = PrintSession.GetSliceRange();
        targetSelector.ApplyPosition(ref sliceRange);
        // Packs the endpoint position and its width into one ColorValue before it is passed to
        // startPoint.
        ColorValue startValue = new ColorValue(start, startWidth);
        startPoint.ApplyTransform(ref startValue);
        ColorValue endValue = new ColorValue(end, endWidth);
        endPoint.ApplyTransform(ref endValue);
        // In picking mode the segment's index is written; otherwise -1 is written.
        if (PrintSession.PickingMode)
        {
            indexSetter.SetValue((int)index);
            return;
        }
        indexSetter.SetValue(-1);
    }
}

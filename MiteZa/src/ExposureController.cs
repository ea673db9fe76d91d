/// <summary>
/// Sets up a shader page with one vertex shader naming two inputs and one fragment shader. Each
/// ExecuteExposureStep call loads an identity matrix, then passes the color, the session's slice
/// range and a value built from position and scale through the three transform members. It ends by
/// writing an id or -1 to shutterController.
/// </summary>
internal sealed class ExposureController : SetupPage
{
    public SegmentTransformer stepQueue = new SegmentTransformer(StringPool.GetString(313657430));
    public ItemPositionSetter worldCoordinates = new ItemPositionSetter(StringPool.GetString(313657570));
    public SegmentTransformer laserQueue = new SegmentTransformer(StringPool.GetString(313670316));
    public ValueWriter shutterController = new ValueWriter(StringPool.GetString(313662522));

    public ExposureController() : base(StringPool.GetString(313685416))
    {
        string fragmentSource = StringPool.GetString(313662484);
        AddVertexShader(StringPool.GetString(313685396), new string[] { StringPool.GetString(313657015), StringPool.GetString(313656997) });
        AddFragmentShader(fragmentSource);
    }

    public void ExecuteExposureStep(Vector32 position, float scale, ColorValue color, uint id)
    {
        Matrix42 transform = Matrix42.Identity;
        Load(ref transform);
        stepQueue.ApplyTransform(ref color);

        Vector32 range = PrintSession.GetSliceRange();
        worldCoordinates.ApplyPosition(ref range);

        ColorValue step = new ColorValue(position, scale);
        laserQueue.ApplyTransform(ref step);

        // In picking mode the uint id is cast to int before writing, so ids above int.MaxValue
        // become negative; otherwise -1 is written.
        if (PrintSession.PickingMode)
        {
            shutterController.SetValue((int)id);
            return;
        }
        shutterController.SetValue(-1);
    }
}

/// <summary>
/// Feeds a shader program with a transform, a color, the print bounds, a table color and a
/// draw-warning flag before drawing. The constructor attaches the vertex and fragment shaders, and
/// then ApplyOutsideTableStyle is called per draw to load each named parameter from its arguments
/// and the shared session and app settings.
/// </summary>
internal sealed class OutsideTableWarningPanel : SetupPage
{
    public SegmentTransformer Selection = new SegmentTransformer(StringPool.GetString(313657430));
    public ItemPositionSetter UpperLimit = new ItemPositionSetter(StringPool.GetString(313670302));
    public ItemPositionSetter LowerLimit = new ItemPositionSetter(StringPool.GetString(313670293));
    public ValueWriter WarningPainter = new ValueWriter(StringPool.GetString(313670280));
    public ItemPositionSetter TableColor = new ItemPositionSetter(StringPool.GetString(313670514));

    public OutsideTableWarningPanel() : base(StringPool.GetString(313670494))
    {
        string fragmentSource = StringPool.GetString(313670470);
        AddVertexShader(StringPool.GetString(313668958), new string[] { StringPool.GetString(313657015) });
        AddFragmentShader(fragmentSource);
    }

    public void ApplyOutsideTableStyle(Matrix42 transform, ColorValue color, bool enabled)
    {
        AppBootstrap.GetDeviceService().SetLineWidth(1f);
        Load(ref transform);
        Selection.ApplyTransform(ref color);
        // TableColor receives the outside-table color converted to an HSV vector rather than the
        // raw color value.
        Vector32 hsv = SkiaHelpers.ToHsv(PrintSession.GetAppSettings().OutsideTableColor);
        TableColor.ApplyPosition(ref hsv);
        // Both bounds are read by ref from PrintSession's shared fields, so each call picks up
        // their current values.
        LowerLimit.ApplyPosition(ref PrintSession.BoundsLowerLimit);
        UpperLimit.ApplyPosition(ref PrintSession.BoundsUpperLimit);
        WarningPainter.SetValue(PrintSession.GetAppSettings().DrawOutsideBuildTableWarning);
    }

    public override void ResetProgram()
    {
        base.ResetProgram();
    }
}

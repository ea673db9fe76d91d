/// <summary>
/// A setup page whose named parameter fields are filled from the print session and, when asked,
/// from the image editor each time ApplyOptions runs. The constructor registers one vertex shader
/// with a two-entry string array and one fragment shader. Only ApplyOptions writes the fields, so
/// between calls they keep their last values.
/// </summary>
internal sealed class OptionsPage : SetupPage
{
    public SegmentTransformer PathInput = new(StringPool.GetString(313657430));

    public ValueWriter ShowWarnings = new(StringPool.GetString(313657418));

    public ValueWriter ShowErrors = new(StringPool.GetString(313657403));

    public ValueWriter ShowInfo = new(StringPool.GetString(313657391));

    public ItemWeightUpdater WidthLimit = new(StringPool.GetString(313657363));

    public ItemWeightUpdater HeightLimit = new(StringPool.GetString(313657596));

    public ItemPositionSetter Theme = new(StringPool.GetString(313657570));

    public ValueWriter ExtraFlag = new(StringPool.GetString(313657554));

    public ItemWeightUpdater ExtraWidth = new(StringPool.GetString(313657537));

    public ItemWeightUpdater ExtraHeight = new(StringPool.GetString(313657513));

    public ItemPositionSetter ExtraTheme = new(StringPool.GetString(313657492));

    public OptionsPage()
            : base(StringPool.GetString(313657475))
    {
        string fragmentSource = StringPool.GetString(313657703);
        AddVertexShader(StringPool.GetString(313656688), new string[] { StringPool.GetString(313657015), StringPool.GetString(313656997) });
        AddFragmentShader(fragmentSource);
    }

    public void ApplyOptions(Matrix42 matrix, ColorValue color, bool showWarnings, bool showErrors, bool includeExtra)
    {
        // matrix and color are passed by ref to local parameter copies, so Load or ApplyTransform
        // can't reassign the caller's variables.
        Load(ref matrix);
        PathInput.ApplyTransform(ref color);
        ShowWarnings.SetValue(showWarnings);
        ShowErrors.SetValue(showErrors);
        // From here to Theme, every value comes from PrintSession rather than the arguments. Only
        // the two flags, matrix, color and includeExtra come from the caller.
        ShowInfo.SetValue(PrintSession.IsWireframe);
        WidthLimit.SetItemWeight(PrintSession.SnapTolerance);
        HeightLimit.SetItemWeight(PrintSession.MinimumZ);
        var sliceRange = PrintSession.GetSliceRange();
        Theme.ApplyPosition(ref sliceRange);
        if (includeExtra)
        {
            ExtraFlag.SetValue(true);
            ExtraWidth.SetItemWeight(ImageEditorPage.ScaleLimit);
            ExtraHeight.SetItemWeight(ImageEditorPage.ScaleValue);
            // With no active filter, ExtraTheme keeps its earlier value while the other extra
            // fields are still written.
            if (ImageEditorPage.ActiveFilter != null)
            {
                var offset = ImageEditorPage.ActiveFilter.GetMin();
                ExtraTheme.ApplyPosition(ref offset);
            }
        }
        else
        {
            // Only the flag is cleared here. ExtraWidth, ExtraHeight and ExtraTheme keep whatever
            // they held from an earlier call.
            ExtraFlag.SetValue(false);
        }
    }

    public override void ResetProgram()
    {
        base.ResetProgram();
    }
}

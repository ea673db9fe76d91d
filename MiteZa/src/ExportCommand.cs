/*
 * A shader setup page that registers a vertex shader with three named entries and a fragment
 * shader in its constructor, then per ExportData call loads a transform, sets an enabled flag and
 * passes PrintSession's current slice range into a position setter.
 */
using static MiteZa.io.FTypes;

internal sealed class ExportCommand : SetupPage
{
  public ValueWriter enabledValue = new ValueWriter(StringPool.GetString(313657403));

  public ItemPositionSetter sliceRangeValue = new ItemPositionSetter(StringPool.GetString(313657570));

  public ExportCommand() : base(StringPool.GetString(313656981))
  {
    string text = StringPool.GetString(313657203);
    AddVertexShader(StringPool.GetString(313655730), new string[]
    {
      StringPool.GetString(313657015),
      StringPool.GetString(313656997),
      StringPool.GetString(313662563)
    });
    AddFragmentShader(text);
  }

  public void ExportData(Matrix42 transform, bool enabled)
  {
    Load(ref transform);
    enabledValue.SetValue(enabled);
    Vector32 value = PrintSession.GetSliceRange();
    sliceRangeValue.ApplyPosition(ref value);
  }

  public override void ResetProgram()
  {
    base.ResetProgram();
  }
}

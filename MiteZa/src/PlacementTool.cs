/// <summary>
/// Shader program with ten named parameter setters. ApplyPlacement loads a matrix and pushes the
/// slice range, viewport bounds, a matrix and its inverse, the texture bounds and voxel size, and
/// the negated view depth. It then binds the texture.
/// </summary>
internal sealed class PlacementTool : SetupPage
{
  public SegmentTransformer Origin = new SegmentTransformer(StringPool.GetString(313657430));
  public ItemPositionSetter Normal = new ItemPositionSetter(StringPool.GetString(313657570));
  public ItemWeightUpdater MinBounds = new ItemWeightUpdater(StringPool.GetString(313674929));
  public ItemWeightUpdater MaxBounds = new ItemWeightUpdater(StringPool.GetString(313674911));
  public ElementPropertyWriter StartPoint = new ElementPropertyWriter(StringPool.GetString(313687161));
  public ElementPropertyWriter EndPoint = new ElementPropertyWriter(StringPool.GetString(313687137));
  public ItemPositionSetter MinOffset = new ItemPositionSetter(StringPool.GetString(313687108));
  public ItemPositionSetter MaxOffset = new ItemPositionSetter(StringPool.GetString(313687097));
  public ItemWeightUpdater Size = new ItemWeightUpdater(StringPool.GetString(313687082));
  public ItemPositionSetter Spacing = new ItemPositionSetter(StringPool.GetString(313687064));

  public PlacementTool()
    : base(StringPool.GetString(313687048))
  {
    string text = StringPool.GetString(313687289);
    this.AddVertexShader(StringPool.GetString(313685151), new string[2]
    {
      StringPool.GetString(313657015),
      StringPool.GetString(313662563)
    });
    this.AddFragmentShader(text);
  }

  public void ApplyPlacement(
    Matrix42 measureStart,
    ColorValue oldXY,
    Matrix42 measureEnd,
    VolumeTexture command)
  {
    this.Load(ref measureStart);
    this.Origin.ApplyTransform(ref oldXY);
    Vector32 sliceRange = PrintSession.GetSliceRange();
    this.Normal.ApplyPosition(ref sliceRange);
    this.MaxBounds.SetItemWeight(AppBootstrap.GetMainForm().Viewport.GetMaxBound());
    this.MinBounds.SetItemWeight(AppBootstrap.GetMainForm().Viewport.GetMinBound());
    // EndPoint receives the inverse of measureEnd, while StartPoint receives the matrix itself.
    Matrix42 inverse = Matrix42.Inverse(measureEnd);
    this.EndPoint.WriteParameters(ref inverse, false);
    this.StartPoint.WriteParameters(ref measureEnd, false);
    // Bounds are passed by ref straight from the texture's fields.
    this.MinOffset.ApplyPosition(ref command.BoundsMin);
    this.MaxOffset.ApplyPosition(ref command.BoundsMax);
    this.Size.SetItemWeight(command.GetVoxelSize());
    // The negation is copied into a local because ApplyPosition takes a ref, which needs a
    // variable.
    Vector32 depth = -PrintSession.ViewDepth;
    this.Spacing.ApplyPosition(ref depth);
    // Binding comes last, after every parameter is written.
    command.Bind(true);
  }

  public override void ResetProgram()
  {
    base.ResetProgram();
  }
}

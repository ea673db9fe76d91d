/*
 * Sets up a shader program with one vertex shader, four extra names passed alongside it, and one
 * fragment shader. It also holds named uniform writers that ApplyUniforms fills for each draw.
 * ApplyUniforms passes the matrix to Load, then writes values from its arguments and from global
 * session, history and app settings state. Because that state is read on every call, changes to it
 * show up on the next draw without rebuilding the program.
 */
#nullable disable
internal sealed class ViewportUniformPass : SetupPage
{
  public SegmentTransformer ProjectionUniform = new SegmentTransformer(StringPool.GetString(313657430));
  public SegmentTransformer SelectionColorUniform = new SegmentTransformer(StringPool.GetString(313660932));
  public ItemPositionSetter ModelUniform = new ItemPositionSetter(StringPool.GetString(313657570));
  public ValueWriter AdjacentFlag = new ValueWriter(StringPool.GetString(313661169));
  public ValueWriter SupportFlag = new ValueWriter(StringPool.GetString(313661152));
  public ValueWriter LayerIndexUniform = new ValueWriter(StringPool.GetString(313662522));
  public ValueWriter ModeUniform = new ValueWriter(StringPool.GetString(313661137));
  public ValueWriter ThicknessUniform = new ValueWriter(StringPool.GetString(313661109));
  public ValueWriter TimeUniform = new ValueWriter(StringPool.GetString(313661091));

  public ViewportUniformPass()
    : base(StringPool.GetString(313665807))
  {
    string name = StringPool.GetString(313666036);
    this.AddVertexShader(StringPool.GetString(313665020), new string[4]
    {
      StringPool.GetString(313657015),
      StringPool.GetString(313656997),
      StringPool.GetString(313662546),
      StringPool.GetString(313662534)
    });
    this.AddFragmentShader(name);
  }

  public void ApplyUniforms(
    Matrix42 matrix,
    ColorValue selectionColor,
    uint layerIndex,
    int mode,
    RenderPass pass)
  {
    this.Load(ref matrix);
    // The selectionColor argument goes to ProjectionUniform. SelectionColorUniform receives the
    // app's adjacent-selection color after conversion to HSLA.
    this.ProjectionUniform.ApplyTransform(ref selectionColor);
    ColorValue adjacentColor = SkiaHelpers.ToHsla(PrintSession.GetAppSettings().SupportAdjacentSelectionColor);
    this.SelectionColorUniform.ApplyTransform(ref adjacentColor);
    Vector32 sliceRange = PrintSession.GetSliceRange();
    this.ModelUniform.ApplyPosition(ref sliceRange);
    this.AdjacentFlag.SetValue(PrintSession.History.IsInteracting);
    // SupportFlag is also set while a mesh is rendering, whereas AdjacentFlag follows only
    // interaction.
    this.SupportFlag.SetValue(PrintSession.History.IsInteracting || RenderableMesh.IsRendering);
    // Outside layer preview the layer index is forced to 0, whatever the caller passed.
    if (!PrintSession.IsLayerPreview)
      layerIndex = 0U;
    this.LayerIndexUniform.SetValue((int) layerIndex);
    this.ModeUniform.SetValue(mode);
    // TimeUniform receives the lattice mode as an int, and ThicknessUniform receives the render
    // pass as an int.
    this.TimeUniform.SetValue((int) StructureModel.GetLatticeMode());
    this.ThicknessUniform.SetValue((int) pass);
  }

  /// <summary>
  /// Only delegates to the base reset and adds no behaviour.
  /// </summary>
  public override void ResetProgram()
  {
    base.ResetProgram();
  }
}

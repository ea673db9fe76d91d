/*
 * Scales the model's children as a timed step and undoes the scaling with the reciprocal factors.
 * Both directions do nothing when the step is disabled or any factor is zero, and that check also
 * keeps Undo from dividing by zero. Only ApplyStep wraps the transform in ShowForLayer and
 * HideForLayer for layer 0.
 */
using System.Diagnostics;
using MiteZa.objects;

#nullable disable
internal sealed class ScaleOperation : TimedOperation
{
  private float scaleX;
  private float scaleY;
  private float scaleZ;
  private bool enabled;

  public ScaleOperation(float scaleX, float scaleY, float scaleZ, bool enabled)
    : base(StringPool.GetString(313762213))
  {
    this.scaleX = scaleX;
    this.scaleY = scaleY;
    this.scaleZ = scaleZ;
    this.enabled = enabled;
  }

  public override void ApplyStep(StlModel stl)
  {
    if (!this.enabled || this.scaleZ * this.scaleY * this.scaleX == 0.0f)
      return;
    Stopwatch stopwatch = this.StartTiming();
    stl.ShowForLayer(0U);
    Vector32 center = stl.GetAggregateBounds();
    // The pivot takes X and Y from the aggregate bounds and sets Z to 0, so points at Z 0 stay
    // there: with scaleZ 2, a point at Z 5 moves to 10 while the base stays at 0.
    stl.TransformChildren(this.scaleX, this.scaleY, this.scaleZ, new Vector32(center.X, center.Y, 0.0f));
    stl.UpdateBounds();
    stl.HideForLayer(0U);
    this.StopTiming(stopwatch);
  }

  public override void UndoStep(StlModel stl)
  {
    if (!this.enabled || this.scaleZ * this.scaleY * this.scaleX == 0.0f)
      return;
    Stopwatch stopwatch = this.StartTiming();
    Vector32 center = stl.GetAggregateBounds();
    // Reciprocal factors reverse the scaling, for example 2 followed by 0.5 gives 1.
    stl.TransformChildren(1f / this.scaleX, 1f / this.scaleY, 1f / this.scaleZ, new Vector32(center.X, center.Y, 0.0f));
    stl.UpdateBounds();
    this.StopTiming(stopwatch);
  }
}

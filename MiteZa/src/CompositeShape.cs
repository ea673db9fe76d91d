/*
 * Combines two implicit surfaces. The bounds are the box that encloses both surfaces' boxes, and
 * the value at a point is the smaller of the two surfaces' values there.
 */
using System;

#nullable disable
internal sealed class CompositeShape : ImplicitSurface
{
  private ImplicitSurface first;
  private ImplicitSurface second;

  public CompositeShape(ImplicitSurface first, ImplicitSurface second)
  {
    this.first = first;
    this.second = second;
  }

  public override Vector32 GetMin()
  {
    return Vector32.Min(this.first.GetMin(), this.second.GetMin());
  }

  public override Vector32 GetMax()
  {
    return Vector32.Max(this.first.GetMax(), this.second.GetMax());
  }

  public override float Evaluate(
    ref Vector32 point)
  {
    return Math.Min(this.first.Evaluate(ref point), this.second.Evaluate(ref point));
  }
}

/*
 * A plane-like beam is kept as a direction, an origin and a reach, plus display settings: colour,
 * width, and enabled and blocked flags. Points can be snapped onto it or measured against it, and
 * rays or segments can be intersected with it. FindBounds supplies two in-plane axes.
 * BuildBoundedEntries stores those axes and turns points into 2D coordinates, which OffsetByBounds
 * maps back to 3D. Because this is a struct, values set by BuildBoundedEntries persist only on the
 * instance it was called on, not on copies.
 */
using System;
using System.Collections.Generic;

#nullable disable
internal struct LightBeam
{
  private Vector32 origin;
  private float reach;
  private Vector32 direction;
  private bool enabled;
  private bool blocked;
  private float width;
  public SkiaSharp.SKColor Color;
  private Vector32 lowerBound;
  private Vector32 upperBound;

  public LightBeam(Vector32 direction, Vector32 origin)
  {
    this.SetDirection(direction);
    this.SetOrigin(origin);
    // Reach starts as the origin's component along the direction, so the surface defined by
    // direction and reach passes through the origin. A later SetReach moves that surface without
    // moving the origin.
    this.SetReach(Vector32.Dot(origin, direction));
    this.SetBlocked(false);
    this.SetEnabled(false);
    this.Color = SkiaSharp.SKColors.HotPink;
    this.SetWidth(2f);
    this.SetLowerBound(Vector32.Zero);
    this.SetUpperBound(Vector32.Zero);
  }

  public readonly Vector32 GetOrigin() => this.origin;

  public void SetOrigin(Vector32 value) => this.origin = value;

  public readonly float GetReach() => this.reach;

  public void SetReach(float value) => this.reach = value;

  public readonly Vector32 GetDirection() => this.direction;

  public void SetDirection(Vector32 value) => this.direction = value;

  public readonly bool IsEnabled() => this.enabled;

  public void SetEnabled(bool value) => this.enabled = value;

  public readonly bool IsBlocked() => this.blocked;

  public void SetBlocked(bool value) => this.blocked = value;

  public readonly float GetWidth() => this.width;

  public void SetWidth(float value) => this.width = value;

  public readonly Vector32 GetLowerBound() => this.lowerBound;

  public void SetLowerBound(Vector32 value) => this.lowerBound = value;

  public readonly Vector32 GetUpperBound() => this.upperBound;

  public void SetUpperBound(Vector32 value) => this.upperBound = value;

  /// <summary>
  /// Signed distance of the point from the origin measured along the direction. It agrees with
  /// GetSignedOffset only while reach still equals the origin's component along the direction.
  /// </summary>
  public float GetProjection(Vector32 point)
  {
    return Vector32.Dot(Vector32.Subtract(point, this.GetOrigin()), this.GetDirection());
  }

  public Vector32 SnapToLine(Vector32 point)
  {
    float num = Vector32.Dot(Vector32.Subtract(point, this.GetOrigin()), this.GetDirection());
    // Subtracting the component along the direction flattens the point onto the surface through
    // the origin; with a unit direction the result is exactly that projection.
    return point - this.GetDirection() * num;
  }

  public float GetSignedOffset(Vector32 point)
  {
    Vector32 dot = point;
    LightBeam self = this;
    // This is measured against the stored reach rather than the origin, so it tracks SetReach
    // changes.
    return Vector32.Dot(dot, self.GetDirection()) - self.GetReach();
  }

  public List<Vector32> ProjectAll(
    List<Vector32> points)
  {
    Vector32 t = new Vector32();
    List<Vector32> vecs = new List<Vector32>();
    foreach (Vector32 point in points)
    {
      t = point;
      vecs.Add(this.SnapToLine(t));
    }
    return vecs;
  }

  public List<Vector2> BuildBoundedEntries(
    List<Vector32> points)
  {
    // The bounds are stored here so that OffsetByBounds uses the same two axes these entries were
    // measured against. Until this runs or the bounds are set directly, both stay at Zero from
    // the constructor.
    Tuple<Vector32, Vector32> tuple = this.FindBounds();
    this.SetLowerBound(tuple.Item1);
    this.SetUpperBound(tuple.Item2);
    List<Vector2> entries = new List<Vector2>();
    foreach (Vector32 v in points)
    {
      Vector32 dot = this.SnapToLine(v);
      Vector2 entry = new Vector2();
      // Each coordinate is the snapped point's offset from the origin along one bound axis, which
      // is the form OffsetByBounds expects back.
      entry.X = Vector32.Dot(dot - this.GetOrigin(), tuple.Item1);
      entry.Y = Vector32.Dot(dot - this.GetOrigin(), tuple.Item2);
      entries.Add(entry);
    }
    return entries;
  }

  public Vector32 OffsetByBounds(Vector2 offset)
  {
    LightBeam self = this;
    Vector32 start = self.GetOrigin();
    LightBeam self1 = this;
    Vector32 lower = self1.GetLowerBound();
    Vector2 local = offset;
    // Rebuilds a 3D point from two coordinates on the stored axes; since FindBounds makes those
    // axes perpendicular unit vectors, this inverts BuildBoundedEntries for points on the surface.
    return start + lower * local.X + this.GetUpperBound() * offset.Y;
  }

  public float IntersectSegment(ValueRange range)
  {
    float num1 = -1f;
    LightBeam self1 = this;
    float num2 = Vector32.Dot(range.step, self1.GetDirection());
    LightBeam self2 = this;
    float num3 = Vector32.Dot(range.origin, self2.GetDirection());
    // Only a step pointing against the direction counts; a parallel or receding step returns -1,
    // as does a negative t. Example: reach 5, direction (0,0,1), range origin (0,0,10), step
    // (0,0,-1) gives t = (5-10)/-1 = 5.
    if ((double) num2 >= 0.0)
      return -1f;
    LightBeam self3 = this;
    float num4 = (self3.GetReach() - num3) / num2;
    return (double) num4 >= 0.0 ? num4 : num1;
  }

  public float IntersectSegmentBetween(Vector32 start, Vector32 end)
  {
    float num = Vector32.Dot(end - start, this.GetDirection());
    if ((double) num == 0.0)
      return -1f;
    LightBeam self = this;
    float digit = Vector32.Dot(self.GetOrigin() - start, this.GetDirection()) / num;
    // The endpoints are excluded. Example: start z=0, end z=4, origin z=1 and direction (0,0,1)
    // give 1/4 = 0.25.
    return (double) digit > 0.0 && (double) digit < 1.0 ? digit : -1f;
  }

  public float IntersectLine(ValueRange range)
  {
    LightBeam self1 = this;
    float num1 = Vector32.Dot(range.step, self1.GetDirection());
    LightBeam self2 = this;
    float num2 = Vector32.Dot(range.origin, self2.GetDirection());
    // Unlike IntersectSegment, a step from either side is accepted; only a parallel step is
    // rejected.
    if ((double) num1 == 0.0)
      return -1f;
    LightBeam self3 = this;
    float num3 = (self3.GetReach() - num2) / num1;
    return (double) num3 >= 0.0 ? num3 : -1f;
  }

  public Tuple<Vector32, Vector32> FindBounds()
  {
    // Example: direction (0,0,1) gives a first axis of UnitX×(0,0,1) = (0,-1,0) and a second of
    // (0,-1,0)×(0,0,1) = (-1,0,0), both perpendicular to the direction.
    Vector32 t1 = Vector32.Cross(Vector32.UnitX, this.GetDirection());
    Vector32 t2 = t1.Normalized();
    t1 = Vector32.Cross(t2, this.GetDirection());
    Vector32 second = t1.Normalized();
    return new Tuple<Vector32, Vector32>(t2, second);
  }
}

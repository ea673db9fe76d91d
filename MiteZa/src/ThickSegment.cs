/*
 * A node describing a thick segment from a start point along a normalized second vector, with a
 * thickness and an offset, used for spatial tests. Visit on a box hands the four values to a
 * cylinder-box test; Dispatch runs an edge test against a hit triangle's vertices and returns its
 * negation; Visit on a point always returns false. Cloning goes through the base CloneCore and
 * then copies the four fields onto the result.
 */
using static MiteZa.io.FTypes;

internal sealed class ThickSegment : VisitableNode
{
  private float thickness;

  private Vector32 start;

  private Vector32 end;

  private float offset;

  public ThickSegment(Vector32 _beginStage, Vector32 _capStart2Point, float _thickness, float _capLength)
  {
    SetThickness(_thickness);
    SetStart(_beginStage);
    SetOffset(_capLength);
    // The end is stored as the result of Normalized on the second point, not the point as passed.
    SetEnd(_capStart2Point.Normalized());
  }

  public float GetThickness()
  {
    ThickSegment segment = this;
    float result = segment.thickness;

    return result;
  }

  public void SetThickness(float value)
  {
    thickness = value;
  }

  public Vector32 GetStart()
  {
    ThickSegment segment = this;
    Vector32 result = segment.start;

    return result;
  }

  public void SetStart(Vector32 value)
  {
    start = value;
  }

  public Vector32 GetEnd()
  {
    ThickSegment segment = this;
    Vector32 result = segment.end;
  
    return result;
  }

  public void SetEnd(Vector32 value)
  {
    end = value;
  }

  public float GetOffset()
  {
    ThickSegment segment = this;
    
    float result = segment.offset;


    return result;
  }

  public void SetOffset(float value)
  {
    offset = value;
  }

  public ThickSegment Clone4()
  {
    ThickSegment segment = this;
    
    // The base Clone result is cast to ThickSegment; the cast throws if that call produces another
    // type.
    ThickSegment result = (ThickSegment)segment.Clone();
    

    return result;
  }

  protected override VisitableNode CloneCore()
  {
    ThickSegment segment = (ThickSegment)base.CloneCore();
    ThickSegment copy = segment;
    
 
    // Thickness, start, offset and end are copied explicitly onto the base copy, so the clone
    // carries the same segment.
    copy.SetThickness(GetThickness());
    ThickSegment copy3 = segment;
    
    
    copy3.SetStart(GetStart());
    segment.SetOffset(GetOffset());
    segment.SetEnd(GetEnd());
    return segment;
  }

  public override bool Visit(Vector32 point)
  {
    // A point never counts as a hit, wherever it lies.
    return false;
  }

  public override bool Visit(AxisAlignedBox box)
  {
    
    Vector32 v = GetStart();
  
    Vector32 v2 = GetEnd();
 
    bool result = Intersections.CylinderIntersectsBox(v, v2, GetThickness(), GetOffset(), box);

    return result;
  }

  public override bool Dispatch(RayTriangle hit)
  {
    Vector32[] array = hit.Mesh.GetFaceVertices(hit.VertexIndex);
    // Only the first three face vertices are used, and the result inverts TestEdgeAgainstBox, so
    // true means that test returned false for this face.
    return !Intersections.TestEdgeAgainstBox(GetStart(), GetEnd(), GetThickness(), GetOffset(), array[0], array[1], array[2]);
  }
}

/// <summary>
/// A line segment that answers hit tests against boxes. It keeps both endpoints, the segment
/// length, and a ray from Start along End − Start. It reports a hit when the box holds an endpoint,
/// or when the ray meets the box at a distance strictly between zero and that length.
/// </summary>
internal sealed class LineSegmentShape : VisitableNode {
	public Vector32 Start;
	public Vector32 End;
	private ValueRange bounds;
	private float thickness;
	public LineSegmentShape(Vector32 nlBoundPt, Vector32 nrBoundPt) {
		this.Start = nlBoundPt;
		this.End = nrBoundPt;
		Vector32 delta = nrBoundPt - nlBoundPt;
		// Thickness holds the segment length; Start (0,0) and End (3,4) give delta (3,4) and a
		// thickness of 5.
		this.SetThickness(delta.Length());
		this.SetBounds(new ValueRange(nlBoundPt, nrBoundPt - nlBoundPt));
	}
	public ValueRange GetBounds() {
		return this.bounds;
	}
	public void SetBounds(ValueRange value) {
		this.bounds = value;
	}
	public float GetThickness() {
		return this.thickness;
	}
	public void SetThickness(float value) {
		this.thickness = value;
	}
	public LineSegmentShape CloneSegment() {
		return (LineSegmentShape)this.CreateClone();
	}
	protected new VisitableNode CreateClone() {
		LineSegmentShape clone = (LineSegmentShape)base.Clone();
		clone.Start = this.Start;
		clone.End = this.End;
		clone.SetBounds(this.GetBounds());
		clone.SetThickness(this.GetThickness());
		return clone;
	}
	public override bool Visit(Vector32 p) {
		return false;
	}
	public override bool Visit(AxisAlignedBox seg) {
		if (seg.Visit(this.Start))
		{
			return true;
		}
		if (seg.Visit(this.End))
		{
			return true;
		}
		float num = seg.IntersectRay(this.GetBounds());
		return num > 0f && num < this.GetThickness();
	}
	public override bool Dispatch(RayTriangle boxSeg) {
		float num = boxSeg.IntersectRay(this.GetBounds());
		// Dispatch returns the opposite of the ray test that Visit uses.
		return !(num > 0f && num < this.GetThickness());
	}
}

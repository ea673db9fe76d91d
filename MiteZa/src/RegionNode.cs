/*
 * Builds a containment tree of integer-grid polygons. Each node stores its points, absolute area,
 * orientation and bounding box, and InsertNode pushes a new polygon down to the deepest inserted
 * node that fully holds it. ProjectPoints converts the points back to floats by dividing by the
 * scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
public sealed class RegionNode
{
    public LongPoint[] Points = null;
    public List<RegionNode> children = null;
    public long Area;
    public bool Reversed;
    public float scale;
    public bool IsExterior;
    public bool IsClosed;
    public LongPoint MinPoint;
    public LongPoint MaxPoint;

    public RegionNode(LongPoint[] pts, float scale, bool exterior)
    {
        this.Points = pts;
        this.children = new List<RegionNode>();
        this.Area = Math.Abs(PolygonMath.SignedArea(pts));
        this.IsClosed = PolygonMath.IsCounterClockwise(pts);
        // True when the orientation disagrees with the exterior flag. A counter-clockwise exterior
        // or a clockwise interior gives false, and the other two pairs give true.
        this.Reversed = (!this.IsClosed && exterior) || (this.IsClosed && !exterior);
        this.scale = scale;
        this.IsExterior = exterior;
        PolygonMath.GetBounds(pts, out this.MinPoint, out this.MaxPoint);

    }

    public List<Vector2> ProjectPoints()
    {
        return Points.Select(ToVector).ToList();
    }

    /// <summary>
    /// A cheap bounding-box check runs first, and the polygon test runs only if every point of nd
    /// lies inside this box. Any point classified as anything other than Inside gives false.
    /// </summary>
    public bool ContainsNode(RegionNode nd)
    {
        for (int i = 0; i < nd.Points.Length; i++)
        {
            if (nd.Points[i].X < MinPoint.X)
            {
                return false;
            }
            if (nd.Points[i].X > MaxPoint.X)
            {
                return false;
            }
            if (nd.Points[i].Y < MinPoint.Y)
            {
                return false;
            }
            if (nd.Points[i].Y > MaxPoint.Y)
            {
                return false;
            }
        }
        Containment containment = Containment.None;
        for (int i = 0; i < nd.Points.Length; i++)
        {
            PolygonMath.ClassifyPointInPolygon(ref containment, this.Points, ref nd.Points[i]);
            if (containment != Containment.Inside)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Checks the children in list order and descends into the first that holds nd. Nodes already
    /// in the list are never moved under nd, so a polygon inserted before its enclosing one stays
    /// its sibling.
    /// </summary>
    public void InsertNode(RegionNode nd)
    {
        foreach (RegionNode bounds in this.children)
        {
            if (bounds.ContainsNode(nd))
            {
                bounds.InsertNode(nd);
                return;
            }
        }
        this.children.Add(nd);
    }

    /// <summary>
    /// For example, with scale 100 the point (1500, -200) becomes (15, -2).
    /// </summary>
    private Vector2 ToVector(LongPoint pt)
    {
        return new Vector2(pt.X / this.scale, pt.Y / this.scale);
    }
}

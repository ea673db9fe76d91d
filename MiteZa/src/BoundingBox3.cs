/*
 * Holds an axis-aligned 3D box as a min and a max corner and offers builders, queries and in-place
 * edits on that pair. Every folding builder starts from an inverted "empty" box, with min at
 * float.MaxValue and max at float.MinValue, so the first point, polygon, vertex or box it sees
 * replaces both corners. Later inputs widen the corners with component-wise min and max. Queries
 * derive corners, center, size, overlap tests, ray distance and signed distance from the two
 * fields. Mutators such as Translate, Inflate, Transform and Union overwrite them through SetMin
 * and SetMax, which do no ordering or validation.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;

public sealed class BoundingBox3 : IEquatable<BoundingBox3>
{
    private Vector32 max;
    private Vector32 min;

    /// <summary>
    /// Builds the empty box, the same state Reset restores. Its size is negative infinity on every
    /// axis, because float.MinValue minus float.MaxValue overflows, and a Union with any box yields
    /// that box.
    /// </summary>
    public BoundingBox3() : this(new Vector32(float.MaxValue), new Vector32(float.MinValue))
    {
    }

    /// <summary>
    /// Stores a as min and b as max exactly as given, without swapping. Intersection relies on this
    /// and can return a box whose min exceeds its max.
    /// </summary>
    public BoundingBox3(Vector32 a, Vector32 b)
    {
        SetMin(a);
        SetMax(b);
    }

    /// <summary>
    /// Folds every point into the box. For example, points (1,5,2) and (3,0,4) give min (1,0,2) and
    /// max (3,5,4). An empty list leaves the empty box.
    /// </summary>
    public BoundingBox3(System.Collections.Generic.List<Vector32> val)
    {
        SetMin(new Vector32(float.MaxValue));
        SetMax(new Vector32(float.MinValue));
        foreach (Vector32 o in val)
        {
            SetMin(Vector32.ComponentMin(GetMin(), o));
            SetMax(Vector32.ComponentMax(GetMax(), o));
        }
    }

    /// <summary>
    /// Takes X and Y from each polygon's MinBounds and MaxBounds, converted to float, and Z from
    /// the lowest and highest polygon Elevation across every list in the array. With no polygons
    /// the result stays inverted.
    /// </summary>
    public BoundingBox3(System.Collections.Generic.List<Polygon>[] polygons)
    {
        int d;
        float val = float.MinValue;
        float val2 = float.MaxValue;

        Vector2 best = new Vector2(float.MaxValue);
        Vector2 val5 = new Vector2(float.MinValue);
        for (d = 0; d < polygons.Length; d++)
        {
            foreach (Polygon val6 in polygons[d])
            {
                best = Vector2.ComponentMin(CoreExtensions.ToFloat(val6.MinBounds), best);
                val5 = Vector2.ComponentMax(CoreExtensions.ToFloat(val6.MaxBounds), val5);
                val2 = System.Math.Min(val2, (float)val6.Elevation);
                val = System.Math.Max(val, (float)val6.Elevation);
            }
        }
        SetMin(new Vector32(best.VectorX, best.VectorY, val2));
        SetMax(new Vector32(val5.VectorX, val5.VectorY, val));
    }

    /// <summary>
    /// Each id indexes GetTriangles, and each of that triangle's three vertex indices indexes the
    /// transformed vertex array, so the box is in transformed space. An id outside the array throws
    /// IndexOutOfRangeException.
    /// </summary>
    public BoundingBox3(System.Collections.Generic.List<int> triangleIds, FoldableMesh mesh)
    {
        Vector32 vertex;
        Vector32 best, worst;
        Vector32[] vertices = mesh.GetTransformedVertices();

        best = new Vector32(float.MaxValue);
        worst = new Vector32(float.MinValue);
        vertex = Vector32.Zero;
        Triangle[] triangles = mesh.GetTriangles();
        foreach (int id in triangleIds)
        {
            for (int i = 0; i < 3; i++)
            {
                vertex = vertices[triangles[id].Vertices[i]];
                best = Vector32.ComponentMin(best, vertex);
                worst = Vector32.ComponentMax(worst, vertex);
            }
        }
        SetMin(best);
        SetMax(worst);
    }

    /// <summary>
    /// Grows the empty box by Union with each box in turn, so the order of the list does not
    /// matter.
    /// </summary>
    public BoundingBox3(System.Collections.Generic.List<BoundingBox3> boxes)
    {
        SetMin(new Vector32(float.MaxValue));
        SetMax(new Vector32(float.MinValue));
        foreach (BoundingBox3 boundingBox in boxes)
        {
            Union(boundingBox);
        }
    }

    /// <summary>
    /// X and Y come from every part returned by each layer's GetParts, while Z comes from ZMmBottom
    /// and ZMmTop rather than from polygon elevations.
    /// </summary>
    public BoundingBox3(System.Collections.Generic.List<Layer> layers)
    {
        int i;

        Vector2 best = new Vector2(float.MaxValue);
        Vector2 val = new Vector2(float.MinValue);
        float val2 = float.MinValue;
        float val3 = float.MaxValue;

        for (i = 0; i < layers.Count; i++)
        {
            foreach (Polygon val4 in layers[i].GetParts())
            {
                best = Vector2.ComponentMin(CoreExtensions.ToFloat(val4.MinBounds), best);
                val = Vector2.ComponentMax(CoreExtensions.ToFloat(val4.MaxBounds), val);
            }
            val3 = System.Math.Min(val3, (float)layers[i].ZMmBottom);
            val2 = System.Math.Max(val2, (float)layers[i].ZMmTop);
        }
        SetMin(new Vector32(best.VectorX, best.VectorY, val3));
        SetMax(new Vector32(val.VectorX, val.VectorY, val2));
    }

    public BoundingBox3(System.Collections.Generic.List<MiteZa.objects.StlModel> models, bool useClipBox = false)
    {
        SetMin(new Vector32(float.MaxValue));
        SetMax(new Vector32(float.MinValue));

        foreach (MiteZa.objects.StlModel model in models)
        {
            // UpdateBounds is called whenever the clip box is null, before either branch reads the
            // model's clip box or bounding box.
            if (model.GetClipBox() == null)
            {
                model.UpdateBounds();
            }
            if (useClipBox)
            {
                SetMin(Vector32.ComponentMin(model.GetClipBox().GetMin(), GetMin()));
                SetMax(Vector32.ComponentMax(model.GetClipBox().GetMax(), GetMax()));
            }
            else
            {
                SetMin(Vector32.ComponentMin(model.GetBoundingBox().GetMin(), GetMin()));
                SetMax(Vector32.ComponentMax(model.GetBoundingBox().GetMax(), GetMax()));
            }
        }
    }

    public BoundingBox3(System.Collections.Generic.List<MiteZa.fobject.FLinkedCopy> copies, bool useClipBox = false)
    {
        SetMin(new Vector32(float.MaxValue));
        SetMax(new Vector32(float.MinValue));

        // Each branch calls CreateOutline again for min and for max, so the outline is built
        // twice per copy.
        foreach (MiteZa.fobject.FLinkedCopy copy in copies)
        {
            if (useClipBox)
            {
                SetMin(Vector32.ComponentMin(copy.CreateOutline(true).GetMin(), GetMin()));
                SetMax(Vector32.ComponentMax(copy.CreateOutline(true).GetMax(), GetMax()));
            }
            else
            {
                SetMin(Vector32.ComponentMin(copy.CreateOutline(false).GetMin(), GetMin()));
                SetMax(
                    Vector32.ComponentMax(copy.CreateOutline(false).GetMax(), GetMax()));
            }
        }
    }

    /// <summary>
    /// The four accessors are the only place the fields are read or written, and every other member
    /// goes through them.
    /// </summary>
    public Vector32 GetMax()
    {
        return max;
    }

    public void SetMax(Vector32 value)
    {
        max = value;
    }

    public Vector32 GetMin()
    {
        return min;
    }

    public void SetMin(Vector32 value)
    {
        min = value;
    }

    /// <summary>
    /// Restores the empty state of the default constructor, so the instance can be refilled with
    /// Union.
    /// </summary>
    public void Reset()
    {
        SetMax(new Vector32(float.MinValue));
        SetMin(new Vector32(float.MaxValue));
    }

    public Vector32 GetCenter() => Center();
    public Vector32 GetSize() => Size();

    /// <summary>
    /// Averages the two corners. For the empty box, float.MinValue plus float.MaxValue is exactly
    /// zero, so its center is the origin.
    /// </summary>
    public Vector32 Center()
    {
        Vector32 center = (GetMax() + GetMin()) / 2f;
        return center;
    }

    /// <summary>
    /// Max minus min on each axis, so it is negative on any axis where min exceeds max.
    /// </summary>
    public Vector32 Size()
    {
        Vector32 size = GetMax() - GetMin();
        return size;
    }

    /// <summary>
    /// A box with one inverted axis gives a negative volume, and one
    /// with two inverted axes gives a positive one.
    /// </summary>
    public float Volume()
    {
        return Size().VectorX * Size().VectorY * Size().Z;
    }

    /// <summary>
    /// Each CornerXxx method takes the listed axes from max and the rest from min; MinCorner and
    /// MaxCorner take all three from one side.
    /// </summary>
    public Vector32 MinCorner()
    {
        return new Vector32(GetMin().VectorX, GetMin().VectorY, GetMin().Z);
    }

    public Vector32 CornerXMax()
    {
        return new Vector32(GetMax().VectorX, GetMin().VectorY, GetMin().Z);
    }

    public Vector32 CornerXYMax()
    {
        return new Vector32(GetMax().VectorX, GetMax().VectorY, GetMin().Z);
    }

    public Vector32 CornerYMax()
    {
        return new Vector32(GetMin().VectorX, GetMax().VectorY, GetMin().Z);
    }

    public Vector32 CornerZMax()
    {
        return new Vector32(GetMin().VectorX, GetMin().VectorY, GetMax().Z);
    }

    public Vector32 CornerXZMax()
    {
        return new Vector32(GetMax().VectorX, GetMin().VectorY, GetMax().Z);
    }

    public Vector32 MaxCorner()
    {
        return new Vector32(GetMax().VectorX, GetMax().VectorY, GetMax().Z);
    }

    public Vector32 CornerYZMax()
    {
        return new Vector32(GetMin().VectorX, GetMax().VectorY, GetMax().Z);
    }

    /// <summary>
    /// Both corners must pass MathUtil.IsFinite for the box to count as finite.
    /// </summary>
    public bool IsFinite()
    {
        if (!MathUtil.IsFinite(GetMin()))
        {
            return false;
        }

        return MathUtil.IsFinite(GetMax());
    }

    /// <summary>
    /// Indices 0 to 3 walk the min-Z face from min around through X, then Y. Indices 4 to 7 repeat
    /// that order at max Z, so corner i+4 lies directly above corner i. DrawWireframe depends on
    /// this layout.
    /// </summary>
    public Vector32[] Corners()
    {
        Vector32[] corners = new Vector32[8];
        corners[0] = new Vector32(GetMin().VectorX, GetMin().VectorY, GetMin().Z);
        corners[1] = new Vector32(GetMax().VectorX, GetMin().VectorY, GetMin().Z);
        corners[2] = new Vector32(GetMax().VectorX, GetMax().VectorY, GetMin().Z);
        corners[3] = new Vector32(GetMin().VectorX, GetMax().VectorY, GetMin().Z);
        corners[4] = new Vector32(GetMin().VectorX, GetMin().VectorY, GetMax().Z);
        corners[5] = new Vector32(GetMax().VectorX, GetMin().VectorY, GetMax().Z);
        corners[6] = new Vector32(GetMax().VectorX, GetMax().VectorY, GetMax().Z);
        corners[7] = new Vector32(GetMin().VectorX, GetMax().VectorY, GetMax().Z);
        return corners;
    }

    /// <summary>
    /// Reads the enum value as three base-3 digits for X, Y and Z, where 0 selects min, 1 center
    /// and 2 max. For example, 14 gives 14/9 = 1 for center X, 14%9 = 5 and 5/3 = 1 for center Y,
    /// and 5%3 = 2 for max Z. Values from 18 up fall into the max-X branch.
    /// </summary>
    public Vector32 PointAt(MiteZa.fsettings.BoundingBoxSideLocation BboxSide)
    {
        int t = (int)BboxSide;
        Vector32 point = Vector32.Zero;
        if (t / 9 == 0)
        {
            point.VectorX = GetMin().VectorX;
        }
        else if (t / 9 == 1)
        {
            point.VectorX = Center().VectorX;
        }
        else
        {
            point.VectorX = GetMax().VectorX;
        }

        int t2 = t % 9;
        if (t2 / 3 == 0)
        {
            point.VectorY = GetMin().VectorY;
        }
        else if (t2 / 3 == 1)
        {
            point.VectorY = Center().VectorY;
        }
        else
        {
            point.VectorY = GetMax().VectorY;
        }

        int t3 = t2 % 3;
        if (t3 == 0)
        {
            point.Z = GetMin().Z;
        }
        else if (t3 == 1)
        {
            point.Z = Center().Z;
        }
        else
        {
            point.Z = GetMax().Z;
        }

        return point;
    }

    /// <summary>
    /// MemberwiseClone copies only the min and max fields.
    /// </summary>
    public BoundingBox3 Clone()
    {
        BoundingBox3 source = this;
        return source.CloneCore();
    }

    protected BoundingBox3 CloneCore()
    {
        BoundingBox3 copy = (BoundingBox3)MemberwiseClone();
        return copy;
    }

    public void Translate(Vector32 offset)
    {
        SetMax(GetMax() + offset);
        SetMin(GetMin() + offset);
    }

    /// <summary>
    /// Unlike Transform, only the two stored corners are mapped, so with a rotating matrix the
    /// result can differ from the box around all eight corners, and min may end up above max on an
    /// axis.
    /// </summary>
    public void ApplyTransform(float x, float y, float z, Vector32 translation)
    {
        Matrix42 matrix = Matrix42.CreateTransform(x, y, z, translation);

        SetMin(Vector32.Transform(GetMin(), matrix));
        SetMax(Vector32.Transform(GetMax(), matrix));
    }

    /// <summary>
    /// Moves each face outward by the per-axis amount. For example, min (0,0,0) and max (10,10,10)
    /// inflated by (1,2,3) become (-1,-2,-3) and (11,12,13). Negative amounts shrink the box and
    /// can invert it.
    /// </summary>
    public void Inflate(float x, float y, float z)
    {
        SetMin(GetMin() - new Vector32(x, y, z));
        SetMax(GetMax() + new Vector32(x, y, z));
    }

    public void Deflate(float x, float y, float z)
    {
        Inflate(-x, -y, -z);
    }

    /// <summary>
    /// Maps all eight corners and refits an axis-aligned box around them, so the result still
    /// encloses the transformed box under rotation.
    /// </summary>
    public void Transform(Matrix42 value)
    {
        Vector32 newMin = new Vector32(float.MaxValue);
        Vector32 newMax = new Vector32(float.MinValue);
        Vector32[] corners = Corners();
        for (int i = 0; i < corners.Length; i++)
        {
            Vector32 transformed = Vector32.Transform(corners[i], value);
            newMin = Vector32.ComponentMin(transformed, newMin);
            newMax = Vector32.ComponentMax(transformed, newMax);
        }

        SetMin(newMin);
        SetMax(newMax);
    }

    /// <summary>
    /// Same refit as Transform, using ref and out overloads so the matrix and vectors are passed by
    /// reference.
    /// </summary>
    public void TransformCorners(ref Matrix42 matrix)
    {
        int i;
        Vector32[] corners;

        Vector32 newMin = new Vector32(float.MaxValue);
        Vector32 newMax = new Vector32(float.MinValue);
        Vector32 transformed = Vector32.Zero;

        corners = Corners();
        for (i = 0; i < corners.Length; i++)
        {
            Vector32.Transform(ref corners[i], ref matrix, out transformed);
            Vector32.ComponentMin(ref transformed, ref newMin, out newMin);
            Vector32.ComponentMax(ref transformed, ref newMax, out newMax);
        }

        SetMin(newMin);
        SetMax(newMax);
    }

    /// <summary>
    /// Grows this box to cover the other one. Union with an empty box leaves this box unchanged.
    /// </summary>
    public void Union(BoundingBox3 other)
    {
        SetMin(Vector32.ComponentMin(other.GetMin(), GetMin()));
        SetMax(Vector32.ComponentMax(other.GetMax(), GetMax()));
    }

    /// <summary>
    /// a only pulls min down and b only pushes max up. Passing the same point as both adds that
    /// point to the box.
    /// </summary>
    public void Union(Vector32 a, Vector32 b)
    {
        SetMin(Vector32.ComponentMin(a, GetMin()));
        SetMax(Vector32.ComponentMax(b, GetMax()));
    }

    /// <summary>
    /// Compares closed intervals on each axis, so boxes that only touch at a face, edge or corner
    /// still count as intersecting.
    /// </summary>
    public bool Intersects(BoundingBox3 other)
    {
        if (GetMax().VectorX < other.GetMin().VectorX)
        {
            return false;
        }
        if (GetMin().VectorX > other.GetMax().VectorX)
        {
            return false;
        }

        if (GetMax().VectorY < other.GetMin().VectorY)
        {
            return false;
        }
        if (GetMin().VectorY > other.GetMax().VectorY)
        {
            return false;
        }

        if (GetMax().Z < other.GetMin().Z)
        {
            return false;
        }
        if (GetMin().Z > other.GetMax().Z)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Keeps the larger min and the smaller max per axis. For disjoint boxes the result is
    /// inverted; for example, X ranges [0,2] and [3,5] give min 3 and max 2. Intersects can test
    /// for overlap beforehand.
    /// </summary>
    public BoundingBox3 Intersection(BoundingBox3 other)
    {
        Vector32 newMin = Vector32.ComponentMax(GetMin(), other.GetMin());
        Vector32 newMax = Vector32.ComponentMin(GetMax(), other.GetMax());

        BoundingBox3 result = new BoundingBox3(newMin, newMax);

        return result;
    }

    /// <summary>
    /// Same closed-interval test as Intersects, but only on X and Y, so boxes at any heights pass
    /// when their footprints meet.
    /// </summary>
    public bool IntersectsXY(BoundingBox3 other)
    {
        if (GetMax().VectorX < other.GetMin().VectorX)
        {
            return false;
        }
        if (GetMin().VectorX > other.GetMax().VectorX)
        {
            return false;
        }

        if (GetMax().VectorY < other.GetMin().VectorY)
        {
            return false;
        }
        if (GetMin().VectorY > other.GetMax().VectorY)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True only when the other box's min and max both lie strictly inside this box on all three
    /// axes. Shared faces or partial overlap return false.
    /// </summary>
    public bool Overlaps(BoundingBox3 other)
    {
        if (!(other.GetMax().VectorX < GetMax().VectorX))
        {
            return false;
        }
        if (!(other.GetMin().VectorX > GetMin().VectorX))
        {
            return false;
        }
        if (other.GetMax().VectorY < GetMax().VectorY && other.GetMin().VectorY > GetMin().VectorY && other.GetMax().Z < GetMax().Z)
        {
            return other.GetMin().Z > GetMin().Z;
        }

        return false;
    }

    /// <summary>
    /// Checks whether the point lies strictly inside the box on every axis; no direction is
    /// involved, and a point on a face counts as outside. SignedDistance uses this to choose its
    /// inside branch.
    /// </summary>
    public bool IntersectsRay(ref Vector32 point)
    {
        if (!(point.VectorX < GetMax().VectorX))
        {
            return false;
        }
        if (!(point.VectorY < GetMax().VectorY))
        {
            return false;
        }
        if (point.Z < GetMax().Z && point.VectorX > GetMin().VectorX && point.VectorY > GetMin().VectorY)
        {
            return point.Z > GetMin().Z;
        }

        return false;
    }

    public void Inflate(float amount)
    {
        SetMin(GetMin() - new Vector32(amount));
        SetMax(GetMax() + new Vector32(amount));
    }

    /// <summary>
    /// Drops Z and builds the rectangle from the XY of min and max.
    /// </summary>
    public QuadNode ToRect()
    {
        Vector32 corner = GetMin();
        Vector2 minXY = corner.Xy();
        corner = GetMax();
        QuadNode rect = new QuadNode(minXY, corner.Xy());
        return rect;
    }

    /// <summary>
    /// Draws from size and center rather than from corners, converting the color to HSLA for the
    /// renderer.
    /// </summary>
    public void Draw(SkiaSharp.SKColor value)
    {
        WireframeRenderer.DrawOriented(Size(), Center(), SkiaHelpers.ToHsla(value), 1f);
    }

    /// <summary>
    /// Exact component equality of both corners, with no tolerance. A null argument throws
    /// NullReferenceException.
    /// </summary>
    public bool Equals(BoundingBox3 other)
    {
        if (other.GetMin().Equals(GetMin()))
        {
            return other.GetMax().Equals(GetMax());
        }

        return false;
    }

    /// <summary>
    /// Largest extent across the three axes. For the empty box it is negative infinity.
    /// </summary>
    public float LongestSide()
    {
        float longest = Size().VectorX;
        longest = System.Math.Max(longest, Size().VectorY);
        longest = System.Math.Max(longest, Size().Z);

        return longest;
    }

    /// <summary>
    /// Uses the slab method. For each axis it finds the ray parameters t where origin plus t times
    /// step crosses the min and max planes; tNear is the latest entry and tFar the earliest exit.
    /// For example, origin (0,0,0), step (1,1,1) and box (2,2,2) to (4,4,4) give t = 2 and 4 on
    /// every axis, so the result is 2. The result is in multiples of step, not world units unless
    /// step has unit length.
    /// </summary>
    public float RayDistance(ValueRange p)
    {
        float t1 = ((GetMin().VectorX - p.origin.VectorX) / p.step.VectorX);
        float t2 = ((GetMax().VectorX - p.origin.VectorX) / p.step.VectorX);

        float t1y = ((GetMin().VectorY - p.origin.VectorY) / p.step.VectorY);
        float t2y = ((GetMax().VectorY - p.origin.VectorY) / p.step.VectorY);

        float t1z = ((GetMin().Z - p.origin.Z) / p.step.Z);
        float t2z = ((GetMax().Z - p.origin.Z) / p.step.Z);

        float tNear = System.Math.Max(System.Math.Max(System.Math.Min(t1, t2), System.Math.Min(t1y, t2y)), System.Math.Min(t1z, t2z));
        float tFar = System.Math.Min(System.Math.Min(System.Math.Max(t1, t2), System.Math.Max(t1y, t2y)), System.Math.Max(t1z, t2z));

        // The whole box is behind the origin.
        if (tFar < 0f)
        {
            return -1f;
        }

        // The slab intervals do not overlap, so the ray misses.
        if (tNear > tFar)
        {
            return -1f;
        }

        // The origin is inside the box, so the exit parameter is returned instead of a negative
        // entry.
        if (tNear < 0f)
        {
            return tFar;
        }

        return tNear;
    }

    /// <summary>
    /// The four XY corners of the min-Z face, in the same order as Corners indices 0 to 3,
    /// converted to double.
    /// </summary>
    public List<Vector2d> ProjectedCorners()
    {
        List<Vector2d> corners = new System.Collections.Generic.List<Vector2d>();
        corners.Add(CoreExtensions.ToDouble(MinCorner().Xy()));
        corners.Add(CoreExtensions.ToDouble(CornerXMax().Xy()));
        corners.Add(CoreExtensions.ToDouble(CornerXYMax().Xy()));
        corners.Add(CoreExtensions.ToDouble(CornerYMax().Xy()));

        return corners;
    }

    /// <summary>
    /// Joins a pooled label, min, a line break, a second pooled label and max.
    /// </summary>
    public override string ToString()
    {
        string[] str = new string[5];
        str[0] = StringPool.GetString(313723561);
        str[1] = GetMin().ToString();
        str[2] = System.Environment.NewLine;
        str[3] = StringPool.GetString(313723548);
        str[4] = GetMax().ToString();
        string text = string.Concat(str);

        return text;
    }

    /// <summary>
    /// Draws the 12 edges from the Corners layout: four around the bottom face, four verticals
    /// joining i to i+4, and four around the top face.
    /// </summary>
    public void DrawWireframe(SkiaSharp.SKColor value)
    {
        Vector32[] corners = Corners();
        DebugDraw.AddColoredLine(corners[0], corners[1], value);
        DebugDraw.AddColoredLine(corners[1], corners[2], value);
        DebugDraw.AddColoredLine(corners[2], corners[3], value);
        DebugDraw.AddColoredLine(corners[3], corners[0], value);
        DebugDraw.AddColoredLine(corners[0], corners[4], value);
        DebugDraw.AddColoredLine(corners[1], corners[5], value);
        DebugDraw.AddColoredLine(corners[3], corners[7], value);
        DebugDraw.AddColoredLine(corners[6], corners[2], value);
        DebugDraw.AddColoredLine(corners[4], corners[5], value);
        DebugDraw.AddColoredLine(corners[5], corners[6], value);
        DebugDraw.AddColoredLine(corners[6], corners[7], value);
        DebugDraw.AddColoredLine(corners[7], corners[4], value);
    }

    /// <summary>
    /// Appends the same 12 edges to the caller's list, which is not cleared first, using the named
    /// corner methods instead of the array.
    /// </summary>
    public void CollectEdges(List<DimensionLine> edges)
    {
        edges.Add(new DimensionLine(MinCorner(), CornerXMax()));

        edges.Add(new DimensionLine(CornerXMax(), CornerXYMax()));

        edges.Add(new DimensionLine(CornerXYMax(), CornerYMax()));

        edges.Add(new DimensionLine(CornerYMax(), MinCorner()));

        edges.Add(new DimensionLine(MinCorner(), CornerZMax()));

        edges.Add(new DimensionLine(CornerXMax(), CornerXZMax()));

        edges.Add(new DimensionLine(CornerXYMax(), MaxCorner()));

        edges.Add(new DimensionLine(CornerYMax(), CornerYZMax()));

        edges.Add(new DimensionLine(CornerZMax(), CornerXZMax()));

        edges.Add(new DimensionLine(CornerXZMax(), MaxCorner()));

        edges.Add(new DimensionLine(MaxCorner(), CornerYZMax()));

        edges.Add(new DimensionLine(CornerYZMax(), CornerZMax()));
    }

    /// <summary>
    /// Inside the box, where IntersectsRay is true, the result is minus the gap to the nearest
    /// face. For box [0,10] on every axis and point (5,5,1), that is -1. Outside or on the surface,
    /// each axis contributes only how far the point lies beyond its interval, so point (13,14,5)
    /// gives dx 3, dy 4 and dz 0, and the result is 5. A point exactly on a face gives 0.
    /// </summary>
    internal float SignedDistance(ref Vector32 point)
    {
        if (IntersectsRay(ref point))
        {
            Vector32 toMax = GetMax() - point;
            Vector32 toMin = point - GetMin();
            float maxGap = MathUtil.Min3(toMax.VectorX, toMax.VectorY, toMax.Z);
            float minGap = MathUtil.Min3(toMin.VectorX, toMin.VectorY, toMin.Z);
            return -System.Math.Min(maxGap, minGap);
        }

        float dx = MathUtil.Max3(GetMin().VectorX - point.VectorX, 0f, point.VectorX - GetMax().VectorX);
        float dy = MathUtil.Max3(GetMin().VectorY - point.VectorY, 0f, point.VectorY - GetMax().VectorY);
        float dz = MathUtil.Max3(GetMin().Z - point.Z, 0f, point.Z - GetMax().Z);
        return MathUtil.Sqrt(dx * dx + dy * dy + dz * dz);
    }
}

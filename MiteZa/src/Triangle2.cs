/*
 * A mesh face holding three vertices, a cached normal, color, group id, index, label, six neighbor
 * slots and three flags. Rotate recomputes the normal, but Translate, Scale, Flip and
 * ApplyTransform leave it as it was, so a caller that needs a current normal calls ComputeNormal
 * afterward. Scale and Flip reorder vertices to reverse winding.
 */
using SkiaSharp;
using System;
using System.Text;

public sealed class Triangle2
{
    private int _model;

    public Vector32 VertexA; // vertex 1
    public Vector32 VertexB; // vertex 2
    public Vector32 VertexC; // vertex 3
    /// <summary>
    /// Returns a reference, so assigning through fix writes VertexC itself.
    /// </summary>
    public ref Vector32 fix => ref VertexC; // vertex 3, as the callers name it
    private Vector32 __normal; // normal

    private SKColor __color;
    private Guid __group;

    public bool IsPinned;
    public bool IsHidden;
    public bool IsMarked;
    private string __combo;

    public Guid Id = Guid.NewGuid();
    public int NeighborA = -1;
    public int NeighborB = -1;
    public int NeighborC = -1;
    public int NeighborD = -1;
    public int NeighborE = -1;
    public int NeighborF = -1;

    /// <summary>
    /// Leaves the vertices and normal at their defaults, with an empty group and index 0.
    /// </summary>
    public Triangle2()
    {
        SetColor(SKColors.Gray);
    }

    /// <summary>
    /// A gray face in no group, with index 0.
    /// </summary>
    public Triangle2(Vector32 av1, Vector32 av2, Vector32 av3) : this(av1, av2, av3, SKColors.Gray, Guid.Empty, 0)
    {
    }

    public Triangle2(Vector32 av1, Vector32 av2, Vector32 av3, SKColor colour, Guid grp, int mod)
    {
        VertexA = av1;
        VertexB = av2;
        VertexC = av3;
        SetColor(colour);
        SetGroupId(grp);
        ComputeCentroid();
        ComputeNormal();
        SetIndex(mod);
    }

    public int GetIndex()
    {
        return _model;
    }

    public void SetIndex(int value)
    {
        _model = value;
    }

    public Vector32 GetNormal()
    {
        return __normal;
    }

    public void SetNormal(Vector32 value)
    {
        __normal = value;
    }

    public SKColor GetColor()
    {
        return __color;
    }

    public void SetColor(SKColor value)
    {
        __color = value;
    }

    public Guid GetGroupId()
    {
        return __group;
    }

    public void SetGroupId(Guid value)
    {
        __group = value;
    }

    public string GetLabel()
    {
        return __combo;
    }

    public void SetLabel(string value)
    {
        __combo = value;
    }

    /// <summary>
    /// Joins the group id text, a pooled separator and the index, so two faces get the same key
    /// only when both their group and their index match.
    /// </summary>
    public string GetKey()
    {
        return GetGroupId().ToString() + StringPool.GetString(313769127) + GetIndex().ToString();
    }

    public override string ToString()
    {
        return string.Format(StringPool.GetString(313721893), GetIndex(), NeighborA, NeighborB, NeighborC, NeighborD, NeighborE, NeighborF, GetNormal().ToString());
    }

    /// <summary>
    /// MemberwiseClone copies every field, then the copy gets a new group id and a new Id, so it
    /// does not share a group with the original.
    /// </summary>
    public Triangle2 Clone()
    {
        Triangle2 curTri = (Triangle2)MemberwiseClone();
        curTri.SetGroupId(Guid.NewGuid());

        curTri.Id = System.Guid.NewGuid();

        return curTri;
    }

    public Vector32[] GetVertices()
    {
        Vector32[] _ = new Vector32[3];
        _[0] = VertexA;
        _[1] = VertexB;
        _[2] = VertexC;
        return _;
    }

    /// <summary>
    /// Cross product of AB and AC, so the normal follows the winding A, B, C: A(0,0,0), B(1,0,0),
    /// C(0,1,0) gives (0,0,1).
    /// </summary>
    public void ComputeNormal()
    {
        Vector32 a = VertexB - VertexA;
        Vector32 b = VertexC - VertexA;
        Vector32 _normal = Vector32.Cross(a, b).Normalized(); // normalized cross product
        SetNormal(_normal);
    }

    /// <summary>
    /// Mean of the three vertices, returned and not stored: (0,0,0), (3,0,0) and (0,3,0) give
    /// (1,1,0).
    /// </summary>
    public Vector32 ComputeCentroid()
    {
        Vector32 sum = VertexA + VertexB + VertexC;
        Vector32 mid = new Vector32(sum / 3f);
        return mid;
    }

    public void Translate(Vector32 shift)
    {
        VertexA = VertexA + shift;
        VertexB = VertexB + shift;
        VertexC = VertexC + shift;
    }

    public void Scale(float sx, float sy, float sz)
    {
        VertexA = new Vector32(VertexA.X * sx, VertexA.Y * sy, VertexA.Z * sz);
        VertexB = new Vector32(VertexB.X * sx, VertexB.Y * sy, VertexB.Z * sz);
        VertexC = new Vector32(VertexC.X * sx, VertexC.Y * sy, VertexC.Z * sz);

        // A negative product means an odd number of mirrored axes, which reverses the winding;
        // swapping A and B restores it. With (-1,1,1) they swap, with (-1,-1,1) they do not, and a
        // zero factor never swaps.
        if (sx * sy * sz < 0f)
        {
            Vector32 t = VertexA;
            VertexA = VertexB;
            VertexB = t;
        }
    }

    /// <summary>
    /// Turns each vertex's XY part by v through CoreExtensions.Rotate, keeping Z, then refreshes
    /// the normal.
    /// </summary>
    public void Rotate(float v)
    {
        Vector2 ra = CoreExtensions.Rotate(VertexA.ToVector2(), (double)v);
        VertexA = new Vector32(ra.X, ra.Y, VertexA.Z);
        Vector2 rb = CoreExtensions.Rotate(VertexB.ToVector2(), (double)v);
        VertexB = new Vector32(rb.X, rb.Y, VertexB.Z);
        Vector2 rc = CoreExtensions.Rotate(VertexC.ToVector2(), (double)v);
        VertexC = new Vector32(rc.X, rc.Y, VertexC.Z);
        ComputeNormal();
    }

    /// <summary>
    /// Swapping B and C reverses the winding; NeighborA and NeighborC, and IsHidden and IsMarked,
    /// are swapped along with them, while the normal stays as it was.
    /// </summary>
    public void Flip()
    {
        Vector32 temp = VertexB;
        VertexB = VertexC;
        VertexC = temp;

        int tmpn = NeighborC;
        NeighborC = NeighborA;
        NeighborA = tmpn;

        int tmps = IsHidden ? 1 : 0;
        IsHidden = IsMarked;
        IsMarked = tmps == 1;
    }

    public void ApplyTransform(Matrix42 m)
    {
        VertexA = Vector32.Transform(VertexA, m);
        VertexB = Vector32.Transform(VertexB, m);
        VertexC = Vector32.Transform(VertexC, m);
    }

    public bool HasMarkedEdge()
    {
        return IsPinned || IsHidden || IsMarked;
    }

    public bool IsNear(Vector32 v, float tol)
    {
        bool stateR;
        stateR = ((VertexA - v).Length() < tol);
        stateR = stateR || ((VertexB - v).Length() < tol);
        stateR = stateR || ((VertexC - v).Length() < tol);

        return stateR;
    }

    /// <summary>
    /// Returns the first of A and B that is farther than tol from both v2 and v3, else C unchecked;
    /// given two vertices of this face, it yields the third.
    /// </summary>
    public Vector32 PickVertexAwayFrom(Vector32 v2, Vector32 v3, float tol)
    {
        if ((VertexA - v2).Length() > tol && (VertexA - v3).Length() > tol) return VertexA;
        if ((VertexB - v2).Length() > tol && (VertexB - v3).Length() > tol) return VertexB;
        return VertexC;
    }
}

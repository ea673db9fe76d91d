// Stand-in for the Clipper 6 polygon library (namespace ClipperLib), which no package registry serves.
// Only the members MiteZa calls; the clipping, offsetting and Minkowski work is handed on to the served
// Clipper2 2.0.0 (namespace Clipper2Lib). CleanPolygons follows Clipper 6's own vertex-stripping rule.
using System;
using System.Collections.Generic;
using C2 = Clipper2Lib;

namespace ClipperLib;

public struct IntPoint
{
    public long X;
    public long Y;

    public IntPoint(long x, long y)
    {
        X = x;
        Y = y;
    }

    /// <summary>Clipper 6 truncates toward zero when a double is stored.</summary>
    public IntPoint(double x, double y)
    {
        X = (long)x;
        Y = (long)y;
    }

    public IntPoint(IntPoint pt)
    {
        X = pt.X;
        Y = pt.Y;
    }

    public static bool operator ==(IntPoint a, IntPoint b) => a.X == b.X && a.Y == b.Y;

    public static bool operator !=(IntPoint a, IntPoint b) => a.X != b.X || a.Y != b.Y;

    public override bool Equals(object obj) => obj is IntPoint p && p == this;

    public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);

    public override string ToString() => X + "," + Y;
}

public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor }

public enum PolyType { ptSubject, ptClip }

public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative }

public enum JoinType { jtSquare, jtRound, jtMiter }

public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound }

public class Clipper
{
    public const int ioReverseSolution = 1;
    public const int ioStrictlySimple = 2;
    public const int ioPreserveCollinear = 4;

    private readonly C2.Paths64 subjects = new C2.Paths64();
    private readonly C2.Paths64 openSubjects = new C2.Paths64();
    private readonly C2.Paths64 clips = new C2.Paths64();

    public Clipper(int InitOptions = 0)
    {
        ReverseSolution = (InitOptions & ioReverseSolution) != 0;
        // Only stored: Execute never reads StrictlySimple. In Clipper 6, setting it splits output
        // polygons that touch at a vertex.
        StrictlySimple = (InitOptions & ioStrictlySimple) != 0;
        PreserveCollinear = (InitOptions & ioPreserveCollinear) != 0;
    }

    public bool ReverseSolution { get; set; }

    /// <summary>Clipper2 always returns strictly simple polygons; kept for the Clipper 6 option.</summary>
    public bool StrictlySimple { get; set; }

    public bool PreserveCollinear { get; set; }

    public bool AddPath(List<IntPoint> pg, PolyType polyType, bool Closed)
    {
        // Clipper 6 counts vertices after dropping repeated ones and throws for coordinates
        // outside its range. Here raw vertices are counted and no range is checked.
        if (pg == null || pg.Count < (Closed ? 3 : 2))
        {
            return false;
        }
        C2.Path64 path = ToPath64(pg);
        if (polyType == PolyType.ptClip)
        {
            if (!Closed)
            {
                // Clipper 6 throws its own ClipperException here, so a catch for that type will
                // not see this InvalidOperationException.
                throw new InvalidOperationException("AddPath: Open paths must be subject.");
            }
            clips.Add(path);
        }
        else if (Closed)
        {
            subjects.Add(path);
        }
        else
        {
            openSubjects.Add(path);
        }
        return true;
    }

    public bool AddPaths(List<List<IntPoint>> ppg, PolyType polyType, bool closed)
    {
        bool result = false;
        foreach (List<IntPoint> pg in ppg)
        {
            if (AddPath(pg, polyType, closed))
            {
                result = true;
            }
        }
        return result;
    }

    public void Clear()
    {
        subjects.Clear();
        openSubjects.Clear();
        clips.Clear();
    }

    /// <summary>
    /// Clipper2 takes one fill rule for both operands; the subject's is used (MiteZa passes the same
    /// rule for both). Open subjects are clipped but, as in Clipper 6's path output, not returned.
    /// </summary>
    public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType = PolyFillType.pftEvenOdd, PolyFillType clipFillType = PolyFillType.pftEvenOdd)
    {
        solution.Clear();
        C2.Clipper64 clipper = new C2.Clipper64();
        clipper.PreserveCollinear = PreserveCollinear;
        clipper.ReverseSolution = ReverseSolution;
        clipper.AddSubject(subjects);
        // Clipper 6 throws when open paths were added and the solution is a path list rather than
        // a PolyTree. Here they are clipped and the open result is dropped.
        clipper.AddOpenSubject(openSubjects);
        clipper.AddClip(clips);
        C2.Paths64 closed = new C2.Paths64();
        C2.Paths64 open = new C2.Paths64();
        bool ok = clipper.Execute(ToClipType(clipType), ToFillRule(subjFillType), closed, open);
        foreach (C2.Path64 path in closed)
        {
            solution.Add(FromPath64(path));
        }
        return ok;
    }

    public static double Area(List<IntPoint> poly)
    {
        return C2.Clipper.Area(ToPath64(poly));
    }

    public static List<List<IntPoint>> MinkowskiDiff(List<IntPoint> poly1, List<IntPoint> poly2)
    {
        List<List<IntPoint>> result = new List<List<IntPoint>>();
        foreach (C2.Path64 path in C2.Clipper.MinkowskiDiff(ToPath64(poly1), ToPath64(poly2), true))
        {
            result.Add(FromPath64(path));
        }
        return result;
    }

    public static List<List<IntPoint>> CleanPolygons(List<List<IntPoint>> polys, double distance = 1.415)
    {
        List<List<IntPoint>> result = new List<List<IntPoint>>(polys.Count);
        foreach (List<IntPoint> poly in polys)
        {
            result.Add(CleanPolygon(poly, distance));
        }
        return result;
    }

    /// <summary>
    /// Strips vertices closer than distance to a neighbour, vertices whose two neighbours are that
    /// close, and vertices that lie within distance of the line through their neighbours. Fewer
    /// than three remaining vertices give an empty path.
    /// </summary>
    public static List<IntPoint> CleanPolygon(List<IntPoint> path, double distance = 1.415)
    {
        int cnt = path.Count;
        if (cnt == 0)
        {
            return new List<IntPoint>();
        }
        Node[] nodes = new Node[cnt];
        for (int i = 0; i < cnt; i++)
        {
            nodes[i] = new Node { Pt = path[i] };
        }
        for (int i = 0; i < cnt; i++)
        {
            nodes[i].Next = nodes[(i + 1) % cnt];
            nodes[i].Next.Prev = nodes[i];
        }
        double distSqrd = distance * distance;
        Node op = nodes[0];
        while (!op.Done && op.Next != op.Prev)
        {
            if (PointsAreClose(op.Pt, op.Prev.Pt, distSqrd))
            {
                op = Exclude(op);
                cnt--;
            }
            else if (PointsAreClose(op.Prev.Pt, op.Next.Pt, distSqrd))
            {
                Exclude(op.Next);
                op = Exclude(op);
                cnt -= 2;
            }
            else if (SlopesNearCollinear(op.Prev.Pt, op.Pt, op.Next.Pt, distSqrd))
            {
                op = Exclude(op);
                cnt--;
            }
            else
            {
                op.Done = true;
                op = op.Next;
            }
        }
        if (cnt < 3)
        {
            cnt = 0;
        }
        List<IntPoint> result = new List<IntPoint>(cnt);
        for (int i = 0; i < cnt; i++)
        {
            result.Add(op.Pt);
            op = op.Next;
        }
        return result;
    }

    private sealed class Node
    {
        public IntPoint Pt;
        public Node Next;
        public Node Prev;
        public bool Done;
    }

    private static Node Exclude(Node op)
    {
        Node result = op.Prev;
        result.Next = op.Next;
        op.Next.Prev = result;
        result.Done = false;
        return result;
    }

    private static bool PointsAreClose(IntPoint a, IntPoint b, double distSqrd)
    {
        double dx = (double)a.X - b.X;
        double dy = (double)a.Y - b.Y;
        return dx * dx + dy * dy <= distSqrd;
    }

    private static double DistanceFromLineSqrd(IntPoint pt, IntPoint ln1, IntPoint ln2)
    {
        double a = (double)ln1.Y - ln2.Y;
        double b = (double)ln2.X - ln1.X;
        double c = a * ln1.X + b * ln1.Y;
        c = a * pt.X + b * pt.Y - c;
        double d = a * a + b * b;
        return d == 0 ? PointsDistSqrd(pt, ln1) : c * c / d;
    }

    private static double PointsDistSqrd(IntPoint a, IntPoint b)
    {
        double dx = (double)a.X - b.X;
        double dy = (double)a.Y - b.Y;
        return dx * dx + dy * dy;
    }

    /// <summary>The point lying geometrically between the other two is the one tested.</summary>
    private static bool SlopesNearCollinear(IntPoint pt1, IntPoint pt2, IntPoint pt3, double distSqrd)
    {
        if (Math.Abs(pt1.X - pt2.X) > Math.Abs(pt1.Y - pt2.Y))
        {
            if ((pt1.X > pt2.X) == (pt1.X < pt3.X))
            {
                return DistanceFromLineSqrd(pt1, pt2, pt3) < distSqrd;
            }
            if ((pt2.X > pt1.X) == (pt2.X < pt3.X))
            {
                return DistanceFromLineSqrd(pt2, pt1, pt3) < distSqrd;
            }
            return DistanceFromLineSqrd(pt3, pt1, pt2) < distSqrd;
        }
        if ((pt1.Y > pt2.Y) == (pt1.Y < pt3.Y))
        {
            return DistanceFromLineSqrd(pt1, pt2, pt3) < distSqrd;
        }
        if ((pt2.Y > pt1.Y) == (pt2.Y < pt3.Y))
        {
            return DistanceFromLineSqrd(pt2, pt1, pt3) < distSqrd;
        }
        return DistanceFromLineSqrd(pt3, pt1, pt2) < distSqrd;
    }

    internal static C2.Path64 ToPath64(List<IntPoint> path)
    {
        C2.Path64 result = new C2.Path64(path.Count);
        foreach (IntPoint pt in path)
        {
            result.Add(new C2.Point64(pt.X, pt.Y));
        }
        return result;
    }

    internal static List<IntPoint> FromPath64(C2.Path64 path)
    {
        List<IntPoint> result = new List<IntPoint>(path.Count);
        foreach (C2.Point64 pt in path)
        {
            result.Add(new IntPoint(pt.X, pt.Y));
        }
        return result;
    }

    private static C2.ClipType ToClipType(ClipType clipType) => clipType switch
    {
        ClipType.ctIntersection => C2.ClipType.Intersection,
        ClipType.ctUnion => C2.ClipType.Union,
        ClipType.ctDifference => C2.ClipType.Difference,
        _ => C2.ClipType.Xor,
    };

    internal static C2.FillRule ToFillRule(PolyFillType fillType) => fillType switch
    {
        PolyFillType.pftEvenOdd => C2.FillRule.EvenOdd,
        PolyFillType.pftNonZero => C2.FillRule.NonZero,
        PolyFillType.pftPositive => C2.FillRule.Positive,
        _ => C2.FillRule.Negative,
    };
}

public class ClipperOffset
{
    private readonly C2.ClipperOffset offset;

    public ClipperOffset(double miterLimit = 2.0, double arcTolerance = 0.25)
    {
        offset = new C2.ClipperOffset(miterLimit, arcTolerance);
    }

    public double MiterLimit
    {
        get => offset.MiterLimit;
        set => offset.MiterLimit = value;
    }

    public double ArcTolerance
    {
        get => offset.ArcTolerance;
        set => offset.ArcTolerance = value;
    }

    public void AddPath(List<IntPoint> path, JoinType joinType, EndType endType)
    {
        offset.AddPath(Clipper.ToPath64(path), ToJoinType(joinType), ToEndType(endType));
    }

    public void AddPaths(List<List<IntPoint>> paths, JoinType joinType, EndType endType)
    {
        foreach (List<IntPoint> path in paths)
        {
            AddPath(path, joinType, endType);
        }
    }

    public void Clear()
    {
        offset.Clear();
    }

    public void Execute(ref List<List<IntPoint>> solution, double delta)
    {
        solution ??= new List<List<IntPoint>>();
        solution.Clear();
        C2.Paths64 result = new C2.Paths64();
        offset.Execute(delta, result);
        foreach (C2.Path64 path in result)
        {
            solution.Add(Clipper.FromPath64(path));
        }
    }

    private static C2.JoinType ToJoinType(JoinType joinType) => joinType switch
    {
        JoinType.jtSquare => C2.JoinType.Square,
        JoinType.jtRound => C2.JoinType.Round,
        _ => C2.JoinType.Miter,
    };

    private static C2.EndType ToEndType(EndType endType) => endType switch
    {
        EndType.etClosedPolygon => C2.EndType.Polygon,
        EndType.etClosedLine => C2.EndType.Joined,
        EndType.etOpenButt => C2.EndType.Butt,
        EndType.etOpenSquare => C2.EndType.Square,
        _ => C2.EndType.Round,
    };
}

public struct DoublePoint
{
    public double X;
    public double Y;

    public DoublePoint(double x = 0, double y = 0)
    {
        X = x;
        Y = y;
    }

    public DoublePoint(IntPoint ip)
    {
        X = ip.X;
        Y = ip.Y;
    }
}

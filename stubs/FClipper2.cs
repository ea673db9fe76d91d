// Stand-in for FClipper2, a Clipper2 build with Z values (USINGZ) under its own namespace, which no
// package registry serves (also the namespaces FClipper2.ClipperClasses, FClipper2DotNet and FClip,
// of which MiteZa calls nothing). Only the members MiteZa calls. The 2-D work is handed on to the
// served Clipper2 2.0.0 (namespace Clipper2Lib, built without Z); Z is carried through: an output
// vertex that is an input vertex gets that vertex's Z, a new intersection vertex gets its Z from the
// ZCallback with the two input edges that cross there, an offset vertex the Z of the nearest input
// vertex.
using System;
using System.Collections.Generic;
using C2 = Clipper2Lib;

namespace FClipper2
{
    public struct Point64
    {
        public long X;
        public long Y;
        public long Z;

        public Point64(long x, long y, long z = 0)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Point64(double x, double y, double z = 0.0)
        {
            X = (long)Math.Round(x, MidpointRounding.AwayFromZero);
            Y = (long)Math.Round(y, MidpointRounding.AwayFromZero);
            Z = (long)Math.Round(z, MidpointRounding.AwayFromZero);
        }

        public Point64(Point64 pt)
        {
            X = pt.X;
            Y = pt.Y;
            Z = pt.Z;
        }

        /// <summary>As in Clipper2 with Z, points compare by X and Y only.</summary>
        public static bool operator ==(Point64 lhs, Point64 rhs) => lhs.X == rhs.X && lhs.Y == rhs.Y;

        public static bool operator !=(Point64 lhs, Point64 rhs) => lhs.X != rhs.X || lhs.Y != rhs.Y;

        public override bool Equals(object obj) => obj is Point64 p && p == this;

        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);

        public override string ToString() => X + "," + Y + "," + Z + " ";
    }

    public class Path64 : List<Point64>
    {
        public Path64()
        {
        }

        public Path64(int capacity) : base(capacity)
        {
        }

        public Path64(IEnumerable<Point64> path) : base(path)
        {
        }
    }

    public class Paths64 : List<Path64>
    {
        public Paths64()
        {
        }

        public Paths64(int capacity) : base(capacity)
        {
        }

        public Paths64(IEnumerable<Path64> paths) : base(paths)
        {
        }
    }

    public enum ClipType { NoClip, Intersection, Union, Difference, Xor }

    public enum FillRule { EvenOdd, NonZero, Positive, Negative }

    public enum JoinType { Miter, Square, Bevel, Round }

    public enum EndType { Polygon, Joined, Butt, Square, Round }

    public delegate void ZCallback64(Point64 bot1, Point64 top1, Point64 bot2, Point64 top2, ref Point64 intersectPt);

    public class Clipper64
    {
        private readonly List<Path64> subjects = new List<Path64>();
        private readonly List<Path64> openSubjects = new List<Path64>();
        private readonly List<Path64> clips = new List<Path64>();

        public ZCallback64 ZCallback { get; set; }

        /// <summary>Z given to new intersection vertices before the callback runs.</summary>
        public long DefaultZ { get; set; }

        public bool PreserveCollinear { get; set; } = true;

        public bool ReverseSolution { get; set; }

        public void AddSubject(Path64 path) => subjects.Add(path);

        public void AddSubject(Paths64 paths) => subjects.AddRange(paths);

        public void AddOpenSubject(Path64 path) => openSubjects.Add(path);

        public void AddOpenSubject(Paths64 paths) => openSubjects.AddRange(paths);

        public void AddClip(Path64 path) => clips.Add(path);

        public void AddClip(Paths64 paths) => clips.AddRange(paths);

        public void Clear()
        {
            subjects.Clear();
            openSubjects.Clear();
            clips.Clear();
        }

        public bool Execute(ClipType clipType, FillRule fillRule, Paths64 solutionClosed)
        {
            return Execute(clipType, fillRule, solutionClosed, new Paths64());
        }

        public bool Execute(ClipType clipType, FillRule fillRule, Paths64 solutionClosed, Paths64 solutionOpen)
        {
            solutionClosed.Clear();
            solutionOpen.Clear();
            C2.Clipper64 clipper = new C2.Clipper64();
            clipper.PreserveCollinear = PreserveCollinear;
            clipper.ReverseSolution = ReverseSolution;
            clipper.AddSubject(ZSupport.To2D(subjects));
            clipper.AddOpenSubject(ZSupport.To2D(openSubjects));
            clipper.AddClip(ZSupport.To2D(clips));
            C2.Paths64 closed = new C2.Paths64();
            C2.Paths64 open = new C2.Paths64();
            bool ok = clipper.Execute((C2.ClipType)clipType, (C2.FillRule)fillRule, closed, open);

            ZSupport.Resolver resolver = new ZSupport.Resolver(DefaultZ, ZCallback);
            // Subject vertices and edges go in first, so they win over clip ones at equal X, Y.
            resolver.AddPaths(subjects, true, true);
            resolver.AddPaths(openSubjects, true, false);
            resolver.AddPaths(clips, false, true);
            foreach (C2.Path64 path in closed)
            {
                solutionClosed.Add(resolver.Restore(path));
            }
            foreach (C2.Path64 path in open)
            {
                solutionOpen.Add(resolver.Restore(path));
            }
            return ok;
        }
    }

    public class ClipperOffset
    {
        private readonly C2.ClipperOffset offset;
        private readonly List<Path64> inputs = new List<Path64>();

        public ClipperOffset(double miterLimit = 2.0, double arcTolerance = 0.0, bool preserveCollinear = false, bool reverseSolution = false)
        {
            offset = new C2.ClipperOffset(miterLimit, arcTolerance, preserveCollinear, reverseSolution);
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

        public void AddPath(Path64 path, JoinType joinType, EndType endType)
        {
            inputs.Add(path);
            offset.AddPath(ZSupport.To2D(path), (C2.JoinType)joinType, (C2.EndType)endType);
        }

        public void AddPaths(Paths64 paths, JoinType joinType, EndType endType)
        {
            foreach (Path64 path in paths)
            {
                inputs.Add(path);
            }
            offset.AddPaths(ZSupport.To2D(paths), (C2.JoinType)joinType, (C2.EndType)endType);
        }

        public void Clear()
        {
            inputs.Clear();
            offset.Clear();
        }

        public void Execute(double delta, Paths64 solution)
        {
            solution.Clear();
            C2.Paths64 result = new C2.Paths64();
            offset.Execute(delta, result);
            foreach (C2.Path64 path in result)
            {
                solution.Add(ZSupport.NearestZ(path, inputs));
            }
        }
    }

    /// <summary>The static helpers of Clipper2 (its class Clipper), under the name MiteZa uses.</summary>
    public static class Clipper2
    {
        public static Paths64 SimplifyPaths(Paths64 paths, double epsilon, bool isClosedPaths = true)
        {
            ZSupport.Resolver resolver = new ZSupport.Resolver(0, null);
            resolver.AddPaths(paths, true, isClosedPaths);
            Paths64 result = new Paths64(paths.Count);
            foreach (C2.Path64 path in C2.Clipper.SimplifyPaths(ZSupport.To2D(paths), epsilon, isClosedPaths))
            {
                result.Add(resolver.Restore(path));
            }
            return result;
        }
    }

    internal static class ZSupport
    {
        public static C2.Path64 To2D(Path64 path)
        {
            C2.Path64 result = new C2.Path64(path.Count);
            foreach (Point64 pt in path)
            {
                result.Add(new C2.Point64(pt.X, pt.Y));
            }
            return result;
        }

        public static C2.Paths64 To2D(List<Path64> paths)
        {
            C2.Paths64 result = new C2.Paths64(paths.Count);
            foreach (Path64 path in paths)
            {
                result.Add(To2D(path));
            }
            return result;
        }

        /// <summary>Each vertex takes the Z of the nearest input vertex (one pass when all Z agree).</summary>
        public static Path64 NearestZ(C2.Path64 path, List<Path64> inputs)
        {
            bool sameZ = true;
            bool any = false;
            long firstZ = 0;
            foreach (Path64 input in inputs)
            {
                foreach (Point64 pt in input)
                {
                    if (!any)
                    {
                        firstZ = pt.Z;
                        any = true;
                    }
                    else if (pt.Z != firstZ)
                    {
                        sameZ = false;
                    }
                }
            }
            Path64 result = new Path64(path.Count);
            foreach (C2.Point64 pt in path)
            {
                long z = firstZ;
                if (!sameZ)
                {
                    // Clipper2 with Z copies each offset vertex's Z from the input vertex it was
                    // built from. The nearest input vertex can be another one, such as a vertex of
                    // a neighbouring path.
                    double best = double.MaxValue;
                    foreach (Path64 input in inputs)
                    {
                        foreach (Point64 ip in input)
                        {
                            double dx = (double)ip.X - pt.X;
                            double dy = (double)ip.Y - pt.Y;
                            double d = dx * dx + dy * dy;
                            if (d < best)
                            {
                                best = d;
                                z = ip.Z;
                            }
                        }
                    }
                }
                result.Add(new Point64(pt.X, pt.Y, z));
            }
            return result;
        }

        private struct Edge
        {
            public Point64 Bot;
            public Point64 Top;
            public bool IsSubject;
            public long MinX, MaxX, MinY, MaxY;
        }

        /// <summary>Restores Z on output vertices from the input paths.</summary>
        public sealed class Resolver
        {
            private readonly Dictionary<long, Dictionary<long, long>> vertexZ = new Dictionary<long, Dictionary<long, long>>();
            private readonly List<Edge> edges = new List<Edge>();
            private readonly long defaultZ;
            private readonly ZCallback64 callback;

            public Resolver(long defaultZ, ZCallback64 callback)
            {
                this.defaultZ = defaultZ;
                this.callback = callback;
            }

            public void AddPaths(List<Path64> paths, bool isSubject, bool isClosed)
            {
                foreach (Path64 path in paths)
                {
                    for (int i = 0; i < path.Count; i++)
                    {
                        Point64 pt = path[i];
                        if (!vertexZ.TryGetValue(pt.X, out Dictionary<long, long> column))
                        {
                            column = new Dictionary<long, long>();
                            vertexZ[pt.X] = column;
                        }
                        if (!column.ContainsKey(pt.Y))
                        {
                            column[pt.Y] = pt.Z;
                        }
                        if (i + 1 < path.Count || (isClosed && path.Count > 2))
                        {
                            AddEdge(pt, path[(i + 1) % path.Count], isSubject);
                        }
                    }
                }
            }

            private void AddEdge(Point64 a, Point64 b, bool isSubject)
            {
                // As in Clipper2, bot is the end with the larger Y.
                Edge e = a.Y >= b.Y ? new Edge { Bot = a, Top = b } : new Edge { Bot = b, Top = a };
                e.IsSubject = isSubject;
                e.MinX = Math.Min(a.X, b.X);
                e.MaxX = Math.Max(a.X, b.X);
                e.MinY = Math.Min(a.Y, b.Y);
                e.MaxY = Math.Max(a.Y, b.Y);
                edges.Add(e);
            }

            public Path64 Restore(C2.Path64 path)
            {
                Path64 result = new Path64(path.Count);
                foreach (C2.Point64 pt in path)
                {
                    Point64 p = new Point64(pt.X, pt.Y, defaultZ);
                    if (vertexZ.TryGetValue(pt.X, out Dictionary<long, long> column) && column.TryGetValue(pt.Y, out long z))
                    {
                        p.Z = z;
                    }
                    else
                    {
                        ResolveIntersection(ref p);
                    }
                    result.Add(p);
                }
                return result;
            }

            /// <summary>
            /// A new vertex is where two input edges cross (rounded to integers): the two edges
            /// nearest to it are handed to the callback, a subject edge first.
            /// </summary>
            private void ResolveIntersection(ref Point64 p)
            {
                // Clipper2 hands the callback the very two edges whose crossing made the vertex.
                // Here they are picked by distance within 2 units, so where three edges meet or a
                // vertex lies close, another pair may be passed.
                const double tolerance = 2.0;
                int first = -1;
                int second = -1;
                double firstDist = double.MaxValue;
                double secondDist = double.MaxValue;
                for (int i = 0; i < edges.Count; i++)
                {
                    Edge e = edges[i];
                    if (p.X < e.MinX - tolerance || p.X > e.MaxX + tolerance || p.Y < e.MinY - tolerance || p.Y > e.MaxY + tolerance)
                    {
                        continue;
                    }
                    double d = DistanceToSegmentSqrd(p, e.Bot, e.Top);
                    if (d > tolerance * tolerance)
                    {
                        continue;
                    }
                    if (d < firstDist)
                    {
                        second = first;
                        secondDist = firstDist;
                        first = i;
                        firstDist = d;
                    }
                    else if (d < secondDist)
                    {
                        second = i;
                        secondDist = d;
                    }
                }
                // When no input edge lies within reach, the callback is skipped and DefaultZ
                // stays, though Clipper2 would have run it for that intersection.
                if (first < 0 || callback == null)
                {
                    return;
                }
                Edge e1 = edges[first];
                // With only one edge near, it is passed as both edges, which Clipper2 never does.
                Edge e2 = second < 0 ? e1 : edges[second];
                if (!e1.IsSubject && e2.IsSubject)
                {
                    Edge t = e1;
                    e1 = e2;
                    e2 = t;
                }
                callback(e1.Bot, e1.Top, e2.Bot, e2.Top, ref p);
            }

            private static double DistanceToSegmentSqrd(Point64 p, Point64 a, Point64 b)
            {
                double dx = (double)b.X - a.X;
                double dy = (double)b.Y - a.Y;
                double px = (double)p.X - a.X;
                double py = (double)p.Y - a.Y;
                double len = dx * dx + dy * dy;
                double t = len == 0 ? 0 : Math.Max(0, Math.Min(1, (px * dx + py * dy) / len));
                double ex = px - t * dx;
                double ey = py - t * dy;
                return ex * ex + ey * ey;
            }
        }
    }
}

namespace FClipper2.ClipperClasses { public static class NamespaceMarker { } }

namespace FClipper2DotNet { public static class NamespaceMarker { } }

namespace FClip { public static class NamespaceMarker { } }

/*
 * Builds connector elements between pairs of trunk beams. ConnectAll walks every trunk and calls
 * ConnectNode, which picks a nearby trunk whose usable height range overlaps its own, then lays
 * evenly spaced diagonal pairs along that overlap through AddConnection. The static mesher and the
 * visited-pair set are filled only while ConnectAll runs, so a pair joined from one side is
 * skipped from the other, and diagonals that hit the mesh are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class ConnectorBuilder {
    private static VolumeMesher mesher;
    private static HashSet<string> visitedPairs = new();
    private static bool trackVisited = false;
    public static void ConnectAll(List<Beam> a, List<BeamElement> d, VolumeMesher o, CellGrid t)
    {
        // Cleared before and after so keys from an earlier run cannot suppress pairs in this one.
        visitedPairs.Clear();
        trackVisited = true;
        mesher = o;
        foreach (Beam b in a)
            if (b.EndType == BeamKind.Trunk)
                ConnectNode(b, a, d, null, null, null, null, null, o, t);
        mesher = null;
        trackVisited = false;
        visitedPairs.Clear();
    }
    public static void ConnectNode(Beam a, List<Beam> d, List<BeamElement> o, float? t, float? w, float? b, float? @do, float? c, VolumeMesher id, CellGrid f)
    {
        if (a.EndType != BeamKind.Trunk)
            return;
        if (d.Count == 0)
            return;
        // Null arguments take defaults: the angle is capped at 60, the minimum height is 5, and
        // the diameter is 0.6 of the thinner end width, then 2.5 times that, then ten times that
        // as the reach; width 2 gives 1.2, 3 and 30.
        t = t ?? Math.Min(PrintSession.GetCurrentSupportProfile().CriticalAngle, 60f);
        w = w ?? 5f;
        float x = Math.Min(a.StartWidth, a.EndWidth);
        @do = @do ?? x * 0.6f;
        b = b ?? @do.Value * 2.5f;
        c = c ?? 10f * b.Value;
        GetZRange(a, w.Value, b.Value, out var m, out var n);
        float r = c.Value * c.Value;
        // An empty height range means this beam cannot take connectors.
        if (m > n)
            return;
        int e = -1;
        float f0 = float.MaxValue;
        int f1 = 0;
        int f2 = -1;
        float f5 = 0f, f6 = 0f;
        Vector2 f8 = a.StartNode.Position.Xy(), f9;
        // f2 always equals i; a candidate replaces the best only if it is strictly nearer and fits
        // at least as many spacings, so e ends as the nearest such trunk.
        for (int i = 0; i < d.Count; i++) {
            f2++;
            if (d[i].EndType == BeamKind.Trunk && d[i] != a) {
                if (!trackVisited || !visitedPairs.Contains(a.Id.ToString() + StringPool.GetString(313769127) + d[i].ToString())) {
                    f9 = d[i].StartNode.Position.Xy();
                    float y = (f8 - f9).LengthSquared(), z;
                    // Squared horizontal distance must lie between the thinner width squared and
                    // the reach squared.
                    if (y > r || y < x * x)
                        continue;
                    if (f != null && f.cells.Count > 1 &&
                        !f.AreInSameCell(ref f8, ref f9))
                        continue;
                    if (y < f0) {
                        GetZRange(d[i], w.Value, b.Value, out float aa, out float ab);
                        ComputeOverlap(m, n, aa, ab, out float ac, out float ad, out float ae);
                        if (ae < 0f)
                            continue;
                        z = ComputeSpacing(y, t.Value);
                        // Counts the spacings that fit in the overlap; overlap 25 with spacing 10
                        // gives 2.
                        int p = (int)(ae / z);
                        if (p == 0 ||
                            p < f1)
                            continue;
                        f1 = p;
                        e = f2;
                        f0 = y;
                        f5 = ac;
                        f6 = ad;
                    }
                }
            }
        }
        if (e == -1) return;
        Beam q = d[e];
        float g;
        g = ComputeSpacing(f0, t.Value);
        int args = 0;
        switch (f1)
        {
            case 0:
                break;
            case 1:
                {
                    float h;
                    // One pair is centred in the overlap; with overlap 5 to 25 and spacing 10 the
                    // ends sit at 10 and 20.
                    h = 0.5f * (f5 + f6);
                    float cy, cx;
                    cx = h - 0.5f * g;
                    cy = h + 0.5f * g;
                    AddConnection(o,
                        a, cx, q, cy, b.Value, @do.Value, f0, ref args
                        );
                }
                break;
            default:
                AddConnection(o,
                    a, f5, q, f5 + g, b.Value, @do.Value, f0, ref args
                    );
                // The first and last pairs hug the overlap ends and the middle ones share the
                // leftover gap; with 5 to 45 and spacing 10, lf0 is 20, mf0 is 1, njf is 5, giving
                // 5–15, 20–30 and 35–45.
                var lf0 = f6 - f5 - 2f * g; // f5: the segment start
                var mf0 = (int)(lf0 / (g * 2f));
                float sg;
                sg = mf0 * g;
                float njf = (lf0 - sg) / (mf0 + 1);

                if (mf0 > 0)
                {
                    float start;
                    start = f5 + g + njf;
                    for (int j = 0; j < mf0; j++)
                    {
                        AddConnection(
                            o,
                            a, start, q, start + g, b.Value, @do.Value, f0, ref args
                            );
                        start += njf + g;
                    }
                }
                // Then the last one in full.
                AddConnection(o,
                    a, f6 - g, q, f6, b.Value, @do.Value, f0, ref args
                    );
                break;
        }
        // The pair is marked in both directions only if at least one element was added.
        if (trackVisited && args > 0)
        {
            visitedPairs.Add(a.Id.ToString() + StringPool.GetString(313769127) + q.ToString());
            visitedPairs.Add(q.Id.ToString() + StringPool.GetString(313769127) + a.ToString());
        }
    }
    private static void AddConnection(List<BeamElement> a, Beam d, float o, Beam t, float w, float b, float c, float @do, ref int id)
    {
        // Squared horizontal distance below the squared sum of all four end widths means the beams
        // are close, so only one diagonal is added, alternating by the element count id: even
        // keeps the first, odd keeps the second.
        float w2 = d.StartWidth + d.EndWidth + t.StartWidth + t.EndWidth;

        bool uda = false, ud1 = false;
        if (@do < w2 * w2)
        {
            if (id % 2 == 1)
            {
                ud1 = true;
            }
            else
            {
                uda = true;
            }
        }
        if (!ud1)
        {
            bool hit = false;
            if (mesher != null)
            {
                var p0 = new Vector32(d.StartNode.Position.Xy(), o);
                var p1 = new Vector32(t.StartNode.Position.Xy(), w);
                // The first diagonal is dropped if it passes through the model.
                hit = mesher.Intersect(ref p0, ref p1, 0.5f * c / 0.6f, null);
            }
            if (!hit)
            {
                a.Add(new BeamElement(d, d.GetRatioAt(o), t, t.GetRatioAt(w), b, c, ConnectionRole.Connector));
                id++;
            }
        }
        if (!uda)
        {
            if (mesher != null)
            {
                var p0 = new Vector32(d.StartNode.Position.Xy(), w);
                var p1 = new Vector32(t.StartNode.Position.Xy(), o);
                // A blocked second diagonal returns without counting.
                if (mesher.Intersect(ref p0, ref p1, 0.5f * c / 0.6f, null))
                    return;
            }
            a.Add(new BeamElement(d, d.GetRatioAt(w), t, t.GetRatioAt(o), b, c, ConnectionRole.Connector));
            id++;
        }
    }
    /// <summary>
    /// Vertical rise over a horizontal run, with the angle floored at 45; distance squared 100 at
    /// 60 degrees gives 10 × 1.732 ≈ 17.3.
    /// </summary>
    public static float ComputeSpacing(float wa, float wb)
    {
        var wc = Math.Max(45f, wb);
        return (float)(Math.Sqrt(wa) * Math.Tan(MathUtil.DegToRad * wc));
    }
    static void ComputeOverlap(float wa, float wb, float wc, float wd,
        out float we, out float wf, out float wg)
    {
        we = Math.Max(wa, wc);
        wf = Math.Min(wb, wd);
        wg = wf - we;
    }
    /// <summary>
    /// Low end is the lower node Z raised to at least d and half of o, high end is the upper Z
    /// minus half of o; Z 2 to 20 with d 5 and o 3 gives 5 to 18.5.
    /// </summary>
    private static void GetZRange(Beam a, float d, float o, out float t, out float w)
    {
        t = Math.Min(a.StartNode.Position.Z,
                a.EndNode.Position.Z);
        if (t < d)
            t = d;
        if (t < 0.5f * o)
            t = 0.5f * o;
        w = Math.Max(a.StartNode.Position.Z,
                a.EndNode.Position.Z) - 0.5f * o;
        if (t > w)
            t = w;
    }
}

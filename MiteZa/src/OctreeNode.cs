/*
 * Octree over a mesh's triangle ids. Subdivide builds it from per-triangle bounds: a triangle
 * whose bounds fit wholly in one octant is pushed down, and the rest stay at the node. Intersects
 * tests two trees against each other. It uses separating-axis checks on world-space node boxes and
 * exact triangle-pair tests only where the boxes overlap. HitTest and the ray casts move the query
 * into the mesh's frame through TransformVertex and then walk the tree. Children slots stay null
 * where an octant received no triangles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

public sealed class OctreeNode
{
    /// <summary>
    /// The list is stored, not copied, so the node takes it over; TrimExcess only shrinks its
    /// capacity.
    /// </summary>
    public OctreeNode(AxisAlignedBox b, List<int> triangles)
    {
        Bounds = b;
        triangleIds = triangles;
        triangleIds.TrimExcess();
    }
    public AxisAlignedBox Bounds = null;
    /// <summary>
    /// Slot i matches blocks[i] in Subdivide; null means that octant got no triangles.
    /// </summary>
    public OctreeNode[] Children = new OctreeNode[8];
    /// <summary>
    /// After Subdivide this holds only the triangles that did not fit wholly inside one child.
    /// </summary>
    private List<int> triangleIds = new List<int>();

    /// <summary>
    /// Static and shared by every tree: a box stops splitting once all three extents are at or
    /// below this.
    /// </summary>
    public static float MinExtent = 1;

    /// <summary>
    /// Only the top-level call, where rater is 0, splits in parallel; every deeper call passes 1
    /// and recurses serially.
    /// </summary>
    public static bool UseParallelSubdivide = true;

    /// <summary>
    /// Appends this box's wireframe and then every descendant's, depth first, into toSquirt.
    /// </summary>
    public void Draw(SkiaSharp.SKColor color, List<DimensionLine> toSquirt)
    {
        DebugDraw.AddCubeWireframe(Bounds.BoxMin, Bounds.BoxMax, color, toSquirt);
        for (int i = 0; i < 8; ++i)
            if (Children[i] != null)
                Children[i].Draw(color, toSquirt);
    }

    /// <summary>
    /// Adds one per node in the subtree onto sZ, so the caller must start it at 0 to get a total.
    /// </summary>
    public void CountNodes(ref int sZ)
    {
        ++sZ;
        for (int i = 0; i < 8; ++i)
            if (Children[i] != null)
                Children[i].CountNodes(ref sZ);
    }

    private bool HasChildren()
    {
        for (int i = 0; i < 8; ++i)
            if (Children[i] != null)
                return true;
        return false;
    }

    /// <summary>
    /// cpsv is indexed by triangle id and gives each triangle's bounds; cancellation is checked
    /// once per node visit.
    /// </summary>
    public void Subdivide(VertexBounds[] cpsv, int rater, CancellationToken token)
    {
        if (token.IsCancellationRequested)
            return;
        // Nodes holding 20 or fewer triangles stay leaves; 21 triangles trigger a split.
        if (triangleIds.Count <= 20)
            return;
        var diff = Bounds.BoxMax - Bounds.BoxMin;
        // All three extents must be small: with MinExtent 1, a 0.5×0.5×5 box still splits.
        if (diff.X <= MinExtent && diff.Y <= MinExtent && diff.Z <= MinExtent)
            return;
        // Example: min (0,0,0) and max (4,2,2) give center (2,1,1), so blocks[6] spans (2,1,1) to
        // (4,2,2).
        var center = Bounds.BoxMin + 0.5f * diff;
        // Octants: 0 low X/Y/Z, 1 high X, 2 high X and Z, 3 high Z, 4 high Y, 5 high X and Y, 6
        // all high, 7 high Y and Z.
        var blocks = new AxisAlignedBox[8];
        blocks[0] = new AxisAlignedBox(Bounds.BoxMin, center);
        blocks[1] = new AxisAlignedBox(new Vector32(center.X,
            Bounds.BoxMin.Y,
            Bounds.BoxMin.Z),
            new Vector32(Bounds.BoxMax.X,
                center.Y,
                center.Z));
        blocks[2] = new AxisAlignedBox(new Vector32(center.X,
            Bounds.BoxMin.Y,
            center.Z),
            new Vector32(Bounds.BoxMax.X,
                center.Y,
                Bounds.BoxMax.Z));
        blocks[3] = new AxisAlignedBox(new Vector32(Bounds.BoxMin.X,
                Bounds.BoxMin.Y,
                center.Z),
                new Vector32(center.X,
                    center.Y,
                    Bounds.BoxMax.Z));
        blocks[4] = new AxisAlignedBox(new Vector32(Bounds.BoxMin.X,
                center.Y,
                Bounds.BoxMin.Z),
                new Vector32(center.X,
                    Bounds.BoxMax.Y,
                    center.Z));
        blocks[5] = new AxisAlignedBox(new Vector32(center.X,
                center.Y,
                Bounds.BoxMin.Z),
                new Vector32(Bounds.BoxMax.X,
                    Bounds.BoxMax.Y,
                    center.Z));
        blocks[6] = new AxisAlignedBox(center, Bounds.BoxMax);
        blocks[7] = new AxisAlignedBox(new Vector32(Bounds.BoxMin.X,
                center.Y,
                center.Z),
                new Vector32(center.X,
                    Bounds.BoxMax.Y,
                    Bounds.BoxMax.Z));
        var partition = new List<int>[8];
        for (int i = 0; i < 8; ++i)
            partition[i] = new List<int>(triangleIds.Count / 8);
        var remainder = new List<int>();
        foreach (var id in triangleIds)
        {
            var tri = cpsv[id];
            // Invalid triangles are put in no list, so they vanish from this node and every later
            // query.
            if (!tri.IsValid) continue;
            var accepted = false;
            // A triangle whose bounds collapse to a point never goes down and always lands in the
            // remainder.
            if (tri.Min != tri.Max)
                for (int i = 0; i < 8; ++i)
                    if (blocks[i].Visit(ref tri.Min) &&
                        blocks[i].Visit(ref tri.Max))
                    {
                        partition[i].Add(id);
                        accepted = true;
                        break;
                    }
            if (!accepted)
                remainder.Add(id);
        }
        //continue with the rest
        triangleIds = remainder;
        if (rater == 0 && UseParallelSubdivide)
        {
            // Each iteration writes only its own Children slot and partition list, so the
            // iterations share no written state.
            Parallel.For(0, 8,
                i =>
                {
                    if (partition[i].Count != 0)
                    {
                        Children[i] = new OctreeNode(blocks[i], partition[i]);
                        Children[i].Subdivide(cpsv, 1, token);
                    }
                });
        }
        else
            for (int i = 0; i < 8; ++i)
            {
                if (partition[i].Count != 0)
                {
                    Children[i] = new OctreeNode(blocks[i], partition[i]);
                    Children[i].Subdivide(cpsv, 1, token);
                }
            }
    }

    /// <summary>
    /// intersect with another OctreeNode using SAT
    /// </summary>
    public bool Intersects(FoldableMesh spsn, FoldableMesh dpsn, OctreeNode other, BoundingBox3 satIntDirs, List<RayTriangle> accuList)
    {
        // Builds the 15 candidate separating axes: the three axes of each mesh's render handle and
        // the nine cross products between them.
        var myVerts = spsn.CreateRenderHandle();
        var oVerts = dpsn.CreateRenderHandle();
        var theOrigPoints = new Vector32[15];
        theOrigPoints[0] = myVerts.AxisX;
        theOrigPoints[1] = myVerts.AxisY;
        theOrigPoints[2] = myVerts.AxisZ;
        theOrigPoints[3] = oVerts.AxisX;
        theOrigPoints[4] = oVerts.AxisY;
        theOrigPoints[5] = oVerts.AxisZ;
        Vector32.Cross(ref theOrigPoints[0], ref theOrigPoints[3], out theOrigPoints[6]);
        Vector32.Cross(ref theOrigPoints[0], ref theOrigPoints[4], out theOrigPoints[7]);
        Vector32.Cross(ref theOrigPoints[0], ref theOrigPoints[5], out theOrigPoints[8]);
        Vector32.Cross(ref theOrigPoints[1], ref theOrigPoints[3], out theOrigPoints[9]);
        Vector32.Cross(ref theOrigPoints[1], ref theOrigPoints[4], out theOrigPoints[10]);
        Vector32.Cross(ref theOrigPoints[1], ref theOrigPoints[5], out theOrigPoints[11]);
        Vector32.Cross(ref theOrigPoints[2], ref theOrigPoints[3], out theOrigPoints[12]);
        Vector32.Cross(ref theOrigPoints[2], ref theOrigPoints[4], out theOrigPoints[13]);
        Vector32.Cross(ref theOrigPoints[2], ref theOrigPoints[5], out theOrigPoints[14]);
        for (int oi = 0; oi < theOrigPoints.Length; ++oi)
        {
            // A near-zero cross product comes from nearly parallel axes; it is zeroed so
            // OverlapOnAxes skips it instead of normalizing noise.
            if (theOrigPoints[oi].Length() < 0.001f)
                theOrigPoints[oi] = Vector32.Zero;
            else
                theOrigPoints[oi].Normalize();
        }
        return IntersectsRecursive(spsn, this, dpsn, other, theOrigPoints, satIntDirs, accuList);
    }

    /// <summary>
    /// Rejects the node pair by a box test, then tests triangle pairs at these two nodes, then
    /// recurses. With accuList null, the first overlap returns true; otherwise spsn triangles that
    /// overlap are collected.
    /// </summary>
    private static bool IntersectsRecursive(FoldableMesh spsn, OctreeNode svol, FoldableMesh dpsn, OctreeNode dvol, Vector32[] orgPts, BoundingBox3 satIntDirs, List<RayTriangle> accuList)
    {
        var msg = new Vector32[8];
        var oVerts = new Vector32[8];
        // msg and oVerts are scratch arrays that receive the eight world corners of each box.
        if (!OverlapOnAxes(orgPts, msg, svol.Bounds, spsn, oVerts, dvol.Bounds, dpsn))
            return false;

        bool anyHit = false;
        //hop down to children, check if exists and intersect children
        foreach (var triTheOneIndex in svol.triangleIds)
        {
            int setTriaIndex = triTheOneIndex;
            IntTriple triTheOne = spsn.GetTriangles()[setTriaIndex].Indices;
            Vector32 V0, V1, V2;
            spsn.TransformToWorldTo(ref spsn.GetVertices()[triTheOne.First], out V0);
            spsn.TransformToWorldTo(ref spsn.GetVertices()[triTheOne.Second], out V1);
            spsn.TransformToWorldTo(ref spsn.GetVertices()[triTheOne.Third], out V2);
            // satIntDirs acts as a filter: a triangle is skipped unless IntersectsRay accepts all
            // three of its vertices.
            if (!satIntDirs.IntersectsRay(ref V0))
                continue;

            if (!satIntDirs.IntersectsRay(ref V1) || !satIntDirs.IntersectsRay(ref V2))
                continue;

            foreach (var triOtheIndex in dvol.triangleIds)
            {
                IntTriple triOtherTri = dpsn.GetTriangles()[triOtheIndex].Indices;
                Vector32 oV0, oV1, oV2;
                dpsn.TransformToWorldTo(ref dpsn.GetVertices()[triOtherTri.First], out oV0);
                dpsn.TransformToWorldTo(ref dpsn.GetVertices()[triOtherTri.Second], out oV1);
                dpsn.TransformToWorldTo(ref dpsn.GetVertices()[triOtherTri.Third], out oV2);
                if (!satIntDirs.IntersectsRay(ref oV0) || !satIntDirs.IntersectsRay(ref oV1) || !satIntDirs.IntersectsRay(ref oV2))
                    continue;
                bool haveIntersectedTris = Intersections.TrianglesOverlap(ref V0, ref V1, ref V2, ref oV0, ref oV1, ref oV2);
                if (accuList == null)
                {
                    if (haveIntersectedTris)
                        return true;
                }
                else
                {
                    if (haveIntersectedTris)
                    {
                        // One entry is added per overlapping partner, so the same spsn triangle
                        // can appear several times.
                        accuList.Add(new RayTriangle
                        { VertexIndex = setTriaIndex, Mesh = spsn });
                        anyHit = true;
                    }
                }
            }
        }
        // Each child of one node is paired with the whole other node, and this node's own
        // triangles are paired with each child of the other.
        for (int i = 0; i < 8; ++i)
            if (svol.Children[i] != null)
                if (IntersectsRecursive(spsn, svol.Children[i], dpsn, dvol, orgPts, satIntDirs, accuList))
                    return true;
        if (svol.triangleIds.Count != 0 && dvol.HasChildren())
        {
            // A childless copy of this node's triangles makes the recursion pair only these
            // triangles with each child of dvol, without re-walking svol's children.
            var ownTris = new OctreeNode(svol.Bounds, new List<int>(svol.triangleIds));
            for (int j = 0; j < 8; ++j)
                if (dvol.Children[j] != null)
                    if (IntersectsRecursive(spsn, ownTris, dpsn, dvol.Children[j], orgPts, satIntDirs, accuList))
                        return true;
        }
        return anyHit;
    }

    /// <summary>
    /// Draws the 12 edges of a box whose corners follow the index layout of GetWorldCorners: four
    /// bottom, four vertical and four top.
    /// </summary>
    private static void DrawBox(Vector32[] msg, SkiaSharp.SKColor color)
    {
        DebugDraw.AddColoredLine(msg[0], msg[1], color);
        DebugDraw.AddColoredLine(msg[1], msg[3], color);
        DebugDraw.AddColoredLine(msg[3], msg[2], color);
        DebugDraw.AddColoredLine(msg[0], msg[2], color);

        DebugDraw.AddColoredLine(msg[0], msg[4], color);
        DebugDraw.AddColoredLine(msg[1], msg[5], color);
        DebugDraw.AddColoredLine(msg[3], msg[7], color);
        DebugDraw.AddColoredLine(msg[6], msg[2], color);

        DebugDraw.AddColoredLine(msg[4], msg[5], color);
        DebugDraw.AddColoredLine(msg[5], msg[7], color);
        DebugDraw.AddColoredLine(msg[6], msg[7], color);
        DebugDraw.AddColoredLine(msg[6], msg[4], color);
    }

    /// <summary>
    /// Bit 0 of the index picks X from vt, bit 1 picks Y and bit 2 picks Z; index 5 (binary 101) is
    /// (vt.X, vo.Y, vt.Z). Each corner is then transformed to world space by the mesh.
    /// </summary>
    private static void GetWorldCorners(ref Vector32 vo, ref Vector32 vt, Vector32[] toOrigin, FoldableMesh polhel)
    {
        toOrigin[0] = new Vector32(vo.X, vo.Y, vo.Z);
        toOrigin[1] = new Vector32(vt.X, vo.Y, vo.Z);
        toOrigin[2] = new Vector32(vo.X, vt.Y, vo.Z);
        toOrigin[3] = new Vector32(vt.X, vt.Y, vo.Z);
        toOrigin[4] = new Vector32(vo.X, vo.Y, vt.Z);
        toOrigin[5] = new Vector32(vt.X, vo.Y, vt.Z);
        toOrigin[6] = new Vector32(vo.X, vt.Y, vt.Z);
        toOrigin[7] = new Vector32(vt.X, vt.Y, vt.Z);
        for (int vi = 0; vi < toOrigin.Length; ++vi)
            toOrigin[vi] = polhel.TransformToWorld(toOrigin[vi]);
    }

    /// <summary>
    /// Projects both boxes' world corners onto each non-zero axis; a gap on any axis proves them
    /// apart, and touching intervals still count as overlap.
    /// </summary>
    private static bool OverlapOnAxes(Vector32[] orgPts, Vector32[] msg, AxisAlignedBox SvolBBox, FoldableMesh spsn, Vector32[] oVerts, AxisAlignedBox DvolBBox, FoldableMesh dpsn)
    {
        GetWorldCorners(ref SvolBBox.BoxMin, ref SvolBBox.BoxMax, msg, spsn);
        GetWorldCorners(ref DvolBBox.BoxMin, ref DvolBBox.BoxMax, oVerts, dpsn);
        for (int p = 0; p < orgPts.Length; ++p)
            if (orgPts[p] == Vector32.Zero)
                continue;
            else
            {
                ProjectOntoAxis(ref orgPts[p], msg, out var cmin, out var cmax);
                ProjectOntoAxis(ref orgPts[p], oVerts, out var omin, out var omax);
                if (cmax < omin || omax < cmin)
                    return false;
            }
        return true;
    }

    /// <summary>
    /// For axis (1,0,0) and points with X of 2 and 5, fmin is 2 and fmax is 5. An empty array
    /// leaves the sentinel values unchanged.
    /// </summary>
    public static void ProjectOntoAxis(ref Vector32 axis, Vector32[] points, out float fmin, out float fmax)
    {
        fmin = float.MaxValue;
        fmax = float.MinValue;
        for (int vi = 0; vi < points.Length; ++vi)
        {
            float d = Vector32.Dot(ref points[vi], ref axis);
            fmin = Math.Min(fmin, d);
            fmax = Math.Max(fmax, d);
        }
    }

    /// <summary>
    /// Returns null for an empty leaf. Triangles here are kept when Dispatch returns false, and a
    /// child is entered only when Visit accepts its box. The root's own box is never tested.
    /// </summary>
    private List<RayTriangle> HitTestLocal(VisitableNode cs, FoldableMesh frm)
    {
        if (triangleIds.Count == 0 && !HasChildren())
            return null;
        var listOfHits = new List<RayTriangle>();
        foreach (var triId in triangleIds)
        {
            int id = triId;
            var idHit = frm.GetFaceBox(id);
            if (!cs.Dispatch(idHit))
                listOfHits.Add(idHit);
        }
        for (int cid = 0; cid < 8; ++cid)
            if (Children[cid] != null)
            {
                var childBox = Children[cid].Bounds;
                if (!cs.Visit(childBox))
                    continue;
                var hitsInSubTree = Children[cid].HitTestLocal(cs, frm);
                if (hitsInSubTree != null)
                    foreach (var hitse in hitsInSubTree)
                        listOfHits.Add(hitse);
            }
        return listOfHits;
    }

    /// <summary>
    /// Moves the query shape into the mesh frame through TransformVertex and then walks the tree.
    /// Any shape type not matched keeps a plain new VisitableNode.
    /// </summary>
    public List<RayTriangle> HitTest(VisitableNode cs, FoldableMesh frm)
    {
        var localCs = new VisitableNode();
        switch (cs)
        {
            case AxisAlignedBox bx:
                // The moved box is a new one, so the caller's box is left as passed.
                localCs = new AxisAlignedBox(frm.TransformVertex(ref bx.BoxMin), frm.TransformVertex(ref bx.BoxMax));
                DebugDraw.LogDebugOutput(StringPool.GetString(313622518));
                break;
            case SphereBounds cy:
                Vector32 borigin = Vector32.Zero;
                // The radius is rescaled by transforming the origin and (r,0,0) and taking their
                // distance; under a uniform scale of 2, radius 3 becomes 6.
                Vector32 bbasePlacement = new Vector32(cy.GetRadius(), 0, 0);
                Vector32 bnewLoc = frm.TransformVertex(ref cy.Center);
                Vector32 bworldorigin = frm.TransformVertex(ref borigin);
                Vector32 bworldbaseplace = frm.TransformVertex(ref bbasePlacement);
                Vector32 diffa = bworldorigin - bworldbaseplace;
                float bnewDist = diffa.Length();
                localCs = new SphereBounds(bnewLoc, bnewDist);
                break;
            case ThickSegment pc:
                // A ThickSegment is passed on untransformed.
                localCs = cs;
                DebugDraw.LogDebugOutput(StringPool.GetString(313622518));
                break;
            case LineSegmentShape cyc:
                Vector32 cloc=frm.TransformVertex(ref cyc.Start);
                Vector32 cnor=frm.TransformVertex(ref cyc.End);
                localCs=new LineSegmentShape(cloc, cnor);
                break;
        }
        return HitTestLocal(localCs, frm);
    }

    private List<RayTriangle> CastRayLocal(ValueRange pl, FoldableMesh frm)
    {
        if (triangleIds.Count == 0 && !HasChildren())
            return null;
        // A ray parameter of zero or less counts as a miss and prunes the whole subtree.
        if (Bounds.IntersectRay(pl) <= 0)
            return null;
        var listOfHits = new List<RayTriangle>();
        foreach (var triId in triangleIds)
        {
            int id = triId;
            var idHit = frm.GetFaceBox(id);
            var hitata = idHit.IntersectRay(pl);
            if (hitata > 0.0f)
            {
                idHit.SetHitDistance(hitata);
                // The point reached along the ray is stored through SetHitNormal, and its world
                // transform through SetHitPoint.
                idHit.SetHitNormal(pl.Evaluate(hitata));
                idHit.SetHitPoint(idHit.Mesh.TransformToWorld(idHit.GetHitNormal()));
                listOfHits.Add(idHit);
            }
        }
        for (int cidx = 0; cidx < 8; ++cidx)
            if (Children[cidx] != null)
            {
                var resultsSubT = Children[cidx].CastRayLocal(pl, frm);
                if (resultsSubT != null)
                    listOfHits.AddRange(resultsSubT);
            }
        // Hits at distance 100000 or more are dropped; this runs at every level, so lists coming
        // from children are filtered again.
        listOfHits = listOfHits.Where(hit => hit.GetHitDistance() < 100000).ToList();
        return listOfHits;
    }

    /// <summary>
    /// Builds a local ray from the transformed origin and origin+step with a unit direction, and
    /// turns a null result into an empty list.
    /// </summary>
    public List<RayTriangle> CastRayFiltered(ValueRange pl, FoldableMesh frm)
    {
        Vector32 ray_o = frm.TransformVertex(ref pl.origin);
        var rayEnd = pl.origin + pl.step;
        Vector32 ray_d = frm.TransformVertex(ref rayEnd);
        var localPl = new ValueRange(ray_o, (ray_d - ray_o).Normalized());
        var qr = CastRayLocal(localPl, frm);
        if (qr == null)
            qr = new List<RayTriangle>();
        return qr;
    }

    /// <summary>
    /// Same per-triangle tests and distance limit as CastRayLocal, but every level appends into one
    /// shared list instead of building and merging lists.
    /// </summary>
    private void CollectRayHits(ValueRange pl, FoldableMesh frm, List<RayTriangle> listOfHits)
    {
        if (triangleIds.Count == 0 && !HasChildren())
            return;
        if (Bounds.IntersectRay(pl) <= 0)
            return;
        foreach (var triId in triangleIds)
        {
            int idx = triId;
            var idHit = frm.GetFaceBox(idx);
            var hitata = idHit.IntersectRay(pl);
            if (hitata > 0.0f)
            {
                if (hitata < 100000)
                {
                    idHit.SetHitDistance(hitata);
                    idHit.SetHitNormal(pl.Evaluate(hitata));
                    idHit.SetHitPoint(idHit.Mesh.TransformToWorld(idHit.GetHitNormal()));
                    listOfHits.Add(idHit);
                }
            }
        }
        for (int cid = 0; cid < 8; ++cid)
            if (Children[cid] != null)
                Children[cid].CollectRayHits(pl, frm, listOfHits);
    }

    /// <summary>
    /// Transforms the ray the same way as CastRayFiltered, then collects every hit below the
    /// distance limit in one pass.
    /// </summary>
    public List<RayTriangle> CastRayAll(ValueRange pl, FoldableMesh frm)
    {
        Vector32 ray_o = frm.TransformVertex(ref pl.origin);
        var rayEnd = pl.origin + pl.step;
        Vector32 ray_d = frm.TransformVertex(ref rayEnd);
        var localPl = new ValueRange(ray_o, (ray_d - ray_o).Normalized());
        var listOfHits = new List<RayTriangle>();
        CollectRayHits(localPl, frm, listOfHits);
        if (listOfHits == null)
            listOfHits = new List<RayTriangle>();
        return listOfHits;
    }
}

/*
 * Builds and maintains a cross-shaped support made of wall panels, cross bars and tip contacts.
 * Input points are offset along their normals to wall points, grouped into chains, and each
 * consecutive pair becomes a panel plus a cross bar, all written into one shared triangle list.
 * That list becomes a single ConnectedMesh added after the tip nodes and beams, so it is always
 * the last child. Later edits (settings, rotation, visibility) act on the existing children rather
 * than rebuilding the geometry, and serialization delegates to the base class under the
 * TypeRegistry validation flag.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

[FileType(MiteZa.io.FTypes.FSupportCross)]
internal sealed class SupportCrossObject : SceneObject, IPersistable
{
    /// <summary>
    /// Named like the cross support section of the support panel. Each point is paired with its
    /// normal; surface points (groupByX) form one chain per row, crease points one chain.
    /// </summary>
    public SupportCrossObject(StlModel model, List<Vector32> points, List<Vector32> normals, bool groupByX, FSupportCrossSettings settings) : base(model, settings, ResourceStrings.ResourceString036())
    {
        // Points and normals are paired by index, so normals must have at least as many entries as
        // points or the List indexer throws. Children are built first so that ApplyDefaultBorder
        // has meshes to configure.
        BuildCrossSegments(points.Select((point, i) => new PathPoint(point, normals[i])).ToList(), groupByX);
        ApplyDefaultBorder();
    }

    public SupportCrossObject()
    {
    }

    /// <summary>
    /// No properties are added beyond the base ones, so zero is the count passed to ApplyDepth.
    /// </summary>
    public short PropertyCount => 0;

    public void WriteProperties(DataWriter writer)
    {
        // Base properties are written only when IsValidating is false. ReadState checks the same flag, so
        // both sides must keep matching.
        if (!TypeRegistry.IsValidating)
        {
            base.WriteProperties(writer);
        }
        // ApplyDepth runs whether or not the base properties were written, so the depth marker is
        // always present for LoadDepth to consume.
        TypeRegistry.ApplyDepth(writer, PropertyCount);
    }

    public void ReadProperties(ISettingsReader reader)
    {
        // Mirrors WriteProperties step for step: base state first, then depth. Reordering either
        // side would misalign the reader.
        if (!TypeRegistry.IsValidating)
        {
            base.LoadState(reader);
        }
        TypeRegistry.LoadDepth(reader);
    }

    public SupportCrossObject Duplicate()
    {
        return (SupportCrossObject)CreateClone();
    }

    protected override Part CreateClone()
    {
        // The base clone is cast back, which relies on base.CreateClone producing an instance of
        // this runtime type.
        SupportCrossObject copy = (SupportCrossObject)base.CreateClone();
        // The copy receives the result of Clone() on the settings instead of the original's
        // settings reference.
        copy.SetSettings(GetSettings().Clone());
        return copy;
    }

    public override void ApplyDefaultBorder()
    {
        // The typed foreach casts every child to FoldableMesh, so any child of another type throws
        // InvalidCastException here.
        foreach (FoldableMesh child in GetChildren())
        {
            // Clears every gumball flag first, so only translate and free scale stay enabled
            // afterwards.
            child.Gumball.SetAll(false);
            child.Gumball.Enabled = true;
            child.Gumball.TranslateEnabled = true;
            child.Gumball.ScaleFree = true;
        }
    }

    public override void RelayoutChildren()
    {
        // The last child is the ConnectedMesh appended at the end of BuildCrossSegments. It is
        // shrunk to 0.3 while supports are hidden and set back to full size otherwise. The Count
        // checks keep Last() from throwing on an object that has no children yet.
        if (PrintSession.ShouldHideSupports(0f))
        {
            if (GetChildren().Count > 0)
            {
                GetChildren().Last().SetScale(0.3f);
            }
        }
        else if (GetChildren().Count > 0)
        {
            GetChildren().Last().SetScale(1f);
        }
        base.RelayoutChildren();
    }

    public static void BuildTipBeams(List<Vector32> points, List<Vector32> directions, FSupportCrossSettings settings, StlModel model, List<BeamNode> nodes, List<Beam> beams, List<BeamElement> elements)
    {
        // Appends to the caller's lists rather than creating new ones. directions must have at
        // least points.Count entries. For each point it adds a tip node, a joint node and one tip
        // beam between them.
        for (int i = 0; i < points.Count; i++)
        {
            Vector32 tipPoint = points[i];
            Vector32 start = points[i];
            float wallObjectDistance = settings.WallObjectDistance;
            Vector32 direction = directions[i];
            // Example: point (0,0,5), direction (0,0,-2), WallObjectDistance 3 gives (0,0,2). The
            // direction is normalized, so its length does not affect the offset.
            Vector32 offsetPoint = start + wallObjectDistance * direction.Normalized();
            BeamNode tipNode = new BeamNode(NodeKind.Tip, ref tipPoint, settings.DiameterTop);
            nodes.Add(tipNode);
            BeamNode wallNode = new BeamNode(NodeKind.Joint, ref offsetPoint, settings.DiameterTop);
            nodes.Add(wallNode);
            Beam beam = new Beam(ShapeKind.Cylinder, BeamKind.Tip, tipNode, wallNode, settings.TipBeamDiameter, settings.TipBeamDiameter);
            beams.Add(beam);
        }
    }

    public void BuildCrossSegments(List<PathPoint> points, bool groupByX)
    {
        // Starts from an empty child list, so calling this again replaces all geometry instead of
        // adding to it.
        ClearChildren();
        FSupportCrossSettings settings = (FSupportCrossSettings)GetSettings();
        List<Triangle2> triangles = new List<Triangle2>();
        if (groupByX)
        {
            // Grouping uses exact float equality on X, so points must share identical X values to
            // fall into one chain. Groups follow the order in which each X first appears, and
            // points keep their input order inside each group.
            foreach (IGrouping<float, PathPoint> group in from p in points
                                            group p by p.Position.VectorX)
            {
                // Every chain writes into the same triangles list, so all panels and bars end up
                // in the one mesh created below.
                BuildSegmentChain(group.ToList(), triangles, settings);
            }
        }
        else
        {
            BuildSegmentChain(points, triangles, settings);
        }
        // The mesh is added after the tip nodes and beams that BuildSegmentChain created, which is
        // what makes it the Last() child used in RelayoutChildren.
        ConnectedMesh mesh = new ConnectedMesh(PrintSession.GetAppSettings().NodeLineColor, triangles);
        GetChildren().Add(mesh);
    }

    private void BuildSegmentChain(List<PathPoint> points, List<Triangle2> triangles, FSupportCrossSettings settings)
    {
        // A single point or an empty group cannot form a segment, so it adds no triangles and no
        // tip contacts.
        if (points.Count < 2)
        {
            return;
        }
        List<Vector32> wallPoints = new List<Vector32>();
        for (int i = 0; i < points.Count; i++)
        {
            // Each wall point sits WallObjectDistance along the normalized normal from its surface
            // point.
            Vector32 wallPoint = points[i].Position + settings.WallObjectDistance * points[i].Normal.Normalized();
            wallPoints.Add(wallPoint);
        }
        int j;
        for (j = 0; j < wallPoints.Count - 1; j++)
        {
            Vector32 start = wallPoints[j];
            Vector32 end = wallPoints[j + 1];
            Vector32 segment = end - start;
            // The segment is normalized in 3D before its XY part is taken, so direction has unit
            // length only when the segment is horizontal.
            segment = segment.Normalized();
            Vector2 direction = segment.Xy();
            // A quarter-turn rotation makes normal perpendicular to direction in the XY plane.
            // This is the sideways axis along which panel thickness and cross width are laid out.
            Matrix2x2 rotation = Matrix2x2.CreateRotation(1.5707964f);
            Vector2 normal = MathUtil.Transform(direction, rotation);
            Vector32 halfThickness = new Vector32(normal * settings.Thickness * 0.5f);
            Vector32 midpoint = (end + start) / 2f;
            // The panel's returned gap, the lowest of its four top corners, becomes the height the
            // cross bar reaches at the segment midpoint.
            float gap = BuildWallPanel(settings, triangles, wallPoints[j], wallPoints[j + 1], points[j].Normal, points[j + 1].Normal, halfThickness, direction, normal);
            BuildCrossBar(settings, triangles, midpoint, normal, direction, gap);
            if (j == 0)
            {
                // Point 0 gets its contact only on the first segment. Every later pass handles
                // point j+1, so each point gets exactly one contact. Example: 3 points give
                // segments j=0 and j=1, contacts for points 0, 1 and 2, with isLast true for point
                // 2, because at j=1 the index j+1 equals Count-1.
                AddTipContact(settings, points[0].Position, points[0].Normal, wallPoints[j], direction, true, false);
            }
            AddTipContact(settings, points[j + 1].Position, points[j + 1].Normal, wallPoints[j + 1], direction, false, j + 1 == wallPoints.Count - 1);
        }
    }

    private float BuildWallPanel(FSupportCrossSettings settings, List<Triangle2> triangles, Vector32 start, Vector32 end, Vector32 startNormal, Vector32 endNormal, Vector32 offset, Vector2 direction, Vector2 normal)
    {
        List<Vector32> outline = new List<Vector32>();
        // Outline 0..5 form the footprint taken from the XY parts of start and end: 0 and 4 are
        // the start corners, 1 and 3 the end corners (offset by -/+ half thickness), 2 and 5 the
        // end and start centres.
        outline.Add(new Vector32(start.Xy()) - offset);
        outline.Add(new Vector32(end.Xy()) - offset);
        outline.Add(new Vector32(end.Xy()));
        outline.Add(new Vector32(end.Xy()) + offset);
        outline.Add(new Vector32(start.Xy()) + offset);
        outline.Add(new Vector32(start.Xy()));
        LightBeam startBeam = new LightBeam(startNormal, start);
        LightBeam endBeam = new LightBeam(endNormal, end);
        // Appends 6..11 so that index k+6 is the top above footprint index k. The start corners
        // (0, 4) are raised to where a vertical ray meets the start beam, and the end corners (1,
        // 3) to where it meets the end beam. The two centres take the wall points themselves.
        for (int i = 0; i < 6; i++)
        {
            ValueRange range = new ValueRange(outline[i], Vector32.Up);
            float distance = 0f;
            if (i == 4 || i == 0)
            {
                distance = System.Math.Abs(startBeam.IntersectSegment(range));
                outline.Add(range.Evaluate(distance));
                continue;
            }
            if (i == 3 || i == 1)
            {
                distance = System.Math.Abs(endBeam.IntersectSegment(range));
                outline.Add(range.Evaluate(distance));
                continue;
            }
            if (i == 2)
            {
                outline.Add(end);
                continue;
            }
            if (i == 5)
            {
                outline.Add(start);
                continue;
            }
        }
        // On each end, the higher of the two corners is pulled down to that end's centre height
        // (11 for start, 8 for end). This happens before gap is taken as the minimum of the four
        // corners.
        if (outline[6].Z > outline[10].Z)
        {
            outline[6] = new Vector32(outline[6].VectorX, outline[6].VectorY, outline[11].Z);
        }
        else
        {
            outline[10] = new Vector32(outline[10].VectorX, outline[10].VectorY, outline[11].Z);
        }
        if (outline[7].Z > outline[9].Z)
        {
            outline[7] = new Vector32(outline[7].VectorX, outline[7].VectorY, outline[8].Z);
        }
        else
        {
            outline[9] = new Vector32(outline[9].VectorX, outline[9].VectorY, outline[8].Z);
        }
        float gap = System.Math.Min(System.Math.Min(outline[6].Z, outline[10].Z), System.Math.Min(outline[7].Z, outline[9].Z));
        // These twelve triangles close the end face (1-2-3 under 7-8-9), the start face (4-5-0
        // under 10-11-6) and the top surface. They are emitted whether or not the panel is hollow.
        triangles.Add(new Triangle2(outline[1], outline[2], outline[8]));
        triangles.Add(new Triangle2(outline[1], outline[8], outline[7]));
        triangles.Add(new Triangle2(outline[2], outline[3], outline[9]));
        triangles.Add(new Triangle2(outline[2], outline[9], outline[8]));
        triangles.Add(new Triangle2(outline[4], outline[5], outline[11]));
        triangles.Add(new Triangle2(outline[4], outline[11], outline[10]));
        triangles.Add(new Triangle2(outline[5], outline[0], outline[6]));
        triangles.Add(new Triangle2(outline[5], outline[6], outline[11]));
        triangles.Add(new Triangle2(outline[6], outline[8], outline[11]));
        triangles.Add(new Triangle2(outline[6], outline[7], outline[8]));
        triangles.Add(new Triangle2(outline[11], outline[9], outline[10]));
        triangles.Add(new Triangle2(outline[11], outline[8], outline[9]));
        bool canHollow = true;
        // Hollowing needs room for two walls inside the thickness. Example: Thickness 2 and
        // WallThickness 0.5 give 0.5*(2-1)=0.5 > 0, so it is allowed.
        if (0.5f * (settings.Thickness - 2f * settings.WallThickness) <= 0f)
        {
            canHollow = false;
        }
        Vector32 wallOffset = new Vector32(direction.Normalized() * settings.WallThickness);
        Vector32 normalOffset = new Vector32(normal.Normalized() * settings.WallThickness);
        List<Vector32> inner = new List<Vector32>();
        // Example: length 10, WallThickness 0.5, CrossThickness 1 gives innerWidth
        // 0.5*(10-1-1.2)=3.9 and outerWidth 0.5*(10-1.2)=4.4. With Thickness 2 they clamp to 3 and
        // 3.5, and height becomes 3.5.
        float innerWidth = 0.5f * ((start - end).Length() - 2f * settings.WallThickness - settings.CrossThickness * 1.2f);
        float outerWidth = 0.5f * ((start - end).Length() - settings.CrossThickness * 1.2f);
        if (innerWidth < 0.1f)
        {
            canHollow = false;
        }
        innerWidth = System.Math.Min(innerWidth, settings.Thickness * 1.5f);
        outerWidth = System.Math.Min(outerWidth, settings.Thickness * 1.5f + settings.WallThickness);
        Vector32 innerStep = new Vector32(direction.Normalized() * innerWidth);
        Vector32 outerStep = new Vector32(direction.Normalized() * outerWidth);
        float height = outerWidth;
        // A solid panel only needs its two long sides (0-1-7-6 and 3-4-10-9) and its bottom
        // (0-5-2-1 and 5-4-3-2) to finish the closed shell.
        if (!settings.Hollow || !canHollow)
        {
            triangles.Add(new Triangle2(outline[0], outline[1], outline[7]));
            triangles.Add(new Triangle2(outline[0], outline[7], outline[6]));
            triangles.Add(new Triangle2(outline[3], outline[4], outline[10]));
            triangles.Add(new Triangle2(outline[3], outline[10], outline[9]));
            triangles.Add(new Triangle2(outline[0], outline[5], outline[2]));
            triangles.Add(new Triangle2(outline[0], outline[2], outline[1]));
            triangles.Add(new Triangle2(outline[5], outline[4], outline[3]));
            triangles.Add(new Triangle2(outline[5], outline[3], outline[2]));
        }
        else
        {
            // Inner 0..3 are the bottom corners moved inward by WallThickness along both direction
            // and normal, and inner 4..7 are the matching top corners also lowered by
            // WallThickness. Inner 8..11 step in from 0..3 by innerWidth, and inner 12..15 sit
            // halfway along that step, raised by height.
            inner.Add(new Vector32(outline[0] + wallOffset + normalOffset));
            inner.Add(new Vector32(outline[1] - wallOffset + normalOffset));
            inner.Add(new Vector32(outline[3] - wallOffset - normalOffset));
            inner.Add(new Vector32(outline[4] + wallOffset - normalOffset));
            inner.Add(new Vector32(outline[6] + wallOffset + normalOffset - new Vector32(0f, 0f, settings.WallThickness)));
            inner.Add(new Vector32(outline[7] - wallOffset + normalOffset - new Vector32(0f, 0f, settings.WallThickness)));
            inner.Add(new Vector32(outline[9] - wallOffset - normalOffset - new Vector32(0f, 0f, settings.WallThickness)));
            inner.Add(new Vector32(outline[10] + wallOffset - normalOffset - new Vector32(0f, 0f, settings.WallThickness)));
            inner.Add(new Vector32(inner[0] + innerStep));
            inner.Add(new Vector32(inner[1] - innerStep));
            inner.Add(new Vector32(inner[2] - innerStep));
            inner.Add(new Vector32(inner[3] + innerStep));
            inner.Add(new Vector32(inner[0] + 0.5f * innerStep) + new Vector32(0f, 0f, height));
            inner.Add(new Vector32(inner[1] - 0.5f * innerStep) + new Vector32(0f, 0f, height));
            inner.Add(new Vector32(inner[2] - 0.5f * innerStep) + new Vector32(0f, 0f, height));
            inner.Add(new Vector32(inner[3] + 0.5f * innerStep) + new Vector32(0f, 0f, height));
            triangles.Add(new Triangle2(inner[0], inner[4], inner[12]));
            triangles.Add(new Triangle2(inner[12], inner[4], inner[13]));
            triangles.Add(new Triangle2(inner[13], inner[4], inner[5]));
            triangles.Add(new Triangle2(inner[1], inner[13], inner[5]));
            triangles.Add(new Triangle2(inner[8], inner[12], inner[13]));
            triangles.Add(new Triangle2(inner[8], inner[13], inner[9]));
            triangles.Add(new Triangle2(inner[1], inner[5], inner[6]));
            triangles.Add(new Triangle2(inner[1], inner[6], inner[2]));
            triangles.Add(new Triangle2(inner[3], inner[15], inner[7]));
            triangles.Add(new Triangle2(inner[15], inner[14], inner[7]));
            triangles.Add(new Triangle2(inner[14], inner[6], inner[7]));
            triangles.Add(new Triangle2(inner[14], inner[2], inner[6]));
            triangles.Add(new Triangle2(inner[11], inner[14], inner[15]));
            triangles.Add(new Triangle2(inner[10], inner[14], inner[11]));
            triangles.Add(new Triangle2(inner[3], inner[7], inner[4]));
            triangles.Add(new Triangle2(inner[0], inner[3], inner[4]));
            triangles.Add(new Triangle2(inner[7], inner[6], inner[4]));
            triangles.Add(new Triangle2(inner[4], inner[6], inner[5]));
            // Outline 12..15 step in from the outer bottom corners by outerWidth, and 16..19 sit
            // halfway along that step, raised by height. The triangles below join these outer
            // points with the inner points so that the outer and inner walls form one shell.
            outline.Add(new Vector32(outline[0] + outerStep));
            outline.Add(new Vector32(outline[1] - outerStep));
            outline.Add(new Vector32(outline[3] - outerStep));
            outline.Add(new Vector32(outline[4] + outerStep));
            outline.Add(new Vector32(outline[0] + 0.5f * outerStep) + new Vector32(0f, 0f, height));
            outline.Add(new Vector32(outline[1] - 0.5f * outerStep) + new Vector32(0f, 0f, height));
            outline.Add(new Vector32(outline[3] - 0.5f * outerStep) + new Vector32(0f, 0f, height));
            outline.Add(new Vector32(outline[4] + 0.5f * outerStep) + new Vector32(0f, 0f, height));
            triangles.Add(new Triangle2(outline[0], outline[16], outline[6]));
            triangles.Add(new Triangle2(outline[16], outline[17], outline[6]));
            triangles.Add(new Triangle2(outline[17], outline[7], outline[6]));
            triangles.Add(new Triangle2(outline[1], outline[7], outline[17]));
            triangles.Add(new Triangle2(outline[13], outline[17], outline[16]));
            triangles.Add(new Triangle2(outline[12], outline[13], outline[16]));
            triangles.Add(new Triangle2(outline[4], outline[10], outline[19]));
            triangles.Add(new Triangle2(outline[19], outline[10], outline[18]));
            triangles.Add(new Triangle2(outline[18], outline[10], outline[9]));
            triangles.Add(new Triangle2(outline[9], outline[3], outline[18]));
            triangles.Add(new Triangle2(outline[14], outline[19], outline[18]));
            triangles.Add(new Triangle2(outline[14], outline[15], outline[19]));
            triangles.Add(new Triangle2(inner[8], outline[12], inner[12]));
            triangles.Add(new Triangle2(outline[12], outline[16], inner[12]));
            triangles.Add(new Triangle2(outline[0], inner[0], inner[12]));
            triangles.Add(new Triangle2(outline[0], inner[12], outline[16]));
            triangles.Add(new Triangle2(inner[9], inner[13], outline[17]));
            triangles.Add(new Triangle2(inner[9], outline[17], outline[13]));
            triangles.Add(new Triangle2(inner[13], inner[1], outline[17]));
            triangles.Add(new Triangle2(outline[17], inner[1], outline[1]));
            triangles.Add(new Triangle2(inner[2], inner[14], outline[3]));
            triangles.Add(new Triangle2(inner[14], outline[18], outline[3]));
            triangles.Add(new Triangle2(inner[10], outline[14], outline[18]));
            triangles.Add(new Triangle2(outline[18], inner[14], inner[10]));
            triangles.Add(new Triangle2(inner[3], outline[4], outline[19]));
            triangles.Add(new Triangle2(inner[3], outline[19], inner[15]));
            triangles.Add(new Triangle2(inner[15], outline[19], outline[15]));
            triangles.Add(new Triangle2(inner[15], outline[15], inner[11]));
            // These quads close the faces left between the outer and inner shells, at the end
            // bottom (3-1), the end-side stepped points, the start bottom (0-4) and the start-side
            // stepped points.
            AddQuad(triangles, outline[3], outline[1], inner[1], inner[2]);
            AddQuad(triangles, outline[15], outline[14], inner[10], inner[11]);
            AddQuad(triangles, outline[0], outline[4], inner[3], inner[0]);
            AddQuad(triangles, outline[13], outline[12], inner[8], inner[9]);
        }
        return gap;
    }

    private void AddQuad(List<Triangle2> triangles, Vector32 first, Vector32 second, Vector32 third, Vector32 fourth)
    {
        // Both triangles share first, so the winding follows the argument order. Callers pass
        // corners in the order that gives the facing they need.
        triangles.Add(new Triangle2(first, second, third));
        triangles.Add(new Triangle2(first, third, fourth));
    }

    private void BuildCrossBar(FSupportCrossSettings settings, List<Triangle2> triangles, Vector32 center, Vector2 normal, Vector2 direction, float height)
    {
        Vector32 halfWidth = new Vector32(settings.CrossWidth * normal * 0.5f);
        // The inner faces sit at 0.99 of half the cross thickness from the centre line, leaving a
        // narrow slot between the two blocks built below.
        Vector32 halfThickness = new Vector32(settings.CrossThickness * normal * 0.5f * 0.99f);
        Vector32 halfSide = new Vector32(settings.CrossThickness * direction * 0.5f);
        Vector32 apex = new Vector32(center.VectorX, center.VectorY, height);
        // Example: height 3.5 and CrossWidth 4 on a horizontal segment give halfWidth length 2, so
        // topHeight is 1.5. A negative result is replaced by 0.1 so the box keeps a positive
        // height.
        float topHeight = apex.Z - halfWidth.Length();
        if (topHeight < 0f)
        {
            topHeight = 0.1f;
        }
        List<Vector32> corners = new List<Vector32>();
        Vector32 bottom = new Vector32(apex.VectorX, apex.VectorY, 0f);
        Vector32 top = new Vector32(apex.VectorX, apex.VectorY, topHeight);
        corners.Add(bottom - halfSide - halfWidth);
        corners.Add(bottom + halfSide - halfWidth);
        corners.Add(bottom + halfSide - halfThickness);
        corners.Add(bottom - halfSide - halfThickness);
        corners.Add(top - halfSide - halfWidth);
        corners.Add(top + halfSide - halfWidth);
        corners.Add(top + halfSide - halfThickness);
        corners.Add(top - halfSide - halfThickness);
        // The first block spans from -halfWidth to -halfThickness along normal. Its pyramid apex
        // sits over the midpoint of its inner bottom edge (corners 2 and 3) at the full height, so
        // the peak leans toward the centre line.
        apex = 0.5f * corners[2] + 0.5f * corners[3] + new Vector32(0f, 0f, height);
        corners.Add(apex);
        triangles.Add(new Triangle2(corners[0], corners[3], corners[2]));
        triangles.Add(new Triangle2(corners[0], corners[2], corners[1]));
        triangles.Add(new Triangle2(corners[0], corners[1], corners[5]));
        triangles.Add(new Triangle2(corners[0], corners[5], corners[4]));
        triangles.Add(new Triangle2(corners[1], corners[2], corners[6]));
        triangles.Add(new Triangle2(corners[1], corners[6], corners[5]));
        triangles.Add(new Triangle2(corners[2], corners[7], corners[6]));
        triangles.Add(new Triangle2(corners[2], corners[3], corners[7]));
        triangles.Add(new Triangle2(corners[0], corners[4], corners[7]));
        triangles.Add(new Triangle2(corners[0], corners[7], corners[3]));
        triangles.Add(new Triangle2(corners[4], corners[5], corners[8]));
        triangles.Add(new Triangle2(corners[5], corners[6], corners[8]));
        triangles.Add(new Triangle2(corners[6], corners[7], corners[8]));
        triangles.Add(new Triangle2(corners[7], corners[4], corners[8]));
        corners.Clear();
        // The second block mirrors the first on the +normal side. Its inner edge is corners 0 and
        // 1, so the apex is taken from those instead.
        corners.Add(bottom - halfSide + halfThickness);
        corners.Add(bottom + halfSide + halfThickness);
        corners.Add(bottom + halfSide + halfWidth);
        corners.Add(bottom - halfSide + halfWidth);
        corners.Add(top - halfSide + halfThickness);
        corners.Add(top + halfSide + halfThickness);
        corners.Add(top + halfSide + halfWidth);
        corners.Add(top - halfSide + halfWidth);
        apex = 0.5f * corners[0] + 0.5f * corners[1] + new Vector32(0f, 0f, height);
        corners.Add(apex);
        triangles.Add(new Triangle2(corners[0], corners[3], corners[2]));
        triangles.Add(new Triangle2(corners[0], corners[2], corners[1]));
        triangles.Add(new Triangle2(corners[0], corners[1], corners[5]));
        triangles.Add(new Triangle2(corners[0], corners[5], corners[4]));
        triangles.Add(new Triangle2(corners[1], corners[2], corners[6]));
        triangles.Add(new Triangle2(corners[1], corners[6], corners[5]));
        triangles.Add(new Triangle2(corners[2], corners[7], corners[6]));
        triangles.Add(new Triangle2(corners[2], corners[3], corners[7]));
        triangles.Add(new Triangle2(corners[0], corners[4], corners[7]));
        triangles.Add(new Triangle2(corners[0], corners[7], corners[3]));
        triangles.Add(new Triangle2(corners[4], corners[5], corners[8]));
        triangles.Add(new Triangle2(corners[5], corners[6], corners[8]));
        triangles.Add(new Triangle2(corners[6], corners[7], corners[8]));
        triangles.Add(new Triangle2(corners[7], corners[4], corners[8]));
    }

    private void AddTipContact(FSupportCrossSettings settings, Vector32 contactPoint, Vector32 normal, Vector32 wallPoint, Vector2 direction, bool isFirst, bool isLast)
    {
        // The node is set back from the contact point along -normal by TipContactDepth. The normal
        // is not normalized here, so its length scales the set-back distance.
        Vector32 nodePosition = contactPoint - normal * settings.TipContactDepth;
        CanvasSettings node = new CanvasSettings(settings.DiameterTop, nodePosition, PrintSession.GetAppSettings().NodeColor, false, false);
        GetChildren().Add(node);
        // The beam ends a third of the panel thickness along the normal from the wall point,
        // lowered by half the node diameter.
        Vector32 beamEnd = wallPoint + normal * 0.33f * settings.Thickness + new Vector32(0f, 0f, -settings.DiameterTop / 2f);
        if (isFirst)
        {
            // End contacts are pulled inward along the chain: the first forward along direction,
            // the last backward, each by half the node diameter.
            beamEnd += new Vector32(direction * settings.DiameterTop * 0.5f);
        }
        if (isLast)
        {
            beamEnd += new Vector32(direction * settings.DiameterTop * -0.5f);
        }
        CylinderShape beam = new CylinderShape(PrintSession.GetAppSettings().NodeLineColor, contactPoint, settings.TipBeamDiameter, beamEnd, settings.TipBeamDiameter, false, false, 0f, false);
        GetChildren().Add(beam);
    }

    public override void ScaleChildren(float x, float y, float z)
    {
        foreach (FoldableMesh child in GetChildren())
        {
            child.TranslateBy(x, y, z);
        }
    }

    public override void RotateNodes(float angleX, float angleY, float angleZ, Vector32 center)
    {
        // Children are rotated only when angleZ is non-zero. A call with only X or Y angles leaves
        // them unchanged, although all three angles are passed on when it does rotate.
        if (angleZ != 0f)
        {
            foreach (FoldableMesh child in GetChildren())
            {
                child.ApplyRotation(angleX, angleY, angleZ, center, false);
            }
        }
    }

    public override void ApplySettings(FAttachedObjectSettings attachedSettings)
    {
        FSupportCrossSettings settings = (FSupportCrossSettings)attachedSettings;
        foreach (FoldableMesh child in GetChildren())
        {
            if (child is CylinderShape cylinder)
            {
                // Half the beam diameter is given to both ends, so the tip beams follow a changed
                // TipBeamDiameter without being rebuilt.
                cylinder.SetBottomEdgeLength(settings.TipBeamDiameter / 2f);
                cylinder.SetTopEdgeLength(settings.TipBeamDiameter / 2f);
                continue;
            }
            if (child is CanvasSettings node)
            {
                float radius = node.Radius();
                Vector32 center = node.Centroid();
                // Nodes are rescaled about their own centroid so that their radius matches half of
                // DiameterTop. Example: DiameterTop 1 and current radius 0.25 give a factor of 2.
                // A factor of exactly 1 skips the scaling.
                float factor = settings.DiameterTop * 0.5f / radius;
                if (factor != 1f)
                {
                    node.ScaleBy(factor, factor, factor, center);
                }
            }
        }
    }
}

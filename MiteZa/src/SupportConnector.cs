/*
 * A persistable scene object that builds connecting bar meshes between the models whose ids it
 * stores. Writing stores the base data (unless TypeRegistry.SkipBaseData is set), then a depth
 * marker with PropertyCount, then the id list, and reading consumes them in the same order, so the
 * two must change together. ApplySettings stores new settings, rebuilds the geometry, resets the
 * gumball flags and shows layer 0. BuildSupportGeometry turns each stored id into an XY point and
 * adds one mesh child per link between points. Rotate and ScaleChildren are narrowed to rotation
 * without x or y and to XY translation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.io;
using MiteZa.objects;

[FileType(FTypes.FSupportBaseConnector)]
internal sealed class SupportConnector : SceneObject, IPersistable
{
    /// <summary>
    /// Ids looked up in PrintSession.Models. It is null until SetPointIds runs, and the getter and
    /// setter share the list reference itself.
    /// </summary>
    private List<Guid> childrenList;

    /// <summary>
    /// For the reader: children, settings and parent are set while loading.
    /// </summary>
    public SupportConnector()
    {
    }

    public SupportConnector(StlModel parent, FSupportBaseConnectorSettings settings, string name) : base(parent, settings, name)
    {
    }

    public void WriteProperties(DataWriter serializer)
    {
        if (!TypeRegistry.SkipBaseData)
        {
            base.WriteProperties(serializer);
        }

        // The count written here must match what ReadProperties reads after LoadDepth, which is
        // the single id list.
        TypeRegistry.ApplyDepth(serializer, PropertyCount);
        serializer.Write(GetPointIds());
    }

    public short PropertyCount
    {
        // One property: the id list.
        get { return 1; }
    }

    public void ReadProperties(ISettingsReader reader)
    {
        if (!TypeRegistry.SkipBaseData)
        {
            base.ReadProperties(reader);
        }

        TypeRegistry.LoadDepth(reader);
        SetPointIds(reader.GetIdList());
    }



    public List<Guid> GetPointIds()
    {
        return childrenList;
    }

    public void SetPointIds(List<Guid> list)
    {
        childrenList = list;
    }

    public override void ApplyDefaultBorder()
    {
        // Each child is cast to FoldableMesh, which throws for any other child type. All gumball
        // flags are cleared first, then only Enabled and TranslateEnabled are turned back on.
        foreach (FoldableMesh item in GetChildren())
        {
            item.gumballFlags.SetAll(false);
            item.gumballFlags.Enabled = true;
            item.gumballFlags.TranslateEnabled = true;
        }
    }

    public SupportConnector Clone()
    {
        return (SupportConnector)CloneInternal();
    }

    protected override Part CloneInternal()
    {
        SupportConnector copy = (SupportConnector)base.CloneInternal();

        // The copy is given the result of Clone on the settings rather than the original's
        // settings object.
        copy.SetSettings(GetSettings().Clone());

        return copy;
    }

    public void BuildSupportGeometry()
    {
        // Children are cleared before the null check, so a null id list leaves the connector with
        // no mesh.
        ClearChildren();
        FSupportBaseConnectorSettings settings = (FSupportBaseConnectorSettings)GetSettings();
        List<Vector2> basePoints = new List<Vector2>();

        if (GetPointIds() == null)
        {
            return;
        }

        foreach (var item in GetPointIds())
        {
            // Ids with no matching model are skipped. Only X and Y of the model's aggregate bounds
            // are kept as the bar end point.
            StlModel tStl = PrintSession.Models.Where(x => x.Id == item).FirstOrDefault();
            if (tStl == null)
            {
                continue;
            }
            Vector32 childPosition = tStl.GetAggregateBounds();
            basePoints.Add(new Vector2(childPosition.X, childPosition.Y));
        }

        // Each pass removes the first remaining point and links it to its nearest remaining point,
        // which stays in the list, so n points give n - 1 bars and fewer than two give none. For
        // A(0,0), B(10,0), C(3,0) the bars are A to C, then B to C.
        while (basePoints.Count > 1)
        {
            Vector2 start = basePoints[0];
            basePoints.RemoveAt(0);

            Vector2 end = Vector2.Zero;
            // Starting at float.MaxValue means any candidate wins, and the strict less-than keeps
            // the earliest point on a tie.
            float nearest = float.MaxValue;
            foreach (Vector2 candidate in basePoints)
            {
                float distance = (candidate - start).Length();
                if (distance < nearest)
                {
                    end = candidate;
                    nearest = distance;
                }
            }

            List<Triangle2> faces = new List<Triangle2>();
            // With a base height of 2 and a Height of 4, zMin is 2, zTop is 4 and zMax is 6.
            float zMin = GetParentModel().GetBaseHeight();
            float zTop = GetParentModel().GetBaseHeight() + settings.Height / 2.0f;
            float zMax = GetParentModel().GetBaseHeight() + settings.Height;

            Vector2 direction = (end - start).Normalized();
            // Left and right are perpendicular offsets of half the width, and forward runs along
            // the bar. For a Width of 2 and a direction of (1, 0), left is (0, 1), right is (0,
            // -1) and forward is (1, 0).
            Vector2 left = new Vector2(-direction.Y, direction.X) * 0.5f * settings.Width;
            Vector2 right = new Vector2(direction.Y, -direction.X) * 0.5f * settings.Width;
            Vector2 forward = direction * 0.5f * settings.Width;

            // Ten points run along the right side and around the end, then back along the left
            // side and around the start. The 0.7 factors place the cap corners between a side and
            // the tip.
            List<Vector2> outline = new List<Vector2>()
            {
                start + right,
                end + right,
                end + 0.7f * forward + 0.7f * right,
                end + forward,
                end + 0.7f * forward + 0.7f * left,
                end + left,
                start + left,
                start - 0.7f * forward + 0.7f * left,
                start - forward,
                start - 0.7f * forward + 0.7f * right
            };

            // Three offsets of the same outline: outer at 2 * Offset, inner at Offset and core at
            // 0.01.
            List<Vector2> outer = GeometryHelpers.OffsetPolygonOutline(outline, 2f * settings.Offset);
            List<Vector2> inner = GeometryHelpers.OffsetPolygonOutline(outline, settings.Offset);
            List<Vector2> core = GeometryHelpers.OffsetPolygonOutline(outline, 0.01f);

            // The bottom is capped from the inner ring at zMin, the top from the outer ring at
            // zMax, and the sides are sheets between outer and inner from zMax to zMin.
            List<Triangle2> bottomFaces = FaceBuilder.BuildLayerFaces(new List<List<Vector2>>() { inner }, zMin, true, 5000f, null);
            List<Triangle2> topFaces = FaceBuilder.BuildLayerFaces(new List<List<Vector2>>() { outer }, zMax, false, 5000f, null);
            List<Triangle2> sideFaces = FaceBuilder.BuildSheetFaces(outer, inner, zMax, zMin, true);

            // Hollow keeps the sides and the bottom but replaces the top with a core cap at zTop.
            // It adds a flat sheet between outer and inner at zMax, and a sheet from inner at zMax
            // down to core at zTop.
            if (settings.Hollow)
            {
                topFaces = FaceBuilder.BuildLayerFaces(new List<List<Vector2>>() { core }, zTop, false, 5000f, null);
                faces.AddRange(FaceBuilder.BuildSheetFaces(outer, inner, zMax, zMax, false));
                faces.AddRange(FaceBuilder.BuildSheetFaces(inner, core, zMax, zTop, false));
            }

            faces.AddRange(sideFaces);
            faces.AddRange(bottomFaces);
            faces.AddRange(topFaces);

            // Each bar becomes its own mesh child in the node colour.
            ConnectedMesh mesh = new ConnectedMesh(PrintSession.GetAppSettings().NodeColor, faces);
            GetChildren().Add(mesh);
        }
    }

    public override void ApplySettings(FAttachedObjectSettings settings)
    {
        SetSettings((FSupportBaseConnectorSettings)settings);
        BuildSupportGeometry();
        ApplyDefaultBorder();
        ShowForLayer(0u);
    }

    public override void RelayoutChildren()
    {
        // Nothing is relaid while the session is modified.
        if (PrintSession.IsModified)
        {
            return;
        }

        // When supports are hidden, only the first child is scaled to 0.3, and in picking mode the
        // base relayout is skipped. Otherwise that child is scaled back to 1.
        if (PrintSession.ShouldHideSupports(0f))
        {
            if (GetChildren().Count > 0)
            {
                GetChildren().First().SetScale(0.3f);
            }
            if (PrintSession.PickingMode)
            {
                return;
            }
        }
        else
        {
            if (GetChildren().Count > 0)
            {
                GetChildren().First().SetScale(1.0f);
            }
        }
        base.RelayoutChildren();
    }

    public override void Reset()
    {
        if (PrintSession.IsModified)
        {
            return;
        }

        // Reset is skipped while the session is modified or ViewSize.Z is negative.
        if (PrintSession.ViewSize.Z < 0f)
        {
            return;
        }

        base.Reset();
    }

    public override void Rotate(float x, float y, float rotation, Vector32 translation)
    {
        // Acts only when x and y are both zero and rotation is nonzero: (0, 0, 90) reaches each
        // child, while (5, 0, 90) or (0, 0, 0) does nothing.
        if (rotation == 0.0f || x != 0.0f || y != 0.0f)
        {
            return;
        }

        foreach (var i in GetChildren())
        {
            i.ApplyRotation(x, y, rotation, translation, false);
        }
    }

    public override void ScaleChildren(float x, float y, float z)
    {
        // z is ignored; children are moved by x and y only, and the call does nothing when both
        // are zero.
        if (x == 0.0f && y == 0.0f)
        {
            return;
        }

        foreach (var i in GetChildren())
        {
            i.TranslateBy(x, y, 0f);
        }
    }
}

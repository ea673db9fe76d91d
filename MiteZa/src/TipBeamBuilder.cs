/*
 * Support part type that persists nothing beyond its base properties, plus a static tip-beam
 * builder. BuildTipBeams takes contact points with their normals and anchors the highest point to
 * a junction raised above the centroid of the others. It then ties each other point to that
 * junction, appending nodes and beams to the caller's lists.
 */
using MiteZa.objects;
using System.Collections.Generic;
using System.Linq;

[FileType(MiteZa.io.FTypes.FSupportSingleInternal)]
internal sealed class TipBeamBuilder : AttachedLine, IPersistable
{
    /// <summary>
    /// Always 0; this is the count passed to ApplyDepth.
    /// </summary>
    public short PropertyCount
    {
        get
        {
            short count = 0;
            return count;
        }
    }

    public new void WriteProperties(DataWriter writer)
    {
        // While the registry is validating, base properties are skipped and only the ApplyDepth
        // call runs. ReadProperties mirrors this so writing and reading stay in step.
        if (!TypeRegistry.IsValidating)
        {
            base.WriteProperties(writer);
        }

        TypeRegistry.ApplyDepth(writer, PropertyCount);
    }

    public new void ReadProperties(ISettingsReader reader)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.ReadProperties(reader);
        }

        TypeRegistry.LoadDepth(reader);
    }

    public TipBeamBuilder CloneTyped()
    {
        return (TipBeamBuilder)this.CreateClone();
    }

    protected override Part CreateClone()
    {
        var obj = (TipBeamBuilder)base.CreateClone();
        // The clone gets a Clone of the settings rather than sharing this instance's settings
        // object.
        obj.SetSettings(GetSettings().Clone());
        return obj;
    }

    public static void BuildTipBeams(List<Vector32> tipPoints, List<Vector32> tipNormals, FSupportInternalSettings settings, StlModel model, List<BeamNode> nodes, List<Beam> beams, List<BeamElement> elements)
    {
        // Needs at least two points and exactly one normal per point; otherwise nothing is added.
        if (tipPoints.Count < 2 ||
            tipNormals.Count < 2 ||
            tipPoints.Count != tipNormals.Count)
        {
            return;
        }

        // The highest-Z point becomes the top. On equal heights, both the ordering and IndexOf
        // pick the first such point.
        Vector32 top = tipPoints.OrderByDescending(p => p.Z).FirstOrDefault();
        int topIndex = tipPoints.IndexOf(top);
        Vector32 topNormal = tipNormals[topIndex];
        List<Vector32> otherPoints = new List<Vector32>();
        List<Vector32> otherNormals = new List<Vector32>();
        for (int i = 0; i < tipPoints.Count; i++)
        {
            if (i != topIndex)
            {
                otherPoints.Add(tipPoints[i]);
                otherNormals.Add(tipNormals[i]);
            }
        }

        // Each contact is set back against its normal by TipContactDepth.
        Vector32 topContact = top - topNormal * settings.TipContactDepth;

        float spread = float.MinValue;
        // With several other points, spread is the longest edge of the closed loop through them,
        // last back to first included. For (0,0,0), (3,4,0) and (3,0,0) the edges are 5, 4 and 3,
        // so spread is 5.
        if (otherPoints.Count > 1)
        {
            for (int i = 0; i < otherPoints.Count; i++)
            {
                Vector32 gap;
                if (i < otherPoints.Count - 1)
                {
                    gap = otherPoints[i] - otherPoints[i + 1];
                    float length = gap.Length();
                    if (length > spread)
                    {
                        spread = length;
                    }
                }
                else
                {
                    gap = otherPoints[i] - otherPoints[0];
                    float length = gap.Length();
                    if (length > spread)
                    {
                        spread = length;
                    }
                }
            }
        }
        else
        {
            // With a single other point, spread is 1.5 × DiameterTop, for example 0.6 for 0.4.
            spread = settings.DiameterTop / 2f * 3f;
        }

        // The junction sits spread above the centroid of the other points. otherPoints always
        // holds at least one point here, so Average does not throw.
        Vector32 junction = new Vector32(otherPoints.Average(p => p.X), otherPoints.Average(p => p.Y), otherPoints.Average(p => p.Z)) + new Vector32(0f, 0f, spread);
        BeamNode topNode = new BeamNode(NodeKind.Contact, ref topContact, settings.DiameterTop);
        BeamNode junctionNode = new BeamNode(NodeKind.Junction, ref junction, settings.DiameterMiddle);
        nodes.Add(topNode);
        nodes.Add(junctionNode);
        beams.Add(new Beam(SupportGeometryMapping.ToSupportShape(settings.Type), BeamKind.Tip, topNode, junctionNode, settings.TipBeamDiameter, null));

        for (int i = 0; i < otherPoints.Count; i++)
        {
            Vector32 footContact = otherPoints[i] - settings.TipContactDepth * otherNormals[i];
            BeamNode footNode = new BeamNode(NodeKind.Contact, ref footContact, settings.DiameterBottom);
            nodes.Add(footNode);
            beams.Add(new Beam(SupportGeometryMapping.ToSupportShape(settings.Type), BeamKind.Tip, footNode, junctionNode, settings.TipFootBeamDiameter, null));
        }
    }
}

/*
 * A persistable support element that also supplies a static routine for building tip geometry over
 * several contact points. Reading and writing skip the base properties while TypeRegistry is
 * validating, and depth is handled with zero own properties. Duplicate goes through CreateClone,
 * which gives the copy the result of cloning this node's settings. BuildTipBeams appends nodes and
 * beams to the caller's lists and returns nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MiteZa.objects;

[FileType(MiteZa.io.FTypes.FSupportInternalTree)]
internal sealed class SupportTreeNode : AttachedLine, IPersistable
{
	public short PropertyCount => 0;

	public new void ReadProperties(ISettingsReader f)
	{
		if(!TypeRegistry.IsValidating) base.ReadProperties(f);
		TypeRegistry.LoadDepth(f);
	}

	public new void WriteProperties(DataWriter bw)
	{
		if(!TypeRegistry.IsValidating) base.WriteProperties(bw);
		TypeRegistry.ApplyDepth(bw, PropertyCount);
	}


	public SupportTreeNode Duplicate()
	{
		return (SupportTreeNode)CreateClone();
	}


	protected override Part CreateClone()
	{
		SupportTreeNode c = (SupportTreeNode)base.CreateClone();
		c.SetSettings(GetSettings().Clone());
		return c;
	}

	public static void BuildTipBeams(List<Vector32> lengthAxes, List<Vector32> axesViews, FSupportInternalTreeSettings settings, StlModel stl, List<BeamNode> pillars, List<Beam> beams, List<BeamElement> lines)
	{
		// It needs at least two contacts and exactly one view vector per contact; otherwise
		// nothing is added.
		if(lengthAxes.Count < 2 || axesViews.Count < 2 || lengthAxes.Count != axesViews.Count) return;
		// The contact with the lowest Z becomes the foot. On ties, OrderBy keeps list order and
		// IndexOf returns the first equal entry.
		Vector32 bestAngle = lengthAxes.OrderBy(x => x.Z).FirstOrDefault();
		int index = lengthAxes.IndexOf(bestAngle);

		Vector32 bestAngleView = axesViews[index];
		List<Vector32> otherAxes = new List<Vector32>();
		List<Vector32> otherAxesView = new List<Vector32>();
		for (int i = 0; i < lengthAxes.Count; i++)
		{
			if (i != index)
			{
				otherAxes.Add(lengthAxes[i]);
				otherAxesView.Add(axesViews[i]);
			}
		}

		// Each contact point is moved back along its own view vector by TipContactDepth.
		Vector32 bestPt = bestAngle - bestAngleView * settings.TipContactDepth;
		Vector32 avgOtherAxes = new Vector32(otherAxes.Average(x => x.X), otherAxes.Average(x => x.Y), otherAxes.Average(x => x.Z));
		// The middle node keeps the other contacts' average X and Y and takes the Z halfway
		// between their average and the foot: an average Z of 10 and a foot Z of 2 give 6.
		Vector32 morePt = avgOtherAxes + new Vector32(0, 0, -(avgOtherAxes.Z - bestAngle.Z)/2);
		BeamNode footNode = new BeamNode(NodeKind.Tip, ref bestPt, settings.DiameterBottom);
		BeamNode middleNode = new BeamNode(NodeKind.Middle, ref morePt, settings.DiameterMiddle);
		Beam move1 = new Beam(SupportGeometryMapping.ToSupportShape(settings.Type), BeamKind.Tip, footNode, middleNode, settings.TipFootBeamDiameter, null);
		pillars.Add(footNode);
		pillars.Add(middleNode);
		beams.Add(move1);

		// Each remaining contact gets its own node, joined to the shared middle node. Three
		// contacts yield four nodes and three beams.
		for (int i = 0; i < otherAxes.Count; i++)
		{
			Vector32 offset = otherAxes[i] - settings.TipContactDepth * otherAxesView[i];
			BeamNode k3 = new BeamNode(NodeKind.Tip, ref offset, settings.DiameterTop);
			pillars.Add(k3);
			beams.Add(new Beam(SupportGeometryMapping.ToSupportShape(settings.Type), BeamKind.Tip, k3, middleNode, settings.TipBeamDiameter, null));
		}
	}
}

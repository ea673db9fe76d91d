/*
 * Defines a persisted support part and a static builder that queues one support in a layer.
 * Writing and reading handle base properties unless TypeRegistry.SkipBase is set, then pass this
 * type's zero PropertyCount to ApplyDepth or call LoadDepth. BuildSupports starts from a new tip
 * node, an existing node, or a split point on an existing beam. It derives a middle joint and a
 * foot at the model base, creates a top beam and a base beam, queues them, and may brace the base
 * beam against other beams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.fsettings;
using MiteZa.objects;

[FileType(MiteZa.io.FTypes.FSupportSingle)]
internal sealed class SingleSupportElement : AttachedLine, IPersistable {
	public new short PropertyCount => 0;

	public new void WriteProperties(DataWriter parent) {
		if (!TypeRegistry.SkipBase) {
			base.WriteProperties(parent);
		}
		TypeRegistry.ApplyDepth(parent, PropertyCount);
	}

	public new void ReadProperties(ISettingsReader parent) {
		if (!TypeRegistry.SkipBase) {
			base.ReadProperties(parent);
		}
		TypeRegistry.LoadDepth(parent);
	}

	public new SingleSupportElement Duplicate() {
		return (SingleSupportElement)CreateClone();
	}

	/// <summary>
	/// Clones the settings so the copy never shares a settings object with the source;
	/// base.CreateClone must return a SingleSupportElement.
	/// </summary>
	protected override Part CreateClone() {
		SingleSupportElement obj = base.CreateClone() as SingleSupportElement;
		obj.SetSettings(GetSettings().Clone());
		return obj;
	}

	public static void BuildSupports(ref Vector32 top, ref Vector32 normal, Guid? existingbeamid, FSupportSingleSettings settings, StlModel model, ItemBuffer layer, bool makeexisting, ArrayPlaceBraceStrategy? brace) {
		BeamNode cylinder = null;
		BeamNode cylinder2 = null;
		Beam anchor = null;
		BeamKind kind = BeamKind.Branch;
		float? tipDiameter = null;
		// With an id, the support hangs from that node or from a new node split into that beam,
		// and top is overwritten with its position; no support structure or another element type
		// ends the call.
		if (existingbeamid.HasValue) {
			StructureModel structure = model.FindAttachedByKey(AttachmentKind.Supports);
			if (structure == null) {
				return;
			}
			BaseElement element = structure.FindByGuid(existingbeamid.Value);
			BeamNode existingNode = element as BeamNode;
			if (existingNode != null) {
				cylinder = existingNode;
				top = cylinder.Position;
			}
			else {
				Beam existingBeam = element as Beam;
				if (existingBeam == null) {
					return;
				}
				cylinder = existingBeam.SplitAt(ref top, layer);
				top = cylinder.Position;
				anchor = existingBeam;
			}
		}
		// The foot shares the middle point's X and Y and sits half a FootHeight above the model
		// base.
		Vector32 middle = GeometryFilters.ReflectDirection(ref normal, ref top, settings.TopBeamLength, settings.UseCustomAngle, settings.CustomAngle);
		Vector32 foot = new Vector32(middle.X, middle.Y, settings.FootHeight / 2f + model.GetBaseHeight() );
		// Stops when the middle node's lower edge is under 0.01, e.g. middle Z 2 with
		// DiameterMiddle 4 gives 0.
		if (middle.Z - settings.DiameterMiddle / 2f < 0.01f) {
			return;
		}
		// Only a fresh support gets a tip node and a Tip beam with TipBeamDiameter; a reused node
		// keeps kind Branch.
		if (cylinder == null ) {
			cylinder = new BeamNode(NodeKind.Tip, ref top, settings.DiameterTop);
			kind = BeamKind.Tip;
			tipDiameter = settings.TipBeamDiameter;
		}
		cylinder2 = new BeamNode(NodeKind.Joint, ref middle, settings.DiameterMiddle);
		BeamNode cylinder3 = new BeamNode(ShapeKind.Cylinder, NodeKind.Base, ref foot, settings.DiameterFootBottom, settings.DiameterFootTop, settings.FootHeight);
		Beam item = new Beam(SupportGeometryMapping.ToSupportShape(settings.Type), kind, cylinder, cylinder2 , tipDiameter, settings.DiameterMiddle );
		Beam item2 = new Beam(SupportGeometryMapping.ToSupportShape(settings.Type), BeamKind.Base, cylinder3, cylinder2, settings.DiameterBottom , settings.DiameterMiddle);
		// With makeexisting and a split beam, earlier pending beams and groups are dropped first.
		if (makeexisting && anchor != null) {
			layer.pendingNodes.Clear();
			layer.pendingGroups.Clear();
		}
		// A reused node is already in the structure, so only a new top node is queued.
		if (!existingbeamid.HasValue) {
			layer.pendingJoints.Add(cylinder);
		}
		layer.pendingJoints.Add(cylinder2);
		layer.pendingJoints.Add(cylinder3);
		layer.pendingNodes.Add(item);
		layer.pendingNodes.Add(item2);
		// A brace strategy overrides settings.Brace; the split anchor beam is excluded unless
		// makeexisting is set.
		if (brace.HasValue) {
			List<Beam> list = new List<Beam>();
			if (brace == ArrayPlaceBraceStrategy.NewSupports || brace == ArrayPlaceBraceStrategy.NewAndExistingSupports) {
				list.AddRange(layer.pendingNodes.Where((Beam m) => m.EndType == BeamKind.Base));
			}
			if (brace == ArrayPlaceBraceStrategy.ExistingSupports || brace == ArrayPlaceBraceStrategy.NewAndExistingSupports) {
				StructureModel supports = model.FindAttachedByKey(AttachmentKind.Supports);
				if (supports != null && supports.GetBeams().Count > 0) {
					if (!makeexisting && anchor != null) {
						list.AddRange(supports.GetBeams().Where((Beam m) => m != anchor));
					}
					else {
						list.AddRange(supports.GetBeams());
					}
				}
			}
			if (list.Count > 0) {
				ConnectorBuilder.ConnectNode(item2, list, layer.pendingGroups, null, null, null, null, null, null, null);
			}
		}
		else if (settings.Brace) {
			List<Beam> list2 = layer.pendingNodes.Where((Beam m) => m.EndType == BeamKind.Base).ToList();
			StructureModel supports = model.FindAttachedByKey(AttachmentKind.Supports);
			if (supports != null && supports.GetBeams().Count > 0) {
				if (!makeexisting && anchor != null) {
					list2.AddRange(supports.GetBeams().Where((Beam m) => m != anchor));
				}
				else {
					list2.AddRange(supports.GetBeams());
				}
			}
			ConnectorBuilder.ConnectNode(item2, list2, layer.pendingGroups, null, null, null, null, null, null, null);
		}
	}
}

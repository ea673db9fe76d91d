/*
 * Builds a split-lattice support structure. Each enabled, non-mirrored support point gets a tip
 * node, a sphere at its shaft end and a main beam down to a lower node. Paired points are then
 * cross-braced, and the bush endpoint pairs become short tip beams. CalculateConnectionData runs
 * first: it recursively pairs points with two roughly opposite neighbours whose brace paths miss
 * the collision mesh, and writes HasChildren, Parent, Neighbor, BendPoint, TargetTip and a lowered
 * ShaftSource onto the SupportPoint objects that the generation loops then read. All nodes and
 * beams are appended to the caller's lists rather than returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;
using fsettings = MiteZa.fsettings;

[FileType(MiteZa.io.FTypes.FSupportLatticeSplit)]
internal sealed class LatticeSplitSupport : AttachedLine, IPersistable
{
    /// <summary>
    /// Reports no properties of its own; this is the count handed to TypeRegistry.ApplyDepth after
    /// the base properties are written.
    /// </summary>
    public short PropertyCount
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// Writes the base-class properties unless TypeRegistry.SkipBaseProperties is set, then calls
    /// ApplyDepth. ReadProperties must keep the same condition and order so reads line up with
    /// writes. Because it is declared new rather than override, a call through a base-class
    /// reference runs the base version.
    /// </summary>
    public new void WriteProperties(DataWriter obj)
    {
        if (!TypeRegistry.SkipBaseProperties)
            base.WriteProperties(obj);

        TypeRegistry.ApplyDepth(obj, PropertyCount);
    }

    /// <summary>
    /// Mirror of WriteProperties: base properties under the same SkipBaseProperties condition, then
    /// LoadDepth.
    /// </summary>
    public new void ReadProperties(ISettingsReader obj)
    {
        if (!TypeRegistry.SkipBaseProperties)
            base.ReadProperties(obj);

        TypeRegistry.LoadDepth(obj);
    }

    /// <summary>
    /// The cast holds only if CloneCore returns a LatticeSplitSupport.
    /// </summary>
    public LatticeSplitSupport Duplicate()
    {
        LatticeSplitSupport finalClone = this;
        finalClone = (LatticeSplitSupport)finalClone.CloneCore();
        return finalClone;
    }

    /// <summary>
    /// Takes the base clone and sets its settings from a Clone() of this instance's settings
    /// instead of leaving what the base clone carries.
    /// </summary>
    protected override Part CreateClone()
    {
        LatticeSplitSupport clone_base = (LatticeSplitSupport)base.CreateClone();
        LatticeSplitSupport _this = clone_base;
        _this.SetSettings(GetSettings().Clone());
        return clone_base;
    }

    /// <summary>
    /// Inputs are mutated and outputs appended: kept points get a changed ShaftSource and MainBeam,
    /// nodes go to InertedMeshes, beams to xCustomConnectionList and braces to
    /// xCustomLatticeBranchesList. With Diameter 1.0, ReducedLengthLowerBound is 0.6 and
    /// BarrelBranchContactPointDistance is 1.5, the two lengths handed to every cross brace.
    /// </summary>
    public static void GenerateSupports(List<SupportPoint> treeBranchChildren, List<EndpointPair> bushBranchGrandChildren, fsettings.SupportProfile supportProfile, FSupportLatticeSplitSettings settings, StlModel objectStl, List<BeamNode> InertedMeshes, List<Beam> xCustomConnectionList, List<BeamElement> xCustomLatticeBranchesList, VolumeMesher fCollisionMesh, CellGrid zMinimaMesh) {
        float ReducedLengthLowerBound = settings.Diameter * 0.6f;
        float BarrelBranchContactPointDistance = ReducedLengthLowerBound * 2.5f;
        float BarrelBounceHeight = 2.5f;

        // Every kept point's ShaftSource is lowered by 2.5 before pairing, so neighbour heights
        // and collision paths are measured from the lowered value.
        List<SupportPoint> TreeBranchChildren = treeBranchChildren.Where(branch => !branch.IsMirrored && branch.IsEnabled).ToList();
        foreach (SupportPoint treeBranchChild in TreeBranchChildren) {
            treeBranchChild.ShaftSource.Z -= BarrelBounceHeight;
        }
        // Pairing must run before the node loop, since the HasChildren flag and the
        // Parent/Neighbor references it sets decide both the lower node type and which points get
        // cross braces.
        CalculateConnectionData(TreeBranchChildren, settings, fCollisionMesh, 0);
        foreach (SupportPoint treeBranchChild in TreeBranchChildren.Where(branch => branch.IsEnabled)) {
            // Phase 1: generate the main support lattices
            Vector32 TipPositionAbsolute = treeBranchChild.WorldPosition - treeBranchChild.WorldDirection * settings.TipContactDepth;
            // A point whose PointType equals its default value gets its tip and tip-beam diameters
            // scaled by ZMinimaTipMultiplier; any other type uses 1.
            float ZMinumumMultiplicator = treeBranchChild.PointType == default ? supportProfile.ZMinimaTipMultiplier : 1.0f;
            // The tip sits TipContactDepth behind WorldPosition along WorldDirection; direction
            // (0,0,1) and depth 0.3 put it 0.3 below the contact point.
            BeamNode TipPoint = new BeamNode(NodeKind.Tip, ref TipPositionAbsolute, settings.DiameterTop * ZMinumumMultiplicator);
            BeamNode InitialSupportPoint = new BeamNode(NodeKind.Sphere, ref treeBranchChild.ShaftEnd, settings.Diameter);
            InertedMeshes.Add(TipPoint);
            InertedMeshes.Add(InitialSupportPoint);
            xCustomConnectionList.Add(new Beam(SupportGeometryMapping.ToSupportShape(settings.Type), BeamKind.Tip, TipPoint, InitialSupportPoint, settings.TipBeamDiameter * ZMinumumMultiplicator, null));
            // Each ancestor gets its own tip and tip beam, all converging on this point's
            // shaft-end sphere, without the multiplier.
            foreach (SupportPoint treeBranchGrandChild in treeBranchChild.Ancestors) {
                Vector32 childTipPositionAbsolute = treeBranchGrandChild.WorldPosition - treeBranchGrandChild.WorldDirection * settings.TipContactDepth;
                BeamNode childTipPoint = new BeamNode(NodeKind.Tip, ref childTipPositionAbsolute, settings.DiameterTop);
                InertedMeshes.Add(childTipPoint);
                xCustomConnectionList.Add(new Beam(SupportGeometryMapping.ToSupportShape(settings.Type), BeamKind.Tip, childTipPoint, InitialSupportPoint, settings.TipBeamDiameter, null));
            }
            // Intermediate base plates (to provide sufficient build platform stability)
            BeamNode TipHalfSphere = null;
            float LowerDiameterScaleFactor = settings.DiameterScaleFactor;
            // A paired point ends in a sphere at its lowered ShaftSource and keeps the full
            // Diameter for its main beam.
            if (treeBranchChild.HasChildren) {
                TipHalfSphere = new BeamNode(NodeKind.Sphere, ref treeBranchChild.ShaftSource, settings.Diameter);
                LowerDiameterScaleFactor = 1.0f;
            }
            else if (treeBranchChild.IsCollapsed) {
                TipHalfSphere = new BeamNode(NodeKind.Sphere, ref treeBranchChild.ShaftBase, settings.Diameter);
                LowerDiameterScaleFactor = 1.0f;
                foreach (Vector32 sourceZeroCoordinate in treeBranchChild.Samples) {
                    Vector32 sourceZeroCoordinate2 = sourceZeroCoordinate;
                    BeamNode TipHalfSphereSourceZero = new BeamNode(NodeKind.Tip, ref sourceZeroCoordinate2, settings.DiameterTop);
                    InertedMeshes.Add(TipHalfSphereSourceZero);
                    xCustomConnectionList.Add(new Beam(SupportGeometryMapping.ToSupportShape(settings.Type), BeamKind.Tip, TipHalfSphereSourceZero, TipHalfSphere, settings.TipBeamDiameter, null));
                }
            }
            else {
                // Unpaired, non-collapsed points stand on a cylindrical foot. Here
                // LowerDiameterScaleFactor is still settings.DiameterScaleFactor, and the bottom
                // is 20% wider than the top: Diameter 1 and scale 0.8 give 0.8 top and 0.96
                // bottom.
                float LowerFootDiameterTop = settings.Diameter * LowerDiameterScaleFactor;
                float LowerFootDiameterBottom = settings.Diameter * LowerDiameterScaleFactor * 1.2f;
                if (settings.UseAbsoluteFootDiameters == true) {
                    LowerFootDiameterTop = settings.DiameterFootTop;
                    LowerFootDiameterBottom = settings.DiameterFootBottom;
                }

                // With base height 0 and FootHeight 1, the foot node sits at Z 0.5.
                Vector32 PreferredPositionAbsolute = new Vector32(treeBranchChild.ShaftBase.ToXY(), settings.FootHeight / 2f + objectStl.GetBaseHeight());
                TipHalfSphere = new BeamNode(ShapeKind.Cylinder, NodeKind.Foot, ref PreferredPositionAbsolute, LowerFootDiameterBottom, LowerFootDiameterTop, settings.FootHeight);
            }
            InertedMeshes.Add(TipHalfSphere);
            // MainBeam is stored on the point because the brace loop and the ConnectorBuilder list
            // read it back per point.
            treeBranchChild.MainBeam = new Beam(SupportGeometryMapping.ToSupportShape(settings.Type), BeamKind.Main, InitialSupportPoint, TipHalfSphere, null, settings.Diameter * LowerDiameterScaleFactor);
            xCustomConnectionList.Add(treeBranchChild.MainBeam);
        }
        // Cross braces towards the two linked neighbours
        foreach (SupportPoint treeBranchChild in TreeBranchChildren.Where(branch => branch.HasChildren)) {
            Beam mesh = treeBranchChild.MainBeam;
            Beam connection1 = treeBranchChild.Parent.MainBeam;
            Beam connection2 = treeBranchChild.Neighbor.MainBeam;
            if (mesh != null && connection1 != null && connection2 != null) {
                // Works out to the lower node Z plus a quarter Diameter: with Diameter 1 and lower
                // node Z 3, 3 − 0.5 + 0.75 = 3.25. The braces end on the Parent beam at
                // BendPoint.Z and on the Neighbor beam at TargetTip.Z.
                float lengthLower = mesh.GetLowerNode().Position.Z - (0.5f * settings.Diameter) + (0.5f * BarrelBranchContactPointDistance);
                xCustomLatticeBranchesList.Add(new BeamElement(mesh, mesh.GetRatioAt(lengthLower), connection1, connection1.GetRatioAt(treeBranchChild.BendPoint.Z), BarrelBranchContactPointDistance, ReducedLengthLowerBound, ConnectionRole.Brace));
                xCustomLatticeBranchesList.Add(new BeamElement(mesh, mesh.GetRatioAt(lengthLower), connection2, connection2.GetRatioAt(treeBranchChild.TargetTip.Z), BarrelBranchContactPointDistance, ReducedLengthLowerBound, ConnectionRole.Brace));
            }
        }
        // Only unpaired points' main beams go to ConnectorBuilder.ConnectAll; paired points' beams
        // are left to the braces added above.
        List<Beam> GeneratedMeshes = new List<Beam>();
        foreach (SupportPoint treeBranchGrandChild in TreeBranchChildren.Where(branch => !branch.HasChildren)) {
            if (treeBranchGrandChild.MainBeam != null) {
                GeneratedMeshes.Add(treeBranchGrandChild.MainBeam);
            }
        }
        ConnectorBuilder.ConnectAll(GeneratedMeshes, xCustomLatticeBranchesList, fCollisionMesh, zMinimaMesh);
        // Bush endpoint pairs are handled last, independently of the tree pairing.
        _MergeBushBranchGrandChildren(bushBranchGrandChildren, objectStl, supportProfile, settings, InertedMeshes, xCustomConnectionList);
    }

    /// <summary>
    /// Pairs points in rounds. Each call rebuilds every point's Segments and Links, then walks the
    /// points from highest ShaftSource.Z down, committing at most one link per point. Partners are
    /// highlighted so they can't start a link in the same round, yet stay unpaired and return next
    /// round. Recursion continues with points neither paired nor locked, and stops once a round
    /// finds no links at all; an empty list also sums to zero.
    /// </summary>
    private static void CalculateConnectionData(List<SupportPoint> treeBranchChildren, FSupportLatticeSplitSettings settings, VolumeMesher collisionMesh, int nextDepthLevel) {
        foreach (SupportPoint treeBranch in treeBranchChildren) {
            // Cleared at the start of each round, so partner marks last only one round.
            treeBranch.IsHighlighted = false;
            _CalculateTreeBranchLeftRightConnections(treeBranch, settings);
            _CalculateHangingLeftRightDistancesAndAngles(treeBranch.Segments, treeBranch, collisionMesh);
        }
        if (treeBranchChildren.Sum(branch => branch.Links.Count) == 0) {
            return;
        }
        treeBranchChildren = treeBranchChildren.OrderByDescending(branch => branch.ShaftSource.Z).ToList();
        foreach (SupportPoint treeBranch in treeBranchChildren) {
            if (treeBranch.Links.Count == 0 || treeBranch.IsHighlighted) {
                continue;
            }
            // Links are sorted by TotalDistance, so the shortest remaining link is tried first; a
            // blocked link is removed and the next tried, for at most 10 attempts.
            BraceLink current = treeBranch.Links.FirstOrDefault();
            bool pathSearch = true;
            bool pathBlocked = false;
            int count = 0;
            while (pathSearch && count < 10) {
                //Path between both neighbour anchors and the source point must not hit the object
                Vector32 coreAnchor = current.First.Point - new Vector32(0.0f, 0.0f, current.Height);
                Vector32 zBiteAnchorFrom = current.Second.Point - new Vector32(0.0f, 0.0f, current.Height);
                Vector32 zBiteAnchorTo = treeBranch.ShaftSource - new Vector32(0.0f, 0.0f, current.Height);
                // Both legs, from each anchor to this point's source, are lowered by the link's
                // Height and swept with the support Diameter; the second leg is tested only if the
                // first is clear.
                pathBlocked = collisionMesh.Intersect(ref coreAnchor, ref zBiteAnchorTo, settings.Diameter, null);
                if (!pathBlocked) {
                    pathBlocked = collisionMesh.Intersect(ref zBiteAnchorFrom, ref zBiteAnchorTo, settings.Diameter, null);
                }
                count++;
                if (pathBlocked) {
                    treeBranch.Links.Remove(current);
                    if (treeBranch.Links.Count > 0) {
                        current = treeBranch.Links.FirstOrDefault();
                        pathSearch = true;
                    }
                    else {
                        pathSearch = false;
                    }
                }
                else {
                    pathSearch = false;
                }
            }
            //No connections possible then
            if (pathBlocked) {
                // Set if every link was removed as blocked, or if ten attempts ran out with the
                // last still blocked; locked points leave all later rounds.
                treeBranch.IsLocked = true;
            }
            else if (!current.First.Support.HasChildren && !current.Second.Support.HasChildren) {
                //Apply new vertex data
                treeBranch.ShaftSource.Z -= current.Height;
                // Reached only with a clear link whose partners are both unpaired; otherwise the
                // point stays open for the next round. The source and both anchors drop by Height,
                // then each partner's ShaftSource is pulled down to its anchor if higher: an
                // anchor at 4.0 and a partner source at 5.2 set the source to 4.0.
                current.First.Point.Z -= current.Height;
                current.Second.Point.Z -= current.Height;
                if (current.First.Support.ShaftSource.Z > current.First.Point.Z) {
                    current.First.Support.ShaftSource.Z = current.First.Point.Z;
                }
                if (current.Second.Support.ShaftSource.Z > current.Second.Point.Z) {
                    current.Second.Support.ShaftSource.Z = current.Second.Point.Z;
                }
                // GenerateSupports uses these four values to place the two cross braces;
                // HasChildren marks the point as paired.
                treeBranch.BendPoint = current.First.Point;
                treeBranch.TargetTip = current.Second.Point;
                treeBranch.Parent = current.First.Support;
                treeBranch.Neighbor = current.Second.Support;
                treeBranch.HasChildren = true;
                // Keeps the partners from starting their own link later in this round.
                current.First.Support.IsHighlighted = true;
                current.Second.Support.IsHighlighted = true;
            }
        }
        nextDepthLevel++;
        // Unpaired, unlocked points carry any ShaftSource lowering from this round into the next.
        CalculateConnectionData(treeBranchChildren.Where(branch => !branch.HasChildren && !branch.IsLocked).ToList(), settings, collisionMesh, nextDepthLevel);
    }

    /// <summary>
    /// Collects candidate neighbours from CloneChildren within 6 Diameters in XY. The per-axis test
    /// only rejects neighbours beyond the limit in +X or +Y; the squared-distance check catches the
    /// rest. Diameter 0.8 gives a limit of 4.8 (23.04 squared); an offset of (3, 3) has squared
    /// distance 18, so it is kept at distance about 4.24 and angle 45°.
    /// </summary>
    private static void _CalculateTreeBranchLeftRightConnections(SupportPoint treeBranch, FSupportLatticeSplitSettings settings) {
        float neighbourMeshMaximumDisplacementOriginalLimit = 6f * settings.Diameter;
        float neighbourMeshMaximumDisplacementLimit = neighbourMeshMaximumDisplacementOriginalLimit * neighbourMeshMaximumDisplacementOriginalLimit;
        float minimumZDistance = 5f;
        float maximumAngleToEachOtherDeg = 45f;
        treeBranch.Segments = new List<BoundaryPointInfo>();
        foreach (SupportPoint neighbour in treeBranch.CloneChildren) {
            if (neighbour.HasChildren || neighbour.IsLocked || !neighbour.IsEnabled || neighbour.IsMirrored || treeBranch == neighbour || neighbour.ShaftEnd.X - treeBranch.ShaftEnd.X > neighbourMeshMaximumDisplacementOriginalLimit || neighbour.ShaftEnd.Y - treeBranch.ShaftEnd.Y > neighbourMeshMaximumDisplacementOriginalLimit) {
                continue;
            }
            Vector2 value = neighbour.ShaftEnd.ToXY() - treeBranch.ShaftEnd.ToXY();
            float sqrtDistance = value.LengthSquared();
            if (!(sqrtDistance >= neighbourMeshMaximumDisplacementLimit)) {
                // ComputeSpacing receives the squared distance and the 45° limit; its result is
                // how far below this point's ShaftSource the candidate point sits, at the
                // neighbour's XY.
                float bounceHtMax = ConnectorBuilder.ComputeSpacing(sqrtDistance, maximumAngleToEachOtherDeg);
                Vector32 LowestTreeXYLineStart = new Vector32(neighbour.ShaftEnd.X, neighbour.ShaftEnd.Y, treeBranch.ShaftSource.Z - bounceHtMax);
                float maxTreeHeight = neighbour.ShaftEnd.Z;
                // The candidate Z must lie strictly between the neighbour's ShaftEnd.Z and the
                // larger of its ShaftBase.Z and 5.
                float minOverlap = Math.Max(neighbour.ShaftBase.Z, minimumZDistance);
                //we dont want long beams going through the object laterally
                if (LowestTreeXYLineStart.Z < maxTreeHeight && LowestTreeXYLineStart.Z > minOverlap) {
                    // Atan2 gives the XY direction from this point to the neighbour, so the angle
                    // lies in −180..180 degrees.
                    float radToDegree = (float)Math.Atan2(value.Y, value.X) * MathUtil.RadToDeg;
                    treeBranch.Segments.Add(new BoundaryPointInfo(neighbour, (float)Math.Sqrt(sqrtDistance), LowestTreeXYLineStart, radToDegree));
                }
            }
        }
    }

    /// <summary>
    /// Builds Links from pairs of Segments on opposite sides: a ±30° window around each segment's
    /// angle plus 180° selects partners, nearest first. A pair is kept if both candidate points,
    /// less the larger of their HeightAboveBase values, stay above their supports' ShaftBase.Z;
    /// that larger value becomes the link's Height.
    /// </summary>
    private static void _CalculateHangingLeftRightDistancesAndAngles(List<BoundaryPointInfo> hangs, SupportPoint treeBranch, VolumeMesher collisionMesh) {
        treeBranch.Links = new List<BraceLink>();
        foreach (BoundaryPointInfo hang in hangs) {
            float angle_75deg = MathUtil.WrapAngle180(hang.Angle + 180.0f + 30.0f);
            float angle_minus_75deg = MathUtil.WrapAngle180(hang.Angle + 180.0f - 30.0f);
            // When the wrapped upper bound is below the lower one, the window spans ±180, so
            // angles are accepted on either side instead of between. With wrapping into −180..180,
            // angle 0 gives bounds −150 and 150, accepting ≥150 or ≤−150.
            bool wrapsAround = angle_75deg < angle_minus_75deg;
            // only neighbours roughly opposite to this one
            List<BoundaryPointInfo> assigneds = hangs.Where(x => wrapsAround ? (x.Angle <= angle_75deg || x.Angle >= angle_minus_75deg) : (x.Angle <= angle_75deg && x.Angle >= angle_minus_75deg)).OrderBy(x => x.Distance).ToList();
            if (assigneds.Count > 0) {
                foreach (BoundaryPointInfo assigned in assigneds) {
                    float min = Math.Max(assigned.HeightAboveBase, hang.HeightAboveBase);
                    if (assigned.Point.Z - min > assigned.Support.ShaftBase.Z && hang.Point.Z - min > hang.Support.ShaftBase.Z) {
                        treeBranch.Links.Add(new BraceLink(hang, assigned, hang.Distance + assigned.Distance, min));
                    }
                }
            }
        }
        // TotalDistance is the sum of both segment distances, so CalculateConnectionData tries the
        // shortest brace first.
        treeBranch.Links = treeBranch.Links.OrderBy(x => x.TotalDistance).ToList();
    }

    /// <summary>
    /// Turns each bush endpoint pair into a tip-to-tip beam, or a foot-to-tip beam when the
    /// destination lies on the model base.
    /// </summary>
    private static void _MergeBushBranchGrandChildren(List<EndpointPair> bushBranchGrandChildren, StlModel fStl, fsettings.SupportProfile supportProfile, FSupportLatticeSplitSettings settings, List<BeamNode> inertedMeshes, List<Beam> xCustomConnectionList) {
        ShapeKind type = SupportGeometryMapping.ToSupportShape(settings.Type);
        foreach (EndpointPair grandChild in bushBranchGrandChildren) {
            Vector32 branchStart = grandChild.source;
            Vector32 tipPosition = grandChild.destination;
            float tipDistance = Math.Abs(branchStart.Z - tipPosition.Z);
            float tipDiameter = settings.DiameterTop;
            // Pairs closer vertically than 0.3 DiameterTop are skipped; up to one DiameterTop, the
            // diameter shrinks to the gap itself. With DiameterTop 0.6, a gap of 0.15 is skipped
            // and a gap of 0.4 gives diameter 0.4.
            if (tipDistance <= 0.3f * tipDiameter) {
                continue;
            }
            if (tipDistance <= tipDiameter) {
                tipDiameter *= tipDistance / tipDiameter;
            }

            if (grandChild.options.PointType == default) {
                tipDiameter *= supportProfile.ZMinimaTipMultiplier;
            }

            // A destination within 0.001 of the base height, or below it, becomes a foot 1.8 tip
            // diameters wide. It is raised to the base plus the smaller of a quarter of the gap
            // and half of FootHeight: a gap of 1 with FootHeight 1 gives base + 0.25.
            if (tipPosition.Z - fStl.GetBaseHeight() < 0.001f) {
                BeamNode tipPoint = new BeamNode(NodeKind.Tip, ref branchStart, tipDiameter);
                tipPosition.Z = fStl.GetBaseHeight() + Math.Min(0.25f * tipDistance, settings.FootHeight / 2f);
                BeamNode foot = new BeamNode(ShapeKind.Cylinder, NodeKind.Foot, ref tipPosition, tipDiameter * 1.8f, tipDiameter * 1.8f, settings.FootHeight);
                inertedMeshes.Add(tipPoint);
                inertedMeshes.Add(foot);
                xCustomConnectionList.Add(new Beam(type, BeamKind.Tip, foot, tipPoint, null, null));
            }
            else {
                // Two tip nodes of equal diameter, joined from the destination up to the source.
                BeamNode lowerPoint = new BeamNode(NodeKind.Tip, ref tipPosition, tipDiameter);
                BeamNode upperPoint = new BeamNode(NodeKind.Tip, ref branchStart, tipDiameter);
                inertedMeshes.Add(lowerPoint);
                inertedMeshes.Add(upperPoint);
                xCustomConnectionList.Add(new Beam(type, BeamKind.Tip, lowerPoint, upperPoint, null, null));
            }
        }
    }
}

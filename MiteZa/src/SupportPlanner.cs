/*
 * Plans one support for a contact point on a model and writes every outcome into a shared
 * StepResolver: originRange is the top point, primaryRange is where the support ends below it,
 * alternateRanges holds feet, and resultKind holds the outcome. PlanSupports first handles points
 * near the model base. Next it tries a fan of tilted tip positions, and ProbeSupport checks
 * whether a straight column to Z 0 is clear for each one. If none succeeds, it falls back to an
 * internal support that stands on the model (PlaceFeet) or to a straight drop
 * (TryVerticalSupport). IsInSelection restricts contacts to the model's selected faces when a face
 * selection exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa;
using MiteZa.fsettings;

internal sealed class SupportPlanner
{
    public static StepResolver PlanSupports(ref Vector32 contact, ref Vector32 normal, MiteZa.objects.StlModel model, VolumeMesher mesher, MiteZa.fsettings.SupportProfile profile, float distance, float radius, float clearance)
    {
        // A 40 degree cone gives a lateral slope of about 0.839 per unit of height. The 20 degree
        // step yields 18 ring angles, and each tilt tries heights distance, 1.5 and 2 times
        // distance.
        float coneAngle = 40;
        float heightStep = distance / 2;
        float angleStep = 20;

        float coneSlope = MathUtil.TanDeg(coneAngle);

        StepResolver result = new StepResolver();
        result.originRange = GeometryFilters.ReflectDirection(ref normal, ref contact, distance, false, 0f);

        // A point less than 1.5 times distance above the model base gets a PointTooLow result
        // straight away.
        if (TrySupportNearBase(result, ref contact, model, mesher, profile, distance, clearance))
        {
            return result;
        }

        List<Vector32> directions = new List<Vector32>();

        // The helper only has to point away from the normal, so that the cross products below give
        // two axes spanning the plane perpendicular to the normal.
        Vector32 helper = new Vector32(normal.X * 3, normal.Y * -3, normal.Z * -1);

        if (normal.X == 0 || normal.Y == 0)
        {
            helper = new Vector32(1, 1, 1);
        }

        Vector32 axisU = default;
        Vector32 axisV = default;

        Vector32.Cross(ref normal, ref helper, out axisU);
        Vector32.Cross(ref normal, ref axisU, out axisV);

        axisU.Normalize();

        axisV.Normalize();

        // Angles run from 0 to 340. Directions that point upward by more than 0.01 in Z are
        // dropped, so a tilt only leans sideways or down.
        for (float i = 0; i < 360; i += angleStep)
        {
            Vector32 ring = MathUtil.CosDeg(i) * axisU + MathUtil.SinDeg(i) * axisV;

            if (ring.Z > 0.01f) continue;

            directions.Add(ring);
        }

        // Directions that point most steeply down are tried first. The zero vector is then put in
        // front, so the untilted column is always tried before any tilt.
        directions = directions.OrderBy(x => x.Z).ToList();

        directions.Insert(0, Vector32.Zero);

        Vector32 candidate = result.originRange;

        Vector32 offset = (result.originRange - contact);

        Vector32 offsetDirection = offset.Normalized();

        bool found = false;

        Vector32? lowOrigin = null, lowPrimary = null, internalPrimary = null, internalOrigin = null;

        foreach (Vector32 tilt in directions)
        {
            if (found)
            {
                break;
            }

            // With distance 2 the heights are 2, 3 and 4, because 5 is not below 4.2. With a
            // distance of 0 the loop never runs.
            for (float i = distance; i < distance * 2.1f; i += heightStep)
            {
                // For example, with i of 3 and a unit tilt, the tip moves 3 along the offset
                // direction and about 2.52 sideways.
                candidate = contact + i * offsetDirection + coneSlope * i * tilt;

                var probe = ProbeSupport(result, ref contact, ref candidate, mesher, profile, radius, clearance);

                switch (probe)
                {
                    // This break leaves only the switch. The break after the switch then ends the
                    // height loop, and the found check ends the tilt loop.
                    case ActionKind.Succeeded:
                        found = true;
                        break;

                    case ActionKind.Blocked:
                        continue;

                    case ActionKind.Failed:
                        continue;

                    case ActionKind.NotHighEnough:
                        // Only the first NotHighEnough and the first PointTooLow probe are kept.
                        // Each stores the surface hit as its bottom point and the candidate as its
                        // top point.
                        if (internalPrimary == null)
                        {
                            internalPrimary = result.primaryRange;
                            internalOrigin = candidate;
                        }
                        continue;

                    case ActionKind.PointTooLow:
                        if (lowPrimary == null)
                        {
                            lowPrimary = result.primaryRange;
                            lowOrigin = candidate;
                        }
                        continue;

                    default:
                        continue;
                }

                break;
            }
        }

        // Any success breaks out at once, so resultKind still holds that success here.
        if (result.resultKind == ActionKind.Succeeded)
        {
            return result;
        }

        if (internalPrimary != null && internalOrigin != null && profile.InternalSupports)
        {
            result.primaryRange = internalPrimary.Value;
            result.originRange = internalOrigin.Value;

            result.resultKind = ActionKind.NotHighEnough;

            // PlaceFeet takes primaryRange by reference and raises its Z, so the stored bottom
            // point ends up lifted above the hit.
            PlaceFeet(result, ref result.primaryRange, ref result.originRange, mesher, model, profile, radius, clearance);

            return result;
        }

        if (lowPrimary != null && lowOrigin != null && profile.InternalSupports)
        {
            result.primaryRange = lowPrimary.Value;
            result.originRange = lowOrigin.Value;
            result.resultKind = ActionKind.PointTooLow;

            // Clearance is passed as TryVerticalSupport's radius parameter.
            TryVerticalSupport(result, model, ref contact, ref normal, mesher, profile, clearance);

            return result;
        }

        TryVerticalSupport(result, model, ref contact, ref normal, mesher, profile, clearance);

        return result;
    }

    public static ActionKind ProbeSupport(StepResolver result, ref Vector32 start, ref Vector32 end, VolumeMesher mesher, MiteZa.fsettings.SupportProfile profile, float radius, float clearance)
    {
        Vector32 span = end - start;
        Vector32 direction = span.Normalized();

        // The wide test starts 2 radii along the segment and is capped at 90 percent of the length
        // for short segments. For example, with a radius of 1 and a length of 1.5 it starts at
        // 1.35.
        float checkLength = radius * 2;
        span = end - start;
        float length = span.Length();

        if (checkLength > length)
        {
            checkLength = length * 0.9f;
        }

        Vector32 nearPoint = start + direction * checkLength;

        if (mesher.Intersect(ref nearPoint, ref end, radius, null)) return ActionKind.Blocked;

        // A second, thinner test covers the tip itself. With a clearance of 0.4 it runs from 0.4
        // to 2.4 along the segment with a radius of 0.2.
        float tipLength = 6 * clearance;
        if (tipLength > length)
        {
            tipLength = length * 0.9f;
        }

        Vector32 tipStart = start + direction * clearance;
        Vector32 tipEnd = start + direction * tipLength;

        if (mesher.Intersect(ref tipStart, ref tipEnd, 0.5f * clearance, null)) return ActionKind.Blocked;

        List<ColorValue> hits = new List<ColorValue>();

        Vector32 floor = new Vector32(end.ToVector2(), 0);

        // The drop to Z 0 directly below the tip is tested with 1.5 times the radius. If it is
        // clear, the support is a free column from the tip to the floor.
        if (!mesher.Intersect(ref end, ref floor, radius * 1.5f, hits))
        {
            result.originRange = end;
            result.resultKind = ActionKind.Succeeded;
            result.primaryRange = floor;
            return ActionKind.Succeeded;
        }

        hits.Clear();

        mesher.Intersect(ref end, ref floor, 0, hits);

        // Only hits that lie below the tip and above Z 0 can replace the starting zero vector, so
        // highest stays at zero when no such hit exists.
        Vector32 highest = Vector32.Zero;

        foreach (ColorValue hit in hits)
        {
            if (hit.Z < end.Z)
            {
                if (hit.Z > highest.Z)
                {
                    highest = hit.GetXyz();
                }
            }
        }

        span = highest - end;

        // If the gap from the tip down to the highest surface is shorter than
        // InternalSupportsLowerBorder, the result is PointTooLow.
        if (span.Length() < profile.InternalSupportsLowerBorder)
        {
            result.resultKind = ActionKind.PointTooLow;
            result.primaryRange = highest;
            return ActionKind.PointTooLow;
        }

        // A surface above Z 0 gives NotHighEnough, with that surface as the bottom point.
        if (highest.Z > 0)
        {
            result.resultKind = ActionKind.NotHighEnough;
            result.primaryRange = highest;
            return ActionKind.NotHighEnough;
        }

        result.resultKind = ActionKind.Failed;

        return ActionKind.Failed;
    }

    static bool TrySupportNearBase(StepResolver result, ref Vector32 point, MiteZa.objects.StlModel model, VolumeMesher mesher, MiteZa.fsettings.SupportProfile profile, float distance, float drop)
    {
        // The result is set to PointTooLow with the bottom at base height below the point. The
        // first hit on a drop from the point, lowered by drop down to Z 0, replaces that bottom.
        // The method returns true even when nothing is hit.
        float height = point.Z - model.GetBaseHeight();
        if (height < distance * 1.5f)
        {
            result.resultKind = ActionKind.PointTooLow;
            Vector32 below = point - new Vector32(0, 0, drop);
            Vector32 floor = new Vector32(below.ToVector2(), 0);
            result.primaryRange = new Vector32(point.X, point.Y, model.GetBaseHeight());

            List<ColorValue> hits = new List<ColorValue>();
            if (mesher.Intersect(ref below, ref floor, 0, hits))
            {
                if (hits.Count > 0)
                {
                    result.primaryRange = hits[0].GetXyz();
                }
            }
            return true;
        }
        return false;
    }

    static bool TryVerticalSupport(StepResolver result, MiteZa.objects.StlModel model, ref Vector32 contact, ref Vector32 normal, VolumeMesher mesher, MiteZa.fsettings.SupportProfile profile, float radius)
    {
        // When InternalSupportsLowerBorderProps is off, the result is Blocked and the method does
        // nothing else.
        if (!profile.InternalSupportsLowerBorderProps)
        {
            result.resultKind = ActionKind.Blocked;
            return false;
        }

        bool placed = false;

        List<ColorValue> hits = new List<ColorValue>();

        // The start point is nudged 0.1 along the normal and a ray is cast straight down to Z 0.
        // The nearest hit becomes the candidate bottom.
        Vector32 origin = contact + normal * 0.1f;

        Vector32 floor = new Vector32(origin.X, origin.Y, 0);

        mesher.Intersect(ref origin, ref floor, 0, hits);

        if (hits.Count > 0)
        {
            hits = hits.OrderBy(hit => (hit.GetXyz() - origin).LengthSquared()).ToList();

            bool blocked = false;

            float pathRadius = 1.2f * radius / 2;

            Vector32 pathStart = origin + new Vector32(0, 0, -radius);
            Vector32 pathEnd = hits[0].GetXyz() + new Vector32(0, 0, radius);
            // The path is trimmed by one radius at each end, so it is only tested when the gap is
            // larger than about 2 radii. With a radius of 0.4 the gap must exceed 0.804, and the
            // path radius is then 0.24.
            if (origin.Z - hits[0].Z > 2.01f * radius)
            {
                blocked = mesher.Intersect(ref pathStart, ref pathEnd, pathRadius, null);
            }
            if (!blocked && profile.InternalSupports)
            {
                result.primaryRange = hits[0].GetXyz();
                result.resultKind = ActionKind.PointTooLow;
                placed = true;
                if (!IsInSelection(new ValueRange(origin, floor - origin), model))
                {
                    result.resultKind = ActionKind.ContactFailed;
                    placed = false;
                }
            }
            else
            {
                result.resultKind = ActionKind.Blocked;
            }
        }

        // Every outcome that does not place a support ends as Failed, which replaces the Blocked
        // or ContactFailed kind set above.
        if (!placed)
        {
            result.resultKind = ActionKind.Failed;
        }

        return placed;
    }

    static void PlaceFeet(StepResolver result, ref Vector32 point, ref Vector32 top, VolumeMesher mesher, MiteZa.objects.StlModel model, MiteZa.fsettings.SupportProfile profile, float radius, float clearance)
    {
        // Only the XY part and Z of the returned vector are used, to size the lift and the first
        // candidate foot.
        Vector32 surface = mesher.FindNearestVertex(ref point);
        Vector32 basePoint = point;

        float raise = radius * 3;

        float reach = 2 * radius;

        Vector2 slope = surface.ToVector2();

        if (slope.Length() > 0)
        {
            // Steeper surfaces need a higher lift so the legs can clear them; for a horizontal
            // component of 0.5 and Z of 0.5 the lift is 2 radii versus a minimum of 3.
            float needed = reach * slope.Length() / surface.Z;
            if (needed > raise)
            {
                raise = needed;
            }
        }

        // The lift is capped at the larger of the gap up to the top and 2 radii. For example, with
        // a radius of 0.5 and a top 10 above, the lift stays at 1.5.
        float available = Math.Max(top.Z - point.Z, radius * 2);
        if (available < raise)
        {
            raise = available;
        }

        point.Z += raise;

        const float spread = 3;

        float footOffset = radius * spread;

        int feetCount = profile.InternalSupportFeetCount;

        // The column from the top down to the lifted point must be clear, or the whole plan fails
        // without feet.
        if (mesher.Intersect(ref top, ref point, radius, null))
        {
            result.resultKind = ActionKind.Failed;
            return;
        }

        List<Vector32> candidates = new List<Vector32>();

        // All candidate feet lie 1 unit below the original bottom point, and the side feet are 3
        // radii out. A single foot tries straight down early, while several feet try the side
        // positions before straight down. A FeetCount of zero or less gives no candidates.
        if (feetCount == 1)
        {
            if (!Vector32.IsZero(ref surface))
            {
                candidates.Add(basePoint + new Vector32(-2 * surface.ToVector2(), -1f));
            }
            candidates.Add(basePoint + new Vector32(0, 0, -1f));
            candidates.Add(basePoint + new Vector32(0, footOffset, -1f));
            candidates.Add(basePoint + new Vector32(0, -footOffset, -1f));
            candidates.Add(basePoint + new Vector32(footOffset, 0, -1f));
            candidates.Add(basePoint + new Vector32(-footOffset, 0, -1f));
        }
        else if (feetCount > 1)
        {
            if (!Vector32.IsZero(ref surface))
            {
                candidates.Add(basePoint + new Vector32(-2 * surface.ToVector2(), -1f));
            }
            candidates.Add(basePoint + new Vector32(0, footOffset, -1f));
            candidates.Add(basePoint + new Vector32(0, -footOffset, -1f));
            candidates.Add(basePoint + new Vector32(footOffset, 0, -1f));
            candidates.Add(basePoint + new Vector32(-footOffset, 0, -1f));
            candidates.Add(basePoint + new Vector32(0, 0, -1f));
        }

        List<Vector32> feet = new List<Vector32>();

        List<ColorValue> hits = new List<ColorValue>();

        Vector32 target = Vector32.Zero;

        Vector32 origin = point;

        int rejected = 0;

        foreach (var candidate in candidates)
        {
            hits.Clear();

            target = candidate;

            if (mesher.Intersect(ref point, ref target, 0, hits))
            {
                if (hits.Count > 0)
                {
                    hits = hits.OrderBy(hit => (hit.GetXyz() - origin).LengthSquared()).ToList();
                    Vector32 foot = hits[0].GetXyz();

                    float footDistance = (foot - origin).Length();

                    float candidateDistance = (candidate - origin).Length();

                    // The nearest hit must lie within 1.2 times the candidate distance. Legs
                    // longer than 2 clearances are then checked along their middle, trimmed by one
                    // clearance at each end, with a radius of half a clearance.
                    if (footDistance / candidateDistance <= 1.2f)
                    {
                        if (((foot - point).Length() > 2 * clearance))
                        {
                            Vector32 legDirection = foot - point;
                            legDirection.Normalize();
                            Vector32 legStart = point + legDirection * clearance;
                            Vector32 legEnd = foot - legDirection * clearance;
                            if (mesher.Intersect(ref legStart, ref legEnd, 0.5f * clearance, null)) continue;
                        }
                    }
                    else continue;

                    // A foot whose ray misses the selected faces is counted as rejected, and
                    // collection stops once FeetCount feet are found.
                    if (!IsInSelection(new ValueRange(origin, candidate - origin), model))
                    {
                        rejected++;
                    }
                    else
                    {
                        feet.Add(foot);
                        if (feet.Count == feetCount)
                        {
                            break;
                        }
                    }

                }
            }
        }

        // Feet are sorted nearest first from the lifted point. When any feet are found, the
        // caller's resultKind is left as it was.
        result.alternateRanges = feet.OrderBy(x => (x - origin).LengthSquared()).ToList();

        if (result.alternateRanges.Count == 0)
        {
            // With no feet, ContactFailed means that at least one foot failed only because of the
            // selection.
            if (rejected > 0)
            {
                result.resultKind = ActionKind.ContactFailed;
                return;
            }

            result.resultKind = ActionKind.Failed;
        }

    }

    static bool IsInSelection(ValueRange ray, MiteZa.objects.StlModel model)
    {
        // With no selection or no selected faces, every ray counts as inside. Without a child mesh
        // or a hit, the ray counts as outside. Otherwise the nearest hit's VertexIndex decides.
        SurfaceSelection selection = model.supportModel.GetMetadata();

        if (selection == null) return true;
        if (!selection.HasFaces()) return true;

        FoldableMesh mesh = model.GetChildren().FirstOrDefault();

        if (mesh == null) return false;

        List<RayTriangle> hits = model.GetLayoutResult().CastRayFiltered(ray, mesh);

        if (hits.Count > 0)
        {
            RayTriangle nearest = hits.OrderBy(hit => hit.GetHitDistance()).First();
            return selection.CanSelectFace(nearest.VertexIndex);
        }
        else return false;
    }
}

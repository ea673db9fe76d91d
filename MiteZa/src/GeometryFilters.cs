/*
 * Filters support points and computes downward-leaning support directions. RemoveOccluded marks
 * nearby clone children that sit higher at a steep angle, records them in the parent's Ancestors,
 * and returns the unmarked points. ReflectDirection steps a vertex along a normalised direction
 * whose Z it forces downward.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class GeometryFilters
{
public static List<SupportPoint> RemoveOccluded(List<SupportPoint> ponits, MiteZa.fsettings.SupportProfile profile)
{
if (ponits.Count < 1)
return ponits;

// The radius is five times the mean Scale, squared so it can be compared with LengthSquared; a
// mean Scale of 0.2 gives a radius of 1.
var avgEdge = (float)ponits.Average(p => p.Scale) * 5.0f;
var searchRadius = avgEdge * avgEdge;

foreach (var point in ponits)
{
if (point.IsMirrored)
continue;

foreach (var p in point.CloneChildren)
{
if (p.IsMirrored)
continue;
if (p.Ancestors.Count > 0)
continue;
if (p.WorldPosition.Z < point.Position.Z)
continue;

float distance = (point.Position - p.Position).LengthSquared();
if(distance >= searchRadius)
continue;

float z = p.WorldPosition.Z - point.Position.Z;
float xy = (p.WorldPosition.Xy() - point.Position.Xy()).Length();
// This is the child's elevation above the parent in degrees. The IsMirrored flags set here stay on
// the objects after return.
float angle = MathUtil.RadToDeg * (float)Math.Atan(z / xy);
if(angle < profile.CriticalAngle)
continue;

p.IsMirrored = true;
point.Ancestors.Add(p);
}
}

return ponits.Where(v => !v.IsMirrored).ToList();
}

public static Vector32 ReflectDirection(ref Vector32 gv, ref Vector32 vertex, float dt, bool downwardCorrection, float confidence)
{
var gv_dir = gv;

if (downwardCorrection)
{
if (confidence < 0.5 || Math.Abs(gv_dir.X) < 0.01f && Math.Abs(gv_dir.Y) < 0.01f)
gv_dir = -Vector32.Up;
else
{
var gvxy = gv_dir.Xy();
// Z is tilted so the direction sits at the confidence angle from vertical; with a horizontal
// length of 1 and a confidence of 45, Z becomes -1.
gv_dir.Z = -gvxy.Length() / MathUtil.TanDeg(confidence);
}
}
else
{
var gvxy2 = gv_dir.Xy();
double xy = gvxy2.Length();
double atan = 0;
if(gv_dir.Z <= 0)
atan = Math.Atan(Math.Abs(gv_dir.Z) / xy) * MathUtil.RadToDeg;

// With a critical angle of 40 the minimum is 45, so a horizontal length of 1 gets Z of -1.
float min_angle = MathUtil.Clamp(PrintSession.GetCriticalAngle() + 5.0f, 0.0f, 89f);
if (atan < min_angle)
{
if (xy == 0)
gv_dir = -Vector32.Up;
else
gv_dir.Z = (float)(-1.0 * Math.Tan(MathUtil.DegToRad * min_angle) * xy);
}
}

gv_dir.Normalize();

return vertex + gv_dir * dt;
}
}

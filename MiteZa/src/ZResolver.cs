/*
 * Clipper2 Z callback: the intersection gets ZSet if any endpoint Z is positive, otherwise ZUnset.
 */
using FClipper2;

internal sealed class ZResolver
{
    public static readonly long ZUnset = -1L;
    public static readonly long ZSet = 1L;

    public static void ResolveZ(Point64 bot1, Point64 top1, Point64 bot2, Point64 top2, ref Point64 intersectPt)
    {
        if (bot1.Z > 0L || bot2.Z > 0L || top1.Z > 0L || top2.Z > 0L)
        {
            intersectPt.Z = ZSet;
            return;
        }
        intersectPt.Z = ZUnset;
    }
}

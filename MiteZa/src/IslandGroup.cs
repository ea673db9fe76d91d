/*
 * Collects polygons into one island group, tests whether two groups share a polygon, and decides
 * whether the group is large enough by comparing its largest polygon's area with the
 * IslandMinimumSize setting.
 */
using System.Collections.Generic;
using System.Linq;

public sealed class IslandGroup
{
    public List<Polygon> Members = new List<Polygon>();
    public IslandGroup() { }

    public bool Overlaps (IslandGroup a) {
        foreach (var i in Members)
        {
            foreach (var o in a.Members)
            {
                if (i == o)
                    return true;
            }
        }
        return false;
    }

    public void RemoveMembersOf (IslandGroup a) {
        Polygon o = null;

        foreach (var i in a.Members)
        {
            o = i;
            CoreExtensions.AddIfMissing(Members, o);
        }
    }

    public bool IsLargeEnough ()
    {
        if (Members.Count < 1)
            return false;

        // Only the largest area counts, so areas 3 and 4 against a minimum of 5 fail even though
        // they sum to 7.
        if (Members.Max(a => a.GetArea()) < PrintSession.GetAppSettings().IslandMinimumSize)
            return false;

        return true;
    }
}

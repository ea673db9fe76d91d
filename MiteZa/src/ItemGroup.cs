/*
 * Holds a list of polygons. Two groups overlap when they share the very same polygon instance, and
 * merging adds the other group's polygons that are not already present.
 */
using System.Collections.Generic;


public sealed class ItemGroup
{
    public List<Polygon>? Items = new List<Polygon>();



    public ItemGroup()
    {
    }




    public bool OverlapsWith(ItemGroup f)
    {
        foreach (Polygon s in Items)
        {
            foreach (Polygon s2 in f.Items)
            {
                // This compares references, not geometry, so two equal-shaped but separate
                // polygons do not count as overlapping.
                if (ReferenceEquals(s, s2)) return true;
            }
        }

        return false;
    }

    public void MergeFrom(ItemGroup f)
    {
        foreach (Polygon ft in f.Items)
        {
            CoreExtensions.AddIfMissing(Items, ft);
        }
    }



    public bool HasItems()
    {
        if (Items.Count == 0)
        {            return false;
        }
        return true;
    }
}

/*
 * Computes a pair of boxes from a model's children. The first box is the transformed bounds of the
 * first child. The second starts as a copy of that box and grows to enclose each non-excluded
 * child of GetChildren2.
 */
using MiteZa.objects;
using System;

internal sealed class GeometryBoundsBuilder : LicenseService
{
    public Tuple<BoundingBox3, BoundingBox3> CombineBounds(StlModel amodel)
    {
        // This indexes [0], so the model must have at least one child.
        BoundingBox3 astart = amodel.GetChildren()[0].ComputeTransformedBounds(null);
        // The union works on a clone so that astart stays unchanged as the first item of the
        // tuple.
        BoundingBox3 aend = astart.Clone();
        foreach (SceneObject asubmodel in amodel.GetChildren2())
        {
            if (asubmodel.IsExcluded() == true)
            {
                continue;
            }
            if (asubmodel is StructureModel aoct)
            {
                BoundingBox3 anothercid = aoct.GetBounds();
                if (anothercid != null)
                {
                    aend.Union(anothercid);
                }
            }
            else
            {
                // The foreach casts each child to FoldableMesh, so a child of another type throws
                // InvalidCastException here.
                foreach (FoldableMesh asegment in asubmodel.GetChildren())
                {
                    BoundingBox3 anothercid = asegment.ComputeTransformedBounds(null);
                    aend.Union(anothercid);
                }
            }
        }
        return new Tuple<BoundingBox3, BoundingBox3>(astart, aend);
    }
}

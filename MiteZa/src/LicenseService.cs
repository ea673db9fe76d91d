/*
 * Takes an StlModel and returns two BoundingBox3 values together as a Tuple.
 */
using System;

internal interface LicenseService
{
    Tuple<BoundingBox3, BoundingBox3> CombineBounds(MiteZa.objects.StlModel stl);
}

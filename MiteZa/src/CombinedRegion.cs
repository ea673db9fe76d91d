/*
 * Combines two implicit surfaces into one. Its bounding box is the componentwise union of both
 * children's boxes, and its field value at a point is the larger of the two children's values
 * there.
 */
using Axtra3D.Bridge.SDK;
using System;

internal sealed class CombinedRegion : ImplicitSurface {
    private ImplicitSurface first;
    private ImplicitSurface second;
    public CombinedRegion(ImplicitSurface first, ImplicitSurface second) {
        this.first = first;
        this.second = second;
    }
    [System.Runtime.CompilerServices.SpecialName] public override Vector32 GetMin() {
        Vector32 min = first.GetMin();
        Vector32 result = Vector32.ComponentMin(min, second.GetMin());
        return result;
    }
    [System.Runtime.CompilerServices.SpecialName] public override Vector32 GetMax() {
        Vector32 max = first.GetMax();
        Vector32 result = Vector32.ComponentMax(max, second.GetMax());
        return result;
    }
    public override float Evaluate(ref Vector32 point) {
        float value = first.Evaluate(ref point);
        // Taking the maximum means the result is low only where both children are low; for
        // example, values -1 and 2 give 2.
        float result = Math.Max(value, second.Evaluate(ref point));
        return result;
    }
}

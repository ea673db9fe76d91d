/*
 * Evaluates the first surface with the union of the others carved out of it, in signed-distance
 * form. Bounds come from the first surface alone, because subtracting can only shrink it.
 */
using System.Linq;

sealed class CompositeDistance : ImplicitSurface
{
    private ImplicitSurface _First;
    private ImplicitSurface[] _Next;
    public CompositeDistance(ImplicitSurface first, params ImplicitSurface[] next)
    {
        _First = first;
        _Next = next.ToArray();
    }
    public override Vector32 GetMin()
    {
        return _First.GetMin();
    }
    public override Vector32 GetMax()
    {
        return _First.GetMax();
    }
    public override float Evaluate(ref Vector32 p)
    {
        float sd = _First.Evaluate(ref p);
        int length = _Next.Length;
        if (length == 0)
        {
            return sd;
        }
        // Taking the minimum over the remaining surfaces gives the signed distance to their union.
        float sd_2 = _Next[0].Evaluate(ref p);
        for (int i = 1; i < length; i++)
        {
            sd_2 = System.Math.Min(sd_2, _Next[i].Evaluate(ref p));
        }
        // Negating the union and taking the max removes it from the first surface. For example,
        // first = -1 (inside) and union = -0.5 (inside a cutter) gives max(-1, 0.5) = 0.5, so the
        // point counts as outside.
        return System.Math.Max(sd, -sd_2);
    }
}

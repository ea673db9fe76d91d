/*
 * Combines several implicit surfaces. The value at a point is the largest of the members' values,
 * which gives their intersection for fields that are negative inside. The bounds run from the
 * smallest member minimum to the largest member maximum on each axis.
 */
using System;
using System.Linq;

internal sealed class CompositeShape2 : ImplicitSurface
{
	private ImplicitSurface[] shapes;

	public CompositeShape2(params ImplicitSurface[] arr)
	{
		// Copies the arguments, so later changes to the caller's array do not alter the members.
		shapes = arr.ToArray();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override Vector32 GetMin()
	{
		return new Vector32
		{
			VectorX = shapes.Min((ImplicitSurface a) => a.GetMin().VectorX),
			VectorY = shapes.Min((ImplicitSurface a) => a.GetMin().VectorY),
			Z = shapes.Min((ImplicitSurface a) => a.GetMin().Z)
		};
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override Vector32 GetMax()
	{
		return new Vector32
		{
			VectorX = shapes.Max((ImplicitSurface a) => a.GetMax().VectorX),
			VectorY = shapes.Max((ImplicitSurface a) => a.GetMax().VectorY),
			Z = shapes.Max((ImplicitSurface a) => a.GetMax().Z)
		};
	}

	public override float Evaluate(ref Vector32 a)
	{
		int num = shapes.Length;
		// With no members every point reads as float.MaxValue, i.e. far outside.
		if (num == 0)
		{
			return float.MaxValue;
		}
		float num2 = shapes[0].Evaluate(ref a);
		// Keeps the running maximum; members giving -2 and 0.5 yield 0.5.
		for (int i = 1; i < num; i++)
		{
			num2 = Math.Max(num2, shapes[i].Evaluate(ref a));
		}
		return num2;
	}
}

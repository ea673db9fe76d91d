/// <summary>
/// Closed-form integrals over a segment of length L whose size runs linearly from a to b; the ref
/// overloads take L = |start − end|. IntegrateFirstMoment gives (π/12)·L·(a² + ab + b²), the
/// frustum volume for end diameters a and b (L = a = b = 1 gives π/4). IntegrateSquare gives πs³/6,
/// a sphere of diameter s. IntegrateSecondMoment gives L(a² + ab + b²)/3, the square-ended frustum.
/// IntegrateCross integrates half-size h times 0.4h along L, times count.
/// </summary>
internal static class ShapeIntegrals
{
	public static float IntegrateFirstMoment(ref Vector32 start, ref Vector32 end, float startSize, float endSize)
	{
		return IntegrateFirstMoment((start - end).Length(), startSize, endSize);
	}

	public static float IntegrateFirstMoment(float length, float startSize, float endSize)
	{
		float factor = 0.25f * MathUtil.PI * (1f / 3f);
		float scaled = factor * length;
		return scaled * (startSize * startSize + startSize * endSize + endSize * endSize);
	}

	public static float IntegrateSquare(float size)
	{
		float factor = MathUtil.PI * (1f / 6f);
		float result = factor * size;
		result *= size;
		return result * size;
	}

	public static float IntegrateSecondMoment(ref Vector32 start, ref Vector32 end, float startSize, float endSize)
	{
		return IntegrateSecondMoment((start - end).Length(), startSize, endSize);
	}

	public static float IntegrateSecondMoment(float length, float startSize, float endSize)
	{
		float factor = 0.3333333f;
		float scaled = factor * length;
		return scaled * (startSize * startSize + startSize * endSize + endSize * endSize);
	}

	public static float IntegrateCross(ref Vector32 start, ref Vector32 end, float startSize, float endSize, int count)
	{
		return IntegrateCross((start - end).Length(), startSize, endSize, count);
	}

	public static float IntegrateCross(float length, float startSize, float endSize, int count)
	{
		float startHalf = 0.5f * startSize;
		float startInner = 0.4f * startHalf;
		float endHalf = 0.5f * endSize;
		float endInner = 0.4f * endHalf;
		return 1f / 6f * length * (2f * startHalf * startInner + startHalf * endInner + endHalf * startInner + 2f * endHalf * endInner) * count;
	}
}

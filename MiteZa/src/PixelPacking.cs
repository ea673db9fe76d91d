/// <summary>
/// Global anti-aliasing packing parameters derived by SetMode from the sample count. For example,
/// 16 gives 4 bits, 16 levels, mask 15, a doubled count and mask of 32 and 31, shift 4, and
/// multiplier 17, so level 15 maps to 255. With 4 samples the multiplier is 85, so 3 maps to 255.
/// </summary>
public static class PixelPacking
{
	public static int bitsPerSample;

	public static int levelCount;

	public static int levelMask;

	public static int doubleLevelCount;

	public static int doubleLevelMask;

	public static int shiftCount;

	public static int multiplier;

	public static int mode;

	public static void SetMode(AntiAliasingSamples samples)
	{
		mode = (int)samples;
		switch (mode)
		{
		case 4:
			bitsPerSample = 2;
			multiplier = 85;
			break;
		case 256:
			bitsPerSample = 8;
			multiplier = 1;
			break;
		default:
			bitsPerSample = 4;
			multiplier = 17;
			break;
		}
		levelCount = 1 << bitsPerSample;
		levelMask = levelCount - 1;
		doubleLevelCount = levelCount * 2;
		doubleLevelMask = doubleLevelCount - 1;
		shiftCount = 8 - bitsPerSample;
	}

	public static byte ScaleByte(byte value)
	{
		switch (mode)
		{
		case 0:
			value = (byte)(value * multiplier);
			// The sign-extending shift copies bit 7 into every bit, so mode 0 yields 0 or 255.
			// With multiplier 17, an input of 8 gives 136 and then 255, while 7 gives 119 and then
			// 0.
			value = (byte)((sbyte)value >> 7);
			break;
		case 4:
			bitsPerSample = 2;
			value = (byte)(value * multiplier);
			break;
		case 256:
			break;
		default:
			value = (byte)(value * multiplier);
			multiplier = 17;
			break;
		}
		return value;
	}
}

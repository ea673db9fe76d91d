/*
 * Order for nesting parts, largest first by XY area, volume or Z height, as the labels say.
 */
namespace MiteZa.fsettings
{
    internal enum NestingPartOrder
	{
		[LocalizedDescriptionAttribute("LargestXYAreaFirst", null, null)]
		XY_Area,
		[LocalizedDescriptionAttribute("LargestVolumeFirst", null, null)]
		Volume,
		[LocalizedDescriptionAttribute("LargestZHeightFirst", null, null)]
		Z_Height
	}
}

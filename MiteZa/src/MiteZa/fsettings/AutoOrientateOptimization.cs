/*
 * Chooses the goal auto-orientation optimises for; Surface, Speed and MaximumObjects carry the
 * keys MinimumCriticalSurface, MinimumBuildTime and MaximumAmountOfObjectsToPrint. None is 3, not
 * 0, so a zero default selects Surface.
 */
namespace MiteZa.fsettings;
internal enum AutoOrientateOptimization
{
	[LocalizedDescription("MinimumCriticalSurface", null, null)]
	Surface,
	[LocalizedDescription("MinimumBuildTime", null, null)]
	Speed,
	[LocalizedDescription("MaximumAmountOfObjectsToPrint", null, null)]
	MaximumObjects,
	[LocalizedDescription("None", null, null)]
	None,
	[LocalizedDescription("LargestFlatSurface", null, null)]
	LargestFlatSurface,
	[LocalizedDescription("MinimizeIslandCount", null, null)]
	MinimizeIslandCount,
	[LocalizedDescription("MinimizeUnsupportedVolume", null, null)]
	MinimizeUnsupportedVolume
}

/*
 * Slice memory cleanup level: None, Default or Aggressive. Default's label key ends in
 * NoneDefault, unlike its member name.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum SliceMemoryCleanUp
	{
		[LocalizedDescriptionAttribute("SliceMemoryCleanUpNone", null, null)]
		None,
		[LocalizedDescriptionAttribute("SliceMemoryCleanUpNoneDefault", null, null)]
		Default,
		[LocalizedDescriptionAttribute("SliceMemoryCleanUpAggressive", null, null)]
		Aggressive,
	}
}

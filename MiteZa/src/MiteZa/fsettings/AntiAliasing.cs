/*
 * Anti-aliasing level shown as Off, Low, Default and High; the integer values are 0 to 3, not the
 * numbers the member names spell.
 */
using System;

namespace MiteZa.fsettings;
[Serializable]
public enum AntiAliasing
{
	[LocalizedDescription("Off", null, null)]
	off,
	[LocalizedDescription("Low", null, null)]
	two,
	[LocalizedDescription("Default", null, null)]
	four,
	[LocalizedDescription("High", null, null)]
	eight
}

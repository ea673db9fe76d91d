/*
 * Plane normal choice: one of the three axes, or Custom for an XYZ normal, per its label.
 */
namespace MiteZa.fsettings
{
    internal enum PlaneDirection
	{
		[LocalizedDescriptionAttribute("XAxis", null, null)]
		X,
		[LocalizedDescriptionAttribute("YAxis", null, null)]
		Y,
		[LocalizedDescriptionAttribute("ZAxis", null, null)]
		Z,
		[LocalizedDescriptionAttribute("CustomNormalXYZ", null, null)]
		Custom
	}
}

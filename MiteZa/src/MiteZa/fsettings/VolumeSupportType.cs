/*
 * Holds a single member, HoneyComb, which is also the default value 0.
 */
namespace MiteZa.fsettings
{
    internal enum VolumeSupportType
	{
		HoneyComb,
	}
}

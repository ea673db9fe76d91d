/*
 * Two firmware version bands, each named by the boundary release it includes.
 */
namespace MiteZa.fprinterconnect.miicraft;
internal enum FMiiCraftFwVersion
{
	fw560_t2_OrLower,
	fw560_t8_OrHigher
}

/*
 * Machine job states numbered by declaration order, from Standby at 0 to Unknown at 7.
 */
namespace MiteZa.fprinterconnect.miicraft;
internal enum FMiiCraftState
{
	Standby,
	FileUploaded,
	Preparing,
	Printing,
	Pause,
	Inspection,
	Continue,
	Unknown
}

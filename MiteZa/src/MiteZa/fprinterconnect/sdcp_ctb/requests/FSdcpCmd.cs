/*
 * Request command codes with explicit, non-contiguous values grouped from 0, 128, 258 and 386.
 */
namespace MiteZa.fprinterconnect.sdcp_ctb.requests;
internal enum FSdcpCmd
{
	UpdateStatus = 0,
	StartPrint = 128,
	PausePrint = 129,
	StopPrint = 130,
	ResumePrint = 131,
	FileList = 258,
	DeleteFiles = 259,
	EnableDisableVideo = 386,
	EnableTimeLapse = 387
}

/*
 * Print error codes in declaration order; SDCP_PRINT_ERROR_NONE at 0 means no error.
 */
namespace MiteZa.fprinterconnect.sdcp_ctb;
internal enum FSdcpError
{
	SDCP_PRINT_ERROR_NONE,
	SDCP_PRINT_ERROR_CHECK,
	SDCP_PRINT_ERROR_FILEIO,
	SDCP_PRINT_ERROR_INVLAID_RESOLUTION,
	SDCP_PRINT_ERROR_UNKNOWN_FORMAT,
	SDCP_PRINT_ERROR_UNKNOWN_MODEL
}

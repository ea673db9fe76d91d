/*
 * Machine status codes numbered 0 to 4 in declaration order, with IDLE first.
 */
namespace MiteZa.fprinterconnect.sdcp_ctb;
internal enum FSdcpStatus
{
    SDCP_MACHINE_STATUS_IDLE, SDCP_MACHINE_STATUS_PRINTING, SDCP_MACHINE_STATUS_FILE_TRANSFERRING, SDCP_MACHINE_STATUS_EXPOSURE_TESTING, SDCP_MACHINE_STATUS_DEVICES_TESTING
}

/*
 * Holds one integer error code taken from a printer error response.
 */
namespace MiteZa.fprinterconnect.sdcp_ctb.responses
{
    internal class FSdcpErrorResponseDataInner
    {

        private int errorCode;
        public int ErrorCode { get => errorCode; set => errorCode = value; }
    }

}

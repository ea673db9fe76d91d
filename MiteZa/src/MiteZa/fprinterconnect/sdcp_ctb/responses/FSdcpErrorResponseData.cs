/*
 * Nests an FSdcpErrorResponseDataInner object and adds a mainboard identifier and an integer
 * timestamp. FSdcpErrorResponse.Data holds this type, so reaching the innermost values goes
 * through two Data properties, and each step can be null until assigned.
 */
namespace MiteZa.fprinterconnect.sdcp_ctb.responses
{
    internal class FSdcpErrorResponseData
    {
        private FSdcpErrorResponseDataInner data;

        string mainBoardId;

        int timeStamp;

        public FSdcpErrorResponseDataInner Data
        {
            get
            {
                return data;
            }

            set
            {
                data = value;
            }
        }

        public string MainBoardID
        {
            get
            {
                return mainBoardId;
            }

            set
            {
                mainBoardId = value;
            }
        }

        public int TimeStamp
        {
            get
            {
                return timeStamp;
            }

            set
            {
                timeStamp = value;
            }
        }
    }
}

/*
 * Carries a video reply: an integer acknowledgement value and a video URL string.
 */
namespace MiteZa.fprinterconnect.sdcp_ctb.responses
{
    internal class FSdcpVideoResponse
    {
        private int ack;



        public int Ack { get => ack; set => ack = value; }


        private string videoUrl;
        public string VideoUrl { get => videoUrl; set => videoUrl = value; }
    }
}

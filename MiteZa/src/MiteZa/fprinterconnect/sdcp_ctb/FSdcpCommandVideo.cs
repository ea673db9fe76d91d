/*
 * Pairs an integer acknowledgement code with a video URL string. Both are stored as assigned and
 * read 0 and null until set.
 */
namespace MiteZa.fprinterconnect.sdcp_ctb;

internal class FSdcpCommandVideo
{
    private int ack;

    private string videoUrl;

    public int Ack
    {
        get
        {
            return ack;
        }
        set
        {
            ack = value;
        }
    }

    public string VideoUrl
    {
        get
        {
            return videoUrl;
        }
        set
        {
            videoUrl = value;
        }
    }
}

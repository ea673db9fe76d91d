/*
 * Wraps a nested FSdcpStatusObj with a mainboard identifier string, an integer timestamp and a
 * topic string. The nested object is null until assigned, so a reader going from Status to
 * PrintInfo must check both levels for null.
 */
namespace MiteZa.fprinterconnect.sdcp_ctb;

internal class FSdcpResponseStatus
{
    private FSdcpStatusObj status;

    private string mainboardId;

    private int timeStamp;

    private string topic;

    public FSdcpStatusObj Status
    {
        get
        {
            return status;
        }
        set
        {
            status = value;
        }
    }

    public string MainboardID
    {
        get
        {
            return mainboardId;
        }
        set
        {
            mainboardId = value;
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

    public string Topic
    {
        get
        {
            return topic;
        }
        set
        {
            topic = value;
        }
    }
}

/*
 * Holds one command message as six settable values: a numeric command code, an untyped payload,
 * two string identifiers, an integer timestamp and an integer sender code. Each property reads and
 * writes its own private field with no checks, so values are kept exactly as assigned.
 */
namespace MiteZa.fprinterconnect.sdcp_ctb;

internal class FSdcpCommandData
{
    private int cmd;

    /// <summary>
    /// Typed as object, so any payload instance fits here, and a reader must cast it back to the
    /// type it expects.
    /// </summary>
    private object data;

    private string requestId;

    private string mainboardId;

    private int timeStamp;

    private int from;

    public int Cmd
    {
        get
        {
            return cmd;
        }
        set
        {
            cmd = value;
        }
    }

    public object Data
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

    public string RequestID
    {
        get
        {
            return requestId;
        }
        set
        {
            requestId = value;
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

    public int From
    {
        get
        {
            return from;
        }
        set
        {
            from = value;
        }
    }
}

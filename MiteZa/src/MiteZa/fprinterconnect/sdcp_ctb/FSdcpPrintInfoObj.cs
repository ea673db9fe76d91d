/*
 * Holds job progress as integer counters and codes plus two strings: a status code, current and
 * total layer counts, current and total tick counts, a file name, an error number and a task
 * identifier. Nothing here computes a ratio, so a caller derives it; for example, CurrentLayer 50
 * with TotalLayer 200 gives 25 percent. TotalLayer or TotalTicks left at the default 0 would make
 * an integer division throw.
 */
namespace MiteZa.fprinterconnect.sdcp_ctb;

internal class FSdcpPrintInfoObj
{
    private int status;

    /// <summary>
    /// CurrentLayer and TotalLayer are set independently, and nothing here keeps CurrentLayer at or
    /// below TotalLayer.
    /// </summary>
    private int currentLayer;

    private int totalLayer;

    private int currentTicks;

    private int totalTicks;

    private string filename;

    private int errorNumber;

    private string taskId;

    public int Status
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

    public int CurrentLayer
    {
        get
        {
            return currentLayer;
        }
        set
        {
            currentLayer = value;
        }
    }

    public int TotalLayer
    {
        get
        {
            return totalLayer;
        }
        set
        {
            totalLayer = value;
        }
    }

    public int CurrentTicks
    {
        get
        {
            return currentTicks;
        }
        set
        {
            currentTicks = value;
        }
    }

    public int TotalTicks
    {
        get
        {
            return totalTicks;
        }
        set
        {
            totalTicks = value;
        }
    }

    public string Filename
    {
        get
        {
            return filename;
        }
        set
        {
            filename = value;
        }
    }

    public int ErrorNumber
    {
        get
        {
            return errorNumber;
        }
        set
        {
            errorNumber = value;
        }
    }

    public string TaskId
    {
        get
        {
            return taskId;
        }
        set
        {
            taskId = value;
        }
    }
}

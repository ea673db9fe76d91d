/*
 * Holds a file name and a starting layer number as plain stored values. Until they are assigned,
 * StartLayer reads 0 and Filename reads null.
 */
namespace MiteZa.fprinterconnect.sdcp_ctb;

internal class FSdcpCommandInnerDataStartPrinting
{
    private string filename;

    private int startLayer;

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

    public int StartLayer
    {
        get
        {
            return startLayer;
        }
        set
        {
            startLayer = value;
        }
    }
}

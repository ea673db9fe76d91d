/*
 * Holds one integer Enable value that starts at 1 rather than the usual int default of 0.
 */
namespace MiteZa.fprinterconnect.sdcp_ctb;

internal class FSdcpCommandVideoEnable
{
    private int enable = 1;

    public int Enable
    {
        get
        {
            return enable;
        }
        set
        {
            enable = value;
        }
    }
}

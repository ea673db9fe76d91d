/*
 * Wraps a single integer acknowledgement value, which reads 0 until set.
 */
namespace MiteZa.fprinterconnect.sdcp_ctb;

internal class FSdcpCommandInnerData
{
    private int ack;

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
}

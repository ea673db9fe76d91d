/*
 * Pairs an integer acknowledgement code with a list of FSdcpFile entries, both stored as assigned.
 */
using System.Collections.Generic;

namespace MiteZa.fprinterconnect.sdcp_ctb;

internal class FSdcpCommandDataFileList
{
    private int ack;

    /// <summary>
    /// Null until a list is assigned, so readers must check before iterating.
    /// </summary>
    private List<FSdcpFile> fileList;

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

    public List<FSdcpFile> FileList
    {
        get
        {
            return fileList;
        }
        set
        {
            fileList = value;
        }
    }
}

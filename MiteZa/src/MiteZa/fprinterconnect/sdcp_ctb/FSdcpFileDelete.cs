/*
 * Holds a list of file name strings, null until a list is assigned.
 */
using System.Collections.Generic;

namespace MiteZa.fprinterconnect.sdcp_ctb;

internal class FSdcpFileDelete
{
    private List<string> fileList;

    public List<string> FileList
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

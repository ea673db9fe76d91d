/*
 * Describes one file entry with a name, two integer sizes and two integer type codes. The public
 * properties have lowercase names while the private fields carry a file prefix. Code that looks
 * members up by property name must therefore use name, usedSize, totalSize, storageType and type.
 */
namespace MiteZa.fprinterconnect.sdcp_ctb;

internal class FSdcpFile
{
    private string fileName;

    /// <summary>
    /// Sizes are int, so each can hold at most 2,147,483,647.
    /// </summary>
    private int fileUsedSize;

    private int fileTotalSize;

    private int fileStorageType;

    private int fileType;

    public string name
    {
        get
        {
            return fileName;
        }
        set
        {
            fileName = value;
        }
    }

    public int usedSize
    {
        get
        {
            return fileUsedSize;
        }
        set
        {
            fileUsedSize = value;
        }
    }

    public int totalSize
    {
        get
        {
            return fileTotalSize;
        }
        set
        {
            fileTotalSize = value;
        }
    }

    public int storageType
    {
        get
        {
            return fileStorageType;
        }
        set
        {
            fileStorageType = value;
        }
    }

    public int type
    {
        get
        {
            return fileType;
        }
        set
        {
            fileType = value;
        }
    }
}

/*
 * Abstract base that holds a file path, set by the constructor or SetFilePath, and leaves reading
 * from and writing to a stream to subclasses.
 */
using System.IO;

internal abstract class FileHandlerBase
{
    private string filePath;

    public abstract void ReadFrom(Stream stream);
    public abstract void WriteTo(Stream stream);

    public FileHandlerBase(string path)
    {
        SetFilePath(path);
    }

    public string GetFilePath()
    {
        return filePath;
    }

    public void SetFilePath(string path)
    {
        filePath = path;
    }
}

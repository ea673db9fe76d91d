/*
 * Holds a file's id, name and contents as Base64 text, which GetFileBytes decodes back to bytes.
 */
using System;

internal sealed class EmbeddedFile
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string FileDataBase64 { get; set; }
    public byte[] GetFileBytes()
    {
        return Convert.FromBase64String(FileDataBase64);
    }
}

/*
 * Writes the filtered objects and linked copies to a project file at the source path. The file is
 * wrapped in a progress-reporting stream, and that stream's checksum is appended at the end.
 * Afterwards the document's change count is reset and completion is signalled.
 */
using System;
using System.IO;
using MiteZa.io;

/// <summary>
/// Saves the current objects and supports to a project file, reporting progress while writing.
/// </summary>
[MenuItem("PRJFILE_EXT", CommandCategory.Save, "\r\n    The program's own project files are files which contain objects and supports created by the software. \r\n    You can use this to open previous print jobs to edit/process them again.\r\n    ", 0)]
internal sealed class ProjectFileSaver : FileOperationBase
{
    public ProjectFileSaver(ExportContext context, ProgressCallback progress, string filePath, bool selectedOnly) : base(context, progress, filePath, selectedOnly)
    {
    }

    protected override void ExecuteCore()
    {
        // A null or empty path fails before any progress starts.
        if (string.IsNullOrEmpty(GetSourcePath()))
        {
            throw new ArgumentNullException(StringPool.GetString(313568711));
        }
        BeginProgress();
        WriteProjectFile();
        PrintSession.ActiveDocument?.ResetChangeCount();
        StopTiming();
        resultCallback?.Invoke(false, null);
    }

    private void WriteProjectFile()
    {
        using (FileStream file = File.Open(GetSourcePath(), FileMode.Create))
        {
            RenvatixFileV2 project = new RenvatixFileV2();
            project.SetStlObjects(GetFilteredObjects(GetIgnoreErrors()));
            project.SetLinkedCopies(GetFilteredLinkedCopies(GetIgnoreErrors()));
            long totalSize = 0L;
            foreach (Part part in project.GetStlObjects())
            {
                totalSize += part.GetMemoryUsage();
            }
            // The summed memory usage of the objects is raised by 10% to estimate the written
            // size. For example, 1,000,000 bytes gives 1,100,000, a chunk of 11,000 and a
            // 4096-byte buffer, while 20,000 gives a buffer of 220 bytes.
            totalSize = (long)(1.1f * totalSize);
            using (ProgressReportingStream progress = new ProgressReportingStream(file, true))
            {
                int chunkSize = (int)Math.Ceiling(totalSize / 100d);
                progress.SetTotalLength(totalSize);
                int bufferSize = chunkSize > 4096 ? 4096 : chunkSize;
                using (BufferedStream buffered = new BufferedStream(progress, bufferSize))
                using (BinaryStateWriter writer = new BinaryStateWriter(buffered))
                {
                    project.WriteFull(writer);
                    writer.Flush();
                    buffered.Flush();
                    // All layers are flushed before the checksum is read, so it covers every byte
                    // of the project data; the CRC itself is written afterwards.
                    progress.Flush();
                    writer.Write(progress.Checksum.crc);
                }
            }
        }
    }
}

/*
 * Imports the program's project files. ExecuteCore rejects an empty path and checks the format. It
 * then either loads the project or sets errorMessage. Loading reads the file twice. The first pass
 * computes a CRC32 over every byte except the trailing 4-byte stored checksum. The second pass
 * parses the file through a progress-reporting buffered stream and hands both checksums to
 * project.Read. The loaded models are cleaned, their AttachedLine children are moved, and the
 * models and linked copies go into the importer's output lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiteZa.fobject;
using MiteZa.io;
using MiteZa.objects;

[MenuItem("PRJFILE_EXT", CommandCategory.Open, "\r\n    The program's own project files are files which contain objects and supports created by the software. \r\n    You can use this to open previous print jobs to edit/process them again.\r\n    ", 0)]
internal sealed class ProjectFileLoader : ImporterBase
{
    public ProjectFileLoader(CompletionCallback callback, ProgressCallback progress, string path)
        : base(callback, progress, path)
    {
        // Loaded parts are neither scaled nor auto-placed on import.
        this.allowScaleOnImport = false;
        this.autoPlaceSingle = false;
    }

    protected override void ExecuteCore()
    {
        if (string.IsNullOrEmpty(this.GetSourcePath()))
        {
            // An empty path throws, whereas an unrecognized file only sets an error message.
            throw new ArgumentNullException(StringPool.GetString(313568711));
        }
        if (RenvatixFileV2.IsValidFile(this.GetSourcePath()))
        {
            this.LoadProject();
            return;
        }
        // Nothing is imported here, and the caller sees the failure only through errorMessage.
        this.errorMessage = StringPool.GetString(313567385) + Environment.NewLine + Environment.NewLine + StringPool.GetString(313567870) + Environment.NewLine + Environment.NewLine + StringPool.GetString(313567768) + Environment.NewLine + Environment.NewLine + StringPool.GetString(313567890);
    }

    private void LoadProject()
    {
        RenvatixFileV2 project = new RenvatixFileV2();
        uint storedCrc;
        uint computedCrc;
        using (FileStream fileStream = new FileStream(this.GetSourcePath(), FileMode.Open))
        {
            using (BinaryReader reader = new BinaryReader(fileStream))
            {
                // The last 4 bytes hold the stored checksum, so only the bytes before them are
                // hashed.
                long dataLength = fileStream.Length - 4L;
                List<byte[]> chunks = new List<byte[]>();
                // 0x7FFFFFC7 is the largest byte array .NET allows, so longer data must be read in
                // several arrays.
                if (dataLength < 0x7FFFFFC7)
                {
                    byte[] data = reader.ReadBytes((int)(fileStream.Length - 4L));
                    storedCrc = reader.ReadUInt32();
                    Crc32Calculator calculator = new Crc32Calculator();
                    calculator.Update(data, 0, data.Length);
                    computedCrc = calculator.crc;
                }
                else
                {
                    // For example, 2 × 0x7FFFFFC7 + 10 data bytes give two full chunks and one
                    // 10-byte chunk. The reader then sits exactly at the checksum.
                    long fullChunks = dataLength / 0x7FFFFFC7;
                    long rest = dataLength % 0x7FFFFFC7;
                    for (int i = 0; i < fullChunks; i++)
                    {
                        chunks.Add(reader.ReadBytes(0x7FFFFFC7));
                    }
                    if (rest > 0L)
                    {
                        chunks.Add(reader.ReadBytes((int)rest));
                    }
                    storedCrc = reader.ReadUInt32();
                    Crc32Calculator calculator = new Crc32Calculator();
                    calculator.Update(chunks);
                    computedCrc = calculator.crc;
                }
            }
        }
        // The file is reopened from the start. Comparing the two checksums is left to
        // project.Read.
        try
        {
            using (Stream stream = File.Open(this.GetSourcePath(), FileMode.Open))
            {
                using (ProgressReportingStream progressStream = new ProgressReportingStream(stream, false))
                {
                    // The buffer is 1% of the file length, rounded up and capped at 4096. A
                    // 200,000-byte file gets 2000 bytes, and a 1 MB file gets 4096.
                    int num = (int)Math.Ceiling(stream.Length / 100.0);
                    int capacity = ((num > 4096) ? 4096 : num);
                    using (BufferedStream output = new BufferedStream(progressStream, capacity))
                    {
                        using (StreamDataReader binaryReader = new StreamDataReader(output))
                        {
                            project.Read(binaryReader, computedCrc, storedCrc);
                        }
                    }
                }
            }
        }
        catch (FirmwareException ex)
        {
            // A FirmwareException ends the import with its message and adds no parts. Other
            // exceptions propagate.
            this.errorMessage = ex.Message;
            return;
        }
        foreach (StlModel model in project.GetStlObjects())
        {
            // The cleanup report is logged only when it is non-empty.
            string report = model.RunCleanupWithReport();
            if (!string.IsNullOrEmpty(report))
            {
                DebugDraw.LogDebugOutput(report);
            }
            // ToList takes a snapshot, so removing lines from GetChildren2 does not alter the
            // sequence being enumerated.
            foreach (AttachedLine line in model.GetChildren2().Where(child => child is AttachedLine).Cast<AttachedLine>().ToList())
            {
                model.GetChildren2().Remove(line);
                // Each line is moved into the model's attached collection, which is created if
                // needed.
                model.GetOrCreateAttached(null).Add(line);
            }
        }
        // Models are added only after every one has been cleaned, in a separate loop.
        foreach (StlModel model in project.GetStlObjects())
        {
            this.importedParts.Add(model);
        }
        foreach (FLinkedCopy copy in project.GetLinkedCopies())
        {
            this.linkedCopies.Add(copy);
        }
    }
}

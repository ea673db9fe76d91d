/*
 * Abstract base for exporters that write one output file and can read one back. To export, Run
 * calls PrepareOutputFolder, which recreates the file at FilePath, opens fileStream and writes the
 * header. It then processes each layer index until the cancellation callback returns true, and
 * ends with Finish, which writes the footer and closes the stream. PrepareOutputFolder must run
 * before ProcessLayer and Finish, since both use the fileStream it opens. To import, ImportFiles
 * memory-maps the whole file and passes one view stream to WriteBody, then WriteLayer for each
 * slice, then WriteTrailer, and finally calls OnAfterImport.
 */
using System.IO;
using MiteZa.fsettings;
using System;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.ComponentModel;

// Base image exporter
internal abstract class FileExporter : SliceRendererBase
{
    string name;
    string fileExtenstion;
    /// <summary>
    /// Null until PrepareOutputFolder runs. Finish passes it to WriteFooter as it is, and its
    /// null-conditional calls skip closing when it was never opened.
    /// </summary>
    protected FileStream fileStream;

    /// <summary>
    /// Called once by PrepareOutputFolder on the freshly created file, before any layer is
    /// processed.
    /// </summary>
    protected abstract void WriteHeader(Stream buffer);

    /// <summary>
    /// Called once by ImportFiles on the memory-mapped view, before any per-slice call.
    /// </summary>
    protected abstract void WriteBody(Stream buffer);

    /// <summary>
    /// Called by ImportFiles for each index from 0 to SliceCount - 1 on the same view stream, which
    /// keeps whatever position the previous call left.
    /// </summary>
    protected abstract void WriteLayer(Stream buffer, int index);

    /// <summary>
    /// Only this constructor sets Zipped and ZipExtension; the one-argument constructor leaves them
    /// as the base class sets them.
    /// </summary>
    public FileExporter(Machine machine, PrintProfile printProfile, string fileName)
      : base(machine, printProfile, fileName)
    {
        // FileName keeps the extension: "out/part.cws" gives a FileName of "part.cws" and a
        // FileExtension of ".cws".
        FileName = Path.GetFileName(fileName);
        FileExtension = Path.GetExtension(fileName);
        Zipped = false;
        ZipExtension = null;
    }

    public FileExporter(string fileName)
      : base(fileName)
    {
        FileName = Path.GetFileName(fileName);
        FileExtension = Path.GetExtension(fileName);
    }

    [ReadOnly(true)]
    [LocalizedCategory("File")]
    [LocalizedDisplayName("FileName")]
    public string FileName
    {
        get { return name; }
        set { name = value; }
    }
    [ReadOnly(true)]
    [LocalizedDisplayName("FileExtension")]
    [LocalizedCategory("File")]
    public string FileExtension
    {
        get { return fileExtenstion; }
        set { fileExtenstion = value; }
    }

    public override string GetFormatName()
    {
        // The format name is the file name, extension included.
        return FileName;
    }

    /// <summary>
    /// Optional hook with an empty default, called by Finish before the stream is closed.
    /// </summary>
    protected virtual void WriteFooter(Stream buffer)
    {
    }

    /// <summary>
    /// Optional hook with an empty default, called by ImportFiles after the last layer and only if
    /// the import was not cancelled.
    /// </summary>
    protected virtual void WriteTrailer(Stream buffer)
    {
    }

    public override bool InitExport()
    {
        if (!FileSystemUtils.DeleteFileWithConfirmation(FilePath))
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public override void PrepareOutputFolder()
    {

        if (File.Exists(FilePath))
        {
            File.Delete(FilePath);
        }

        // FileMode.Create creates the file or truncates an existing one. The header goes in
        // straight away, so layer data written later follows it.
        fileStream = new FileStream(FilePath, FileMode.Create);

        WriteHeader(fileStream);
    }

    protected override void ProcessLayer(int index)
    {

        // Slices are matched by LayerNrZeroBased rather than by list position, so their order in
        // Slices does not matter. With duplicates the first match wins, and the cast throws if
        // that element is not a SliceDataBase.
        var img = (SliceDataBase)Slices.FirstOrDefault(x => x.LayerNrZeroBased == index);

        // A layer index with no matching slice is skipped without error.
        if (img == null)
        {
            return;
        }

        // The slice itself handles its data on the shared output stream and is given this exporter
        // as a second argument.
        img.ReadFrom(fileStream, this);

    }

    public override void Finish()
    {
        WriteFooter(fileStream);
        fileStream?.Close();
        fileStream?.Dispose();
    }

    public override void Run(Func<bool> CancellationPendingCheck)
    {
        PrepareOutputFolder();

        // Indexes run from 0 to Slices.Count - 1. Cancelling breaks out of the loop, but Finish
        // still runs, so a partial file still gets its footer and is closed.
        for (int i = 0; i < Slices.Count; i++)
        {
            if (CancellationPendingCheck.Invoke())
            {
                break;
            }

            ProcessLayer(i);
            // Progress is reported as i of Slices.Count, so the last report for 5 slices is 4 of
            // 5.
            Logger.Write(i, Slices.Count, ResourceStrings.GetString204() + " " + ResourceStrings.ResourceText006());
        }

        Finish();
    }

    public override void ImportFiles(Func<bool> CancellationPendingCheck)
    {
        // The file length sizes the view, so the whole file is mapped. Opening with FileMode.Open
        // throws if the file does not exist.
        var f = new FileInfo(FilePath);
        using (var mmf = System.IO.MemoryMappedFiles.MemoryMappedFile.CreateFromFile(FilePath, System.IO.FileMode.Open))
        using (MemoryMappedViewStream stream = mmf.CreateViewStream(0, f.Length))
        {

            Logger.Write(0, 0, ResourceStrings.ResourceString313703345());

            WriteBody(stream);

            // Cancelling returns at once and skips WriteTrailer and OnAfterImport, but the using
            // blocks still dispose the view and the mapping.
            for (int i = 0; i < SliceCount; i++)
            {
                if (CancellationPendingCheck.Invoke())
                {
                    return;
                }

                WriteLayer(stream, i);

                Logger.Write(i, SliceCount, ResourceStrings.ResourceString313703327());
            }

            WriteTrailer(stream);

            OnAfterImport();
        }
    }
}

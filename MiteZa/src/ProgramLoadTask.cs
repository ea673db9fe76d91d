/*
 * Loads a print job from a single file or a folder and reports each outcome through Style.Invoke.
 * ExecuteCore builds the job and passes IsBusy to the import as its check. It marks the task
 * stopped with an error message when the job cannot be created or its import throws, and its final
 * call hands the job to Style.
 */
using System;

internal sealed class ProgramLoadTask : StyledControl
{
    private string filePath;
    private string extension;
    private bool isFolder = false;
    PrintJob printJob;
    public ProgramLoadTask(CompletionCallback completion, ProgressCallback progress, string path, bool folder) : base(completion, progress)
    {
        this.filePath = path;
        this.isFolder = folder;

        // Only files get an extension. For a folder it stays null, so a failed folder load shows
        // nothing after the newline.
        if (!this.isFolder)
            this.extension = FileSystemUtils.GetNormalizedExtension(path);
    }
    protected override void ExecuteCore()
    {
        printJob = PrintJob.CreateFromFile(this.filePath, this.isFolder);

        if (printJob == null)
        {
            stopped = true;
            this.Style.Invoke(true, null, ResourceStrings.GetString096() + Environment.NewLine + extension);
            return;
        }

        try
        {
            printJob.ImportFiles(IsBusy);

            if (IsBusy())
                this.Style.Invoke(true, null, null);
        }
        catch(Exception e)
        {
            stopped = true;
            this.Style.Invoke(true, null, ResourceStrings.ResourceString225() + Environment.NewLine + e.Message);
        }

        this.Style.Invoke(false, printJob, null);
    }
}

/*
 * Runs a print job in the background and reports through resultCallback. It passes its own busy
 * check to the job and always ends with a closing callback.
 */
using System;

internal sealed class PollingTask : BackgroundJobBase
{
	private PrintJob job;

	public PollingTask(ExportContext context, ProgressCallback progress, PrintJob job)
		: base(context, progress)
	{
		this.job = job;
	}

	protected override void ExecuteCore()
	{
		try
		{
			// The job gets IsBusy as a delegate it can poll while it runs.
			this.job.Run(new Func<bool>(this.IsBusy));
			// A true result with no message is sent only if the task still reports busy after Run
			// returns.
			if (this.IsBusy())
			{
				this.resultCallback.Invoke(true, null);
			}
		}
		catch (Exception ex)
		{
			// On failure the task is marked stopped and the exception text is reported after a
			// resource string.
			this.stopped = true;
			this.resultCallback.Invoke(true, ResourceStrings.ResourceString228() + Environment.NewLine + ex.Message);
		}
		// Reached after both the normal path and the caught-exception path.
		this.resultCallback.Invoke(false, null);
	}
}

/*
 * Runs a job's ExecuteCore either on the caller's thread or on a new background thread. Failures
 * become a message through a per-type exception map or the suppress flag, or else they are
 * rethrown. SetActive resets the running and stopped flags and starts RunJob, which calls
 * Initialize, then ExecuteCore, then OnCompleted, unless an error path returns first. Open2 marks
 * the job stopped, and the predicate from CreateStoppedPredicate reads that flag live. Lines
 * gathered through WriteWarning, AddBodyLine and WriteError are only sent out when WriteLine is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

//
// Summary:
//     Interutility的基类
public abstract class BackgroundJobBase : IReportSession, IDisposable
{
    /// <summary>
    /// Set by Open2 and by a mapped exception, and cleared by SetActive; IsBusy and the stop
    /// predicate both report it.
    /// </summary>
    protected bool stopped;

    protected bool running;

    public bool synchronous;

    protected string errorMessage;

    protected List<string> headerLines = new List<string>();

    protected List<string> bodyLines = new List<string>();

    protected List<string> trailerLines = new List<string>();

    public ExportContext resultCallback;

    private ProgressCallback writer;

    private bool suppressErrors;

    /// <summary>
    /// Keyed by the exact runtime type of an exception, so a derived exception type does not match
    /// an entry for its base type.
    /// </summary>
    private Dictionary<Type, string> exceptionMessages = new Dictionary<Type, string>();

    public ProgressCallback GetWriter()
    {
        return writer;
    }

    public void SetWriter(ProgressCallback value)
    {
        writer = value;
    }

    protected abstract void ExecuteCore();

    //
    // Summary:
    //     构造
    public BackgroundJobBase(ExportContext resultCallback, ProgressCallback writer)
    {
        this.resultCallback = resultCallback;
        SetWriter(writer);
        PrintSession.GetActiveOverlay();
    }

    //
    // Summary:
    //     处理工具返回的异常
    public Dictionary<Type, string> GetExceptionMessages()
    {
        return exceptionMessages;
    }

    public void SetExceptionMessages(Dictionary<Type, string> value)
    {
        exceptionMessages = value;
    }

    public bool GetSuppressErrors()
    {
        return suppressErrors;
    }

    public void SetSuppressErrors(bool value)
    {
        suppressErrors = value;
    }

    public virtual void SetActive(bool synchronous = false)
    {
        this.synchronous = synchronous;
        running = true;
        stopped = false;
        if (this.synchronous)
        {
            RunJob();
            return;
        }

        // A background thread does not keep the process alive, so the job can be cut off when the
        // application exits.
        new Thread(RunJob)
        {
            IsBackground = true
        }.Start();
    }

    public virtual void Open2()
    {
        stopped = true;
        running = false;
        DebugDraw.LogDebugOutput(StringPool.GetString(313764995) + GetType().Name);
    }

    public virtual bool IsOpen()
    {
        return running;
    }

    public virtual bool IsBusy()
    {
        return stopped;
    }

    //
    // Summary:
    //     取消
    public Func<bool> CreateStoppedPredicate()
    {
        // The delegate reads stopped each time it is invoked, so it sees an Open2 call made after
        // the delegate was created.
        return new Func<bool>(IsStopped);
    }

    public virtual void Initialize()
    {
        AppBootstrap.ApplyCulture();
    }

    public virtual void OnCompleted()
    {
    }

    //
    // Summary:
    //     工具执行核心方法
    private void RunJob()
    {
        Exception exception = null;
        string empty = string.Empty;
        // Runs on the same thread as ExecuteCore, just before it.
        Initialize();
        try
        {
            ExecuteCore();
        }
        catch (Exception ex)
        {
            exception = ex;
            if (GetExceptionMessages().ContainsKey(exception.GetType()))
            {
                string text = GetExceptionMessages()[exception.GetType()];
                empty = text;
                // For mapped text T and exception message M, errorMessage becomes T, a blank line,
                // then M.
                errorMessage = empty + Environment.NewLine + Environment.NewLine + exception.Message;
                stopped = true;
                if (this is StyledControl)
                {
                    ((StyledControl)this).Style?.Invoke(true, null, errorMessage);
                }
                else
                {
                    resultCallback?.Invoke(false, errorMessage);
                }

                // A mapped failure returns here, so OnCompleted is skipped; the suppressed path
                // below falls through and still calls OnCompleted.
                return;
            }
            else if (GetSuppressErrors())
            {
                if (this is StyledControl)
                {
                    ((StyledControl)this).Style?.Invoke(true, null, ResourceStrings.ResourceString216());
                }
                else
                {
                    resultCallback?.Invoke(false, ResourceStrings.ResourceString216());
                }
            }
            else
            {
                // Rethrows with the original stack trace. On the synchronous path it reaches
                // SetActive's caller; otherwise it escapes the worker thread.
                ExceptionDispatchInfo.Capture(exception).Throw();
                throw;
            }
        }

        OnCompleted();
    }

    public void WriteWarning(string line)
    {
        headerLines.Add(line);
    }

    public void AddBodyLine(string line)
    {
        bodyLines.Add(line);
    }

    public void WriteError(string line)
    {
        trailerLines.Add(line);
    }

    //
    // Summary:
    //     发送状态信息
    public void WriteLine(string message)
    {
        string s = default;
        AppBootstrap.GetLogger().ShowMessage(message);
        // Output order is the message, then each trailer line on its own, then the header lines
        // joined as one warning, then the body lines joined as one info. Nothing here clears the
        // lists, so a second call repeats them.
        if (trailerLines.Count > 0)
        {
            foreach (string item in trailerLines)
            {
                s = item;
                AppBootstrap.GetLogger().ShowMessage(s);
            }
        }

        if (headerLines.Count > 0)
        {
            AppBootstrap.GetLogger().ShowWarning(TextUtils.JoinWithSeparator(headerLines, StringPool.GetString(313760863)));
        }

        if (bodyLines.Count > 0)
        {
            AppBootstrap.GetLogger().ShowInfo(TextUtils.JoinWithSeparator(bodyLines, StringPool.GetString(313760863)));
        }
    }

    public void Dispose()
    {
    }

    private bool IsStopped()
    {
        return stopped;
    }
}

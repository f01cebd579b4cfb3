/*
 * Runs one unit of work, supplied by a subclass through DoWork, either on the caller's thread
 * (Run) or on a new worker thread (RunAsync), and reports through events on whichever thread does
 * the work. Both entry points stop any live worker, reset the two stop events, store the request
 * in the shared State object and raise Started before Execute calls DoWork. DoWork is expected to
 * call TryProcess often: in synchronous mode it asks the CheckCancel handler, in asynchronous mode
 * it polls the stop request set by Stop. Execute turns the outcome of DoWork and OnCleanup into a
 * JobResult and hands it to Finish, which raises Finished unless Stop is in progress; Stop then
 * sends its own Cancelled report.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using ComponentOwl.BetterThumbnailBrowser;

#region Class BackgroundJob
internal abstract class BackgroundJob
{
    private const int PollIntervalMs = 100;
    /// <summary>
    /// Grace period used twice, once for polling and once for the final Join, so a worker that
    /// never calls TryProcess is aborted after roughly 5000 + 5000 = 10000 ms.
    /// </summary>
    private const int StopTimeoutMs = 5000;
    private bool isFinished;
    /// <summary>
    /// Stop throws JobException when this is false.
    /// </summary>
    private bool canStart = true;
    /// <summary>
    /// Set by WaitForStop to ask the worker to end; TryProcess polls it without blocking.
    /// </summary>
    private readonly ManualResetEvent stopRequested = new ManualResetEvent(false);
    /// <summary>
    /// Set by TryProcess once the worker has seen the stop request, which ends WaitForStop's
    /// polling early.
    /// </summary>
    private readonly ManualResetEvent stopped = new ManualResetEvent(false);
    private bool isSynchronous;
    private bool isBackground;
    /// <summary>
    /// True only while Stop waits, so the worker's own Finish call stores its result without
    /// raising Finished and the only report is the Cancelled one Stop sends.
    /// </summary>
    private bool isStopping;
    private Thread thread;
    private ThreadPriority priority = ThreadPriority.Normal;
    /// <summary>
    /// One instance is passed to every ProgressChanged and Finished handler; handlers get the same
    /// object the worker keeps changing, not a snapshot.
    /// </summary>
    private readonly ProgressEventArgs state = new ProgressEventArgs();
    public event WorkDelegate CheckCancel;
    public event JobEventHandler ProgressChanged;
    public event EventHandler Started;
    public event JobEventHandler Finished;
    /// <summary>
    /// Set only through MarkFinished and cleared at the start of each Execute.
    /// </summary>
    public bool IsFinished
    {
        get
        {
            return this.isFinished;
        }
    }
    public bool CanStart
    {
        get
        {
            return this.canStart;
        }
        set
        {
            this.canStart = value;
        }
    }
    public bool IsThreadAlive
    {
        get
        {
            // Run never creates a thread, so this reflects only the worker from the latest
            // RunAsync.
            return (this.thread != null) && this.thread.IsAlive;
        }
    }
    public bool IsSynchronous
    {
        get
        {
            return this.isSynchronous;
        }
    }
    /// <summary>
    /// Like Priority, copied onto the thread only when RunAsync creates it, so a change affects the
    /// next asynchronous run.
    /// </summary>
    public bool IsBackground
    {
        get
        {
            return this.isBackground;
        }
        set
        {
            this.isBackground = value;
        }
    }
    public ThreadPriority Priority
    {
        get
        {
            return this.priority;
        }
        set
        {
            this.priority = value;
        }
    }
    protected ProgressEventArgs State
    {
        get
        {
            return this.state;
        }
    }
    protected BackgroundJob() : this(new ProgressEventArgs())
    {
    }
    protected BackgroundJob(ProgressEventArgs state)
    {
        Guard.RequireNotNull(state, EmbeddedStrings.LookupString(20880));
        this.state = state;
    }
    /// <summary>
    /// Works on the calling thread and returns once Execute is done; a worker still alive from an
    /// earlier RunAsync is stopped first, which raises that run's Cancelled report.
    /// </summary>
    public JobResult Run(JobRequest request)
    {
        if (this.thread != null && this.thread.IsAlive)
        {
            this.Stop();
        }
        // Synchronous mode makes TryProcess consult CheckCancel instead of the stop events.
        this.isSynchronous = true;
        this.stopRequested.Reset();
        this.stopped.Reset();
        this.State.Source = request;
        // The result starts at status None; Execute turns an untouched None into Completed once DoWork returns.
        this.State.Result = new JobResult(JobStatus.None);
        if (this.Started != null)
            this.Started(this, EventArgs.Empty);
        this.Execute();
        return this.State.Result;
    }
    /// <summary>
    /// Returns as soon as the worker starts; the result arrives through Finished, raised on the
    /// worker thread.
    /// </summary>
    public void RunAsync(JobRequest request)
    {
        if (this.thread != null && this.thread.IsAlive)
        {
            this.Stop();
        }
        this.isSynchronous = false;
        this.stopRequested.Reset();
        this.stopped.Reset();
        this.State.Result = new JobResult(JobStatus.None);
        this.State.Source = request;
        if (this.Started != null)
            this.Started(this, EventArgs.Empty);
        this.thread = new Thread(this.Execute);
        this.thread.IsBackground = this.isBackground;
        this.thread.Priority = this.priority;
        this.thread.Start();
    }
    /// <summary>
    /// Blocks the caller until the worker ends or is aborted, then stores a Cancelled result and
    /// raises Finished with it.
    /// </summary>
    public void Stop()
    {
        if (!this.canStart) throw new JobException(EmbeddedStrings.LookupString(20870));
        // With no worker running there is nothing to stop, and a run that already ended has
        // reported its own result.
        if (!this.IsThreadAlive) return;
        this.isStopping = true;
        try
        {
            this.WaitForStop();
        }
        finally
        {
            this.isStopping = false;
            // The Cancelled report thus carries an empty message rather than the last progress
            // text.
            this.State.Message = string.Empty;
            this.Finish(new JobResult(JobStatus.Cancelled, string.Empty));
        }
    }
    /// <summary>
    /// Returns false only when the worker had to be aborted. Example: a worker that never calls
    /// TryProcess keeps the loop going until elapsed passes 5000 ms, then Join waits up to another
    /// 5000 ms before Abort.
    /// </summary>
    public bool WaitForStop()
    {
        var startTime = DateTime.Now;
        bool aborted = false;
        if (this.thread != null && this.thread.IsAlive)
        {
            this.stopRequested.Set();
            while (this.thread.IsAlive)
            {
                // Pumping messages lets delegates the worker posted with BeginInvoke run when the
                // caller is the thread that owns the window.
                Application.DoEvents();
                var elapsed = DateTime.Now.Subtract(startTime);
                // Either the worker acknowledged the stop or polling time ran out; either way it
                // gets one final Join before being aborted.
                if (WaitHandle.WaitAll(new WaitHandle[] { this.stopped }, PollIntervalMs, true) ||
                    (elapsed.TotalMilliseconds > StopTimeoutMs))
                {
                    if (this.thread.IsAlive && !this.thread.Join(StopTimeoutMs))
                    {
                        this.thread.Abort();
                        aborted = true;
                    }
                    break;
                }
            }
            // Reports the worker posted before it ended are delivered now, ahead of the stop's own
            // Finished report.
            Application.DoEvents();
        }
        return !aborted;
    }
    protected abstract void DoWork();
    /// <summary>
    /// Returns true when DoWork should return, after storing a Cancelled result so Execute keeps it
    /// instead of turning it into Completed.
    /// </summary>
    protected bool TryProcess()
    {
        if (this.isSynchronous)
        {
            if (this.CheckCancel != null && this.CheckCancel())
            {
                this.State.Result = new JobResult(JobStatus.Cancelled, string.Empty);
                return true;
            }
            return false;
        }
        // A zero timeout makes this a non-blocking check.
        if (this.stopRequested.WaitOne(0, true))
        {
            this.State.Result = new JobResult(JobStatus.Cancelled, string.Empty);
            this.stopped.Set();
            return true;
        }
        return false;
    }
    protected virtual void OnCleanup()
    {
    }
    /// <summary>
    /// Unlike the Report methods it changes nothing in State, for subclasses that set State fields
    /// themselves.
    /// </summary>
    protected void RaiseProgressChanged()
    {
        if (this.ProgressChanged != null)
        {
            this.ProgressChanged(this, this.State);
        }
    }
    protected void ReportProgress(long completed, long total)
    {
        this.State.Completed = completed;
        this.State.Total = total;
        if (this.ProgressChanged != null)
        {
            this.ProgressChanged(this, this.State);
        }
    }
    protected void ReportMessage(string message)
    {
        this.State.Message = message;
        if (this.ProgressChanged != null)
        {
            this.ProgressChanged(this, this.State);
        }
    }
    protected void ReportProgressAndMessage(long completed, long total, string message)
    {
        this.State.Completed = completed;
        this.State.Total = total;
        this.State.Message = message;
        if (this.ProgressChanged != null)
        {
            this.ProgressChanged(this, this.State);
        }
    }
    protected void MarkFinished()
    {
        this.isFinished = true;
    }
    /// <summary>
    /// The result is stored even when the event is suppressed, so Run can still return it.
    /// </summary>
    private void Finish(JobResult result)
    {
        this.State.Result = result;
        if (this.isStopping || (this.Finished == null)) return;
        this.Finished(this, this.State);
    }
    /// <summary>
    /// Shared body of Run and RunAsync. An exception from DoWork becomes a failed JobResult instead
    /// of leaving the thread, and an exception from OnCleanup replaces whatever result was reached.
    /// </summary>
    private void Execute()
    {
        this.isFinished = false;
        this.State.Reset();
        JobResult result;
        try
        {
            try
            {
                this.DoWork();
                if (this.State.Result.Status == JobStatus.None)
                {
                    this.State.Result = new JobResult(JobStatus.Completed);
                }
                result = this.State.Result;
            }
            catch (Exception ex)
            {
                result = new JobResult(ex);
            }
        }
        finally
        {
            try
            {
                // Runs after success, cancellation or failure alike.
                this.OnCleanup();
            }
            catch (Exception cleanupError)
            {
                result = new JobResult(cleanupError);
            }
        }
        // After Abort the runtime rethrows the abort once the catch blocks end, so this line is
        // skipped and Stop's Cancelled report is the only one.
        this.Finish(result);
    }
}
#endregion

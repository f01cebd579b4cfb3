using System;

/// <summary>
/// Outcome of a BackgroundJob run: a status, an optional message, and the exception for a
/// failed run. Immutable; the job replaces the whole result when the status changes.
/// </summary>
internal class JobResult
{
    private readonly JobStatus status;
    private readonly string message;
    private readonly Exception error;

    public JobResult(JobStatus status)
        : this(status, string.Empty)
    {
    }

    public JobResult(JobStatus status, string message)
    {
        this.status = status;
        this.message = message;
    }

    // An exception always means the run failed.
    public JobResult(Exception error)
        : this(JobStatus.Failed, error.Message)
    {
        this.error = error;
    }

    public JobStatus Status
    {
        get
        {
            return this.status;
        }
    }

    public string Message
    {
        get
        {
            return this.message;
        }
    }

    public Exception Error
    {
        get
        {
            return this.error;
        }
    }
}

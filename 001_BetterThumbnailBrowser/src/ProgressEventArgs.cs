/*
 * Reports job progress as a completed count over a total, with a message, source request and
 * result; Reset restores zero of one.
 */
using System;

internal class ProgressEventArgs : EventArgs
{
	private JobResult result;

	public ProgressEventArgs(string message, JobRequest source)
		: this()
	{
		this.Message = message;
		this.Source = source;
	}

	public ProgressEventArgs()
	{
		this.Reset();
	}

	public void Reset()
	{
		this.Completed = 0L;
		this.Total = 1L;
		this.Message = string.Empty;
		this.Result = new JobResult(JobStatus.None);
	}

	public long Completed { get; set; }

	public JobRequest Source { get; set; }

	public string Message { get; set; }

	public int PercentComplete
	{
		get
		{
			// Integer division truncates, so 3 of 8 gives 37, and a zero Total yields 0.
			return (int)((this.Total == 0L) ? 0L : (this.Completed * 100L / this.Total));
		}
	}

	public JobResult Result
	{
		get
		{
			return this.result;
		}
		set
		{
			// Null is rejected, so Result is never null.
			Guard.RequireNotNull(value, EmbeddedStrings.LookupString(31908));
			this.result = value;
		}
	}

	public long Total { get; set; }
}

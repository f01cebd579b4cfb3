using System;

/// <summary>
/// Thrown by BackgroundJob when an operation is not allowed in the job's current state.
/// </summary>
internal class JobException : Exception
{
    public JobException(string message)
        : base(message)
    {
    }
}

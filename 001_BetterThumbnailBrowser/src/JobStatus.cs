/// <summary>
/// Status of a background job.
/// </summary>
internal enum JobStatus
{
    // The job never ran, or runs and has not finished.
    None,
    Completed,
    Failed,
    Cancelled
}

/// <summary>
/// Input handed to a BackgroundJob; progress handlers read Tag to learn what was just done.
/// </summary>
internal abstract class JobRequest
{
    // Virtual so a request type can keep its own storage and still be read through JobRequest.
    public virtual object Tag { get; set; }
}

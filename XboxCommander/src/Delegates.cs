namespace XboxCommander
{
    // Delegates used by the worker threads to report to their forms

    public delegate void Finished();

    public delegate void StartCalculating();

    public delegate void FinishedCalculating();
}

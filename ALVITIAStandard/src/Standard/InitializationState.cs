namespace ALVITIA.Standard
{
    /// <summary>
    /// How far a one-time initialization got: not started (the default), running, done, or failed.
    /// </summary>
    public enum InitializationState
    {
        NotInitialized,
        Initializing,
        Initialized,
        Failed,
        Failure = Failed,
    }
}

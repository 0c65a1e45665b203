namespace ALVITIA.Network.Http
{
    /// <summary>
    /// The state an entry of the sync diagnostics shows with its icon.
    /// </summary>
    public enum IconState
    {
        None,
        Ok,
        Warning,
        Error,
    }
}

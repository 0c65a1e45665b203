namespace ALVITIA.Models
{
    /// <summary>
    /// Events held back while a rollout's shops are changed: the change hands them out, and the
    /// caller raises them once, after all its changes are made.
    /// </summary>
    public delegate void RolloutSpecialEventDelegate();
}

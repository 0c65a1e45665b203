namespace ALVITIA.Retail.Tourplanner.Algorithm.Rules
{
    /// <summary>
    /// How an iteration's result compares with the best so far; FINAL marks the last report of a run.
    /// </summary>
    public enum EvaluationType
    {
        BETTER,
        WORSE,
        FINAL,
        // The names the planner's views use.
        Better = BETTER,
        Worse = WORSE,
        Final = FINAL,
    }
}

namespace ALVITIA.Retail.Tourplanner.Algorithm.Rules
{
    /// <summary>
    /// Worker threads of a planner run as the views tell them apart: the first worker is the main
    /// one, whose results are written into the models.
    /// </summary>
    public static class EvaluationEventThread
    {
        public static readonly ThreadIndex Main = (ThreadIndex)0;
    }
}

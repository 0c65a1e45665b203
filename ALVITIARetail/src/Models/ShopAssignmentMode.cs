namespace ALVITIA.Models
{
    /// <summary>
    /// How a shop is assigned to a tour: fixed by the planner (hardcoded, the algorithm keeps it)
    /// or found by the optimisation (the algorithm may move it).
    /// </summary>
    public enum ShopAssignmentMode
    {
        None,
        HARDCODED,
        Locked = HARDCODED,
        OPTIMIZED,
        Preferred = OPTIMIZED,
    }
}

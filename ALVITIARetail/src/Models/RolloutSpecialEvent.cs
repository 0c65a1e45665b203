namespace ALVITIA.Models
{
    /// <summary>
    /// The events a rollout sends to all its objects (Rollout.SendSpecialEvent): commands to
    /// rebuild data, grids or caches, and notices of changes.
    /// </summary>
    public enum RolloutSpecialEvent
    {
        COMMAND_INVALIDATE_MAP,
        COMMAND_CLEAR_CACHE_TOUR,
        COMMAND_DATA_ASSIGNMENT_REBUILD,
        COMMAND_DATA_TEAM_REBUILD,
        COMMAND_GRID_SHOP_REBUILD,
        COMMAND_GRID_STARTINGPOINT_REBUILD,
        COMMAND_GRID_TOUR_REBUILD,
        HARDCODED_SHOPS_CHANGED,
        MAP_SELECTION_CHANGED,
        OUTPUT_UPDATED,
    }
}

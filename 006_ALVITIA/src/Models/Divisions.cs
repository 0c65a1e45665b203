namespace ALVITIA
{
    /// <summary>
    /// Divisions the app itself knows by key; their names are the division keys (division_key).
    /// </summary>
    public enum Divisions
    {
        /// <summary>
        /// The division of competitor entries that belong to no other division.
        /// </summary>
        CM,
    }
}

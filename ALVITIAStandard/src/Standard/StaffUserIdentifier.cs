namespace ALVITIA.Standard
{
    /// <summary>
    /// The id of a staff user row.
    /// </summary>
    public enum StaffUserIdentifier : long
    {
        Null = 0,
    }
}

namespace ALVITIA.Standard
{
    /// <summary>
    /// The id of a user row.
    /// </summary>
    public enum UserIdentifier : long
    {
        Null = 0,
    }
}

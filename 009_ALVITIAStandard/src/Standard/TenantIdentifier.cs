namespace ALVITIA.Standard
{
    /// <summary>
    /// The id of a tenant on a server.
    /// </summary>
    public enum TenantIdentifier : long
    {
        None = 0,
        Server99 = 99,
    }
}

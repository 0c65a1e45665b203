namespace ALVITIA.Standard
{
    /// <summary>
    /// The id of a tenant on a server.
    /// </summary>
    public enum TenantIdentifier : long
    {
        None = 0,
        /// <summary>
        /// The tenants the daldetec edition's servers serve.
        /// </summary>
        Wb = 1,
        Pritator = 2,
        Server99 = 99,
    }
}

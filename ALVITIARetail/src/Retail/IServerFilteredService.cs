namespace ALVITIA.Framework
{
    /// <summary>
    /// Marks a table service whose rows are kept per server, so that lookups and option lists
    /// take the server of the row or page into account.
    /// </summary>
    public interface IServerFilteredService
    {
    }
}

namespace SQLite.Net.Interop
{
    /// <summary>
    /// A prepared statement of a zero-copy command.
    /// </summary>
    public interface IDbStatement : IDisposable
    {
    }
}

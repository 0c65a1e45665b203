using SQLite.Net.Interop;

namespace SQLite.Net
{
    /// <summary>
    /// A failure of the local database, with SQLite's result code.
    /// </summary>
    public class DatabaseBaseException : Exception
    {
        public DatabaseBaseException(Result result, string message, Exception inner = null) : base(message, inner)
        {
            Result = result;
        }

        public Result Result { get; }
    }

    /// <summary>
    /// The database was locked by another connection for longer than the busy timeout.
    /// </summary>
    public class DatabaseBusyException : DatabaseBaseException
    {
        public DatabaseBusyException(Result result, string message, Exception inner = null) : base(result, message, inner)
        {
        }
    }
}

using SQLite.Net;
using SQLite.Net.Interop;

namespace ALVITIA.SQLite
{
    /// <summary>
    /// A database failure of no more specific kind.
    /// </summary>
    public class DatabaseUnknownException : DatabaseBaseException
    {
        public DatabaseUnknownException(Result result, string message, Exception inner = null) : base(result, message, inner)
        {
        }
    }

    /// <summary>
    /// A table or column the statement needs is missing: the schema is not up to date.
    /// </summary>
    public class DatabaseSchemaException : DatabaseBaseException
    {
        public DatabaseSchemaException(Result result, string message, Exception inner = null) : base(result, message, inner)
        {
        }
    }

    /// <summary>
    /// The database file is damaged or is no database: it has to be deleted and made anew.
    /// </summary>
    public class DatabaseCorruptedException : DatabaseBaseException
    {
        public DatabaseCorruptedException(Result result, string message, Exception inner = null) : base(result, message, inner)
        {
        }
    }

    /// <summary>
    /// The connection was closed under the caller: a new one has to be opened.
    /// </summary>
    public class DatabaseNeedsReconnectException : DatabaseBaseException
    {
        public DatabaseNeedsReconnectException(Result result, string message, Exception inner = null) : base(result, message, inner)
        {
        }
    }

    /// <summary>
    /// The database mutex could not be taken.
    /// </summary>
    public class MutexException : Exception
    {
        public MutexException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }
}

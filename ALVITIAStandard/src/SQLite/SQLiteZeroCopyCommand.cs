using SQLite.Net.Interop;
using ALVITIA.DatabaseSchema;
using SQLitePCL;

namespace ALVITIA.SQLite
{
    /// <summary>
    /// Runs statements straight from UTF-8 bytes, binding values from spans without making
    /// strings of them (the sync download's stream of statements). Each Bind call binds the next
    /// parameter of the prepared statement; <see cref="ExecuteNonQuery"/> runs and finalises it.
    /// </summary>
    public sealed class SQLiteZeroCopyCommand
    {
        private readonly SQLiteConnection _connection;

        internal SQLiteZeroCopyCommand(SQLiteConnection connection)
        {
            _connection = connection;
        }

        private sealed class Statement : IDbStatement
        {
            public sqlite3_stmt Handle;
            public int NextIndex = 1;

            public void Dispose()
            {
                Handle?.Dispose();
                Handle = null;
            }
        }

        private sqlite3 _db => _connection.InnerConnection.Handle;

        public IDbStatement Prepare(ReadOnlySpan<byte> sql)
        {
            _check(raw.sqlite3_prepare_v2(_db, sql, out var handle));
            return new Statement { Handle = handle };
        }

        public void BindText(IDbStatement stmt, ref ReadOnlySpan<byte> text)
        {
            var s = (Statement)stmt;
            _check(raw.sqlite3_bind_text(s.Handle, s.NextIndex++, text));
        }

        public void BindUnsignedLong(IDbStatement stmt, ulong value)
        {
            var s = (Statement)stmt;
            _check(raw.sqlite3_bind_int64(s.Handle, s.NextIndex++, unchecked((long)value)));
        }

        public void BindBlob(IDbStatement stmt, ref ReadOnlySpan<byte> blob)
        {
            var s = (Statement)stmt;
            _check(raw.sqlite3_bind_blob(s.Handle, s.NextIndex++, blob));
        }

        public void BindBlob(IDbStatement stmt, ref Span<byte> blob)
        {
            ReadOnlySpan<byte> read_only = blob;
            BindBlob(stmt, ref read_only);
        }

        public void BindNull(IDbStatement stmt)
        {
            var s = (Statement)stmt;
            _check(raw.sqlite3_bind_null(s.Handle, s.NextIndex++));
        }

        /// <summary>
        /// Runs the statement to its end and finalises it; returns the number of changed rows.
        /// </summary>
        public int ExecuteNonQuery(IDbStatement stmt)
        {
            var s = (Statement)stmt;
            try
            {
                int rc;
                while ((rc = raw.sqlite3_step(s.Handle)) == raw.SQLITE_ROW)
                {
                }
                if (rc != raw.SQLITE_DONE)
                {
                    _check(rc);
                }
                TableChanges.Changed();
                return raw.sqlite3_changes(_db);
            }
            finally
            {
                s.Dispose();
            }
        }

        private void _check(int rc)
        {
            if (rc != raw.SQLITE_OK)
            {
                throw SQLiteConnection.Translate(new Microsoft.Data.Sqlite.SqliteException(raw.sqlite3_errmsg(_db).utf8_to_string(), rc));
            }
        }
    }
}

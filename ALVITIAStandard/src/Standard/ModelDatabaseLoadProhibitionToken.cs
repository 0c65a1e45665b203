using System;
using System.Collections.Generic;

namespace ALVITIA.Standard
{
    /// <summary>
    /// While a token for a row's unique key is alive (an edit page holds it), the row must not be
    /// reloaded from the database, so unsaved edits are not overwritten; disposing releases it.
    /// Several tokens for one key count up.
    /// </summary>
    public sealed class ModelDatabaseLoadProhibitionToken : IDisposable
    {
        private static readonly Dictionary<RowUniqueIdentifier, int> _counts = new Dictionary<RowUniqueIdentifier, int>();

        private readonly RowUniqueIdentifier _unique_key;
        private bool _disposed;

        public ModelDatabaseLoadProhibitionToken(RowUniqueIdentifier unique_key)
        {
            _unique_key = unique_key;
            lock (_counts)
            {
                _counts[unique_key] = _counts.GetValueOrDefault(unique_key) + 1;
            }
        }

        public static bool IsProhibited(RowUniqueIdentifier unique_key)
        {
            lock (_counts)
            {
                return _counts.ContainsKey(unique_key);
            }
        }

        public void Dispose()
        {
            lock (_counts)
            {
                if (_disposed)
                {
                    return;
                }
                _disposed = true;
                if (--_counts[_unique_key] == 0)
                {
                    _counts.Remove(_unique_key);
                }
            }
        }
    }
}

using System.Security.Cryptography;
using System.Text;

namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// The key under which a model keeps a property value: the first eight bytes (little endian)
    /// of the SHA-256 of the property name in UTF-8. The generated model properties carry these
    /// keys as constants (account_user_addr_city is -3681807680089254916).
    /// </summary>
    public static class PropertyNameHashing
    {
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, long> _cache = new System.Collections.Concurrent.ConcurrentDictionary<string, long>();

        public static long Compute(string name)
        {
            return _cache.GetOrAdd(name ?? string.Empty, n => BitConverter.ToInt64(SHA256.HashData(Encoding.UTF8.GetBytes(n)), 0));
        }
    }
}

using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

namespace ALVITIA.Standard
{
    public static class PropertyNameHashes
    {
        private static readonly ConcurrentDictionary<string, PropertyNameHash> _cache = new ConcurrentDictionary<string, PropertyNameHash>();

        /// <summary>
        /// The hash of a property name, as the models' <c>(PropertyNameHash)</c> constants hold it.
        /// </summary>
        public static PropertyNameHash Of(string property_name)
        {
            return _cache.GetOrAdd(property_name, name =>
                (PropertyNameHash)System.Buffers.Binary.BinaryPrimitives.ReadInt64LittleEndian(SHA256.HashData(Encoding.UTF8.GetBytes(name))));
        }

        public static PropertyNameHash GetPropertyNameHash(this string property_name) => Of(property_name);

        public static PropertyNameHash GetHash(string property_name) => Of(property_name);
    }
}

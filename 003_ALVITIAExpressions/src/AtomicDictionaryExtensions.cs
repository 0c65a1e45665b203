namespace ALVITIA.Expressions
{
    public static class AtomicDictionaryExtensions
    {
        /// <summary>
        /// The value of the key, made by the factory and stored when the key is not there yet.
        /// </summary>
        public static TValue GetOrAddValue<TKey, TValue>(this AtomicDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> factory)
        {
            if (dictionary.TryGetValue(key, out var value))
            {
                return value;
            }
            value = factory(key);
            dictionary[key] = value;
            return value;
        }
    }
}

using System.Collections.Immutable;

namespace ALVITIA.Standard
{
    public static class SequenceExtensions
    {
        /// <summary>
        /// The empty array for a default (uninitialized) one.
        /// </summary>
        public static ImmutableArray<T> EmptyIfDefault<T>(this ImmutableArray<T> array) => array.IsDefault ? ImmutableArray<T>.Empty : array;

        /// <summary>
        /// The value of the key, or the default when the dictionary or the key is missing.
        /// </summary>
        /// <remarks>Preferred for a dictionary that is also read-only (Dictionary, ConcurrentDictionary).</remarks>
        [System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue default_value = default)
        {
            return dictionary != null && key != null && dictionary.TryGetValue(key, out var value) ? value : default_value;
        }

        public static TValue Get<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key, TValue default_value = default)
        {
            return dictionary != null && key != null && dictionary.TryGetValue(key, out var value) ? value : default_value;
        }

        /// <summary>
        /// A part of a split text as a settings value (it reads as text, number or id); a missing
        /// part gives the empty value (null text, 0).
        /// </summary>
        public static SettingsValue Get(this string[] parts, int index)
        {
            return parts != null && index >= 0 && index < parts.Length ? new SettingsValue(parts[index]) : default;
        }

        /// <summary>
        /// Whether no item matches.
        /// </summary>
        public static bool None<T>(this IEnumerable<T> items, Func<T, bool> predicate) => !items.Any(predicate);

        /// <summary>
        /// Whether there is no item.
        /// </summary>
        public static bool None<T>(this IEnumerable<T> items) => !items.Any();

        /// <summary>
        /// The items followed by more items.
        /// </summary>
        public static ImmutableArray<T> Extend<T>(this IEnumerable<T> items, params T[] more)
        {
            return (items ?? Enumerable.Empty<T>()).Concat(more ?? Array.Empty<T>()).ToImmutableArray();
        }

        /// <summary>
        /// The array (empty where it is default) followed by more items.
        /// </summary>
        public static ImmutableArray<T> Extend<T>(this ImmutableArray<T> array, params T[] more)
        {
            return array.EmptyIfDefault().AddRange(more ?? Array.Empty<T>());
        }

        /// <summary>
        /// A dictionary of the items where a later item with a key already seen replaces the
        /// earlier one (no exception for duplicates).
        /// </summary>
        public static Dictionary<TKey, TValue> ToDictionarySafe<TItem, TKey, TValue>(this IEnumerable<TItem> items, Func<TItem, TKey> key, Func<TItem, TValue> value)
        {
            var result = new Dictionary<TKey, TValue>();
            foreach (var item in items ?? Enumerable.Empty<TItem>())
                result[key(item)] = value(item);
            return result;
        }
    }
}

using System.Collections;
using System.Collections.Immutable;
using System.Threading;

namespace ALVITIA.Standard
{
    /// <summary>
    /// A list any thread may change: each change swaps in a new immutable array atomically, so
    /// readers and enumerations see a consistent snapshot (<see cref="ImmutableArray"/>).
    /// </summary>
    public sealed class AtomicArray<T> : IReadOnlyList<T>
    {
        private ImmutableArray<T> _items = ImmutableArray<T>.Empty;

        public AtomicArray()
        {
        }

        public AtomicArray(IEnumerable<T> items)
        {
            _items = items.ToImmutableArray();
        }

        /// <summary>
        /// The current snapshot.
        /// </summary>
        public ImmutableArray<T> ImmutableArray => _items;

        public int Length => _items.Length;
        public int Count => _items.Length;

        public T this[int index] => _items[index];

        public void Add(T item) => _update(items => items.Add(item));
        public void AddRange(IEnumerable<T> items) => _update(current => current.AddRange(items));
        public void Insert(int index, T item) => _update(items => items.Insert(index, item));
        public void Clear() => _update(_ => ImmutableArray<T>.Empty);

        /// <summary>
        /// Puts the items in place of the current ones.
        /// </summary>
        public void ReplaceWith(IEnumerable<T> items)
        {
            var replacement = items.ToImmutableArray();
            _update(_ => replacement);
        }

        /// <summary>
        /// Removes the first equal item; false when there was none.
        /// </summary>
        public bool Remove(T item)
        {
            var removed = false;
            _update(items =>
            {
                var index = items.IndexOf(item);
                removed = index >= 0;
                return removed ? items.RemoveAt(index) : items;
            });
            return removed;
        }

        /// <summary>
        /// Removes the items that match; gives how many.
        /// </summary>
        public int RemoveAll(Predicate<T> match)
        {
            var count = 0;
            _update(items =>
            {
                var kept = items.RemoveAll(match);
                count = items.Length - kept.Length;
                return kept;
            });
            return count;
        }

        public bool Contains(T item) => _items.Contains(item);

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)_items).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void _update(Func<ImmutableArray<T>, ImmutableArray<T>> change)
        {
            ImmutableInterlocked.Update(ref _items, change);
        }
    }
}

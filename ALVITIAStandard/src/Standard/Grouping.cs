using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ALVITIA.Standard
{
    /// <summary>
    /// The items of a list group under their group key (e.g. the header row of a grouped list).
    /// </summary>
    public class Grouping<TKey, TItem> : ObservableCollection<TItem>
    {
        public Grouping(TKey key, IEnumerable<TItem> items) : base(items)
        {
            Key = key;
        }

        public Grouping(TKey key, params TItem[] items) : this(key, (IEnumerable<TItem>)items)
        {
        }

        public TKey Key { get; }
    }
}

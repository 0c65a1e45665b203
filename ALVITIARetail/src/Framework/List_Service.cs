using System;
using System.Collections;
using System.Collections.Generic;
using ALVITIA.Models;
using System.Linq;
using ALVITIA.SQLite;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    // This value must not be set directly - use ListService.ListShopStatus etc
    public sealed class LazyCommonList : IReadOnlyDictionary<OptionKey, string>
    {
        // This value must not be set directly - use ListService.ListShopStatus etc
        private readonly Lazy<CommonList> _internal;

        /// <summary>
        /// Only the factory is kept here; no rows are read and no refresh subscription is made
        /// until a member is first used.
        /// </summary>
        public LazyCommonList(Wrapper wrapper, string list_name, CommonListOrder order, bool with_empty = false)
        {
            _internal = new Lazy<CommonList>(
                () =>
                    new CommonList(wrapper, list_name, order, with_empty)
            );
        }

        /// <summary>
        /// Any member touches _internal.Value, which builds the CommonList once, thread-safely, by
        /// the default Lazy mode.
        /// </summary>
        public string this[OptionKey key] => _internal.Value[key];

        /// <summary>
        /// The casts pick the IReadOnlyDictionary members, which yield IEnumerable instead of the
        /// dictionary's own collection types.
        /// </summary>
        public IEnumerable<OptionKey> Keys => ((IReadOnlyDictionary<OptionKey, string>)_internal.Value).Keys;

        public IEnumerable<string> Values => ((IReadOnlyDictionary<OptionKey, string>)_internal.Value).Values;

        public int Count => _internal.Value.Count;

        public bool ContainsKey(OptionKey key)
        {
            return _internal.Value.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<OptionKey, string>> GetEnumerator()
        {
            return _internal.Value.GetEnumerator();
        }

        public bool TryGetValue(OptionKey key, out string value)
        {
            return _internal.Value.TryGetValue(key, out value);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _internal.Value.GetEnumerator();
        }
    }

    /// <summary>
    /// Holds the rows of one list_name with in_app == 1, keyed by list_key.
    /// </summary>
    public sealed class CommonList : Dictionary<OptionKey, string>
    {
        // This value must not be set after start of App
        private readonly Wrapper _wrapper;

        // This value must not be set after start of App
        public string ListName { get; private set; }

        // This value must not be set after start of App
        public CommonListOrder Order { get; private set; }
        
        // This value must not be set after start of App
        public bool WithEmpty { get; private set; }

        // Lists must not be referenced by themselves
        public CommonList(Wrapper wrapper, string list_name, CommonListOrder order, bool with_empty)
        {
            _wrapper = wrapper;
            ListName = list_name;
            Order = order;
            WithEmpty = with_empty;

            // Subscribes before the check below, so a refresh raised in between is not missed; at
            // worst the list loads twice.
            ListService.OnRefreshLists += (s, e) => { RefreshList(); };

            // If list service are already refreshed
            // Maybe this thread starts after RefreshList() done.
            // PPT-1629: プラットフォームが落ちる
            if (ListService.IsRefreshedOnce) RefreshList();
        }

        /// <summary>
        /// Entries are cleared and reloaded on each refresh, so a row removed from the database
        /// leaves the list at the next refresh.
        /// </summary>
        public void RefreshList()
        {
            IEnumerable<ListModel> lists = _wrapper.Get<ListService>().GetBy(c => c.list_name == ListName).Where(c => c.in_app == 1);

            switch (Order)
            {
                case CommonListOrder.ID:
                    // ToList makes the sort happen once here, not on each enumeration below.
                    lists = lists.OrderBy(lr => lr.id).ToList();
                    break;
                case CommonListOrder.KEY:
                    lists = lists.OrderBy(lr => lr.list_key).ToList();
                    break;
                case CommonListOrder.VALUE:
                // Any other Order value falls back to VALUE ordering.
                default:
                    lists = lists.OrderBy(lr => lr.list_value).ToList();
                    break;
            }

            // The empty entry is written first so that, in a dictionary with nothing removed, it
            // comes ahead of the sorted rows when enumerated.
            Clear();
            if (WithEmpty)
            {
                this[OptionKey.Empty] = Option.EmptyTitle;
            }

            foreach (var list in lists)
            {
                // A later row with a duplicate list_key replaces the earlier value at that key's
                // first position.
                this[(OptionKey) list.list_key] = list.list_value;
            }
        }
    }
}

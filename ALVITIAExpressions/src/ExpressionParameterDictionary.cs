/*
 * Maps integer parameter indices to values. Indices 0 to 9 are kept in dedicated value fields with
 * separate presence flags, so a stored null still counts as present. Any other index, negative
 * ones included, goes into a list that is created on first use. SetItem overwrites an existing
 * index and recomputes cached minimum and maximum list keys, which MinKey and MaxKey read instead
 * of scanning. Entries and Keys yield the fixed slots in ascending order and then the list entries
 * sorted by index.
 */
using System.Collections.Generic;
using System.Linq;

namespace ALVITIA.Expressions
{
    public sealed class ExpressionParameterDictionary
    {
        /// <summary>
        /// A flag turns true when its index is first set, and no member sets it back to false.
        /// TryGetValue, Count, MinKey, MaxKey and the enumerators all read presence from these
        /// flags, not from the values.
        /// </summary>
        private bool _has_item_0;
        private bool _has_item_1;
        private bool _has_item_2;
        private bool _has_item_3;
        private bool _has_item_4;
        private bool _has_item_5;
        private bool _has_item_6;
        private bool _has_item_7;
        private bool _has_item_8;
        private bool _has_item_9;

        /// <summary>
        /// Each slot's value means something only while its flag is true. An unset slot holds null.
        /// </summary>
        private object _item_0;
        private object _item_1;
        private object _item_2;
        private object _item_3;
        private object _item_4;
        private object _item_5;
        private object _item_6;
        private object _item_7;
        private object _item_8;
        private object _item_9;

        /// <summary>
        /// The smallest and largest index currently in _additional_items, recomputed on every
        /// insert into the list. They are read only while the list exists.
        /// </summary>
        private int _additional_items_min_key;
        private int _additional_items_max_key;
        /// <summary>
        /// Unsorted pairs for indices outside 0 to 9. SetItem keeps at most one pair per index.
        /// </summary>
        private List<(int param_index, object value)> _additional_items;

        public object this[int param_index]
        {
            get
            {
                // Both a missing index and a stored null come back as null here; use TryGetValue
                // to tell them apart.
                if (!TryGetValue(param_index, out var ret))
                {
                    return null;
                }

                return ret;
            }

            set
            {
                SetItem(param_index, value);
            }
        }

        public bool TryGetValue(int param_index, out object out_value)
        {
            // For indices 0 to 9 the answer comes from the slot, with out_value set to the slot's
            // value (null when unset) and the flag as the result.
            switch (param_index)
            {
                case 0:
                    out_value = _item_0;
                    return _has_item_0;
                case 1:
                    out_value = _item_1;
                    return _has_item_1;
                case 2:
                    out_value = _item_2;
                    return _has_item_2;
                case 3:
                    out_value = _item_3;
                    return _has_item_3;
                case 4:
                    out_value = _item_4;
                    return _has_item_4;
                case 5:
                    out_value = _item_5;
                    return _has_item_5;
                case 6:
                    out_value = _item_6;
                    return _has_item_6;
                case 7:
                    out_value = _item_7;
                    return _has_item_7;
                case 8:
                    out_value = _item_8;
                    return _has_item_8;
                case 9:
                    out_value = _item_9;
                    return _has_item_9;
            }

            // Other indices use a linear search of the list. Because SetItem keeps one pair per
            // index, the first match is the only one.
            if(_additional_items != null)
            {
                foreach (var item in _additional_items)
                {
                    if (item.param_index == param_index)
                    {
                        out_value = item.value;
                        return true;
                    }
                }
            }

            out_value = default;
            return false;
        }

        public void SetItem(int param_index, object value)
        {
            switch (param_index)
            {
                case 0:
                    _item_0 = value;
                    _has_item_0 = true;
                    return;
                case 1:
                    _item_1 = value;
                    _has_item_1 = true;
                    return;
                case 2:
                    _item_2 = value;
                    _has_item_2 = true;
                    return;
                case 3:
                    _item_3 = value;
                    _has_item_3 = true;
                    return;
                case 4:
                    _item_4 = value;
                    _has_item_4 = true;
                    return;
                case 5:
                    _item_5 = value;
                    _has_item_5 = true;
                    return;
                case 6:
                    _item_6 = value;
                    _has_item_6 = true;
                    return;
                case 7:
                    _item_7 = value;
                    _has_item_7 = true;
                    return;
                case 8:
                    _item_8 = value;
                    _has_item_8 = true;
                    return;
                case 9:
                    _item_9 = value;
                    _has_item_9 = true;
                    return;
                default:
                    if (_additional_items == null)
                    {
                        _additional_items = new List<(int, object)>();
                    }
                    else
                    {
                        // Any older pair for this index is removed before the new one is added, so
                        // setting 12 twice leaves one entry for 12 holding the later value.
                        _additional_items.RemoveAll(i => i.param_index == param_index);
                    }

                    _additional_items.Add((param_index, value));

                    // Recomputes both bounds over the whole list after every insert, with -1
                    // meaning not yet seen. For example, list indices 15, 12 and 40 give a minimum
                    // of 12 and a maximum of 40.
                    var min_key = -1;
                    var max_key = -1;

                    for(var i = 0; i < _additional_items.Count; i++)
                    {
                        var entry_key = _additional_items[i].param_index;

                        if (min_key == -1 || entry_key < min_key)
                        {
                            min_key = entry_key;
                        }

                        if (max_key == -1 || entry_key > max_key)
                        {
                            max_key = entry_key;
                        }
                    }

                    _additional_items_min_key = min_key;
                    _additional_items_max_key = max_key;
                    return;
            }
        }

        public int Count
        {
            get
            {
                var ret = 0;

                // Counts set slots plus list entries. Entries that hold null are counted too.
                if (_has_item_0)
                {
                    ret++;
                }

                if (_has_item_1)
                {
                    ret++;
                }

                if (_has_item_2)
                {
                    ret++;
                }

                if (_has_item_3)
                {
                    ret++;
                }

                if (_has_item_4)
                {
                    ret++;
                }

                if (_has_item_5)
                {
                    ret++;
                }

                if (_has_item_6)
                {
                    ret++;
                }

                if (_has_item_7)
                {
                    ret++;
                }

                if (_has_item_8)
                {
                    ret++;
                }

                if (_has_item_9)
                {
                    ret++;
                }

                if(_additional_items != null)
                {
                    ret += _additional_items.Count;
                }

                return ret;
            }
        }

        public int MinKey
        {
            get
            {
                // Fixed slots are checked in ascending order before the list, so the cached list
                // minimum is returned only when no slot from 0 to 9 is set. An empty dictionary
                // gives -1.
                if (_has_item_0)
                {
                    return 0;
                }

                if (_has_item_1)
                {
                    return 1;
                }

                if (_has_item_2)
                {
                    return 2;
                }

                if (_has_item_3)
                {
                    return 3;
                }

                if (_has_item_4)
                {
                    return 4;
                }

                if (_has_item_5)
                {
                    return 5;
                }

                if (_has_item_6)
                {
                    return 6;
                }

                if (_has_item_7)
                {
                    return 7;
                }

                if (_has_item_8)
                {
                    return 8;
                }

                if (_has_item_9)
                {
                    return 9;
                }

                if(_additional_items != null)
                {
                    return _additional_items_min_key;
                }

                return -1;
            }
        }

        public int MaxKey
        {
            get
            {
                // The cached list maximum wins whenever the list exists, before any fixed slot is
                // checked. For example, slots 3 and 7 plus list index 12 give 12. Without a list,
                // slots are scanned from 9 down, and an empty dictionary gives -1.
                if(_additional_items != null)
                {
                    return _additional_items_max_key;
                }

                if (_has_item_9)
                {
                    return 9;
                }

                if (_has_item_8)
                {
                    return 8;
                }

                if (_has_item_7)
                {
                    return 7;
                }

                if (_has_item_6)
                {
                    return 6;
                }

                if (_has_item_5)
                {
                    return 5;
                }

                if (_has_item_4)
                {
                    return 4;
                }

                if (_has_item_3)
                {
                    return 3;
                }

                if (_has_item_2)
                {
                    return 2;
                }

                if (_has_item_1)
                {
                    return 1;
                }

                if (_has_item_0)
                {
                    return 0;
                }

                return -1;
            }
        }

        /// <summary>
        /// Yields lazily, so fields are read as enumeration reaches them. Slots come first in index
        /// order, then list entries sorted by index; for example, setting 12, then 2, then 11
        /// yields 2, 11, 12.
        /// </summary>
        public IEnumerable<(int Key, object Value)> Entries()
        {
            if (_has_item_0)
            {
                yield return (0, _item_0);
            }

            if (_has_item_1)
            {
                yield return (1, _item_1);
            }

            if (_has_item_2)
            {
                yield return (2, _item_2);
            }

            if (_has_item_3)
            {
                yield return (3, _item_3);
            }

            if (_has_item_4)
            {
                yield return (4, _item_4);
            }

            if (_has_item_5)
            {
                yield return (5, _item_5);
            }

            if (_has_item_6)
            {
                yield return (6, _item_6);
            }

            if (_has_item_7)
            {
                yield return (7, _item_7);
            }

            if (_has_item_8)
            {
                yield return (8, _item_8);
            }

            if (_has_item_9)
            {
                yield return (9, _item_9);
            }

            if(_additional_items != null)
            {
                // OrderBy sorts a copy when enumeration first reaches this point, leaving the list
                // in insertion order.
                foreach (var e in _additional_items.OrderBy(e => e.param_index))
                {
                    var (param_index, value) = e;
                    yield return (param_index, value);
                }
            }
        }

        /// <summary>
        /// Yields indices in the same order as Entries, without the values.
        /// </summary>
        public IEnumerable<int> Keys()
        {
            if (_has_item_0)
            {
                yield return 0;
            }

            if (_has_item_1)
            {
                yield return 1;
            }

            if (_has_item_2)
            {
                yield return 2;
            }

            if (_has_item_3)
            {
                yield return 3;
            }

            if (_has_item_4)
            {
                yield return 4;
            }

            if (_has_item_5)
            {
                yield return 5;
            }

            if (_has_item_6)
            {
                yield return 6;
            }

            if (_has_item_7)
            {
                yield return 7;
            }

            if (_has_item_8)
            {
                yield return 8;
            }

            if (_has_item_9)
            {
                yield return 9;
            }

            if(_additional_items != null)
            {
                foreach (var e in _additional_items.OrderBy(e => e.param_index))
                {
                    var (param_index, _) = e;
                    yield return param_index;
                }
            }
        }
    }
}

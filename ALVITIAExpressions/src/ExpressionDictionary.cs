/*
 * Holds an ordered list of string-keyed values; no method changes an instance, so adding or
 * merging returns another instance and leaves the original as it was. Lookups scan the pairs in
 * order and take the first match. A separate key set is used only to pick unused numeric keys when
 * values are appended without keys. FromObject turns dictionaries, models, strings and sequences
 * into pairs. AddKeyValue and MergeDictionary overwrite a matching key in place or append a new
 * one at the end. FormatForDebugOutput renders the pairs as text and also backs ToString.
 */
using ALVITIA.MoreLinq;
using ALVITIA.Standard;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;

namespace ALVITIA.Expressions
{
    public sealed class ExpressionDictionary : IEnumerable<(string key, object value)>
    {
        /// <summary>
        /// Pairs in insertion order; a pair keeps its position when its key is overwritten.
        /// </summary>
        private readonly ImmutableArray<(string, object)> _data;
        /// <summary>
        /// Set of all keys in _data, read only by _mergeValues so that appended values never reuse
        /// a key.
        /// </summary>
        private readonly ImmutableHashSet<string> _keys;
        public ImmutableArray<(string, object)> Data => _data;

        public ExpressionDictionary()
        {
            _data = ImmutableArray<(string, object)>.Empty;
            _keys = ImmutableHashSet<string>.Empty;
        }

        public int Length => _data.Length;

        public ExpressionDictionary(ImmutableArray<(string, object)> data)
        {
            // A null key is stored as the empty string. Duplicate keys in the input are kept as
            // separate entries, and lookups then only ever see the first one.
            _data = data.Select(t => (key: t.Item1 ?? string.Empty, value: t.Item2)).ToImmutableArray();
            _keys = data.Select(t => t.Item1 ?? string.Empty).ToImmutableHashSet();
        }

        public bool TryGetValue(string key, out object out_value)
        {
            // Linear scan in insertion order; the first pair with an equal key wins, so the cost
            // grows with Length.
            foreach ((var k, var v) in _data)
            {
                if (k == key)
                {
                    out_value = v;
                    return true;
                }
            }

            out_value = null;
            return false;
        }

        public object GetValueOrDefault(string key, Func<object> default_value_func)
        {
            foreach ((var k, var v) in _data)
            {
                if (k == key)
                {
                    return v;
                }
            }
            // The factory runs only on a miss; with a null factory a miss yields null.
            return default_value_func?.Invoke();
        }

        public IEnumerable<string> Keys => _data.Select(t => t.Item1);

        public IEnumerable<object> Values => _data.Select(t => t.Item2);

        public ExpressionDictionary AddKeyValue(string key, object value)
            => new ExpressionDictionary(_addKeyValue(_data, key, value));

        public ExpressionDictionary AddKeyValue((string key, object value) tuple)
        {
            (var key, var value) = tuple;
            return new ExpressionDictionary(_addKeyValue(_data, key, value));
        }

        /// <summary>
        /// Replaces the value of the first pair with a matching key, keeping its position, or else
        /// appends. Example: [("a",1),("b",2)] with ("a",9) gives [("a",9),("b",2)].
        /// </summary>
        private static ImmutableArray<(string, object)> _addKeyValue(ImmutableArray<(string, object)> data, string key, object value)
        {
            var index = 0;
            foreach (var t in data)
            {
                if (t.Item1 == key)
                {
                    return data.SetItem(index, (key, value));
                }
                ++index;
            }
            return data.Add((key, value));
        }

        public ExpressionDictionary AddValue(object value)
            => _mergeValues(new object[] { value });

        public ExpressionDictionary MergeValues(params object[] array)
            => _mergeValues(array);

        public ExpressionDictionary MergeValues(IEnumerable<object> enumerable)
            => _mergeValues(enumerable.ToArray());

        public ExpressionDictionary MergeValues(ExpressionDictionary dict)
            => _mergeValues(dict.Select(t => t.Item2).ToArray());

        /// <summary>
        /// Appends each value under a generated numeric key. Counting starts at the largest
        /// non-zero value ToLong reports for an existing key, or at 0 if there is none, and steps
        /// up past any key already taken. Example: keys "1" and "3" start num at 3; "3" is taken,
        /// so the values get "4" and then "5". On an empty dictionary the keys are "0", "1", and so
        /// on.
        /// </summary>
        private ExpressionDictionary _mergeValues(object[] array)
        {
            var results = _data;
            var keys = _keys;
            var num = keys.Select(d => d.ToLong()).Where(d => d != 0).DefaultIfEmpty().Max();
            foreach (var v in array)
            {
                while (keys.Contains(num.ToString()))
                {
                    ++num;
                }
                var key = num;
                // The key set is updated inside the loop so the next value cannot receive the same
                // number.
                keys = keys.Add(key.ToString());
                results = results.Add((key: key.ToString(), v));
            }
            return new ExpressionDictionary(results);
        }

        public ExpressionDictionary MergeDictionary(ExpressionDictionary other)
        {
            // When either side is empty the other instance is returned as it is; this works
            // because instances are never modified.
            if (_data.Length == 0)
            {
                return other;
            }
            if (other.Length == 0)
            {
                return this;
            }
            var results = _data;
            foreach ((var k, var v) in other._data)
            {
                // Keys from other overwrite same-named keys in place; new keys are appended in
                // other's order.
                results = _addKeyValue(results, k, v);
            }
            return new ExpressionDictionary(results);
        }

        public static ExpressionDictionary FromObject(object obj)
            => new ExpressionDictionary(_fromObject(obj).ToImmutableArray());

        /// <summary>
        /// Picks a conversion by the runtime type of obj, checked in the order written; the
        /// matching branch ends the sequence.
        /// </summary>
        public static IEnumerable<(string, object)> _fromObject(object obj)
        {
            if (obj is null)
            {
                yield break;
            }
            else if (obj is ExpressionDictionary d)
            {
                foreach (var t in d._data)
                {
                    yield return t;
                }
                yield break;
            }
            else if (obj is DatabaseSchema.Model model)
            {
                var table = model.Table;
                // A model without a table skips this block and falls through to the later type
                // checks.
                if (table != null)
                {
                    foreach (var column in table.Columns.Values)
                    {
                        var name = column.PropertyName;
                        // Only columns whose property value can be read are yielded, each keyed by
                        // its property name.
                        if (ExpressionHelper.TryGetPropertyValue(obj, name, out var value))
                        {
                            yield return (name, value);
                        }
                    }
                    yield break;
                }
            }

            if (obj is string str)
            {
                // Empty segments are removed before numbering, so "a,,b" gives ("0","a") and
                // ("1","b").
                foreach ((var i, var v) in str.Split(',').Where(v => !string.IsNullOrEmpty(v)).Select((v, i) => (i, v)))
                {
                    yield return (i.ToString(), v);
                }
                yield break;
            }
            else if (obj is IEnumerable<(string, object)> tuples)
            {
                foreach (var tuple in tuples)
                {
                    yield return tuple;
                }
                yield break;
            }
            else if (obj is IDictionary objDict)
            {
                foreach (var k in objDict.Keys)
                {
                    var v = objDict[k];
                    // Keys of any type become strings through ExpressionHelper.ToString, and
                    // values pass through unchanged.
                    yield return (ExpressionHelper.ToString(k), v);
                }
                yield break;
            }
            else if (obj is INonGenericEquatableDictionary nonGenericEquatableDictionary)
            {
                foreach ((var k, var v) in nonGenericEquatableDictionary.Tuples)
                {
                    yield return (ExpressionHelper.ToString(k), v);
                }
                yield break;
            }
            else if (obj is IEnumerable enumerable && !(obj is string))
            {
                var used_keys = new HashSet<string>();
                // used_keys starts empty, so numbering starts at 0 and each item takes the next
                // integer.
                var next_numeric_key = used_keys.Select(d => d.ToLong()).Where(d => d != 0).DefaultIfEmpty().Max();
                foreach (var v in enumerable)
                {
                    while (used_keys.Contains(next_numeric_key.ToString()))
                    {
                        next_numeric_key++;
                    }
                    var k = next_numeric_key;
                    used_keys.Add(k.ToString());

                    yield return (k.ToString(), v);
                }
                yield break;
            }
            else if (obj is Array array)
            {
                var used_keys = new HashSet<string>();
                var next_numeric_key = used_keys.Select(d => d.ToLong()).Where(d => d != 0).DefaultIfEmpty().Max();
                foreach (var v in array)
                {
                    while (used_keys.Contains(next_numeric_key.ToString()))
                    {
                        next_numeric_key++;
                    }
                    var k = next_numeric_key;
                    used_keys.Add(k.ToString());

                    yield return (k.ToString(), v);
                }
                yield break;
            }
            else
            {
                // Any other object is formatted as a string and split on commas. Unlike the string
                // branch, empty segments are kept, so "a,,b" gives keys "0", "1" and "2".
                foreach ((var i, var v) in ExpressionHelper.ToString(obj).Split(',').Select((v, i) => (i, v)))
                {
                    yield return (i.ToString(), v);
                }
                yield break;
            }
        }

        public IEnumerator<(string key, object value)> GetEnumerator()
            => ((IEnumerable<(string key, object value)>)_data).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator()
            => ((IEnumerable<(string, object)>)_data).GetEnumerator();

        /// <summary>
        /// Inline output looks like "[ a =&gt; 1, b =&gt; 2 ]". With inline false, each pair goes
        /// on its own indented line, and newlines inside keys and values get the same indentation
        /// so that nested output lines up.
        /// </summary>
        public string FormatForDebugOutput(bool inline = true)
        {
            var sb = new StringBuilder();
            sb.Append("[");
            if (inline) { sb.Append(" "); }

            string indentation = "    ";
            string comma = "";
            int count = 0;

            foreach ((var k, var v) in _data)
            {
                var kf = ExpressionHelper.FormatForDebugOutput(k, DebugOutputFormatStyle.DEFAULT);
                var vf = ExpressionHelper.FormatForDebugOutput(v, DebugOutputFormatStyle.DEFAULT);
                if (!inline)
                {
                    kf = kf.Replace("\n", "\n" + indentation);
                    vf = vf.Replace("\n", "\n" + indentation);
                }

                sb.Append(comma);
                if (!inline)
                {
                    sb.Append("\n");
                    sb.Append(indentation);
                }
                sb.Append(kf);
                sb.Append(" => ");
                sb.Append(vf);

                comma = inline ? ", " : ",";
                ++count;
            }

            // An empty dictionary prints as "[ ]" inline or as "[]" otherwise, because the closing
            // padding is added only after at least one pair.
            if (count != 0)
            {
                if (!inline)
                {
                    sb.Append("\n");
                    sb.Append(indentation);
                }
                else
                {
                    sb.Append(" ");
                }
            }
            sb.Append("]");
            return sb.ToString();
        }

        public override string ToString()
            => FormatForDebugOutput(true);
    }
}

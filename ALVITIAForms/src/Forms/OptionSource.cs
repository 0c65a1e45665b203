/*
 * Wraps lazily evaluated option lists and a selected value into one source that a form control can
 * query again and again. The Create overloads turn typed items, dictionaries or ready Option
 * sequences into one data delegate and at most one value delegate, which yields either an Option
 * or an OptionKey. The data delegate drops null entries and materializes an ImmutableArray.
 * Refresh runs these delegates on every call and resolves a key against the fetched list. A null
 * delegate means "not provided", and _ifNotNull keeps it that way.
 */
using ALVITIA.Forms.Data;
using ALVITIA.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace ALVITIA.Forms
{
    public sealed class OptionSource
    {
        /// <summary>
        /// Has neither a data nor a value delegate, so Refresh returns an empty array and a null
        /// option.
        /// </summary>
        public static readonly OptionSource Empty = new OptionSource(
            (Func<IEnumerable<Option>>)null,
            (Func<Option>)null
        );

        /// <summary>
        /// Null when no data was supplied. Otherwise it already removes null options and turns a
        /// null sequence into an empty array.
        /// </summary>
        private readonly Func<ImmutableArray<Option>> _data_func;
        /// <summary>
        /// The constructors set at most one of these two value delegates.
        /// </summary>
        private readonly Func<Option> _value_func;
        private readonly Func<OptionKey> _value_key_func;

        private OptionSource(Func<IEnumerable<Option>> data_func)
        {
            _data_func = _ifNotNull(data_func, (d) =>
            {
                if (d == null)
                {
                    return ImmutableArray<Option>.Empty;
                }
                return d.Where(o => o != null).ToImmutableArray();
            });
        }
        private OptionSource(Func<IEnumerable<Option>> data_func, Func<Option> value_func)
        {
            _data_func = _ifNotNull(data_func, (d) =>
            {
                if (d == null)
                {
                    return ImmutableArray<Option>.Empty;
                }
                return d.Where(o => o != null).ToImmutableArray();
            });
            _value_func = value_func;
        }
        private OptionSource(Func<IEnumerable<Option>> data_func, Func<OptionKey> value_key_func)
        {
            _data_func = _ifNotNull(data_func, (d) =>
            {
                if (d == null)
                {
                    return ImmutableArray<Option>.Empty;
                }
                return d.Where(o => o != null).ToImmutableArray();
            });
            _value_key_func = value_key_func;
        }

        /// <summary>
        /// With no data delegate, Refresh returns an empty list next to whatever value_func yields.
        /// </summary>
        public static OptionSource Create(Func<Option> value_func)
        {
            return new OptionSource(null, value_func);
        }

        /// <summary>
        /// option_func is required because every data item, and in the Func&lt;T&gt; overload the
        /// selected item, passes through it.
        /// </summary>
        public static OptionSource Create<T>(Func<IEnumerable<T>> data_func, Func<Option> value_func, Func<T, Option> option_func)
        {
            if (option_func == null)
            {
                throw new ArgumentNullException(nameof(option_func));
            }
            return new OptionSource(_ifNotNull<IEnumerable<T>, IEnumerable<Option>>(data_func, (d) => d?.Select(a => option_func(a)) ?? ImmutableArray<Option>.Empty), value_func);
        }

        public static OptionSource Create<T>(Func<IEnumerable<T>> data_func, Func<T> value_func, Func<T, Option> option_func)
        {
            if (option_func == null)
            {
                throw new ArgumentNullException(nameof(option_func));
            }
            // A null selected item maps to Option.EmptyOption instead of being passed to
            // option_func.
            return new OptionSource(_ifNotNull<IEnumerable<T>, IEnumerable<Option>>(data_func, (d) => d?.Select(a => option_func(a)) ?? ImmutableArray<Option>.Empty), _ifNotNull<T, Option>(value_func, (v) => { if (v == null) { return Option.EmptyOption; } else { return option_func(v); } }));
        }

        public static OptionSource Create<T>(Func<IEnumerable<T>> data_func, Func<OptionKey> value_key_func, Func<T, Option> option_func)
        {
            if (option_func == null)
            {
                throw new ArgumentNullException(nameof(option_func));
            }
            return new OptionSource(_ifNotNull<IEnumerable<T>, IEnumerable<Option>>(data_func, (d) => d?.Select(a => option_func(a)) ?? ImmutableArray<Option>.Empty), value_key_func);
        }

        public static OptionSource Create(Func<IEnumerable<Option>> data_func, Func<Option> value_func)
        {
            return new OptionSource(data_func, value_func);
        }

        public static OptionSource Create(Func<IEnumerable<Option>> data_func, Func<OptionKey> value_key_func)
        {
            return new OptionSource(data_func, value_key_func);
        }

        public static OptionSource Create(Func<IReadOnlyDictionary<OptionKey, string>> data_func, Func<OptionKey> value_key_func)
        {
            // Each entry becomes an option keyed by the dictionary key, with the entry's string as
            // its text.
            return new OptionSource(_ifNotNull<IReadOnlyDictionary<OptionKey, string>, IEnumerable<Option>>(data_func, (d) => d?.Select(tuple => Option.From(tuple.Key, tuple.Value)) ?? ImmutableArray<Option>.Empty), value_key_func);
        }

        public static OptionSource Create(Func<IReadOnlyDictionary<OptionKey, string>> data_func)
        {
            return new OptionSource(_ifNotNull<IReadOnlyDictionary<OptionKey, string>, IEnumerable<Option>>(data_func, (d) => d?.Select(tuple => Option.From(tuple.Key, tuple.Value)) ?? ImmutableArray<Option>.Empty));
        }

        public static OptionSource Create(Func<IEnumerable<Option>> data_func)
        {
            return new OptionSource(data_func);
        }

        public static implicit operator OptionSource(Func<IEnumerable<Option>> value)
        {
            return Create(value, (Func<Option>)null);
        }

        /// <summary>
        /// Input runs only when the returned delegate is invoked. Returning null when either side
        /// is missing preserves the "not provided" state that MergeAndPrefer and Refresh test for.
        /// </summary>
        private static Func<T2> _ifNotNull<T1, T2>(Func<T1> input, Func<T1, T2> transform)
        {
            if (input != null && transform != null)
            {
                return () => transform(input());
            }
            return null;
        }

        /// <summary>
        /// Takes second's data if it has any, else this source's data. It keeps at most one value
        /// delegate, checked in the order second value, second key, this value, this key. For
        /// example, this source with data and a key delegate, merged with a second that has only a
        /// value delegate, gives this data with second's value delegate.
        /// </summary>
        public OptionSource MergeAndPrefer(OptionSource second)
        {
            var data_func = second._data_func ?? _data_func;

            if (second._value_func != null)
            {
                return new OptionSource(_ifNotNull(data_func, (d) => (IEnumerable<Option>)d), second._value_func);
            }
            if (second._value_key_func != null)
            {
                return new OptionSource(_ifNotNull(data_func, (d) => (IEnumerable<Option>)d), second._value_key_func);
            }
            if (_value_func != null)
            {
                return new OptionSource(_ifNotNull(data_func, (d) => (IEnumerable<Option>)d), _value_func);
            }
            if (_value_key_func != null)
            {
                return new OptionSource(_ifNotNull(data_func, (d) => (IEnumerable<Option>)d), _value_key_func);
            }
            return new OptionSource(_ifNotNull(data_func, (d) => (IEnumerable<Option>)d));
        }

        public (ImmutableArray<Option> data, Option value) Refresh(bool zero_is_empty)
        {
            // This is only logged; execution continues with _value_func tried first.
            if (_value_func != null && _value_key_func != null)
            {
                Log.Fatal("Assert: Both value_func and value_key_func are set! This has to be a mistake. " + Environment.StackTrace);
            }

            ImmutableArray<Option> out_data;
            try
            {
                // Data is fetched again on every call. A throwing provider is logged and replaced
                // by an empty list.
                out_data = _data_func?.Invoke() ?? ImmutableArray<Option>.Empty;
            }
            catch (Exception e)
            {
                Log.Fatal($"Error while fetching data for option source: {e}");
                out_data = ImmutableArray<Option>.Empty;
            }

            Option out_option = null;
            try
            {
                if (out_option == null && _value_func != null)
                {
                    out_option = _value_func();
                }
                // Runs only when no value delegate produced an option; the first option with an
                // equal key wins.
                if (out_option == null && _value_key_func != null)
                {
                    var value_key = _value_key_func();
                    var found = false;
                    foreach (var option in out_data)
                    {
                        if (value_key == option.Key)
                        {
                            out_option = option;
                            found = true;
                            break;
                        }
                    }
                    // A key missing from the data still yields an option labelled with the key's
                    // own text, unless the key is empty or, with zero_is_empty, equals "0". For
                    // example, a missing "42" gives an option with key and text "42", while "0"
                    // with zero_is_empty set leaves the result null.
                    if (!found)
                    {
                        if (value_key.Value != "")
                        {
                            if (!(zero_is_empty && (value_key.Value == "0")))
                            {
                                out_option = Option.From(value_key, (string)value_key);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Value failures are logged rather than thrown, and the call then returns an empty
                // list and a null option.
                Log.Fatal($"Error while fetching value for option source: {e}");
                out_data = ImmutableArray<Option>.Empty;
            }

            return (out_data, out_option);
        }

        /// <summary>
        /// Unlike Refresh, there is no fallback option, so any key not present yields false,
        /// including when data is missing or the fetch throws.
        /// </summary>
        public bool TryResolveKey(OptionKey value_key, out Option out_option)
        {
            ImmutableArray<Option> out_data;
            try
            {
                out_data = _data_func?.Invoke() ?? ImmutableArray<Option>.Empty;
            }
            catch (Exception e)
            {
                Log.Fatal($"Error while fetching data for option source: {e}");
                out_data = ImmutableArray<Option>.Empty;
            }

            out_option = null;
            var found = false;
            foreach (var option in out_data)
            {
                if (value_key == option.Key)
                {
                    out_option = option;
                    found = true;
                    break;
                }
            }
            return found;
        }
    }
}

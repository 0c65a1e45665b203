/*
 * Lets many independent scopes share one bindable property. The property holds an
 * ImmutableDictionary keyed by scope string, and each setter reads and writes only its own key. A
 * write reads the current dictionary (starting from empty when the property is null), produces a
 * new one with SetItem and stores it back, so other scopes' entries survive. A read returns
 * default, or Unknown for the NullableBool variant, when the dictionary or the key is missing. The
 * NullableBool variant also skips the write when the stored value is already equal.
 */
using System.Collections.Immutable;
using Xamarin.Forms;

namespace ALVITIA.Forms.Properties {
    public sealed class IndexPropertyDictionarySetter<T> {
        /// <summary>
        /// This key selects this setter's entry within the shared dictionary.
        /// </summary>
        public readonly string Scope;
        public readonly BindableProperty Property;

        public IndexPropertyDictionarySetter (string scope, BindableProperty property) {
            this.Scope = scope;
            this.Property = property;
        }

        public T this[BindableObject a] {
            get => this._getValue (a);
            set => this._setValue (value, a);
        }

        public T this[params BindableObject[] a] {
            set => this._setValue (value, a);
        }

        /// <summary>
        /// Null elements in the list are skipped; all the others receive the same value under
        /// Scope.
        /// </summary>
        void _setValue (T value, params BindableObject[] bindables) {
            foreach (var bindable in bindables) {
                if (bindable == null) continue;

                // A property still at its null default starts from the empty dictionary. The cast
                // requires the stored value to be exactly this dictionary type.
                var dic = (ImmutableDictionary<string, T>) bindable.GetValue (this.Property) ??
                          ImmutableDictionary<string, T>.Empty;

                // SetItem adds or replaces the key and returns a new dictionary. For example,
                // {"a":1} with scope "b" and value 2 becomes {"a":1,"b":2}, and that result is
                // written back.
                dic = dic.SetItem (this.Scope, value);
                bindable.SetValue (this.Property, dic);
            }
        }

        T _getValue (BindableObject bindable) {
            var dic = (ImmutableDictionary<string, T>) bindable.GetValue (this.Property);

            // A missing dictionary and a missing key both give default(T), so an absent entry
            // cannot be told apart from a stored default.
            if (dic != null && dic.Count > 0 && dic.TryGetValue (this.Scope, out var value))
                return value;

            return default;
        }

        public void SetValue (T value, params BindableObject[] bindables) => this._setValue (value, bindables);

        public void SetValue (BindableObject bindable, T value) => this._setValue (value, bindable);
        public T GetValue (BindableObject bindable) => this._getValue (bindable);
    }


    public sealed class IndexPropertyDictionarySetter_NullableBool {
        public readonly string Scope;
        public readonly BindableProperty Property;

        public IndexPropertyDictionarySetter_NullableBool (string scope, BindableProperty property) {
            this.Scope = scope;
            this.Property = property;
        }

        bool? _convert (NullableBool a) {
            switch (a) {
                case NullableBool.Unknown:
                    return null;
                case NullableBool.False:
                    return false;
                default:
                    return true;
            }
        }

        NullableBool _convert (bool? a) {
            if (!a.HasValue) return NullableBool.Unknown;
            if (!a.Value) return NullableBool.False;
            return NullableBool.True;
        }

        public bool? this[BindableObject a] {
            get => this._convert (this._getValue (a));
            set => this._setValue (this._convert (value), a);
        }

        public bool? this[params BindableObject[] a] {
            set => this._setValue (this._convert (value), a);
        }

        void _setValue (NullableBool value, params BindableObject[] bindables) {
            foreach (var bindable in bindables) {
                if (bindable == null) continue;

                var dic = (ImmutableDictionary<string, NullableBool>) bindable.GetValue (this.Property) ??
                          ImmutableDictionary<string, NullableBool>.Empty;

                // The write is skipped when the key already holds this value, which avoids
                // replacing the dictionary. For example, setting False over a stored False does
                // nothing, while setting Unknown on an absent key still adds an Unknown entry.
                if (!dic.TryGetValue (this.Scope, out var x) || x != value) {
                    dic = dic.SetItem (this.Scope, value);
                    bindable.SetValue (this.Property, dic);
                }
            }
        }

        NullableBool _getValue (BindableObject bindable) {
            var dic = (ImmutableDictionary<string, NullableBool>) bindable.GetValue (this.Property);

            if (dic != null && dic.Count > 0 && dic.TryGetValue (this.Scope, out var value))
                return value;

            // An absent entry reads as Unknown, which the bool? indexer turns into null.
            return NullableBool.Unknown;
        }

        /// <summary>
        /// These overloads take NullableBool directly, so no bool? conversion takes place.
        /// </summary>
        public void SetValue (NullableBool value, params BindableObject[] bindables) => this._setValue (value, bindables);

        public void SetValue (BindableObject bindable, NullableBool value) => this._setValue (value, bindable);
        public NullableBool GetValue (BindableObject bindable) => this._getValue (bindable);
    }
}

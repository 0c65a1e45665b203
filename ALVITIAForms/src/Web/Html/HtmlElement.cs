/*
 * Base node of an HTML tree mirrored into a web view. Each node gets a unique numeric id and a DOM
 * id, keeps parent and child links, and stores classes, data, CSS, attributes, properties and
 * custom values in change-tracking bags. Tree edits set the parent, which dirties the moved
 * subtree, and call HtmlRenderer. IsDirty and IsDirtyRecursive report pending changes.
 */
using ALVITIA.Standard;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using Xamarin.Forms;


namespace ALVITIA.Web.Html {

    public abstract class HtmlElement {

        /// <summary>
        /// Shared id counter. Interlocked.Increment hands out 1, 2, 3 and so on with no repeats
        /// across threads.
        /// </summary>
        private static long _id_max;
        private readonly long _id;
        private readonly string _html_id;
        private readonly Wrapper _wrapper;
        private readonly string _tag;
        private HtmlElement _parent;
        private readonly AtomicArray<HtmlElement> _children = new AtomicArray<HtmlElement>();
        private readonly HtmlBag<bool> _classes = new HtmlBag<bool>();
        private readonly HtmlBag<string> _data = new HtmlBag<string>();
        private readonly HtmlBag<string> _css = new HtmlBag<string>();
        private readonly HtmlBag<string> _attr = new HtmlBag<string>();
        private readonly HtmlBag<string> _prop = new HtmlBag<string>();
        private readonly HtmlBag<string> _custom = new HtmlBag<string>();
        private readonly AtomicDictionary<(HtmlRelatedElementKind, string), HtmlSelectorElementOptions> _selector_options = new AtomicDictionary<(HtmlRelatedElementKind, string), HtmlSelectorElementOptions>();

        protected HtmlElement(Wrapper wrapper, string tag) {
            _id = Interlocked.Increment(ref _id_max);
            // DOM id built from the numeric id, so 7 gives xamarin_7. The reference registries key
            // on it.
            _html_id = $"xamarin_{_id}";
            _wrapper = wrapper;
            _tag = tag;
            // Set through the bag so the class is already dirty and goes out with the first
            // render.
            _classes["xamarin"] = true;
            // Registered by weak reference, so the registry can reach the element later without
            // keeping it alive.
            HtmlElementReferences.AddReference(this);
        }

        public long Id => _id;

        public string HtmlId => _html_id;

        public string Tag => _tag;

        public Wrapper Wrapper => _wrapper;

        public HtmlElement Parent => _parent;

        public HtmlBag<bool> Classes => _classes;

        public HtmlBag<string> Data => _data;

        public HtmlBag<string> Css => _css;

        public HtmlBag<string> Attr => _attr;

        public HtmlBag<string> Prop => _prop;

        public HtmlBag<string> Custom => _custom;

        public bool IsRendered { get; set; }

        /// <summary>
        /// True only when this node and every ancestor are rendered. A node without a parent
        /// depends on itself alone.
        /// </summary>
        public bool IsRenderedWithAncestors => IsRendered && (Parent?.IsRenderedWithAncestors ?? true);

        public bool IsDirty {
            get {
                if (_data.DirtyKeys.Any() || _css.DirtyKeys.Any() || _attr.DirtyKeys.Any() || _prop.DirtyKeys.Any() || _custom.DirtyKeys.Any() || _classes.DirtyKeys.Any()) { return true; }
                // Selector options track their own dirty flag, which is checked after the six
                // bags.
                return _selector_options.Values.Any(so => so.IsDirty);
            }
        }

        public bool IsDirtyRecursive {
            get {
                if (IsDirty) { return true; }
                return _children.Any(c => c.IsDirtyRecursive);
            }
        }

        public Rectangle CurrentBounds { get; set; }

        public ImmutableArray<HtmlElement> Children => _children.ImmutableArray;

        /// <summary>
        /// A bare tag with the id and the xamarin class; all other state follows from the dirty
        /// bags.
        /// </summary>
        public string GetStarterHtml() => $" <{Tag} id=\"{HtmlId}\" class=\"xamarin\"></{Tag}> ";

        /// <summary>
        /// Appends the child, then sets its parent (which dirties the new subtree), then queues
        /// this node for rendering.
        /// </summary>
        public void Add(HtmlElement value) {
            _children.Add(value);
            value._internalSetParent(this);
            HtmlRenderer.QueueRender(this);
        }

        public void Remove(HtmlElement value) {
            value._internalSetParent(null);
            _children.Remove(value);
            HtmlRenderer.WaitRender(value);
        }

        /// <summary>
        /// A negative index inserts at the front, and an index at or past the end appends. With 3
        /// children, -2 gives position 0 and 5 gives position 3.
        /// </summary>
        public void Insert(int index, HtmlElement value) {
            if (index < 0) {
                _children.Insert(0, value);
            } else if (index < 0 || index >= _children.Length) {
                _children.Add(value);
            } else {
                _children.Insert(index, value);
            }
            value._internalSetParent(this);
            HtmlRenderer.QueueRender(this);
        }

        /// <summary>
        /// Only an index inside the list replaces: the old child is detached and handed to
        /// WaitRender, and the new one takes its slot. Out of range it behaves like Insert and
        /// removes nothing.
        /// </summary>
        public void Replace(int index, HtmlElement value) {
            if (index < 0) {
                _children.Insert(0, value);
            } else if (index < 0 || index >= _children.Length) {
                _children.Add(value);
            } else {
                var value_old = _children[index];
                value_old._internalSetParent(null);
                _children.Remove(value_old);
                HtmlRenderer.WaitRender(value_old);
                _children.Insert(index, value);
            }
            value._internalSetParent(this);
            HtmlRenderer.QueueRender(this);
        }

        public void Set(params HtmlElement[] values) => _set(values);

        public void Set(IEnumerable<HtmlElement> values) => _set(values);

        /// <summary>
        /// Makes the children equal to values, in order, reusing elements by Id. With children
        /// [A,B,C] and values [C,A], B is removed, leaving [A,C]. C is found at 1, not 0, so it is
        /// removed and inserted at 0, giving [C,A]. A is then at 1 and stays.
        /// </summary>
        private void _set(IEnumerable<HtmlElement> values) {
            // Null entries are dropped here, so they neither take a position nor affect removal.
            var val_array = values.Where(v => v != null).ToArray();
            // remove old values
            using (var grd = _children.GetEnumerator()) {
                while (grd.MoveNext()) {
                    var value_old = grd.Current;
                    if (val_array.Any(v => v.Id == value_old.Id)) { continue; }
                    value_old._internalSetParent(null);
                    _children.Remove(value_old);
                    HtmlRenderer.WaitRender(value_old);
                }
            }
            // ensure the new elements are in order
            foreach (var (i, value) in val_array.Select((o, i) => (i, o))) {
                var index = _children.ImmutableArray.IndexOf(value);
                if (index != i) {
                    if (index >= 0) {
                        value._internalSetParent(null);
                        _children.Remove(value);
                        HtmlRenderer.WaitRender(value);
                    }
                    _children.Insert(i, value);
                    value._internalSetParent(this);
                    HtmlRenderer.QueueRender(this);
                }
            }
            // remove nulls
            _children.RemoveAll(v => v == null);
        }

        /// <summary>
        /// A new or cleared parent dirties the whole subtree so its full state is resent.
        /// </summary>
        protected void _internalSetParent(HtmlElement value) {
            _parent = value;
            MakeDirtyRecursive();
        }

        /// <summary>
        /// Re-marks every stored key in all six bags; selector options are left as they are.
        /// </summary>
        public void MakeDirty() {
            _data.MakeDirty();
            _css.MakeDirty();
            _attr.MakeDirty();
            _prop.MakeDirty();
            _custom.MakeDirty();
            _classes.MakeDirty();
        }

        public void MakeDirtyRecursive() {
            MakeDirty();
            foreach (var child in _children) {
                child.MakeDirtyRecursive();
            }
        }

        /// <summary>
        /// Creates options lazily and caches them per (kind, selector), so later calls with the
        /// same pair return the same object.
        /// </summary>
        public HtmlSelectorElementOptions GetSelectorOptions(HtmlRelatedElementKind kind, string selector) {
            var key = (kind, selector);
            if (_selector_options.TryGetValue(key, out var selector_options)) { return selector_options; }
            selector_options = new HtmlSelectorElementOptions(kind, selector);
            _selector_options[key] = selector_options;
            return selector_options;
        }

        public IEnumerable<HtmlSelectorElementOptions> GetSelectorOptions() {
            return _selector_options.Values;
        }

    }

}

using System.Runtime.CompilerServices;
using System.Threading;

namespace ALVITIA.Standard
{
    /// <summary>
    /// A value made per wrapper on first use and kept (see <see cref="ReferenceFlags"/>);
    /// <see cref="Reference.Reset"/> drops the values of all references and caches of a wrapper,
    /// <see cref="Reference.Refresh"/> makes them again.
    /// </summary>
    public sealed class Reference<T> : Reference.IResettable
    {
        private sealed class Holder
        {
            public object Value;
            public DateTime Created;
        }

        private readonly Func<global::Wrapper, T> _factory;
        private readonly ReferenceFlags _flags;
        private readonly ConditionalWeakTable<global::Wrapper, Holder> _values = new ConditionalWeakTable<global::Wrapper, Holder>();

        internal Reference(Func<global::Wrapper, T> factory, ReferenceFlags flags)
        {
            _factory = factory;
            _flags = flags;
        }

        public T GetValue(global::Wrapper wrapper)
        {
            var holder = _values.GetValue(wrapper, _ => new Holder());
            lock (holder)
            {
                if (Reference.TryRead(holder.Value, holder.Created, _flags, out T value))
                    return value;
                value = _factory(wrapper);
                holder.Value = Reference.Wrap(value, _flags);
                holder.Created = DateTime.UtcNow;
                return value;
            }
        }

        /// <summary>
        /// Makes the wrapper's value again now.
        /// </summary>
        public void Refresh(global::Wrapper wrapper)
        {
            Reset(wrapper);
            GetValue(wrapper);
        }

        public void Reset(global::Wrapper wrapper)
        {
            if (_values.TryGetValue(wrapper, out var holder))
                lock (holder)
                    holder.Value = null;
        }

        void Reference.IResettable.Refresh(global::Wrapper wrapper)
        {
            if (_values.TryGetValue(wrapper, out _))
                Refresh(wrapper);
        }
    }

    public static class Reference
    {
        internal interface IResettable
        {
            void Reset(global::Wrapper wrapper);
            void Refresh(global::Wrapper wrapper);
        }

        private static readonly object _lock = new object();
        private static readonly List<WeakReference<IResettable>> _all = new List<WeakReference<IResettable>>();

        /// <summary>
        /// How long a <see cref="ReferenceFlags.MediumLivedCache"/> value is kept.
        /// </summary>
        public static TimeSpan MediumLivedDuration { get; set; } = TimeSpan.FromMinutes(5);

        public static Reference<T> Create<T>(Func<global::Wrapper, T> factory, ReferenceFlags flags = ReferenceFlags.None)
        {
            return Register(new Reference<T>(factory, flags));
        }

        /// <summary>
        /// Drops the values that all references and caches hold for the wrapper.
        /// </summary>
        public static void Reset(global::Wrapper wrapper)
        {
            foreach (var item in _alive())
                item.Reset(wrapper);
        }

        /// <summary>
        /// Makes again the values that references hold for the wrapper (caches are emptied).
        /// </summary>
        public static void Refresh(global::Wrapper wrapper, ReferenceFlags flags = ReferenceFlags.None)
        {
            foreach (var item in _alive())
            {
                try
                {
                    item.Refresh(wrapper);
                }
                catch (Exception ex)
                {
                    Log.Error($"Reference.Refresh: {ex}");
                }
                if (flags.HasFlag(ReferenceFlags.ThreadFriendlyMode))
                    Thread.Yield();
            }
        }

        internal static TItem Register<TItem>(TItem item) where TItem : IResettable
        {
            lock (_lock)
            {
                _all.RemoveAll(w => !w.TryGetTarget(out _));
                _all.Add(new WeakReference<IResettable>(item));
            }
            return item;
        }

        internal static object Wrap<T>(T value, ReferenceFlags flags)
        {
            return flags.HasFlag(ReferenceFlags.Weak) && value is object && !typeof(T).IsValueType
                ? new WeakReference<object>(value)
                : new StrongBox<T>(value);
        }

        internal static bool TryRead<T>(object stored, DateTime created, ReferenceFlags flags, out T value)
        {
            value = default;
            if (stored == null)
                return false;
            if (flags.HasFlag(ReferenceFlags.MediumLivedCache) && DateTime.UtcNow - created > MediumLivedDuration)
                return false;
            if (stored is StrongBox<T> box)
            {
                value = box.Value;
                return true;
            }
            if (stored is WeakReference<object> weak && weak.TryGetTarget(out var target))
            {
                value = (T)target;
                return true;
            }
            return false;
        }

        private static List<IResettable> _alive()
        {
            lock (_lock)
                return _all.Select(w => w.TryGetTarget(out var item) ? item : null).Where(i => i != null).ToList();
        }
    }
}

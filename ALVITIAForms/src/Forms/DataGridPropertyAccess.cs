/*
 * Holds getters and setters as untyped delegates taking the row context as object. The
 * two-parameter classes hide Load and Store with versions typed on TContext: setting one stores a
 * wrapper that casts the object to TContext, so code holding only the base type still calls the
 * typed function. Unset members fall back to returning default(TValue) and to Events.Empty.
 */
using System;
namespace ALVITIA.Forms
{
    public class DataGridBaseReadonlyPropertyAccess<TValue>
    {
        public Func<object, TValue> Load { get; set; } = o => default;
    }

    public class DataGridBasePropertyAccess<TValue>
    {
        public Func<object, TValue> Load { get; set; } = o => default;
        public Action<object, TValue> Store { get; set; } = Events.Empty;
    }

    public class DataGridBaseReadonlyPropertyAccess<TValue, TContext> : DataGridBaseReadonlyPropertyAccess<TValue>
    {
        public new Func<TContext, TValue> Load
        {
            get => o => base.Load(o);
            // For example, assigning Load = (Person p) => p.Name makes base.Load(o) compute
            // ((Person)o).Name, and an o of another reference type throws InvalidCastException.
            set => base.Load = o => value((TContext)o);
        }
    }

    public class DataGridBasePropertyAccess<TValue, TContext> : DataGridBasePropertyAccess<TValue>
    {
        public new Func<TContext, TValue> Load
        {
            get => o => base.Load(o);
            set => base.Load = o => value((TContext)o);
        }

        public new Action<TContext, TValue> Store
        {
            get => (o, v) => base.Store(o, v);
            // The cast wrapper works like the one for Load, so Store(o, v) passes o as TContext
            // and v unchanged.
            set => base.Store = (o, v) => value((TContext)o, v);
        }
    }

    public sealed class DataGridPropertyAccess<TValue, TContext> : DataGridBasePropertyAccess<TValue, TContext>
    {
    }

    public sealed class DataGridReadonlyPropertyAccess<TValue, TContext> : DataGridBaseReadonlyPropertyAccess<TValue, TContext>
    {
    }
}

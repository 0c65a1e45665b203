/*
 * Provides a public template selector that passes each selection to an internal selector taken
 * from a static cache keyed by window id and list control type name. The internal selector is
 * resolved on the first selection. Static Add registers a template for tree depths 0 to 9.
 */
namespace ALVITIA.Framework
{
    using System;
    using Forms;
    using Standard;
    using Xamarin.Forms;

    /// <summary>
    /// A template selector that automatically provides a cell based on item type.
    /// </summary>
    public class UnifiedTemplateSelector : DataTemplateSelector, IDataTemplateSelector
    {
        private static readonly ConcurrentCache<string, InternalUnifiedTemplateSelector> _parent_cache =
            ConcurrentCache.Create<string, InternalUnifiedTemplateSelector>();

        private readonly IWindowContext _window_context;
        private InternalUnifiedTemplateSelector _parent;
        private IListControl _list_control;

        public UnifiedTemplateSelector(IWindowContext window_context) => this._window_context = window_context;

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Resolved only once; a list control set after the first selection does not change the
            // internal selector already chosen.
            if (this._parent == null)
            {
                // Without a list control, the key ends in an empty type name, for example "id,".
                this._parent = _parent_cache.Get(this._window_context.Wrapper,
                    $"{this._window_context.GetId()},{this._list_control?.GetType().Name}",
                    () => this._createParent());
            }
            return this._parent.SelectTemplate(item, container);
        }

        private InternalUnifiedTemplateSelector _createParent() =>
            new InternalUnifiedTemplateSelector(this._window_context, this._list_control);

        void IDataTemplateSelector.SetListControlImplementation(IListControl value) =>
            this._list_control = value;

        public static void Add(Type type_item, Func<IWindowContext, View> template)
        {
            // The view is wrapped with FrameCellControl.Wrap; depth 0 uses it as it is, and depths
            // 1 to 9 place it in a NestedLayout with that indent. Deeper items fall back to the
            // depth-0 template.
            Func<IWindowContext, View> template_wrapped = w => FrameCellControl.Wrap(w, template(w));
            for (var i = 0; i < 10; i++)
            {
                var i_copy = i;
                if (i == 0)
                    InternalUnifiedTemplateSelector.Add(type_item, i_copy, w => template_wrapped(w));
                else
                    InternalUnifiedTemplateSelector.Add(type_item, i_copy, w => new NestedLayout(w, i_copy, template_wrapped(w)));
            }
        }

        public static void Add<TItem>(Func<IWindowContext, View> template) => Add(typeof(TItem), template);

        /// <summary>
        /// This overload hands the depth to the template itself, without frame wrapping or
        /// NestedLayout.
        /// </summary>
        public static void Add(Type type_item, Func<IWindowContext, int, View> template)
        {
            for (var i = 0; i < 10; i++)
            {
                var i_copy = i;
                InternalUnifiedTemplateSelector.Add(type_item, i_copy, w => template(w, i_copy));
            }
        }

        public static void Add<TItem>(Func<IWindowContext, int, View> template) => Add(typeof(TItem), template);
    }
}

/*
 * Chooses a Xamarin.Forms DataTemplate for each list item from templates keyed by item type and
 * tree depth. Static Add fills a process-wide dictionary, and each instance copies it at
 * construction into its own templates, so registrations made later do not reach existing
 * instances. OnSelectTemplate first unwraps an Option and sends special list items to fixed cells.
 * It then tries the exact type at the item's depth, the exact type at depth 0, an assignable type
 * at that depth and an assignable type at depth 0. If none matches, it logs an error and falls
 * back to an empty cell.
 */
namespace ALVITIA.Framework
{
    using System;
    using System.Collections.Generic;
    using Forms;
    using Xamarin.Forms;

    public class InternalUnifiedTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Shared by all instances; a second Add for the same type and depth replaces the earlier
        /// factory.
        /// </summary>
        private static readonly Dictionary<(Type item, int depth), Func<IWindowContext, View>> _selectors_global = new Dictionary<(Type, int), Func<IWindowContext, View>>();

        private readonly Dictionary<(Type item, int depth), DataTemplate> _selectors = new Dictionary<(Type, int), DataTemplate>();

        private readonly IWindowContext _window_context;
        private readonly DataTemplate _templateOption;
        private readonly DataTemplate _templateEmpty;
        private readonly DataTemplate _templateEmptySmall;
        private readonly DataTemplate _templateEmptyMedium;
        private readonly DataTemplate _templateEmptyLarge;
        private readonly DataTemplate _templatePagePadding;
        private readonly DataTemplate _templateBottomPadding;
        private readonly DataTemplate _templateMessage;
        private IListControl _list_control;

        public InternalUnifiedTemplateSelector(IWindowContext window_context, IListControl list_control)
        {
            this._window_context = window_context;
            this._list_control = list_control;
            // Each template builds a new cell every time it is instantiated, bound to this
            // instance's window context.
            this._templateOption = new DataTemplate(() => this._transformAccordingToCellSettings(() => new SelectCellWithImage(window_context)));
            this._templateEmpty = new DataTemplate(() => this._transformAccordingToCellSettings(() => new EmptyCell(window_context)));
            this._templateEmptySmall = new DataTemplate(() => this._transformAccordingToCellSettings(() => new EmptySmallCell(window_context)));
            this._templateEmptyMedium = new DataTemplate(() => this._transformAccordingToCellSettings(() => new EmptyMediumCell(window_context)));
            this._templateEmptyLarge = new DataTemplate(() => this._transformAccordingToCellSettings(() => new EmptyLargeCell(window_context)));
            this._templatePagePadding = new DataTemplate(() => this._transformAccordingToCellSettings(() => new PagePaddingCell(window_context)));
            this._templateBottomPadding = new DataTemplate(() => this._transformAccordingToCellSettings(() => new PaddingBottomCell(window_context)));
            this._templateMessage = new DataTemplate(() => this._transformAccordingToCellSettings(() => new MessageCell(window_context)));
            // Copies the global registry as it stands now into per-instance templates.
            foreach (var ((type, depth), value) in _selectors_global)
            {
                var value_copy = value;
                this._selectors[(type, depth)] = new DataTemplate(() => this._transformAccordingToCellSettings(() => value_copy(window_context)));
            }
        }

        /// <summary>
        /// Every template's view passes through here; it currently just calls the factory and
        /// returns its view.
        /// </summary>
        private object _transformAccordingToCellSettings(Func<View> value_func) => value_func();

        public static void Add(Type type_item, int tree_depth, Func<IWindowContext, View> template) =>
            _selectors_global[(type_item, tree_depth)] = template;

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item != null)
            {
                // An Option with no "ITEM" value gets the option cell; otherwise selection
                // continues with the wrapped value in its place.
                if (item is Option option)
                {
                    var option_value = option["ITEM"];
                    if (option_value == null)
                        return this._templateOption;
                    item = option_value;
                }

                if (item is Item item_info)
                {
                    // Special markers are matched by type before any registry lookup, so a
                    // registration can never override them.
                    if (item_info is SpecialListItem.Message)
                        return this._templateMessage;
                    if (item_info is SpecialListItem.BottomPadding)
                        return this._templateBottomPadding;
                    if (item_info is SpecialListItem.PagePadding)
                        return this._templatePagePadding;
                    if (item_info is SpecialListItem.EmptySpaceSmall)
                        return this._templateEmptySmall;
                    if (item_info is SpecialListItem.EmptySpaceMedium)
                        return this._templateEmptyMedium;
                    if (item_info is SpecialListItem.EmptySpaceLarge)
                        return this._templateEmptyLarge;
                }

                var item_type = item.GetType();

                var indented_item = item as Item;
                // Objects that are not Items are looked up at depth 0.
                var tree_depth = indented_item == null ? 0 : indented_item.GetIndent();
                // Example: a Foo at indent 2 tries (Foo, 2), then (Foo, 0), then any registered
                // base type or interface of Foo at depth 2, then at depth 0.
                if (this._selectors.TryGetValue((item_type, tree_depth), out var template))
                    return template;
                if (this._selectors.TryGetValue((item_type, 0), out var template_value))
                    return template_value;

                // When several registered base types match, the first found in dictionary
                // enumeration order wins, and that order is not specified.
                foreach (var ((type, depth), value) in this._selectors)
                {
                    if (type.IsAssignableFrom(item_type) && depth == tree_depth)
                        return value;
                }

                foreach (var ((type, depth), value) in this._selectors)
                {
                    if (type.IsAssignableFrom(item_type) && depth == 0)
                        return value;
                }

                Log.Error($"DataTemplate not found for type: {item_type} and depth: {tree_depth}");
            }

			// Reached for a null item or when no template matched.
			return this._templateEmpty;
        }
    }
}

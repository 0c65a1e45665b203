using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    /// <summary>
    /// The flat list implementation: every entry's view is made from the item template at once
    /// and stacked in a scroll view (each in a ListCellWrapper_Flat that reports taps by index),
    /// inside a pull-to-refresh view.
    /// </summary>
    public sealed class ListControl_Flat : RefreshView, IListControl
    {
        private readonly StackLayout _stack;
        private readonly ScrollView _scroll_view;
        private IReadOnlyList<Item> _items = Array.Empty<Item>();
        private DataTemplate _item_template;
        private Item _selected_item;
        private double _saved_scroll_y;
        private bool _views_disposed;
        private int _last_appeared_index = -1;

        public ListControl_Flat()
        {
            _stack = new StackLayout { Spacing = 0 };
            _scroll_view = new ScrollView { Content = _stack };
            _scroll_view.Scrolled += (s, e) => _sendItemsAppearing();
            _scroll_view.SizeChanged += (s, e) => _sendItemsAppearing();
            Content = _scroll_view;
        }

        private ICommand _refresh_command;
        private bool _is_refreshing_set_by_code;

        /// <summary>
        /// Runs when the user pulls the list down; RefreshView would also run it when the code
        /// only shows the spinner (a search sets IsRefreshing), which would reload over the search.
        /// </summary>
        public ICommand RefreshCommand
        {
            get => _refresh_command;
            set
            {
                _refresh_command = value;
                Command = value == null ? null : new Command(p => { if (!_is_refreshing_set_by_code) value.Execute(p); });
            }
        }

        public new bool IsRefreshing
        {
            get => base.IsRefreshing;
            set
            {
                _is_refreshing_set_by_code = true;
                try { base.IsRefreshing = value; }
                finally { _is_refreshing_set_by_code = false; }
            }
        }

        public Command<ItemTappedEventArgs> ItemTappedCommand { get; set; }
        public Command<ItemVisibilityEventArgs> ItemAppearingCommand { get; set; }

        public IReadOnlyList<Item> GetItems() => _items;

        public void SetItemTemplate(DataTemplate value)
        {
            _item_template = value;
            _buildViews();
        }

        /// <summary>
        /// Shows the entries (a null source shows none); each entry's Index becomes its position.
        /// </summary>
        public void SetSource(IReadOnlyList<Item> value)
        {
            _items = value ?? Array.Empty<Item>();
            for (var i = 0; i < _items.Count; i++)
            {
                _items[i].Index = i;
            }
            _selected_item = null;
            _last_appeared_index = -1;
            _buildViews();
        }

        public void SendIndexTapped(int index)
        {
            if (index < 0 || index >= _items.Count)
            {
                return;
            }
            _selected_item = _items[index];
            ItemTappedCommand?.Execute(new ItemTappedEventArgs(null, _selected_item, index));
        }

        public void ClearSelection()
        {
            _selected_item = null;
        }

        public void ScrollTo(object item, int index_of_item, ScrollToPosition position, bool animated)
        {
            if (index_of_item >= 0 && index_of_item < _stack.Children.Count)
            {
                // Without a native scroller the request is never answered, so it is not awaited.
                _scroll_view.ScrollToAsync(_stack.Children[index_of_item], position, animated).Forget();
            }
        }

        /// <summary>
        /// Remembers the scroll position and releases the entries' views.
        /// </summary>
        public void SaveStateAndDisposeViews()
        {
            _saved_scroll_y = _scroll_view.ScrollY;
            _stack.Children.Clear();
            _views_disposed = true;
        }

        /// <summary>
        /// Rebuilds released views and scrolls back to the remembered position.
        /// </summary>
        public Task RestoreStateAsync()
        {
            if (_views_disposed)
            {
                _buildViews();
            }
            if (_saved_scroll_y > 0)
            {
                _scroll_view.ScrollToAsync(0, _saved_scroll_y, false).Forget();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// One option per entry that is not a spacer: the key is the entry's position, the title
        /// its option title or payload text.
        /// </summary>
        public IReadOnlyList<Option> GetOptions(OptionConversionParameters p = default)
        {
            return _items
                .Where(i => !(i is SpecialListItem))
                .Select(i => Option.From(i.Index.ToString(), (i as Option)?.Title ?? i.Payload?.ToString() ?? string.Empty))
                .ToList();
        }

        public void SendOptionSelected(OptionKey value)
        {
            if (int.TryParse(value.ToString(), out var index))
            {
                SendIndexTapped(index);
            }
        }

        private void _buildViews()
        {
            _stack.Children.Clear();
            _views_disposed = false;
            foreach (var item in _items)
            {
                var template = _item_template is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : _item_template;
                var view = template?.CreateContent() as View ?? new ContentView();
                view.BindingContext = item;
                _stack.Children.Add(new ListCellWrapper_Flat(this, item, view));
            }
            _sendItemsAppearing();
        }

        /// <summary>
        /// Reports each entry once as it comes into view: all entries up to the last one whose top
        /// lies inside the visible area (before the first layout, the first entry).
        /// </summary>
        private void _sendItemsAppearing()
        {
            if (ItemAppearingCommand == null || _items.Count == 0)
            {
                return;
            }
            var visible_bottom = _scroll_view.ScrollY + _scroll_view.Height;
            var last_visible = 0;
            for (var i = 1; i < _stack.Children.Count && _scroll_view.Height > 0; i++)
            {
                if (_stack.Children[i].Y <= visible_bottom)
                {
                    last_visible = i;
                }
            }
            while (_last_appeared_index < last_visible && _last_appeared_index < _items.Count - 1)
            {
                _last_appeared_index++;
                ItemAppearingCommand.Execute(new ItemVisibilityEventArgs(_items[_last_appeared_index].Payload, _last_appeared_index));
            }
        }
    }
}

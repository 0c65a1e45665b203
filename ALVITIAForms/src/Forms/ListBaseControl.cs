using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    /// <summary>
    /// Base of the list controls: shows its list implementation (_impl) with the window's item
    /// template selector and passes every list call on to it.
    /// </summary>
    public abstract class ListBaseControl : ContentView, IListControl
    {
        protected readonly IWindowContext _window_context;
        protected readonly IListControl _impl;

        protected ListBaseControl(IWindowContext window_context)
        {
            _window_context = window_context;
            var impl = new ListControl_Flat();
            _impl = impl;
            var selector = window_context.GetTemplateSelector();
            if (selector is IDataTemplateSelector list_aware_selector)
            {
                list_aware_selector.SetListControlImplementation(impl);
            }
            impl.SetItemTemplate(selector);
            Content = impl;
        }

        /// <summary>
        /// When the list has finished refreshing, the window's progress overlay that a list page
        /// starts as it appears (WindowProgressHandler.TokenIsRefreshing) ends too.
        /// </summary>
        public bool IsRefreshing
        {
            get => _impl.IsRefreshing;
            set
            {
                _impl.IsRefreshing = value;
                if (!value)
                {
                    _window_context.GetWindowProgressHandler().Stop(WindowProgressHandler.TokenIsRefreshing);
                }
            }
        }

        public ICommand RefreshCommand
        {
            get => _impl.RefreshCommand;
            set => _impl.RefreshCommand = value;
        }

        public Command<ItemTappedEventArgs> ItemTappedCommand
        {
            get => _impl.ItemTappedCommand;
            set => _impl.ItemTappedCommand = value;
        }

        public Command<ItemVisibilityEventArgs> ItemAppearingCommand
        {
            get => _impl.ItemAppearingCommand;
            set => _impl.ItemAppearingCommand = value;
        }

        public void SetSource(IReadOnlyList<Item> value) => _impl.SetSource(value);
        public IReadOnlyList<Item> GetItems() => _impl.GetItems();
        public void SetItemTemplate(DataTemplate value) => _impl.SetItemTemplate(value);
        public void ClearSelection() => _impl.ClearSelection();
        public void SendIndexTapped(int index) => _impl.SendIndexTapped(index);
        public void ScrollTo(object item, int index_of_item, ScrollToPosition position, bool animated) => _impl.ScrollTo(item, index_of_item, position, animated);
        public void SaveStateAndDisposeViews() => _impl.SaveStateAndDisposeViews();
        public Task RestoreStateAsync() => _impl.RestoreStateAsync();
        public IReadOnlyList<Option> GetOptions(OptionConversionParameters p = default) => _impl.GetOptions(p);
        public void SendOptionSelected(ALVITIA.Standard.OptionKey value) => _impl.SendOptionSelected(value);
    }
}

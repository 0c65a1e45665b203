using System.Threading.Tasks;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA
{
    /// <summary>
    /// The side menu of the retail app: the sections of the current page's menu definition, each
    /// with its title and one button per entry shown to the user; the entry of the open page is
    /// marked.
    /// </summary>
    public sealed class RetailMenuPage : MasterPage
    {
        private MenuDefinition _menu;
        private BasePageControl _page;

        public RetailMenuPage(IWindowContext window_context)
            : base(window_context)
        {
        }

        public override async Task SetPageAsync(BasePageControl new_page)
        {
            _page = new_page;
            await _renderAsync();
        }

        public override async Task SetMenuAsync(MenuDefinition menu)
        {
            _menu = menu;
            await _renderAsync();
        }

        private async Task _renderAsync()
        {
            var list = new StackLayout { Spacing = 5 };
            if (_menu != null)
            {
                foreach (var section in _menu.GetMenuSections())
                {
                    if (!string.IsNullOrEmpty(section.Title))
                    {
                        list.Children.Add(new TextControl(_window_context) { Text = section.Title.Translate(), FontAttributes = FontAttributes.Bold });
                    }
                    foreach (var item in section.MenuItems)
                    {
                        if (!item.IsValid || !await item.ShouldBeShownInMenuAsync())
                        {
                            continue;
                        }
                        var is_open = _page != null && item.EqualsPageType(_page.PageType);
                        list.Children.Add(new TextButton(_window_context)
                        {
                            Text = (is_open ? "> " : string.Empty) + item.Title.Translate(),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            ClickedCommand = new Command(() => item.SendTapped()),
                        });
                    }
                }
            }
            _layout.Children.Clear();
            _layout.Children.Add(new ScrollView { Content = list });
        }
    }
}

using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// A shop's start page: its name, address and phone, and a button to its master data. The
    /// shop's menu leads to its lists (POS tools, products, visits, ...).
    /// </summary>
    [DefaultPagePermissions("shop-appuser")]
    public sealed class ShopPage : PageControl
    {
        private readonly ShopModel _shop;

        public ShopPage(IWindowContext window_context, ShopModel shop)
            : base(window_context, shop?.shop_name ?? "#shop")
        {
            _shop = shop;
            var layout = new StackLayout { Padding = new Thickness(10), Spacing = 10 };
            layout.Children.Add(new TextControl(window_context) { Text = shop?.shop_name ?? string.Empty, FontAttributes = FontAttributes.Bold });
            layout.Children.Add(new TextControl(window_context)
            {
                Text = string.Join("\n", shop?.shop_name_more, shop?.shop_addr_street, (shop?.shop_addr_zip + " " + shop?.shop_addr_city).Trim(), shop?.shop_phone).Trim(),
                LineBreakMode = LineBreakMode.WordWrap,
            });
            layout.Children.Add(new TextButton(window_context)
            {
                Text = "#shop master data".Translate(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ClickedCommand = new Command(() => _window_context.GetNavigation().NavigateTo(new ShopEditPage(_window_context, EditPageMode.Edit, _shop))),
            });
            Content = new ScrollView { Content = layout };
        }

        public override async Task<MenuDefinition> GetMenuAsync()
        {
            return await MenuDefinition_Shop.GetAsync(_window_context, _shop);
        }
    }
}

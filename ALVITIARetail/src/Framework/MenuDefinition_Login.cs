/*
 * Builds the side menu shown for login: a section titled with the application's short title,
 * holding a login page entry and a re-authenticate entry, followed by every section of the help
 * menu for the same window context. Instances are cached per window context id in the same way as
 * the help menu, and initialization is awaited on each GetAsync call.
 */
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Standard;
using Xamarin.Forms;
using MenuItem = ALVITIA.Forms.MenuItem;

namespace ALVITIA.Framework
{
    public sealed class MenuDefinition_Login : MenuDefinition
    {
        public static async Task<MenuDefinition_Login> GetAsync(IWindowContext window_context)
        {
            var ret = _cache.Get(window_context.Wrapper, window_context.GetId(), () => new MenuDefinition_Login(window_context));
            await ret.InitializeAsync();
            return ret;
        }

        private MenuDefinition_Login(IWindowContext window_context) : base(window_context)
        {
        }

        protected override async Task _initializeAsync()
        {
            var section = new SideMenuSection()
            {
                Title = global::Platform.ApplicationDetails.AppTitleShort
            };
            _menu_sections.Add(section);

            section.MenuItems.Add(new MenuItem(_window_context, "login", "#login", typeof(LoginPage), () => new LoginPage(_window_context), AssetsSyvonex.FONT_ICON_KEY));
            // This entry is built from a Command rather than a page type and factory; its action
            // calls LogoutHelper.Reauthenticate for this window.
            section.MenuItems.Add(new MenuItem(_window_context, "reauthenticate", "#re-authenticate", new Command(() => LogoutHelper.Reauthenticate(_window_context)), AssetsSyvonex.FONT_ICON_LOGOUT_BLACK, null));

            // The help sections are added after the login section, so they appear below it in the
            // menu.
            _menu_sections.AddRange((await MenuDefinition_Help.GetAsync(_window_context)).GetMenuSections());
        }

        #region Cache

        private static readonly AtomicCache<long, MenuDefinition_Login> _cache = AtomicCache.Create<long, MenuDefinition_Login>();

        #endregion

        public object Identifier => "MenuDefinition_Login";

        public override bool ShouldShowIconTime() => false;
        public override bool ShouldShowSearchbar() => false;
    }
}

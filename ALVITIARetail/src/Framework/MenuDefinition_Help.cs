/*
 * Builds the help side menu: one section titled with the help translation key, with entries for
 * support, license, privacy policy and imprint. GetAsync takes an instance for the window
 * context's id from a static cache and awaits its initialization, which fills _menu_sections
 * through _initializeAsync. The search bar and the time icon are switched off for this menu, and
 * the login menu appends these sections to its own.
 */
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;
using Xamarin.Forms;
using MenuItem = ALVITIA.Forms.MenuItem;

namespace ALVITIA.Framework
{
    public sealed class MenuDefinition_Help : MenuDefinition
    {
        /// <summary>
        /// The factory lambda builds the instance when the cache needs one. InitializeAsync is
        /// awaited on every call, including for an instance taken from the cache.
        /// </summary>
        public static async Task<MenuDefinition_Help> GetAsync(IWindowContext window_context)
        {
            var ret = _cache.Get(window_context.Wrapper, window_context.GetId(), () => new MenuDefinition_Help(window_context));
            await ret.InitializeAsync();
            return ret;
        }

        private MenuDefinition_Help(IWindowContext window_context) : base(window_context)
        {
        }

        protected override Task _initializeAsync()
        {
            var section = new SideMenuSection()
            {
                Title = "#help"
            };
            _menu_sections.Add(section);

            // Only the support entry is given an OpenMode, so it opens as a dialog; the other
            // three entries are added without one.
            section.MenuItems.Add(new MenuItem(_window_context, "help", "#help", typeof(HelpSupportDialog), () => new HelpSupportDialog(_window_context), AssetsSyvonex.FONT_ICON_HELP_OUTLINE_BLACK)
            {
                OpenMode = MenuItemOpenMode.Dialog
            });
            section.MenuItems.Add(new MenuItem(_window_context, "license", "#license", typeof(HelpLicensePage), () => new HelpLicensePage(_window_context), AssetsSyvonex.FONT_ICON_SETTINGS_BLACK));
            section.MenuItems.Add(new MenuItem(_window_context, "privacy_policy", "#privacy policy", typeof(LegalListPage), () => new LegalListPage(_window_context, LegalType.PRIVACY), AssetsSyvonex.FONT_ICON_LOCK_OPEN_BLACK));
            section.MenuItems.Add(new MenuItem(_window_context, "imprint", "#imprint", typeof(HelpImprintPage), () => new HelpImprintPage(_window_context), AssetsSyvonex.FONT_ICON_INFO_OUTLINE_BLACK));

            return Task.CompletedTask;
        }

        #region Cache

        private static readonly AtomicCache<long, MenuDefinition_Help> _cache = AtomicCache.Create<long, MenuDefinition_Help>();

        #endregion

        public object Identifier => "MenuDefinition_Help";

        public override bool ShouldShowSearchbar() => false;

        public override bool ShouldShowIconTime() => false;
    }
}

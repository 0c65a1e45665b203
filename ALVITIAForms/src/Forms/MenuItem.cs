/*
 * One menu entry that either opens a page or dialog built by a factory, or runs a command.
 * SendTapped drops taps within 500 ms of the last accepted one and asks the window context whether
 * a menu may open. It then runs the command or navigates according to OpenMode, and shows failures
 * in a message box. ShouldBeShownInMenuAsync decides visibility from a custom predicate or the
 * permission service.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    /// <summary>
    /// OptIn JSON: none of the members shown are marked for serialization.
    /// </summary>
    [JsonObject( MemberSerialization.OptIn )]
    public sealed class MenuItem
    {
        private readonly IWindowContext _window_context;
        private readonly string _title;
        private readonly string _id;
        private readonly PageSecurityInfo _permission_info;
        private readonly Func<BasePageControl> _page_func;
        private readonly Command _tapped_command;
        private readonly FontIcon _font_icon;
        private readonly Func<bool> _is_visible_func;
        private readonly MenuFavoriteMode _favorite_mode;

        public string Title => _title;
        public string Id => _id;
        public PageSecurityInfo PermissionInfo => _permission_info;
        /// <summary>
        /// Falls back to the default PageType when there is no permission info.
        /// </summary>
        public PageType PageType => _permission_info?.PageType ?? default(PageType);
        public Func<BasePageControl> PageFunc => _page_func;
        public Command TappedCommand => _tapped_command;
        public FontIcon FontIcon => _font_icon;
        public Func<bool> IsVisibleFunc => _is_visible_func;
        public MenuFavoriteMode DefaultFavoriteMode => _favorite_mode;

        public string TargetPageAclName;
        public MenuItemOpenMode OpenMode;

        /// <summary>
        /// Starts at DateTime's default value and holds the time of the last tap that passed the
        /// double-click check.
        /// </summary>
        private DateTime _last_time_clicked;

        public Wrapper Wrapper => _window_context.Wrapper;


        // navigate to a Page
        public MenuItem( IWindowContext window_context, string id, string title, Type page_type, Func<BasePageControl> page_func, FontIcon font_icon, PageType page_type_name = default, MenuFavoriteMode favorite_mode = MenuFavoriteMode.Undefined, Func<bool> is_visible_func = null )
        {
            _window_context = window_context;

            _id = id ?? string.Empty;
            _title = title ?? string.Empty;
            // An explicit page_type_name wins; a default one is replaced by a PageType built from
            // page_type.
            _permission_info = PageSecurityInfo.From( page_type, (page_type_name.IsDefault is false) ? page_type_name : new PageType( page_type ) );
            _page_func = page_func;
            _font_icon = font_icon;
            _is_visible_func = is_visible_func;
            _favorite_mode = favorite_mode;
        }

        // simple action
        public MenuItem( IWindowContext window_context, string id, string title, Command tapped_command, FontIcon font_icon, Type page_type = null )
        {
            _window_context = window_context;

            _id = id ?? string.Empty;
            _title = title ?? string.Empty;
            // This constructor leaves the page factory and visibility predicate unset, so IsValid
            // depends on the command being non-null.
            _tapped_command = tapped_command;
            _font_icon = font_icon;
            _permission_info = PageSecurityInfo.From( page_type, new PageType( page_type ) );
        }

        public void SendTapped()
        {
            DateTime now = DateTime.UtcNow;
            if ( _last_time_clicked.IsNotNull() )
            {
                // With taps 300 ms apart, the second is ignored and does not reset the clock, so a
                // third tap at 600 ms (600 after the first) goes through.
                if ( (now - _last_time_clicked).TotalMilliseconds < 500 )
                {
                    // protect against double clicks
                    return;
                }
            }

            // The time is recorded before the CanOpenMenu check, so a tap refused there still
            // blocks taps for the next 500 ms.
            _last_time_clicked = now;

            if ( _window_context.CanOpenMenu() is false )
                return;
            
            // A command takes priority over the page factory, and StartNavigationProgress is only
            // called on the navigation path.
            if ( TappedCommand != null )
            {
                TappedCommand?.Execute( null );
            }
            else
            {
                try
                {
                    // This call sits inside the try, so any exception from it, the page factory or
                    // the navigation is caught, logged and shown to the user.
                    BasePageControl.StartNavigationProgress( _window_context );

                    switch ( OpenMode )
                    {
                        case MenuItemOpenMode.Page:
                            {
                                Log.Debug( $"navigate to page: {this._permission_info} (from MenuItem)" );
                                var page = PageFunc.Invoke();
                                _window_context.GetNavigation().NavigateTo( page );
                            }
                            break;

                        case MenuItemOpenMode.Dialog:
                            {
                                Log.Debug( $"navigate to dialog: {this._permission_info} (from MenuItem)" );
                                var page = PageFunc.Invoke() as DialogControl;
                                _window_context.GetNavigation().OpenDialog( page );
                            }
                            break;
                    }
                }
                catch ( Exception e )
                {
                    Log.Error( $"Error on menu navigate: {e}" );
                    Dialogs.OpenMessageBox( _window_context, e );
                }
            }
        }


        /// <summary>
        /// Valid when the item can navigate, meaning it has permission info plus a page factory, or
        /// when it has a command.
        /// </summary>
        public bool IsValid => (_permission_info is not null && PageFunc is not null) || TappedCommand is not null;
        
        public async Task<bool> ShouldBeShownInMenuAsync()
        {
            // Without permission info the item is always shown. Otherwise a visibility predicate,
            // when given, decides alone and the permission service is not asked.
            if ( this._permission_info is null )
                return true;

            if ( this.IsVisibleFunc is not null )
                return this.IsVisibleFunc();
                        
            // Otherwise the item shows only when read access for its permission info is granted.
            var access = this.Wrapper.Get<IControlPermissionsService>().GetPermissions( this._permission_info );
            if ( await access.ReadAsync() )
                return true;

            return false;
        }

        public bool EqualsPageType( PageType other_page_type )
        {
            return other_page_type == this._permission_info?.PageType;
        }


        public override string ToString()
        {
            return $"[MenuItem: Id={Id}, Title={Title}, FontIcon={this.FontIcon}, PageSecurityInfo={_permission_info}, IsValid={IsValid}]";
        }
    }
}

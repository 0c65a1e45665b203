/*
 * Base page for the master side. Its constructor builds a MasterLayout holding a toolbar from
 * IToolbarService above a padded Grid, then sets background colors by platform and master
 * behavior. It forwards orientation and history changes to the toolbar, and subclasses supply how
 * a page and a menu are set.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public abstract class MasterPage : ContentPage, IWindowContextReference
    {
        protected readonly IWindowContext _window_context;
        private readonly BaseMasterToolbar _toolbar;
        private readonly MasterLayout _masterlayout;
        protected readonly Grid _layout;

        public Wrapper _wrapper => _window_context.Wrapper;
        public Wrapper Wrapper => _window_context.Wrapper;


        protected MasterPage( IWindowContext window_context )
        {
            _window_context = window_context;

            Title = "menu";
            BackgroundColor = AppStyleBase.PageBackgroundColor;

            // The toolbar comes from the wrapper's IToolbarService, so which BaseMasterToolbar
            // subclass appears depends on that service.
            _toolbar = this.Wrapper.Get<IToolbarService>().CreateMasterToolbar( window_context );
            _masterlayout = new MasterLayout( window_context );
            _layout = new Grid() { Padding = new Thickness( 10, 10, 10, 0 ), RowSpacing = 5, ColumnSpacing = 5 };

            // Insertion order does not decide placement, because MasterLayout positions its
            // children by type.
            _masterlayout.Children.Add( _toolbar );
            _masterlayout.Children.Add( _layout );

            Content = _masterlayout;

            // Must run after _masterlayout and _layout exist, since it colors both.
            _fix_background();
        }

        IWindowContext IWindowContextReference.GetWindowContext() => _window_context;

        protected override bool OnBackButtonPressed()
        {
            _window_context?.SendBackPressed();
            // Returning true marks the hardware back press as handled, so the default navigation
            // does not run and the window context deals with it instead.
            return true;
        }


        private void _fix_background()
        {
            // On iOS the page and grid take the menu color and the layout takes the darker toolbar
            // color. Elsewhere, popover mode uses the page background and other modes use the menu
            // color, and the layout copies whichever color the page got.
            if ( global::Platform.Is( OperatingSystem.iOS ) )
            {
                _layout.BackgroundColor = AppStyleBase.MenuColor;
                BackgroundColor = AppStyleBase.MenuColor;
            }
            else if ( _window_context.IsMasterBehaviorPopover() )
            {
                BackgroundColor = AppStyleBase.PageBackgroundColor;
            }
            else
            {
                BackgroundColor = AppStyleBase.MenuColor;
            }

            _masterlayout.BackgroundColor = global::Platform.Is( OperatingSystem.iOS ) ? AppStyleBase.ToolbarBackgroundColorDarker : BackgroundColor;
        }

        public abstract Task SetPageAsync( BasePageControl new_page );

        public abstract Task SetMenuAsync( MenuDefinition menu );

        public void SendDeviceOrientationChanged( DeviceOrientation device_orientation )
        {
            _toolbar.SendDeviceOrientationChanged( device_orientation );
        }

        public void SendHistoryChanged( ImmutableArray<BasePageControl> history )
        {
            _toolbar.SendHistoryChanged( history );
        }
    }
}

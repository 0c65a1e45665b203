/*
 * A toolbar button that shows the sync state and opens the sync page when tapped. It subscribes to
 * SyncStateService.StateChanged and applies the current state once at construction. Every update
 * is moved to the main thread, where the label text, the button size and the glyph are set from
 * the new state. SyncIconLayout places the glyph and a small overlaid label, shrinking the glyph
 * whenever the label has text.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Forms.Assets;
using ALVITIA.Logging;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class SyncIcon : IconButton
    {
        /// <summary>
        /// Chosen once in the constructor; it selects the white or black variant of every glyph
        /// that _updateIcon sets.
        /// </summary>
        public bool _use_white_icons;
        private readonly TextControl _label;
        private readonly SyncIconLayout _layout;

        public SyncIcon( IWindowContext window_context, bool use_white_icons ) : base( window_context, true )
        {
            _use_white_icons = use_white_icons;
            // Sets the no-flags glyph before the layout is built, so the icon control already has
            // content when it is handed to SyncIconLayout.
            _updateIcon( default );

            _updateSize( true );
            BackgroundColorNormal = AppStyle.ToolbarBackgroundColor;

            var label = new TextControl( window_context );
            label.FontSize = Math.Max( 8, AppStyle.ToolbarFontSize * 0.5 );
            label.TextColorNormal = use_white_icons ? Color.White : Color.Black;
            _label = label;

            // The label must exist before this line because the layout adds it as a child.
            _layout = new SyncIconLayout( window_context, _control_icon, _label );
            FillControl = _layout;

            var state_service = Wrapper.Get<SyncStateService>();
            state_service.StateChanged += ( s, e ) => _handleStateChanged( e.NewState );
            // Applies the state that is current now, since StateChanged fires only on later
            // changes.
            _handleStateChanged( state_service.CurrentState );

            ClickedCommand = new Command( () =>
            {
                // The page-disabled flag is read fresh on each tap rather than cached. While it is
                // set, a message box is shown and no navigation happens.
                if ( ( _wrapper.Get<SyncStateService>().CurrentState.Flags & SyncStateFlags.SyncPageDisabled ) ==
                     SyncStateFlags.SyncPageDisabled )
                {
                    Dialogs.OpenMessageBox( _window_context, "#sync online mode is running".Translate() );
                    return;
                }

                if ( window_context.CanOpenMenu() )
                {
                    window_context.GetNavigation()
                        .NavigateTo( SyncPage.Get( window_context ), NavigationFlags.None );
                }
            } );
        }

        private Wrapper _wrapper => _window_context.Wrapper;

        /// <summary>
        /// The checks run in a fixed order, so the first matching flag wins: Starting, then
        /// Running, RecentlyDone and Error. For example, Running|Error shows the upload glyph. Zero
        /// flags shows the plain sync glyph, and any other nonzero set shows the plain cloud glyph.
        /// </summary>
        private void _updateIcon( SyncStateFlags flags )
        {
            if( flags == 0 )
            {
                FontIcon = _use_white_icons ? AssetsSyvonex.FONT_ICON_SYNC_WHITE : AssetsSyvonex.FONT_ICON_SYNC_BLACK;
            }
            else if( ( flags & SyncStateFlags.Starting ) == SyncStateFlags.Starting )
            {
                FontIcon = _use_white_icons ? AssetsSyvonex.FONT_ICON_CLOUD_QUEUE_WHITE : AssetsSyvonex.FONT_ICON_CLOUD_QUEUE_BLACK;
            }
            else if( ( flags & SyncStateFlags.Running ) == SyncStateFlags.Running )
            {
                FontIcon = _use_white_icons ? AssetsSyvonex.FONT_ICON_CLOUD_UPLOAD_WHITE : AssetsSyvonex.FONT_ICON_CLOUD_UPLOAD_BLACK;
            }
            else if( ( flags & SyncStateFlags.RecentlyDone ) == SyncStateFlags.RecentlyDone )
            {
                FontIcon = _use_white_icons ? AssetsSyvonex.FONT_ICON_CLOUD_DONE_WHITE : AssetsSyvonex.FONT_ICON_CLOUD_DONE_BLACK;
            }
            else if( ( flags & SyncStateFlags.Error ) == SyncStateFlags.Error )
            {
                FontIcon = _use_white_icons ? AssetsSyvonex.FONT_ICON_SYNC_PROBLEM_WHITE : AssetsSyvonex.FONT_ICON_SYNC_PROBLEM_BLACK;
            }
            else
            {
                FontIcon = _use_white_icons ? AssetsSyvonex.FONT_ICON_CLOUD_WHITE : AssetsSyvonex.FONT_ICON_CLOUD_BLACK;
            }
        }

        /// <summary>
        /// The width is the toolbar height plus half the margin. With a toolbar height of 50, a
        /// phone gets 50 + (-20/2) = 40 and other devices get 60. At full size the icon size is 50
        /// and the font 35. Compact mode uses (int)(50*0.6) = 30 and a font of 20.
        /// </summary>
        private void _updateSize( bool full_size )
        {
            var ws_margin = Device.Idiom == TargetIdiom.Phone ? -20 : 20;

            if( full_size )
            {
                SizeRequest = AppStyle.ToolbarHeight;
                WidthRequest = AppStyle.ToolbarHeight + ws_margin / 2;
                FontSize = AppStyle.ToolbarHeight * 0.7;
            }
            else
            {
                SizeRequest = (int)( AppStyle.ToolbarHeight * 0.6 );
                WidthRequest = AppStyle.ToolbarHeight + ws_margin / 2;
                FontSize = AppStyle.ToolbarHeight * 0.4;
            }
        }

        private void _handleStateChanged( SyncState new_state )
        {
            // State changes may come from any thread, so all control updates are posted to the
            // main thread.
            Device.BeginInvokeOnMainThread( () =>
                {
                    try
                    {
                        ALVITIA.Forms.Properties.DeclarationScope.IsVisible[ this ] = true;
                        _label.Text = new_state.Text;
                        _layout.ForceLayout();
                        // Full size is used only when the text is empty; any label text switches
                        // to the compact size.
                        _updateSize( string.IsNullOrEmpty( new_state.Text ) );
                        _updateIcon( new_state.Flags );
                    }
                    catch( Exception t )
                    {
                        // If an update fails, the button is hidden and the error logged. The next
                        // successful update makes it visible again.
                        ALVITIA.Forms.Properties.DeclarationScope.IsVisible[ this ] = false;
                        Log.Error( t );
                    }
                } );
        }
    }

    public sealed class SyncIconLayout : Layout<View>
    {
        private readonly IWindowContext _window_context;
        private readonly IconControl _control_icon;
        private readonly TextControl _label;

        public SyncIconLayout( IWindowContext window_context, IconControl control_icon, TextControl label )
        {
            _window_context = window_context;
            _control_icon = control_icon;
            _label = label;

            Children.Add( control_icon );
            Children.Add( label );
        }

        /// <summary>
        /// Children are placed from 0,0, not from the x and y passed in. With a 50x50 area and
        /// text, the glyph takes 35x35 at the top left. The label is always placed at (20,20) with
        /// a size of 30x30, overlapping the glyph's lower right, even when it is empty.
        /// </summary>
        protected override void LayoutChildren( double x, double y, double width, double height )
        {
            if( string.IsNullOrEmpty( _label.Text ) )
            {
                _control_icon.Layout( new Rectangle( 0.0, 0.0, width, height ) );
            }
            else
            {
                _control_icon.Layout( new Rectangle( 0.0, 0.0, width * 0.7, height * 0.7 ) );
            }

            _label.Layout( new Rectangle( width * 0.4, height * 0.4, width * 0.6, height * 0.6 ) );
        }
    }
}

/*
 * Shows a toolbar bell whose glyph follows the app's notification state and opens the notification
 * list when tapped. The control registers with AppNotificationService only while it has a parent.
 * Each state change the service reports swaps the glyph on the main thread. The white or dark
 * glyph set is chosen once, at construction.
 */
using ALVITIA.Standard;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Forms.Properties;
using System.Threading.Tasks;

namespace ALVITIA.Framework
{
    /// <summary>
    /// A custom iconbutton to create an icon with different style depending on AppNotificationState
    /// </summary>
    public sealed class NotificationIcon : IconButton, IAppNotificationStateListener
    {
        /// <summary>
        /// Should the button use white icons or dark icons
        /// </summary>
        public bool _use_white_icons;

        /// <summary>
        /// Create a notification icon button
        /// </summary>
        public NotificationIcon(IWindowContext window_context, bool use_white_icons) : base(window_context, true)
        {
            _use_white_icons = use_white_icons;

            int bell_addition = Device.Idiom == TargetIdiom.Phone ? 0 : 20;

            FontIcon = _use_white_icons ? AssetsSyvonex.FONT_ICON_NOTIFICATIONS_NONE_WHITE : AssetsSyvonex.FONT_ICON_NOTIFICATIONS_NONE_BLACK;
            SizeRequest = AppStyle.ToolbarHeight;
            // Integer division adds 10 on non-phone idioms, so a toolbar height of 44 gives a
            // width of 54; on phones the width equals the height.
            WidthRequest = AppStyle.ToolbarHeight + bell_addition / 2;
            BackgroundColorNormal = AppStyle.ToolbarBackgroundColor;
            FontSize = AppStyle.ToolbarHeight * 0.7;

            ClickedCommand = new Command(() =>
            {
                // When the window context refuses to open menus, the tap does nothing.
                if (window_context.CanOpenMenu())
                {
                    window_context.GetNavigation().NavigateTo(new AppNotificationListPage(window_context));
                }
            });
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // A null Parent means the control was detached, so it stops listening and the service
            // no longer calls a control that has left the visual tree.
            if(Parent != null)
            {
                _wrapper.Get<AppNotificationService>().AddListener(this);
            }
            else
            {
                _wrapper.Get<AppNotificationService>().RemoveListener(this);
            }
        }

        async Task IAppNotificationStateListener.AppNotificationStateChangedAsync(AppNotificationState state)
        {
            bool is_visible = state == AppNotificationState.SOME_NEW;

            // Awaiting the wait on a background task keeps it off the caller's thread; UI changes
            // are then marshalled back to the main thread.
            await Task.Run(async () =>
            {
                if (global::Platform.IsNot(UserInterface.MAC)) //otherwise console log is spammed
                {
                    await Task.Delay(1000);
                }
                await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(() =>
                {
                    // Visibility is true only for SOME_NEW, so the bell hides once everything is
                    // seen.
                    DeclarationScope.IsVisible[this] = is_visible;

                    try
                    {
                        switch (state)
                        {
                            case AppNotificationState.SOME_NEW:
                                FontIcon = _use_white_icons ? AssetsSyvonex.FONT_ICON_NOTIFICATIONS_ACTIVE_ORANGE_LIGHT : AssetsSyvonex.FONT_ICON_NOTIFICATIONS_ACTIVE_BLACK; break;
                            case AppNotificationState.ALL_SEEN:
                            // Any state other than SOME_NEW falls back to the empty-bell glyph.
                            default:
                                FontIcon = _use_white_icons ? AssetsSyvonex.FONT_ICON_NOTIFICATIONS_NONE_WHITE : AssetsSyvonex.FONT_ICON_NOTIFICATIONS_NONE_BLACK; break;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Log.Error(ex);
                    }
                });
            });
        }
    }
}

/*
 * Tears down a signed-in session at several depths, from a plain logout to a full process restart.
 * The async variants reset references, empty the menu, clear navigation history and zero the
 * last-login timestamp, then move to a login page or to the build's first page. The Wrapper-only
 * variants clear settings, users and language, then restart or exit the app. Each void method
 * starts its async counterpart without awaiting it.
 */
using System;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
  public static class LogoutHelper
  {
    /// <summary>
    /// Returns at once and the logout runs in the background, so callers get no signal of when it
    /// has finished.
    /// </summary>
    public static void Logout (IWindowContext window_context)
    {
      Tasks.Forget (LogoutAsync (window_context));
    }

    public static async Task LogoutAsync (IWindowContext window_context)
    {
      Log.Information ("LOGOUT");

      var wrapper = window_context.Wrapper;
      Reference.Reset (wrapper);
      await window_context.SetMenuAsync (MenuDefinition.GetEmpty (window_context), false);
      await window_context.GetNavigation ().ClearHistoryAsync ();
      wrapper.Settings ().Set (FrameworkSettings.TimestampLastLogin, (long)0);

      // This is read after the resets above, so it relies on CurrentUser surviving them;
      // LogoutAsync never replaces it with an empty user, which lets the tracking event carry the
      // outgoing user's ids, names, roles and companies.
      var user = window_context.Wrapper.AuthenticationDetails.CurrentUser;
      TrackingService.Track (TrackingState.Unspecified, new object[] {
        "LOGOUT",
        user.user_ids,
        user.user_names,
        user.Roles.Join (","),
        user.user_companies.Join (","),
        user.user_guid });

      // ClearHistory on this final navigation keeps the signed-out pages out of the back stack.
      await window_context.GetNavigation ().NavigateToAsync (new LoginPage (window_context), NavigationFlags.ClearHistory);
    }

    public static void Reauthenticate (IWindowContext window_context)
    {
      Tasks.Forget (ReauthenticateAsync (window_context));
    }

    /// <summary>
    /// This is a deeper reset than LogoutAsync. Besides the shared steps, it wipes the stored user
    /// rows, clears the cluster option, the TimeIsTime flag, both users and the language, and ends
    /// on the build's first page instead of the login page.
    /// </summary>
    public static async Task ReauthenticateAsync (IWindowContext window_context)
    {
      Log.Information ("REAUTHENTICATE");

      var wrapper = window_context.Wrapper;
      // Show dummy page first
      await window_context.GetNavigation ().NavigateToAsync (new LogoutDummyPage (window_context, "#please wait"), NavigationFlags.ClearHistory);

      // Wipe user table.
      Database.Of (wrapper).GetPersistentConnection ().ResetTable (typeof (UserModel));

      Reference.Reset (wrapper);
      await window_context.SetMenuAsync (MenuDefinition.GetEmpty (window_context), false);
      await window_context.GetNavigation ().ClearHistoryAsync ();
      wrapper.Settings ().Set (FrameworkSettings.TimestampLastLogin, (long)0);
      wrapper.Settings ().Set (FrameworkSettings.ServerClusterOption, string.Empty);
      wrapper.Settings ().Set (FrameworkSettings.TimeIsTimeEnabled, false);
      // Both the current and the device user become empty users, whereas LogoutAsync leaves them
      // in place.
      wrapper.AuthenticationDetails.CurrentUser = User.Empty (wrapper);
      wrapper.AuthenticationDetails.DeviceUser = User.Empty (wrapper);
      wrapper.SetLanguage (string.Empty);
      // This is not awaited and runs as the last step, after all state has been cleared.
      BuildConfig.Instance.NavigateToFirstPage (window_context);
    }

    /// <summary>
    /// Placeholder page that replaces the navigation history before the user table is wiped.
    /// </summary>
    public sealed class LogoutDummyPage : BasePageControl
    {
      public LogoutDummyPage (IWindowContext window_context, string title) : base (window_context, title)
      {
      }
    }

    /// <summary>
    /// Needs only the Wrapper and runs the same steps as ResetConfig, differing only in its log
    /// tag; it ends by restarting the process rather than navigating.
    /// </summary>
    public static void ReassignGuid (Wrapper wrapper)
    {
      Log.Information ("REASSIGN_GUID");

      wrapper.Settings ().Set (FrameworkSettings.TimestampLastLogin, (long)0);
      wrapper.Settings ().Set (FrameworkSettings.ServerClusterOption, string.Empty);
      wrapper.AuthenticationDetails.CurrentUser = User.Empty (wrapper);
      wrapper.AuthenticationDetails.DeviceUser = User.Empty (wrapper);
      wrapper.SetLanguage (string.Empty);
      // Restart reports failure by returning false, and in that case the app exits instead.
      if (!Platform.Restart ()) {
        Platform.Exit ();
      }
    }

    public static void ResetConfig (Wrapper wrapper)
    {
      Log.Information ("RESET_CONFIG");

      wrapper.Settings ().Set (FrameworkSettings.TimestampLastLogin, (long)0);
      wrapper.Settings ().Set (FrameworkSettings.ServerClusterOption, string.Empty);
      wrapper.AuthenticationDetails.CurrentUser = User.Empty (wrapper);
      wrapper.AuthenticationDetails.DeviceUser = User.Empty (wrapper);
      wrapper.SetLanguage (string.Empty);
      if (!Platform.Restart ()) {
        Platform.Exit ();
      }
    }

    public static void AfterResetPassword (IWindowContext window_context)
    {
      Tasks.Forget (AfterResetPasswordAsync (window_context));
    }

    /// <summary>
    /// Works like LogoutAsync, but it also disables TimeIsTime, records no tracking event and
    /// leaves both users untouched.
    /// </summary>
    public static async Task AfterResetPasswordAsync (IWindowContext window_context)
    {
      Log.Information ("AFTER_RESET_PASSWORD");

      var wrapper = window_context.Wrapper;
      Reference.Reset (wrapper);
      await window_context.SetMenuAsync (MenuDefinition.GetEmpty (window_context), false);
      await window_context.GetNavigation ().ClearHistoryAsync ();
      wrapper.Settings ().Set (FrameworkSettings.TimestampLastLogin, (long)0);
      wrapper.Settings ().Set (FrameworkSettings.TimeIsTimeEnabled, false);

      await window_context.GetNavigation ().NavigateToAsync (new LoginPage (window_context), NavigationFlags.ClearHistory);
    }
  }
}

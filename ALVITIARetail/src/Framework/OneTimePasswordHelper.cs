/*
 * Gates an action behind a daily one-time password derived from the current date, with an optional
 * bypass for users holding the root, app-admin or app-debug role. The password is recomputed from
 * the date on each check, so no state is stored. GateWithDialog opens the entry dialog over the
 * current page. GateWithPage returns a blank page that opens the dialog shortly after the page
 * appears and navigates back once the dialog closes.
 */
using System;
using System.Threading.Tasks;
using ALVITIA.Crypto;
using ALVITIA.Forms;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
  public static class OneTimePasswordHelper
  {
    /// <summary>
    /// Formats the date zero-padded as year-month-day, so month 3 becomes 03, hashes it with SHA256
    /// through the registered crypto service and keeps the first six characters.
    /// </summary>
    public static string GetCurrentOneTimePassword (IWindowContext window_context)
    {
      var today = Date.Today;
      var word = string.Format ("{0:D4}-{1:D2}-{2:D2}", today.Year, today.Month, today.Day);
      var hash = window_context.Wrapper.Get<ICryptographyService> ().SHA256 (word);
      var password = hash.Substring (0, 6);
      return password;
    }

    public static void GateWithDialog (IWindowContext window_context, bool allow_root, Action handle_ok)
    {
      // The role check and the dialog both run on the main thread, so callers may invoke this from
      // any thread.
      MainThread.Of (window_context.Wrapper).BeginInvokeOnMainThread (() => {
        if (allow_root && window_context.Wrapper
          .AuthenticationDetails.CurrentUser.HasRole ("root", "app-admin", "app-debug")) {
          handle_ok ();
          return;
        }
        var dialog = new EntryDialog (window_context, "One Time Password", "Enter password:", string.Empty, "OK", "Cancel");
        dialog.Done += (s, e) => {
          // Cancel is compared as an empty entry. Both sides are trimmed and lowercased, and on a
          // mismatch handle_ok is simply not called.
          string password = e.IsAccepted ? e.Input : string.Empty;
          if (GetCurrentOneTimePassword (window_context)?.Trim ().ToLower () == password?.Trim ().ToLower ()) {
            handle_ok ();
          }
        };
        window_context.GetNavigation ().OpenDialog (dialog);
      });
    }

    public static BasePageControl GateWithPage (IWindowContext window_context, bool allow_root, Action handle_ok)
    {
      var page = new GatePage (window_context, "One Time Password");
      // The role check runs when the page appears, not when it is built, after a one-second delay
      // off the main thread.
      page.Appeared.Add (100, () => {
        Tasks.Forget (Task.Run (async () => {
          await Task.Delay (1000);
          Xamarin.Forms.Device.BeginInvokeOnMainThread (() => {
            if (allow_root && window_context.Wrapper
            .AuthenticationDetails.CurrentUser.HasRole ("root", "app-admin", "app-debug")) {
              handle_ok ();
              return;
            }
            var dialog = new EntryDialog (window_context, "One Time Password", "Enter password:", string.Empty, "OK", "Cancel");
            dialog.Done += (s, e) => {
              string password = e.IsAccepted ? e.Input : string.Empty;
              if (GetCurrentOneTimePassword (window_context)?.Trim ().ToLower () == password?.Trim ().ToLower ()) {
                // Navigating back first removes the gate page before handle_ok runs; a wrong or
                // cancelled entry also leaves the page, but without calling handle_ok.
                window_context.GetNavigation ().NavigateBack ();
                handle_ok ();
                return;
              }
              window_context.GetNavigation ().NavigateBack ();
            };
            window_context.GetNavigation ().OpenDialog (dialog);
          });
        }));
      });
      return page;
    }

    sealed class GatePage : BasePageControl
    {
      public GatePage (IWindowContext window_context, string title) : base (window_context, title)
      {
      }
    }
  }
}

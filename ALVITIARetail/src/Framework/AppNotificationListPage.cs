/*
 * Shows the current app notifications as a read-only list with no new button and no search. A tap
 * on a notification marks it seen instead of opening a page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework.Animations;
using ALVITIA.Framework.Interfaces;
using ALVITIA.Models;

namespace ALVITIA.Framework
{
	public class AppNotificationListPage : ListPage, IPermissionsDisable
	{
		public AppNotificationListPage(IWindowContext window_context)
			: base(window_context, "#app_notifications", null)
		{
		}

		protected override bool _shouldShowButtonNew()
		{
			return false;
		}

		protected override Task<string> _getTextNoResultsFoundAsync()
		{
			return Task.FromResult("#no app_notifications found!");
		}

		protected override bool _viewValue(Item? item, out global::System.Type? page_type, out global::System.Func<BasePageControl>? page_func)
		{
			// A tap is handled here only when the base finds no page to open. The payload is
			// reported seen, the service refreshes its state, and the list reloads without being
			// awaited. The result stays false, so no navigation follows.
			bool has_result = base._viewValue(item, out page_type, out page_func);

			if (!has_result)
			{
				if (item is TableItem<AppNotificationModel> ti)
				{
					ti.Payload.ReportSeen();

					Wrapper.Get<AppNotificationService>().UpdateStateThreaded();

					TriggerUpdateListAsync().Forget();

					has_result = false;
				}
			}

			return has_result;
		}

		protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync()
		{
			var app_notifications = Wrapper.Get<AppNotificationService>().GetCurrentNotifications();

			// Notifications with the same hash collapse to the first of their group. The rest are
			// sorted newest first by start time, and at most 20 are kept.
			return app_notifications.GroupBy(n => n.GetHash()).Select(g => g.First()).OrderByDescending(n => n.app_notification_time_start).Take(20).UnWrapList();
		}

		protected override bool _isSearchEnabled => false;
	}
}

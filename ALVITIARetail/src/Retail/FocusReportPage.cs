using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// The signed-in user's deployment reports ("Einsatzberichte"): the visits they checked out of,
	/// newest first; a visit opens its check-in page.
	/// </summary>
	[DefaultPagePermissions("visit-appuser")]
	public sealed class FocusReportPage : ListPage
	{
		public FocusReportPage(IWindowContext window_context)
			: base(window_context, "Einsatzberichte", Tables.GetTableName(typeof(VisitModel)))
		{
		}

		protected override bool _isSearchEnabled => false;

		protected override bool _shouldShowButtonNew() => false;

		protected override Task<string> _getTextNoResultsFoundAsync() => Task.FromResult("#no visits found!");

		protected override Task<IReadOnlyList<Item>> _updateListInternalAsync()
		{
			var user_ids = _wrapper.AuthenticationDetails.CurrentUser.user_ids;
			var visits = _wrapper.Get<VisitService>().GetAll()
				.Where(v => v.visit_checkout_time.IsNotNull() && v.visit_user_id == user_ids[() => v.server_id])
				.OrderByDescending(v => v.visit_checkout_time);
			return Task.FromResult<IReadOnlyList<Item>>(ListItemHelper.UnWrapList(visits));
		}

		protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
		{
			if (base._viewValue(item, out page_type, out page_func))
			{
				return true;
			}
			if (item is TableItem<VisitModel> visit_item)
			{
				page_type = typeof(FormCheckinPage);
				page_func = () => new FormCheckinPage(_window_context, new VisitFormViewModel(visit_item.Payload));
				return true;
			}
			return false;
		}
	}
}

/*
 * Presents a ticket issue as a rollout, so the shared check-in and action-list pages can work on
 * tickets. Its actions are the ticket actions the service returns for the issue, each wrapped in a
 * TicketActionFormViewModel. The issue model is stored under a fixed key so the second constructor
 * can restore it from saved state. Check-in and checkout setters save the issue at once.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;

using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Retail;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
	public sealed class TicketFormViewModel : ISerializableStatePart, IRolloutViewModel
	{
		static readonly SettingsKey _ticket_issueKey = (SettingsKey)"ticket_issue";

		readonly SerializableState _serializable_state;

		readonly TicketIssueModel _ticket_issue;

		public Wrapper _wrapper => _ticket_issue.Wrapper;

		public TicketFormViewModel(TicketIssueModel ticket_issue)
		{
			_serializable_state = new SerializableState();

			_ticket_issue = ticket_issue;

			_serializable_state.SetModel(_ticket_issueKey, ticket_issue);

		}

		/// <summary>
		/// Restores from saved state; a missing issue throws instead of giving an empty view model.
		/// </summary>
		public TicketFormViewModel(IWindowContext window_context, SerializedState state) : this(state.GetModel<TicketIssueModel, TicketIssueService>(_ticket_issueKey, window_context) ?? throw new ArgumentNullException("ticket_issue"))
		{
		}

		SerializableState ISerializableStatePart.GetSerializableState() => _serializable_state;

		RowIdentifier IRolloutViewModel.GetId() => _ticket_issue.id;
		ServerIdentifier IRolloutViewModel.GetServerId() => _ticket_issue.server_id;

		ShopModel IRolloutViewModel.GetShop() => _ticket_issue.GetShop();
		RowIdentifier IRolloutViewModel.GetShopId() => _ticket_issue.ticket_issue_shop_id;

		/// <summary>
		/// The table name "ticket" is not the same as the state key "ticket_issue".
		/// </summary>
		string IRolloutViewModel.GetTableName() => "ticket";

		/// <summary>
		/// The title comes from the issue's own header text rather than being built here.
		/// </summary>
		Task<string> IRolloutViewModel.GetTitleAsync() => _ticket_issue.GetHeaderNameAsync();

		UnixTimestamp IRolloutViewModel.GetCheckinTime() => _ticket_issue.ticket_issue_checkin_time;

		async Task IRolloutViewModel.SetCheckinTimeAsync(UnixTimestamp value)
		{
			_ticket_issue.ticket_issue_checkin_time = value;
			await _ticket_issue.SaveAsync();
		}

		UnixTimestamp IRolloutViewModel.GetCheckoutTime() => _ticket_issue.ticket_issue_checkout_time;

		async Task IRolloutViewModel.SetCheckoutTimeAsync(UnixTimestamp value)
		{
			_ticket_issue.ticket_issue_checkout_time = value;
			await _ticket_issue.SaveAsync();
		}

		/// <summary>
		/// A null result from the service becomes an empty list, so callers can always enumerate
		/// the actions.
		/// </summary>
		IReadOnlyList<IRolloutActionViewModel> IRolloutViewModel.GetAllActions() => _wrapper.Get<TicketActionService>().GetTicketActions(_ticket_issue)?.Select(o => new TicketActionFormViewModel(o)).ToArray<IRolloutActionViewModel>() ?? (IReadOnlyList<IRolloutActionViewModel>)ImmutableArray<IRolloutActionViewModel>.Empty;

		void IRolloutViewModel.OpenRolloutStartPage(IWindowContext window_context)
		{
			if (((IRolloutViewModel)this).IsCheckinEnabled())
			{
				window_context.GetNavigation().NavigateTo(() => new FormCheckinPage(window_context, this));
			}
			else
			{
				window_context.GetNavigation().NavigateTo(() => new FormActionListPage(window_context, this));
			}
		}

		/// <summary>
		/// Tickets always use check-in, so OpenRolloutStartPage always goes to the check-in page.
		/// </summary>
		bool IRolloutViewModel.IsCheckinEnabled() => true;
	}
}

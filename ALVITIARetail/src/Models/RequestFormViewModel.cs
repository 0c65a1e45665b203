/*
 * Adapts a RequestIssueModel to the rollout interface; each of its actions is exposed as a
 * RequestActionFormViewModel. The issue is kept under "request_issue" for restoring from saved
 * state. Check-in and check-out setters save the issue at once. Opening the rollout starts on the
 * check-in page when check-in is enabled, which is always the case here.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

using ALVITIA.Forms;
using ALVITIA.Retail;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    /// <summary>
    /// This class provides a project-specific implementation of the IRolloutViewModel interface for the RequestIssue class.
    /// </summary>
    public sealed class RequestFormViewModel : IRolloutViewModel, ISerializableStatePart
    {
        /// <summary>
        /// Holds the issue under "request_issue", the key the restoring constructor reads back.
        /// </summary>
        private readonly SerializableState _serializable_state = new SerializableState();

        /// <summary>
        /// The request issue this view model wraps; it is set once in the constructor.
        /// </summary>
        private readonly RequestIssueModel _request_issue;
        public Wrapper _wrapper => _request_issue.Wrapper;

        // -----------------------------------------------------------------------------------------

        /// <summary>
        /// Create a form view model for a request issue.
        /// </summary>
        public RequestFormViewModel(RequestIssueModel request_issue)
        {
            _request_issue = request_issue;

            _serializable_state.SetModel("request_issue", request_issue);
        }

        /// <summary>
        /// Create a form view model from a saved state.
        /// </summary>
        public RequestFormViewModel(IWindowContext window_context, SerializedState state)
            : this(state.GetModel<RequestIssueModel, RequestIssueService>("request_issue", window_context) ?? throw new ArgumentNullException("request_issue"))
        { }

        // -----------------------------------------------------------------------------------------

        SerializableState ISerializableStatePart.GetSerializableState() => _serializable_state;

        // -----------------------------------------------------------------------------------------

        RowIdentifier IRolloutViewModel.GetId() => _request_issue.id;
        ServerIdentifier IRolloutViewModel.GetServerId() => _request_issue.server_id;
        ShopModel IRolloutViewModel.GetShop() => _request_issue.GetShop();
        RowIdentifier IRolloutViewModel.GetShopId() => _request_issue.request_issue_shop_id;
        
        /// <summary>
        /// The table name "request" differs from the serialization key "request_issue".
        /// </summary>
        string IRolloutViewModel.GetTableName() => "request";

        Task<string> IRolloutViewModel.GetTitleAsync() => _request_issue.GetHeaderNameAsync();

        UnixTimestamp IRolloutViewModel.GetCheckinTime() => _request_issue.request_issue_checkin_time;
        /// <summary>
        /// Sets the time and saves the issue in one step, so no separate save call is needed.
        /// </summary>
        async Task IRolloutViewModel.SetCheckinTimeAsync(UnixTimestamp value)
        {
            _request_issue.request_issue_checkin_time = value;
            await _request_issue.SaveAsync();
        }

        UnixTimestamp IRolloutViewModel.GetCheckoutTime() => _request_issue.request_issue_checkout_time;
        async Task IRolloutViewModel.SetCheckoutTimeAsync(UnixTimestamp value)
        {
            _request_issue.request_issue_checkout_time = value;
            await _request_issue.SaveAsync();
        }

        /// <summary>
        /// A null result from GetRequestActions gives an empty array, and every other request
        /// action is wrapped in a new view model.
        /// </summary>
        IReadOnlyList<IRolloutActionViewModel> IRolloutViewModel.GetAllActions() => (IReadOnlyList<IRolloutActionViewModel>)_wrapper.Get<RequestActionService>().GetRequestActions(_request_issue)?.Select(o => new RequestActionFormViewModel(o)).ToArray() ?? ImmutableArray<IRolloutActionViewModel>.Empty;

        void IRolloutViewModel.OpenRolloutStartPage(IWindowContext window_context)
        {
            // IsCheckinEnabled below always returns true, so the check-in page is always opened
            // and the action list branch is not reached.
            if (((IRolloutViewModel)this).IsCheckinEnabled())
            {
                window_context.GetNavigation().NavigateTo(() => new FormCheckinPage(window_context, this));
            }
            else
            {
                window_context.GetNavigation().NavigateTo(() => new FormActionListPage(window_context, this));
            }
        }

        bool IRolloutViewModel.IsCheckinEnabled() => true;
    }
}

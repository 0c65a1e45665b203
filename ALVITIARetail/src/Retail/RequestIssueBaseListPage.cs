using ALVITIA.Exceptions;
using ALVITIA.Forms;
using ALVITIA.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Framework;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Retail
{
   public abstract class RequestIssueBaseListPage : ListPage
   {
      protected readonly ShopModel _shop;
      protected string _type_issue_name;

      public RequestIssueBaseListPage(IWindowContext window_context, string title, ShopModel shop)
        : base(window_context, title, DatabaseSchema.Tables.GetTableName(typeof(RequestIssueModel)))
      {
         _shop = shop;
         _serializable_state.SetModel("shop", shop);
      }

      protected override async Task<string> _getTextNoResultsFoundAsync()
      {
         string text;
         IReadOnlyList<RequestListTypeIssueModel> type_issues = null;
         if (!string.IsNullOrEmpty(_type_issue_name))
            type_issues = _wrapper
            .Get<RequestListTypeIssueService>()
            .CachedData
            .GetBy(row => row.request_type_issue_name.StartsWith(_type_issue_name))
            .ToImmutableArray();
         text = await (type_issues?.FirstOrDefault()?.GetTextNoIssuesFoundAsync() ??  Task.FromResult(string.Empty));
         return text?.NullIfEmpty() ?? "#no request_issues found!";
      }

      protected override bool _createValue(string what, out System.Type page_type, out System.Func<BasePageControl> page_func)
      {
         IReadOnlyList<RequestListTypeIssueModel> type_issues;
         if (!string.IsNullOrEmpty(_type_issue_name))
            type_issues = _wrapper
            .Get<RequestListTypeIssueService>()
            .CachedData
            .GetBy(row => row.request_type_issue_name.StartsWith(_type_issue_name))
            .ToImmutableArray();
         else
            type_issues = _wrapper
            .Get<RequestListTypeIssueService>()
            .CachedData
            .GetAll()
            ;
         if (type_issues.Count == 1)
         {
            RequestListTypeIssueModel type_issue = type_issues
               .FirstOrDefault();
            RequestStatusModel first_status = _getStatuses(type_issue)
               .FirstOrDefault(tis => tis.request_status_is_first_status != 0);
            if (first_status != null)
               Tasks.Forget(_openCreatePageAsync(first_status));
            else
               Dialogs.OpenMessageBox(_window_context, "#there is no request_status which can be the first status: ".Translate() + " type_issue_id = " + type_issue.id.ToString());
         }
         else
         {
            ActionSheetParameters parameters = new ActionSheetParameters(_window_context)
            {
               Title = "#request_list_type_issue?".Translate(),
               Buttons = type_issues
                  .Select(ti => ti.request_type_issue_title)
                  .Where(s => !string.IsNullOrWhiteSpace(s)).ToImmutableArray(),
               HandleResult = async request_type_issue_title =>
               {
                  if (request_type_issue_title != null)
                  {
                     RequestListTypeIssueModel type_issue = type_issues
                        .FirstOrDefault(ti => ti.request_type_issue_title == request_type_issue_title);
                     if (type_issue != null)
                     {
                        RequestStatusModel first_status = _getStatuses(type_issue)
                              .FirstOrDefault(tis => tis.request_status_is_first_status != 0);
                        if (first_status != null)
                           await _openCreatePageAsync(first_status);
                        else
                           Dialogs.OpenMessageBox(_window_context, "#there is no request_status which can be the first status: ".Translate()
                              + "list_type_issue_id = " + type_issue.id.ToString());
                     }
                     else
                        Dialogs.OpenMessageBox(_window_context, "#there is no request_type_issue with the following title: ".Translate()
                           + "request_type_issue_title = " + request_type_issue_title);
                  }
               }
            };
            Dialogs.OpenActionSheet(parameters);
         }
         page_type = null;
         page_func = null;
         return false;
      }

      private async Task _openCreatePageAsync(RequestStatusModel first_status)
      {
         RequestListTypeIssueModel type_issue = first_status.GetRequestListTypeIssue();
         if (!await type_issue.CanCreateAsync())
            Dialogs.OpenMessageBox(_window_context, "#access denied for create request_issue".Translate().Replace("{0}", type_issue.request_type_issue_title));
         else
            await _window_context.GetNavigation().NavigateToAsync(new RequestIssueEditPage
                  (_window_context, _shop, new RequestIssueModel(TableInstance.Create(_wrapper,
                  _shop?.server_id ?? first_status.server_id))
                  {
                     _is_not_yet_explicitly_saved = 1u,
                     request_issue_request_status_id = first_status.id,
                     request_issue_shop_id = _shop?.id ?? RowIdentifier.Zero,
                     request_issue_user_id_creator = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _shop?.server_id ?? ServerIdentifier.None],
                     request_issue_time_created = UnixTimestamp.Now,
                     request_issue_user_id_modifier = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _shop?.server_id ?? ServerIdentifier.None],
                     request_issue_time_modified = UnixTimestamp.Now
                  }));
      }

      protected override bool _viewValue(Item item, out System.Type page_type, out System.Func<BasePageControl> page_func)
      {
         bool success = base._viewValue(item, out page_type, out page_func);
         if (!success)
            if (item is TableItem<RequestIssueModel> itemRequest)
            {
               page_type = typeof(RequestIssueEditPage);
               page_func = () =>
                  new RequestIssueEditPage(_window_context, _shop, itemRequest.Payload);
               success = true;
            }
         if (!success)
            if (item is NonTableItem<IRolloutActionViewModel> ntItem)
            {
               if (ntItem.Payload is RequestActionFormViewModel request_action_viewmodel)
               {
                  page_type = typeof(FormActionListPage);
                  var issue = request_action_viewmodel.GetIssue();
                  page_func = () => new FormActionEditPage(_window_context, new RequestFormViewModel(issue), request_action_viewmodel);
                  success = true;
               }
            }
         return success;
      }

      /// <summary>
      /// The statuses of the type; the create action starts an issue in the first of them.
      /// </summary>
      private IReadOnlyList<RequestStatusModel> _getStatuses(RequestListTypeIssueModel type_issue)
      {
         return type_issue.GetStatuses();
      }

      protected virtual IReadOnlyList<RequestIssueModel> _filterListInternal(IReadOnlyList<RequestIssueModel> requests)
      {
         return requests;
      }

      protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync()
      {
         List<Item> items = new List<Item>();

         // The query compiler reads every value the condition names, so the shop's id is read
         // here, where a missing shop gives 0.
         RowIdentifier shop_id = _shop?.id ?? RowIdentifier.Zero;
         IReadOnlyList<RequestIssueModel> requests = _filterListInternal(await _wrapper
          .Get<RequestIssueService>().GetByAsync(row => row._is_not_yet_explicitly_saved == 0 && (_shop == null || row.request_issue_shop_id == shop_id)));
         if (_shop != null)
            if (_wrapper.AuthenticationDetails.AuthenticationToken == AuthenticationToken.SYSTEM)
            {
               RowIdentifier[] type_issues_ids = _wrapper.Get<RequestListTypeIssueService>().CachedData
                                    .GetBy(type_issue => type_issue._is_relevant_for_shop != 0).Select(type_issue => type_issue.id).ToArray();
               RowIdentifier[] statuses_ids = requests.Select(r => r.request_issue_request_status_id).Distinct().ToArray();
               RowIdentifier[] user_ids = requests.Select(r => r.request_issue_user_id_creator).Distinct()
                  .Concat(requests.Select(r => r.request_issue_user_id_modifier)).Distinct().ToArray();
               requests = requests.Where(r => (ulong)(long)r.request_issue_request_issue_group_id == 0 || r.request_issue_request_issue_group_id == requests.Where(r2 => r2.request_issue_request_issue_group_id == RowIdentifier.Zero)
                                          .FirstOrDefault()?.id).ToImmutableArray();
            }

         var issues = requests.OrderByDescending(r => r.request_issue_time_modified);
         items.AddRange(await issues.SelectAsync(async i =>
            (Item)new TableItem<RequestIssueModel>(i, await i.GetTextAsync(_window_context), (i.request_issue_was_downloaded | i.request_issue_needs_syncing) != 0 ? await _wrapper.GetStatusTitleAsync(i.request_issue_request_status_id, _window_context) : await i.GetStatusTitleAsync(_window_context), null,
#if _NOTIFICATION_SUPPORT_
               i._notification_group_key
#else
               null
#endif
               )));

         return items;
      }

      protected override bool _isSearchEnabled => false;

   }
}

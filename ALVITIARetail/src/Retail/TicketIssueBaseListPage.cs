/*
 * Base list page for ticket issues tied to a shop, which it also stores in its serializable state.
 * The empty-list text comes from the ticket list type issue matching the _type_issue_name prefix.
 * Creating a ticket picks a type issue, directly or through an action sheet of titles, then finds
 * that type's first status, checks create permission and opens an edit page on a new, not yet
 * saved issue. Viewing lets the base class decide first, then opens an edit page for a ticket item
 * or a form action page for a ticket action rollout.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Barcode;
using ALVITIA.DatabaseSchema;
using ALVITIA.DatabaseSchema.Queries;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Standard.Extensions;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
  public abstract partial class TicketIssueBaseListPage : ListPage
  {
    #region STATICS

    protected readonly ShopModel _shop;

    /// <summary>
    /// Prefix matched with StartsWith against ticket_type_issue_name; when null or empty, no type
    /// issue is used for the empty-list text and all type issues are offered on create.
    /// </summary>
    protected string _type_issue_name;


    #endregion

    #region INIT

    public TicketIssueBaseListPage(IWindowContext window_context, string title, ShopModel shop) : base(window_context,
      title, Tables.GetTableName(typeof(TicketIssueModel)))
    {
      _shop = shop;

      _serializable_state.SetModel("shop", shop);
    }

    #endregion

    #region NO RESULTS FOUND

    protected override async Task<string> _getTextNoResultsFoundAsync()
    {
      IReadOnlyList<TicketListTypeIssueModel>? type_issues = null;

      if (!string.IsNullOrEmpty(_type_issue_name))
      {
        type_issues =
          _wrapper.Get<TicketListTypeIssueService>().CachedData
            .GetBy(row => row.ticket_type_issue_name.StartsWith(_type_issue_name))
            .ToImmutableArray();
      }

      // Only the first matching type issue supplies the text; with no prefix, no match, or an
      // empty text, the fixed fallback string is returned.
      return (await (type_issues?.FirstOrDefault()?.GetTextNoIssuesFoundAsync() ?? Task.FromResult(string.Empty)))
             ?.NullIfEmpty() ??
             "#no ticket_issues found!";
    }

    #endregion

    #region ALERTS

    /// <summary>
    /// Never hands a page back to the caller: both outs end as null and the result is false,
    /// because this method starts the create flow itself, either at once or after an action-sheet
    /// choice.
    /// </summary>
    protected override bool _createValue(string what, out Type? page_type, out Func<BasePageControl>? page_func)
    {
      IReadOnlyList<TicketListTypeIssueModel> type_issues = _wrapper.Get<TicketListTypeIssueService>().CachedData.GetAll();

      if (!string.IsNullOrEmpty(_type_issue_name))
      {
        type_issues = type_issues.Where(row => row.ticket_type_issue_name.StartsWith(_type_issue_name))
                                 .ToImmutableArray();
      }

      // Exactly one candidate skips the choice; zero or several open the sheet, which has no
      // buttons when there are zero.
      if (type_issues.Count == 1)
      {
        var type_issue = type_issues.FirstOrDefault();

        // A first status is any status whose ticket_status_is_first_status is nonzero; the
        // earliest one in _getStatuses order is used.
        var first_status = _getStatuses(type_issue).FirstOrDefault(tis => tis.ticket_status_is_first_status != 0);
        if (first_status != null)
        {
          // This method is synchronous, so the create task is passed to Tasks.Forget instead of
          // being awaited.
          Tasks.Forget(_openCreatePageAsync(first_status));
        }
        else
        {
          Dialogs.OpenMessageBox(_window_context, "#there is no ticket_status which can be the first status: ".Translate() +
                                                  " type_issue_id = " + type_issue.id.ToString());
        }
      }
      else
      {
        // Blank titles are left off the sheet, so a type issue without a title cannot be chosen
        // here.
        ActionSheetParameters dialog = new ActionSheetParameters(_window_context)
        {
          Title = "#ticket_list_type_issue?".Translate(),
          Buttons = type_issues.Select(ti => ti.ticket_type_issue_title)
                               .Where(s => !string.IsNullOrWhiteSpace(s))
                               .ToImmutableArray(),
          HandleResult = async ticket_type_issue_title =>
          {
            // ReSharper disable once AccessToModifiedClosure
            if (ticket_type_issue_title != null)
            {
              // The chosen title is matched back to the first type issue with that title, so
              // duplicate titles resolve to the earliest one.
              var type_issue = type_issues.FirstOrDefault(ti => ti.ticket_type_issue_title == ticket_type_issue_title);
              if (type_issue != null)
              {
                var first_status = _getStatuses(type_issue).FirstOrDefault(tis => tis.ticket_status_is_first_status != 0);
                if (first_status != null)
                {
                  await _openCreatePageAsync(first_status);
                }
                else
                {
                  Dialogs.OpenMessageBox(_window_context, "#there is no ticket_status which can be the first status: ".Translate() +
                                                          "list_type_issue_id = " + type_issue.id.ToString());
                }
              }
              else
              {
                Dialogs.OpenMessageBox(_window_context, "#there is no ticket_type_issue with the following title: ".Translate() +
                                                        "ticket_type_issue_title = " + ticket_type_issue_title);
              }
            }
          },
        };

        Dialogs.OpenActionSheet(dialog);
      }

      page_type = null;
      page_func = null;
      return false;
    }

    /// <summary>
    /// Checks create permission on the status's type issue, then opens an edit page. The new
    /// issue's server is the shop's, or the status's when there is no shop. Creator and modifier
    /// are the current user's id for the shop's server (0 without a shop), and both timestamps are
    /// now.
    /// </summary>
    private async Task _openCreatePageAsync(TicketStatusModel first_status)
    {
      var type_issue = first_status.GetTicketListTypeIssue();

      if (!await type_issue.CanCreateAsync())
      {
        Dialogs.OpenMessageBox(_window_context,
          "#access denied for create ticket_issue".Translate().Replace("{0}", type_issue.ticket_type_issue_title!));
      }
      else
      {
        await _window_context.GetNavigation().NavigateToAsync(
          new TicketIssueEditPage(_window_context, _shop,
            new TicketIssueModel(TableInstance.Create(_wrapper, _shop?.server_id ?? first_status.server_id))
            {
              _is_not_yet_explicitly_saved = 1,
              ticket_issue_ticket_status_id = first_status.id,
              ticket_issue_shop_id = _shop?.id ?? default,
              ticket_issue_user_id_creator = _wrapper.AuthenticationDetails.CurrentUser.user_ids
                [() => _shop?.server_id ?? 0],
              ticket_issue_time_created = UnixTimestamp.Now,
              ticket_issue_user_id_modifier = _wrapper.AuthenticationDetails.CurrentUser.user_ids
                [() => _shop?.server_id ?? 0],
              ticket_issue_time_modified = UnixTimestamp.Now
            }));
      }
    }

    /// <summary>
    /// The base implementation gets the first chance; only when it declines are ticket items and
    /// then ticket action rollouts mapped here.
    /// </summary>
    protected override bool _viewValue(Item item, out Type? page_type, out Func<BasePageControl>? page_func)
    {
      bool res = base._viewValue(item, out page_type, out page_func);

      if (!res)
      {
        switch (item)
        {
          case TableItem<TicketIssueModel> itemTicket:
            page_type = typeof(TicketIssueEditPage);
            page_func = () => new TicketIssueEditPage(_window_context, _shop, itemTicket.Payload);
            res = true;
            break;
        }
      }

      if (!res)
      {
        switch (item)
        {
          // The pattern matches only a non-null payload; rollouts of other types leave res false.
          case NonTableItem<IRolloutActionViewModel> {Payload: { } rollout}:
            switch (rollout)
            {
              case TicketActionFormViewModel ticket_action_viewmodel:
                page_type = typeof(FormActionListPage);
                {
                  // The issue is read once here, outside the page factory, and the lambda reuses
                  // it.
                  var issue = ticket_action_viewmodel.GetIssue();
                  page_func = () => new FormActionEditPage(_window_context, new TicketFormViewModel(issue),
                    ticket_action_viewmodel);
                }
                res = true;
                break;
            }

            break;
        }
      }

      return res;
    }

    #endregion

    /// <summary>
    /// Returns the tickets unchanged; subclasses may override it to narrow the list.
    /// </summary>
    protected virtual IReadOnlyList<TicketIssueModel>
      _filterListInternal(IReadOnlyList<TicketIssueModel> tickets) => tickets;

    protected override bool _isSearchEnabled => false;
  }
}

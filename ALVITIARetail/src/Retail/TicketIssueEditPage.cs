/*
 * Presents a ticket issue for editing inside a dialog: a TicketIssueControlContainer is wrapped in
 * a ScrollView, and the issue is loaded into it by a callback registered on Initialize. Every
 * validation, lifecycle and back-button hook is forwarded to the container's IssueControl. Each
 * hook checks that control for null first and falls back to a neutral result: validation passes,
 * there are no elements, and the back press is not handled.
 */
using System;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Framework;
using System.Collections.Immutable;
using ALVITIA.Expressions;
using ALVITIA.Forms.Properties;
using System.Linq.Expressions;
using ALVITIA.Standard;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    [DefaultPagePermissions("ticket-appuser")]
    public sealed class TicketIssueEditPage : DialogControl
    {
        readonly ShopModel _shop;
        readonly TicketIssueModel _issue;
        readonly TicketIssueControlContainer _issue_container;
        readonly ScrollView _scrollview;

        public TicketIssueEditPage(IWindowContext window_context, ShopModel shop, TicketIssueModel issue)
            :
            base(window_context, "#edit ticket_issue")
        {
            _shop = shop;
            _issue = issue;
            // The container is created with the window context but stays empty until the
            // Initialize callback loads the issue, so IssueControl may be null before then.
            _issue_container = new TicketIssueControlContainer(_window_context);
            this.Initialize.Add(0, async () =>
            {
                // Loading uses the issue passed to the constructor, the same instance kept in
                // _issue.
                await _issue_container.LoadIssueAsync(issue);
            });
            AppStyle.SetHasAutoBottomPadding(_issue_container, true);
            _scrollview = new ScrollView { Content = _issue_container };
            this.Content = _scrollview;
        }

        protected override async Task<bool> _validatePageBeforeAsync()
        {
            // With no IssueControl, Task.FromResult(true) is awaited, so the pre-validation step
            // passes instead of blocking the page.
            return await (_issue_container.IssueControl?.BeforeValidatePageAsync() ?? Task.FromResult(true));
        }

        protected override async Task<bool> _validatePageAfterAsync()
        {
            return await (_issue_container.IssueControl?.AfterValidatePageAsync() ?? Task.FromResult(true));
        }

        protected override async Task _validatePageResultAsync(ViewValidationResult validation_result)
        {
            // Task.CompletedTask stands in when there is no control, so the result step finishes
            // at once.
            await (_issue_container.IssueControl?.ResultValidatePageAsync(validation_result) ?? Task.CompletedTask);
        }

        protected override IEnumerable<View> _getValidationSubmitElements()
        {
            // Returns an empty array rather than null, so callers can enumerate the result without
            // a null check.
            return _issue_container.IssueControl?.GetValidationSubmitElements() ?? ImmutableArray<View>.Empty;
        }

        protected override IEnumerable<(string, View)> _getElements()
        {
            return _issue_container.IssueControl?.GetElements() ?? ImmutableArray<(string, View)>.Empty;
        }

        protected override async Task WhenAppearingAsync()
        {
            // The base appearing logic runs to completion before the control's own handler.
            await base.WhenAppearingAsync();
            await (_issue_container.IssueControl?.WhenAppearingAsync() ?? Task.CompletedTask);
        }

        protected override async Task WhenDisappearingAsync()
        {
            // This mirrors appearing: the base handler runs first, then the control's.
            await base.WhenDisappearingAsync();
            await (_issue_container.IssueControl?.WhenDisappearingAsync() ?? Task.CompletedTask);
        }

        protected override bool _handleBackButtonPressed()
        {
            // Returns false when there is no control, which leaves the back press to the default
            // handling.
            return _issue_container.IssueControl?.HandleBackButtonPressed() ?? false;
        }
    }
}

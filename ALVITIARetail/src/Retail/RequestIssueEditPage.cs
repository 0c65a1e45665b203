/*
 * Edit dialog for a single request issue. It wraps a RequestIssueControlContainer in a scroll view
 * and loads the issue into it during initialization. It then forwards the page's validation,
 * element lookup, appearing/disappearing and back-button hooks to the container's IssueControl.
 * Each forwarding member accepts a null IssueControl and falls back to a neutral result.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Immutable;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{

    [DefaultPagePermissions(new[] { "request-appuser" })]
    public sealed class RequestIssueEditPage : DialogControl
    {

        readonly ShopModel _shop;
        readonly RequestIssueModel _issue;


        readonly RequestIssueControlContainer _issue_container;
        readonly ScrollView _scrollview;

        public RequestIssueEditPage(IWindowContext window_context, ShopModel shop, RequestIssueModel issue)
            : base(window_context, "#edit request_issue")
        {

            _shop = shop;
            _issue = issue;

            _issue_container = new RequestIssueControlContainer(_window_context);
            // LoadIssueAsync is asynchronous, so it is registered as an Initialize callback
            // instead of being awaited in the constructor; the overrides below use
            // null-conditional access in case IssueControl is not set.
            Initialize.Add(0, async () => {
                await _issue_container.LoadIssueAsync(issue);
            });

            AppStyle.SetHasAutoBottomPadding(_issue_container, true);
            _scrollview = new ScrollView { Content = _issue_container };
            base.Content = _scrollview;

        }

        protected override async Task<bool> _validatePageBeforeAsync()
        {
            // With no IssueControl, pre-validation returns true, so validation is not blocked; the
            // after-validation hook uses the same default.
            return await (_issue_container.IssueControl?.BeforeValidatePageAsync() ?? Task.FromResult(true));
        }

        protected override async Task<bool> _validatePageAfterAsync()
        {
            return await (_issue_container.IssueControl?.AfterValidatePageAsync() ?? Task.FromResult(true));
        }

        protected override async Task _validatePageResultAsync(ViewValidationResult validation_result)
        {
            await (_issue_container.IssueControl?.ResultValidatePageAsync(validation_result) ?? Task.CompletedTask);
        }


        protected override IEnumerable<View> _getValidationSubmitElements()
        {
            // Empty arrays are returned when there is no control, so callers enumerate nothing
            // instead of receiving null.
            return _issue_container.IssueControl?.GetValidationSubmitElements() ?? ImmutableArray<View>.Empty;
        }

        protected override IEnumerable<(string name, View value)> _getElements()
        {
            return _issue_container.IssueControl?.GetElements() ?? ImmutableArray<(string name, View value)>.Empty;
        }

        protected override async Task WhenAppearingAsync()
        {

            // Base appearing logic runs before the issue control's, and WhenDisappearingAsync
            // keeps the same order.
            await base.WhenAppearingAsync();

            await (_issue_container.IssueControl?.WhenAppearingAsync() ?? Task.CompletedTask);

        }


        protected override async Task WhenDisappearingAsync()
        {

            await base.WhenDisappearingAsync();

            await (_issue_container.IssueControl?.WhenDisappearingAsync() ?? Task.CompletedTask);

        }

        protected override bool _handleBackButtonPressed()
        {
            // Returning false reports the back press as not handled when there is no control to
            // handle it.
            return _issue_container.IssueControl?.HandleBackButtonPressed() ?? false;
        }
    }

}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Tests.Framework;
using Xamarin.Forms;
using Xunit;

namespace ALVITIA.Tests.Retail
{
    /// <summary>
    /// The list cell of a request or ticket shows, below its title and description, the fields its
    /// status's form puts in the list cell: caption and value, a field without value not at all.
    /// </summary>
    [Collection("DatabaseTests")]
    public class IssueEntryCellTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task TheFormsListCellFieldsShowBelowTheIssue(bool ticket)
        {
            var (wrapper, issue, item, cell) = await _issueAsync(ticket);
            // what the issue's preload renders for the form's list-cell fields
            item.SetParam<IReadOnlyList<(string title, string value)>>(new[] { ("Damage", "loose board"), ("Remark", "") });

            Assert.Equal(new[] { "Broken shelf", "Damage", "loose board" }, await _shownAsync(wrapper, item, cell));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task AStatusWithAFormButNoTypeShowsTheIssueWithoutFields(bool ticket)
        {
            var (wrapper, issue, item, cell) = await _issueAsync(ticket);
            // as the list readies it: without a type the preload renders no fields
            await issue.PreloadAsync(item);

            Assert.Equal(new[] { "Broken shelf" }, await _shownAsync(wrapper, item, cell));
        }

        /// <summary>
        /// A saved request or ticket whose status has a form, its list entry and its cell.
        /// </summary>
        private static async Task<(Wrapper, Model, Item, Func<IWindowContext, View>)> _issueAsync(bool ticket)
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            wrapper.AuthenticationDetails.CurrentUser = User.Empty(wrapper);
            var server = (ServerIdentifier)1;
            if (ticket)
            {
                var form = new TicketFormModel(TableInstance.Create(wrapper, server));
                await form.SaveAsync();
                var status = new TicketStatusModel(TableInstance.Create(wrapper, server)) { ticket_status_ticket_form_id = form.id };
                await status.SaveAsync();
                var issue = new TicketIssueModel(TableInstance.Create(wrapper, server)) { ticket_issue_title = "Broken shelf", ticket_issue_ticket_status_id = status.id };
                await issue.SaveAsync();
                return (wrapper, issue, new TableItem<TicketIssueModel>(issue), w => new TicketEntryCell(w));
            }
            else
            {
                var form = new RequestFormModel(TableInstance.Create(wrapper, server));
                await form.SaveAsync();
                var status = new RequestStatusModel(TableInstance.Create(wrapper, server)) { request_status_request_form_id = form.id };
                await status.SaveAsync();
                var issue = new RequestIssueModel(TableInstance.Create(wrapper, server)) { request_issue_title = "Broken shelf", request_issue_request_status_id = status.id };
                await issue.SaveAsync();
                return (wrapper, issue, new TableItem<RequestIssueModel>(issue), w => new RequestEntryCell(w));
            }
        }

        private static Task<string[]> _shownAsync(Wrapper wrapper, Item item, Func<IWindowContext, View> new_cell) => Device.InvokeOnMainThreadAsync(() =>
        {
            var cell = (ContentView)new_cell(new NullWindowContext(wrapper));
            cell.BindingContext = item;
            return ((Grid)cell.Content).Children.OfType<TextControl>().Where(t => t.IsVisible && !string.IsNullOrEmpty(t.Text)).Select(t => t.Text).ToArray();
        });
    }
}

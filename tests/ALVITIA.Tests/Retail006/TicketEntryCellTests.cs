using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Tests.Framework006;
using Xamarin.Forms;
using Xunit;

namespace ALVITIA.Tests.Retail006
{
    /// <summary>
    /// The list cell of a ticket shows, below its title and description, the fields its
    /// status's form puts in the list cell: caption and value, a field without value not at all.
    /// </summary>
    [Collection("DatabaseTests")]
    public class TicketEntryCellTests
    {
        [Fact]
        public async Task TheFormsListCellFieldsShowBelowTheTicket()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            wrapper.AuthenticationDetails.CurrentUser = User.Empty(wrapper);
            var server = (ServerIdentifier)1;
            var form = new TicketFormModel(TableInstance.Create(wrapper, server));
            await form.SaveAsync();
            var status = new TicketStatusModel(TableInstance.Create(wrapper, server)) { ticket_status_ticket_form_id = form.id };
            await status.SaveAsync();
            var issue = new TicketIssueModel(TableInstance.Create(wrapper, server)) { ticket_issue_title = "Till jammed", ticket_issue_ticket_status_id = status.id };
            await issue.SaveAsync();
            var item = new TableItem<TicketIssueModel>(issue);
            // what the issue's preload renders for the form's list-cell fields
            item.SetParam<IReadOnlyList<(string attribute_name, string attribute_value)>>(new[] { ("Device", "till 2"), ("Remark", "") });

            var shown = await Device.InvokeOnMainThreadAsync(() =>
            {
                var cell = new TicketEntryCell(new NullWindowContext(wrapper));
                ((BindableObject)cell).BindingContext = item;
                return ((Grid)cell.Content).Children.OfType<TextControl>().Where(t => t.IsVisible).Select(t => t.Text).ToArray();
            });

            Assert.Equal(new[] { "Till jammed", "Device", "till 2" }, shown.Where(t => !string.IsNullOrEmpty(t)));
        }

        [Fact]
        public async Task AStatusWithAFormButNoTypeShowsTheTicketWithoutFields()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            wrapper.AuthenticationDetails.CurrentUser = User.Empty(wrapper);
            var server = (ServerIdentifier)1;
            var form = new TicketFormModel(TableInstance.Create(wrapper, server));
            await form.SaveAsync();
            var status = new TicketStatusModel(TableInstance.Create(wrapper, server)) { ticket_status_ticket_form_id = form.id };
            await status.SaveAsync();
            var issue = new TicketIssueModel(TableInstance.Create(wrapper, server)) { ticket_issue_title = "Till jammed", ticket_issue_ticket_status_id = status.id };
            await issue.SaveAsync();
            var item = new TableItem<TicketIssueModel>(issue);
            // as the list readies it: without a type the preload renders no fields
            await issue.PreloadAsync(item);

            var shown = await Device.InvokeOnMainThreadAsync(() =>
            {
                var cell = new TicketEntryCell(new NullWindowContext(wrapper));
                ((BindableObject)cell).BindingContext = item;
                return ((Grid)cell.Content).Children.OfType<TextControl>().Where(t => t.IsVisible).Select(t => t.Text).ToArray();
            });

            Assert.Equal(new[] { "Till jammed" }, shown.Where(t => !string.IsNullOrEmpty(t)));
        }
    }
}

using System.Collections.Generic;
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
    /// A shop's new IM ticket, as the shop's ticket list opens it: the page is built from its XAML
    /// (groups of cells inside its tables), a priority chosen in the box bound with Save= goes into
    /// the row, and save keeps it.
    /// </summary>
    [Collection("DatabaseTests")]
    public class TicketImEditPageTests
    {
        [Fact]
        public async Task APriorityChosenOnANewImTicketIsSavedInTheRow()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            var dialogs = RecordingDialogService.AddTo(wrapper);
            var window = new NullWindowContext(wrapper);
            var row = new TicketCeModel(TableInstance.Create(wrapper, (ServerIdentifier)1)) { ticket_ce_shop_id = (RowIdentifier)7L, ticket_ce_status = "OPEN", ticket_ce_priority = "NORMAL", ticket_ce_time_created = UnixTimestamp.Now, ticket_ce_category = "DEFAULT" };
            var page = new TicketImEditPage(window, EditPageMode.New, row);
            await ((IPageNavigationController)page).SendInitializationAsync();

            page.FindByName<SelectBox>("dropdown_ticket_ce_priority").SelectedOption = Option.From("HIGH", "high");
            page.FindByName<TextEditControl>("entry_ticket_ce_label").Text = "door broken";
            await ((AsyncCommand)page.FindByName<TextButton>("button_save").ClickedCommand).ExecuteAsync();

            Assert.Empty(dialogs.Messages);
            Assert.Equal("HIGH", row.ticket_ce_priority);
            Assert.True(row.IsSavedLocally);
        }
    }
}

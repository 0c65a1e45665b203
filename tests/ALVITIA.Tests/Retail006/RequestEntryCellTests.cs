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
    /// The list cell of a request shows, below its title and description, the fields its
    /// status's form puts in the list cell: caption and value, a field without value not at all.
    /// </summary>
    [Collection("DatabaseTests")]
    public class RequestEntryCellTests
    {
        [Fact]
        public async Task TheFormsListCellFieldsShowBelowTheRequest()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            wrapper.AuthenticationDetails.CurrentUser = User.Empty(wrapper);
            var server = (ServerIdentifier)1;
            var form = new RequestFormModel(TableInstance.Create(wrapper, server));
            await form.SaveAsync();
            var status = new RequestStatusModel(TableInstance.Create(wrapper, server)) { request_status_request_form_id = form.id };
            await status.SaveAsync();
            var issue = new RequestIssueModel(TableInstance.Create(wrapper, server)) { request_issue_title = "Broken shelf", request_issue_request_status_id = status.id };
            await issue.SaveAsync();
            var item = new TableItem<RequestIssueModel>(issue);
            // what the issue's preload renders for the form's list-cell fields
            item.SetParam<IReadOnlyList<(string title, string value)>>(new[] { ("Damage", "loose board"), ("Remark", "") });

            var shown = await Device.InvokeOnMainThreadAsync(() =>
            {
                var cell = new RequestEntryCell(new NullWindowContext(wrapper));
                ((BindableObject)cell).BindingContext = item;
                return ((Grid)cell.Content).Children.OfType<TextControl>().Where(t => t.IsVisible).Select(t => t.Text).ToArray();
            });

            Assert.Equal(new[] { "Broken shelf", "Damage", "loose board" }, shown.Where(t => !string.IsNullOrEmpty(t)));
        }

        [Fact]
        public async Task AStatusWithAFormButNoTypeShowsTheRequestWithoutFields()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            wrapper.AuthenticationDetails.CurrentUser = User.Empty(wrapper);
            var server = (ServerIdentifier)1;
            var form = new RequestFormModel(TableInstance.Create(wrapper, server));
            await form.SaveAsync();
            var status = new RequestStatusModel(TableInstance.Create(wrapper, server)) { request_status_request_form_id = form.id };
            await status.SaveAsync();
            var issue = new RequestIssueModel(TableInstance.Create(wrapper, server)) { request_issue_title = "Broken shelf", request_issue_request_status_id = status.id };
            await issue.SaveAsync();
            var item = new TableItem<RequestIssueModel>(issue);
            // as the list readies it: without a type the preload renders no fields
            await issue.PreloadAsync(item);

            var shown = await Device.InvokeOnMainThreadAsync(() =>
            {
                var cell = new RequestEntryCell(new NullWindowContext(wrapper));
                ((BindableObject)cell).BindingContext = item;
                return ((Grid)cell.Content).Children.OfType<TextControl>().Where(t => t.IsVisible).Select(t => t.Text).ToArray();
            });

            Assert.Equal(new[] { "Broken shelf" }, shown.Where(t => !string.IsNullOrEmpty(t)));
        }
    }
}

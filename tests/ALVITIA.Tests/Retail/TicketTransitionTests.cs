using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Tests.Framework;
using Xamarin.Forms;
using Xunit;

namespace ALVITIA.Tests.Retail
{
    /// <summary>
    /// The status buttons of a ticket as TicketIssueControl offers them: a ticket type with the
    /// statuses "open" (first) and "done" and the two button transitions open -> done and
    /// done -> open; a ticket in "open" offers the first and refuses the second.
    /// </summary>
    [Collection("DatabaseTests")]
    public class TicketTransitionTests
    {
        private static async Task<(TicketIssueControl control, TicketTransitionModel forward, TicketTransitionModel back)> _openTicketAsync()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            var server = (ServerIdentifier)1;
            T row<T>(System.Func<ModelParameters, T> create) where T : Model => create(TableInstance.Create(wrapper, server));

            var type = row(p => new TicketListTypeIssueModel(p) { ticket_type_issue_name = "REPAIR" });
            var form = row(p => new TicketFormModel(p) { ticket_form_title = "Repair" });
            var form_data = row(p => new TicketFormDataModel(p) { ticket_form_data_ticket_form_id = form.id, ticket_form_data_title = "Note", ticket_form_data_read_in_app = 1 });
            var open = row(p => new TicketStatusModel(p) { ticket_status_ticket_type_issue_id = type.id, ticket_status_ticket_form_id = form.id, ticket_status_is_first_status = 1, ticket_status_title = "open" });
            var done = row(p => new TicketStatusModel(p) { ticket_status_ticket_type_issue_id = type.id, ticket_status_ticket_form_id = form.id, ticket_status_title = "done" });
            TicketTransitionModel transition(TicketStatusModel from, TicketStatusModel to) => row(p => new TicketTransitionModel(p)
            {
                ticket_transition_ticket_type_issue_id = type.id,
                ticket_transition_type = "BUTTON",
                ticket_transition_use_in_app = 1,
                ticket_transition_source_ticket_status_id = from.id,
                ticket_transition_target_ticket_status_id_ok = to.id,
                ticket_transition_button_text = "to " + to.ticket_status_title,
            });
            var forward = transition(open, done);
            var back = transition(done, open);
            var issue = row(p => new TicketIssueModel(p) { ticket_issue_ticket_status_id = open.id });
            foreach (Model model in new Model[] { type, form, form_data, open, done, forward, back, issue })
            {
                await model.SaveAsync();
            }

            var window = new NullWindowContext(wrapper);
            var control = new TicketIssueControl(window, new TicketIssueControlContainer(window), issue);
            await control.FinishCreatingAsync();
            return (control, forward, back);
        }

        private static bool _offers(TicketIssueControl control, TicketTransitionModel transition)
        {
            return control.Descendants().Any(e => e.StyleId == "button_transition_" + transition.id);
        }

        [Fact]
        public async Task TransitionFromTheCurrentStatusIsOffered()
        {
            var (control, forward, _) = await _openTicketAsync();

            Assert.True(_offers(control, forward));
        }

        [Fact]
        public async Task TransitionFromAnotherStatusIsRefused()
        {
            var (control, _, back) = await _openTicketAsync();

            Assert.False(_offers(control, back));
        }
    }
}

using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Shows one ticket issue at a time in a TicketIssueControl. The control loads the next issue
    /// into it (a linked issue, the issue after a transition) and keeps, across issues, the
    /// saved-handler and the state of a transition over a group of linked issues.
    /// </summary>
    public sealed class TicketIssueControlContainer : ContentView
    {
        private readonly IWindowContext _window_context;

        public TicketIssueControl IssueControl { get; private set; }

        public AsyncCommand<TicketIssueModel> HandleSaved { get; set; }

        internal TicketTransitionCheckForLinkedIssues TransitionCheckForLinkedIssues { get; set; }

        /// <summary>
        /// After a status change: true goes back to the previous page, false shows the issue
        /// again in its new status.
        /// </summary>
        public bool NavigateBackAfterTransitionChanged { get; set; }

        public TicketIssueControlContainer(IWindowContext window_context)
        {
            _window_context = window_context;
        }

        public async Task LoadIssueAsync(TicketIssueModel issue)
        {
            var control = new TicketIssueControl(_window_context, this, issue);
            IssueControl = control;
            Content = control;
            await control.FinishCreatingAsync();
        }

        public async Task ReloadAsync()
        {
            if (IssueControl != null)
            {
                await LoadIssueAsync(IssueControl.Issue);
            }
        }
    }
}

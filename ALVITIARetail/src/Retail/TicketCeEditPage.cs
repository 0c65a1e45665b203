using System.Threading.Tasks;
using Xamarin.Forms;

using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    /// <summary>
    /// A CE ticket (a POS-tool job of the CE division cluster), in the plainest form of the IM
    /// page beside it: label, category, job, priority, desired pickup date and comment;
    /// the status is shown, not edited. Saving stores the ticket and goes back.
    /// </summary>
    [DefaultPagePermissions(new string[] { "ticketce-appuser" })]
    public sealed class TicketCeEditPage : EditPage<TicketCeModel>
    {
        private readonly TextEditControl _entry_label;
        private readonly SelectBox _dropdown_category;
        private readonly SelectBox _dropdown_todo;
        private readonly SelectBox _dropdown_priority;
        private readonly TextEditControl _entry_pickup_date_desired;
        private readonly TextEditMultilineControl _editor_comment;
        private readonly TextControl _text_status;
        private readonly ValidationSubmitTextButton _button_save;

        public TicketCeEditPage(IWindowContext window_context, EditPageMode mode, TicketCeModel ticket)
            : base(window_context, mode, (mode == EditPageMode.Edit ? "#edit ticket".Translate() : "#new ticket".Translate()) + " (CE)")
        {
            _row = ticket;
            var lists = _wrapper.Get<ListService>();

            _entry_label = new TextEditControl(window_context)
            {
                Placeholder = "#label".Translate(),
                TextChangedCommand = new Command<TextChangedEventArgs>(e => _row.ticket_ce_label = e.NewTextValue ?? string.Empty),
            };
            _dropdown_category = new SelectBox(window_context)
            {
                Source = OptionSource.Create(() => lists.ListTicketCeCategory, () => (OptionKey)_row.ticket_ce_category),
                OptionSelectedCommand = new Command<OptionSelectedEventArgs>(e => _row.ticket_ce_category = (string)e.NewOptionKey),
            };
            _dropdown_todo = new SelectBox(window_context)
            {
                Source = OptionSource.Create(() => lists.ListTicketCeTodo, () => (OptionKey)_row.ticket_ce_todo),
                OptionSelectedCommand = new Command<OptionSelectedEventArgs>(e => _row.ticket_ce_todo = (string)e.NewOptionKey),
            };
            _dropdown_priority = new SelectBox(window_context)
            {
                Source = OptionSource.Create(() => lists.ListTicketCePriority, () => (OptionKey)_row.ticket_ce_priority),
                OptionSelectedCommand = new Command<OptionSelectedEventArgs>(e => _row.ticket_ce_priority = (string)e.NewOptionKey),
            };
            _entry_pickup_date_desired = new TextEditControl(window_context)
            {
                Placeholder = "#pickup date desired".Translate(),
                TextChangedCommand = new Command<TextChangedEventArgs>(e => _row.ticket_ce_pickup_date_desired = e.NewTextValue ?? string.Empty),
            };
            _editor_comment = new TextEditMultilineControl(window_context)
            {
                Placeholder = "#comment".Translate(),
                HeightRequest = 100,
                TextChangedCommand = new Command<TextChangedEventArgs>(e => _row.ticket_ce_comment = e.NewTextValue ?? string.Empty),
            };
            _text_status = new TextControl(window_context) { LineBreakMode = LineBreakMode.WordWrap };
            _button_save = new ValidationSubmitTextButton(window_context) { Text = "#save".Translate() };

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = new Thickness(10, 10, 10, 250),
                    Spacing = 10,
                    Children =
                    {
                        _entry_label, _dropdown_category, _dropdown_todo, _dropdown_priority,
                        _entry_pickup_date_desired, _editor_comment, _text_status, _button_save,
                    },
                },
            };
        }

        protected override TextButton base_button_save => _button_save;

        public override Task InitializeEditModeAsync()
        {
            _show();
            return Task.CompletedTask;
        }

        public override Task InitializeCreateModeAsync()
        {
            _show();
            return Task.CompletedTask;
        }

        public override async Task SaveAsync()
        {
            await _row.SaveAsync();
            await _window_context.GetNavigation().NavigateBackAsync();
        }

        private void _show()
        {
            _entry_label.Text = _row.ticket_ce_label;
            _entry_pickup_date_desired.Text = _row.ticket_ce_pickup_date_desired;
            _editor_comment.Text = _row.ticket_ce_comment;
            _text_status.Text = _row.ticket_ce_status_readable;
        }
    }
}

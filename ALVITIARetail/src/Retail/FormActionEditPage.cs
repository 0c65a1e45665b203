using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// One action of a job at a shop (visit, operation, ticket or request action): what it is
    /// about and its status, which the save button stores (the action counts as edited).
    /// </summary>
    public sealed class FormActionEditPage : PageControl
    {
        private readonly IRolloutViewModel _rollout;
        private readonly IRolloutActionViewModel _action;
        private readonly TextEditControl _entry_status;

        public FormActionEditPage(IWindowContext window_context, IRolloutViewModel rollout, IRolloutActionViewModel action)
            : base(window_context, "#action")
        {
            _rollout = rollout;
            _action = action;

            var layout = new StackLayout { Padding = new Thickness(10), Spacing = 6 };
            void add(string label, string value)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    layout.Children.Add(new TextControl(window_context) { Text = label.Translate(), FontAttributes = FontAttributes.Bold });
                    layout.Children.Add(new TextControl(window_context) { Text = value, LineBreakMode = LineBreakMode.WordWrap });
                }
            }
            add("#shop", (action.GetShop() ?? rollout?.GetShop()).ToLabelLong());
            add("#action type", action.GetActionType());
            add("#action group", action.GetActionGroup());
            add("#postool", action.GetPostool().ToLabelLong());
            add("#product", action.GetProduct().ToLabelLong());
            add("#material", action.GetMaterial().ToLabelLong());

            layout.Children.Add(new TextControl(window_context) { Text = "#status".Translate(), FontAttributes = FontAttributes.Bold });
            _entry_status = new TextEditControl(window_context) { Text = action.GetStatus() ?? string.Empty };
            layout.Children.Add(_entry_status);
            layout.Children.Add(new TextButton(window_context)
            {
                Text = "#save".Translate(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ClickedCommand = new AsyncCommand(_saveAsync),
            });
            Content = new ScrollView { Content = layout };
        }

        public override async Task<MenuDefinition> GetMenuAsync()
        {
            return await MenuDefinition_Shop.GetAsync(_window_context, _action.GetShop() ?? _rollout?.GetShop());
        }

        private async Task _saveAsync()
        {
            _action.SetStatus(_entry_status.Text);
            _action.MarkEdited();
            await _action.SaveAsync();
            await _window_context.GetNavigation().NavigateBackAsync();
        }
    }
}

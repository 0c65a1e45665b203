using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// The actions of a job at a shop (visit, operation, ticket, request), one cell each
    /// (FormActionEntryCell); tapping one opens it in the action editor. A job with check-in ends
    /// the list with its check-out (RolloutDummyCheckoutActionEntryCell), which leads to
    /// FormCheckoutPage, after a warning when a required action has no status.
    /// </summary>
    public sealed class FormActionListPage : ListPage
    {
        private readonly IRolloutViewModel _rollout;

        public FormActionListPage(IWindowContext window_context, IRolloutViewModel rollout)
            : base(window_context, "#actions")
        {
            _rollout = rollout ?? throw new ArgumentNullException(nameof(rollout));
        }

        public override async Task<MenuDefinition> GetMenuAsync()
        {
            return await MenuDefinition_Shop.GetAsync(_window_context, _rollout.GetShop());
        }

        protected override bool _isSearchEnabled => false;

        protected override Task<string> _getTextNoResultsFoundAsync() => Task.FromResult("#no actions found!");

        protected override Task<IReadOnlyList<Item>> _updateListInternalAsync()
        {
            var items = _rollout.GetAllActions()
                .Select(action => (Item)new NonTableItem<IRolloutActionViewModel>(action))
                .ToList();
            if (_rollout.IsCheckinEnabled())
            {
                items.Add(new NonTableItem<RolloutDummyCheckoutAction>(new RolloutDummyCheckoutAction()));
            }
            return Task.FromResult<IReadOnlyList<Item>>(items);
        }

        protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
        {
            if (base._viewValue(item, out page_type, out page_func))
            {
                return true;
            }
            if (item is NonTableItem<IRolloutActionViewModel> { Payload: { } action })
            {
                page_type = typeof(FormActionEditPage);
                page_func = () => new FormActionEditPage(_window_context, _rollout, action);
                return true;
            }
            if (item is NonTableItem<RolloutDummyCheckoutAction>)
            {
                FormCheckoutPage.CheckRequiredActions(_window_context, _rollout, () => MainThread.Of(_wrapper).BeginInvokeOnMainThread(() =>
                    _window_context.GetNavigation().NavigateTo(() => new FormCheckoutPage(_window_context, _rollout), NavigationFlags.None)));
            }
            return false;
        }
    }
}

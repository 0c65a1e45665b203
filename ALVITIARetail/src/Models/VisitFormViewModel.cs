/*
 * Adapts a VisitModel to the IRolloutViewModel contract used by the rollout forms, exposing its
 * ids, its shop, its check-in and check-out times and the visit's actions. The model is stored in
 * a SerializableState under the key "visit", which the restoring constructor reads back through
 * VisitService. The check-in and check-out setters assign the time and save the model at once.
 * OpenRolloutStartPage chooses the first page from IsCheckinEnabled, which returns true here.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Retail;
using ALVITIA.Standard;

namespace ALVITIA.Models
{

    public sealed class VisitFormViewModel : IRolloutViewModel, ISerializableStatePart
    {

        private readonly SerializableState _serializable_state;
        private readonly VisitModel _visit;

        public Wrapper _wrapper 
        {
            get { return _visit.Wrapper; }
        }

        public VisitFormViewModel(VisitModel visit)
        {
            _serializable_state = new SerializableState();
            _visit = visit;
            _serializable_state.SetModel("visit", visit);
        }

        /// <summary>
        /// Resolves the "visit" model from saved state through VisitService. A null result throws
        /// ArgumentNullException before the main constructor runs.
        /// </summary>
        public VisitFormViewModel(IWindowContext window_context, SerializedState state)
            :
        this(state.GetModel<VisitModel, VisitService>("visit", window_context) ?? throw new ArgumentNullException("visit"))
        {
        }
            
        SerializableState ISerializableStatePart.GetSerializableState()
        {
            return _serializable_state;
        }

        RowIdentifier IRolloutViewModel.GetId()
        {
            return _visit.id;
        }

        ServerIdentifier IRolloutViewModel.GetServerId()
        {
            return _visit.server_id;
        }

        ShopModel IRolloutViewModel.GetShop()
        {
            return _visit.GetShop();
        }

        RowIdentifier IRolloutViewModel.GetShopId()
        {
            return _visit.visit_shop_id;
        }

        string IRolloutViewModel.GetTableName()
        {
            return "visit";
        }

        /// <summary>
        /// The title is the fixed text "Visit", returned as an already completed task.
        /// </summary>
        Task<string> IRolloutViewModel.GetTitleAsync()
        {
            return Task.FromResult("Visit");
        }

        UnixTimestamp IRolloutViewModel.GetCheckinTime()
        {
            return _visit.visit_checkin_time;
        }

        /// <summary>
        /// Each change is saved at once, so a check-in time is stored without any separate save
        /// call.
        /// </summary>
        async Task IRolloutViewModel.SetCheckinTimeAsync(UnixTimestamp value)
        {
            _visit.visit_checkin_time = value;
            await _visit.SaveAsync();
        }

        UnixTimestamp IRolloutViewModel.GetCheckoutTime()
        {
            return _visit.visit_checkout_time;
        }

        async Task IRolloutViewModel.SetCheckoutTimeAsync(UnixTimestamp value)
        {
            _visit.visit_checkout_time = value;
            await _visit.SaveAsync();
        }

        /// <summary>
        /// Wraps each of the visit's actions in a new VisitActionFormViewModel. If the service
        /// returns null, the result is an empty list.
        /// </summary>
        IReadOnlyList<IRolloutActionViewModel> IRolloutViewModel.GetAllActions()
        {
            return _wrapper.Get<VisitActionService>()
                .GetVisitActions(_visit)?.Select(o => new VisitActionFormViewModel(o)).ToArray()
                ?? (IReadOnlyList<IRolloutActionViewModel>)ImmutableArray<IRolloutActionViewModel>.Empty;
        }

        /// <summary>
        /// The cast to IRolloutViewModel is needed because IsCheckinEnabled is implemented
        /// explicitly and cannot be called on this directly. Since it returns true, FormCheckinPage
        /// is opened.
        /// </summary>
        void IRolloutViewModel.OpenRolloutStartPage(IWindowContext window_context)
        {   
            // always checkin
            if (((IRolloutViewModel)this).IsCheckinEnabled())
            {
                window_context.GetNavigation().NavigateTo(() => new FormCheckinPage(window_context, this), NavigationFlags.None);
            }
            else
            {
                window_context.GetNavigation().NavigateTo(() => new FormActionListPage(window_context, this), NavigationFlags.None);
            }
        }

        bool IRolloutViewModel.IsCheckinEnabled()
        {
            return true;
        }
        
    }

}

/*
 * Adapts an operation-shop record to the rollout contract, so the shared check-in and action-list
 * pages can drive it. The constructor resolves the linked operation and its group once, and the
 * title and the check-in decision read them from there. The model is stored in a serializable
 * state under a fixed key, so the second constructor can rebuild the view model from saved state.
 * Each check-in and checkout setter writes its field and saves the record at once. The start page
 * is the check-in page when check-in is enabled, and otherwise the action list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;

using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Standard;
using ALVITIA.Retail;

namespace ALVITIA.Models
{
	public sealed class OperationShopFormViewModel : ISerializableStatePart, IRolloutViewModel
	{
		static readonly SettingsKey _operation_shopKey = (SettingsKey)"operation_shop";

		readonly SerializableState _serializable_state;

		readonly OperationShopModel _operation_shop;
		readonly OperationModel _operation;
		readonly OperationGroupModel _operation_group;

		public OperationShopFormViewModel(OperationShopModel operation_shop)
		{
			_serializable_state = new SerializableState();

			_operation_shop = operation_shop ?? throw new ArgumentNullException(nameof(operation_shop));

			// A shop without an operation is rejected here, because the name, subtitle, id and
			// title accessors read _operation without checking it.
			var operation = operation_shop?.GetOperation();
			if (operation == null)
			{
				throw new ArgumentNullException(nameof(operation));
			}
			_operation = operation;
			// The group may be null; GetTitleAsync falls back to an empty title and
			// IsCheckinEnabled treats a missing group as no check-in.
			_operation_group = _operation?.GetOperationGroup();

			// The restore constructor reads the model back under this same key, so the two must
			// stay in step.
			_serializable_state.SetModel(_operation_shopKey, operation_shop);
		}

		/// <summary>
		/// Rebuilds from saved state by loading the model through its service; if no model comes
		/// back, this throws instead of building an empty view model.
		/// </summary>
		public OperationShopFormViewModel(IWindowContext window_context, SerializedState state) : this(state.GetModel<OperationShopModel, OperationShopService>(_operation_shopKey, window_context) ?? throw new ArgumentNullException("operation_shop"))
		{
		}

		SerializableState ISerializableStatePart.GetSerializableState() => _serializable_state;

		RowIdentifier IRolloutViewModel.GetId() => _operation_shop.id;
		ServerIdentifier IRolloutViewModel.GetServerId() => _operation_shop.server_id;

		ShopModel IRolloutViewModel.GetShop() => _operation_shop.GetShop();
		RowIdentifier IRolloutViewModel.GetShopId() => _operation_shop.operation_shop_shop_id;

		string IRolloutViewModel.GetTableName() => "operation_shop";

		internal RowIdentifier GetOperationId() => _operation.id;
		internal string GetOperationName() => _operation.operation_name;
		internal string GetOperationSubtitle() => _operation.operation_subtitle;

		Task<string> IRolloutViewModel.GetTitleAsync()
		{
			var group_title = _operation_group?.GetTitle() ?? string.Empty;
			var operation_name = _operation.operation_name ?? string.Empty;
			var operation_subtitle = _operation.operation_subtitle ?? string.Empty;
			// Name and subtitle are dropped when the group title already contains them, and an
			// empty name is always dropped because every string contains "". For example, group
			// "Spring Promo", name "Promo" and subtitle "Week 2" lose "Promo", leaving "Spring
			// Promo" and "Week 2" joined with a space.
			return Task.FromResult(new[] { group_title, group_title.Contains(operation_name) ? string.Empty : operation_name, group_title.Contains(operation_subtitle) ? string.Empty : operation_subtitle }.Select((s) => s?.Trim() ?? string.Empty).Where((s) => !string.IsNullOrEmpty(s)).Join(" "));
		}

		UnixTimestamp IRolloutViewModel.GetCheckinTime() => _operation_shop.operation_shop_checkin_time;
		/// <summary>
		/// Each time setter saves straight away, so setting a time persists it even if nothing else
		/// is saved.
		/// </summary>
		async Task IRolloutViewModel.SetCheckinTimeAsync(UnixTimestamp value) { _operation_shop.operation_shop_checkin_time = value; await _operation_shop.SaveAsync(); }
		UnixTimestamp IRolloutViewModel.GetCheckoutTime() => _operation_shop.operation_shop_checkout_time;
		async Task IRolloutViewModel.SetCheckoutTimeAsync(UnixTimestamp value) { _operation_shop.operation_shop_checkout_time = value; await _operation_shop.SaveAsync(); }

		/// <summary>
		/// Sorting by action_group and then by id keeps the actions in a stable order within each
		/// group.
		/// </summary>
		IReadOnlyList<IRolloutActionViewModel> IRolloutViewModel.GetAllActions() => _operation_shop?.GetActions().OrderBy(a => a.action_group).ThenBy(a => a.id).Select(o => new ActionFormViewModel(o)).ToArray<IRolloutActionViewModel>() ?? (IReadOnlyList<IRolloutActionViewModel>)ImmutableArray<IRolloutActionViewModel>.Empty;

		void IRolloutViewModel.OpenRolloutStartPage(IWindowContext window_context)
		{
			if (((IRolloutViewModel)this).IsCheckinEnabled())
			{
				window_context.GetNavigation().NavigateTo(() => new FormCheckinPage(window_context, this));
			}
			else
			{
				window_context.GetNavigation().NavigateTo(() => new FormActionListPage(window_context, this));
			}
		}

		bool IRolloutViewModel.IsCheckinEnabled()
		{
			// An app whose short name contains "estore" always uses check-in, whatever the group
			// says; otherwise a non-zero group flag turns it on.
			if (Platform.ApplicationDetails.AppNameShort.Contains("estore"))
			{
				return true;
			}
			if (_operation_group == null)
			{
				return false;
			}
			return _operation_group.operation_group_use_checkin != 0;
		}
	}
}

/*
 * Exposes one ticket action row through the rollout action contract used by the form pages.
 * Getters and setters go straight to the underlying model, and only SaveAsync persists changes.
 * Linked records such as postools, products, materials, issues and survey items are looked up
 * through services from the model's own wrapper, using the action's server id. The Write methods
 * stamp this action's id onto linked records and fill in a type id only where the target has none.
 * The model is kept under a fixed key so the view model can be rebuilt from saved state.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Immutable;

using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Retail;
using ALVITIA.Framework;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
	public sealed class TicketActionFormViewModel : ISerializableStatePart, IRolloutActionViewModel
	{
		static readonly SettingsKey _ticket_actionKey = (SettingsKey)"ticket_action";

		readonly SerializableState _serializable_state;

		readonly TicketActionModel _ticket_action;

		/// <summary>
		/// Services and the current user both come from the model's wrapper, so every lookup runs
		/// in the model's own context.
		/// </summary>
		public Wrapper _wrapper => _ticket_action.Wrapper;

		public TicketActionFormViewModel(TicketActionModel ticket_action)
		{
			_serializable_state = new SerializableState();

			_ticket_action = ticket_action;

			_serializable_state.SetModel(_ticket_actionKey, ticket_action);

		}

		/// <summary>
		/// Restores from saved state; a model that cannot be loaded throws instead of giving an
		/// empty view model.
		/// </summary>
		public TicketActionFormViewModel(IWindowContext window_context, SerializedState state) : this(state.GetModel<TicketActionModel, TicketActionService>(_ticket_actionKey, window_context) ?? throw new System.ArgumentNullException("ticket_action"))
		{
		}

		public TicketIssueModel GetIssue() => _ticket_action.GetTicketIssue();

		SerializableState ISerializableStatePart.GetSerializableState() => _serializable_state;

		RowIdentifier IRolloutActionViewModel.GetId() => _ticket_action.id;

		ShopModel IRolloutActionViewModel.GetShop() => _ticket_action.GetShop();
		RowIdentifier IRolloutActionViewModel.GetShopId() => _ticket_action.ticket_action_shop_id;

		string IRolloutActionViewModel.GetTableName() => "ticket_action";

		string IRolloutActionViewModel.GetActionType() => _ticket_action.ticket_action_type;
		string IRolloutActionViewModel.GetActionGroup() => _ticket_action.ticket_action_group;

		ServerIdentifier IRolloutActionViewModel.GetServerId() => _ticket_action.server_id;

		string IRolloutActionViewModel.GetStatus() => _ticket_action.ticket_action_status;
		/// <summary>
		/// Only the in-memory model changes here; callers must call SaveAsync to persist the
		/// status, the comment or the coordinates.
		/// </summary>
		void IRolloutActionViewModel.SetStatus(string value) { _ticket_action.ticket_action_status = value; }

		void IRolloutActionViewModel.SetGeoCoordinates(PortableLocation location)
		{
			_ticket_action.ticket_action_geo_lat = location.Latitude;
			_ticket_action.ticket_action_geo_lng = location.Longitude;
		}
		async Task IRolloutActionViewModel.SaveAsync() => await _ticket_action.SaveAsync();

		/// <summary>
		/// Always overwrites the editor and the edit time with the current user, whose id is looked
		/// up for this action's server.
		/// </summary>
		void IRolloutActionViewModel.MarkEdited()
		{
			_ticket_action.ticket_action_user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _ticket_action.server_id];
			_ticket_action.ticket_action_user_name = _wrapper.AuthenticationDetails.CurrentUser.user_name_default;
			_ticket_action.ticket_action_time_edit = UnixTimestamp.Now;
		}

		void IRolloutActionViewModel.MarkStarted()
		{
			// Sets the editor only when no edit time exists yet, so the user who first started the
			// action is kept when it is started again.
			if (_ticket_action.ticket_action_time_edit.IsNull())
			{
				_ticket_action.ticket_action_user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _ticket_action.server_id];
				_ticket_action.ticket_action_user_name = _wrapper.AuthenticationDetails.CurrentUser.user_name_default;
				_ticket_action.ticket_action_time_edit = UnixTimestamp.Now;
			}
		}

		/// <summary>
		/// FirstOrDefault gives null when no postool, product or material is linked to this action.
		/// </summary>
		PostoolModel IRolloutActionViewModel.GetPostool() => _wrapper.Get<PostoolService>().GetByTicketAction(_ticket_action).FirstOrDefault();
		ProductModel IRolloutActionViewModel.GetProduct() => _wrapper.Get<ProductService>().GetByTicketAction(_ticket_action).FirstOrDefault();
		MaterialModel IRolloutActionViewModel.GetMaterial() => _wrapper.Get<MaterialService>().GetByTicketAction(_ticket_action).FirstOrDefault();

		TicketIssueModel IRolloutActionViewModel.GetTicketIssue() => _wrapper.Get<TicketIssueService>().GetById(_ticket_action.server_id, _ticket_action.ticket_action_ticket_issue_id);
		TicketListTypeIssueModel IRolloutActionViewModel.GetTicketListTypeIssue() => _wrapper.Get<TicketListTypeIssueService>().GetById(_ticket_action.server_id, _ticket_action.ticket_action_ticket_type_issue_id);
		FmsSurveyModel IRolloutActionViewModel.GetFmsSurvey() => _wrapper.Get<FmsSurveyService>().GetById(_ticket_action.server_id, _ticket_action.ticket_action_fms_survey_id);
		FmsSurveyActionModel IRolloutActionViewModel.GetFmsSurveyAction() => _wrapper.Get<FmsSurveyActionService>().GetById(_ticket_action.server_id, _ticket_action.ticket_action_fms_survey_action_id);

		RowIdentifier? IRolloutActionViewModel.GetTypePostoolId() => _ticket_action.ticket_action_type_postool_id;
		RowIdentifier? IRolloutActionViewModel.GetTypeProductId() => _ticket_action.ticket_action_type_product_id;
		RowIdentifier? IRolloutActionViewModel.GetTypeMaterialId() => _ticket_action.ticket_action_type_material_id;

		/// <summary>
		/// The guids are stored as one comma-separated string, and empty entries are dropped:
		/// "a,,b" gives ["a", "b"] and "" gives an empty array.
		/// </summary>
		ImmutableArray<string> IRolloutActionViewModel.GetFileGuids() => _ticket_action.ticket_action_file_guids.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).ToImmutableArray();

		string IRolloutActionViewModel.GetCommand() => _ticket_action.ticket_action_command;
		string IRolloutActionViewModel.GetComment() => _ticket_action.ticket_action_comment;
		void IRolloutActionViewModel.SetComment(string value) { _ticket_action.ticket_action_comment = value; }

		/// <summary>
		/// A "PHOTO" action offers a photo without requiring one. The photo and comment flags count
		/// any value of 1 or more, while IsRequired needs exactly 1, so a value of 2 means a
		/// required photo but not a required action.
		/// </summary>
		bool IRolloutActionViewModel.IsPhotoAvailable() => _ticket_action.ticket_action_photo_is_required >= 1 || _ticket_action.ticket_action_type == "PHOTO";
		bool IRolloutActionViewModel.IsPhotoRequired() => _ticket_action.ticket_action_photo_is_required >= 1;
		bool IRolloutActionViewModel.IsCommentRequired() => _ticket_action.ticket_action_comment_is_required >= 1;
		bool IRolloutActionViewModel.IsRequired() => _ticket_action.ticket_action_is_required == 1;

		/// <summary>
		/// The keys match the two fields that WriteToShopAsset sets.
		/// </summary>
		IReadOnlyDictionary<string, object> IRolloutActionViewModel.GetShopAssetReferenceData() => new Dictionary<string, object>() { ["ticket_action_id"] = _ticket_action.id, ["ticket_issue_id"] = _ticket_action.ticket_action_ticket_issue_id }.ToImmutableDictionary();
		void IRolloutActionViewModel.WriteToShopAsset(ShopAssetModel shop_asset)
		{
			shop_asset.ticket_action_id = _ticket_action.id;
			shop_asset.ticket_issue_id = _ticket_action.ticket_action_ticket_issue_id;
		}

		void IRolloutActionViewModel.WriteToPostool(PostoolModel postool)
		{
			postool.postool_ticket_action_id = _ticket_action.id;
			// The action's type is copied only when none is set, so a type already chosen on the
			// postool is kept; products and materials below follow the same rule.
			if (postool.type_postool_id == RowIdentifier.Zero)
			{
				postool.type_postool_id = _ticket_action.ticket_action_type_postool_id;
			}
		}

		void IRolloutActionViewModel.WriteToProduct(ProductModel product)
		{
			product.product_ticket_action_id = _ticket_action.id;
			if (product.type_product_id == RowIdentifier.Zero)
			{
				product.type_product_id = _ticket_action.ticket_action_type_product_id;
			}
		}

		void IRolloutActionViewModel.WriteToMaterial(MaterialModel material)
		{
			material.material_ticket_action_id = _ticket_action.id;
			if (material.material_type_material_id == RowIdentifier.Zero)
			{
				material.material_type_material_id = _ticket_action.ticket_action_type_material_id;
			}
		}

		/// <summary>
		/// Matches on the same ticket_action_id that WriteToShopAsset stamps, so assets written for
		/// this action load back into the control.
		/// </summary>
		void IRolloutActionViewModel.LoadShopAssets(PhotoControl photo_control) => photo_control.Load<ShopAssetModel, ShopAssetService>((shop_asset) => shop_asset.ticket_action_id == _ticket_action.id);
		void IRolloutActionViewModel.AssignTicketIssue(TicketIssueModel issue) => _ticket_action.ticket_action_ticket_issue_id = issue.id;
		void IRolloutActionViewModel.AssignFmsSurveyAction(FmsSurveyActionModel fms_survey_action) => _ticket_action.ticket_action_fms_survey_action_id = fms_survey_action.id;

		/// <summary>
		/// The rollout's id is stored as ticket_issue_id, which fits when the rollout is a ticket
		/// view model whose id is the issue id.
		/// </summary>
		void IRolloutActionViewModel.WriteToJsonRecord(IRolloutViewModel rollout, TimeRecordModel.JsonShop json) => json.ticket_actions.Add(new TimeRecordModel.JsonShop.TicketActionEntry() { ticket_issue_id = rollout.GetId(), ticket_action_id = _ticket_action.id });

		/// <summary>
		/// Returns every action of this action's issue, including this one, as new view models;
		/// without an issue the list is empty.
		/// </summary>
		IReadOnlyList<IRolloutActionViewModel> IRolloutActionViewModel.GetAllActions()
		{
			var issue = _ticket_action.GetTicketIssue();
			if (issue != null)
			{
				return _wrapper.Get<TicketActionService>().GetTicketActions(issue).Select(a => new TicketActionFormViewModel(a)).ToArray();
			}
			else
			{
				return ImmutableArray<IRolloutActionViewModel>.Empty;
			}
		}
	}
}

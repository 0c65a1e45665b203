/*
 * Adapts an ActionModel to the rollout action interface, so forms can read and change an action
 * without touching its fields directly. Each member either reads or writes the wrapped action, or
 * asks a service from the action's Wrapper for linked records such as postools, products,
 * materials, tickets and surveys. The action is kept in a SerializableState under the key
 * "action", and the second constructor reads that same key back, so the two constructors must use
 * the same key. Setters and the Mark and WriteTo methods only change in-memory models; the action
 * is stored only when SaveAsync is awaited.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Retail;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    /// <summary>
    /// This class provides a project-specific implementation of the IRolloutActionViewModel interface for the Action class.
    /// </summary>
    public sealed class ActionFormViewModel : IRolloutActionViewModel, ISerializableStatePart
    {
        /// <summary>
        /// Holds the action under the key "action", so a saved form state can rebuild this view
        /// model through the second constructor.
        /// </summary>
        private readonly SerializableState _serializable_state = new SerializableState();

        /// <summary>
        /// The one action this view model wraps; it is set once in the constructor, and every
        /// interface member works on it.
        /// </summary>
        private readonly ActionModel _action;
        /// <summary>
        /// Read from the action on every access rather than cached, so services always come from
        /// the Wrapper the action carries.
        /// </summary>
        public Wrapper _wrapper => _action.Wrapper;

        // -----------------------------------------------------------------------------------------

        /// <summary>
        /// Create a form view model for an action.
        /// </summary>
        public ActionFormViewModel(ActionModel action)
        {
            _action = action;

            // If this key differs from the one the restoring constructor passes to GetModel,
            // restoring finds nothing and the constructor throws ArgumentNullException.
            _serializable_state.SetModel("action", action);
        }

        /// <summary>
        /// Create a form view model from a saved state.
        /// </summary>
        public ActionFormViewModel(IWindowContext window_context, SerializedState state)
            : this(state.GetModel<ActionModel, ActionService>("action", window_context) ?? throw new ArgumentNullException("action"))
        { }

        // -----------------------------------------------------------------------------------------

        SerializableState ISerializableStatePart.GetSerializableState() => _serializable_state;

        // -----------------------------------------------------------------------------------------

        RowIdentifier IRolloutActionViewModel.GetId() => _action.id;

        // -----------------------------------------------------------------------------------------

        ShopModel IRolloutActionViewModel.GetShop() => _action.GetOperationShop()?.GetShop();
        /// <summary>
        /// An action without an operation shop gives shop id 0 here, while GetShop above returns
        /// null in the same case.
        /// </summary>
        RowIdentifier IRolloutActionViewModel.GetShopId() => _action.GetOperationShop()?.operation_shop_shop_id ?? 0;

        string IRolloutActionViewModel.GetTableName() => "action";

        // -----------------------------------------------------------------------------------------

        string IRolloutActionViewModel.GetActionType() => _action.action_type;

        string IRolloutActionViewModel.GetActionGroup() => _action.action_group;

        ServerIdentifier IRolloutActionViewModel.GetServerId() => _action.server_id;

        // -----------------------------------------------------------------------------------------

        string IRolloutActionViewModel.GetStatus() => _action.action_status;

        /// <summary>
        /// Only changes the model; the new status is stored when SaveAsync runs.
        /// </summary>
        void IRolloutActionViewModel.SetStatus(string value) => _action.action_status = value;

        /// <summary>
        /// Copies both coordinates onto the action; like the status, they are stored only by
        /// SaveAsync.
        /// </summary>
        void IRolloutActionViewModel.SetGeoCoordinates(PortableLocation location)
        {
            _action.action_geo_lat = location.Latitude;
            _action.action_geo_lng = location.Longitude;
        }

        async Task IRolloutActionViewModel.SaveAsync() => await _action.SaveAsync();

        // -----------------------------------------------------------------------------------------

        void IRolloutActionViewModel.MarkEdited()
        {
            // Overwrites the user and the end time on every call, so the last edit wins; the user
            // id is looked up for the action's own server_id.
            _action.action_user_id = _action.Wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _action.server_id];
            _action.action_time_end = UnixTimestamp.Now;
        }

        /// <summary>
        /// Records the start only once, because the guard below checks the start time.
        /// </summary>
        void IRolloutActionViewModel.MarkStarted()
        {
            // If the start time is already set, nothing changes, so a second call keeps the first
            // start time and its user.
            if (_action.action_time_start.IsNull())
            {
                _action.action_user_id = _action.Wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _action.server_id];
                _action.action_time_start = UnixTimestamp.Now;
            }
        }

        // -----------------------------------------------------------------------------------------

        PostoolModel IRolloutActionViewModel.GetPostool() => _wrapper.Get<ALVITIA.Retail.PostoolService>().GetByAction(_action).FirstOrDefault();

        /// <summary>
        /// A lookup of linked products that may find several or none; only the first is used, and
        /// null is returned when none exists, as with postools and materials.
        /// </summary>
        ProductModel IRolloutActionViewModel.GetProduct() => _wrapper.Get<ALVITIA.Retail.ProductService>().GetByAction(_action).FirstOrDefault();

        MaterialModel IRolloutActionViewModel.GetMaterial() => _wrapper.Get<ALVITIA.Retail.MaterialService>().GetByAction(_action).FirstOrDefault();

        TicketIssueModel IRolloutActionViewModel.GetTicketIssue() => _wrapper.Get<ALVITIA.Retail.TicketIssueService>().GetById(_action.server_id, _action.action_ticket_issue_id);

        TicketListTypeIssueModel IRolloutActionViewModel.GetTicketListTypeIssue() => _wrapper.Get<ALVITIA.Retail.TicketListTypeIssueService>().GetById(_action.server_id, _action.action_ticket_type_issue_id);

        /// <summary>
        /// The survey id is not held in a field of its own; it is parsed from action_params with
        /// ToLong and cast to a row id.
        /// </summary>
        FmsSurveyModel IRolloutActionViewModel.GetFmsSurvey() => _wrapper.Get<FmsSurveyService>().GetById(_action.server_id, (RowIdentifier)_action.action_params.ToLong());

        FmsSurveyActionModel IRolloutActionViewModel.GetFmsSurveyAction() => _wrapper.Get<FmsSurveyActionService>().GetById(_action.server_id, _action.fms_survey_action_id);

        // -----------------------------------------------------------------------------------------

        RowIdentifier? IRolloutActionViewModel.GetTypePostoolId() => string.IsNullOrEmpty(_action.type_postool_id) ? null : (RowIdentifier?)_action.type_postool_id.ToLong();
        /// <summary>
        /// Type ids are held as strings: null or empty gives null, any other value is converted
        /// with ToLong, so "42" becomes 42. The postool and material type getters follow the same
        /// rule.
        /// </summary>
        RowIdentifier? IRolloutActionViewModel.GetTypeProductId() => string.IsNullOrEmpty(_action.type_product_id) ? null : (RowIdentifier?)_action.type_product_id.ToLong();
        RowIdentifier? IRolloutActionViewModel.GetTypeMaterialId() => string.IsNullOrEmpty(_action.type_material_id) ? null : (RowIdentifier?)_action.type_material_id.ToLong();

        // -----------------------------------------------------------------------------------------

        ImmutableArray<string> IRolloutActionViewModel.GetFileGuids() => _action.action_file_guids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToImmutableArray();
        string IRolloutActionViewModel.GetCommand() => _action.action_command;

        string IRolloutActionViewModel.GetComment() => _action.action_comment;
        void IRolloutActionViewModel.SetComment(string value) => _action.action_comment = value;

        /// <summary>
        /// Photo is available when the photo param is 1 or more, or when the type is "PHOTO". Param
        /// 2 gives available and required, param 1 gives available only, and param 0 with type
        /// "PHOTO" gives available but not required.
        /// </summary>
        bool IRolloutActionViewModel.IsPhotoAvailable() => _action.action_photo_param >= 1 || _action.action_type == "PHOTO";
        bool IRolloutActionViewModel.IsPhotoRequired() => _action.action_photo_param == 2;
        /// <summary>
        /// Each flag counts only when it equals 1 exactly, so a value of 2 reads as false.
        /// </summary>
        bool IRolloutActionViewModel.IsCommentRequired() => _action.action_comment_param == 1;
        bool IRolloutActionViewModel.IsRequired() => _action.action_is_required == 1;

        // -----------------------------------------------------------------------------------------

        IReadOnlyDictionary<string, object> IRolloutActionViewModel.GetShopAssetReferenceData() => new Dictionary<string, object>
        {
            ["action_id"] = _action.id,
            ["operation_id"] = _action.GetOperationShop()?.operation_shop_operation_id,
        }.ToImmutableDictionary();

        /// <summary>
        /// Links a shop asset to this action and its operation. With no operation shop, the
        /// operation id becomes 0, while GetShopAssetReferenceData above puts null there.
        /// </summary>
        void IRolloutActionViewModel.WriteToShopAsset(ShopAssetModel shop_asset)
        {
            shop_asset.action_id = _action.id;
            shop_asset.operation_id = _action.GetOperationShop()?.operation_shop_operation_id ?? 0;
        }
        /// <summary>
        /// The action id is always written. The type is copied from the action's string field only
        /// when the postool has none yet (0), so a type that is already set is kept.
        /// </summary>
        void IRolloutActionViewModel.WriteToPostool(PostoolModel postool)
        {
            postool.action_id = _action.id;
            if (postool.type_postool_id == 0)
            {
                postool.type_postool_id = (RowIdentifier)_action.type_postool_id.ToLong();
            }
        }
        /// <summary>
        /// Same rule as for postools: the action link is always set, and the type is filled only
        /// when it is 0.
        /// </summary>
        void IRolloutActionViewModel.WriteToProduct(ProductModel product)
        {
            product.action_id = _action.id;
            if (product.type_product_id == 0)
            {
                product.type_product_id = (RowIdentifier)_action.type_product_id.ToLong();
            }
        }
        /// <summary>
        /// Materials use their own material_ field names, but follow the same rule of setting the
        /// link always and the type only when it is 0.
        /// </summary>
        void IRolloutActionViewModel.WriteToMaterial(MaterialModel material)
        {
            material.material_action_id = _action.id;
            if (material.material_type_material_id == 0)
            {
                material.material_type_material_id = (RowIdentifier)_action.type_material_id.ToLong();
            }
        }

        // -----------------------------------------------------------------------------------------

        void IRolloutActionViewModel.LoadShopAssets(PhotoControl photo_control) => photo_control.Load<ShopAssetModel, ShopAssetService>(shop_asset => shop_asset.action_id == _action.id);

        /// <summary>
        /// Stores only the issue's id on the action; it is kept once SaveAsync runs.
        /// </summary>
        void IRolloutActionViewModel.AssignTicketIssue(TicketIssueModel issue) => _action.action_ticket_issue_id = issue.id;

        void IRolloutActionViewModel.AssignFmsSurveyAction(FmsSurveyActionModel fms_survey_action)
        {
            _action.fms_survey_action_id = fms_survey_action.id;
        }

        // -----------------------------------------------------------------------------------------

        void IRolloutActionViewModel.WriteToJsonRecord(IRolloutViewModel rollout, TimeRecordModel.JsonShop json)
        {
            // This cast requires the rollout to be an OperationShopFormViewModel; any other
            // IRolloutViewModel throws InvalidCastException here.
            var operation_shop_view_model = (OperationShopFormViewModel)rollout;

            // Each call appends one entry. The operation id, name and subtitle come from the
            // rollout, while the command and status come from this action.
            json.actions.Add(new TimeRecordModel.JsonShop.ActionEntry
            {
                action_id = _action.id,
                operation_id = operation_shop_view_model.GetOperationId(),
                operation_name = operation_shop_view_model.GetOperationName(),
                operation_subtitle = operation_shop_view_model.GetOperationSubtitle(),
                action_command = _action.action_command,
                action_status = _action.action_status,
            });
        }

        IReadOnlyList<IRolloutActionViewModel> IRolloutActionViewModel.GetAllActions()
        {
            // Wraps every action of the same operation shop in a new view model. The result is an
            // empty array when the action has no operation shop or GetActions returns null.
            return (IReadOnlyList<IRolloutActionViewModel>)_action.GetOperationShop()?.GetActions()?.Select(o => new ActionFormViewModel(o)).ToArray() ?? ImmutableArray<IRolloutActionViewModel>.Empty;
        }
    }
}

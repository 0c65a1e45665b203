/*
 * Adapts a RequestActionModel to the rollout action interface and reads and writes its
 * request_action_* fields. The model is kept in a SerializableState under "request_action", and
 * the restoring constructor reads that same key back. Linked postools, products, materials and
 * shop assets point to the request action's id, and shop assets also point to its request issue.
 * Type ids are already nullable row ids, so no parsing is needed. GetAllActions goes through the
 * request issue to list all of its request actions. Changes stay in memory until SaveAsync stores
 * them.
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
    /// This class provides a project-specific implementation of the IRolloutActionViewModel interface for the RequestAction class.
    /// </summary>
    public sealed class RequestActionFormViewModel : IRolloutActionViewModel, ISerializableStatePart
    {
        /// <summary>
        /// Holds the request action under "request_action"; this key must match the one read by the
        /// restoring constructor.
        /// </summary>
        private readonly SerializableState _serializable_state = new SerializableState();

        /// <summary>
        /// The request action that every member reads and writes; it is set once in the
        /// constructor.
        /// </summary>
        private readonly RequestActionModel _request_action;
        /// <summary>
        /// Resolved through the request action on every access, so services come from the Wrapper
        /// that model carries.
        /// </summary>
        public Wrapper _wrapper => _request_action.Wrapper;

        // -----------------------------------------------------------------------------------------

        /// <summary>
        /// Create a form view model for a request action.
        /// </summary>
        public RequestActionFormViewModel(RequestActionModel request_action)
        {
            _request_action = request_action;

            // A different key here would make the restoring constructor's GetModel return null and
            // throw ArgumentNullException.
            _serializable_state.SetModel("request_action", request_action);
        }

        /// <summary>
        /// Create a form view model from a saved state.
        /// </summary>
        public RequestActionFormViewModel(IWindowContext window_context, SerializedState state)
            : this(state.GetModel<RequestActionModel, RequestActionService>("request_action", window_context) ?? throw new ArgumentNullException("request_action"))
        { }

        // -----------------------------------------------------------------------------------------

        public RequestIssueModel GetIssue() => _request_action.GetRequestIssue();

        // -----------------------------------------------------------------------------------------

        SerializableState ISerializableStatePart.GetSerializableState() => _serializable_state;

        // -----------------------------------------------------------------------------------------

        RowIdentifier IRolloutActionViewModel.GetId() => _request_action.id;

        // -----------------------------------------------------------------------------------------

        ShopModel IRolloutActionViewModel.GetShop() => _request_action.GetShop();
        /// <summary>
        /// The shop id is read directly from the request action's own field, so it does not depend
        /// on the request issue being loaded.
        /// </summary>
        RowIdentifier IRolloutActionViewModel.GetShopId() => _request_action.request_action_shop_id;
        
        string IRolloutActionViewModel.GetTableName() => "request_action";

        // -----------------------------------------------------------------------------------------

        string IRolloutActionViewModel.GetActionType() => _request_action.request_action_type;

        string IRolloutActionViewModel.GetActionGroup() => _request_action.request_action_group;

        ServerIdentifier IRolloutActionViewModel.GetServerId() => _request_action.server_id;

        // -----------------------------------------------------------------------------------------

        string IRolloutActionViewModel.GetStatus() => _request_action.request_action_status;

        /// <summary>
        /// Changes the model only; SaveAsync stores the new status.
        /// </summary>
        void IRolloutActionViewModel.SetStatus(string value) => _request_action.request_action_status = value;

        /// <summary>
        /// Copies the coordinates onto the request action without saving them.
        /// </summary>
        void IRolloutActionViewModel.SetGeoCoordinates(PortableLocation location)
        {
            _request_action.request_action_geo_lat = location.Latitude;
            _request_action.request_action_geo_lng = location.Longitude;
        }
        async Task IRolloutActionViewModel.SaveAsync() => await _request_action.SaveAsync();

        // -----------------------------------------------------------------------------------------

        void IRolloutActionViewModel.MarkEdited()
        {
            // Every call overwrites the user id for the request action's server, the user's
            // default name and the edit time.
            _request_action.request_action_user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _request_action.server_id];
            _request_action.request_action_user_name = _wrapper.AuthenticationDetails.CurrentUser.user_name_default;
            _request_action.request_action_time_edit = UnixTimestamp.Now;
        }

        /// <summary>
        /// Unlike a plain action, which has a separate start time, this version uses the edit time
        /// as its start marker.
        /// </summary>
        void IRolloutActionViewModel.MarkStarted()
        {
            // Any edit time already set, whether from MarkEdited or an earlier MarkStarted, blocks
            // this branch. So calling MarkStarted after MarkEdited changes nothing.
            if (_request_action.request_action_time_edit.IsNull())
            {
                _request_action.request_action_user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _request_action.server_id];
                _request_action.request_action_user_name = _wrapper.AuthenticationDetails.CurrentUser.user_name_default;
                _request_action.request_action_time_edit = UnixTimestamp.Now;
            }
        }

        // -----------------------------------------------------------------------------------------

        PostoolModel IRolloutActionViewModel.GetPostool() => _wrapper.Get<ALVITIA.Retail.PostoolService>().GetByRequestAction(_request_action).FirstOrDefault();

        /// <summary>
        /// Uses the first product linked to the request action, or null if there is none; postools
        /// and materials are looked up the same way.
        /// </summary>
        ProductModel IRolloutActionViewModel.GetProduct() => _wrapper.Get<ALVITIA.Retail.ProductService>().GetByRequestAction(_request_action).FirstOrDefault();

        MaterialModel IRolloutActionViewModel.GetMaterial() => _wrapper.Get<ALVITIA.Retail.MaterialService>().GetByRequestAction(_request_action).FirstOrDefault();

        TicketIssueModel IRolloutActionViewModel.GetTicketIssue() => _wrapper.Get<ALVITIA.Retail.TicketIssueService>().GetById(_request_action.server_id, _request_action.request_action_ticket_issue_id);

        TicketListTypeIssueModel IRolloutActionViewModel.GetTicketListTypeIssue() => _wrapper.Get<ALVITIA.Retail.TicketListTypeIssueService>().GetById(_request_action.server_id, _request_action.request_action_ticket_type_issue_id);

        /// <summary>
        /// The survey id comes from its own field, not from a params string.
        /// </summary>
        FmsSurveyModel IRolloutActionViewModel.GetFmsSurvey() => _wrapper.Get<FmsSurveyService>().GetById(_request_action.server_id, _request_action.request_action_fms_survey_id);

        FmsSurveyActionModel IRolloutActionViewModel.GetFmsSurveyAction() => _wrapper.Get<FmsSurveyActionService>().GetById(_request_action.server_id, _request_action.request_action_fms_survey_action_id);

        // -----------------------------------------------------------------------------------------

        RowIdentifier? IRolloutActionViewModel.GetTypePostoolId() => _request_action.request_action_type_postool_id;
        /// <summary>
        /// Returned as the model holds it, so null means the request action has no product type.
        /// </summary>
        RowIdentifier? IRolloutActionViewModel.GetTypeProductId() => _request_action.request_action_type_product_id;
        RowIdentifier? IRolloutActionViewModel.GetTypeMaterialId() => _request_action.request_action_type_material_id;

        // -----------------------------------------------------------------------------------------

        ImmutableArray<string> IRolloutActionViewModel.GetFileGuids() => _request_action.request_action_file_guids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToImmutableArray();
        string IRolloutActionViewModel.GetCommand() => _request_action.request_action_command;

        string IRolloutActionViewModel.GetComment() => _request_action.request_action_comment;
        void IRolloutActionViewModel.SetComment(string value) => _request_action.request_action_comment = value;

        /// <summary>
        /// Photo is available when the required flag is positive, or when the type is "PHOTO". Flag
        /// 0 with type "PHOTO" gives available but not required, and a flag of 1 gives both.
        /// </summary>
        bool IRolloutActionViewModel.IsPhotoAvailable() => _request_action.request_action_photo_is_required > 0 || _request_action.request_action_type == "PHOTO";
        bool IRolloutActionViewModel.IsPhotoRequired() => _request_action.request_action_photo_is_required > 0;
        /// <summary>
        /// Any positive value counts as required, while IsRequired below needs exactly 1.
        /// </summary>
        bool IRolloutActionViewModel.IsCommentRequired() => _request_action.request_action_comment_is_required > 0;
        bool IRolloutActionViewModel.IsRequired() => _request_action.request_action_is_required == 1;
        
        // -----------------------------------------------------------------------------------------

        IReadOnlyDictionary<string, object> IRolloutActionViewModel.GetShopAssetReferenceData() => new Dictionary<string, object>
        {
            ["request_action_id"] = _request_action.id,
            ["request_issue_id"] = _request_action.request_action_request_issue_id,
        }.ToImmutableDictionary();

        /// <summary>
        /// Links the shop asset to both the request action and the request issue that the request
        /// action refers to.
        /// </summary>
        void IRolloutActionViewModel.WriteToShopAsset(ShopAssetModel shop_asset)
        {
            shop_asset.request_action_id = _request_action.id;
            shop_asset.request_issue_id = _request_action.request_action_request_issue_id;
        }
        /// <summary>
        /// The link is always written. The postool type is taken from the request action only when
        /// the postool has none (0), so a type that is already set is kept.
        /// </summary>
        void IRolloutActionViewModel.WriteToPostool(PostoolModel postool)
        {
            postool.postool_request_action_id = _request_action.id;
            if (postool.type_postool_id == 0)
            {
                postool.type_postool_id = _request_action.request_action_type_postool_id;
            }
        }
        /// <summary>
        /// Same rule for products: the link is always set, and the type is filled only when it is
        /// 0.
        /// </summary>
        void IRolloutActionViewModel.WriteToProduct(ProductModel product)
        {
            product.product_request_action_id = _request_action.id;
            if (product.type_product_id == 0)
            {
                product.type_product_id = _request_action.request_action_type_product_id;
            }
        }
        /// <summary>
        /// Materials use material_-prefixed fields, but follow the same fill-if-zero rule for the
        /// type.
        /// </summary>
        void IRolloutActionViewModel.WriteToMaterial(MaterialModel material)
        {
            material.material_request_action_id = _request_action.id;
            if (material.material_type_material_id == 0)
            {
                material.material_type_material_id = _request_action.request_action_type_material_id;
            }
        }

        // -----------------------------------------------------------------------------------------

        void IRolloutActionViewModel.LoadShopAssets(PhotoControl photo_control) => photo_control.Load<ShopAssetModel, ShopAssetService>(shop_asset => shop_asset.request_action_id == _request_action.id);

        /// <summary>
        /// Only the issue id is stored; SaveAsync stores it.
        /// </summary>
        void IRolloutActionViewModel.AssignTicketIssue(TicketIssueModel issue) => _request_action.request_action_ticket_issue_id = issue.id;

        /// <summary>
        /// Records which survey action belongs to this request action by its id alone.
        /// </summary>
        void IRolloutActionViewModel.AssignFmsSurveyAction(FmsSurveyActionModel fms_survey_action)
        {
            _request_action.request_action_fms_survey_action_id = fms_survey_action.id;
        }

        // -----------------------------------------------------------------------------------------

        void IRolloutActionViewModel.WriteToJsonRecord(IRolloutViewModel rollout, TimeRecordModel.JsonShop json)
        {
            // No cast is made; the issue id is whatever the rollout's GetId returns, so the
            // rollout should be the view model of this request action's issue.
            json.request_actions.Add(new TimeRecordModel.JsonShop.RequestActionEntry
            {
                request_action_id = _request_action.id,
                request_issue_id = rollout.GetId(),
            });
        }

        /// <summary>
        /// Lists all request actions of the same request issue, each wrapped in a new view model.
        /// </summary>
        IReadOnlyList<IRolloutActionViewModel> IRolloutActionViewModel.GetAllActions()
        {
            // When the request action has no issue, the result is an empty array rather than a
            // lookup.
            var issue = _request_action.GetRequestIssue();
            return issue == null ? (IReadOnlyList<IRolloutActionViewModel>)ImmutableArray<IRolloutActionViewModel>.Empty : _wrapper.Get<RequestActionService>().GetRequestActions(issue).Select(a => new RequestActionFormViewModel(a)).ToArray();
        }
    }
}

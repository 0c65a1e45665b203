/*
 * Adapts one VisitActionModel row to the IRolloutActionViewModel contract, so the rollout forms
 * can read and edit a visit action through interface calls. Each member forwards to a field of the
 * wrapped model or to a service taken from the model's Wrapper. SaveAsync is the member here that
 * calls the model's save; the setters, the Mark and the Assign methods only assign model fields.
 * The model is registered in a SerializableState under "visit_action", and the restoring
 * constructor reads it back under that same key, so the two keys must match. Postool, product,
 * material and shop asset rows are linked to the action by copying its id into them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.AppFramework;
using ALVITIA.AppFramework.Commands;
using ALVITIA.AppFramework.Commands.Rollouts;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Retail;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Models
{

    public sealed class VisitActionFormViewModel : IRolloutActionViewModel, ISerializableStatePart
    {

        /// <summary>
        /// Holds what is written out when the view state is serialized: only the visit action
        /// model, under the key "visit_action".
        /// </summary>
        private readonly SerializableState _serializable_state;
        /// <summary>
        /// The single row that every member reads or writes. It is readonly, so an instance stays
        /// bound to one action.
        /// </summary>
        private readonly VisitActionModel _visit_action;

        /// <summary>
        /// Read from the model on each access rather than stored, so service lookups use whatever
        /// Wrapper the model carries at call time.
        /// </summary>
        public Wrapper _wrapper 
        {
            get { return _visit_action.Wrapper; }
        }

        /// <summary>
        /// Registers the model under "visit_action" so that GetSerializableState hands it to the
        /// serializer. The restoring constructor must read the same key.
        /// </summary>
        public VisitActionFormViewModel(VisitActionModel visit_action)
        {
            _serializable_state = new SerializableState();
            _visit_action = visit_action;
            _serializable_state.SetModel("visit_action", visit_action);
        }

        /// <summary>
        /// Rebuilds the view model from saved state by resolving the "visit_action" model through
        /// VisitActionService. A null result throws ArgumentNullException while the arguments are
        /// evaluated, before the main constructor body runs.
        /// </summary>
        public VisitActionFormViewModel(IWindowContext window_context, SerializedState state) 
            : 
        this(state.GetModel<VisitActionModel, VisitActionService>("visit_action", window_context) ?? throw new ArgumentNullException("visit_action"))
        {
        }
            
        SerializableState ISerializableStatePart.GetSerializableState()
        {
            return _serializable_state;
        }

        RowIdentifier IRolloutActionViewModel.GetId()
        {
            return _visit_action.id;
        }

        ShopModel IRolloutActionViewModel.GetShop()
        {
            return _visit_action.GetShop();
        }

        RowIdentifier IRolloutActionViewModel.GetShopId()
        {
            return _visit_action.visit_action_shop_id;
        }

        /// <summary>
        /// A constant rather than a model field, so it is "visit_action" for every instance.
        /// </summary>
        string IRolloutActionViewModel.GetTableName()
        {
            return "visit_action";
        }

        string IRolloutActionViewModel.GetActionType()
        {
            return _visit_action.visit_action_type;
        }

        string IRolloutActionViewModel.GetActionGroup()
        {
            return _visit_action.visit_action_group;
        }

        ServerIdentifier IRolloutActionViewModel.GetServerId()
        {
            return _visit_action.server_id;
        }

        string IRolloutActionViewModel.GetStatus()
        {
            return _visit_action.visit_action_status;
        }

        void IRolloutActionViewModel.SetStatus(string value)
        {
            _visit_action.visit_action_status = value;
        }

        /// <summary>
        /// Copies only latitude and longitude into the model. No save happens here.
        /// </summary>
        void IRolloutActionViewModel.SetGeoCoordinates(PortableLocation location)
        {
            _visit_action.visit_action_geo_lat = location.Latitude;
            _visit_action.visit_action_geo_lng = location.Longitude;
        }

        async Task IRolloutActionViewModel.SaveAsync()
        {
            await _visit_action.SaveAsync();
        }

        /// <summary>
        /// Stamps the current user and the current time on every call, overwriting earlier values.
        /// The user id comes from the current user's user_ids, indexed by a lambda that returns the
        /// action's server_id, and the name comes from the default entry of user_names.
        /// </summary>
        void IRolloutActionViewModel.MarkEdited()
        {
            _visit_action.visit_action_user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _visit_action.server_id];
            _visit_action.visit_action_user_name = _wrapper.AuthenticationDetails.CurrentUser.user_names.DefaultValue;
            _visit_action.visit_action_time_edit = UnixTimestamp.Now;
        }

        /// <summary>
        /// Does the same stamping as MarkEdited, but only while visit_action_time_edit is null. The
        /// first start is recorded, and later calls keep that user and time. For example, an action
        /// already edited once is left unchanged.
        /// </summary>
        void IRolloutActionViewModel.MarkStarted()
        {
            if (_visit_action.visit_action_time_edit.IsNull())
            {
                _visit_action.visit_action_user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _visit_action.server_id];
                _visit_action.visit_action_user_name = _wrapper.AuthenticationDetails.CurrentUser.user_names.DefaultValue;
                _visit_action.visit_action_time_edit = UnixTimestamp.Now;
            }
        }

        /// <summary>
        /// Takes the first postool the service links to this action and ignores any further
        /// matches. If there are none, the result is the default value. Product and material below
        /// follow the same rule.
        /// </summary>
        PostoolModel IRolloutActionViewModel.GetPostool()
        {
            return _wrapper.Get<PostoolService>().GetByVisitAction(_visit_action).FirstOrDefault();
        }

        ProductModel IRolloutActionViewModel.GetProduct()
        {
            return _wrapper.Get<ProductService>().GetByVisitAction(_visit_action).FirstOrDefault();
        }

        MaterialModel IRolloutActionViewModel.GetMaterial()
        {
            return _wrapper.Get<MaterialService>().GetByVisitAction(_visit_action).FirstOrDefault();
        }

        /// <summary>
        /// Unlike the postool, product and material lookups, this one fetches by the stored ticket
        /// issue id scoped to the action's server_id. The ticket type, survey and survey action
        /// lookups below work the same way.
        /// </summary>
        TicketIssueModel IRolloutActionViewModel.GetTicketIssue()
        {
            return _wrapper.Get<TicketIssueService>().GetById(_visit_action.server_id, _visit_action.visit_action_ticket_issue_id);
        }

        TicketListTypeIssueModel IRolloutActionViewModel.GetTicketListTypeIssue()
        {
            return _wrapper.Get<TicketListTypeIssueService>().GetById(_visit_action.server_id, _visit_action.visit_action_ticket_type_issue_id);
        }

        FmsSurveyModel IRolloutActionViewModel.GetFmsSurvey()
        {
            return _wrapper.Get<FmsSurveyService>().GetById(_visit_action.server_id, _visit_action.visit_action_fms_survey_id);
        }

        FmsSurveyActionModel IRolloutActionViewModel.GetFmsSurveyAction()
        {
            return _wrapper.Get<FmsSurveyActionService>().GetById(_visit_action.server_id, _visit_action.visit_action_fms_survey_action_id);
        }

        RowIdentifier? IRolloutActionViewModel.GetTypePostoolId()
        {
            return _visit_action.visit_action_type_postool_id;
        }

        RowIdentifier? IRolloutActionViewModel.GetTypeProductId()
        {
            return _visit_action.visit_action_type_product_id;
        }

        RowIdentifier? IRolloutActionViewModel.GetTypeMaterialId()
        {
            return _visit_action.visit_action_type_material_id;
        }

        /// <summary>
        /// Splits the stored comma-separated list and drops empty entries. For example, "a,,b,"
        /// gives ["a","b"]. Spaces around an entry are kept.
        /// </summary>
        ImmutableArray<string> IRolloutActionViewModel.GetFileGuids()
        {
            return _visit_action.visit_action_file_guids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToImmutableArray();
        }

        string IRolloutActionViewModel.GetCommand()
        {
            return _visit_action.visit_action_command;
        }

        string IRolloutActionViewModel.GetComment()
        {
            return _visit_action.visit_action_comment;
        }

        void IRolloutActionViewModel.SetComment(string value)
        {
            _visit_action.visit_action_comment = value;
        }

        /// <summary>
        /// A photo is offered when it is required (flag 1 or more) or when the action type is
        /// exactly "PHOTO", and the type check is case-sensitive. For example, flag 0 with type
        /// "PHOTO" gives true here but false from IsPhotoRequired.
        /// </summary>
        bool IRolloutActionViewModel.IsPhotoAvailable()
        {
            return _visit_action.visit_action_photo_is_required >= 1 || _visit_action.visit_action_type == "PHOTO";
        }

        /// <summary>
        /// Flags are stored as numbers: any value of 1 or more counts as set, and 0 or a negative
        /// value counts as unset. The same test is used for the comment and required flags.
        /// </summary>
        bool IRolloutActionViewModel.IsPhotoRequired()
        {
            return _visit_action.visit_action_photo_is_required >= 1;
        }

        bool IRolloutActionViewModel.IsCommentRequired()
        {
            return _visit_action.visit_action_comment_is_required >= 1;
        }

        bool IRolloutActionViewModel.IsRequired()
        {
            return _visit_action.visit_action_is_required >= 1;
        }

        /// <summary>
        /// Returns the same two links that WriteToShopAsset writes, as a read-only map keyed by the
        /// shop asset column names.
        /// </summary>
        IReadOnlyDictionary<string, object> IRolloutActionViewModel.GetShopAssetReferenceData()
        {
            return new Dictionary<string, object>
            {
                ["visit_action_id"] = _visit_action.id,
                ["visit_id"] = _visit_action.visit_action_visit_id
            }.ToImmutableDictionary();
        }

        void IRolloutActionViewModel.WriteToShopAsset(ShopAssetModel shop_asset)
        {
            shop_asset.visit_action_id = _visit_action.id;
            shop_asset.visit_id = _visit_action.visit_action_visit_id;
        }

        /// <summary>
        /// Always links the postool to this action. The type is filled in only while it is still 0,
        /// so a type already set on the postool is kept.
        /// </summary>
        void IRolloutActionViewModel.WriteToPostool(PostoolModel postool)
        {
            postool.postool_visit_action_id = _visit_action.id;
            if (postool.type_postool_id == 0)
            {
                postool.type_postool_id = _visit_action.visit_action_type_postool_id;
            }
        }

        /// <summary>
        /// Same rule as WriteToPostool: the link is always written, and the type is written only
        /// when it is 0.
        /// </summary>
        void IRolloutActionViewModel.WriteToProduct(ProductModel product)
        {
            product.product_visit_action_id = _visit_action.id;
            if (product.type_product_id == 0)
            {
                product.type_product_id = _visit_action.visit_action_type_product_id;
            }
        }

        /// <summary>
        /// Same rule again, applied to the material's material_type_material_id column.
        /// </summary>
        void IRolloutActionViewModel.WriteToMaterial(MaterialModel material)
        {
            material.material_visit_action_id = _visit_action.id;
            if (material.material_type_material_id == 0)
            {
                material.material_type_material_id = _visit_action.visit_action_type_material_id;
            }
        }

        /// <summary>
        /// Shows only the shop assets whose visit_action_id equals this action's id, which is the
        /// link that WriteToShopAsset writes.
        /// </summary>
        void IRolloutActionViewModel.LoadShopAssets(PhotoControl photo_control)
        {
            photo_control.Load<ShopAssetModel, ShopAssetService>(shop_asset => shop_asset.visit_action_id == _visit_action.id);
        }

        void IRolloutActionViewModel.AssignTicketIssue(TicketIssueModel issue)
        {
            _visit_action.visit_action_ticket_issue_id = issue.id;
        }

        void IRolloutActionViewModel.AssignFmsSurveyAction(FmsSurveyActionModel fms_survey_action)
        {
            _visit_action.visit_action_fms_survey_action_id = fms_survey_action.id;
        }

        /// <summary>
        /// Appends one entry to the shop's visit_actions list. visit_id comes from the rollout
        /// passed in, not from the model's visit_action_visit_id, and type_visit_title is filled
        /// from the action type.
        /// </summary>
        void IRolloutActionViewModel.WriteToJsonRecord(IRolloutViewModel rollout, TimeRecordModel.JsonShop json)
        {
            json.visit_actions.Add(new TimeRecordModel.JsonShop.VisitActionEntry
            {
                visit_action_id = _visit_action.id,
                visit_id = rollout.GetId(),
                type_visit_title = _visit_action.visit_action_type,
                visit_action_command = _visit_action.visit_action_command,
                visit_action_title = _visit_action.visit_action_title,
                visit_action_status = _visit_action.visit_action_status
            });
        }

        /// <summary>
        /// Wraps every action of the visit this action belongs to in a new
        /// VisitActionFormViewModel. When the service returns null, the result is an empty list
        /// instead.
        /// </summary>
        IReadOnlyList<IRolloutActionViewModel> IRolloutActionViewModel.GetAllActions()
        {
            return _wrapper.Get<VisitActionService>()
                .GetVisitActions(_visit_action.GetVisit())?.Select(o => new VisitActionFormViewModel(o)).ToArray()
                ?? (IReadOnlyList<IRolloutActionViewModel>)ImmutableArray<IRolloutActionViewModel>.Empty;
        }
        
    }

}

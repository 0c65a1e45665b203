using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;

namespace ALVITIA.Models
{
    /// <summary>
    /// One action of a rollout (visit, ticket or request action) as the action form edits it:
    /// its record, status, comment, photos and the asset it writes to.
    /// </summary>
    public interface IRolloutActionViewModel
    {
        RowIdentifier GetId();
        ShopModel GetShop();
        RowIdentifier GetShopId();
        string GetTableName();
        string GetActionType();
        string GetActionGroup();
        ServerIdentifier GetServerId();
        string GetStatus();
        void SetStatus(string value);
        void SetGeoCoordinates(PortableLocation location);
        Task SaveAsync();
        void MarkEdited();
        void MarkStarted();
        PostoolModel GetPostool();
        ProductModel GetProduct();
        MaterialModel GetMaterial();
        TicketIssueModel GetTicketIssue();
        TicketListTypeIssueModel GetTicketListTypeIssue();
        FmsSurveyModel GetFmsSurvey();
        FmsSurveyActionModel GetFmsSurveyAction();
        RowIdentifier? GetTypePostoolId();
        RowIdentifier? GetTypeProductId();
        RowIdentifier? GetTypeMaterialId();
        ImmutableArray<string> GetFileGuids();
        string GetCommand();
        string GetComment();
        void SetComment(string value);
        bool IsPhotoAvailable();
        bool IsPhotoRequired();
        bool IsCommentRequired();
        bool IsRequired();
        IReadOnlyDictionary<string, object> GetShopAssetReferenceData();
        void WriteToShopAsset(ShopAssetModel shop_asset);
        void WriteToPostool(PostoolModel postool);
        void WriteToProduct(ProductModel product);
        void WriteToMaterial(MaterialModel material);
        void LoadShopAssets(PhotoControl photo_control);
        void AssignTicketIssue(TicketIssueModel issue);
        void AssignFmsSurveyAction(FmsSurveyActionModel fms_survey_action);
        void WriteToJsonRecord(IRolloutViewModel rollout, TimeRecordModel.JsonShop json);
        IReadOnlyList<IRolloutActionViewModel> GetAllActions();
    }
}

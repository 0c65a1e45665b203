using ALVITIA.Forms;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    /// <summary>
    /// A job done at a shop (visit, operation, request) as the rollout pages show it: its shop,
    /// check-in and check-out times and actions.
    /// </summary>
    public interface IRolloutViewModel : ISerializableStatePart
    {
        RowIdentifier GetId();
        ServerIdentifier GetServerId();
        ShopModel GetShop();
        RowIdentifier GetShopId();
        string GetTableName();
        Task<string> GetTitleAsync();
        UnixTimestamp GetCheckinTime();
        Task SetCheckinTimeAsync(UnixTimestamp value);
        UnixTimestamp GetCheckoutTime();
        Task SetCheckoutTimeAsync(UnixTimestamp value);
        IReadOnlyList<IRolloutActionViewModel> GetAllActions();
        void OpenRolloutStartPage(IWindowContext window_context);
        bool IsCheckinEnabled();
    }
}

/*
 * Gives the "assets" queue handler. There is one shared instance per window id and server id.
 * _createRow makes each new ShopAssetModel with the current user, a JPEG mime type, the current
 * time, in_app set to 1 and a fresh GUID. It also adds the device position when the current fix is
 * accurate. Otherwise it leaves the coordinates unset and asks the geotracking service for a
 * single fix, tagged with table "shop_asset" and reason "CREATE".
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;
using System;

namespace ALVITIA.Framework
{
    public class QueueShopAssetHandler : QueueBaseFileHandler<ShopAssetModel>
    {
        /// <summary>
        /// Keyed by (window id, server id), the same way as the other queue handlers, so Get
        /// returns one instance per window and server.
        /// </summary>
        private static readonly AtomicCache<(long, ServerIdentifier), QueueShopAssetHandler> _cache = AtomicCache.Create<(long, ServerIdentifier), QueueShopAssetHandler>();

        public static QueueShopAssetHandler Get(IWindowContext window_context, ServerIdentifier server_id)
        {
            return _cache.Get(
                window_context.Wrapper,
                (window_context.GetId(), server_id),
                () => new QueueShopAssetHandler(window_context, server_id)
            );
        }

        private QueueShopAssetHandler(IWindowContext window_context, ServerIdentifier server_id)
            : base(window_context, server_id, "assets")
        {
        }
        protected override ShopAssetModel _createRow(ServerIdentifier server_id)
        {
            var row = new ShopAssetModel(TableInstance.Create(_wrapper, server_id))
            {
                user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => server_id],
                shop_asset_mime = "image/jpeg",
                mtime = UnixTimestamp.Now,
                in_app = 1,
                guid = System.Guid.NewGuid().ToStringUpper(),
            };
            var location = Geo.GetCurrentLocation(_wrapper);
            if (location.IsAccurate())
            {
                // Latitude and longitude are narrowed to float before storing.
                row.shop_asset_geo_lat = (float)location.Latitude;
                row.shop_asset_geo_lng = (float)location.Longitude;
            }
            else
            {
                // The row is still returned without coordinates. The geotracking request does not
                // fill this row.
                _wrapper.Get<GeotrackingService>().RequestSingleGeotracking(new GeotrackingReason { TableName = "shop_asset", ReasonText = "CREATE" });
            }
            return row;
        }
    }
}

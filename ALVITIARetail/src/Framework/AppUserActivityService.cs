/*
 * Keeps one SHOP activity row per continuous shop visit of the current user. The user's latest
 * SHOP row is reused while it names the same shop and its stop time is at most an hour old.
 * Otherwise a new row is created. Either way the row gets the shop's name, guid, stop time and a
 * JSON copy of the shop's details.
 */
namespace ALVITIA.Framework
{
    using ALVITIA.Models;
    using ALVITIA.Standard;


    public sealed class AppUserActivityService : AbstractService<AppUserActivityModel>
    {

        public AppUserActivityModel CreateRecordForShop(ShopModel shop)
        {
            if (shop == null)
                return null;

            var app_user_activity_type = AppUserActivityType.SHOP.ToString();
            var now = UnixTimestamp.Now;

            // Suche den zuletzt gespeicherten Eintrag!
            var uid = _wrapper.AuthenticationDetails.CurrentUser.user_guid;
            // Ordering by descending start time puts the user's most recent SHOP entry first.
            var model = GetRow(query => query
                .Where(tr => tr.app_user_activity_user_guid == uid && tr.app_user_activity_type == app_user_activity_type)
                .OrderByDescending(tr => tr.app_user_activity_time_start));

            // A new row is started when none exists, when the stored name or guid differs from the
            // shop, or when more than 3600 seconds passed since the stored stop time; e.g. stop
            // 1000 and now 4700 give 3700 > 3600, so a new row.
            if (model == null)
                model = AppUserActivityModel.Create(_wrapper, AppUserActivityType.SHOP, ServerIdentifier.None);

            else if (model.app_user_activity_param_text_1 != shop.shop_name || model.app_user_activity_param_guid_1 != shop.guid || now.UnixTimeSeconds - model.app_user_activity_time_stop.UnixTimeSeconds > 3600L)
                model = AppUserActivityModel.Create(_wrapper, AppUserActivityType.SHOP, ServerIdentifier.None);
            
            // Eintrag aktualisieren!
            model.app_user_activity_param_text_1 = shop.shop_name;
            model.app_user_activity_param_guid_1 = shop.guid;
            // On reuse only the stop time moves forward, and the one-hour gap above is measured
            // from this value on the next call.
            model.app_user_activity_time_stop = now;

            // JSON-Daten entsprechend erzeugen / aktualisieren
            var json_shop = model.GetJsonShop();
            // All shop fields are written into the JSON payload and stored back with SetJsonShop;
            // the method returns the model without saving it.
            json_shop.shop_id = shop.id;
            json_shop.shop_name = shop.shop_name;
            json_shop.shop_guid = shop.guid;
            json_shop.shop_geo_lat = shop.shop_geo_lat;
            json_shop.shop_geo_lng = shop.shop_geo_lng;
            json_shop.shop_addr_zip = shop.shop_addr_zip;
            json_shop.shop_addr_city = shop.shop_addr_city;
            json_shop.shop_addr_street = shop.shop_addr_street;
            model.SetJsonShop(json_shop);

            return model;
        }

    }

}

using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for the current user's time records (work, break, shop visits, trips, ...).
    /// </summary>
    public sealed class TimeRecordService : AbstractService<TimeRecordModel>
    {
        /// <summary>
        /// The sub-types chosen so far for each record type (every type has an entry, empty
        /// without any): param_text_2 of the user's records, each shown by its own text.
        /// </summary>
        public IReadOnlyDictionary<TimeRecordType, IReadOnlyDictionary<string, string>> ListRecordTypeSub
        {
            get
            {
                var user_guid = _wrapper.AuthenticationDetails.CurrentUser.user_guid;
                var rows = GetBy(row => row.user_guid == user_guid).Where(row => !string.IsNullOrEmpty(row.time_record_param_text_2)).ToList();
                return System.Enum.GetValues<TimeRecordType>().ToImmutableDictionary(
                    type => type,
                    type => (IReadOnlyDictionary<string, string>)rows.Where(row => row.time_record_type == type.ToString())
                        .Select(row => row.time_record_param_text_2).Distinct().ToImmutableDictionary(s => s, s => s));
            }
        }

        /// <summary>
        /// The current user's latest record of this type (by start time), or null.
        /// </summary>
        public TimeRecordModel LastTimeRecord(TimeRecordType type)
        {
            var user_guid = _wrapper.AuthenticationDetails.CurrentUser.user_guid;
            var type_name = type.ToString();
            return GetRow(query => query
                .Where(tr => tr.user_guid == user_guid && tr.time_record_type == type_name)
                .OrderByDescending(tr => tr.time_record_time_start));
        }

        /// <summary>
        /// The latest record of this type when it is still running (no stop time), else null.
        /// </summary>
        public TimeRecordModel LastUnfinishedTimeRecord(TimeRecordType type)
        {
            var last = LastTimeRecord(type);
            return (last != null && !last.IsFinished) ? last : null;
        }

        /// <summary>
        /// The SHOP record of the current user for this shop: the latest one while it is the same
        /// shop and ended less than an hour ago, else a new one; its stop time becomes now and its
        /// shop data is refreshed. Not saved here. Null for a null shop.
        /// </summary>
        public TimeRecordModel CreateRecordForShop(IWindowContext window_context, ShopModel shop)
        {
            if (shop == null)
            {
                return null;
            }

            var now = UnixTimestamp.Now;
            var model = LastTimeRecord(TimeRecordType.SHOP);
            if ((model == null)
                || (model.time_record_param_text_1 != shop.shop_name)
                || (model.time_record_param_guid_1 != shop.guid)
                || (now.UnixTimeSeconds - model.time_record_time_stop.UnixTimeSeconds > 3600L))
            {
                model = TimeRecordModel.Create(_wrapper, TimeRecordType.SHOP);
            }

            model.time_record_param_text_1 = shop.shop_name;
            model.time_record_param_guid_1 = shop.guid;
            model.time_record_time_stop = now;

            var json_shop = model.GetJsonShop();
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

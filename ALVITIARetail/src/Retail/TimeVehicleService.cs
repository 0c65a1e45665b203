/*
 * Finds the vehicles the current user has logged or that their companies own, tidies typed licence
 * plates, and reads vehicle mileage time records for a day. Every query goes through the
 * TimeRecordService that the wrapper supplies, and is scoped to the current user's user_guid
 * unless a caller passes other_users_too. The first and last mileage lookups share the same
 * one-day window and filters, and GetLastMileageRecord calls GetFirstMileageRecord so that the two
 * never return the same record.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    public class TimeVehicleService : AbstractService<TimeVehicleModel>
    {
        public IReadOnlyList<TimeVehicleModel> GetMatching()
        {
            // Vehicles come from GetAll with 5000, so only vehicles it returns can match.
            IReadOnlyList<TimeVehicleModel> time_vehicles = GetAll( 5000 );
            List<TimeVehicleModel> matching = new List<TimeVehicleModel>();
            TimeRecordService time_record_service = Wrapper.Get<TimeRecordService>();
            string time_record_type = TimeRecordType.VEHICLE.ToString();
            string user_guid = _wrapper.AuthenticationDetails.CurrentUser.user_guid;
            IReadOnlyList<TimeRecordModel> time_records = time_record_service.GetBy<TimeRecordModel>( query => query.Where( tr => tr.user_guid == user_guid ).Where( tr => tr.time_record_type == time_record_type ).OrderByDescending( tr => tr.time_record_time_start ) );
            // The set holds each vehicle guid that appears in the user's vehicle records, for
            // lookups by guid in the two steps below.
            HashSet<string> time_record_param_guid_1s = new HashSet<string>( time_records.Select( tr => tr.time_record_param_guid_1 ) );

            // Vehicles the user has records for are added first. The next step skips them, so a
            // vehicle that is both used and owned by the user's company is listed once.
            matching.AddRange( time_vehicles.Where( time_vehicle => time_record_param_guid_1s.Contains( time_vehicle.guid ) ) );
            matching.AddRange( time_vehicles.Where( time_vehicle => !time_record_param_guid_1s.Contains( time_vehicle.guid ) && time_vehicle.time_vehicle_owner.IsAny( _wrapper.AuthenticationDetails.CurrentUser.Companies ) ) );
            // Vehicles whose time_vehicle_is_current is 0 are dropped, and the final sort by plate
            // sets the output order regardless of the order they were added in.
            return matching
                .Where( time_vehicle => time_vehicle.time_vehicle_is_current != 0 )
                .OrderBy( r => r.time_vehicle_license_plate )
                .ToArray();
        }

        public bool ValidateLicensePlate( ref string license_plate, out string error_message )
        {
            // Blank or null input returns false with error_message still null, so callers can't
            // rely on a message for that case.
            error_message = null;

            if( string.IsNullOrWhiteSpace( license_plate ) )
            {
                return false;
            }

            try
            {
                // Any of the six separators splits the plate. For example "ab 12 cd e" becomes AB,
                // 12, CD and E.
                string[] license_plate_parts = license_plate.ToUpperInvariant().Split( '-', ' ', '_', '/', ';', ',' );

                if( license_plate_parts.Length >= 3 )
                {
                    // With three or more parts, the first two are joined by a dash and the rest
                    // are joined with an empty separator, so AB, 12, CD and E give "AB-12 CDE".
                    license_plate = license_plate_parts[ 0 ] + "-" + license_plate_parts[ 1 ] + " " + license_plate_parts.Skip( 2 ).Join( "" );
                    return true;
                }
                else if( license_plate_parts.Length >= 2 )
                {
                    // Two parts give a dash form, so "ab/12" becomes "AB-12".
                    license_plate = license_plate_parts[ 0 ] + "-" + license_plate_parts[ 1 ];
                    return true;
                }
                else
                {
                    // A single part, with no separator at all, is rejected and the ref value is
                    // left as the caller passed it.
                    error_message = string.Format( TranslationExtensions.Translate( "#license plate {0} is invalid." ), license_plate );
                    return false;
                }
            }
            catch( Exception e )
            {
                Log.Fatal( "{0}", e );
                error_message = string.Format( TranslationExtensions.Translate( "#license plate {0} error." ), license_plate );
                return false;
            }
        }


        public IReadOnlyList<TimeRecordModel> GetMileageRecords( TimeVehicleModel time_vehicle, Date date, TimeSpan earlier, TimeSpan later, bool other_users_too = false )
        {
            TimeRecordService time_record_service = Wrapper.Get<TimeRecordService>();
            string time_record_type = TimeRecordType.MILEAGE.ToString();
            // The window widens the day by earlier before it and later after it. With earlier of 2
            // hours and later of 1 hour, it runs from 22:00 on the previous day to 01:00 after the
            // day.
            UnixTimestamp time_last_midnight = date.UnixTimestamp - earlier;
            UnixTimestamp time_next_midnight = date.UnixTimestamp + TimeSpan.FromDays( 1 ) + later;
            string user_guid = _wrapper.AuthenticationDetails.CurrentUser.user_guid;
            IReadOnlyList<TimeRecordModel> all = time_record_service.GetBy<TimeRecordModel>( query =>
                query
                    .Where( tr => ( tr.user_guid == user_guid ) || ( other_users_too ) )
                    .Where( tr => tr.time_record_type == time_record_type )
                    .Where( tr => tr.time_record_time_start > time_last_midnight )
                    .Where( tr => tr.time_record_time_start < time_next_midnight )
                    .Where( tr => tr.time_record_param_guid_1 == time_vehicle.guid )
                    .Where( tr => tr.time_record_param_id_1 > 0 )
                    .OrderBy( tr => tr.time_record_time_start )
                    .ThenBy( tr => tr.time_record_param_id_1 )
            );
            // Records are sorted ascending by start time, so this keeps the 8 latest and returns
            // them oldest first. Fewer than 8 are all returned.
            return all.TakeLast( 8 )
                .ToImmutableArray();
        }


        public TimeRecordModel GetFirstMileageRecord( TimeVehicleModel time_vehicle, Date date )
        {
            TimeRecordService time_record_service = Wrapper.Get<TimeRecordService>();
            string time_record_type = TimeRecordType.MILEAGE.ToString();
            // Both bounds are exclusive, so a record that starts exactly at midnight falls outside
            // the day.
            UnixTimestamp time_last_midnight = date.UnixTimestamp;
            UnixTimestamp time_next_midnight = date.UnixTimestamp + TimeSpan.FromDays( 1 );
            string user_guid = _wrapper.AuthenticationDetails.CurrentUser.user_guid;
            IReadOnlyList<TimeRecordModel> all = time_record_service.GetBy<TimeRecordModel>( query =>
                query
                    .Where( tr => tr.user_guid == user_guid )
                    .Where( tr => tr.time_record_type == time_record_type )
                    .Where( tr => tr.time_record_time_start > time_last_midnight )
                    .Where( tr => tr.time_record_time_start < time_next_midnight )
                    .Where( tr => tr.time_record_param_guid_1 == time_vehicle.guid )
                    .Where( tr => tr.time_record_param_id_1 > 0 )
                    .OrderBy( tr => tr.time_record_time_start )
                    .ThenBy( tr => tr.time_record_param_id_1 )
            );
            // Returns null when the vehicle has no mileage record with a positive param_id_1 that
            // day.
            return all.FirstOrDefault();
        }


        public TimeRecordModel GetLastMileageRecord( TimeVehicleModel time_vehicle, Date date )
        {
            TimeRecordService time_record_service = Wrapper.Get<TimeRecordService>();
            string time_record_type = TimeRecordType.MILEAGE.ToString();
            UnixTimestamp time_last_midnight = date.UnixTimestamp;
            UnixTimestamp time_next_midnight = date.UnixTimestamp + TimeSpan.FromDays( 1 );
            string user_guid = _wrapper.AuthenticationDetails.CurrentUser.user_guid;

            // The first record is fetched so that a day with a single record reports it only as
            // the first record.
            TimeRecordModel first_time_record = GetFirstMileageRecord( time_vehicle, date );
            TimeRecordModel last_time_record = time_record_service.GetBy<TimeRecordModel>( query =>
                query
                    .Where( tr => tr.user_guid == user_guid )
                    .Where( tr => tr.time_record_type == time_record_type )
                    .Where( tr => tr.time_record_time_start > time_last_midnight )
                    .Where( tr => tr.time_record_time_start < time_next_midnight )
                    .Where( tr => tr.time_record_param_guid_1 == time_vehicle.guid )
                    .Where( tr => tr.time_record_param_id_1 > 0 )
                    .OrderByDescending( tr => tr.time_record_time_start )
                    .ThenByDescending( tr => tr.time_record_param_id_1 )
                )
                .FirstOrDefault();
            // When the latest record has the same guid as the earliest, null is returned. A day
            // with one record therefore yields a first record but no last.
            return last_time_record != null && first_time_record?.guid != last_time_record?.guid ? last_time_record : null;
        }
    }
}

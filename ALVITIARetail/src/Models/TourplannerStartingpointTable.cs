/*
 * Declares the column layout of the tourplanner_startingpoint table and ties it to
 * TourplannerStartingpointModel as the type its rows map to. The constructor passes both to the
 * Table base, then pairs each of the thirteen column names with a .NET type through AddMapping.
 */
using System;
using System.Security;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.DatabaseSchema;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    /// <summary>
    ///  Tourplanner Startingpoint
    /// </summary>
    public sealed class TourplannerStartingpointTable : Table
    {
        public TourplannerStartingpointTable() : base("tourplanner_startingpoint", typeof(TourplannerStartingpointModel))
        {
            AddMapping("tourplanner_startingpoint_city", typeof(String));
            AddMapping("tourplanner_startingpoint_comment", typeof(String));
            AddMapping("tourplanner_startingpoint_day_count", typeof(Int32));
            AddMapping("tourplanner_startingpoint_day_start", typeof(Int32));
            // drives_home and is_locked use UInt32, the same type the tour and team models give
            // their is_locked and is_algo_enabled columns.
            AddMapping("tourplanner_startingpoint_drives_home", typeof(UInt32));
            AddMapping("tourplanner_startingpoint_geo_lat", typeof(Double));
            AddMapping("tourplanner_startingpoint_geo_lng", typeof(Double));
            AddMapping("tourplanner_startingpoint_is_locked", typeof(UInt32));
            // The three RowIdentifier columns hold row ids. This is the same type the models pass
            // to GetRelated to load linked rows.
            AddMapping("tourplanner_startingpoint_operation_group_id", typeof(RowIdentifier));
            AddMapping("tourplanner_startingpoint_radius", typeof(Int32));
            AddMapping("tourplanner_startingpoint_tourplanner_plan_id", typeof(RowIdentifier));
            AddMapping("tourplanner_startingpoint_tourplanner_tour_id", typeof(RowIdentifier));
            AddMapping("tourplanner_startingpoint_zip", typeof(String));
        }
    }
}

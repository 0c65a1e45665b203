/*
 * Persists one time record, a row of the time_record table, as a model whose properties read and
 * write the base model's value store through the TimeRecordTable column constants. Create fills in
 * the user, app and device details and the start time, and tries to record a start position. End
 * sets the stop time and position; AutoPause and AutoResumeAsync build on End and Create to split
 * one working period into two records. OnSaving retries the stop position when a finished record
 * is saved without one. The param_guid_1 slot holds either a vehicle or a carsharing user, each
 * with its own cache, and param_data_1 holds a JsonShop snapshot serialized as JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALVITIA.Barcode;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Framework;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    /// <summary>
    /// Maps the model to the time_record table; every column property below uses the same
    /// TimeRecordTable constant for its Column name and its JSON name, so the stored and serialized
    /// names stay the same.
    /// </summary>
    [Table("time_record")]
    public sealed class TimeRecordModel : Model<TimeRecordTable>
    {
        /// <summary>
        /// Callback field kept out of JSON serialization; no code in this class reads or sets it.
        /// </summary>
        [JsonIgnore]
        public Action _OnClick;

        /// <summary>
        /// Entry point used by Create, which passes parameters built by TableInstance.Create for
        /// the chosen server.
        /// </summary>
        public TimeRecordModel(ModelParameters parameters) : base(parameters) { }
        /// <summary>
        /// Builds a model in Create mode with no server or id set; being private, it can only be
        /// called from inside this class.
        /// </summary>
        private TimeRecordModel() : base(new ModelParameters() { Mode = ModelCreationMode.Create }) { }

        /// <summary>
        /// Newtonsoft.Json calls this constructor when deserializing, taking server_id and id from
        /// the JSON and building the model in Load mode; the other properties are then assigned
        /// through their setters.
        /// </summary>
        [JsonConstructor]
        private TimeRecordModel(
            [JsonProperty] ServerIdentifier server_id,
            [JsonProperty] RowIdentifier id)
            : base(new ModelParameters() { Mode = ModelCreationMode.Load, server_id = server_id, id = id }) { }

        /// <summary>
        /// String getters turn a null stored value into String.Empty, so reading any string column
        /// never returns null, even though a setter can still store null.
        /// </summary>
        [Column(TimeRecordTable.App_device_imei)][JsonProperty(TimeRecordTable.App_device_imei)] public String app_device_imei { get => GetPropertyValue<String>(TimeRecordTable.App_device_imei) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.App_device_imei, value); }
        [Column(TimeRecordTable.App_device_name)][JsonProperty(TimeRecordTable.App_device_name)] public String app_device_name { get => GetPropertyValue<String>(TimeRecordTable.App_device_name) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.App_device_name, value); }
        [Column(TimeRecordTable.App_name)][JsonProperty(TimeRecordTable.App_name)] public String app_name { get => GetPropertyValue<String>(TimeRecordTable.App_name) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.App_name, value); }
        [Column(TimeRecordTable.App_version_name)][JsonProperty(TimeRecordTable.App_version_name)] public String app_version_name { get => GetPropertyValue<String>(TimeRecordTable.App_version_name) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.App_version_name, value); }
        [Column(TimeRecordTable.Time_record_addr_start_city)][JsonProperty(TimeRecordTable.Time_record_addr_start_city)] public String time_record_addr_start_city { get => GetPropertyValue<String>(TimeRecordTable.Time_record_addr_start_city) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_addr_start_city, value); }
        [Column(TimeRecordTable.Time_record_addr_start_zip)][JsonProperty(TimeRecordTable.Time_record_addr_start_zip)] public String time_record_addr_start_zip { get => GetPropertyValue<String>(TimeRecordTable.Time_record_addr_start_zip) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_addr_start_zip, value); }
        [Column(TimeRecordTable.Time_record_addr_stop_city)][JsonProperty(TimeRecordTable.Time_record_addr_stop_city)] public String time_record_addr_stop_city { get => GetPropertyValue<String>(TimeRecordTable.Time_record_addr_stop_city) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_addr_stop_city, value); }
        [Column(TimeRecordTable.Time_record_addr_stop_zip)][JsonProperty(TimeRecordTable.Time_record_addr_stop_zip)] public String time_record_addr_stop_zip { get => GetPropertyValue<String>(TimeRecordTable.Time_record_addr_stop_zip) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_addr_stop_zip, value); }
        [Column(TimeRecordTable.Time_record_comment)][JsonProperty(TimeRecordTable.Time_record_comment)] public String time_record_comment { get => GetPropertyValue<String>(TimeRecordTable.Time_record_comment) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_comment, value); }
        /// <summary>
        /// Coordinates are stored as Double and written through DoubleConverter. OnSaving treats a
        /// stop latitude with absolute value below 1.0 as not yet located.
        /// </summary>
        [Column(TimeRecordTable.Time_record_geo_start_lat)][JsonProperty(TimeRecordTable.Time_record_geo_start_lat)][JsonConverter(typeof(DoubleConverter))] public Double time_record_geo_start_lat { get => GetPropertyValue<Double>(TimeRecordTable.Time_record_geo_start_lat); set => SetPropertyValue(TimeRecordTable.Time_record_geo_start_lat, value); }
        [Column(TimeRecordTable.Time_record_geo_start_lng)][JsonProperty(TimeRecordTable.Time_record_geo_start_lng)][JsonConverter(typeof(DoubleConverter))] public Double time_record_geo_start_lng { get => GetPropertyValue<Double>(TimeRecordTable.Time_record_geo_start_lng); set => SetPropertyValue(TimeRecordTable.Time_record_geo_start_lng, value); }
        [Column(TimeRecordTable.Time_record_geo_stop_lat)][JsonProperty(TimeRecordTable.Time_record_geo_stop_lat)][JsonConverter(typeof(DoubleConverter))] public Double time_record_geo_stop_lat { get => GetPropertyValue<Double>(TimeRecordTable.Time_record_geo_stop_lat); set => SetPropertyValue(TimeRecordTable.Time_record_geo_stop_lat, value); }
        [Column(TimeRecordTable.Time_record_geo_stop_lng)][JsonProperty(TimeRecordTable.Time_record_geo_stop_lng)][JsonConverter(typeof(DoubleConverter))] public Double time_record_geo_stop_lng { get => GetPropertyValue<Double>(TimeRecordTable.Time_record_geo_stop_lng); set => SetPropertyValue(TimeRecordTable.Time_record_geo_stop_lng, value); }
        /// <summary>
        /// Auto-pause flag stored as a number: AutoPause sets it to 1 and AutoResumeAsync sets it
        /// back to 0. IsAutoPaused is true only for exactly 1, so any other value counts as not
        /// paused.
        /// </summary>
        [Column(TimeRecordTable.Time_record_is_autopaused)][JsonProperty(TimeRecordTable.Time_record_is_autopaused)][JsonConverter(typeof(UnsignedIntConverter))] public UInt32 time_record_is_autopaused { get => GetPropertyValue<UInt32>(TimeRecordTable.Time_record_is_autopaused); set => SetPropertyValue(TimeRecordTable.Time_record_is_autopaused, value); }
        /// <summary>
        /// SetJsonShop and GetJsonShop use this slot to hold a serialized JsonShop. Writing it
        /// directly replaces the whole shop snapshot.
        /// </summary>
        [Column(TimeRecordTable.Time_record_param_data_1)][JsonProperty(TimeRecordTable.Time_record_param_data_1)] public String time_record_param_data_1 { get => GetPropertyValue<String>(TimeRecordTable.Time_record_param_data_1) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_param_data_1, value); }
        [Column(TimeRecordTable.Time_record_param_data_2)][JsonProperty(TimeRecordTable.Time_record_param_data_2)] public String time_record_param_data_2 { get => GetPropertyValue<String>(TimeRecordTable.Time_record_param_data_2) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_param_data_2, value); }
        [Column(TimeRecordTable.Time_record_param_data_3)][JsonProperty(TimeRecordTable.Time_record_param_data_3)] public String time_record_param_data_3 { get => GetPropertyValue<String>(TimeRecordTable.Time_record_param_data_3) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_param_data_3, value); }
        [Column(TimeRecordTable.Time_record_param_data_4)][JsonProperty(TimeRecordTable.Time_record_param_data_4)] public String time_record_param_data_4 { get => GetPropertyValue<String>(TimeRecordTable.Time_record_param_data_4) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_param_data_4, value); }
        [Column(TimeRecordTable.Time_record_param_data_5)][JsonProperty(TimeRecordTable.Time_record_param_data_5)] public String time_record_param_data_5 { get => GetPropertyValue<String>(TimeRecordTable.Time_record_param_data_5) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_param_data_5, value); }
        /// <summary>
        /// SetVehicle and SetCarsharingUser both write to this one slot, so whichever runs last
        /// decides which guid is stored. The two caches below are not cleared when the slot
        /// changes.
        /// </summary>
        [Column(TimeRecordTable.Time_record_param_guid_1)][JsonProperty(TimeRecordTable.Time_record_param_guid_1)] public String time_record_param_guid_1 { get => GetPropertyValue<String>(TimeRecordTable.Time_record_param_guid_1) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_param_guid_1, value); }
        [Column(TimeRecordTable.Time_record_param_guid_2)][JsonProperty(TimeRecordTable.Time_record_param_guid_2)] public String time_record_param_guid_2 { get => GetPropertyValue<String>(TimeRecordTable.Time_record_param_guid_2) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_param_guid_2, value); }
        [Column(TimeRecordTable.Time_record_param_guid_3)][JsonProperty(TimeRecordTable.Time_record_param_guid_3)] public String time_record_param_guid_3 { get => GetPropertyValue<String>(TimeRecordTable.Time_record_param_guid_3) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_param_guid_3, value); }
        [Column(TimeRecordTable.Time_record_param_guid_4)][JsonProperty(TimeRecordTable.Time_record_param_guid_4)] public String time_record_param_guid_4 { get => GetPropertyValue<String>(TimeRecordTable.Time_record_param_guid_4) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_param_guid_4, value); }
        [Column(TimeRecordTable.Time_record_param_guid_5)][JsonProperty(TimeRecordTable.Time_record_param_guid_5)] public String time_record_param_guid_5 { get => GetPropertyValue<String>(TimeRecordTable.Time_record_param_guid_5) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_param_guid_5, value); }
        /// <summary>
        /// Nullable ids, so an empty slot reads as null rather than 0; NullableLongConverter
        /// handles their JSON form.
        /// </summary>
        [Column(TimeRecordTable.Time_record_param_id_1)][JsonProperty(TimeRecordTable.Time_record_param_id_1)][JsonConverter(typeof(NullableLongConverter))] public Int64? time_record_param_id_1 { get => GetPropertyValue<Int64?>(TimeRecordTable.Time_record_param_id_1); set => SetPropertyValue(TimeRecordTable.Time_record_param_id_1, value); }
        [Column(TimeRecordTable.Time_record_param_id_2)][JsonProperty(TimeRecordTable.Time_record_param_id_2)][JsonConverter(typeof(NullableLongConverter))] public Int64? time_record_param_id_2 { get => GetPropertyValue<Int64?>(TimeRecordTable.Time_record_param_id_2); set => SetPropertyValue(TimeRecordTable.Time_record_param_id_2, value); }
        [Column(TimeRecordTable.Time_record_param_id_3)][JsonProperty(TimeRecordTable.Time_record_param_id_3)][JsonConverter(typeof(NullableLongConverter))] public Int64? time_record_param_id_3 { get => GetPropertyValue<Int64?>(TimeRecordTable.Time_record_param_id_3); set => SetPropertyValue(TimeRecordTable.Time_record_param_id_3, value); }
        [Column(TimeRecordTable.Time_record_param_id_4)][JsonProperty(TimeRecordTable.Time_record_param_id_4)][JsonConverter(typeof(NullableLongConverter))] public Int64? time_record_param_id_4 { get => GetPropertyValue<Int64?>(TimeRecordTable.Time_record_param_id_4); set => SetPropertyValue(TimeRecordTable.Time_record_param_id_4, value); }
        [Column(TimeRecordTable.Time_record_param_id_5)][JsonProperty(TimeRecordTable.Time_record_param_id_5)][JsonConverter(typeof(NullableLongConverter))] public Int64? time_record_param_id_5 { get => GetPropertyValue<Int64?>(TimeRecordTable.Time_record_param_id_5); set => SetPropertyValue(TimeRecordTable.Time_record_param_id_5, value); }
        [Column(TimeRecordTable.Time_record_param_text_1)][JsonProperty(TimeRecordTable.Time_record_param_text_1)] public String time_record_param_text_1 { get => GetPropertyValue<String>(TimeRecordTable.Time_record_param_text_1) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_param_text_1, value); }
        [Column(TimeRecordTable.Time_record_param_text_2)][JsonProperty(TimeRecordTable.Time_record_param_text_2)] public String time_record_param_text_2 { get => GetPropertyValue<String>(TimeRecordTable.Time_record_param_text_2) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_param_text_2, value); }
        [Column(TimeRecordTable.Time_record_param_text_3)][JsonProperty(TimeRecordTable.Time_record_param_text_3)] public String time_record_param_text_3 { get => GetPropertyValue<String>(TimeRecordTable.Time_record_param_text_3) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_param_text_3, value); }
        [Column(TimeRecordTable.Time_record_param_text_4)][JsonProperty(TimeRecordTable.Time_record_param_text_4)] public String time_record_param_text_4 { get => GetPropertyValue<String>(TimeRecordTable.Time_record_param_text_4) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_param_text_4, value); }
        /// <summary>
        /// Create puts the app build into this slot. AutoResumeAsync copies this slot from the old
        /// record, so a resumed record keeps the old record's value in place of the current build.
        /// </summary>
        [Column(TimeRecordTable.Time_record_param_text_5)][JsonProperty(TimeRecordTable.Time_record_param_text_5)] public String time_record_param_text_5 { get => GetPropertyValue<String>(TimeRecordTable.Time_record_param_text_5) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_param_text_5, value); }
        /// <summary>
        /// Create sets this to "APP" for records made in the app.
        /// </summary>
        [Column(TimeRecordTable.Time_record_source)][JsonProperty(TimeRecordTable.Time_record_source)] public String time_record_source { get => GetPropertyValue<String>(TimeRecordTable.Time_record_source) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_source, value); }
        /// <summary>
        /// Start time, set to UnixTimestamp.Now by Create and written out through
        /// UnixTimestampWrittenOutConverter.
        /// </summary>
        [Column(TimeRecordTable.Time_record_time_start)][JsonProperty(TimeRecordTable.Time_record_time_start)][JsonConverter(typeof(UnixTimestampWrittenOutConverter))] public UnixTimestamp time_record_time_start { get => GetPropertyValue<UnixTimestamp>(TimeRecordTable.Time_record_time_start); set => SetPropertyValue(TimeRecordTable.Time_record_time_start, value); }
        /// <summary>
        /// Stop time. IsFinished and OnSaving test it with IsNotNull, so a record counts as
        /// finished once End has set it.
        /// </summary>
        [Column(TimeRecordTable.Time_record_time_stop)][JsonProperty(TimeRecordTable.Time_record_time_stop)][JsonConverter(typeof(UnixTimestampWrittenOutConverter))] public UnixTimestamp time_record_time_stop { get => GetPropertyValue<UnixTimestamp>(TimeRecordTable.Time_record_time_stop); set => SetPropertyValue(TimeRecordTable.Time_record_time_stop, value); }
        [Column(TimeRecordTable.Time_record_type)][JsonProperty(TimeRecordTable.Time_record_type)] public String time_record_type { get => GetPropertyValue<String>(TimeRecordTable.Time_record_type) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.Time_record_type, value); }
        /// <summary>
        /// Owner of the record. Create copies it from the current authenticated user, and it is
        /// marked Indexed.
        /// </summary>
        [Column(TimeRecordTable.User_guid)][JsonProperty(TimeRecordTable.User_guid)][Indexed] public String user_guid { get => GetPropertyValue<String>(TimeRecordTable.User_guid) ?? String.Empty; set => SetPropertyValue(TimeRecordTable.User_guid, value); }

        /// <summary>
        /// Gives a finished record a second chance to get a stop position when it is saved.
        /// Example: End runs while only an inaccurate fix is available, so the stop latitude keeps
        /// its earlier value, for instance 0.0. At save the stop time is set and the absolute
        /// latitude 0.0 is below 1.0, so a new fix is taken. A real stop latitude between -1 and 1
        /// degrees passes the same test and is replaced too if the new fix is accurate.
        /// </summary>
        public override void OnSaving()
        {
            if (time_record_time_stop.IsNotNull() == true && Math.Abs(this.time_record_geo_stop_lat) < 1.0)
            {
                // Reads the current position again rather than reusing the reading End made.
                PortableLocation loc = Geo.GetCurrentLocation(this._wrapper);
                // Uses the same accuracy level as End (IsAccurate), not the stricter
                // IsVeryAccurate that Create needs for the start position.
                if (loc.IsAccurate() == true)
                {
                    this.time_record_geo_stop_lat = loc.Latitude;
                    this.time_record_geo_stop_lng = loc.Longitude;
                }
                else
                {
                    // Without an accurate fix the stop coordinates stay unchanged and the save
                    // goes ahead; only a single geotracking request tagged ON_SAVING is issued.
                    this.Wrapper.Get<GeotrackingService>().RequestSingleGeotracking(new GeotrackingReason { TableName = "time_record", ReasonText = "ON_SAVING" });
                }
            }
            // Runs after the coordinates are filled in, so the base save step sees the updated
            // values.
            base.OnSaving();
        }

        /// <summary>
        /// Closes the record in memory by stamping the stop time and trying to set the stop
        /// position. It does not save, so the caller must save afterwards. Calling it again
        /// overwrites the earlier stop time.
        /// </summary>
        public void End()
        {
            this.time_record_time_stop = UnixTimestamp.Now;

            // The stop time is set before the location lookup, so the record counts as finished
            // even when no accurate position is found. OnSaving can still fill in the position at
            // save time.
            PortableLocation loc = Geo.GetCurrentLocation(this._wrapper);
            if (loc.IsAccurate() == true)
            {
                this.time_record_geo_stop_lat = loc.Latitude;
                this.time_record_geo_stop_lng = loc.Longitude;
            }
            else
            {
                // With no accurate fix the stop coordinates are left unchanged and a single
                // geotracking request tagged END is issued instead.
                this.Wrapper.Get<GeotrackingService>().RequestSingleGeotracking(new GeotrackingReason { TableName = "time_record", ReasonText = "END" });
            }
        }

        /// <summary>
        /// Sets the flag before End so that the paused state and the stop time change together on
        /// this instance. Like End, it does not save.
        /// </summary>
        public void AutoPause()
        {
            this.time_record_is_autopaused = 1;
            this.End();
        }

        /// <summary>
        /// Continues an auto-paused period by creating and saving a new record of the same type.
        /// The cleared flag on this instance is not saved here; it stays in memory until this
        /// record is saved by other code.
        /// </summary>
        public async System.Threading.Tasks.Task AutoResumeAsync()
        {
            this.time_record_is_autopaused = 0;

            // Goes through Create with no server id, so the new record's server is chosen again by
            // Create's rules and may differ from this record's server. Its start time, app and
            // device details and start position are fresh, not copied.
            var model = TimeRecordModel.Create(this._wrapper, this.time_record_type);
            // Copies only the comment and the twenty param slots. Copying param_text_5 overwrites
            // the build value Create just put there, and copying param_guid_1 and param_data_1
            // carries over the vehicle or user guid and the shop snapshot.
            model.time_record_comment = this.time_record_comment;
            model.time_record_param_text_1 = this.time_record_param_text_1;
            model.time_record_param_text_2 = this.time_record_param_text_2;
            model.time_record_param_text_3 = this.time_record_param_text_3;
            model.time_record_param_text_4 = this.time_record_param_text_4;
            model.time_record_param_text_5 = this.time_record_param_text_5;

            model.time_record_param_data_1 = this.time_record_param_data_1;
            model.time_record_param_data_2 = this.time_record_param_data_2;
            model.time_record_param_data_3 = this.time_record_param_data_3;
            model.time_record_param_data_4 = this.time_record_param_data_4;
            model.time_record_param_data_5 = this.time_record_param_data_5;

            model.time_record_param_id_1 = this.time_record_param_id_1;
            model.time_record_param_id_2 = this.time_record_param_id_2;
            model.time_record_param_id_3 = this.time_record_param_id_3;
            model.time_record_param_id_4 = this.time_record_param_id_4;
            model.time_record_param_id_5 = this.time_record_param_id_5;

            model.time_record_param_guid_1 = this.time_record_param_guid_1;
            model.time_record_param_guid_2 = this.time_record_param_guid_2;
            model.time_record_param_guid_3 = this.time_record_param_guid_3;
            model.time_record_param_guid_4 = this.time_record_param_guid_4;
            model.time_record_param_guid_5 = this.time_record_param_guid_5;

            // Only the new record is saved, and Create's geotracking request may already be
            // pending if its start fix was not very accurate.
            await model.SaveAsync();
        }

        /// <summary>
        /// Builds an unsaved record stamped with the current user, time, app and device, and picks
        /// a server when none is given. Example: with servers [Microsoft authenticated, A not
        /// authenticated, B authenticated], the first query skips Microsoft and picks B. With only
        /// [Microsoft], both queries find nothing and GetDefaultServerForPing decides. If that also
        /// returns null, ServerIdentifier.Default is used.
        /// </summary>
        public static TimeRecordModel Create(Wrapper wrapper, String time_record_type, ServerIdentifier server_id = ServerIdentifier.None)
        {
            if (server_id == ServerIdentifier.None)
            {
                // First choice is the first non-Microsoft server the current user is authenticated
                // on, in the order GetAll returns them.
                var server = wrapper.Get<ServerService>().GetAll().Where(s => s.ServerId != ServerIdentifier.Microsoft && s.IsAuthenticated(wrapper)).FirstOrDefault();
                if (server == null)
                    server = wrapper.Get<ServerService>().GetAll().Where(s => s.ServerId != ServerIdentifier.Microsoft).FirstOrDefault();
                if (server == null)
                    server = wrapper.Get<ServerService>().GetDefaultServerForPing();
                if (server == null)
                    server_id = ServerIdentifier.Default;
                else server_id = server.ServerId;
            }

            // The new guid is an upper-case string. Device name is manufacturer and model code
            // joined by one space, and app_device_imei takes the machine name. param_text_5
            // records the app build.
            var model = new TimeRecordModel(TableInstance.Create(wrapper, server_id))
            {
                guid = Guid.NewGuid().ToStringUpper(),
                time_record_source = "APP",
                user_guid = wrapper.AuthenticationDetails.CurrentUser.user_guid,
                time_record_time_start = UnixTimestamp.Now,
                time_record_comment = String.Empty,
                app_name = Platform.ApplicationDetails.AppNameShort,
                app_version_name = Platform.MSBuild.AppVersionName,
                app_device_imei = Platform.HardwareDetails.MachineName,
                app_device_name = $"{Platform.HardwareDetails.Manufacturer} {Platform.HardwareDetails.ModelCode}",
                time_record_type = time_record_type,
                time_record_param_text_5 = Platform.MSBuild.AppVersionBuild,
            };

            // The start position needs IsVeryAccurate, which is stricter than the IsAccurate check
            // used for the stop position.
            PortableLocation loc = Geo.GetCurrentLocation(wrapper);
            if (loc.IsVeryAccurate() == true)
            {
                model.time_record_geo_start_lat = loc.Latitude;
                model.time_record_geo_start_lng = loc.Longitude;
            }
            else
            {
                // Without a very accurate fix the start coordinates keep their default and a
                // single geotracking request tagged CREATE is issued. OnSaving only fills stop
                // coordinates, so this record gets no later retry for its start position.
                wrapper.Get<GeotrackingService>().RequestSingleGeotracking(new GeotrackingReason { TableName = "time_record", ReasonText = "CREATE" });
            }

            return model;
        }

        /// <summary>
        /// Enum overload that stores the type as the enum member's name through ToString, then uses
        /// the same server choice and setup as the string overload.
        /// </summary>
        public static TimeRecordModel Create(Wrapper wrapper, TimeRecordType time_record_type, ServerIdentifier server_id = ServerIdentifier.None)
        {
            return Create(wrapper, time_record_type.ToString(), server_id);
        }

        /// <summary>
        /// True once a stop time exists, which End sets; not saved to JSON.
        /// </summary>
        [JsonIgnore] public bool IsFinished => this.time_record_time_stop.IsNotNull();
        /// <summary>
        /// Only the value 1 counts as paused; not saved to JSON.
        /// </summary>
        [JsonIgnore] public bool IsAutoPaused => this.time_record_is_autopaused == 1;

        /// <summary>
        /// A null vehicle is ignored and leaves both the slot and the cache unchanged. Otherwise
        /// the vehicle's guid goes into param_guid_1 and the instance is cached, so GetVehicle
        /// returns it without a lookup.
        /// </summary>
        public void SetVehicle(TimeVehicleModel vehicle)
        {
            if (vehicle != null)
            {
                this.time_record_param_guid_1 = vehicle.guid;
                this._cachedVehicle = vehicle;
            }
        }

        /// <summary>
        /// In-memory cache only, not a column. It is not reset when param_guid_1 changes through
        /// SetCarsharingUser or directly, so GetVehicle keeps returning the earlier vehicle.
        /// </summary>
        TimeVehicleModel _cachedVehicle = null;
        /// <summary>
        /// Looks up the vehicle whose guid matches param_guid_1 on first use and caches it. A null
        /// result is not kept, because the null check runs again on the next call, so a missing
        /// vehicle is searched for every time.
        /// </summary>
        public TimeVehicleModel GetVehicle()
        {
            if (this._cachedVehicle != null)
                return this._cachedVehicle;
            return this._cachedVehicle = this.Wrapper.Get<TimeVehicleService>().GetRow(tv => tv.guid == this.time_record_param_guid_1);
        }

        /// <summary>
        /// A null user is ignored. A user with a null user_guid stores String.Empty in the slot but
        /// is still cached.
        /// </summary>
        public void SetCarsharingUser(User user)
        {
            if (user != null)
            {
                this.time_record_param_guid_1 = user.user_guid ?? String.Empty;
                this._cachedCarsharingUser = user;
            }
        }

        /// <summary>
        /// Separate cache from the vehicle cache even though both follow param_guid_1. Changing the
        /// slot through SetVehicle does not reset it.
        /// </summary>
        User _cachedCarsharingUser = null;
        /// <summary>
        /// Resolves the user by param_guid_1 on first use and caches a non-null result. A null
        /// result is looked up again on each call.
        /// </summary>
        public User GetCarsharingUser()
        {
            if (this._cachedCarsharingUser != null)
                return this._cachedCarsharingUser;
            return this._cachedCarsharingUser = this.Wrapper.Get<StandardUserService>().GetUserByGuid(this.time_record_param_guid_1);
        }

        /// <summary>
        /// Replaces the whole stored snapshot with the serialized form of json. There is no merge
        /// with the earlier content.
        /// </summary>
        public void SetJsonShop(JsonShop json)
        {
            this.time_record_param_data_1 = json.ToJson();
        }

        /// <summary>
        /// Returns a new object built from param_data_1 on each call, so changes to it are kept
        /// only after passing it back to SetJsonShop. If deserializing gives null, a fresh JsonShop
        /// with empty lists is returned instead.
        /// </summary>
        public JsonShop GetJsonShop()
        {
            JsonShop shopJson = this.time_record_param_data_1?.FromJson<JsonShop>() ?? new JsonShop();
            return shopJson;
        }

        /// <summary>
        /// Snapshot of one shop and the items touched during the record, kept as JSON in
        /// param_data_1. Every list starts empty, so a new instance, or JSON that lacks a list's
        /// key, gives an empty list rather than null.
        /// </summary>
        public class JsonShop
        {
            /// <summary>
            /// Shop identity and address fields are plain JSON values. Unlike the entry ids below,
            /// shop_id has no LongConverter attribute.
            /// </summary>
            [JsonProperty("shop_id")] public RowIdentifier shop_id { get; set; }
            [JsonProperty("shop_name")] public String shop_name { get; set; }
            [JsonProperty("shop_guid")] public String shop_guid { get; set; }
            [JsonProperty("shop_addr_city")] public String shop_addr_city { get; set; }
            [JsonProperty("shop_addr_street")] public String shop_addr_street { get; set; }
            [JsonProperty("shop_addr_zip")] public String shop_addr_zip { get; set; }
            /// <summary>
            /// Shop coordinates use the same DoubleConverter as the record's own geo columns.
            /// </summary>
            [JsonProperty("shop_geo_lat")][JsonConverter(typeof(DoubleConverter))] public Double shop_geo_lat { get; set; }
            [JsonProperty("shop_geo_lng")][JsonConverter(typeof(DoubleConverter))] public Double shop_geo_lng { get; set; }
            [JsonProperty("postools")] public List<PostoolEntry> postools { get; set; } = new List<PostoolEntry>();
            [JsonProperty("products")] public List<ProductEntry> products { get; set; } = new List<ProductEntry>();
            [JsonProperty("materials")] public List<MaterialEntry> materials { get; set; } = new List<MaterialEntry>();
            [JsonProperty("actions")] public List<ActionEntry> actions { get; set; } = new List<ActionEntry>();
            [JsonProperty("visit_actions")] public List<VisitActionEntry> visit_actions { get; set; } = new List<VisitActionEntry>();
            [JsonProperty("request_actions")] public List<RequestActionEntry> request_actions { get; set; } = new List<RequestActionEntry>();
            [JsonProperty("ticket_actions")] public List<TicketActionEntry> ticket_actions { get; set; } = new List<TicketActionEntry>();
            [JsonProperty("fms_survey_actions")] public List<FmsSurveyActionEntry> fms_survey_actions { get; set; } = new List<FmsSurveyActionEntry>();
            [JsonProperty("ticket_ces")] public List<TicketCeEntry> ticket_ces { get; set; } = new List<TicketCeEntry>();
            [JsonProperty("ticket_issues")] public List<TicketIssueEntry> ticket_issues { get; set; } = new List<TicketIssueEntry>();
            [JsonProperty("tickets")] public List<TicketEntry> tickets { get; set; } = new List<TicketEntry>();
            [JsonProperty("inquiries")] public List<InquiryEntry> inquiries { get; set; } = new List<InquiryEntry>();
            [JsonProperty("rmd_spaces")] public List<RmdSpaceEntry> rmd_spaces { get; set; } = new List<RmdSpaceEntry>();
            [JsonProperty("shop_departments")] public List<ShopDepartmentEntry> shop_departments { get; set; } = new List<ShopDepartmentEntry>();
            [JsonProperty("shop_floorchecks")] public List<ShopFloorcheckEntry> shop_floorchecks { get; set; } = new List<ShopFloorcheckEntry>();
            [JsonProperty("shop_contacts")] public List<ShopContactEntry> shop_contacts { get; set; } = new List<ShopContactEntry>();
            [JsonProperty("competitors")] public List<CompetitorEntry> competitors { get; set; } = new List<CompetitorEntry>();
            [JsonProperty("competitor_popmaterials")] public List<CompetitorPopmaterialEntry> competitor_popmaterials { get; set; } = new List<CompetitorPopmaterialEntry>();
            [JsonProperty("competitor_postools")] public List<CompetitorPostoolEntry> competitor_postools { get; set; } = new List<CompetitorPostoolEntry>();
            [JsonProperty("competitor_siss")] public List<CompetitorSisEntry> competitor_siss { get; set; } = new List<CompetitorSisEntry>();

            /// <summary>
            /// Each entry type holds the id of the item it refers to, plus display fields, and
            /// inherits a timestamp from AbstractEntry.
            /// </summary>
            public class PostoolEntry : AbstractEntry
            {
                /// <summary>
                /// Entry ids are RowIdentifier values written through LongConverter.
                /// </summary>
                [JsonProperty("postool_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier postool_id { get; set; }
                [JsonProperty("postool_serial")] public String postool_serial { get; set; }
                [JsonProperty("type_postool_title")] public String type_postool_title { get; set; }
            }

            public class ProductEntry : AbstractEntry
            {
                [JsonProperty("product_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier product_id { get; set; }
                [JsonProperty("product_imei")] public String product_imei { get; set; }
                [JsonProperty("type_product_title")] public String type_product_title { get; set; }
            }

            public class MaterialEntry : AbstractEntry
            {
                [JsonProperty("material_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier material_id { get; set; }
                [JsonProperty("type_material_title")] public String type_material_title { get; set; }
            }

            public class TicketCeEntry : AbstractEntry
            {
                [JsonProperty("ticket_ce_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier ticket_ce_id { get; set; }
                [JsonProperty("ticket_ce_todo")] public String ticket_ce_todo { get; set; }
                [JsonProperty("ticket_ce_status")] public String ticket_ce_status { get; set; }
            }

            public class TicketIssueEntry : AbstractEntry
            {
                [JsonProperty("ticket_issue_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier ticket_issue_id { get; set; }
            }

            public class TicketEntry : AbstractEntry
            {
                [JsonProperty("ticket_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier ticket_id { get; set; }
                [JsonProperty("ticket_action")] public String ticket_action { get; set; }
                [JsonProperty("ticket_status")] public String ticket_status { get; set; }
            }

            public class InquiryEntry : AbstractEntry
            {
                [JsonProperty("inquiry_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier inquiry_id { get; set; }
                [JsonProperty("inquiry_action")] public String inquiry_action { get; set; }
                [JsonProperty("inquiry_status")] public String inquiry_status { get; set; }
            }

            public class ActionEntry : AbstractEntry
            {
                [JsonProperty("action_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier action_id { get; set; }
                /// <summary>
                /// Holds both the action id and the id of the operation it belongs to, with the
                /// operation's name and subtitle stored alongside.
                /// </summary>
                [JsonProperty("operation_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier operation_id { get; set; }
                [JsonProperty("operation_name")] public String operation_name { get; set; }
                [JsonProperty("operation_subtitle")] public String operation_subtitle { get; set; }
                [JsonProperty("action_command")] public String action_command { get; set; }
                [JsonProperty("action_status")] public String action_status { get; set; }
            }

            public class VisitActionEntry : AbstractEntry
            {
                /// <summary>
                /// Holds the action id together with its visit id, so the visit can be matched
                /// without another lookup.
                /// </summary>
                [JsonProperty("visit_action_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier visit_action_id { get; set; }
                [JsonProperty("visit_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier visit_id { get; set; }
                [JsonProperty("type_visit_title")] public String type_visit_title { get; set; }
                [JsonProperty("visit_action_command")] public String visit_action_command { get; set; }
                [JsonProperty("visit_action_title")] public String visit_action_title { get; set; }
                [JsonProperty("visit_action_status")] public String visit_action_status { get; set; }
            }

            public class RequestActionEntry : AbstractEntry
            {
                [JsonProperty("request_action_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier request_action_id { get; set; }
                [JsonProperty("request_issue_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier request_issue_id { get; set; }
            }

            public class TicketActionEntry : AbstractEntry
            {
                [JsonProperty("ticket_action_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier ticket_action_id { get; set; }
                [JsonProperty("ticket_issue_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier ticket_issue_id { get; set; }
            }

            /// <summary>
            /// Holds the survey id, the survey action id and the survey name for one survey action.
            /// </summary>
            public class FmsSurveyActionEntry : AbstractEntry
            {
                [JsonProperty("fms_survey_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier fms_survey_id { get; set; }
                [JsonProperty("fms_survey_action_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier fms_survey_action_id { get; set; }
                [JsonProperty("fms_survey_name")] public String fms_survey_name { get; set; }
            }

            public class RmdSpaceEntry : AbstractEntry
            {
                [JsonProperty("rmd_space_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier rmd_space_id { get; set; }
                [JsonProperty("rmd_space_serial")] public String rmd_space_serial { get; set; }
                [JsonProperty("type_rmd_space_name")] public String type_rmd_space_name { get; set; }
            }

            public class ShopDepartmentEntry : AbstractEntry
            {
                [JsonProperty("shop_department_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier shop_department_id { get; set; }
                [JsonProperty("shop_department_title")] public String shop_department_title { get; set; }
            }

            public class ShopFloorcheckEntry : AbstractEntry
            {
                [JsonProperty("shop_floorcheck_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier shop_floorcheck_id { get; set; }
            }

            public class ShopContactEntry : AbstractEntry
            {
                [JsonProperty("shop_contact_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier shop_contact_id { get; set; }
                [JsonProperty("shop_contact_title")] public String shop_contact_title { get; set; }
            }

            public class CompetitorEntry : AbstractEntry
            {
                [JsonProperty("competitor_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier competitor_id { get; set; }
                [JsonProperty("competitor_title")] public String competitor_title { get; set; }
            }

            /// <summary>
            /// Competitor entries repeat the competitor's id and title next to the item's own id
            /// and title, so each entry can be read without looking up the parent competitor.
            /// </summary>
            public class CompetitorPopmaterialEntry : AbstractEntry
            {
                [JsonProperty("competitor_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier competitor_id { get; set; }
                [JsonProperty("competitor_title")] public String competitor_title { get; set; }
                [JsonProperty("competitor_popmaterial_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier competitor_popmaterial_id { get; set; }
                [JsonProperty("competitor_popmaterial_title")] public String competitor_popmaterial_title { get; set; }
            }

            public class CompetitorPostoolEntry : AbstractEntry
            {
                [JsonProperty("competitor_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier competitor_id { get; set; }
                [JsonProperty("competitor_title")] public String competitor_title { get; set; }
                [JsonProperty("competitor_postool_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier competitor_postool_id { get; set; }
                [JsonProperty("competitor_postool_title")] public String competitor_postool_title { get; set; }
            }

            public class CompetitorSisEntry : AbstractEntry
            {
                [JsonProperty("competitor_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier competitor_id { get; set; }
                [JsonProperty("competitor_title")] public String competitor_title { get; set; }
                [JsonProperty("competitor_sis_id")][JsonConverter(typeof(LongConverter))] public RowIdentifier competitor_sis_id { get; set; }
                [JsonProperty("competitor_sis_title")] public String competitor_sis_title { get; set; }
            }

            /// <summary>
            /// Base for all entry types. It gives each entry a Unix-seconds timestamp taken when
            /// the object is constructed.
            /// </summary>
            public abstract class AbstractEntry
            {
                /// <summary>
                /// When Newtonsoft.Json deserializes an entry, it first constructs it with the
                /// current time and then overwrites the value if "timestamp" is present. Stored
                /// entries keep their original time, and entries without the key get the load time.
                /// </summary>
                [JsonProperty("timestamp")] public Int64 timestamp { get; set; } = UnixTimestamp.Now.UnixTimeSeconds;
            }
        }
    }
}

/*
 * Models a staff_area row: a point given as latitude and longitude, an unsigned range, a staff
 * user's row identifier and a zip string. Each property reads and writes the base Model's keyed
 * store under its own fixed key. The Json names equal the column names, so serialised rows line up
 * with the columns declared in StaffAreaTable.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using Markdig;
using NdefLibrary.Ndef;

namespace ALVITIA.Models
{
    [TableAttribute("staff_area")]
    public class StaffAreaModel : Model<StaffAreaTable>
    {
        public StaffAreaModel(ModelParameters parameters) : base(parameters)
        {
        }
        private StaffAreaModel() : base(new ModelParameters { Mode = ModelCreationMode.NewItem })
        {}
        [JsonConstructor]
        private StaffAreaModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.ExistingItem, server_id = server_id, id = id })
        {
        }

        [ColumnAttribute("staff_area_geo_lat")]
        [JsonProperty("staff_area_geo_lat")]
        [JsonConverter(typeof(DoubleConverter))]
        public double staff_area_geo_lat
        {
            get => GetPropertyValue<double>(-3462224466375146305);
            set => SetPropertyValue(-3462224466375146305, value);
        }

        [ColumnAttribute("staff_area_geo_lng")]
        [JsonProperty("staff_area_geo_lng")]
        [JsonConverter(typeof(DoubleConverter))]
        public double staff_area_geo_lng
        {
            get => GetPropertyValue<double>(2115356243933936608);
            set => SetPropertyValue(2115356243933936608, value);
        }

        [ColumnAttribute("staff_area_range")]
        [JsonProperty("staff_area_range")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint staff_area_range
        {
            get => GetPropertyValue<uint>(-3965153908477903086);
            set => SetPropertyValue(-3965153908477903086, value);
        }

        [ColumnAttribute("staff_area_staff_user_id")]
        [JsonProperty("staff_area_staff_user_id")]
        public RowIdentifier staff_area_staff_user_id
        {
            get => GetPropertyValue<RowIdentifier>(-4152904466555491138);
            set => SetPropertyValue(-4152904466555491138, value);
        }

        [ColumnAttribute("staff_area_zip")]
        [JsonProperty("staff_area_zip")]
        public string staff_area_zip
        {
            // A null stored zip reads back as an empty string, as with the other string columns.
            get => GetPropertyValue<string>(-5323705619456587934) ?? string.Empty;
            set => SetPropertyValue(-5323705619456587934, value);
        }
    }
}

using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace ALVITIA.Models
{
    /// <summary>
    ///     Model "list_type_postool".
    /// </summary>
    [Table("list_type_postool")]
    public sealed class ListTypePostoolModel : Model<ListTypePostoolTable>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ListTypePostoolModel" /> class.
        /// </summary>
        /// <param name="parameters">The model creation parameters.</param>
        public ListTypePostoolModel(ModelParameters parameters) : base(parameters)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ListTypePostoolModel" /> class.
        /// </summary>
        private ListTypePostoolModel() : base(new ModelParameters())
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ListTypePostoolModel" /> class.
        /// </summary>
        /// <param name="server_id">The server identifier.</param>
        /// <param name="id">The row identifier.</param>
        [JsonConstructor]
        private ListTypePostoolModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id)
            : base(new ModelParameters { Mode = ModelCreationMode.Deserialized, server_id = server_id, id = id })
        {
        }

        #region Get related

        /// <summary>Gets the related list of type "ListDivisionModel".</summary>
        public ListDivisionModel GetListDivision()
        {
            // GetRelated may return null or an empty list; both end as a null result, so callers
            // must handle a missing division.
            IReadOnlyList<ListDivisionModel> mapped_list = base.GetRelated<ListDivisionModel>(type_postool_division_id);
            if (mapped_list == null)
                return null;

            // Only the first related row is used; if several rows share the identifier, the rest
            // are ignored.
            return mapped_list.FirstOrDefault();
        }

        /// <summary>Gets the related list of type "ListDivisionSubModel".</summary>
        public ListDivisionSubModel GetListDivisionSub()
        {
            // Same null-or-empty handling as GetListDivision, keyed on the sub-division
            // identifier.
            IReadOnlyList<ListDivisionSubModel> mapped_list = base.GetRelated<ListDivisionSubModel>(type_postool_division_sub_id);
            if (mapped_list == null)
                return null;

            return mapped_list.FirstOrDefault();
        }

        /// <summary>Gets the related list of type "ListTypeValidatorModel".</summary>
        public ListTypeValidatorModel GetListTypeValidator()
        {
            // Returns null when no validator is linked, which IsSerialValid reads as "no pattern
            // to check".
            IReadOnlyList<ListTypeValidatorModel> mapped_list = base.GetRelated<ListTypeValidatorModel>(type_postool_type_validator_id);
            if (mapped_list == null)
                return null;

            return mapped_list.FirstOrDefault();
        }

        #endregion
        // Persisted properties

        /// <summary>
        ///     The value of the persisted property "type_postool_bg_color" with default value: "".
        /// </summary>
        [Column("type_postool_bg_color")]
        [JsonProperty("type_postool_bg_color")]
        public string type_postool_bg_color
        {
            // The ?? string.Empty keeps the documented "" default, so callers never see null even
            // when the column was never set.
            get => base.GetPropertyValue<string>(6707046387653315571) ?? string.Empty; // FNV-1a of string 'type_postool_bg_color' //
            // The key passed here must match the getter's key exactly; a different number would
            // store the value under a separate slot that the getter never reads.
            set => base.SetPropertyValue(6707046387653315571, value); // FNV-1a of string 'type_postool_bg_color' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_dim1_d" with default value: 0.
        /// </summary>
        [Column("type_postool_dim1_d")]
        [JsonProperty("type_postool_dim1_d")]
        [JsonConverter(typeof(DoubleConverter))]
        public double type_postool_dim1_d
        {
            // Doubles have no null fallback; an unset value comes back as the type's default, 0,
            // matching the documented default.
            get => base.GetPropertyValue<double>(5857821311230051940); // FNV-1a of string 'type_postool_dim1_d' //
            set => base.SetPropertyValue(5857821311230051940, value); // FNV-1a of string 'type_postool_dim1_d' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_dim1_h" with default value: 0.
        /// </summary>
        [Column("type_postool_dim1_h")]
        [JsonProperty("type_postool_dim1_h")]
        [JsonConverter(typeof(DoubleConverter))]
        public double type_postool_dim1_h
        {
            get => base.GetPropertyValue<double>(2654746507572733029); // FNV-1a of string 'type_postool_dim1_h' //
            set => base.SetPropertyValue(2654746507572733029, value); // FNV-1a of string 'type_postool_dim1_h' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_dim1_w" with default value: 0.
        /// </summary>
        [Column("type_postool_dim1_w")]
        [JsonProperty("type_postool_dim1_w")]
        [JsonConverter(typeof(DoubleConverter))]
        public double type_postool_dim1_w
        {
            get => base.GetPropertyValue<double>(5584626936968888365); // FNV-1a of string 'type_postool_dim1_w' //
            set => base.SetPropertyValue(5584626936968888365, value); // FNV-1a of string 'type_postool_dim1_w' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_division_id" with default value: 0.
        /// </summary>
        [Column("type_postool_division_id")]
        [JsonProperty("type_postool_division_id")]
        [Indexed]
        public RowIdentifier type_postool_division_id
        {
            // This value is the key GetListDivision passes to GetRelated and GetDivision passes to
            // the division service, so changing it changes which division both return.
            get => base.GetPropertyValue<RowIdentifier>(6745898922438645322); // FNV-1a of string 'type_postool_division_id' //
            set => base.SetPropertyValue(6745898922438645322, value); // FNV-1a of string 'type_postool_division_id' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_division_sub_id" with default value: 0.
        /// </summary>
        [Column("type_postool_division_sub_id")]
        [JsonProperty("type_postool_division_sub_id")]
        public RowIdentifier type_postool_division_sub_id
        {
            get => base.GetPropertyValue<RowIdentifier>(4998625205615138168); // FNV-1a of string 'type_postool_division_sub_id' //
            set => base.SetPropertyValue(4998625205615138168, value); // FNV-1a of string 'type_postool_division_sub_id' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_family" with default value: "".
        /// </summary>
        [Column("type_postool_family")]
        [JsonProperty("type_postool_family")]
        public string type_postool_family
        {
            get => base.GetPropertyValue<string>(4118005376541675671) ?? string.Empty; // FNV-1a of string 'type_postool_family' //
            set => base.SetPropertyValue(4118005376541675671, value); // FNV-1a of string 'type_postool_family' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_family_cluster" with default value: "".
        /// </summary>
        [Column("type_postool_family_cluster")]
        [JsonProperty("type_postool_family_cluster")]
        public string type_postool_family_cluster
        {
            // Keys whose hash is negative as a signed 64-bit number are cast through
            // PropertyNameHash; the getter's cast is wrapped in unchecked, the setter's is not,
            // and both must keep the same number.
            get => base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-4158162698890231834))) ?? string.Empty; // FNV-1a of string 'type_postool_family_cluster' //
            set => base.SetPropertyValue((PropertyNameHash)(-4158162698890231834), value); // FNV-1a of string 'type_postool_family_cluster' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_family_sub" with default value: "".
        /// </summary>
        [Column("type_postool_family_sub")]
        [JsonProperty("type_postool_family_sub")]
        public string type_postool_family_sub
        {
            get => base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-16364234435357941))) ?? string.Empty; // FNV-1a of string 'type_postool_family_sub' //
            set => base.SetPropertyValue((PropertyNameHash)(-16364234435357941), value); // FNV-1a of string 'type_postool_family_sub' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_file_guid" with default value: "".
        /// </summary>
        [Column("type_postool_file_guid")]
        [JsonProperty("type_postool_file_guid")]
        public string type_postool_file_guid
        {
            get => base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-8099660396722856766))) ?? string.Empty; // FNV-1a of string 'type_postool_file_guid' //
            set => base.SetPropertyValue((PropertyNameHash)(-8099660396722856766), value); // FNV-1a of string 'type_postool_file_guid' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_generation" with default value: "".
        /// </summary>
        [Column("type_postool_generation")]
        [JsonProperty("type_postool_generation")]
        public string type_postool_generation
        {
            get => base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-9123702063870930284))) ?? string.Empty; // FNV-1a of string 'type_postool_generation' //
            set => base.SetPropertyValue((PropertyNameHash)(-9123702063870930284), value); // FNV-1a of string 'type_postool_generation' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_group" with default value: "".
        /// </summary>
        [Column("type_postool_group")]
        [JsonProperty("type_postool_group")]
        [Indexed]
        public string type_postool_group
        {
            get => base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-1852498444578027222))) ?? string.Empty; // FNV-1a of string 'type_postool_group' //
            set => base.SetPropertyValue((PropertyNameHash)(-1852498444578027222), value); // FNV-1a of string 'type_postool_group' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_has_alarm_kumoh_1" with default value: false.
        /// </summary>
        [Column("type_postool_has_alarm_kumoh_1")]
        [JsonProperty("type_postool_has_alarm_kumoh_1")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint type_postool_has_alarm_kumoh_1
        {
            // Flags are stored as uint, not bool, to match the column mapping in the table; the
            // documented default "false" is read back as 0.
            get => base.GetPropertyValue<uint>(8255025593642509446); // FNV-1a of string 'type_postool_has_alarm_kumoh_1' //
            set => base.SetPropertyValue(8255025593642509446, value); // FNV-1a of string 'type_postool_has_alarm_kumoh_1' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_has_alarm_kumoh_3" with default value: false.
        /// </summary>
        [Column("type_postool_has_alarm_kumoh_3")]
        [JsonProperty("type_postool_has_alarm_kumoh_3")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint type_postool_has_alarm_kumoh_3
        {
            get => base.GetPropertyValue<uint>(5841777509925942471); // FNV-1a of string 'type_postool_has_alarm_kumoh_3' //
            set => base.SetPropertyValue(5841777509925942471, value); // FNV-1a of string 'type_postool_has_alarm_kumoh_3' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_has_alarm_kumoh_5" with default value: false.
        /// </summary>
        [Column("type_postool_has_alarm_kumoh_5")]
        [JsonProperty("type_postool_has_alarm_kumoh_5")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint type_postool_has_alarm_kumoh_5
        {
            get => base.GetPropertyValue<uint>(370110359386948594); // FNV-1a of string 'type_postool_has_alarm_kumoh_5' //
            set => base.SetPropertyValue(370110359386948594, value); // FNV-1a of string 'type_postool_has_alarm_kumoh_5' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_has_alarm_kumoh_6" with default value: false.
        /// </summary>
        [Column("type_postool_has_alarm_kumoh_6")]
        [JsonProperty("type_postool_has_alarm_kumoh_6")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint type_postool_has_alarm_kumoh_6
        {
            get => base.GetPropertyValue<uint>(unchecked((PropertyNameHash)(-4796092285872923735))); // FNV-1a of string 'type_postool_has_alarm_kumoh_6' //
            set => base.SetPropertyValue((PropertyNameHash)(-4796092285872923735), value); // FNV-1a of string 'type_postool_has_alarm_kumoh_6' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_has_children" with default value: false.
        /// </summary>
        [Column("type_postool_has_children")]
        [JsonProperty("type_postool_has_children")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint type_postool_has_children
        {
            get => base.GetPropertyValue<uint>(unchecked((PropertyNameHash)(-6800241265868559950))); // FNV-1a of string 'type_postool_has_children' //
            set => base.SetPropertyValue((PropertyNameHash)(-6800241265868559950), value); // FNV-1a of string 'type_postool_has_children' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_has_configuration_header" with default value: false.
        /// </summary>
        [Column("type_postool_has_configuration_header")]
        [JsonProperty("type_postool_has_configuration_header")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint type_postool_has_configuration_header
        {
            get => base.GetPropertyValue<uint>(3699981050253423233); // FNV-1a of string 'type_postool_has_configuration_header' //
            set => base.SetPropertyValue(3699981050253423233, value); // FNV-1a of string 'type_postool_has_configuration_header' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_has_configuration_panel" with default value: false.
        /// </summary>
        [Column("type_postool_has_configuration_panel")]
        [JsonProperty("type_postool_has_configuration_panel")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint type_postool_has_configuration_panel
        {
            get => base.GetPropertyValue<uint>(7544908672997902117); // FNV-1a of string 'type_postool_has_configuration_panel' //
            set => base.SetPropertyValue(7544908672997902117, value); // FNV-1a of string 'type_postool_has_configuration_panel' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_has_configuration_signagepole" with default value: false.
        /// </summary>
        [Column("type_postool_has_configuration_signagepole")]
        [JsonProperty("type_postool_has_configuration_signagepole")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint type_postool_has_configuration_signagepole
        {
            get => base.GetPropertyValue<uint>(unchecked((PropertyNameHash)(-5395719325894006736))); // FNV-1a of string 'type_postool_has_configuration_signagepole' //
            set => base.SetPropertyValue((PropertyNameHash)(-5395719325894006736), value); // FNV-1a of string 'type_postool_has_configuration_signagepole' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_has_modules" with default value: false.
        /// </summary>
        [Column("type_postool_has_modules")]
        [JsonProperty("type_postool_has_modules")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint type_postool_has_modules
        {
            get => base.GetPropertyValue<uint>(5304637988667740906); // FNV-1a of string 'type_postool_has_modules' //
            set => base.SetPropertyValue(5304637988667740906, value); // FNV-1a of string 'type_postool_has_modules' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_has_serial" with default value: false.
        /// </summary>
        [Column("type_postool_has_serial")]
        [JsonProperty("type_postool_has_serial")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint type_postool_has_serial
        {
            // IsSerialValid treats only the exact value 1 as "has serial"; any other number,
            // including 2, skips validation.
            get => base.GetPropertyValue<uint>(6522041164606852851); // FNV-1a of string 'type_postool_has_serial' //
            set => base.SetPropertyValue(6522041164606852851, value); // FNV-1a of string 'type_postool_has_serial' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_has_title" with default value: false.
        /// </summary>
        [Column("type_postool_has_title")]
        [JsonProperty("type_postool_has_title")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint type_postool_has_title
        {
            get => base.GetPropertyValue<uint>(7356751016371996844); // FNV-1a of string 'type_postool_has_title' //
            set => base.SetPropertyValue(7356751016371996844, value); // FNV-1a of string 'type_postool_has_title' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_is_combi" with default value: false.
        /// </summary>
        [Column("type_postool_is_combi")]
        [JsonProperty("type_postool_is_combi")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint type_postool_is_combi
        {
            get => base.GetPropertyValue<uint>(3777621384447786072); // FNV-1a of string 'type_postool_is_combi' //
            set => base.SetPropertyValue(3777621384447786072, value); // FNV-1a of string 'type_postool_is_combi' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_is_module" with default value: false.
        /// </summary>
        [Column("type_postool_is_module")]
        [JsonProperty("type_postool_is_module")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint type_postool_is_module
        {
            get => base.GetPropertyValue<uint>(2822782510057827263); // FNV-1a of string 'type_postool_is_module' //
            set => base.SetPropertyValue(2822782510057827263, value); // FNV-1a of string 'type_postool_is_module' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_is_sis" with default value: false.
        /// </summary>
        [Column("type_postool_is_sis")]
        [JsonProperty("type_postool_is_sis")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint type_postool_is_sis
        {
            get => base.GetPropertyValue<uint>(unchecked((PropertyNameHash)(-3103418440160364021))); // FNV-1a of string 'type_postool_is_sis' //
            set => base.SetPropertyValue((PropertyNameHash)(-3103418440160364021), value); // FNV-1a of string 'type_postool_is_sis' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_is_specialconstruction" with default value: false.
        /// </summary>
        [Column("type_postool_is_specialconstruction")]
        [JsonProperty("type_postool_is_specialconstruction")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint type_postool_is_specialconstruction
        {
            get => base.GetPropertyValue<uint>(unchecked((PropertyNameHash)(-5288340744630294489))); // FNV-1a of string 'type_postool_is_specialconstruction' //
            set => base.SetPropertyValue((PropertyNameHash)(-5288340744630294489), value); // FNV-1a of string 'type_postool_is_specialconstruction' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_show_in_inquiry" with default value: false.
        /// </summary>
        [Column("type_postool_show_in_inquiry")]
        [JsonProperty("type_postool_show_in_inquiry")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint type_postool_show_in_inquiry
        {
            get => base.GetPropertyValue<uint>(unchecked((PropertyNameHash)(-4236997581508697620))); // FNV-1a of string 'type_postool_show_in_inquiry' //
            set => base.SetPropertyValue((PropertyNameHash)(-4236997581508697620), value); // FNV-1a of string 'type_postool_show_in_inquiry' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_title" with default value: "".
        /// </summary>
        [Column("type_postool_title")]
        [JsonProperty("type_postool_title")]
        public string type_postool_title
        {
            get => base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-4232472298557220267))) ?? string.Empty; // FNV-1a of string 'type_postool_title' //
            set => base.SetPropertyValue((PropertyNameHash)(-4232472298557220267), value); // FNV-1a of string 'type_postool_title' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_type" with default value: "".
        /// </summary>
        [Column("type_postool_type")]
        [JsonProperty("type_postool_type")]
        public string type_postool_type
        {
            get => base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-5052748063610260958))) ?? string.Empty; // FNV-1a of string 'type_postool_type' //
            set => base.SetPropertyValue((PropertyNameHash)(-5052748063610260958), value); // FNV-1a of string 'type_postool_type' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_type_validator_id" with default value: 0.
        /// </summary>
        [Column("type_postool_type_validator_id")]
        [JsonProperty("type_postool_type_validator_id")]
        public RowIdentifier type_postool_type_validator_id
        {
            // This value selects the validator used by IsSerialValid; when no validator row is
            // related, IsSerialValid accepts any non-empty serial.
            get => base.GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-6089136063335864111))); // FNV-1a of string 'type_postool_type_validator_id' //
            set => base.SetPropertyValue((PropertyNameHash)(-6089136063335864111), value); // FNV-1a of string 'type_postool_type_validator_id' //
        }
        /// <summary>
        /// Looks the division up through the service with this record's server_id, unlike
        /// GetListDivision, which goes through GetRelated.
        /// </summary>
        public Division GetDivision()
        {
            return this.Wrapper.Get<ListDivisionService>().Get(this.type_postool_division_id, this.server_id);
        }
        public DivisionSub GetDivisionSub()
        {
            return this.Wrapper.Get<ListDivisionSubService>().Get(this.type_postool_division_sub_id, this.server_id);
        }
        public ImageResource ImageResource { get; set; }
        /// <summary>
        /// Returns true whenever the type has no serial flag set. With the flag at 1, null or empty
        /// input is rejected, a missing validator accepts any other input, and otherwise the
        /// upper-cased value must match.
        /// </summary>
        public bool IsSerialValid(string value)
        {
            if (this.type_postool_has_serial == 1)
            {
                var validator = this.GetListTypeValidator();
                // Upper-casing before Matches means serials are compared case-insensitively only
                // to the extent the validator pattern expects upper case; "ab12" is checked as
                // "AB12".
                return string.IsNullOrEmpty(value) ? false : validator?.Matches(value?.ToUpperInvariant()) ?? true;
            }
            return true;
        }
        protected override string _getDisplayNameLong()
        {
            StringBuilder sb = new StringBuilder();
            // Assumes the division exists; if the service returns null, the next line throws a
            // NullReferenceException.
            Division division = this.GetDivision();
            sb.Append(division.division_title);
            // The separator after the division is always written, so a record with only a title
            // gives e.g. "Retail - Shelf", and an empty title leaves a trailing " - ".
            sb.Append(" - ");
            // Group and generation are each added only when non-empty, so with group "G1", no
            // generation and title "T" the result is "Div - G1 - T".
            if (!string.IsNullOrEmpty(this.type_postool_group))
            {
                sb.Append(this.type_postool_group);
                sb.Append(" - ");
            }
            if (!string.IsNullOrEmpty(this.type_postool_generation))
            {
                sb.Append(this.type_postool_generation);
                sb.Append(" - ");
            }
            // The title getter never returns null, so the ?? fallback here and in the short name
            // has no effect but is harmless.
            sb.Append(this.type_postool_title ?? string.Empty);
            return sb.ToString();
        }
        protected override string _getDisplayNameShort()
        {
            return this.type_postool_title ?? string.Empty;
        }
        /// <summary>
        ///     Returns the port layouts.
        /// </summary>
        public IReadOnlyList<ListTypePostoolPortlayoutModel> GetPortLayouts()
        {
            // Includes layouts whose type id is 0 as well as those linked to this type; rows with
            // id 0 are shared by every type and appear in every result.
            return _wrapper.Get<ListTypePostoolPortlayoutService>().GetBy(q => q.type_postool_portlayout_type_postool_id == this.id || q.type_postool_portlayout_type_postool_id == 0);
        }
    }
}

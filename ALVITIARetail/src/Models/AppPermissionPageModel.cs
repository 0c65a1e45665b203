/*
 * Maps one row of the app_permission_page table to a model whose columns are read and written
 * through the base class's property store, each under a fixed PropertyNameHash. Besides the app
 * name, build, active flag, page name and five rule-code columns, it holds eight read_N columns.
 * IsRead treats those eight columns as eight 64-bit words of one permission bit set: it picks the
 * word for a bit index, parses it with ToLongUnsigned and tests one bit using a mask built by
 * _shiftLeft. Instances come from the public constructor, from the private parameterless one as
 * New rows, or from Json.NET as Deserialized rows.
 */
using ALVITIA.Standard;
using ALVITIA.Standard.Interfaces;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.QueryLanguage;
using ALVITIA.Standard.Services;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
	/// <summary>
	/// With MemberSerialization.OptIn, only members marked [JsonProperty] are written to or read
	/// from JSON, including the two JSON constructor parameters; Table names the row's database
	/// table.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn), Table("app_permission_page")]
	public sealed class AppPermissionPageModel
		: ALVITIA.DatabaseSchema.Model<AppPermissionPageTable>
	{
		/// <summary>
		/// Moves value left one bit per loop pass. A count of zero or less returns value unchanged,
		/// and a count of 64 or more yields 0, whereas the &lt;&lt; operator alone takes the count
		/// modulo 64. Example: _shiftLeft(1, 6) gives 64.
		/// </summary>
		private static ulong _shiftLeft(ulong value, int bits)
        {
            for (int i = 0; i < bits; ++i)
            {
                value <<= 1;
            }

            return value;
        }

		/// <summary>
		/// Tells whether bit bit_index of the 512-bit read set is 1. Bits 0 to 63 live in
		/// app_permission_page_read_0, bits 64 to 127 in read_1, and so on up to read_7. Example:
		/// 70 gives bit_pos 6 and holder_num 1, so it tests bit 6 (mask 64) of read_1.
		/// </summary>
		public bool IsRead(long bit_index) 
		{
            // A negative index gives a negative remainder, and _shiftLeft then returns the
            // unshifted mask 1.
            int bit_pos = (int)bit_index % 64;
            // Subtracting bit_pos first makes the division exact, so holder_num is the zero-based
            // word number.
            int holder_num = ((int)bit_index - bit_pos) / 64;
            // Stays empty when holder_num is outside 0 to 7, such as for an index of 512 or more
            // or a negative one, and that empty string is what gets parsed at the end.
            string field_val = "";
            switch (holder_num)
            {
                case 0:
                    field_val = this.app_permission_page_read_0;
                    break;
                case 1:
                    field_val = this.app_permission_page_read_1;
                    break;
                case 2:
                    field_val = this.app_permission_page_read_2;
                    break;
                case 3:
                    field_val = this.app_permission_page_read_3;
                    break;
                case 4:
                    field_val = this.app_permission_page_read_4;
                    break;
                case 5:
                    field_val = this.app_permission_page_read_5;
                    break;
                case 6:
                    field_val = this.app_permission_page_read_6;
                    break;
                case 7:
                    field_val = this.app_permission_page_read_7;
                    break;

                default:
                    break;
            }

            // The word's text is parsed to a ulong with 0 passed to ToLongUnsigned, and the result
            // is true when the masked value is nonzero.
            return (field_val.ToLongUnsigned(0) & _shiftLeft(1, bit_pos)) > 0;
        }

		/// <summary>
		/// Used with caller-supplied ModelParameters, which go straight to the base constructor.
		/// </summary>
		public AppPermissionPageModel(ALVITIA.DatabaseSchema.ModelParameters parameters)
			: base(parameters)
		{
		}

		/// <summary>
		/// Builds an empty instance in ModelCreationMode.New.
		/// </summary>
		private AppPermissionPageModel()
			: base(new ALVITIA.DatabaseSchema.ModelParameters { Mode = ALVITIA.DatabaseSchema.ModelCreationMode.New })
		{
		}

		/// <summary>
		/// Json.NET calls this with the server_id and id read from JSON, marking the instance
		/// Deserialized before it sets the remaining properties.
		/// </summary>
		[JsonConstructor]
		private AppPermissionPageModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id)
			: base(new ALVITIA.DatabaseSchema.ModelParameters { Mode = ALVITIA.DatabaseSchema.ModelCreationMode.Deserialized, server_id = server_id, id = id })
		{
		}

		/// <summary>
		/// Each column property stores its value in the base class under one fixed
		/// PropertyNameHash, the same constant in getter and setter; its Column and JsonProperty
		/// names match the property name.
		/// </summary>
		[Column("app_permission_page_app_name")]
		[JsonProperty("app_permission_page_app_name")]
		public string app_permission_page_app_name
		{
			// String getters return string.Empty rather than null when nothing is stored; negative
			// hash constants are cast in an unchecked context so the cast compiles.
			get { return base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-6904878630867198242L))) ?? string.Empty; }
			set { base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-6904878630867198242L)), value); }
		}

		[Column("app_permission_page_app_version_build")]
		[JsonProperty("app_permission_page_app_version_build")]
		[JsonConverter(typeof(IntConverter))]
		public int app_permission_page_app_version_build
		{
			get { return base.GetPropertyValue<int>(unchecked((PropertyNameHash)(-5651521987956927305L))); }
			set { base.SetPropertyValue<int>(unchecked((PropertyNameHash)(-5651521987956927305L)), value); }
		}

		[Column("app_permission_page_is_active")]
		[JsonProperty("app_permission_page_is_active")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint app_permission_page_is_active
		{
			get { return base.GetPropertyValue<uint>((PropertyNameHash)7258427922144631220L); }
			set { base.SetPropertyValue<uint>((PropertyNameHash)7258427922144631220L, value); }
		}

		[Column("app_permission_page_page_name")]
		[JsonProperty("app_permission_page_page_name")]
		public string app_permission_page_page_name
		{
			get { return base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-5871655356925595629L))) ?? string.Empty; }
			set { base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-5871655356925595629L)), value); }
		}

		/// <summary>
		/// read_0 to read_7 each hold one 64-bit word of the page's read bit set as text, which
		/// IsRead parses on every call.
		/// </summary>
		[Column("app_permission_page_read_0")]
		[JsonProperty("app_permission_page_read_0")]
		public string app_permission_page_read_0
		{
			get { return base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-4330627063873923160L))) ?? string.Empty; }
			set { base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-4330627063873923160L)), value); }
		}

		[Column("app_permission_page_read_1")]
		[JsonProperty("app_permission_page_read_1")]
		public string app_permission_page_read_1
		{
			get { return base.GetPropertyValue<string>((PropertyNameHash)3113333267660582052L) ?? string.Empty; }
			set { base.SetPropertyValue<string>((PropertyNameHash)3113333267660582052L, value); }
		}

		[Column("app_permission_page_read_2")]
		[JsonProperty("app_permission_page_read_2")]
		public string app_permission_page_read_2
		{
			get { return base.GetPropertyValue<string>((PropertyNameHash)2390626413763644062L) ?? string.Empty; }
			set { base.SetPropertyValue<string>((PropertyNameHash)2390626413763644062L, value); }
		}

		[Column("app_permission_page_read_3")]
		[JsonProperty("app_permission_page_read_3")]
		public string app_permission_page_read_3
		{
			get { return base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-1837944972899552316L))) ?? string.Empty; }
			set { base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-1837944972899552316L)), value); }
		}

		[Column("app_permission_page_read_4")]
		[JsonProperty("app_permission_page_read_4")]
		public string app_permission_page_read_4
		{
			get { return base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-2465951231790549040L))) ?? string.Empty; }
			set { base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-2465951231790549040L)), value); }
		}

		[Column("app_permission_page_read_5")]
		[JsonProperty("app_permission_page_read_5")]
		public string app_permission_page_read_5
		{
			get { return base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-857326312122976749L))) ?? string.Empty; }
			set { base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-857326312122976749L)), value); }
		}

		[Column("app_permission_page_read_6")]
		[JsonProperty("app_permission_page_read_6")]
		public string app_permission_page_read_6
		{
			get { return base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-6873869352993560657L))) ?? string.Empty; }
			set { base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-6873869352993560657L)), value); }
		}

		[Column("app_permission_page_read_7")]
		[JsonProperty("app_permission_page_read_7")]
		public string app_permission_page_read_7
		{
			get { return base.GetPropertyValue<string>((PropertyNameHash)8006468528055607729L) ?? string.Empty; }
			set { base.SetPropertyValue<string>((PropertyNameHash)8006468528055607729L, value); }
		}

		[Column("app_permission_page_read_app_rule_code")]
		[JsonProperty("app_permission_page_read_app_rule_code")]
		public string app_permission_page_read_app_rule_code
		{
			get { return base.GetPropertyValue<string>((PropertyNameHash)990706195061852210L) ?? string.Empty; }
			set { base.SetPropertyValue<string>((PropertyNameHash)990706195061852210L, value); }
		}

		[Column("app_permission_page_read_app_rule_code2")]
		[JsonProperty("app_permission_page_read_app_rule_code2")]
		public string app_permission_page_read_app_rule_code2
		{
			get { return base.GetPropertyValue<string>((PropertyNameHash)904974217671277289L) ?? string.Empty; }
			set { base.SetPropertyValue<string>((PropertyNameHash)904974217671277289L, value); }
		}

		[Column("app_permission_page_read_app_rule_code3")]
		[JsonProperty("app_permission_page_read_app_rule_code3")]
		public string app_permission_page_read_app_rule_code3
		{
			get { return base.GetPropertyValue<string>((PropertyNameHash)3025280429023665629L) ?? string.Empty; }
			set { base.SetPropertyValue<string>((PropertyNameHash)3025280429023665629L, value); }
		}

		[Column("app_permission_page_read_app_rule_code4")]
		[JsonProperty("app_permission_page_read_app_rule_code4")]
		public string app_permission_page_read_app_rule_code4
		{
			get { return base.GetPropertyValue<string>((PropertyNameHash)4209656330350820052L) ?? string.Empty; }
			set { base.SetPropertyValue<string>((PropertyNameHash)4209656330350820052L, value); }
		}

		[Column("app_permission_page_read_app_rule_code5")]
		[JsonProperty("app_permission_page_read_app_rule_code5")]
		public string app_permission_page_read_app_rule_code5
		{
			get { return base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-626878735473086599L))) ?? string.Empty; }
			set { base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-626878735473086599L)), value); }
		}
	}
}

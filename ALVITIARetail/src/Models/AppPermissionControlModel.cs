/*
 * Maps one row of the app_permission_control table onto a model whose columns are read and written
 * through the base class's hash-keyed GetPropertyValue and SetPropertyValue calls, and decodes
 * packed permission bits from it. Three families of eight string columns (read, write and
 * required, suffixes 0 to 7) each hold one 64-bit unsigned mask, giving 512 bit positions per
 * family. IsRead, IsWrite and IsRequired share one scheme: split a bit index into a column number
 * and a bit offset, pick that column's text, parse it as an unsigned number and test one bit with
 * a mask built by __shiftLeft. The three constructors choose between caller-supplied
 * ModelParameters, a fresh Create-mode instance, and a Select-mode instance that Newtonsoft.Json
 * builds from the server_id and id it reads.
 */
using System.Linq;
using Newtonsoft.Json;
using ALVITIA.Attributes;
using ALVITIA.Constants;
using ALVITIA.Ctx;
using ALVITIA.Migration;
using ALVITIA.Utility;
using ALVITIA.Schema;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
namespace ALVITIA.Models
{
	/// <summary>
	/// With MemberSerialization.OptIn, Newtonsoft.Json serializes only members marked JsonProperty,
	/// so each column property below needs that attribute to appear in JSON; its Column name, JSON
	/// name and property name are kept identical.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	[Table("app_permission_control")]
	public sealed class AppPermissionControlModel : Model<AppPermissionControlTable>
	{
		/// <summary>
		/// Shifts value left by bits places one step at a time. The &lt;&lt; operator on ulong uses
		/// only the low six bits of its count, so 1UL &lt;&lt; 64 would give 1; this loop instead
		/// pushes every bit out and returns 0 for a count of 64 or more. A count of zero or below
		/// leaves value unchanged. Example: value 1 and bits 3 give 8.
		/// </summary>
		static ulong __shiftLeft(ulong value,int bits)
		{
			// Each pass moves every bit up one place and drops the current highest bit.
			for (var i=0 ; i < bits ; i++)
			{
				value <<= 1;
			}
			return value;
		}

		/// <summary>
		/// Reports whether bit bit_index is set across the eight read columns, treated as one
		/// 512-bit field where column n holds indexes 64n to 64n+63. Example: bit_index 130 gives
		/// col_mod 2 and col_index 2, so read_2 is parsed; if it holds 5 (binary 101), 5 &amp; 4 is
		/// 4 and the result is true, while bit_index 129 tests mask 2 and gives false.
		/// </summary>
		public bool IsRead(long bit_index)
		{
			// The cast applies before the remainder, so bit_index is narrowed to int first and
			// only its low 32 bits take part; for indexes 0 to 511 this changes nothing.
			var col_mod = (int)bit_index % 64;
			// Subtracting the remainder first makes the division exact; for non-negative indexes
			// the result equals bit_index / 64.
			var col_index = ((int)bit_index - col_mod) / 64;
			// Starts empty so that an index of 512 or more, whose col_index matches no case, reads
			// no column at all. The properties never return null, so val is never null here
			// either.
			var val=string.Empty;
			// Cases 0 to 7 cover indexes 0 through 511; any other col_index falls through with val
			// unchanged.
			switch(col_index)
			{
				case 0:
					val=this.app_permission_control_read_0;
					break;
				case 1:
					val=this.app_permission_control_read_1;
					break;
				case 2:
					val=this.app_permission_control_read_2;
					break;
				case 3:
					val=this.app_permission_control_read_3;
					break;
				case 4:
					val=this.app_permission_control_read_4;
					break;
				case 5:
					val=this.app_permission_control_read_5;
					break;
				case 6:
					val=this.app_permission_control_read_6;
					break;
				case 7:
					val=this.app_permission_control_read_7;
					break;
			}
			// ToLongUnsigned parses the column text, with 0 as its argument, and the single-bit
			// mask from __shiftLeft isolates bit col_mod; any nonzero AND means the bit is set.
			// For col_mod 63 the mask is the top bit of the ulong, 0x8000000000000000.
			return (val.ToLongUnsigned(0) & __shiftLeft(0x1,col_mod)) != 0;
		}

		/// <summary>
		/// Same column and offset split and bit test as IsRead, but over the eight write columns.
		/// Example: bit_index 70 gives col_mod 6 and col_index 1, so mask 64 is tested against the
		/// parsed value of write_1.
		/// </summary>
		public bool IsWrite(long bit_index)
		{
			// Narrowed to int before the remainder, exactly as in IsRead.
			var col_mod = (int)bit_index % 64;
			var col_index = ((int)bit_index - col_mod) / 64;
			var val=string.Empty;
			// Indexes 0 through 511 select a write column; anything beyond keeps val empty.
			switch(col_index)
			{
				case 0:
					val=this.app_permission_control_write_0;
					break;
				case 1:
					val=this.app_permission_control_write_1;
					break;
				case 2:
					val=this.app_permission_control_write_2;
					break;
				case 3:
					val=this.app_permission_control_write_3;
					break;
				case 4:
					val=this.app_permission_control_write_4;
					break;
				case 5:
					val=this.app_permission_control_write_5;
					break;
				case 6:
					val=this.app_permission_control_write_6;
					break;
				case 7:
					val=this.app_permission_control_write_7;
					break;
			}
			// True only when the chosen write column's parsed value has bit col_mod set.
			return (val.ToLongUnsigned(0) & __shiftLeft(0x1,col_mod)) != 0;
		}

		/// <summary>
		/// Same decoding as IsRead and IsWrite, applied to the eight required columns; bit_index 0
		/// tests the lowest bit of required_0 and 511 tests the highest bit of required_7. The
		/// split and mask logic is repeated in all three methods, so a change to one must be made
		/// in each.
		/// </summary>
		public bool IsRequired(long bit_index)
		{
			// The remainder and column number are derived exactly as in IsRead, so the three
			// families use the same index layout.
			var col_mod = (int)bit_index % 64;
			var col_index = ((int)bit_index - col_mod) / 64;
			var val=string.Empty;
			switch(col_index)
			{
				case 0:
					val=this.app_permission_control_required_0;
					break;
				case 1:
					val=this.app_permission_control_required_1;
					break;
				case 2:
					val=this.app_permission_control_required_2;
					break;
				case 3:
					val=this.app_permission_control_required_3;
					break;
				case 4:
					val=this.app_permission_control_required_4;
					break;
				case 5:
					val=this.app_permission_control_required_5;
					break;
				case 6:
					val=this.app_permission_control_required_6;
					break;
				case 7:
					val=this.app_permission_control_required_7;
					break;
			}
			// As in IsRead, an index with no matching column never reads a required column.
			return (val.ToLongUnsigned(0) & __shiftLeft(0x1,col_mod)) != 0;
		}

		/// <summary>
		/// Hands the caller's ModelParameters unchanged to the base Model, so the caller chooses
		/// the creation mode and any identifiers.
		/// </summary>
		public AppPermissionControlModel(ALVITIA.DatabaseSchema.ModelParameters parameters)
			: base(parameters)
		{
		}

		/// <summary>
		/// Private, so only code inside this class can make a Create-mode instance with no
		/// server_id or id set.
		/// </summary>
		private AppPermissionControlModel()
			: base(new ModelParameters{ Mode=ModelCreationMode.Create })
		{
		}
		/// <summary>
		/// Newtonsoft.Json calls this constructor when deserializing, passing the server_id and id
		/// it finds in the JSON. The model is built in Select mode keyed by those two identifiers,
		/// and the other JsonProperty members are then set through their setters from the same
		/// object.
		/// </summary>
		[JsonConstructor]
		private AppPermissionControlModel(
		[JsonProperty("server_id")] ALVITIA.Standard.ServerIdentifier server_id
		,[JsonProperty("id")] ALVITIA.Standard.RowIdentifier id
		)
			: base(new ModelParameters{ Mode=ModelCreationMode.Select, server_id=server_id, id=id })
		{
		}

		/// <summary>
		/// Each column property follows one pattern: its getter and setter pass the same
		/// PropertyNameHash constant to the base store, so the two constants in a pair must stay
		/// identical for reads to see what writes stored.
		/// </summary>
		[Column("app_permission_control_app_name")]
		[JsonProperty("app_permission_control_app_name")]
		public string app_permission_control_app_name
		{
			// A null value from the store comes back as string.Empty, which is why IsRead and the
			// other bit tests can parse column text without a null check.
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)5411528710874775873L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)5411528710874775873L,value); }
		}
		/// <summary>
		/// Integer columns return the stored value directly with no fallback; IntConverter is
		/// attached for this property's JSON form.
		/// </summary>
		[Column("app_permission_control_app_version_build")]
		[JsonProperty("app_permission_control_app_version_build")]
		[JsonConverter(typeof(IntConverter))]
		public int app_permission_control_app_version_build
		{
			get { return GetPropertyValue<int>(unchecked((ALVITIA.Standard.PropertyNameHash)(-6163260644349400745L))); }
			set { SetPropertyValue<int>(unchecked((ALVITIA.Standard.PropertyNameHash)(-6163260644349400745L)),value); }
		}
		[Column("app_permission_control_control_name")]
		[JsonProperty("app_permission_control_control_name")]
		public string app_permission_control_control_name
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)7160672964334766437L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)7160672964334766437L,value); }
		}
		[Column("app_permission_control_control_type")]
		[JsonProperty("app_permission_control_control_type")]
		public string app_permission_control_control_type
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)8682564475654121561L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)8682564475654121561L,value); }
		}
		/// <summary>
		/// The only property in this model marked Indexed; like has_required, has_write and
		/// is_active it is a uint that uses UnsignedIntConverter in JSON.
		/// </summary>
		[Column("app_permission_control_has_default_values")]
		[JsonProperty("app_permission_control_has_default_values")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		[Indexed()]
		public uint app_permission_control_has_default_values
		{
			get { return GetPropertyValue<uint>(unchecked((ALVITIA.Standard.PropertyNameHash)(-1685267937025179349L))); }
			set { SetPropertyValue<uint>(unchecked((ALVITIA.Standard.PropertyNameHash)(-1685267937025179349L)),value); }
		}
		/// <summary>
		/// Stored and serialized like the other uint flags; IsRequired reads the required mask
		/// columns, not this value.
		/// </summary>
		[Column("app_permission_control_has_required")]
		[JsonProperty("app_permission_control_has_required")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint app_permission_control_has_required
		{
			get { return GetPropertyValue<uint>(unchecked((ALVITIA.Standard.PropertyNameHash)(-5838869991195964189L))); }
			set { SetPropertyValue<uint>(unchecked((ALVITIA.Standard.PropertyNameHash)(-5838869991195964189L)),value); }
		}
		[Column("app_permission_control_has_write")]
		[JsonProperty("app_permission_control_has_write")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint app_permission_control_has_write
		{
			get { return GetPropertyValue<uint>(unchecked((ALVITIA.Standard.PropertyNameHash)(-2718062451967451004L))); }
			set { SetPropertyValue<uint>(unchecked((ALVITIA.Standard.PropertyNameHash)(-2718062451967451004L)),value); }
		}
		/// <summary>
		/// A uint flag with no fallback in its getter; nothing in this class reads it.
		/// </summary>
		[Column("app_permission_control_is_active")]
		[JsonProperty("app_permission_control_is_active")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint app_permission_control_is_active
		{
			get { return GetPropertyValue<uint>((ALVITIA.Standard.PropertyNameHash)6700367560334089222L); }
			set { SetPropertyValue<uint>((ALVITIA.Standard.PropertyNameHash)6700367560334089222L,value); }
		}
		/// <summary>
		/// Page name is a plain string column that, like the other name columns, returns
		/// string.Empty rather than null.
		/// </summary>
		[Column("app_permission_control_page_name")]
		[JsonProperty("app_permission_control_page_name")]
		public string app_permission_control_page_name
		{
			get { return GetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-7998242016443558464L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-7998242016443558464L)),value); }
		}
		/// <summary>
		/// First of the eight read mask columns; IsRead parses its text as the bits for indexes 0
		/// to 63.
		/// </summary>
		[Column("app_permission_control_read_0")]
		[JsonProperty("app_permission_control_read_0")]
		public string app_permission_control_read_0
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)8789512606023823323L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)8789512606023823323L,value); }
		}
		/// <summary>
		/// Holds read bits for indexes 64 to 127.
		/// </summary>
		[Column("app_permission_control_read_1")]
		[JsonProperty("app_permission_control_read_1")]
		public string app_permission_control_read_1
		{
			get { return GetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-3746298851116926442L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-3746298851116926442L)),value); }
		}
		[Column("app_permission_control_read_2")]
		[JsonProperty("app_permission_control_read_2")]
		public string app_permission_control_read_2
		{
			get { return GetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-5785835015863898184L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-5785835015863898184L)),value); }
		}
		[Column("app_permission_control_read_3")]
		[JsonProperty("app_permission_control_read_3")]
		public string app_permission_control_read_3
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)3874021587758478407L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)3874021587758478407L,value); }
		}
		[Column("app_permission_control_read_4")]
		[JsonProperty("app_permission_control_read_4")]
		public string app_permission_control_read_4
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)381184151348939929L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)381184151348939929L,value); }
		}
		[Column("app_permission_control_read_5")]
		[JsonProperty("app_permission_control_read_5")]
		public string app_permission_control_read_5
		{
			get { return GetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-5266444837399306501L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-5266444837399306501L)),value); }
		}
		[Column("app_permission_control_read_6")]
		[JsonProperty("app_permission_control_read_6")]
		public string app_permission_control_read_6
		{
			get { return GetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-1642702760696377047L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-1642702760696377047L)),value); }
		}
		/// <summary>
		/// Last read mask column, holding indexes 448 to 511, the highest IsRead can reach.
		/// </summary>
		[Column("app_permission_control_read_7")]
		[JsonProperty("app_permission_control_read_7")]
		public string app_permission_control_read_7
		{
			get { return GetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-6507448494567305511L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-6507448494567305511L)),value); }
		}
		/// <summary>
		/// The read rule code columns are plain strings that nothing in this class consults; IsRead
		/// uses only the numbered read columns.
		/// </summary>
		[Column("app_permission_control_read_app_rule_code")]
		[JsonProperty("app_permission_control_read_app_rule_code")]
		public string app_permission_control_read_app_rule_code
		{
			get { return GetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-7363077483378993157L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-7363077483378993157L)),value); }
		}
		[Column("app_permission_control_read_app_rule_code2")]
		[JsonProperty("app_permission_control_read_app_rule_code2")]
		public string app_permission_control_read_app_rule_code2
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)306198675043823333L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)306198675043823333L,value); }
		}
		[Column("app_permission_control_read_app_rule_code3")]
		[JsonProperty("app_permission_control_read_app_rule_code3")]
		public string app_permission_control_read_app_rule_code3
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)3493886586355336017L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)3493886586355336017L,value); }
		}
		[Column("app_permission_control_read_app_rule_code4")]
		[JsonProperty("app_permission_control_read_app_rule_code4")]
		public string app_permission_control_read_app_rule_code4
		{
			get { return GetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-4410320608156528500L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-4410320608156528500L)),value); }
		}
		[Column("app_permission_control_read_app_rule_code5")]
		[JsonProperty("app_permission_control_read_app_rule_code5")]
		public string app_permission_control_read_app_rule_code5
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)6829624337051312123L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)6829624337051312123L,value); }
		}
		/// <summary>
		/// required_0 through required_7 feed IsRequired with the same 64-bits-per-column layout as
		/// the read columns; this one holds indexes 0 to 63.
		/// </summary>
		[Column("app_permission_control_required_0")]
		[JsonProperty("app_permission_control_required_0")]
		public string app_permission_control_required_0
		{
			get { return GetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-4778648091789826805L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-4778648091789826805L)),value); }
		}
		[Column("app_permission_control_required_1")]
		[JsonProperty("app_permission_control_required_1")]
		public string app_permission_control_required_1
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)5449758287361091488L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)5449758287361091488L,value); }
		}
		[Column("app_permission_control_required_2")]
		[JsonProperty("app_permission_control_required_2")]
		public string app_permission_control_required_2
		{
			get { return GetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-6794055193079690542L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-6794055193079690542L)),value); }
		}
		[Column("app_permission_control_required_3")]
		[JsonProperty("app_permission_control_required_3")]
		public string app_permission_control_required_3
		{
			get { return GetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-7641611028842556732L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-7641611028842556732L)),value); }
		}
		[Column("app_permission_control_required_4")]
		[JsonProperty("app_permission_control_required_4")]
		public string app_permission_control_required_4
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)7291384685059271127L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)7291384685059271127L,value); }
		}
		[Column("app_permission_control_required_5")]
		[JsonProperty("app_permission_control_required_5")]
		public string app_permission_control_required_5
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)3038190961382345534L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)3038190961382345534L,value); }
		}
		[Column("app_permission_control_required_6")]
		[JsonProperty("app_permission_control_required_6")]
		public string app_permission_control_required_6
		{
			get { return GetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-2450783005092523122L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-2450783005092523122L)),value); }
		}
		/// <summary>
		/// Holds indexes 448 to 511, the highest IsRequired can reach.
		/// </summary>
		[Column("app_permission_control_required_7")]
		[JsonProperty("app_permission_control_required_7")]
		public string app_permission_control_required_7
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)5617161745821458045L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)5617161745821458045L,value); }
		}
		/// <summary>
		/// Required rule code columns are stored and serialized but not used by IsRequired.
		/// </summary>
		[Column("app_permission_control_required_app_rule_code")]
		[JsonProperty("app_permission_control_required_app_rule_code")]
		public string app_permission_control_required_app_rule_code
		{
			get { return GetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-1111339465458040700L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-1111339465458040700L)),value); }
		}
		[Column("app_permission_control_required_app_rule_code2")]
		[JsonProperty("app_permission_control_required_app_rule_code2")]
		public string app_permission_control_required_app_rule_code2
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)1626492512329825659L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)1626492512329825659L,value); }
		}
		[Column("app_permission_control_required_app_rule_code3")]
		[JsonProperty("app_permission_control_required_app_rule_code3")]
		public string app_permission_control_required_app_rule_code3
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)3229765589733125059L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)3229765589733125059L,value); }
		}
		[Column("app_permission_control_required_app_rule_code4")]
		[JsonProperty("app_permission_control_required_app_rule_code4")]
		public string app_permission_control_required_app_rule_code4
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)3831368106425440405L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)3831368106425440405L,value); }
		}
		[Column("app_permission_control_required_app_rule_code5")]
		[JsonProperty("app_permission_control_required_app_rule_code5")]
		public string app_permission_control_required_app_rule_code5
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)3265664220703521946L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)3265664220703521946L,value); }
		}
		/// <summary>
		/// write_0 through write_7 feed IsWrite; this one holds indexes 0 to 63.
		/// </summary>
		[Column("app_permission_control_write_0")]
		[JsonProperty("app_permission_control_write_0")]
		public string app_permission_control_write_0
		{
			get { return GetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-1886044692696061344L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-1886044692696061344L)),value); }
		}
		[Column("app_permission_control_write_1")]
		[JsonProperty("app_permission_control_write_1")]
		public string app_permission_control_write_1
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)4145122734624556263L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)4145122734624556263L,value); }
		}
		[Column("app_permission_control_write_2")]
		[JsonProperty("app_permission_control_write_2")]
		public string app_permission_control_write_2
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)2676358568449835819L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)2676358568449835819L,value); }
		}
		[Column("app_permission_control_write_3")]
		[JsonProperty("app_permission_control_write_3")]
		public string app_permission_control_write_3
		{
			get { return GetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-6706088622107498386L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-6706088622107498386L)),value); }
		}
		[Column("app_permission_control_write_4")]
		[JsonProperty("app_permission_control_write_4")]
		public string app_permission_control_write_4
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)8542918820312692839L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)8542918820312692839L,value); }
		}
		[Column("app_permission_control_write_5")]
		[JsonProperty("app_permission_control_write_5")]
		public string app_permission_control_write_5
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)160156272251372827L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)160156272251372827L,value); }
		}
		[Column("app_permission_control_write_6")]
		[JsonProperty("app_permission_control_write_6")]
		public string app_permission_control_write_6
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)4089166818389182558L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)4089166818389182558L,value); }
		}
		/// <summary>
		/// Holds indexes 448 to 511, the highest IsWrite can reach.
		/// </summary>
		[Column("app_permission_control_write_7")]
		[JsonProperty("app_permission_control_write_7")]
		public string app_permission_control_write_7
		{
			get { return GetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-9208527627399994110L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-9208527627399994110L)),value); }
		}
		/// <summary>
		/// Write rule code columns, like the read and required ones, are stored and serialized but
		/// not used by the bit tests.
		/// </summary>
		[Column("app_permission_control_write_app_rule_code")]
		[JsonProperty("app_permission_control_write_app_rule_code")]
		public string app_permission_control_write_app_rule_code
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)4954014540161885543L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)4954014540161885543L,value); }
		}
		[Column("app_permission_control_write_app_rule_code2")]
		[JsonProperty("app_permission_control_write_app_rule_code2")]
		public string app_permission_control_write_app_rule_code2
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)1046416435987504725L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)1046416435987504725L,value); }
		}
		[Column("app_permission_control_write_app_rule_code3")]
		[JsonProperty("app_permission_control_write_app_rule_code3")]
		public string app_permission_control_write_app_rule_code3
		{
			get { return GetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)8955874300486101873L) ?? string.Empty; }
			set { SetPropertyValue<string>((ALVITIA.Standard.PropertyNameHash)8955874300486101873L,value); }
		}
		[Column("app_permission_control_write_app_rule_code4")]
		[JsonProperty("app_permission_control_write_app_rule_code4")]
		public string app_permission_control_write_app_rule_code4
		{
			get { return GetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-6892564396438730290L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-6892564396438730290L)),value); }
		}
		/// <summary>
		/// Last column of the model; like every string property here, its getter maps null to
		/// string.Empty.
		/// </summary>
		[Column("app_permission_control_write_app_rule_code5")]
		[JsonProperty("app_permission_control_write_app_rule_code5")]
		public string app_permission_control_write_app_rule_code5
		{
			get { return GetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-5184012141696783634L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((ALVITIA.Standard.PropertyNameHash)(-5184012141696783634L)),value); }
		}

	}

}

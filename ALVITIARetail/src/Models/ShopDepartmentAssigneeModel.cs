/*
 * Holds one shop_department_assignee row: a shop department id, a user id, a boss user id, a
 * department string, and start and end timestamps. Each column property reads and writes through
 * the base Model's GetPropertyValue and SetPropertyValue, keyed by its own static key, so the
 * values live in the base class. The same properties carry Column and JsonProperty names, so one
 * object serves both the table mapping and Newtonsoft.Json. GetShopDepartment follows the stored
 * department id to its ShopDepartmentModel.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using System.Linq;

namespace ALVITIA.Models
{
	[Table("shop_department_assignee")]
	public class ShopDepartmentAssigneeModel : Model<ShopDepartmentAssigneeTable>
	{
		/// <summary>
		/// Each key is used by exactly one property below, for both its getter and its setter. Only
		/// the negative literals are wrapped in unchecked, which lets their constant conversion to
		/// PropertyNameHash compile.
		/// </summary>
		private static readonly PropertyNameHash _shop_department_assignee_boss_user_id_Key = unchecked((PropertyNameHash)(-1352634926898977345L));
		private static readonly PropertyNameHash _shop_department_assignee_date_end_Key = unchecked((PropertyNameHash)(-6237883670461660617L));
		private static readonly PropertyNameHash _shop_department_assignee_date_start_Key = unchecked((PropertyNameHash)(-3287777018824293591L));
		private static readonly PropertyNameHash _shop_department_assignee_department_Key = unchecked((PropertyNameHash)(-3012836144704665105L));
		private static readonly PropertyNameHash _shop_department_assignee_shop_department_id_Key = (PropertyNameHash)5473220547570822242L;
		private static readonly PropertyNameHash _shop_department_assignee_user_id_Key = (PropertyNameHash)4203470983689567658L;

		public ShopDepartmentAssigneeModel(ModelParameters parameters) : base(parameters)
		{
		}
		/// <summary>
		/// Parameterless path that builds the model in CreateNew mode.
		/// </summary>
		private ShopDepartmentAssigneeModel() : base(new ModelParameters { Mode = ModelCreationMode.CreateNew })
		{
		}
		/// <summary>
		/// Newtonsoft.Json calls this constructor when deserializing. It matches the JSON server_id
		/// and id by parameter name and builds the model in UseValues mode, and the remaining
		/// properties are then set through their setters.
		/// </summary>
		[JsonConstructor]
		private ShopDepartmentAssigneeModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.UseValues, server_id = server_id, id = id })
		{
		}

		/// <summary>
		/// Gives null both when GetRelated returns null (through ?.) and when the related sequence
		/// is empty (through FirstOrDefault). Otherwise it returns the first department found for
		/// the stored id.
		/// </summary>
		public ShopDepartmentModel GetShopDepartment()
		{
			return GetRelated<ShopDepartmentModel>(shop_department_assignee_shop_department_id)?.FirstOrDefault();
		}
		
		/// <summary>
		/// This property and the other two [Indexed] ids are the three columns that
		/// ShopDepartmentAssigneeTable registers with the true flag; change the two places
		/// together.
		/// </summary>
		[Column("shop_department_assignee_boss_user_id")]
		[JsonProperty("shop_department_assignee_boss_user_id")]
		[Indexed]
		public RowIdentifier shop_department_assignee_boss_user_id { get => GetPropertyValue<RowIdentifier>(_shop_department_assignee_boss_user_id_Key); set => SetPropertyValue(_shop_department_assignee_boss_user_id_Key, value); }
		
		/// <summary>
		/// Both timestamps are written to JSON through UnixTimestampWrittenOutConverter instead of
		/// the default serialization.
		/// </summary>
		[Column("shop_department_assignee_date_end")]
		[JsonProperty("shop_department_assignee_date_end")]
		[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp shop_department_assignee_date_end { get => GetPropertyValue<UnixTimestamp>(_shop_department_assignee_date_end_Key); set => SetPropertyValue(_shop_department_assignee_date_end_Key, value); }
		
		[Column("shop_department_assignee_date_start")]
		[JsonProperty("shop_department_assignee_date_start")]
		[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp shop_department_assignee_date_start { get => GetPropertyValue<UnixTimestamp>(_shop_department_assignee_date_start_Key); set => SetPropertyValue(_shop_department_assignee_date_start_Key, value); }
		
		/// <summary>
		/// The getter never returns null, because a missing value comes back as an empty string.
		/// The setter stores whatever it is given, null included.
		/// </summary>
		[Column("shop_department_assignee_department")]
		[JsonProperty("shop_department_assignee_department")]
		public string shop_department_assignee_department { get => GetPropertyValue<string>(_shop_department_assignee_department_Key) ?? string.Empty; set => SetPropertyValue(_shop_department_assignee_department_Key, value); }
		
		[Column("shop_department_assignee_shop_department_id")]
		[Indexed]
		[JsonProperty("shop_department_assignee_shop_department_id")]
		public RowIdentifier shop_department_assignee_shop_department_id { get => GetPropertyValue<RowIdentifier>(_shop_department_assignee_shop_department_id_Key); set => SetPropertyValue(_shop_department_assignee_shop_department_id_Key, value); }
		
		[Column("shop_department_assignee_user_id")]
		[Indexed]
		[JsonProperty("shop_department_assignee_user_id")]
		public RowIdentifier shop_department_assignee_user_id { get => GetPropertyValue<RowIdentifier>(_shop_department_assignee_user_id_Key); set => SetPropertyValue(_shop_department_assignee_user_id_Key, value); }
	}
}

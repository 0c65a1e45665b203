using System.Linq;
using ALVITIA;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
	/// <summary>
	/// Represents dynamic content management table for files.
	/// </summary>
	[Table("cms_file")]
	public sealed class CmsFileModel : Model<CmsFileTable>
	{
		#region Model constructors and table accessor.

/// <summary>
/// Model constructor. This constructor cannot create new instance of Model, but only pull already created model from selected ModelCollection based on selector expression.
/// </summary>
public CmsFileModel(ModelParameters parameters) : base(parameters) { }

/// <summary>
/// Model constructor. This constructor cannot create new instance of Model, but only pull already created model from selected ModelCollection based on selector expression.
/// </summary>
CmsFileModel() : base(new ModelParameters { Mode = ModelCreationMode.Default }) { }

/// <summary>
/// JSON Deserialization constructor. Use static Create(...) method to create new instance, with appropriate default values.
/// </summary>
[JsonConstructor]
CmsFileModel([JsonProperty("server_id")] ServerIdentifier server_id, [JsonProperty("id")] RowIdentifier id)
	: base(new ModelParameters { Mode = ModelCreationMode.Generated, server_id = server_id, id = id }) { }

		#endregion

		#region Model properties.

[Column("cms_file_cms_id")]
[JsonProperty("cms_file_cms_id")]
public RowIdentifier cms_file_cms_id
{
	// Links the file to its CmsModel row. GetCms resolves this id.
	get { return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-6774477781968818895L))); }
	set { SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-6774477781968818895L)), value); }
}
		
[Column("cms_file_file_guid")]
[JsonProperty("cms_file_file_guid")]
public string cms_file_file_guid
{
	// The getter never returns null. An unset file reference reads as an empty string, not null.
	get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-3617692261535656093L))) ?? string.Empty; }
	set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-3617692261535656093L)), value); }
}
		
[Column("cms_file_text")]
[JsonProperty("cms_file_text")]
public string cms_file_text
{
	get { return GetPropertyValue<string>((PropertyNameHash)5124297798291476700L) ?? string.Empty; }
	set { SetPropertyValue<string>((PropertyNameHash)5124297798291476700L, value); }
}
		
[Column("cms_file_thumb_file_guid")]
[JsonProperty("cms_file_thumb_file_guid")]
public string cms_file_thumb_file_guid
{
	get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-7783900553744404452L))) ?? string.Empty; }
	set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-7783900553744404452L)), value); }
}
		
[Column("cms_file_title")]
[JsonProperty("cms_file_title")]
public string cms_file_title
{
	get { return GetPropertyValue<string>((PropertyNameHash)1422373312887683322L) ?? string.Empty; }
	set { SetPropertyValue<string>((PropertyNameHash)1422373312887683322L, value); }
}
		
[Column("cms_file_user_id")]
[JsonProperty("cms_file_user_id")]
public RowIdentifier cms_file_user_id
{
	// Links the file to the UserModel row that GetUser resolves.
	get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)6611647066790230498L); }
	set { SetPropertyValue<RowIdentifier>((PropertyNameHash)6611647066790230498L, value); }
}


		#endregion

		/// <summary>
		/// Returns null when no related CMS row is found or when GetRelated gives null. When
		/// several rows match, only the first is returned.
		/// </summary>
		public CmsModel GetCms()
		{
			return GetRelated<CmsModel>(cms_file_cms_id)?.FirstOrDefault();
		}

		/// <summary>
		/// Same lookup rule as GetCms: null when there is no match, otherwise the first related
		/// user.
		/// </summary>
		public UserModel GetUser()
		{
			var users = GetRelated<UserModel>(cms_file_user_id);

			return users?.FirstOrDefault();
		}
	}
}

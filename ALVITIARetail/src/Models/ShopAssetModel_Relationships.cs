using System.Linq;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
	public partial class ShopAssetModel
	{
		/// <summary>
		/// Gets digital file
		/// </summary>
		public FileModel GetFile()
		{
			// A null from GetRelated and an empty result both end as null, so every getter here
			// can return null and callers must check. When several rows match, only the first is
			// returned.
			var related = GetRelated<FileModel>(file_id);
			return related?.FirstOrDefault();
		}

		/// <summary>
		/// Gets a related FmsSurveyAction corresponding to @fms_survey_action_id
		/// </summary>
		public FmsSurveyActionModel GetFmsSurveyAction()
		{
			// Same null rule as GetFile. Unlike file_id, the id used here carries Indexed.
			var related = GetRelated<FmsSurveyActionModel>(fms_survey_action_id);
			return related?.FirstOrDefault();
		}

		/// <summary>
		/// Gets a related Postool corresponding to @postool_id
		/// </summary>
		public PostoolModel GetPostool()
		{
			var related = GetRelated<PostoolModel>(postool_id);
			return related?.FirstOrDefault();
		}

		/// <summary>
		/// Gets a related Product corresponding to @product_id
		/// </summary>
		public ProductModel GetProduct()
		{
			var related = GetRelated<ProductModel>(product_id);
			return related?.FirstOrDefault();
		}

		/// <summary>
		/// Gets a related Shop corresponding to @shop_id
		/// </summary>
		public ShopModel GetShop()
		{
			var related = GetRelated<ShopModel>(shop_id);
			return related?.FirstOrDefault();
		}

		/// <summary>
		/// Gets a related User corresponding to @user_id
		/// </summary>
		public UserModel GetUser()
		{
			var related = GetRelated<UserModel>(user_id);
			return related?.FirstOrDefault();
		}

		/// <summary>
		/// Gets a related ShopDepartment corresponding to @shop_department_id
		/// </summary>
		public ShopDepartmentModel GetShopDepartment()
		{
			var related = GetRelated<ShopDepartmentModel>(shop_department_id);
			return related?.FirstOrDefault();
		}

		/// <summary>
		/// Gets a related ShopContact corresponding to @shop_contact_id
		/// </summary>
		public ShopContactModel GetShopContact()
		{
			var related = GetRelated<ShopContactModel>(shop_contact_id);
			return related?.FirstOrDefault();
		}
	}
}

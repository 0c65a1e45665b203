using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Xaml;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	/// <summary>
	/// The XAML step's part of CompetitorSisEditPage: the x:Name fields and the XAML constructor; the elements
	/// are built from CompetitorSisEditPage.xaml (ALVITIA.Xaml.XamlViewBuilder).
	/// </summary>
	public partial class CompetitorSisEditPage
	{
		private ScrollView scrollview;
		private ResponsiveTable gridtable;
		private CollapseGroup collapsegroup_competitor;
		private CollapseHeader headline_space;
		private ResponsiveHeaderCell header_competitor_sis_competitor_id;
		private SelectBox dropdown_competitor_sis_competitor_id;
		private ResponsiveHeaderCell header_competitor_sis_time_delivery;
		private DateControl date_competitor_sis_time_delivery;
		private ResponsiveHeaderCell header_competitor_sis_time_pickup;
		private DateControl date_competitor_sis_time_pickup;
		private ResponsiveHeaderCell header_competitor_sis_alarm;
		private SelectBoxWithOther dropdown_competitor_sis_alarm;
		private CollapseHeader headline_location;
		private ResponsiveHeaderCell header_competitor_sis_location_score;
		private SelectBox dropdown_competitor_sis_location_score;
		private ResponsiveHeaderCell header_competitor_sis_size_sqm;
		private TextEditControl entry_competitor_sis_size_sqm;
		private ResponsiveHeaderCell header_competitor_sis_distance_own_sis;
		private TextEditControl entry_competitor_sis_distance_own_sis;
		private ResponsiveHeaderCell header_competitor_sis_distance_entry;
		private TextEditControl entry_competitor_sis_distance_entry;
		private ResponsiveHeaderCell header_competitor_sis_location_from_entry;
		private SelectBoxWithOther dropdown_competitor_sis_location_from_entry;
		private ResponsiveHeaderCell header_competitor_sis_staff_presence;
		private CustomTextEditMultilineControl editor_competitor_sis_staff_presence;
		private CollapseHeader headline_effect;
		private ResponsiveHeaderCell header_competitor_sis_current_campaign;
		private SelectBoxWithOther dropdown_competitor_sis_current_campaign;
		private ResponsiveHeaderCell header_competitor_sis_customer_magnet;
		private SelectBox dropdown_competitor_sis_customer_magnet;
		private ResponsiveHeaderCell header_competitor_sis_customer_effect;
		private SelectBox dropdown_competitor_sis_customer_effect;
		private ResponsiveHeaderCell header_competitor_sis_visibility;
		private SelectBox dropdown_competitor_sis_visibility;
		private ResponsiveHeaderCell header_competitor_sis_innovation;
		private SelectBoxWithOther dropdown_competitor_sis_innovation;
		private ResponsiveHeaderCell header_competitor_sis_pros;
		private SelectBoxWithOther dropdown_competitor_sis_pros;
		private ResponsiveHeaderCell header_competitor_sis_cons;
		private SelectBoxWithOther dropdown_competitor_sis_cons;
		private ResponsiveHeaderCell header_competitor_sis_comment;
		private TextEditMultilineControl editor_competitor_sis_comment;
		private CollapseGroup collapsegroup_photos_edit;
		private CollapseHeader headline_photos_edit;
		private PhotoControl photo_control;
		private TextButton button_take_picture;
		private TextButton button_pick_picture;
		private ValidationSubmitTextButton button_save;
		private TextButton button_pickup;

		private CompetitorSisEditPage(XamlParamaters xaml_parameters, EditPageMode mode, string title)
			: base(xaml_parameters.GetWindowContext(), mode, title)
		{
			XamlViewBuilder.Build(this, xaml_parameters.GetWindowContext());
		}
	}
}

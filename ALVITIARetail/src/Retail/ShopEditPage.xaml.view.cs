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
	/// The XAML step's part of ShopEditPage: the x:Name fields and the XAML constructor; the elements
	/// are built from ShopEditPage.xaml (ALVITIA.Xaml.XamlViewBuilder).
	/// </summary>
	public partial class ShopEditPage
	{
		private ScrollView scrollview;
		private ResponsiveTable gridtable;
		private CollapseHeader headline_masterdata;
		private ResponsiveHeaderCell header_shop_name;
		private TextEditControl entry_shop_name;
		private ResponsiveHeaderCell header_shop_name_more;
		private TextEditControl entry_shop_name_more;
		private ResponsiveHeaderCell header_shop_ext_id1;
		private TextControl entry_shop_ext_id1;
		private ResponsiveHeaderCell header_shop_ext_id2;
		private TextEditControl entry_shop_ext_id2;
		private ResponsiveHeaderCell header_shop_ext_id3;
		private TextEditControl entry_shop_ext_id3;
		private ResponsiveHeaderCell header_shop_addr_street;
		private TextEditControl entry_shop_addr_street;
		private ResponsiveHeaderCell header_shop_addr_street2;
		private TextEditControl entry_shop_addr_street2;
		private ResponsiveHeaderCell header_shop_addr_zip;
		private TextEditControl entry_shop_addr_zip;
		private ResponsiveHeaderCell header_shop_addr_city;
		private TextEditControl entry_shop_addr_city;
		private ResponsiveHeaderCell header_shop_phone;
		private TextEditControl entry_shop_phone;
		private ResponsiveHeaderCell header_shop_fax;
		private TextEditControl entry_shop_fax;
		private ResponsiveHeaderCell header_shop_email;
		private TextEditControl entry_shop_email;
		private ResponsiveHeaderCell header_shop_status;
		private SelectBox dropdown_shop_status;
		private ResponsiveHeaderCell header_shop_shop_asset_is_prohibited;
		private SelectBox dropdown_shop_shop_asset_is_prohibited;
		private CustomTextEditMultilineControl editor_shop_openinghours_bitmask;
		private CommentControl editor_shop_comment;
		private CollapseHeader headline_channel;
		private ResponsiveHeaderCell header_account_channel;
		private SelectBox dropdown_account_channel;
		private ResponsiveHeaderCell header_account_detail_channel;
		private SelectBox dropdown_account_detail_channel;
		private ResponsiveHeaderCell header_account_name;
		private SelectBox dropdown_account_name;
		private ResponsiveHeaderCell header_account_cluster;
		private SelectBox dropdown_account_cluster;
		private CollapseHeader headline_mapping;
		private ResponsiveHeaderCell header_shop_mapping_citycluster;
		private SelectBox dropdown_shop_mapping_citycluster;
		private ResponsiveHeaderCell header_shop_mapping_location;
		private SelectBox dropdown_shop_mapping_location;
		private ResponsiveHeaderCell header_shop_mapping_shareofshelf;
		private SelectBox dropdown_shop_mapping_shareofshelf;
		private ResponsiveHeaderCell header_shop_mapping_shopsize;
		private SelectBox dropdown_shop_mapping_shopsize;
		private ResponsiveHeaderCell header_shop_mapping_inhouseshare;
		private SelectBox dropdown_shop_mapping_inhouseshare;
		private ResponsiveHeaderCell header_shop_dialogfeld_grade;
		private SelectBox dropdown_shop_dialogfeld_grade;
		private ResponsiveHeaderCell header_shop_mapping_comment;
		private TextEditMultilineControl editor_shop_mapping_comment;
		private CollapseHeader headline_sortiment;
		private CollapseBody body_sortiment;
		private CollapseHeader headline_shopsize;
		private ResponsiveHeaderCell header_shop_floor_level_min;
		private SelectBox dropdown_shop_floor_level_min;
		private ResponsiveHeaderCell header_shop_floor_level_max;
		private SelectBox dropdown_shop_floor_level_max;
		private ResponsiveHeaderCell header_shop_opening_year;
		private TextEditControl entry_shop_opening_year;
		private ResponsiveHeaderCell header_shop_employee;
		private TextEditControl entry_shop_employee;
		private ResponsiveHeaderCell header_shop_floorsalesmen_hhp;
		private TextEditControl entry_shop_floorsalesmen_hhp;
		private ResponsiveHeaderCell header_shop_size_total;
		private TextEditControl entry_shop_size_total;
		private ResponsiveHeaderCell header_shop_size_av;
		private TextEditControl entry_shop_size_av;
		private ResponsiveHeaderCell header_shop_size_hhp;
		private TextEditControl entry_shop_size_hhp;
		private TextEditControl entry_shop_wlan_ssid;
		private TextEditControl entry_shop_wlan_password;
		private ValidationSubmitTextButton button_save;
		private TextButton button_close_shop;

		private ShopEditPage(XamlParamaters xaml_parameters, EditPageMode mode, string title)
			: base(xaml_parameters.GetWindowContext(), mode, title)
		{
			XamlViewBuilder.Build(this, xaml_parameters.GetWindowContext());
		}
	}
}

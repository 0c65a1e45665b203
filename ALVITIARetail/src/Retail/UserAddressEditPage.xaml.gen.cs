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
	/// The XAML step's part of UserAddressEditPage: the x:Name fields and the XAML constructor; the elements
	/// are built from UserAddressEditPage.xaml (ALVITIA.Xaml.XamlViewBuilder).
	/// </summary>
	public partial class UserAddressEditPage
	{
		private ScrollView scrollview;
		private ResponsiveTable gridtable;
		private ResponsiveHeaderCell header_user_address_type;
		private SelectBox entry_user_address_type;
		private ResponsiveHeaderCell header_user_address_name;
		private TextEditControl entry_user_address_name;
		private ResponsiveHeaderCell header_user_address_name_more;
		private TextEditControl entry_user_address_name_more;
		private ResponsiveHeaderCell header_user_address_addr_street;
		private TextEditControl entry_user_address_addr_street;
		private ResponsiveHeaderCell header_user_address_addr_street2;
		private TextEditControl entry_user_address_addr_street2;
		private ResponsiveHeaderCell header_user_address_addr_zip;
		private TextEditControl entry_user_address_addr_zip;
		private ResponsiveHeaderCell header_user_address_addr_city;
		private TextEditControl entry_user_address_addr_city;
		private ResponsiveHeaderCell header_user_address_addr_country_id;
		private SelectBox entry_user_address_addr_country_id;
		private ResponsiveHeaderCell header_user_address_addr_country_state_id;
		private SelectBox entry_user_address_addr_country_state_id;
		private ResponsiveHeaderCell header_user_address_is_current;
		private LabeledCheckBoxControl checkbox_user_address_is_current;
		private ValidationSubmitTextButton button_save;
		private TextButton button_delete;

		private UserAddressEditPage(XamlParamaters xaml_parameters, EditPageMode mode, string title)
			: base(xaml_parameters.GetWindowContext(), mode, title)
		{
			XamlViewBuilder.Build(this, xaml_parameters.GetWindowContext());
		}
	}
}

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
	/// The XAML step's part of TicketImEditPage: the x:Name fields and the XAML constructor; the elements
	/// are built from TicketImEditPage.xaml (ALVITIA.Xaml.XamlViewBuilder).
	/// </summary>
	public partial class TicketImEditPage : ALVITIA.Framework.EditPage<TicketCeModel>
	{
		private ScrollView scrollview;
		private StackLayout stacklayout;
		private ALVITIA.Framework.ResponsiveTable gridtable_open;
		private ALVITIA.Forms.SelectBox dropdown_postool_id;
		private ALVITIA.Forms.TextControl text_postool_ixdetra_order_id;
		private ALVITIA.Forms.TextControl text_postool_time_delivery;
		private ALVITIA.Forms.TextControl text_postool_adaption;
		private ALVITIA.Forms.SelectBox dropdown_product_id;
		private ALVITIA.Forms.TextEditControl entry_ticket_ce_label;
		private ALVITIA.Forms.TextControl text_ticket_id;
		private ALVITIA.Forms.SelectBox dropdown_ticket_ce_category;
		private ALVITIA.Forms.SelectBox dropdown_ticket_ce_todo;
		private ALVITIA.Framework.ResponsiveHeaderCell header_ticket_ce_todo_description;
		private ALVITIA.Forms.SelectBoxWithOther dropdown_ticket_ce_todo_description;
		private ALVITIA.Framework.ResponsiveHeaderCell header_ticket_ce_todo_reason;
		private ALVITIA.Forms.TextEditMultilineControl editor_ticket_ce_todo_reason;
		private ALVITIA.Forms.SelectBox dropdown_ticket_ce_priority;
		private ALVITIA.Framework.ResponsiveHeaderCell header_ticket_ce_spare_parts;
		private ALVITIA.Forms.TextEditControl entry_ticket_ce_spare_parts;
		private ALVITIA.Framework.ResponsiveHeaderCell header_ticket_ce_assigned_to;
		private ALVITIA.Forms.SelectBox dropdown_ticket_ce_assigned_to;
		private ALVITIA.Framework.ResponsiveHeaderCell header_ticket_ce_technicians_planned;
		private ALVITIA.Forms.TextEditControl entry_ticket_ce_technicians_planned;
		private ALVITIA.Framework.ResponsiveHeaderCell header_ticket_ce_worktime_planned;
		private ALVITIA.Forms.TextEditControl entry_ticket_ce_worktime_planned;
		private ALVITIA.Framework.ResponsiveHeaderCell header_ticket_ce_time_created;
		private ALVITIA.Forms.TextControl text_ticket_ce_time_created;
		private ALVITIA.Framework.ResponsiveHeaderCell header_user_id;
		private ALVITIA.Forms.TextControl text_user_id;
		private ALVITIA.Forms.TextControl text_shop_info;
		private ALVITIA.Forms.SelectBox dropdown_shop_contact_id;
		private ALVITIA.Forms.SelectBox dropdown_ticket_ce_email_cc_user_id;
		private ALVITIA.Framework.ResponsiveHeaderCell header_ticket_ce_pickup_date_desired;
		private ALVITIA.Forms.TextEditMultilineControl entry_ticket_ce_pickup_date_desired;
		private ALVITIA.Forms.TextEditMultilineControl editor_ticket_ce_comment;
		private ALVITIA.Forms.TextControl entry_ticket_ce_status;
		private ALVITIA.Framework.PhotoControl photo_control;
		private ALVITIA.Forms.TextButton button_take_picture;
		private ALVITIA.Forms.TextButton button_pick_picture;
		private ALVITIA.Forms.ValidationSubmitTextButton button_save;
		private ALVITIA.Forms.TextButton button_request_cancel;
		private ALVITIA.Framework.ResponsiveTable gridtable_progress;
		private ALVITIA.Framework.ResponsiveFormHeadlineCell headline_progress;
		private ALVITIA.Forms.TextControl text_ticket_ce_comment2;
		private ALVITIA.Forms.TextControl text_ticket_ce_confirm_date;
		private ALVITIA.Forms.TextControl text_ticket_ce_comment4;
		private ALVITIA.Forms.TextEditMultilineControl editor_ticket_ce_comment6;
		private ALVITIA.Framework.PhotoControl photo_control_progress;
		private ALVITIA.Forms.TextButton button_take_picture_progress;
		private ALVITIA.Forms.TextButton button_pick_picture_progress;
		private ALVITIA.Framework.ResponsiveHeaderCell header_ticket_ce_time_technician_done;
		private ALVITIA.Forms.TextControl text_ticket_ce_time_technician_done;
		private ALVITIA.Framework.ResponsiveHeaderCell header_ticket_ce_user_company_technician;
		private ALVITIA.Forms.TextControl text_ticket_ce_user_company_technician;
		private ALVITIA.Forms.TextButton button_progress_done;
		private ALVITIA.Framework.ResponsiveTable gridtable_evidence;
		private ALVITIA.Framework.ResponsiveFormHeadlineCell headline_done;
		private ALVITIA.Framework.PhotoControl photo_control_evidence;
		private ALVITIA.Forms.TextButton button_take_picture_evidence;
		private ALVITIA.Forms.TextButton button_pick_picture_evidence;
		private ALVITIA.Forms.TextEditMultilineControl editor_ticket_ce_comment7;
		private ALVITIA.Forms.TextButton button_close_ticket;
		private ALVITIA.Forms.TextButton button_followup_ticket;
		// Groups: <c:Group Name="..."> and Group="..." in the .xaml.
		private ALVITIA.Forms.Group group_status_open;
		private ALVITIA.Forms.Group group_details_postool;
		private ALVITIA.Forms.Group group_if_pickup;
		private ALVITIA.Forms.Group group_status_progress;
		private ALVITIA.Forms.Group group_status_evidence;
		private ALVITIA.Forms.Group group_status_followup;

		private TicketImEditPage(XamlParamaters xaml_parameters, EditPageMode mode, string title)
			: base(xaml_parameters.GetWindowContext(), mode, title)
		{
			XamlViewBuilder.Build(this, xaml_parameters.GetWindowContext());
		}
	}
}

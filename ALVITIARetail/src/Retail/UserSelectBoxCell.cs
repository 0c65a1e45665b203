/*
 * Builds a responsive table header cell and a data cell holding a user select box with call and
 * email buttons. Both cells are tied to the select box through SetMaster. Each button resolves the
 * selected option to a user through ServerId and then to a standard user by guid. It then checks
 * the current visibility rules for that contact channel and either starts the call or email on the
 * main thread or shows a message. Source and OptionSelectedCommand pass straight through to the
 * select box, and RegisterAsParent registers both cells with the table.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.DeviceInformation;
using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using ALVITIA.Standard;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public sealed class UserSelectBoxCell : IResponsiveTableChild
    {
        private readonly IWindowContext _window_context;
        private readonly ResponsiveHeaderCell _header_cell;
        private readonly ResponsiveDataCell _data_cell;
        private readonly SelectBox _selectbox;
        private readonly IconButton _button_call;
        private readonly IconButton _button_email;

        /// <summary>
        /// While this is ServerIdentifier.NULL, both buttons return without doing anything.
        /// </summary>
        public ServerIdentifier ServerId { get; set; }

        /// <summary>
        /// Both properties cast the window context to IBaseWindowHandle, so a context of any other
        /// type throws InvalidCastException on first use.
        /// </summary>
        private Wrapper _wrapper
        {
            get { return ((IBaseWindowHandle)_window_context).Wrapper; }
        }
        private Wrapper Wrapper
        {
            get { return ((IBaseWindowHandle)_window_context).Wrapper; }
        }

        public UserSelectBoxCell(IWindowContext window_context)
        {
            _window_context = window_context;
            _header_cell = new ResponsiveHeaderCell(window_context) { S = 50 };
            _selectbox = new SelectBox(window_context);
            _button_call = new IconButton(window_context, true)
            {
                HorizontalOptions = LayoutOptions.End,
                SizeRequest = 28,
                FontIcon = AssetsSyvonex.FONT_ICON_PHONE_BLACK,
                Transparency = ControlTransparency.TransparentNormal,
                ClickedCommand = new Command(async () =>
                        await _handleButtonCallAsync()),
            };
            _button_email = new IconButton(window_context, true)
            {
                HorizontalOptions = LayoutOptions.End,
                SizeRequest = 28,
                FontIcon = AssetsSyvonex.FONT_ICON_EMAIL_BLACK,
                Transparency = ControlTransparency.TransparentNormal,
                ClickedCommand = new Command(async () =>
                        await _handleButtonEmailAsync()),
            };
            var stack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    _selectbox,
                    _button_call,
                    _button_email
                }
            };

            _data_cell = new ResponsiveDataCell(window_context) { S = 50, Content = stack };

            // Both cells get the select box as master with the same relationship type, so they
            // follow it alike.
            BindingProperties.SetMaster(_header_cell, _selectbox, MasterSlaveRelationshipType.VisibilityAndInvisibilityAndFixedFirstOrLastPosition);
            BindingProperties.SetMaster(_data_cell, _selectbox, MasterSlaveRelationshipType.VisibilityAndInvisibilityAndFixedFirstOrLastPosition);
        }
        private async Task _handleButtonCallAsync()
        {
            // The selected option's key is cast to a row id of the user table on ServerId.
            UserModel user = ServerId == ServerIdentifier.NULL ? null : Wrapper.Get<UserService>().GetById(ServerId, (RowIdentifier)_selectbox.SelectedOption.Key);

            if (user == null)
            {
                return;
            }
            User standard_user = _wrapper.Get<StandardUserService>().GetUserByGuid(user.guid);

            // Each contact channel gets its own rule query, checked against the standard user.
            bool canContactPhone = Wrapper.Get<UserVisibilityService>()
                                          .GetCurrentVisibilityRules()
                                          .MatchesTargetUser(standard_user, uv => uv.user_visibility_can_contact_phone == 1);

            bool canContactCellPhone = Wrapper.Get<UserVisibilityService>()
                                              .GetCurrentVisibilityRules()
                                              .MatchesTargetUser(standard_user, uv => uv.user_visibility_can_contact_cellphone == 1);

            // The office phone takes precedence: the cellphone is used only when the phone is not
            // permitted or is empty, e.g. phone permitted but empty and cellphone permitted gives
            // the cellphone number.
            string phone_number = string.Empty;
            if (string.IsNullOrEmpty(phone_number) & canContactPhone)
            {
                phone_number = standard_user.user_phone;
            }
            if (string.IsNullOrEmpty(phone_number) & canContactCellPhone)
            {
                phone_number = standard_user.user_cellphone;
            }
            // Null becomes empty, and dashes and slashes are removed, e.g. "030/123-45" becomes
            // "03012345"; spaces are kept.
            phone_number = (phone_number ?? string.Empty).Replace("-", "").Replace("/", "");


            if (!string.IsNullOrEmpty(phone_number))
            {
                // The call starts on the main thread; failures are logged and the user is asked to
                // try again later.
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        Wrapper.Get<IDeviceService>().PhoneCall(phone_number);
                    }
                    catch (Exception exp)
                    {
                        Log.Error(exp);
                        Dialogs.OpenMessageBox(_window_context, "#support", "#please try again later.".Translate());
                    }
                });
            }
            else
            {
                Dialogs.OpenMessageBox(_window_context, "#support", "#no phone number found");
            }
        }

        /// <summary>
        /// Follows the same path as the call button, with a single email permission and no fallback
        /// address.
        /// </summary>
        private async Task _handleButtonEmailAsync()
        {
            UserModel user = ServerId == ServerIdentifier.NULL ? null : Wrapper.Get<UserService>().GetById(ServerId, (RowIdentifier)_selectbox.SelectedOption.Key);

            if (user == null)
            {
                return;
            }
            User standard_user = _wrapper.Get<StandardUserService>().GetUserByGuid(user.guid);

            bool canContactEmail = _wrapper.Get<UserVisibilityService>()
                                          .GetCurrentVisibilityRules()
                                          .MatchesTargetUser(standard_user, uv => uv.user_visibility_can_contact_email == 1);

            string email_address = string.Empty;

            if (string.IsNullOrEmpty(email_address) & canContactEmail)
            {
                email_address = standard_user.user_email;
            }

            if (!string.IsNullOrEmpty(email_address))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        Wrapper.Get<IDeviceService>().OpenEmail(email_address);
                    }
                    catch (Exception exp)
                    {
                        Log.Error(exp);
                        Dialogs.OpenMessageBox(_window_context, "#support", "#please try again later.".Translate());
                    }
                });
            }
            else
            {
                Dialogs.OpenMessageBox(_window_context, "#support", "#no email address found");
            }
        }

		public void RegisterAsParent(ResponsiveTable parent)
        {
            _header_cell.RegisterAsParent(parent);
            _data_cell.RegisterAsParent(parent);
        }
        /// <summary>
        /// Sets only the header cell's text; the data cell is unaffected.
        /// </summary>
        public void SetTextFromXaml(string value)
        {
            _header_cell.SetTextFromXaml(value);
        }
        /// <summary>
        /// Both members are write-only and forward the value to the select box.
        /// </summary>
        public OptionSource Source
        {
            set { _selectbox.Source = value; }
        }
        public Command<OptionSelectedEventArgs> OptionSelectedCommand
        {
            set { _selectbox.OptionSelectedCommand = value; }
        }
    }
}

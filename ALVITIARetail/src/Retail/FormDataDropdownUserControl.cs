/*
 * A select box for a field that holds a user id. The constructor shows the user currently stored
 * in the row as the selected option. Its custom command opens a user selection page. Picking a
 * user closes that page, shows the user as the selected option, writes the user's id into the row
 * and reruns the form rules through the view collection.
 */
using System;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Framework;
using System.Collections.Generic;
using ALVITIA.Expressions;
using DeviceInformation;
using ALVITIA.DeviceInformation;
using ALVITIA.Standard;

namespace ALVITIA.Retail {
    public class FormDataDropdownUserControl : SelectBox, IPermissionsDisable {

        private static readonly Dictionary<string, LazyCommonList> _lists = new Dictionary<string, LazyCommonList>();
        private readonly IFormEntity _row;
        private readonly IFormData _form_data;
        private readonly IField _field;

        public FormDataDropdownUserControl(IWindowContext window_context, IFormEntity row, IFormData form_data, IField field, IFormRuleViewCollection view_collection) : base(window_context) {

            _row = row;
            _form_data = form_data;
            _field = field;

            StyleId = field.field_name;

            var original_value = row.GetString(field);
            // Only a non-empty value that NullIfZero does not turn into null or empty is looked up
            // as a user id; anything else shows the empty option.
            if(!string.IsNullOrEmpty(NumericExtensions.NullIfZero(original_value))) {
                // The user is looked up on the row's server by the stored value parsed as a long
                // id.
                SelectedOption = Wrapper.Get<UserService>().GetById(row.server_id, (RowIdentifier)original_value.ToLong()).ToOptionLong();
            } else {
                SelectedOption = Option.EmptyOption;
            }

            CustomCommand = new AsyncCommand(async () => {

                var selected_page = new UserSelectPage(_window_context) {
                    UserSelectedCommand = new AsyncCommand<UserSelectedEventArgs>(async e => {
                        var selected_user = e.NewUser;
                        Log.Debug($"selected_user: {selected_user}");

                        // A null selection does nothing: the page stays open and the row keeps its
                        // value.
                        if(selected_user != null) {
                            // The selection page is closed first, so the option, the row value and
                            // the rules change only after navigation returns to the form.
                            await _window_context.GetNavigation().NavigateBackAsync();
                            SelectedOption = selected_user.ToOptionLong();
                            // The id is written as a string, the same form that the constructor
                            // reads back and parses.
                            _row.SetString(field, selected_user.id.ToString());
                            // Rules run after the row is updated, so they see the new user id.
                            await view_collection.TriggerApplyRulesAsync();
                        }
                    }),
                };

                await _window_context.GetNavigation().NavigateToAsync(selected_page);
            });
        }
    }
}

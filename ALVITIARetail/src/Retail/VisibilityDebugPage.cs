/*
 * A debug page for checking visibility rules: the tester narrows users by company and role, picks
 * one user as the viewer, chooses a visibility kind with one of four buttons, enters a row ID and
 * runs a test that prints how the rules judge that target. Company and role choices feed
 * _updateUsers, which rebuilds the user select box and attaches each option's User object. The
 * mode buttons go through _switchVisibility, which stores the kind in _type_of_visibility and
 * marks the active button. Test runs _evaluateAsync off the UI thread; it collects lines through
 * _evaluateInternalAsync and posts the joined text to _output on the main thread. The Matrix
 * button opens a matrix page for the current kind.
 */
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Globalization;
using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.Standard;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public sealed class VisibilityDebugPage : PageControl, IPermissionsDisable
    {
        readonly StackLayout _layout;
        readonly SelectBox _selectbox_company;
        readonly SelectBox _selectbox_role;
        readonly SelectBox _selectbox_user;
        readonly TextButton _button_user;
        readonly TextButton _button_shop;
        readonly TextButton _button_operation_group;
        readonly TextButton _button_fms_survey_user;
        readonly TextEditControl _input;
        readonly TextControl _output;
        /// <summary>
        /// Current visibility kind, written only by _switchVisibility and read when Test and Matrix
        /// are clicked. Until the Appeared handler first runs it holds the enum's default value.
        /// </summary>
        VisibilityDebugType _type_of_visibility;

        public VisibilityDebugPage(IWindowContext window_context) : base(window_context, "Visibility Debug")
        {
            _layout = new StackLayout()
            {
                Margin = 10,
                Orientation = StackOrientation.Vertical,
                Spacing = 10
            };

            Content = new ScrollView
            {
                Content = _layout
            };

            // Captured by both local option builders and used for the company box's initial
            // selection, so the list ordering and the preselected value follow the signed-in user.
            var current_user = _wrapper.AuthenticationDetails.CurrentUser;

            // Selectors

            IEnumerable<Option> _get_visibilities_for_company()
            {
                // Groups cached users by company, puts the current user's default company first
                // (sort key 1 against 2), then the rest by descending user count; e.g. A with 5
                // users, B with 3, C with 8 and default B gives B, C, A.
                var options_db = _wrapper.Get<UserService>().CachedData.GetAll()
                    .Select(u => u.user_company)
                    .GroupBy(c => c).OrderBy(s => ((current_user.user_company_default == s.Key) ? 1 : 2)).ThenByDescending(s => s.Count())
                    .Select(s => s.Key).Select(c => Option.From(c, c));

                // "ALL" is appended after the data-derived options and reaches _updateUsers
                // unchanged as the company key.
                return options_db.Concat(new[] { Option.From("ALL", "All Companies") });
            }

            IEnumerable<Option> _get_visibilities_for_roles()
            {
                // Same ordering as the company list, keyed on user_role and the current user's
                // default role.
                var options_db = _wrapper.Get<UserService>().CachedData.GetAll()
                    .Select(u => u.user_role)
                    .GroupBy(c => c).OrderBy(s => ((current_user.user_role_default == s.Key) ? 1 : 2)).ThenByDescending(s => s.Count())
                    .Select(s => s.Key).Select(c => Option.From(c, c));

                return options_db.Concat(new[] { Option.From("ALL", "All Roles") });
            }

            // The lambda reads _selectbox_role only when it runs, by which point the constructor
            // has assigned it. Each selection passes the new key together with the other box's
            // current key.
            _selectbox_company = new SelectBox(window_context)
            {
                HeightRequest = AppStyleBase.BaseElementHeight,
                Source = OptionSource.Create(_get_visibilities_for_company),
                SelectedOption = Option.From(current_user.user_company_default, current_user.user_company_default),
                OptionSelectedCommand = new Command<OptionSelectedEventArgs>(e => _updateUsers(e.NewOptionKey, _selectbox_role.SelectedOptionKey))
            };

            _selectbox_role = new SelectBox(window_context)
            {
                HeightRequest = AppStyleBase.BaseElementHeight,
                Source = OptionSource.Create(_get_visibilities_for_roles),
                SelectedOption = Option.EmptyOption,
                OptionSelectedCommand = new Command<OptionSelectedEventArgs>(e => _updateUsers(_selectbox_company.SelectedOptionKey, e.NewOptionKey))
            };

            // Has no Source until _updateUsers runs, and the constructor never calls it, so no
            // users can be picked until a company or role is chosen.
            _selectbox_user = new SelectBox(window_context)
            {
                HeightRequest = AppStyleBase.BaseElementHeight,
                SelectedOption = Option.EmptyOption
            };

            _layout.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                Children =
                {
                    _selectbox_company,
                    _selectbox_role,
                    _selectbox_user
                }
            });

            // Buttons

            _button_user = new TextButton(window_context)
            {
                Text = "User",
                ClickedCommand = new Command(() => _switchVisibility(VisibilityDebugType.User)),
                HeightRequest = AppStyleBase.BaseElementHeight,
            };

            _button_shop = new TextButton(window_context)
            {
                Text = "Shop",
                ClickedCommand = new Command(() => _switchVisibility(VisibilityDebugType.Shop)),
                HeightRequest = AppStyleBase.BaseElementHeight,
            };

            _button_operation_group = new TextButton(window_context)
            {
                Text = "Operation Group",
                ClickedCommand = new Command(() => _switchVisibility(VisibilityDebugType.OperationGroup)),
                HeightRequest = AppStyleBase.BaseElementHeight,
            };

            _button_fms_survey_user = new TextButton(window_context)
            {
                Text = "FMS Survey (User)",
                ClickedCommand = new Command(() => _switchVisibility(VisibilityDebugType.FmsSurvey)),
                HeightRequest = AppStyleBase.BaseElementHeight,
            };

            _layout.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                Children =
                {
                    _button_user,
                    _button_shop,
                    _button_operation_group,
                    _button_fms_survey_user
                }
            });

            // Input-Container

            _input = new TextEditControl(window_context)
            {
                Placeholder = "ID:",
                HeightRequest = AppStyleBase.BaseElementHeight
            };
            _layout.Children.Add(_input);

            // Button for starting the tests

            var button_start = new TextButton(window_context)
            {
                Text = "Test",
                HeightRequest = AppStyleBase.BaseElementHeight
            };
            // Disables the Test button, runs the evaluation on a thread-pool task and re-enables
            // the button on the main thread once it finishes, so a second test cannot start while
            // one is running.
            button_start.ClickedCommand = new Command(() =>
            {
                Forms.Properties.DeclarationScope.IsEnabled[button_start] = false;

                async Task _taskForSpinnerAsync()
                {
                    await _evaluateAsync();

                    Device.BeginInvokeOnMainThread(() => Forms.Properties.DeclarationScope.IsEnabled[button_start] = true);
                }

                Task.Run(() => _taskForSpinnerAsync()).Forget();
            });
            _layout.Children.Add(button_start);

            // Result

            _output = new TextControl(window_context)
            {
                Text = "",
                LineBreakMode = LineBreakMode.WordWrap
            };
            _layout.Children.Add(_output);

            // Button for visualizing the matrix view

            var button_matrix = new TextButton(window_context)
            {
                Text = "Matrix",
                HeightRequest = AppStyleBase.BaseElementHeight,
                ClickedCommand = new Command(() => _window_context.GetNavigation().NavigateTo(new VisibilityDebugMatrixPage(window_context, _type_of_visibility)))
            };
            _layout.Children.Add(button_matrix);

            // Make sure that the User-Visibility (default) is activated on appearance.

            Appeared.Add(999, () =>
            {
                // Runs on every appearance, so returning to this page, for example from the matrix
                // page, switches the mode back to User.
                _switchVisibility(VisibilityDebugType.User);
            });
        }

        /// <summary>
        /// Option keys are the first user's guid in each group. The label shows the group's users
        /// value and that user's name, and the User object is attached as the "user" parameter that
        /// _evaluateInternalAsync reads back.
        /// </summary>
        void _updateUsers(string user_company, string user_role)
        {
            var grouped_users = VisibilityDebugExtensions.GroupUsers(_wrapper, user_company, user_role);

            _selectbox_user.Source = OptionSource.Create(() => grouped_users
                .Select(t => Option.From(t.first_user.user_guid, $"Division: {t.users}, z.B. {t.first_user.user_name_default}")
                    .WithParam("user", t.first_user)));

            // Clears the selection so a user from the previous company or role filter is not kept
            // after the list changes.
            _selectbox_user.SelectedOption = Option.EmptyOption;
        }

        async Task _evaluateAsync()
        {
            var output_lines = new List<string>();

            await _evaluateInternalAsync(output_lines);

            // Entries are separated by a blank line. With the two empty entries added before the
            // JSON, the list "trace", "", "", "json" yields three "\n\n" separators, six newlines
            // in all between the trace and the JSON.
            var output_text = output_lines.Join("\n\n");

            // It can happen that the async tasks run diretly on the UI-thread, depending on the internals
            // of the visibility rules. In such a case, this BeginInvoke avoids a deadlock situation.

            Device.BeginInvokeOnMainThread(() => _output.Text = output_text);
        }

        async Task _evaluateInternalAsync(List<string> output_lines)
        {
            // Null when no option is selected or the option carries no "user" parameter; then the
            // only output is "No user selected.".
            var user = _selectbox_user.SelectedOption?.GetParam<User>("user");

            if (user != null)
            {
                var input = _input.Text;

                switch (_type_of_visibility)
                {
                    case VisibilityDebugType.User:
                        {
                            var visibility_rules = new UserVisibilityRules(_wrapper, user);
                            // The ID text goes through ToLong(0) and is cast to RowIdentifier
                            // before being matched against the id column.
                            var input_id = (RowIdentifier)input.ToLong(0);
                            // The row is found in UserService, then re-fetched by guid from
                            // StandardUserService, which supplies the object that
                            // MatchesTargetUser receives and that is dumped as JSON.
                            var resolve_user = _wrapper.Get<UserService>().GetRow(o => o.id == input_id);

                            if (resolve_user != null)
                            {
                                var target_user = _wrapper.Get<StandardUserService>().GetUserByGuid(resolve_user.guid);

                                // output_lines is handed to the check, so anything it appends
                                // comes before the two empty entries and the JSON dump. The v =>
                                // true argument is passed to the check as is.
                                visibility_rules.MatchesTargetUser(target_user, v => true, output_lines);
                                output_lines.Add("");
                                output_lines.Add("");
                                output_lines.Add(target_user.ToJson());
                            }
                            else
                            {
                                output_lines.Add($"User with ID {input_id} not found.");
                            }
                            break;
                        }
                    case VisibilityDebugType.Shop:
                        {
                            var visibility_rules = new ShopVisibilityRules(_wrapper, user);
                            var input_id = (RowIdentifier)input.ToLong(0);
                            // Same pattern as the user case, but the shop row is passed straight
                            // to the rule check and the check is awaited.
                            var target_shop = _wrapper.Get<ShopService>().GetRow(o => o.id == input_id);

                            if (target_shop != null)
                            {
                                await visibility_rules.MatchesTargetShopAsync(target_shop, v => true, output_lines);
                                output_lines.Add("");
                                output_lines.Add("");
                                output_lines.Add(target_shop.ToJson());
                            }
                            else
                            {
                                output_lines.Add($"Shop with ID {input_id} not found.");
                            }
                            break;
                        }
                    case VisibilityDebugType.OperationGroup:
                        {
                            var visibility_rules = new OperationGroupVisibilityRules(_wrapper, user);
                            var input_id = (RowIdentifier)input.ToLong(0);
                            // Operation groups are looked up by id in OperationGroupService and
                            // checked asynchronously, like shops.
                            var target_operationgroup = _wrapper.Get<OperationGroupService>().GetRow(o => o.id == input_id);

                            if (target_operationgroup != null)
                            {
                                await visibility_rules.MatchesTargetOperationGroupAsync(target_operationgroup, v => true, output_lines);
                                output_lines.Add("");
                                output_lines.Add("");
                                output_lines.Add(target_operationgroup.ToJson());
                            }
                            else
                            {
                                output_lines.Add($"OperationGroup with ID {input_id} not found.");
                            }
                            break;
                        }
                    // This mode appends nothing to output_lines.
                    case VisibilityDebugType.FmsSurvey:
                        {
                            break;
                        }
                }
            }
            else
            {
                output_lines.Add("No user selected.");
            }
        }

        /// <summary>
        /// Every mode button is enabled first, then only the active mode's button is disabled.
        /// Without the first step, the previous mode's button would stay disabled after a switch.
        /// </summary>
        void _switchVisibility(VisibilityDebugType type_of_visibility)
        {
            _type_of_visibility = type_of_visibility;

            Forms.Properties.InteractionScope.IsEnabled[_button_user] = true;
            Forms.Properties.InteractionScope.IsEnabled[_button_shop] = true;
            Forms.Properties.InteractionScope.IsEnabled[_button_operation_group] = true;
            Forms.Properties.InteractionScope.IsEnabled[_button_fms_survey_user] = true;

            switch (type_of_visibility)
            {
                case VisibilityDebugType.User:
                    {
                        Forms.Properties.InteractionScope.IsEnabled[_button_user] = false;
                        break;
                    }
                case VisibilityDebugType.Shop:
                    {
                        Forms.Properties.InteractionScope.IsEnabled[_button_shop] = false;
                        break;
                    }
                case VisibilityDebugType.OperationGroup:
                    {
                        Forms.Properties.InteractionScope.IsEnabled[_button_operation_group] = false;
                        break;
                    }
                case VisibilityDebugType.FmsSurvey:
                    {
                        Forms.Properties.InteractionScope.IsEnabled[_button_fms_survey_user] = false;
                        break;
                    }
            }
        }
    }
}

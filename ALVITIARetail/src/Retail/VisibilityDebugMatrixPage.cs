/*
 * Builds a matrix page that shows, for each group of users by company, role and division default,
 * how many users, shops or operation groups the visibility rules let that group see under each
 * permission column of the chosen visibility table. Two select boxes filter by company and role.
 * Each selection or page appearance raises a generation counter and calls _startMatrixAsync, which
 * lets only one build run at a time by means of a flag guarded by a lock. _buildMatrixAsync
 * redraws the header, then on a background task adds one row per group on the main thread and
 * fills each cell with live counts. A build abandons its work once it sees a newer generation.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    public sealed class VisibilityDebugMatrixPage : PageControl, IPermissionsDisable
    {
        /// <summary>
        /// Chosen at construction and never changed; it picks both the schema table whose
        /// permission columns become matrix columns and the entity list that is counted.
        /// </summary>
        private readonly VisibilityDebugType _type_of_visibility;
        /// <summary>
        /// Guards only the _is_building_matrix flag and is held just for a check or a set, never
        /// across an await.
        /// </summary>
        private readonly object _is_building_matrix_lock = new object();
        private readonly Grid _layout;
        private readonly SelectBox _selectbox_company;
        private readonly SelectBox _selectbox_role;

        /// <summary>
        /// True while a build started by _startMatrixAsync runs, so no two builds touch the grid at
        /// once.
        /// </summary>
        private bool _is_building_matrix;
        /// <summary>
        /// Each trigger increments this counter and hands the new value to its build, which keeps
        /// comparing against it. For example, picking a company starts build 3 and then picking a
        /// role starts build 4: build 3 returns at its next check, and build 4 waits in the polling
        /// loop until build 3 clears the flag.
        /// </summary>
        private long _max_generation;

        public VisibilityDebugMatrixPage(IWindowContext window_context, VisibilityDebugType type_of_visibility) : base(window_context, "Visibility Debug")
        {
            this._type_of_visibility = type_of_visibility;

            this._layout = new Grid()
            {
                Margin = 10,
                ColumnSpacing = 10,
                RowSpacing = 10,

            };

            // The grid scrolls both ways on Android and only vertically elsewhere, so wide
            // permission rows can be panned there.
            this.Content = new ScrollView()
            {
                Content = this._layout,
                Orientation = global::Platform.Is(OperatingSystem.Android) ? ScrollOrientation.Both : ScrollOrientation.Vertical,
            };

            // The current user's default company and role preselect both boxes and sort first
            // among the options.
            var current_user = this._wrapper.AuthenticationDetails.CurrentUser;

            // The options are the distinct companies of all cached users, with the user's default
            // first, then ordered by descending user count, with the "ALL" key appended last. For
            // example, with companies A (5 users), B (2) and C (9) and default B, the order is B,
            // C, A, All Companies.
            this._selectbox_company = new SelectBox(window_context)
            {
                HeightRequest = AppStyleBase.BaseElementHeight,
                Source = OptionSource.Create(() => this._wrapper.Get<UserService>().CachedData.GetAll().Select((u) => u.user_company).GroupBy((c) => c).OrderBy((s) => current_user.user_company_default == s.Key ? 1 : 2).ThenByDescending((s) => s.Count()).Select((s) => s.Key).Select((c) => Option.From(c, c)).Concat(new Option[] { Option.From("ALL", "All Companies") })),
                SelectedOption = Option.From(current_user.user_company_default, current_user.user_company_default),
                OptionSelectedCommand = new Command<OptionSelectedEventArgs>(async (e) =>
                {
                    // Incrementing before starting makes any build still running see a mismatch
                    // and stop.
                    this._max_generation = this._max_generation + 1;
                    // The company comes from the event's new key; the role is read from the other
                    // box's current selection.
                    await this._startMatrixAsync(this._max_generation, (string)e.NewOptionKey, (string)this._selectbox_role.SelectedOptionKey);
                }),
            };

            this._selectbox_role = new SelectBox(window_context)
            {
                HeightRequest = AppStyleBase.BaseElementHeight,
                Source = OptionSource.Create(() => this._wrapper.Get<UserService>().CachedData.GetAll().Select((u) => u.user_role).GroupBy((c) => c).OrderBy((s) => current_user.user_role_default == s.Key ? 1 : 2).ThenByDescending((s) => s.Count()).Select((s) => s.Key).Select((c) => Option.From(c, c)).Concat(new Option[] { Option.From("ALL", "All Roles") })),
                SelectedOption = Option.From(current_user.user_role_default, current_user.user_role_default),
                OptionSelectedCommand = new Command<OptionSelectedEventArgs>(async (e) =>
                {
                    // The same scheme as the company box, with the role taken from the event and
                    // the company read from its box.
                    this._max_generation = this._max_generation + 1;
                    await this._startMatrixAsync(this._max_generation, (string)this._selectbox_company.SelectedOptionKey, (string)e.NewOptionKey);
                }),
            };

            // Added without a row or column, this stack lands in cell (0,0). The header therefore
            // starts at row 1, and the rebuild keeps this stack because it is the company box's
            // parent.
            this._layout.Children.Add(new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 10,
                Children =
                {
                    this._selectbox_company,
                    this._selectbox_role,
                },
            });

            // Every appearance of the page starts a fresh build with the current selections under
            // a new generation.
            this.Appeared.Add(999, async () =>
            {
                this._max_generation = this._max_generation + 1;
                await this._startMatrixAsync(this._max_generation, (string)this._selectbox_company.SelectedOptionKey, (string)this._selectbox_role.SelectedOptionKey);
            });
        }

        /// <summary>
        /// Waits until no build is running, claims the flag, runs the build, then clears the flag
        /// so the next waiter can go.
        /// </summary>
        private async Task _startMatrixAsync(long generation, string user_company, string user_role)
        {
            // Monitor.Enter with a lockTaken flag behaves like a lock statement. The lock covers
            // only the check-and-set, because an await may not happen while a Monitor is held, so
            // the wait happens outside it.
            while (true)
            {
                var lock_is_building_matrix = this._is_building_matrix_lock;
                var lockTaken_is_building_matrix = false;
                try
                {
                    Monitor.Enter(lock_is_building_matrix, ref lockTaken_is_building_matrix);
                    if (this._is_building_matrix == false)
                    {
                        this._is_building_matrix = true;
                        break;
                    }
                }
                finally
                {
                    if (lockTaken_is_building_matrix) Monitor.Exit(lock_is_building_matrix);
                }

                // Waiters poll every 500 ms in no set order. An older waiter that wins still drops
                // out at the generation check before it changes the layout.
                await Task.Delay(500);
            }

            await this._buildMatrixAsync(generation, user_company, user_role);

            {
                var lock_is_building_matrix = this._is_building_matrix_lock;
                var lockTaken_is_building_matrix = false;
                try
                {
                    Monitor.Enter(lock_is_building_matrix, ref lockTaken_is_building_matrix);
                    // Clearing under the same lock lets a polling waiter claim the flag on its
                    // next check.
                    this._is_building_matrix = false;
                }
                finally
                {
                    if (lockTaken_is_building_matrix) Monitor.Exit(lock_is_building_matrix);
                }
            }
        }

        /// <summary>
        /// Draws the header and group rows, then computes each cell as the number of matching
        /// entities over the total number of entities.
        /// </summary>
        private async Task _buildMatrixAsync(long generation, string user_company, string user_role)
        {
            // The "ALL" option key from either box is turned into an empty string before it
            // reaches GroupUsers.
            if (user_company == "ALL")
                user_company = string.Empty;

            if(user_role == "ALL")
                user_role = string.Empty;

            Table table = default;

            // The table of the model that matches the visibility type supplies the permission
            // columns below.
            switch (this._type_of_visibility)
            {
                case VisibilityDebugType.User:
                    table = Tables.GetTable(typeof(UserVisibilityModel));
                    break;
                case VisibilityDebugType.Shop:
                    table = Tables.GetTable(typeof(ShopVisibilityModel));
                    break;
                case VisibilityDebugType.OperationGroup:
                    table = Tables.GetTable(typeof(OperationGroupVisibilityModel));
                    break;
                case VisibilityDebugType.FmsSurvey:
                    table = Tables.GetTable(typeof(FmsSurveyUserModel));
                    break;
            }

            // The first entry has an empty column name and adds a column with no specific
            // permission. Every other column counts only with the rules that grant its permission.
            var permissions = new List<(string, string)>()
            {
                ("", "Keine spezifischen Rechte"),
            };

            // Every column whose property name contains "_can_" becomes one matrix column. Its
            // title is the property name after ReplaceStart with the table-name prefix and an
            // empty replacement.
            foreach (var column in table.Columns.Values.Where((c) => c.PropertyName.Contains("_can_")))
            {
                var name = column.PropertyName.ReplaceStart($"{table.TableName}_", "");

                permissions.Add((column.PropertyName, name));
            }

            // Checked after the permission list is built and before any layout change, so a
            // superseded build leaves the grid as it was.
            if (generation != this._max_generation)
                return;

            {
                // The children are copied into a snapshot first, because removing from the live
                // collection while enumerating it would break the loop. Only the stack holding the
                // select boxes survives.
                foreach(var child in this._layout.Children.ToImmutableArray())
                {
                    if (child != this._selectbox_company.Parent)
                        this._layout.Children.Remove(child);
                }
            }

            // Row 0 holds the filters. The header fills columns 0 to 2 with company, role and
            // division, and then one column per permission from x = 3. With two "_can_" columns,
            // the permission headers sit at columns 3, 4 and 5.
            var y = 1;
            var x = 0;
            {
                this._layout.Children.Add(new TextControl(this._window_context)
                {
                    Text = "Company",
                    FontSize = 8,
                }, x, y);
                x++;

                this._layout.Children.Add(new TextControl(this._window_context)
                {
                    Text = "Role",
                    FontSize = 8,
                }, x, y);
                x++;

                this._layout.Children.Add(new TextControl(this._window_context)
                {
                    Text = "Division",
                    FontSize = 8,
                }, x, y);
                x++;

                foreach (var (_, title) in permissions)
                {
                    this._layout.Children.Add(new TextControl(this._window_context)
                    {
                        Text = title,
                        LineBreakMode = LineBreakMode.WordWrap,
                        FontSize = 8,
                    }, x, y);
                    x++;
                }
                y++;
            }

            // Maps each permission and user group to the group's example user and its result cell,
            // so the counting pass can find the cell it must fill. Repeated keys overwrite the
            // earlier entry.
            var result_controls = new Dictionary<(string permission_name, string company, string role, string division_default), (User user, TextControl text_result)>();

            // Grouping and counting run off the UI thread; every change to the layout is sent back
            // to the main thread.
            await Task.Run(async () =>
            {
                // Yields tuples of company, role, division default and an example user. The
                // sequence is enumerated twice, once for rows and once for counts.
                var user_divisions_default = VisibilityDebugExtensions.GroupUsers(this._wrapper, user_company, user_role);

                foreach (var (user_company, user_role, user_devision_default, user_example) in user_divisions_default)
                {
                    // Awaiting each row keeps rows in enumeration order. x and y are the same
                    // captured variables the header used, so rows continue below it.
                    await MainThread.Of(this._wrapper).InvokeOnMainThreadAsync(() =>
                    {
                        // Returning here only skips this row; the check after the await ends the
                        // whole task.
                        if (generation != this._max_generation)
                            return;

                        x = 0;
                        this._layout.Children.Add(new TextControl(this._window_context)
                        {
                            Text = user_company,
                            LineBreakMode = LineBreakMode.WordWrap,
                            FontSize = 8,
                        }, x, y);
                        x++;
                        this._layout.Children.Add(new TextControl(this._window_context)
                        {
                            Text = user_role,
                            LineBreakMode = LineBreakMode.WordWrap,
                            FontSize = 8,
                        }, x, y);
                        x++;
                        this._layout.Children.Add(new TextControl(this._window_context)
                        {
                            Text = user_devision_default,
                            LineBreakMode = LineBreakMode.WordWrap,
                            FontSize = 8,
                        }, x, y);
                        x++;
                        foreach(var (permission_name, _) in permissions)
                        {
                            var text_result = new TextControl(this._window_context)
                            {
                                Text = "",
                                FontSize = 8,
                            };

                            this._layout.Children.Add(text_result, x, y);
                            x++;

                            // A cell starts empty and is filled by the counting pass below.
                            result_controls[(permission_name, user_company, user_role, user_devision_default)] = (user_example, text_result);
                        }
                        y++;
                    });

                    if (generation != this._max_generation)
                        return;
                }

                // Only the list for the current visibility type is loaded; the others stay empty.
                IReadOnlyList<UserModel> all_users = ImmutableArray<UserModel>.Empty;
                IReadOnlyList<ShopModel> all_shops = ImmutableArray<ShopModel>.Empty;
                IReadOnlyList<OperationGroupModel> all_operation_groups = ImmutableArray<OperationGroupModel>.Empty;

                switch(this._type_of_visibility)
                {
                    case VisibilityDebugType.User:
                        all_users = this._wrapper.Get<UserService>().CachedData.GetAll();
                        break;
                    case VisibilityDebugType.Shop:
                        all_shops = this._wrapper.Get<ShopService>().CachedData.GetAll();
                        break;
                    case VisibilityDebugType.OperationGroup:
                        all_operation_groups = this._wrapper.Get<OperationGroupService>().CachedData.GetAll();
                        break;
                    case VisibilityDebugType.FmsSurvey:
                        break;
                }

                // The second pass takes each group's example user and counts, per permission, how
                // many entities its rules let that user see.
                foreach (var (user_company, user_role, user_division_default, user_example) in user_divisions_default)
                {
                    foreach (var (permission_name, _) in permissions)
                    {
                        // Checked once per cell, so a superseded build stops between cells, while
                        // a cell already being counted runs its loop to the end.
                        if (generation != this._max_generation)
                            return;

                        var text_result = result_controls[(permission_name, user_company, user_role, user_division_default)].text_result;

                        // Both counters are captured by show_result and appear as "filtered /
                        // total", for example "37 / 120".
                        var count_filtered = 0;
                        var count_all = 1;

                        // Posts the text update to the main thread. The closure reads the counters
                        // when it runs, so a posted update may show a later count, and the update
                        // is dropped if the generation is stale.
                        void show_result()
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (generation != this._max_generation)
                                    return;

                                text_result.Text = $"{count_filtered} / {count_all}";
                            });
                        }

                        switch (this._type_of_visibility)
                        {
                            case VisibilityDebugType.User:
                            {
                                var rules = new UserVisibilityRules(this._wrapper, user_example);
                                // The empty permission name of the first column uses a predicate
                                // that accepts every rule; other columns get a predicate from the
                                // rules for that column's property name.
                                var permission = permission_name == "" ? (v => true) : rules.CreatePredicateFromSelector(permission_name);
                                count_all = all_users.Count;

                                foreach (var u in all_users)
                                {
                                    // Each cached user is looked up by guid in
                                    // StandardUserService, and the rules are matched against that
                                    // record.
                                    var standard_user = this._wrapper.Get<StandardUserService>().GetUserByGuid(u.guid);

                                    // Only the rules granting the column's permission take part;
                                    // the column with no specific permission takes every rule.
                                    if(rules.MatchesTargetUser(standard_user, permission))
                                    {
                                        count_filtered = count_filtered + 1;
                                        // Intermediate updates come every 400 matches here, every
                                        // 200 for shops and every 10 for operation groups. The
                                        // final show_result after the loop always shows the exact
                                        // count; 950 matches shows 400, 800 and then 950.
                                        if (count_filtered % 400 == 0)
                                            show_result();
                                    }
                                }
                                show_result();
                            }
                            break;
                            case VisibilityDebugType.Shop:
                            {
                                var rules = new ShopVisibilityRules(this._wrapper, user_example);
                                var permission = permission_name == "" ? (v => true) : rules.CreatePredicateFromSelector(permission_name);
                                count_all = all_shops.Count;
                                foreach(var s in all_shops)
                                {
                                    // Shop and operation group matching is awaited one entity at a
                                    // time, so counting stays sequential within a cell.
                                    if(await rules.MatchesTargetShopAsync(s, permission))
                                    {
                                        count_filtered = count_filtered + 1;
                                        if (count_filtered % 200 == 0)
                                            show_result();
                                    }
                                }
                                show_result();
                            }
                            break;
                            case VisibilityDebugType.OperationGroup:
                            {
                                var rules = new OperationGroupVisibilityRules(this._wrapper, user_example);
                                var permission = permission_name == "" ? (v => true) : rules.CreatePredicateFromSelector(permission_name);
                                count_all = all_operation_groups.Count;
                                foreach (var o in all_operation_groups)
                                {
                                    if(await rules.MatchesTargetOperationGroupAsync(o, permission))
                                    {
                                        count_filtered = count_filtered + 1;
                                        if (count_filtered % 10 == 0)
                                            show_result();
                                    }
                                }
                                show_result();
                            }
                            break;
                            case VisibilityDebugType.FmsSurvey:
                            {

                            }
                            break;
                        }
                    }
                }
            });
        }
    }
}

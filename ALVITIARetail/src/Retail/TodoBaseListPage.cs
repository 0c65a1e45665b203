using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Framework;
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
    public abstract class TodoBaseListPage : BasePageControl
    {
        /// <summary>
        /// One static token shared by all instances; _handleSelectUser brackets its work with Start
        /// and Stop on this token.
        /// </summary>
        public static readonly WindowProgressToken TokenTodoOtherUsers = (WindowProgressToken)878435434672323L;

        /// <summary>
        /// Stored for subclasses; the base class itself never reads it.
        /// </summary>
        protected readonly TodoCache _todo_cache;

        /// <summary>
        /// One configuration per tab, each supplied by the subclass and used to build the matching
        /// list.
        /// </summary>
        protected readonly TodoBaseListPageConfiguration _configuration_open;
        protected readonly TodoBaseListPageConfiguration _configuration_done;

        protected readonly SearchBarControl _search_bar;
        protected readonly MobileTabControl _tab_control;

        protected readonly ListPageControl _list_open;
        protected readonly ListPageControl _list_done;

        protected readonly FloatingActionButtonControl _button_impersonate_open;
        protected readonly FloatingActionButtonControl _button_impersonate_done;
        protected readonly IUser _user;
        /// <summary>
        /// Snapshot of the current user's id values, taken once at construction; the user picker
        /// ranks candidates that share any of these ids first.
        /// </summary>
        protected readonly RowIdentifier[] _user_ids;
        protected readonly string _user_guid;

        // ------------------------------------------------------------------------------------------

        protected abstract TodoBaseListPageConfiguration _createConfiguration(TodoListType type);
        protected abstract BasePageControl _recreatePageWithDifferentCache(TodoCache todo_cache, IUser user);

        /// <summary>
        /// _createConfiguration is called inside this base constructor, so overrides run before the
        /// derived constructor body and must not depend on fields it sets; user must be non-null
        /// because user_ids is read at once.
        /// </summary>
        protected TodoBaseListPage(IWindowContext window_context, TodoCache todo_cache, IUser user, string title) : base(window_context, title)
        {
            _todo_cache = todo_cache;
            _user = user;
            _user_ids = user.user_ids.Values.ToArray();
            _user_guid = user.user_guid;

            _search_bar = new SearchBarControl(window_context)
            {
                Placeholder = "#search",
                HeightRequest = 36d,
                SearchButtonPressedCommand = new Command(async (e) =>
                {
                    // The search button runs the search immediately, and a null text counts as
                    // empty.
                    await _searchAsync(_search_bar.Text ?? string.Empty);
                }),
                TextChangedCommand = new Command<TextChangedEventArgs>((e) =>
                {
                    // Typing schedules the same search through EventWithDelay with a 400 ms delay
                    // on the main thread, not on each keystroke directly.
                    EventWithDelay.InvokeOnMainThread(400, async () =>
                    {
                        await _searchAsync(_search_bar.Text ?? string.Empty);
                    });
                }),
                HasBluetoothIcon = false
            };

            _configuration_open = _createConfiguration(TodoListType.OPEN);
            _configuration_done = _createConfiguration(TodoListType.DONE);

            _list_open = new ListPageControl(window_context, _configuration_open)
            {
                Padding = new Thickness(0)
            };

            _list_open.SearchBar.SetIsVisibleScoped(nameof(TodoBaseListPage), NullableBool.True);

            _list_done = new ListPageControl(window_context, _configuration_done)
            {
                Padding = new Thickness(0)
            };

            _list_done.SearchBar.SetIsVisibleScoped(nameof(TodoBaseListPage), NullableBool.True);

            _tab_control = new MobileTabControl(window_context)
            {
                ImmediatelyCreateViews = true
            };

            // Both factories return the lists already built above, so a tab always shows the same
            // control instance; ImmediatelyCreateViews creates both tab views up front.
            _tab_control.AddTab(new MobileTabItem(window_context, "#todo page tab title open", new object(), () => _list_open));
            _tab_control.AddTab(new MobileTabItem(window_context, "#todo page tab title done", new object(), () => _list_done));

            // ------------------------------------------------------------------------------------------

            _button_impersonate_open = new FloatingActionButtonControl(_window_context)
            {
                FontIcon = AssetsSyvonex.FONT_ICON_PERSON_WHITE,
                ColorNormal = Color.FromHex("#808080"),
                ColorPressed = Color.FromHex("#0086cc"),
                ColorRipple = Color.FromHex("#0086cc"),
                ClickedCommand = (AsyncCommand)new Command((sender) => _handleSelectUser()),
                Size = Device.Idiom == TargetIdiom.Tablet ? FloatingActionButtonSize.Large : FloatingActionButtonSize.Mini,
            };

            // Each list gets its own button instance because a view can have only one parent; both
            // buttons call the same _handleSelectUser.
            _list_open.FabContainer.AddFab(_button_impersonate_open);

            // ------------------------------------------------------------------------------------------

            _button_impersonate_done = new FloatingActionButtonControl(_window_context)
            {
                FontIcon = AssetsSyvonex.FONT_ICON_PERSON_WHITE,
                ColorNormal = Color.FromHex("#808080"),
                ColorPressed = Color.FromHex("#0086cc"),
                ColorRipple = Color.FromHex("#0086cc"),
                ClickedCommand = (AsyncCommand)new Command((sender) => _handleSelectUser()),
                Size = Device.Idiom == TargetIdiom.Tablet ? FloatingActionButtonSize.Large : FloatingActionButtonSize.Mini,
            };
                      
            _list_done.FabContainer.AddFab(_button_impersonate_done);

            // ------------------------------------------------------------------------------------------

            Padding = new Thickness(AppStyle.PagePadding, 0, AppStyle.PagePadding, 0);

            // DelegateLayout leaves all child positioning to InternalLayoutChildren.
            var layout = new DelegateLayout(window_context, InternalLayoutChildren);
            layout.Children.Add(_search_bar);
            layout.Children.Add(_tab_control);

            Content = layout;
        }

        /// <summary>
        /// Example: with PagePadding 10, a search bar height of 36, y = 0 and height 600, the bar
        /// is placed at y 10 and the tabs at y 56 with height 544; padding is added above and below
        /// the bar but not at the bottom.
        /// </summary>
        private void InternalLayoutChildren(double x, double y, double width, double height)
        {
            double delta_y = 0;
            delta_y += AppStyleBase.PagePadding;

            _search_bar.Layout(new Rectangle(x, y + delta_y, width, _search_bar.HeightRequest));

            delta_y += _search_bar.HeightRequest;
            delta_y += AppStyleBase.PagePadding;

            _tab_control.Layout(new Rectangle(x, y + delta_y, width, height - delta_y));
        }

        /// <summary>
        /// The done list is searched only after the open list's search completes.
        /// </summary>
        private async Task _searchAsync(string search_text)
        {
            await _list_open.SearchAsync(search_text);
            await _list_done.SearchAsync(search_text);
        }

        private void _handleSelectUser()
        {
            // Since we might display a lot of users, pre-render the popup list
            Tasks.Forget(Task.Run(() =>
            {
                try
                {
                    // Stop sits in finally, so the progress indication is cleared even if building
                    // the list throws.
                    _window_context.GetWindowProgressHandler().Start(TokenTodoOtherUsers);

                    var user_visibility_rules = _wrapper.Get<UserVisibilityService>().GetCurrentVisibilityRules();

                    // Prio 1 is own branch, prio 2 are users from different branches
                    var other_users = _wrapper.Get<StandardUserService>().AllUsers.
                        Where(u => u.allowed_server_ids.Any(server_id => server_id != ServerIdentifier.RETAIL_MOBILE_APP)).
                        Where(u => user_visibility_rules.MatchesTargetUser(u, uv => uv.user_visibility_can_see_todo == (uint)NullableBool.True)).OrderBy(u => u.user_ids.Values.Intersect(_user_ids).Count() != 0 ? 1 : 2).ToArray();

                    // The formatted long name is both the button label and the key that leads back
                    // to the User.
                    Dictionary<string, User> other_users_formatted = other_users.ToDictionarySafe(u => u.Format(_wrapper, "", UserFormatType.LONG), u => u);

                    // Kept as a variable so the result handler can recognise the cancel button by
                    // its translated text.
                    string text_cancel = "#cancel".Translate();

                    // The buttons are sorted alphabetically by label; the dictionary, not the
                    // button order, maps a label back to its user.
                    var paras = new ActionSheetParameters(_window_context)
                    {
                        Title = "#todo list switch user".Translate(),
                        ButtonCancel = text_cancel,
                        Buttons = other_users_formatted.Keys.OrderBy(s => s).ToImmutableArray()
                    };

                    paras.HandleResult = user_name_selected =>
                    {
                        // A null result or the cancel text means no choice was made, so nothing
                        // happens.
                        if (user_name_selected != null && user_name_selected != text_cancel)
                        {
                            User user_selected;
                            // For an unknown label TryGetValue leaves user_selected null, and the
                            // check below then skips navigation.
                            other_users_formatted.TryGetValue(user_name_selected, out user_selected);

                            if (user_selected != null)
                            {
                                _window_context.GetNavigation().NavigateTo(new TodoUpdatePage(_window_context, (TodoCache todo_cache, IUser u) =>
                                {
                                    return _recreatePageWithDifferentCache(todo_cache, u);
                                }, user_selected), NavigationFlags.ReplaceNavigationStack);
                            }
                        }
                    };

                    Dialogs.OpenActionSheet(paras);
                }
                catch (Exception ex)
                {
                    // Only logged, because the task is discarded and nothing else would observe
                    // the exception.
                    Log.Fatal(ex);
                }
                finally
                {
                    _window_context.GetWindowProgressHandler().Stop(TokenTodoOtherUsers);
                }
            }));
        }

        /// <summary>
        /// Returns up to count_nodate undated visits in source order, then the latest count_before
        /// visits dated on or before date_center, then the earliest count_after visits after it;
        /// for dates 1,3,5,8,9 with centre 5, before 2 and after 1 the dated part is 3,5,8.
        /// </summary>
        protected IReadOnlyList<VisitModel> _takeBeforeAndAfterDate(IEnumerable<VisitModel> list, Date date_center, int count_nodate, int count_before, int count_after)
        {
            List<VisitModel> res = new List<VisitModel>();

            res.AddRange(list.Where(v => v.visit_plan_date.IsNull()).Take(count_nodate));
            res.AddRange(list.Where(v => v.visit_plan_date.IsNotNull()).OrderBy(v => v.visit_plan_date).Where(v => v.visit_plan_date.Date <= date_center).TakeLast(count_before));
            res.AddRange(list.Where(v => v.visit_plan_date.IsNotNull()).OrderBy(v => v.visit_plan_date).Where(v => v.visit_plan_date.Date > date_center).Take(count_after));

            return res;
        }
    }
}

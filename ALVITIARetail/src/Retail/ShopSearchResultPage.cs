/*
 * Shows a searchable list of shops with a floating button for creating a new shop. The search text
 * lives in the shared static HomePage.SearchTerms and HomePage.SearchBarText, which other pages
 * can also set, and is saved into and restored from the page's serialized state. Lifecycle hooks
 * clear the list on Initialize, copy the stored text into the search bar on Appearing, start a
 * search on Appeared and save the text and dispose list views on Disappearing. _searchAsync does
 * the work on a pool thread and uses a generation counter so that only the newest search updates
 * the label and list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.Immutable;

using Xamarin.Forms;

using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;

using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.AppFramework;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Retail
{
    [DefaultPagePermissions("#shop-appuser")]
    public class ShopSearchResultPage : ALVITIA.Forms.PageControl, ALVITIA.Forms.IPermissionsDisable
    {
        readonly ALVITIA.Forms.FloatingActionButtonControl _button_create;
        readonly ALVITIA.Framework.FloatingActionButtonContainer _fab_container;
        readonly ALVITIA.Framework.SearchBarControl _searchbar;
        readonly ALVITIA.Forms.TextControl _result_text_label;

        readonly ALVITIA.Forms.InfiniteListControl _listview;

        /// <summary>
        /// Runs the main constructor first, then overwrites the shared static search values from
        /// saved state; the Appearing handler later copies SearchBarText into the search bar.
        /// </summary>
        public ShopSearchResultPage(ALVITIA.Forms.IWindowContext window_context, ALVITIA.Forms.SerializedState state) : this(window_context) 
        {
            HomePage.SearchBarText = (string)state.GetValue((SettingsKey)"SearchBarText", default(SettingsValue));
            HomePage.SearchTerms = (string)state.GetValue((SettingsKey)"SearchTerms", default(SettingsValue));
        }

        public ShopSearchResultPage(ALVITIA.Forms.IWindowContext window_context) : base(window_context, "#search results") 
        {
            try
            {
                this._searchbar = new ALVITIA.Framework.SearchBarControl(this._window_context)
                {
                    Placeholder = "#search bar placeholder"
                };

                this._result_text_label = new ALVITIA.Forms.TextControl(this._window_context)
                {
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 16
                };

                this._listview = new ALVITIA.Forms.InfiniteListControl(this._window_context)
                {
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                    VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand
                };

                this._fab_container = new FloatingActionButtonContainer(this._window_context)
                {
                    Content = new ShopSearchResultPageLayout()
                    {
                        Padding = new Thickness(10, 10, 10, 0),
                        Children =
                        {
                            this._searchbar,
                            this._result_text_label,
                            this._listview
                        }
                    }
                };
                base.Content = this._fab_container;


                this._listview.ItemTappedCommand = new Command<ItemTappedEventArgs>((e) => _handleTapped(e));

                // Passes allowJump true, so a shortcut match reported by ShopSearchHelper ends the
                // search before the shop query runs.
                this._searchbar.SearchButtonPressedCommand = new Command(e =>
                {
                    TrackingService.Track(TrackingState.Normal, "SEARCH", this._searchbar.Text);
                    HomePage.SearchTerms = this._searchbar.Text;
                    Tasks.Forget(_searchAsync(true));
                });

                // Waits 100 ms on a pool thread, then focuses the entry on the main thread; if the
                // search bar is gone by then, the failure is only logged.
                this._searchbar.ClearButtonPressedCommand = new Command(e =>
                {
                    Tasks.Forget(Task.Run(async () =>
                    {
                        // Let keyboard close without hover shows short time after closed
                        await Task.Delay(100);

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            try
                            {
                                this._searchbar.Entry.Focus();
                            }
                            catch (Exception ex)
                            {
                                Log.Warning($"search bar disappeared befor eit could get focus: {ex}");
                            }
                        });
                    }));
                });

                // IsRefreshing is reset at once because _searchAsync sets and clears it itself on
                // the main thread.
                _listview.RefreshCommand = new Command(obj =>
                {
                    HomePage.SearchTerms = this._searchbar.Text;
                    Tasks.Forget(_searchAsync(true));
                    _listview.IsRefreshing = false;
                });

                this._button_create = new ALVITIA.Forms.FloatingActionButtonControl(this._window_context)
                {
                    FontIcon = AssetsSyvonex.FONT_ICON_ADD_WHITE,
                    ColorNormal = AppStyle.DefaultFloatingActionButtonColor,
                    ColorPressed = Color.FromHex("#0086cc"),
                    ColorRipple = Color.FromHex("#0086cc"),
                    Size = Xamarin.Forms.Device.Idiom == TargetIdiom.Tablet ? FloatingActionButtonSize.Normal : FloatingActionButtonSize.Mini,
                    ClickedCommand = new Command(sender =>
                    {
                        _handleCreateShop();
                    })
                };

                this._fab_container.AddFab(this._button_create);

                // The null-coalescing stores an empty string instead of null, so Appearing always
                // gets a string back.
                Disappearing.Add(100, new Action(() => { HomePage.SearchBarText = this._searchbar.Text ?? ""; }));
                Disappearing.Add(100, new Action(() => { _listview.SaveStateAndDisposeViews(); }));

                Initialize.Add(1, new Action(() => { _source = _source.Clear(); _listview.SetSource(_source); }));

                Appearing.Add(100, new Action(() => { this._searchbar.Text = HomePage.SearchBarText ?? ""; }));
                

                // Uses allowJump false, so a shortcut match only fills the list instead of ending
                // the search.
                Appeared.Add(100, new Action(() => Tasks.Forget(_searchAsync(false))));
            }
            catch (Exception e)
            {
                // Any failure during construction is logged and shown, and the controls created
                // after the failing step stay null.
                Log.Error(e);
                Dialogs.OpenMessageBox(this._window_context, e);
            }
        }

        static object _lockSearch = new object();
        ImmutableArray<Item> _source = ImmutableArray<Item>.Empty;
        /// <summary>
        /// Each search increments this and remembers its own value; for example, if search A gets 1
        /// and search B then gets 2, A sees 1 != 2 when it finishes and leaves the list alone.
        /// </summary>
        int _search_generation_max = 0;

        async Task _searchAsync(bool allowJump)
        {
            // The term is read once, so text changes made while the search runs do not affect this
            // run.
            string search_term = HomePage.SearchTerms;

            _window_context.GetWindowProgressHandler().Start(WindowProgressHandler.TokenSearch);


            int generation = Interlocked.Increment(ref this._search_generation_max);

            // Filled inside the background task and read only after it has been awaited.
            var result = new System.Collections.Generic.List<Item>();


            await Task.Run(async () =>
            {
                try
                {
                    Device.BeginInvokeOnMainThread(() => this._listview.IsRefreshing = true);

                    // The helper may add items to result; the return only leaves the lambda, so
                    // the code after the await still displays whatever the helper added.
                    if (await ShopSearchHelper.SearchShortcutAsync(_window_context, search_term, allowJump, result) && allowJump)
                    {
                        return;
                    }

                    var rules = Wrapper.Get<ShopVisibilityService>().GetCurrentVisibilityRules();

                    // shopids of user, because they can see that their city sometimes lags behond wrapper.Get<UserService>().GetCurrentUserShops()
                    var user_guid = _wrapper.AuthenticationDetails.CurrentUser?.user_guid;
                    // Shops the current user belongs to always count as matches, even when the
                    // visibility rules would not list them.
                    var shop_ids_of_user =
                        _wrapper.Get<UserService>()
                                        .GetBy(u => u.guid == user_guid)
                                        .Select(u => u.shop_id).ToImmutableHashSet();

                    // Checks the cheap set lookup first and only awaits the visibility rules when
                    // the shop is not one of the user's own.
                    async ValueTask<bool> _matches(ShopModel s)
                    {
                        bool matches = shop_ids_of_user.Contains(s.id);

                        if (matches == false)
                        {
                            matches = await rules.MatchesTargetShopAsync(s, uv => uv.shop_visibility_can_enumerate_shop == 1);
                        }

                        return matches;
                    }



                    // The same location is the search center and the reference point for the
                    // distances computed below.
                    var center = (GeographicCoordinates)Geo.GetCurrentLocation(_wrapper);

                    IReadOnlyList<ALVITIA.Models.ShopModel> shops = new ALVITIA.Models.ShopModel[] { };

                    // Tries i = 1, 4, 7 … 49, which is 17 queries, and stops at the first one that
                    // leaves at least one shop after filtering; if none does, shops ends up empty.
                    for (int i = 1; i <= 50; i += 3)
                    {
                        shops = this.Wrapper.Get<ALVITIA.Retail.ShopService>().SearchShop(search_term, 2000, center, i);

                        Log.RemoveLater($"xx1: {shops.Count}");

                        shops = (await shops.Where((Func<ShopModel, ValueTask<bool>>)_matches)).ToArray();

                        Log.RemoveLater($"xx2: {shops.Count}");

                        if (shops.Count() > 0) break;

                        // if another keystroke occourd while loading then go out
                        if (generation != this._search_generation_max) return;
                    }

                    foreach (var s in shops)
                    {
                        s.ComputeDistance(center);
                    }

                    result.AddRange(shops.Select(s => new TableItem<ShopModel>(s)));
                }
                finally
                {
                    // Runs on every exit, including the shortcut return and the early return for
                    // an outdated search, so the spinner and progress token are always released.
                    Device.BeginInvokeOnMainThread(() => this._listview.IsRefreshing = false);
                    this._window_context.GetWindowProgressHandler().Stop(WindowProgressHandler.TokenSearch);
                }
            });


            // if another keystroke occourd while loading then do not show or do not add
            if (generation != this._search_generation_max) return;


            if (result == null || result.Any() == false)
            {
                this._result_text_label.Text = "#no shops found".Translate();
                ValidationScope.IsVisible[this._result_text_label] = true;


                // do not set to null but empty, because second call causes a null reference exceptoin
                this._source = this._source.Clear();
                // Both branches dispose the current views before handing the list a new source.
                this._listview.SaveStateAndDisposeViews();
                this._listview.SetSource(this._source);
            }
            else
            {
                this._result_text_label.Text = "";
                ValidationScope.IsVisible[this._result_text_label] = false;

                // ImmutableArray operations return new arrays, so the result has to be assigned
                // back to _source.
                this._source = this._source.Clear().AddRange(result);
                this._listview.SaveStateAndDisposeViews();
                this._listview.SetSource(this._source);
            }
        }

        public override async Task<MenuDefinition> GetMenuAsync()
        {
            return await MenuDefinition_Retail.GetAsync(this._window_context);
        }

        void _handleCreateShop()
        {
            // Waits up to 10 seconds for a fresh location and falls back to the last known one.
            // When there is no default server, it uses server identifier 1. It then opens the edit
            // page in insert mode with the new shop.
            this._wrapper.Get<GeotrackingService>().RequestLocationUpdate(this._window_context, TimeSpan.FromSeconds(10), (location) =>
            {
                location = location ?? Geo.GetCurrentLocation(this._wrapper);
                var default_server = this._wrapper.Get<ServerService>().GetDefaultServerForPing();

                var shop = new ShopModel(TableInstance.Create(this._wrapper, default_server?.ServerId ?? (ServerIdentifier)1))
                {
                    shop_status = "existiert",
                    shop_geo_lat = location.Latitude,
                    shop_geo_lng = location.Longitude,
                };

                this._window_context.GetNavigation().NavigateTo(new ShopEditPage(this._window_context, EditPageMode.Insert, shop), NavigationFlags.Animated);
            });
        }

        /// <summary>
        /// An Option item is a load-more entry that triggers loading by hand when infinite
        /// scrolling is not supported. The payload is then checked against each model type in turn,
        /// and a payload of any other type does nothing.
        /// </summary>
        void _handleTapped(ItemTappedEventArgs e)
        {
            if (e.Item is Option && !InfiniteListControl.IsInfiniteScrollingSupported)
            {
                _listview.SendReachedBottom();
            }
                
            object payload = (e.Item as Item)?.Payload;
            if (payload == null) return;

            var shop = (payload as ShopModel);
            if (shop != null)
            {
                BasePageControl.StartNavigationProgress(_window_context);
                this._window_context.GetNavigation().NavigateTo(new ShopPage(this._window_context, shop));
            }

            var postool = (payload as PostoolModel);
            if (postool != null)
            {

                BasePageControl.StartNavigationProgress(_window_context);
                this._window_context.GetNavigation().NavigateTo(new PostoolEditPage(this._window_context, EditPageMode.Edit, postool, true, true));

            }

            var product = (payload as ProductModel);
            if (product != null)
            {
                BasePageControl.StartNavigationProgress(_window_context);
                this._window_context.GetNavigation().NavigateTo(new ProductEditPage(this._window_context, EditPageMode.Edit, product, true, true));
            }
        }

        /// <summary>
        /// Turns the current location into a short string and stores it as both the search terms
        /// and the bar text. It then opens a new result page, whose Appeared handler runs the
        /// search.
        /// </summary>
        internal static void SearchNearbyShopsThreaded(IWindowContext window_context)
        {
            var wrapper = window_context.Wrapper;

            wrapper.Get<GeotrackingService>().RequestLocationUpdate(window_context, TimeSpan.FromSeconds(5), (location) =>
            {
                string shortGeo = (location ?? Geo.GetCurrentLocation(wrapper)).ToShortString();
                TrackingService.Track(TrackingState.Normal, "SEARCH", shortGeo);

                HomePage.SearchTerms = shortGeo;
                HomePage.SearchBarText = shortGeo;

                window_context.GetNavigation().NavigateTo(new ShopSearchResultPage(window_context), NavigationFlags.Animated);
            }, redirect_to_settings_if_disabled: true);
        }


        /// <summary>
        /// Writes the shared values under the same keys the state constructor reads back.
        /// </summary>
        protected override void _updateSerializableState()
        {
            base._updateSerializableState();

            _serializable_state.SetValue((SettingsKey)"SearchBarText", HomePage.SearchBarText);
            _serializable_state.SetValue((SettingsKey)"SearchTerms", HomePage.SearchTerms);
        }
    }
}

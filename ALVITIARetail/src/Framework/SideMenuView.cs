/*
 * Draws the side menu as a vertical stack of rows: section titles, menu entries and, for entries
 * that can be favorites, a star at the right edge. SetMenuAsync swaps in a new menu definition and
 * rebuilds the rows. The rebuild first decides off the UI thread which items to show, then adds
 * controls one row at a time and records each row in _list. LayoutChildren and OnMeasure work only
 * from _list, and a generation counter lets a newer rebuild stop an older one still in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public sealed class SideMenuView : Layout<View>
    {
        public SideMenuView(IWindowContext window_context)
        {
            _window_context = window_context;

            VerticalOptions = LayoutOptions.FillAndExpand;

            BackgroundColor = Color.Transparent;
            Padding = new Thickness(0, 0, 0, 0);

            // Starting with the empty menu means side_menu_current is already set when
            // SetMenuAsync first compares against it.
            side_menu_current = MenuDefinition.GetEmpty(window_context);
        }

        public Wrapper Wrapper => _window_context.Wrapper;

        public async Task SetMenuAsync(MenuDefinition side_menu)
        {
            // A null menu or a null section list leaves the current rows as they are.
            if (side_menu == null || side_menu.GetMenuSections() == null)
            {
                Log.Debug("don't change menu data, new data is null");
                return;
            }
            if (side_menu_current != null)
            {
                // Just to prevent infinite loop from performing an empty page change.
                if (side_menu_current == side_menu)
                {
                    Log.Debug($"don't change menu data, new and old are the same: {side_menu}");
                    return;
                }
            }

            Log.Debug($"change menu data from {side_menu_current} to {side_menu}");
            side_menu_current = side_menu;

            // Rebuild failures are logged and not passed to the caller, and side_menu_current
            // already holds the new menu at this point.
            try
            {
                await _updateMenuAsync();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        private async Task _updateMenuAsync()
        {
            // Each rebuild takes a new number. After every await, the code compares its number
            // with the field and stops if a later rebuild has started, so only the newest one runs
            // to the end.
            int generation = ++_rebuild_generation;
            var items_shown_in_menu = new HashSet<string>();
            // Visibility checks run on the thread pool and collect item ids. Because membership is
            // tested by Id, two valid items with the same Id are both shown if either one passes
            // the check.
            await Task.Run(async () =>
            {
                foreach (var sectionData in side_menu_current.GetMenuSections())
                {
                    foreach (var item in sectionData.MenuItems)
                    {
                        if (item.IsValid && (await item.ShouldBeShownInMenuAsync()))
                        {
                            items_shown_in_menu.Add(item.Id);
                        }
                    }
                }
            });

            if (generation != _rebuild_generation) return;
            // A rebuild that is already outdated stops at the check above, before it clears the
            // rows that are shown.
            Children.Clear();
            _list.Clear();
            int row = 0;
            await Task.Yield();
            if (generation != _rebuild_generation) return;

            foreach (var sectionData in side_menu_current.GetMenuSections())
            {
                // A title row is added only when at least one item of the section will be shown,
                // so empty sections get no heading.
                if (sectionData.MenuItems.Any(item => item.IsValid && items_shown_in_menu.Contains(item.Id)))
                {
                    var section_title = new SectionTitle(_window_context)
                    {
                        Text = sectionData.Title.Translate(),
                    };
                    _list.Add((row, section_title.HeightRequest, section_title, null));
                    Children.Add(section_title);
                    row++;
                    // Yielding after each row hands control back to the UI loop and lets a newer
                    // rebuild take over before more rows are added.
                    await Task.Yield();
                    if (generation != _rebuild_generation) return;
                }

                foreach (var item in sectionData.MenuItems)
                {
                    if (item.IsValid && items_shown_in_menu.Contains(item.Id))
                    {
                        MenuEntry btn_menu = new MenuEntry(_window_context)
                        {
                            CacheEnabled = true,
                            StyleId = "MenuEntry_" + item.Title,
                        };
                        if (item.FontIcon != null)
                        {
                            btn_menu.FontIcon = item.FontIcon;
                        }
                        btn_menu.Text = item.Title;
                        btn_menu.EntryTapped += (s, e) => { item.SendTapped(); };
                        btn_menu.ImageOpacity = AssetsSyvonex.OPACITY_IC;

                        Children.Add(btn_menu);

                        // A favorite star is created only for items the service allows. Rows
                        // without a star store null and span the full width.
                        MenuFavoriteIconControl? favorite_control = null;

                        var mFavoriteService = this.Wrapper.Get<IMenuFavoriteService>();
                        if (mFavoriteService.CanBeFavorite(item))
                        {
                            favorite_control = new MenuFavoriteIconControl(_window_context, item);
                            Children.Add(favorite_control);
                        }

                        _list.Add((row, btn_menu.HeightRequest, btn_menu, favorite_control));
                        row++;
                        await Task.Yield();
                        if (generation != _rebuild_generation) return;
                    }
                    else
                    {
                        Log.Debug($"MenuItem is not allowed: {item}");
                    }
                }
            }

            // This call is needed because adding or removing children does not invalidate this
            // layout, as the two overrides below set.
            InvalidateLayout();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Rows are stacked top to bottom in _list order, each as tall as its stored height.
            // For example, with a width of 300, a row with a star gives the entry 250 and places
            // the 50-wide star at x + 250.
            double offset_y = 0;
            foreach (var data in _list)
            {
                double control_height = data.Item2;
                View control = data.Item3;
                View? control_uv = data.Item4;
                if (control_uv != null)
                {
                    control.Layout(new Rectangle(x, y + offset_y, width - 50, control_height));
                    control_uv.Layout(new Rectangle(x + width - 50, y + offset_y, 50, control_height));
                }
                else
                {
                    control.Layout(new Rectangle(x, y + offset_y, width, control_height));
                }
                offset_y += control_height;
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            double height = 0;
            foreach (var data in _list)
            {
                double control_height = data.Item2;
                height += control_height;
            }

            // The height is the sum of the row heights; for example, one title plus three 32-high
            // entries measures the title height plus 96. The width of 500 is fixed and ignores the
            // constraints.
            return new SizeRequest(new Size(500, height));
        }

        protected override bool ShouldInvalidateOnChildAdded(View child)
        {
            return false;
        }

        protected override bool ShouldInvalidateOnChildRemoved(View child)
        {
            return false;
        }

        private readonly IWindowContext _window_context;
        private MenuDefinition side_menu_current;
        private int _rebuild_generation;
        /// <summary>
        /// Holds one record per row: the row index, the height used by layout and measure, the
        /// title or entry control, and the optional star shown at its right.
        /// </summary>
        private readonly List<(int Index, double height, View control, View? control_uv)> _list = new List<(int Index, double height, View control, View? control_uv)>();
    }
}

/*
 * Builds a tab strip with one TabControl per menu tab item that is valid and allowed to show, plus
 * a marker bar over the tab matching the current page. CreateAsync filters the items, then the
 * private constructor reads the layout setting, creates the children and sets visibility. Page and
 * orientation notifications re-evaluate visibility and move the marker. LayoutChildren places the
 * visible tabs in one or two rows below the marker strip.
 */
using ALVITIA.Forms.Properties;
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public class TabPanelControl : Layout<View>
    {
        private readonly IWindowContext _window_context;
        private readonly MenuDefinition _menu;
        private readonly ImmutableArray<MenuItem> _items;
        private readonly ImmutableArray<TabControl> _tabs;
        private readonly TabMarkerControl _marker;
        private readonly bool _use_enhanced_layout;

        /// <summary>
        /// Strip above the tabs reserved for the marker; it is added to the requested height and
        /// shifts every tab down.
        /// </summary>
        public static readonly int MarkerHeight = 5;

        /// <summary>
        /// Items are awaited one after another, so the list keeps the menu order.
        /// </summary>
        public static async Task<TabPanelControl> CreateAsync(IWindowContext window_context, MenuDefinition menu)
        {
            var items_visible = new AtomicArray<MenuItem>();
            foreach (var item in menu.GetTabItems())
            {
                if (item.IsValid && (await item.ShouldBeShownInMenuAsync()))
                {
                    items_visible.Add(item);
                }
            }
            return new TabPanelControl(window_context, menu, items_visible.ImmutableArray);
        }

        private TabPanelControl(IWindowContext window_context, MenuDefinition menu, ImmutableArray<MenuItem> items_visible)
        {
            _window_context = window_context;
            _menu = menu;
            _items = items_visible;

            // If missing, the setting is created as true, so the two-row layout is allowed by
            // default.
            _use_enhanced_layout = (bool)window_context.Wrapper.Settings().GetOrEnsureExists(
                FormsSettings.MenuTabPanelEnhancedLayout,
                () => (SettingsValue)true,
                new SettingsStorageParameters()
                {
                    Priority = SettingsPriority.P1_Optional,
                    Storage = SettingsStorage.Server_Internal,
                    Differentiated = new DifferentiatedParameters[]
                        { DifferentiatedParameters.Optional_ApplicationUse}
                }
            );

            this.Padding = new Thickness(0, 0, 0, 0);
            this.BackgroundColor = AppStyleBase.ToolbarBackgroundColor;
            this.HeightRequest = AppStyleBase.TabPanelHeight + MarkerHeight;
            _tabs = _items.Select((item) =>
            {
                return new TabControl(_window_context, item)
                {
                    Padding = new Thickness(2, 2)
                };
            }).ToImmutableArray();
            foreach (var tab in _tabs)
            {
                this.Children.Add(tab);
            }

            _marker = new TabMarkerControl
            {
                StyleId = "tabmarker",
                Color = AppStyleBase.TabPanelMarkerColor
            };
            this.Children.Add(_marker);
            // A panel with no items, or without a current page that has a tab panel, starts
            // hidden.
            FindOutWhetherVisible();
        }

        public MenuDefinition GetMenu()
        {
            return _menu;
        }

        public void FindOutWhetherVisible()
        {
            // Visible only with at least one item, in portrait or on Android, and when the current
            // page reports HasTabPanel; a missing page counts as false.
            LayoutScope.IsVisible[this] = (_items.Length > 0) && (
                (_window_context.GetDeviceOrientation() == DeviceOrientation.Portrait) ||
                global::Platform.Is(OperatingSystem.Android)
                ) ? (_window_context.GetCurrentPage()?.HasTabPanel ?? false) : false;
        }

        public void SendDeviceOrientationChanged(DeviceOrientation orientation)
        {
            FindOutWhetherVisible();
        }

        public void SendPageChanged(BasePageControl old_page, BasePageControl new_page)
        {
            FindOutWhetherVisible();

            // new_page must not be null. If several tabs match, the last one in tab order gets the
            // marker.
            var type = new_page.PageType;
            foreach (var tab in _tabs)
            {
                if (tab.EqualsPageType(type))
                {
                    _marker.AssociatedTabStyleId = tab.StyleId;
                    InvalidateLayout();
                }
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var total_height = AppStyleBase.TabPanelHeight;
            var tab_components = _tabs.Where(t => t.IsVisible).ToImmutableArray();
            // Uses two rows when enhanced layout is on and each tab would be narrower than 0.6 of
            // the panel height. For example, at height 50 and width 300, six tabs get 50 each,
            // while twelve get 25 and split. With no visible tabs the division gives infinity or
            // NaN, so the test is false.
            var stacked_layout = _use_enhanced_layout && (((width / tab_components.Length) < (total_height * 0.6)));

            ImmutableArray<ImmutableArray<TabControl>> tab_rows;
            if (stacked_layout)
            {
                // The first row takes the smaller half, e.g. seven tabs become rows of three and
                // four.
                tab_rows = new ImmutableArray<TabControl>[]
                {
                    tab_components.Take((int)Math.Floor(tab_components.Length / 2.0)).ToImmutableArray(),
                    tab_components.Skip((int)Math.Floor(tab_components.Length / 2.0)).ToImmutableArray(),
                }.ToImmutableArray();
            }
            else
            {
                tab_rows = new ImmutableArray<TabControl>[] { tab_components }.ToImmutableArray();
            }
            foreach (var o in tab_rows.Select((o, i) => (o, i)))
            {
                foreach (var ot in o.o.Select((o, i) => (o, i)))
                {
                    // Each row divides the full width among its own tabs, and the rows split the
                    // tab height equally.
                    var tab_width = (width / o.o.Length);
                    var tab_height = ((double)total_height / tab_rows.Length);
                    var tab_x = (ot.i * tab_width);
                    var tab_y = (o.i * tab_height);
                    var rect_forms = new Rectangle(x + tab_x, y + tab_y + MarkerHeight, tab_width, tab_height);

                    ot.o.Layout(rect_forms);
                    if (_marker.IsVisible && _marker.AssociatedTabStyleId == ot.o.StyleId)
                    {
                        // The marker fills the MarkerHeight strip directly above its tab.
                        _marker.Layout(new Rectangle(rect_forms.X, rect_forms.Y - MarkerHeight, rect_forms.Width, MarkerHeight));
                    }
                }
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Width is always 100; outside portrait no height is requested.
            if (_window_context.GetDeviceOrientation() == DeviceOrientation.Portrait)
            {
                return new SizeRequest(new Size(100, HeightRequest));
            }
            return new SizeRequest(new Size(100, 0));
        }
    }
}

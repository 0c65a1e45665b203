/*
 * Builds the tour planner's main surface: a grid with a fixed-height menu bar in row 0 and a tab
 * control in row 1, opened on a welcome tab that cannot be closed. Menu commands and the public
 * and internal methods add further tabs for creating or loading plans, picking a rollout, and
 * showing density data. Creating a rollout and deserializing a saved plan both run on a background
 * task while a progress dialog is given a condition over a local flag. They then switch to the
 * main thread to open the tab. OpenRollout is the shared point where a rollout context becomes a
 * tab. RefreshRollout replaces a rollout's tab with one built from refreshed data.
 */
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Forms;
using ALVITIA.Retail.Adapters;
using ALVITIA.Retail.Tourplanner.Models;
using ALVITIA.Retail.Tourplanner.Services.Adapters;
using ALVITIA.Standard;
using Markdig.Helpers;
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ALVITIA.Retail.Tourplanner.Pages
{
    /// <summary>
    /// The window context is exposed only through the explicit IWindowContextReference
    /// implementation. The preload data is also exposed as GlobalData and is handed to every
    /// RolloutView this control creates.
    /// </summary>
    public class TourplannerMainControl : Grid, IWindowContextReference
    {
        private readonly IWindowContext _window_context;
        private readonly DesktopTabControl _tabcontrol;
        private readonly PreloadData _global_data;
        public PreloadData GlobalData => _global_data;
        
        public TourplannerMainControl(IWindowContext window_context, PreloadData global_data)
        {
            _window_context = window_context;
            _global_data = global_data;

            // One star column spans the full width; row 0 takes exactly the menu bar's height, and
            // the star row 1 takes all remaining height for the tabs.
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(DesktopMenuBarLayout.HEIGHT_MENU_BAR, GridUnitType.Absolute) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            _tabcontrol = new DesktopTabControl(_window_context);
            SetRow(_tabcontrol, 1);
            SetColumn(_tabcontrol, 0);
            Children.Add(_tabcontrol);

            // The factory receives a parent argument but ignores it. The welcome view gets this
            // control and the tab control, so it can reach the internal tab-opening methods.
            var tplanner_tab = new DesktopTabItem(_window_context, "Tourenplaner", "welcome", parent => new WelcomeTabView(_window_context, this, _tabcontrol)) { IsClosable = false };
            _tabcontrol.AddTab(tplanner_tab);
            _tabcontrol.FocusTab(tplanner_tab);

            var menubar = new DesktopMenuBarLayout();
            var menu_point_planning = new DesktopMenuItem
            {
                View = new DesktopMenuItemControl(_window_context, "Planung"),
                Items =
                {
                    new DesktopMenuItem
                    {
                        // Clicking "Neu" opens the plan-creation tab through OnMenuPlanCreate, and
                        // "Öffnen" below opens the plan-loading tab through OnMenuPlanLoad.
                        View = new DesktopMenuItemControl(_window_context, "Neu", AssetsSyvonex.FONT_ICON_ADD_CIRCLE_OUTLINE_MENUGREY)
                        {
                            ClickedCommand = new Command(() => OnMenuPlanCreate()),
                        }
                    },
                    new DesktopMenuItem
                    {
                        View = new DesktopMenuItemControl(_window_context, "Öffnen", AssetsSyvonex.FONT_ICON_FILE_UPLOAD_MENUGREY)
                        {
                            ClickedCommand = new Command(() => OnMenuPlanLoad())
                        }
                    },
                    new DesktopMenuItem
                    {
                        View = new DesktopMenuItemControl(_window_context, "Speichern", AssetsSyvonex.FONT_ICON_SAVE_MENUGREY)
                    },
                    new DesktopMenuItem
                    {
                        View = new DesktopMenuSeparatorControl()
                    },
                    new DesktopMenuItem
                    {
                        View = new DesktopMenuItemControl(_window_context, "Beenden", AssetsSyvonex.FONT_ICON_EXIT_TO_APP_MENUGREY)
                        {
                            ClickedCommand = new Command(() => OnMenuExit())
                        }
                    }
                }
            };

            var menu_point_extras = new DesktopMenuItem
            {
                View = new DesktopMenuItemControl(_window_context, "Extras"),
                Items =
                {
                    new DesktopMenuItem
                    {
                        View = new DesktopMenuItemControl(_window_context, "Beenden", AssetsSyvonex.FONT_ICON_EXIT_TO_APP_MENUGREY),

                    },
                    new DesktopMenuItem
                    {
                        View = new DesktopMenuSeparatorControl()
                    },
                    new DesktopMenuItem
                    {
                        View = new DesktopMenuItemControl(_window_context, "Beenden", AssetsSyvonex.FONT_ICON_EXIT_TO_APP_MENUGREY)
                    },
                }
            };

            var menu_point_help = new DesktopMenuItem
            {
                View = new DesktopMenuItemControl(_window_context, "Hilfe"),
                Items =
                {
                     new DesktopMenuItem
                     {
                         // This entry's command passes a download page address to Process.Start,
                         // which hands it to the operating system to open.
                         View = new DesktopMenuItemControl(_window_context, "Redistributable installieren", AssetsSyvonex.FONT_ICON_SETTINGS_INPUT_COMPONENT_MENUGREY)
                         {
                             ClickedCommand = new Command(() => OnMenuInstallRedistributable()),
                         }
                     }
                }
            };

            menubar.Items.Add(menu_point_planning);
            menubar.Items.Add(menu_point_extras);
            menubar.Items.Add(menu_point_help);
            // Build runs only after all three top-level items are added, so every menu and its
            // sub-items are present when the layout is built.
            menubar.Build();

            SetRow(menubar, 0);
            SetColumn(menubar, 0);
            Children.Add(menubar);
        }

        /// <summary>
        /// Being an explicit implementation, this is callable only through an
        /// IWindowContextReference-typed reference, not on TourplannerMainControl directly.
        /// </summary>
        IWindowContext IWindowContextReference.GetWindowContext()
        {
            return _window_context;
        }

        private void OnMenuExit()
        {
            // Ends the whole process at once with exit code 0; no tab or view gets a chance to
            // save or close first.
            System.Environment.Exit(0);
        }

        private void OnMenuInstallRedistributable()
        {
            System.Diagnostics.Process.Start("https://www.microsoft.com/en-us/download/details.aspx?id=48145");
        }

        internal void OnMenuPlanCreate()
        {
            // AddTab is used rather than FocusOrAddTab. The tag "create_tourplan" is fixed, and
            // the view is given this control and the tab control.
            var create_plan_tab = new DesktopTabItem(_window_context, "Planung erstellen", "create_tourplan", p => new CreatePlanView(_window_context, this, _tabcontrol)) { IsClosable = true };
            _tabcontrol.AddTab(create_plan_tab);
            _tabcontrol.FocusTab(create_plan_tab);
        }

        internal void OnMenuPlanLoad()
        {
            var load_plan_tab = new DesktopTabItem(_window_context, "Planung öffnen", "load_tourplan", p => new LoadPlanView(_window_context, this, _tabcontrol)) { IsClosable = true };
            _tabcontrol.AddTab(load_plan_tab);
            _tabcontrol.FocusTab(load_plan_tab);
        }

        /// <summary>
        /// Opens a rollout selection tab and hands it a command; when that command runs with a
        /// definition, density data for the definition's operation group is gathered and shown in
        /// its own tab. The chain is: operations in the group, then operation-shop links for those
        /// operations, then the linked shops. The group's stored densities are then recalculated
        /// against those shops.
        /// </summary>
        internal void OnMasterdataDensityShow()
        {
            Command<RolloutDefinition> command_selected = new Command<RolloutDefinition>((definition) =>
            {
                var source = definition.Source;
                var server_id = definition.Server.ServerId;
                var operation_group = definition.OperationGroup;

                var operations = source.GetService<OperationAdapter>().GetBy(server_id, (filter) =>
                {
                    // Each filter key is a query fragment with a "?" placeholder, and the value
                    // bound to it is a string. Here the group id is converted with ToString.
                    filter["operation_group_id  = ?"] = operation_group.id.ToString();
                }).ToImmutableArray();

                // With no operations the shop query is skipped, and with no shop links the shop
                // read below is skipped too, so no filter gets an empty id list.
                var operation_shops = ImmutableArray<OperationShopModel>.Empty;
                if (operations.Length > 0)
                {
                    operation_shops = source.GetService<OperationShopAdapter>().GetBy(server_id, (filter) =>
                    {
                        // The ids are joined with commas into one string for the IN placeholder,
                        // e.g. operations with ids 3 and 7 give "3,7".
                        filter["operation_id IN (?)"] = operations.Select(o => (long)(o.id)).Join(",");
                    }).ToImmutableArray();
                }

                var shops = ImmutableArray<ShopModel>.Empty;
                if (operation_shops.Length > 0)
                {
                    shops = source.GetService<ShopAdapter>().GetBy(server_id, (filter) =>
                    {
                        filter["shop_id IN (?)"] = operation_shops.Select(o => o.operation_shop_shop_id).Join(",");
                    }).ToImmutableArray();
                }

                var densities = source.GetService<TourplannerDensityAdapter>().GetBy(server_id, (filter) =>
                {
                    filter["tourplanner_density_operation_group_id = ?"] = operation_group.id.ToString();
                }).ToImmutableArray();

                // The recalculated array replaces the one read from the adapter, so only
                // CalculateDensity's result becomes density points.
                densities = ShopDensity.CalculateDensity(source, operation_group, shops, densities);

                var density_points = densities.Select(td => new DensityPoint
                (
                    td.tourplanner_density_operation_group_id,
                    td.tourplanner_density_title,
                    (td.tourplanner_density_value / 100d).Clamp(0d, 100d),
                    Distance.FromMeters(td.tourplanner_density_radius_meters),
                    GeographicCoordinates.FromDoubles(td.tourplanner_density_geo_lat, td.tourplanner_density_geo_lng)
                )).ToImmutableArray();

                // The tag includes the definition's tab tag, so different rollouts give different
                // tags, e.g. "show_density_" followed by that tag.
                var create_density_tab = new DesktopTabItem(_window_context, $"Dichte von {definition.MakeRolloutName()}", $"show_density_{definition.MakeTabTag()}", p => new MasterdataDensityView(_window_context, density_points)) { IsClosable = true };
                _tabcontrol.AddTab(create_density_tab);
                _tabcontrol.FocusTab(create_density_tab);
            });
            // The selection tab receives the command, so picking a rollout there is what triggers
            // the density lookup above.
            var load_rollout_selection_tab = new DesktopTabItem(_window_context, "Rollout auswählen", "show_density", p => new SelectRolloutForMasterdataView(_window_context, this, _tabcontrol, command_selected)) { IsClosable = true };
            _tabcontrol.AddTab(load_rollout_selection_tab);
            _tabcontrol.FocusTab(load_rollout_selection_tab);
        }

        /// <summary>
        /// Runs the whole creation on a thread-pool task, and Tasks.Forget is given that task. The
        /// progress dialog gets a condition over is_created, which the lambda captures, so setting
        /// the flag turns that condition false.
        /// </summary>
        public void CreateRollout(RolloutDefinition definition ) {
            // net load busy
            Tasks.Forget(Task.Run(() =>
            {
                bool is_created = false;
                // The caching key includes the currently selected server id, e.g. "load_" followed
                // by that id.
                ProgressDialog2.StartCaching(_window_context, "#please wait", $"load_{ServerInfo.SelectedServerId}",
                    () => !is_created, out Action<string> offline_switch);

                try
                {
                    // The new plan is saved before the rollout is built from it, so RolloutFromWeb
                    // receives the plan after Save.
                    var tourplanner_plan = definition.Source.GetService<TourplannerPlanAdapter>().NewPlan(definition);
                    tourplanner_plan.Save();

                    var rollout = new RolloutFromWeb(definition, tourplanner_plan, _global_data);
                    // Set after the plan is saved and the rollout built; if either throws, the
                    // flag is set in the handler below.
                    is_created = true;

                    // The Rollout overload builds the context and opens the tab, so the tab is
                    // created on the UI thread rather than on the background task.
                    Device.BeginInvokeOnMainThread(() => CreateRollout(rollout));
                }
                catch (Exception ex)
                {
                    // The flag is also set on failure, so the progress condition turns false
                    // before the error is logged and shown.
                    is_created = true;
                    Log.Fatal(ex);
                    Dialogs.OpenMessageBox(_window_context, $"{ex}");
                }
            }));
        }

        /// <summary>
        /// A null rollout returns without any tab or message. Any exception from building the
        /// context or opening the tab is logged as fatal and shown in a message box.
        /// </summary>
        public void CreateRollout(Rollout rollout)
        {
            if (rollout == null)
            {
                return;
            }

            try
            {
                var context = new TourplannerContext(rollout);
                // The empty header suffix and the "_new" tag suffix mark this tab as a newly
                // created rollout.
                OpenRollout(context, "", "_new");
            }
            catch (Exception ex)
            {
                Log.Fatal(ex);
                Dialogs.OpenMessageBox(_window_context,$"{ex}");
            }
        }

        /// <summary>
        /// The header and tag are the definition's own values followed by the suffixes, e.g. tag
        /// suffix "_refresh" gives that tag plus "_refresh". The RolloutView is supplied only as a
        /// factory to FocusOrAddTab.
        /// </summary>
        public void OpenRollout(TourplannerContext context, string tabHeaderSuffix, string tagSuffix)
        {
            string header_text = $"{context.Rollout.Definition.MakeTabHeader()}{tabHeaderSuffix}";
            string tag = $"{context.Rollout.Definition.MakeTabTag()}{tagSuffix}";

            _tabcontrol.FocusOrAddTab(header_text, tag, () => new RolloutView(_window_context, context, _global_data, this));
        }

        public void RefreshRollout(TourplannerContext context_old)
        {
            // Finds the tab whose content is a RolloutView whose Context equals the old context
            // under ==, and passes the result to RemoveTab.
            _tabcontrol.RemoveTab(_tabcontrol.FindTabWithContent((view) => {
                return view is RolloutView tourplanner_rollout_view
                    && tourplanner_rollout_view.Context == context_old;
                }
            ));

            // The old tab is removed before the refreshed rollout is fetched and opened under the
            // "_refresh" tag suffix.
            var rollout = context_old.Rollout.Refresh();
            var context_new = new TourplannerContext(rollout);
            OpenRollout(context_new, "", "_refresh");

            // Forces a full garbage collection on the calling thread after the old tab is removed
            // and the new one is opened.
            GC.Collect();
        }

        public void OpenRolloutFromTourplannerPlan(TourplannerPlanModel tourplanner_plan)
        {
            // A null plan returns without starting the background task or showing anything.
            if (tourplanner_plan == null)
            {
                return; // abbruch!
            }

            Tasks.Forget(Task.Run(() =>
            {
                bool is_loaded = false;
                ProgressDialog2.StartCaching(_window_context, "#please wait", "deserialize_plan",
                    () => !is_loaded, out Action<string> offline_switch);

                try
                {
                    // The adapter is reached through the plan's own service source, and the
                    // preload data is passed to it, so it reaches the resulting context.
                    var context = tourplanner_plan.GetService().Source.GetService<TourplannerPlanAdapter>().DeserializeFromPlan(tourplanner_plan, _global_data);

                    if (context != null)
                    {
                        // If deserialization returns null, no tab opens and a message is shown.
                        is_loaded = true;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // The tag suffix is the plan's string form, and the header gets " (aus
                            // Datenbank)" appended.
                            OpenRollout(context, $" (aus Datenbank)", $"{tourplanner_plan}");

                            // Only after the tab is opened, a stored algorithm result is written
                            // back into the models and used to update the sum values; without one
                            // the context is shown as deserialized.
                            if (context.AlgorithmResult != null)
                            {
                                context.WriteToModels(context.AlgorithmResult);
                                context.UpdateSumValues(context.AlgorithmResult);
                            }
                        });
                    }
                    else
                    {
                        is_loaded = true;
                        Dialogs.OpenMessageBox(_window_context, "Planung konnte nicht geladen werden.");
                    }

                }
                catch (Exception ex)
                {
                    // Set on failure as well, so the progress condition turns false before the
                    // exception is logged and displayed.
                    is_loaded = true;
                    Log.Fatal(ex);
                    Dialogs.OpenMessageBox(_window_context, $"{ex}");
                }
            }));
        }

        #region utilities

        public void UpdateQueueRowDisplay()
        {
        }
        #endregion

    }
}

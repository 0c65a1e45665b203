/*
 * Lets a user paste tour-to-shop assignment lines into a multiline editor and apply them to the
 * parent RolloutView's rollout. Every text change stores the editor content with carriage returns
 * removed, and the button runs the import on that stored text. The import runs two passes. The
 * first pass creates any tour whose title is missing, then locks and saves it. The second pass
 * assigns each listed shop to its tour by external id.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.App;
using ALVITIA.AppEnvironment;
using ALVITIA.AppEnvironment.WebAPI;
using ALVITIA.Exceptions;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Retail.Tourplanner.Algorithm;
using Xamarin.Forms;

namespace ALVITIA.Retail.Tourplanner.Pages
{
    public sealed class AssignmentImportDialogView : Grid
    {
        readonly IWindowContext _window_context;
        readonly RolloutView _parent;
        readonly TextEditMultilineControl _editor;
        readonly TextButton _save_button;

        /// <summary>
        /// Holds the latest editor text with '\r' stripped and is updated on every TextChanged.
        /// _save reads only this field, not the editor.
        /// </summary>
        string _lastText = string.Empty;

        ImmutableArray<RolloutShop> _shops = ImmutableArray<RolloutShop>.Empty;

        public AssignmentImportDialogView(
            IWindowContext window_context,
            RolloutView parent)
        {
            _window_context = window_context;
            _parent = parent;

            Margin = 5;
            RowSpacing = 5;
            RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition() { Height = new GridLength(28) });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(120) });

            _editor = new TextEditMultilineControl(_window_context)
            {
                Margin = 0
            }.Attach(this, 0, 0, 2);
            _save_button = new TextButton(_window_context)
            {
                Text = "Übernehmen",
                ClickedCommand = new Command(() => _handleSaveButton())
            }.Attach(this, 1, 1);

            _editor.TextChanged += (s, e) =>
            {
                _setExcelText(e.NewTextValue);
            };
        }

        void _handleSaveButton()
        {
            _save();
        }

        void _save()
        {
            // Each non-empty line becomes its whitespace-separated tokens, so "T1 1234" and
            // "T2<tab>5678" give [T1, 1234] and [T2, 5678]. Only the first two tokens are used,
            // which means a tour title cannot contain a space.
            ImmutableArray<string[]> lines = _lastText.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)).ToImmutableArray();
            // Starts as a delegate over Events.Empty. Each SetShopAssignment call replaces it
            // through its out argument, and whichever delegate is held at the end gets invoked.
            RolloutSpecialEventDelegate eventDelegate = new RolloutSpecialEventDelegate(Events.Empty);
            foreach (string[] line in lines)
            {
                // A whitespace-only line survives the first Split but yields zero tokens after
                // Trim, so this check skips it.
                if (line.Length >= 1)
                {
                    TourTitle tourname = new TourTitle(line[0].Trim());
                    RolloutTour? tour = _parent.Context.Rollout.Tours.EnumerateRaw().FirstOrDefault(t => t.Title == tourname);
                    if (tour == null)
                    {
                        tour = RolloutTour.Create(_parent.Context.Rollout);
                        tour.SetTitle(tourname);
                        _parent.Context.Rollout.Tours.AddTour(tour);
                        tour.IsLocked = true;
                        var new_tour_id = tour.tour_id;
                        // For a freshly created tour, any shop that already reports an assignment
                        // to the new tour id is reset to an empty tour and starting point. This
                        // happens before the second pass assigns shops.
                        foreach (var loop_shop in tour.Rollout.Shops)
                        {
                            if (loop_shop.HasShopAssignment(new_tour_id))
                            {
                                loop_shop.SetShopAssignment(TourplannerTourIdentifier.Empty, TourplannerStartingpointIdentifier.Empty, AssignmentSource.HARDCODED, out eventDelegate);
                            }
                        }
                        tour.Save();
                    }
                }
            }
            // This pass runs after every missing tour exists, so the title lookup finds both
            // existing and newly created tours. A shop whose external id matches nothing is
            // skipped. If a shop appears on several lines, the last of those lines sets its tour
            // last.
            foreach (string[] line in lines)
            {
                if (line.Length >= 1)
                {
                    TourTitle tourname = new TourTitle(line[0].Trim());
                    RolloutTour? tour = _parent.Context.Rollout.Tours.EnumerateRaw().FirstOrDefault(t => t.Title == tourname);
                    if (tour != null)
                    {
                        if (line.Length >= 2)
                        {
                            var shop_ext_id1 = line[1].Trim();
                            var shop = _parent.Context.Rollout.Shops.FirstOrDefault(s => s.shop_ext_id1 == shop_ext_id1);
                            if (shop != null)
                                shop.SetShopAssignment(tour.tour_id, TourplannerStartingpointIdentifier.Empty, AssignmentSource.HARDCODED, out eventDelegate);
                        }
                    }
                }
            }
            eventDelegate.Invoke();
        }

        void _setExcelText(string value)
        {
            // A null value becomes empty, and removing '\r' leaves '\n' as the only line break
            // _save must split on.
            value = (value ?? string.Empty).Replace("\r", "");
            _lastText = value;
        }
    }
}

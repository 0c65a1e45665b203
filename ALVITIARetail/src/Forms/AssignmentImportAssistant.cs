/*
 * Drives a four-page wizard that imports tour-to-shop assignments from an Excel file: start,
 * choose file, review, import. The nested pages share state through the owning assistant. The
 * chooser stores the path of a snapshot copy of the picked file. The review page parses that file
 * on a background task and records the answer to the remove-existing question. The import page
 * hands the parse result to RolloutImportService. Each page's validation reads this shared state,
 * so every change is followed by Refresh, and UI updates from background work are posted to the
 * main thread.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Retail.Tourplanner.Services;
using ALVITIA.Standard;
using Xamarin.Forms;
using static ALVITIA.Retail.Tourplanner.Services.RolloutImportService;

namespace ALVITIA.Forms
{
    public sealed class AssignmentImportAssistant : AssistantControl<AssignmentImportAssistant>
    {
        /// <summary>
        /// Target context passed to ImportExcel on the last page; it is only read there.
        /// </summary>
        private readonly TourplannerContext _context;
        /// <summary>
        /// Path of the snapshot copy returned by RolloutImportService, not of the file the user
        /// picked; null until a file is chosen, and null if the service is not available.
        /// </summary>
        private string _excel_filepath;
        /// <summary>
        /// Written on a worker thread by BeforeImportPage and read by both later pages; reset to
        /// null each time the review page loads.
        /// </summary>
        private ParsedResultAssignment _parse_result;
        /// <summary>
        /// Null means the user has not answered yet, which blocks BeforeImportPage validation; the
        /// import page treats null as false.
        /// </summary>
        private bool? _option_remove_existing_assignments;

        public AssignmentImportAssistant(IWindowContext window_context, TourplannerContext context) : base(window_context, "Excel-Import")
        {
            _context = context;
        }

        /// <summary>
        /// Builds the pages, chains them with LinkNext so Next moves start, choose file, review,
        /// import, and registers them in that same order.
        /// </summary>
        protected override void _initPages()
        {
            var page_start = new StartPage(_window_context);
            var page_choose_file = new ChooseFilePage(_window_context);
            var page_before_import = new BeforeImportPage(_window_context);
            var page_during_import = new DuringImportPage(_window_context);

            page_start.LinkNext(page_choose_file);
            page_choose_file.LinkNext(page_before_import);
            page_before_import.LinkNext(page_during_import);
            AddPage(page_start);
            AddPage(page_choose_file);
            AddPage(page_before_import);
            AddPage(page_during_import);
        }

        protected override void _handleCancel()
        {

        }

        protected override void _handleFinish()
        {

        }

        public class StartPage : AssistantStartPageControl<AssignmentImportAssistant>
        {
            public StartPage(IWindowContext window_context) : base(window_context)
            {
                SetTitleText("Excel-Import");
                SetContentText("Klicken Sie auf \"Weiter\", um Zuordnungen zwischen Touren und Shops aus einer Excel-Datei zu importieren.");
            }
        }

        public class ChooseFilePage : AssistantDataPageControl<AssignmentImportAssistant>
        {
            private readonly Grid _layout;
            private readonly TextEditControl _textedit_path;

            public ChooseFilePage(IWindowContext window_context) : base(window_context)
            {
                SetTitleText("Excel-Datei auswählen");

                _layout = new Grid
                {
                    RowSpacing = 10,
                    ColumnSpacing = 10,
                    Padding = 10
                };
                // One fixed-height row holds label, read-only path box and browse button in three
                // columns: auto width, the remaining width, and 120 units.
                _layout.RowDefinitions.Add(new RowDefinition { Height = 20 });

                _layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                _layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                _layout.ColumnDefinitions.Add(new ColumnDefinition { Width = 120 });

                var text_path = new TextControl(_window_context)
                {
                    Text = "Datei:",
                    FontSize = 12,
                    HorizontalTextAlignment = TextAlignment.Start
                };

                _textedit_path = new TextEditControl(_window_context)
                {
                    Text = "",
                    FontSize = 12,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                // The box only displays the chosen file; validation reads _excel_filepath, never
                // this text.
                Properties.DeclarationScope.IsEnabled[_textedit_path] = false;

                var button_choose = new TextButton(_window_context)
                {
                    Text = "Durchsuchen...",
                    ClickedCommand = new Command(() => _handleChoose())
                };

                _layout.Children.Add(text_path, 0, 0);
                _layout.Children.Add(_textedit_path, 1, 0);
                _layout.Children.Add(button_choose, 2, 0);

                SetContentView(_layout);
            }

            /// <summary>
            /// Next is allowed only once a snapshot path exists and the file is still on disk; any
            /// exception from the check counts as invalid and is logged as a warning.
            /// </summary>
            protected override bool _handleValidate()
            {
                try
                {
                    return _assistant._excel_filepath != null && File.Exists(_assistant._excel_filepath);
                }
                catch (Exception e)
                {
                    Log.Warning(e);
                    return false;
                }
            }

            /// <summary>
            /// Opens the read-file dialog; the result callback posts all UI work to the main
            /// thread.
            /// </summary>
            private void _handleChoose()
            {
                var dialog_parameters = new ReadFileDialogParameters(_window_context)
                {
                    Title = "Excel-Datei auswählen",
                    HandleResult = res =>
                    {
                        try
                        {
                            // A null result leaves the previous path and text unchanged.
                            if (res != null)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // Only a FileStream exposes a name to show; other stream types
                                    // leave the box text as it was.
                                    if (res is FileStream fs) _textedit_path.Text = fs.Name;
                                });
                                // Copies the stream via MakeSnapshotOfFile under a name built from
                                // the current local timestamp, and the returned path becomes the
                                // assistant's file path; if the service is not registered the path
                                // becomes null and validation fails.
                                _assistant._excel_filepath = Wrapper.Get<RolloutImportService>()
                                    ?.MakeSnapshotOfFile(res, "Import", $"Tour-Shop-Zuordnungen {UnixTimestamp.Now.FormatLocal("", "")}.xlsx");
                            } 
                        }
                        catch (Exception e)
                        {
                            // Errors are logged and shown to the user instead of escaping the
                            // dialog callback.
                            Log.Fatal(e);
                            Dialogs.OpenMessageBox(_window_context, e);
                        }
                        finally
                        {
                            // Runs after success, failure or a null result, so Next always
                            // re-evaluates _handleValidate.
                            Device.BeginInvokeOnMainThread(() => _assistant.Refresh());
                        }
                    }
                };
                Dialogs.OpenReadFileDialog(dialog_parameters);
            }
        }

        /// <summary>
        /// Parses the chosen file when shown, summarises the result and asks whether the tours'
        /// existing assignments should be removed before import.
        /// </summary>
        public class BeforeImportPage : AssistantDataPageControl<AssignmentImportAssistant>
        {
            private readonly Grid _layout;
            private readonly TextControl _text;
            private readonly TextControl _label_remove_existing_assignments;
            private readonly TriStateControl _button_remove_existing_assignments;

            public BeforeImportPage(IWindowContext window_context) : base(window_context)
            {
                SetTitleText("Import überprüfen");

                _layout = new Grid
                {
                    RowSpacing = 10,
                    ColumnSpacing = 10,
                    Padding = 10
                };
                // Row 0 takes the remaining height for the summary spanning both columns; row 1
                // holds the question label and a 140-wide tri-state control.
                _layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                _layout.RowDefinitions.Add(new RowDefinition { Height = 24 });
                _layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                _layout.ColumnDefinitions.Add(new ColumnDefinition { Width = 140 });

                _text = new TextControl(_window_context)
                {
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Start
                };
                Grid.SetRow(_text, 0);
                Grid.SetColumn(_text, 0);
                Grid.SetColumnSpan(_text, 2);
                _layout.Children.Add(_text);

                _label_remove_existing_assignments = new TextControl(_window_context)
                {
                    Text = "Bisherige Zuordnungen der Touren entfernen?",
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(_label_remove_existing_assignments, 1);
                Grid.SetColumn(_label_remove_existing_assignments, 0);
                _layout.Children.Add(_label_remove_existing_assignments);

                _button_remove_existing_assignments = new TriStateControl(_window_context)
                {
                    ValueChangedCommand = new Command<bool?>(v => _handleSetOptionRemoveExistingAssignments(v))
                };
                Grid.SetRow(_button_remove_existing_assignments, 1);
                Grid.SetColumn(_button_remove_existing_assignments, 1);
                _layout.Children.Add(_button_remove_existing_assignments);

                Properties.BindingProperties.SetMaster(_label_remove_existing_assignments, _button_remove_existing_assignments, Properties.MasterSlaveRelationshipType.EnabledAndVisibleAndDate);

                SetContentView(_layout);
            }

            private void _setOptionsVisible(bool value)
            {
                // Shows or hides the question and its control together; they stay hidden until a
                // parse succeeds.
                Properties.DeclarationScope.IsVisible[new BindableObject[] { _label_remove_existing_assignments, _button_remove_existing_assignments }] = value;
            }

            /// <summary>
            /// Stores the answer on the assistant and refreshes so validation sees it; setting it
            /// back to null blocks Next again.
            /// </summary>
            private void _handleSetOptionRemoveExistingAssignments(bool? value)
            {
                _assistant._option_remove_existing_assignments = value;
                _assistant.Refresh();
            }

            /// <summary>
            /// Each visit starts fresh: the previous parse result and answer are cleared and the
            /// control reset before parsing again, so coming back after choosing another file
            /// cannot reuse stale data.
            /// </summary>
            protected override void _handleLoad()
            {
                _assistant._parse_result = null;
                _assistant._option_remove_existing_assignments = null;
                _button_remove_existing_assignments.Value = null;
                Device.BeginInvokeOnMainThread(() =>
                {
                    _assistant.Refresh();
                    _text.Text = "please wait...";
                    _setOptionsVisible(false);
                });
                // Parsing runs on a worker task that is not awaited, so the page returns at once
                // and the UI stays responsive.
                Tasks.Forget(Task.Run(() =>
                {
                    var service = Wrapper.Get<RolloutImportService>();
                    // The result is stored on the assistant before any UI update; a null result is
                    // reported as an invalid file.
                    var p = _assistant._parse_result = service.ParseExcel(_window_context, _assistant._excel_filepath);
                    if (p != null)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _assistant.Refresh();
                            // Counts distinct shop ids and tour titles; e.g. rows (S1,T1),
                            // (S1,T2), (S2,T1) give 3 assignments, 2 shops and 2 tours.
                            _text.Text = $"Es wurden {p.Rows.Length} Zuordnungen gefunden. \n" +
                                $"Anzahl Shops: {p.Rows.Select(r => r.shop_ext_id1).Distinct().Count()} \n" +
                                $"Anzahl Touren: {p.Rows.Select(r => r.tour_title).Distinct().Count()}";
                            _setOptionsVisible(true);
                        });
                    } 
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _assistant.Refresh();
                            _text.Text = "Die angegebene Datei ist ungültig.";
                            _setOptionsVisible(false);
                        });
                    }
                }));
            }

            /// <summary>
            /// Next requires a parse result with at least one row and an explicit answer; an empty
            /// sheet or an unanswered question keeps the page blocked.
            /// </summary>
            protected override bool _handleValidate()
            {
                try
                {
                    return _assistant._parse_result != null && _assistant._parse_result.Rows.Length > 0 &&
                        _assistant._option_remove_existing_assignments.HasValue;
                }
                catch (Exception e)
                {
                    Log.Warning(e);
                    return false;
                }
            }
        }

        /// <summary>
        /// Runs the import once shown, drives the progress bar and lists any errors afterwards.
        /// </summary>
        public class DuringImportPage : AssistantDataPageControl<AssignmentImportAssistant>
        {
            private readonly Grid _layout;
            private readonly TextControl _text;
            private readonly ProgressBar _progressbar;
            private bool _is_done;

            public DuringImportPage(IWindowContext window_context) : base(window_context)
            {
                SetTitleText("Import durchführen");

                _layout = new Grid
                {
                    RowSpacing = 10,
                    ColumnSpacing = 10,
                    Padding = 10
                };
                // The message fills the height; the progress bar sits in a fixed 10-high row below
                // it.
                _layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                _layout.RowDefinitions.Add(new RowDefinition { Height = 10 });
                _layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                _text = new TextControl(_window_context)
                {
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Start
                };
                Grid.SetRow(_text, 0);
                Grid.SetColumn(_text, 0);
                _layout.Children.Add(_text);

                _progressbar = new ProgressBar();
                Grid.SetRow(_progressbar, 1);
                Grid.SetColumn(_progressbar, 0);
                _layout.Children.Add(_progressbar);

                SetContentView(_layout);
            }

            protected override void _handleLoad()
            {
                // Cleared on each load so Finish stays blocked until this run's import has
                // returned.
                _is_done = false;
                Device.BeginInvokeOnMainThread(() =>
                {
                    _assistant.Refresh();
                    _text.Text = "please wait...";
                });
                Tasks.Forget(Task.Run(() =>
                {
                    var service = Wrapper.Get<RolloutImportService>();
                    // Reuses the parse result from the review page; null is reported as an invalid
                    // file.
                    var p = _assistant._parse_result;
                    if (p != null)
                    {
                        // Hooks progress reporting and copies the user's answer onto the parse
                        // result before ImportExcel gets it; a null answer becomes false, keeping
                        // existing assignments.
                        p.SendProgress = _handleProgress;
                        p.option_remove_existing_assignments = _assistant._option_remove_existing_assignments ?? false;

                        // Runs synchronously on this worker thread; if it throws, _is_done stays
                        // false and no summary is shown.
                        service.ImportExcel(p, _assistant._context);
                        // The count reported is the number of parsed rows, followed by whether
                        // existing assignments were removed or kept.
                        var msg = $"Es wurden {p.Rows.Length} Zuordnungen importiert.";

                        msg += p.option_remove_existing_assignments
                            ? "\n\nBereits bestehende Zuordnungen wurden entfernt."
                            : "\n\nBereits bestehende Zuordnungen wurden beibehalten.";

                        // Each error from the parse result goes on its own line beneath a heading.
                        if (p.Errors.Count > 0)
                        {
                            msg += "\n\nFehler: \n";
                            foreach (var error in p.Errors)
                            {
                                msg += "\n" + error;
                            }
                        }

                        // Set before posting the message, so the refresh on the main thread
                        // already lets Finish through.
                        _is_done = true;

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _assistant.Refresh();
                            _text.Text = msg;
                        });
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _assistant.Refresh();
                            _text.Text = "Die angegebene Datei ist ungültig.";
                        });
                    }
                }));
            }

            /// <summary>
            /// Maps the value into 0..1 relative to min and max; e.g. min 0, max 200, value 50
            /// gives 0.25. The span is floored at 1, so a span of 0 divides by 1 instead of zero.
            /// </summary>
            private void _handleProgress((double min, double max, double value) obj)
            {
                Device.BeginInvokeOnMainThread(() => _progressbar.Progress = (obj.value - obj.min) / Math.Max(1, obj.max - obj.min));
            }

            /// <summary>
            /// True only after ImportExcel has returned on this visit.
            /// </summary>
            protected override bool _handleValidate()
            {
                return _is_done;
            }
        }
    }
}

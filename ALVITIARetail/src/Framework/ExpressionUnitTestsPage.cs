/*
 * Runs the expression tests from the "tests" script each time the page appears, and shows one
 * colored result card per test below a progress bar and a message line. WhenAppeared starts
 * _runTestsAsync as a background task. That method runs the tests one at a time off the main
 * thread and hands each UI change (clearing the list, setting progress, adding a card, showing
 * error text) to the main thread through MainThread.Of(_wrapper). A generation counter lets a
 * newer run take over from an older one that is still in progress. An exception during a run ends
 * up as text in the message line.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.AppEnvironment;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class ExpressionUnitTestsPage : PageControl, IPermissionsDisable
    {
        /// <summary>
        /// Invoked at the start of every test run, and the tests script is loaded into the context
        /// returned for that run.
        /// </summary>
        private readonly Func<ExpressionContextBase> _context_func;

        /// <summary>
        /// Page content: the progress bar, then the message text, then a scrollable stack that
        /// receives one TestResultControl per test.
        /// </summary>
        private readonly StackLayout _layout;
        private readonly StackLayout _layout_testresults;
        private readonly TextControl _text_result_message;
        private readonly ProgressBar _progress_execution;

        public ExpressionUnitTestsPage(IWindowContext window_context, Func<ExpressionContextBase> context_func) :
            base(window_context, "Expression Tests")
        {
            _context_func = context_func;
            try
            {
                _layout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(10),
                };
                _layout_testresults = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };
                _progress_execution = new ProgressBar();

                _text_result_message = new TextControl(window_context) { LineBreakMode = LineBreakMode.WordWrap};

                _layout.Children.Add(_progress_execution);
                _layout.Children.Add(_text_result_message);
                _layout.Children.Add(new ScrollView { Content = _layout_testresults });

                Content = _layout;
            }
            catch (Exception e)
            {
                // Errors while building the layout are logged and shown in a message box instead
                // of leaving the constructor, so in that case Content is not set.
                Log.Error(e);
                Dialogs.OpenMessageBox(_window_context, e);
            }
        }

        /// <summary>
        /// Card for one TestResult: a four-column grid, with two star columns around two 10-unit
        /// columns, inside a padded container whose color depends on success.
        /// </summary>
        public sealed class TestResultControl : ContentView
        {
            private readonly IWindowContext _window_context;
            private readonly TestResult _test_result;

            public TestResultControl(IWindowContext window_context, TestResult test_result)
            {
                _window_context = window_context;
                _test_result = test_result;

                var layout = new Grid
                {
                    Padding = new Thickness(10),
                    Margin = new Thickness(0),
                    BackgroundColor = Color.FromHex("#E4E4E4"),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto},
                        new RowDefinition { Height = GridLength.Auto},
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                        new ColumnDefinition { Width = new GridLength(10, GridUnitType.Absolute)},
                        new ColumnDefinition { Width = new GridLength(10, GridUnitType.Absolute)},
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                    }
                };
                var test_name_control = new TextControl(window_context)
                {
                    Text = _test_result.TestExpression.TestName,
                    LineBreakMode = LineBreakMode.WordWrap,
                };
                Grid.SetRow(test_name_control, 0);
                Grid.SetColumn(test_name_control, 0);
                Grid.SetRowSpan(test_name_control, 1);
                // The test name spans all four columns of the first row.
                Grid.SetColumnSpan(test_name_control, 4);

                layout.Children.Add(test_name_control);

                // The status line comes first, then an empty line, then one error per line; a
                // failed test with errors a and b reads "Test failed.", an empty line, then a and
                // b on separate lines.
                var result_string = _test_result.WasSuccessful ? "Test succeeded." : "Test failed.";
                result_string += "\n\n";
                result_string += _test_result.Errors.Join("\n");

                var error_message_control = new TextControl(window_context)
                {
                    Text = result_string,
                    LineBreakMode = LineBreakMode.WordWrap
                }.Also(it =>
                {
                    Grid.SetRow(it, 1);
                    Grid.SetColumn(it, 0);
                    Grid.SetRowSpan(it, 1);
                    Grid.SetColumnSpan(it, 4);
                });

                layout.Children.Add(error_message_control);

                // The local helpers differ only in column span and text alignment; each adds its
                // control to the grid itself, so the callers below ignore the returned control.
                TextControl add_actual_code(string code, int row, int column)
                {
                    return new TextControl(_window_context)
                    {
                        Text = code,
                        LineBreakMode = LineBreakMode.WordWrap,
                    }.Also(it =>
                    {
                        Grid.SetRow(it, row);
                        Grid.SetColumn(it, column);
                        Grid.SetRowSpan(it, 1);
                        Grid.SetColumnSpan(it, 2);
                        layout.Children.Add(it);
                    });
                }

                TextControl add_expected_code(string code, int row, int column)
                {
                    return new TextControl(_window_context)
                    {
                        Text = code,
                        LineBreakMode = LineBreakMode.WordWrap,
                    }.Also(it =>
                    {
                        Grid.SetRow(it, row);
                        Grid.SetColumn(it, column);
                        Grid.SetRowSpan(it, 1);
                        Grid.SetColumnSpan(it, 2);
                        layout.Children.Add(it);
                    });
                }
                TextControl add_test_operator(string test_operator, int row, int column)
                {
                    return new TextControl(window_context)
                    {
                        Text = test_operator,
                        LineBreakMode = LineBreakMode.WordWrap,
                        HorizontalTextAlignment = TextAlignment.Center,
                    }.Also(it =>
                    {
                        Grid.SetRow(it, row);
                        Grid.SetColumn(it, column);
                        Grid.SetRowSpan(it, 1);
                        Grid.SetColumnSpan(it, 2);
                        layout.Children.Add(it);
                    });
                }
                TextControl add_actual(string value, int row, int column)
                {
                    return new TextControl(_window_context)
                    {
                        Text = value,
                        LineBreakMode = LineBreakMode.WordWrap,
                    }.Also(it =>
                    {
                        Grid.SetRow(it, row);
                        Grid.SetColumn(it, column);
                        Grid.SetRowSpan(it, 1);
                        Grid.SetColumnSpan(it, 1);
                        layout.Children.Add(it);
                    });
                }
                TextControl add_expected(string value, int row, int column)
                {
                    return new TextControl(_window_context)
                    {
                        Text = value,
                        LineBreakMode = LineBreakMode.WordWrap,
                    }.Also(it =>
                    {
                        Grid.SetRow(it, row);
                        Grid.SetColumn(it, column);
                        Grid.SetRowSpan(it, 1);
                        Grid.SetColumnSpan(it, 1);
                        layout.Children.Add(it);
                    });
                }

                // Row 2 puts the actual code across columns 0 and 1 and the expected code across
                // columns 2 and 3.
                add_actual_code(_test_result.BodyActualCode, 2, 0);
                add_expected_code(_test_result.BodyExpectedCode, 2, 2);

                // Row 3 centers the operator over the two narrow middle columns, between the
                // actual value in column 0 and the expected value in column 3.
                add_test_operator(_test_result.TestExpression.TestOperator, 3, 1);
                add_actual(_test_result.ValueActualFormatted, 3, 0);
                add_expected(_test_result.ValueExpectedFormatted, 3, 3);

                var container = new ContentView
                {
                    Padding = new Thickness(5),
                    BackgroundColor = _test_result.WasSuccessful ? Color.FromHex("#1dab61") : Color.FromHex("#ab1d67"),
                    Content = layout
                };

                Content = container;

                Margin = new Thickness(0, 5, 0, 5);
            }
        }

        /// <summary>
        /// _lock guards only the increment of _current_generation; each run keeps the value it
        /// produced and treats any later change as cancellation.
        /// </summary>
        private readonly object _lock = new object();
        private long _current_generation = 0;

        protected override void WhenAppeared()
        {
            base.WhenAppeared();
            // The tests run on the thread pool and the task is not awaited, so appearing returns
            // at once; each appearance starts a new run that supersedes any earlier one.
            Task.Run(async () =>
            {
                await _runTestsAsync();
            }).Forget();
        }

        private async Task _runTestsAsync()
        {
            long my_generation;
            lock(_lock)
            {
                my_generation = ++_current_generation;
            }
            // Checked before each test and again inside the main-thread callback before a card is
            // added. A superseded run therefore stops after its current test and never adds a card
            // to a list that a newer run has just cleared.
            bool _is_cancelled() => my_generation != _current_generation;
            try
            {
                if (_is_cancelled()) return;
                var context = _context_func();
                // Only the script named tests is loaded here, while the expression list page loads
                // every script.
                context.LoadScriptIfNotLoaded((ScriptName)"tests");
                var tests = context.GetTests().ToImmutableArray();

                // The result stack belongs to the UI, so it is cleared on the main thread, and
                // progress is reset before the first test runs.
                await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(() =>
                {
                    _layout_testresults.Children.Clear();
                });
                await _setProgressAsync(0);
                for (var i = 0; i < tests.Length; i++)
                {
                    var t = tests[i];
                    if (_is_cancelled()) break;
                    // Each test finishes before the next one starts, so cards appear in the order
                    // GetTests returned the tests.
                    var result = await t.RunAsync(context);
                    var test_result_control = new TestResultControl(this._window_context, result);

                    // Progress is the fraction done after this test: with 4 tests it reads 0.25,
                    // 0.5, 0.75 and then 1.0; with no tests the loop is skipped and it stays at 0.
                    await _setProgressAsync((i + 1)/(double) tests.Length);
                    await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(() =>
                    {
                        if (_is_cancelled()) return;
                       _layout_testresults.Children.Add(test_result_control);
                    });
                }
            }
            catch (Exception e)
            {
                // A failure while loading, running a test or dispatching to the main thread ends
                // the run and shows the exception's full text in the message line; cards already
                // added stay in place.
                await _setResultMessageAsync($"{e}");
            }
        }

        private async Task _setResultMessageAsync(string value)
        {
            await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(() =>
            {
                // A null message becomes empty text.
                _text_result_message.Text = value ?? string.Empty;
            });
        }

        private async Task _setProgressAsync(double value)
        {
            await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(() =>
            {
                _progress_execution.Progress = value;
            });
        }
    }
}

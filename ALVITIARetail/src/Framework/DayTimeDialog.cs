/*
 * Builds a dialog around a DayTimeLayout, with a bottom row of start and stop hour select boxes
 * and an OK button that closes it. The visible range starts at hour 6 and ends at the last entry
 * of Fullhour.All. Load keeps the given DayTimeData and passes it to the layout. When the dialog
 * disappears, Done is raised with that same stored object, so Load must be called first or the
 * handlers receive null.
 */
namespace ALVITIA.Framework
{
    using System;
    using System.Linq;
    using Xamarin.Forms;

    using ALVITIA.Forms;

    /// <summary>
    /// The daytime dialog class.
    /// </summary>
    public class DayTimeDialog : DialogControl, IPermissionsDisable
    {
        /// <summary>
        /// The root layout.
        /// </summary>
        private readonly StackLayout layout_root;

        /// <summary>
        /// The bottom layout.
        /// </summary>
        private readonly StackLayout layout_bottom;

        /// <summary>
        /// The daytime layout.
        /// </summary>
        private readonly DayTimeLayout layout_daytime;

        /// <summary>
        /// The daytime data property.
        /// </summary>
        private DayTimeData data;

        /// <summary>
        /// Gets or set a callback when the dialog is done.
        /// </summary>
        public EventHandler<DayTimeDialogEventArgs> Done;

        /// <summary>
        /// Initialize a new instance of the <see cref="DayTimeDialog"/> class.
        /// </summary>
        /// <param name="window_context">The window context.</param>
        /// <param name="title">The title.</param>
        public DayTimeDialog(IWindowContext window_context, string title) : base(window_context, title)
        {
            // Any exception while building the controls is caught below, so construction never
            // throws to the caller.
            try
            {
                // Gives the dialog content right away, so if building fails before the real layout
                // is assigned, this empty label is what gets shown.
                Content = new Label();

                // The root stacks the daytime grid above the fixed-height bottom row.
                layout_root = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Padding = 10,
                };

                // Daytime layout.
                layout_daytime = new DayTimeLayout(window_context)
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    RangeStart = new Fullhour { Value = 6 },
                    RangeStop = Fullhour.All.LastOrDefault(),
                };

                // Daytime selection layout.
                layout_bottom = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Fill,
                    HeightRequest = 28,
                    Orientation = StackOrientation.Horizontal,
                };

                // Daytime start selection.
                var select_time_start = new SelectBox(window_context)
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 32,
                    Source = OptionSource.Create(() => Fullhour.All.Take(23).Select(h => Option.From(h.Value, h.FormatLocal(_wrapper, false)))),
                    SelectedOption = Option.From(layout_daytime.RangeStart.Value, layout_daytime.RangeStart.FormatLocal(_wrapper, false)),
                    OptionSelectedCommand = new Command<OptionSelectedEventArgs>(e => 
                    {
                        // A start after the current stop is ignored and the layout keeps its
                        // range; a start equal to the stop is accepted. For example, with the stop
                        // at 20, picking 21 changes nothing, while picking 20 gives a one-hour
                        // range.
                        if((int)e.NewOptionKey > layout_daytime.RangeStop.Value)
                        {
                            // The select box's own selection is not reset here, so it can show a
                            // value the layout did not take.
                            return;
                        }
                        else 
                        { 
                            // A new Fullhour is built from the chosen key instead of reusing the
                            // option, so the range comes from the integer value alone.
                            layout_daytime.RangeStart = new Fullhour { Value = (int)e.NewOptionKey };
                        }
                    }),
                };

                // Daytime stop selection.
                var select_time_stop = new SelectBox(window_context)
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 28,
                    Source = OptionSource.Create(() => Fullhour.All.Skip(2).Select(h => Option.From(h.Value, h.FormatLocal(_wrapper, false)))),
                    SelectedOption = Option.From(layout_daytime.RangeStop.Value, layout_daytime.RangeStop.FormatLocal(_wrapper, false)),
                    OptionSelectedCommand = new Command<OptionSelectedEventArgs>(e =>
                    {
                        // Mirrors the start check: a stop before the current start is ignored, and
                        // a stop equal to the start is accepted.
                        if ((int)e.NewOptionKey < layout_daytime.RangeStart.Value)
                        {
                            return;
                        }
                        else 
                        { 
                            // Changing the stop only widens or narrows the shown range; the
                            // DayTimeData passed to Load is not touched here.
                            layout_daytime.RangeStop = new Fullhour { Value = (int)e.NewOptionKey }; 
                        }
                    }),
                };

                // Daytime resolution selection.
                var select_daytime_resolution = new SelectBox(window_context)
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 28,
                    Source = OptionSource.Create(() => new[]
            {
                        Option.From(1, "#daytime resolution half hour"),
                        Option.From(2, "#daytime resolution full hour")
                    }),
                    SelectedOption = Option.From(1, "#daytime resolution half hour"),
                    OptionSelectedCommand = new Command<OptionSelectedEventArgs>(e =>
                    {
                    })
                };

                // The buttom layout children.
                layout_bottom.Children.Add(new TextControl(window_context) { Text = "#daytime show range".Translate(), HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 32 });
                // Start comes before stop in the horizontal row, so they read left to right as a
                // from-to pair.
                layout_bottom.Children.Add(select_time_start);
                layout_bottom.Children.Add(select_time_stop);
                // OK only closes the dialog; the result reaches the caller through the Disappeared
                // handler, not through this command.
                layout_bottom.Children.Add(new TextButton(window_context)
                {
                    ColorType = ColorType.Accent,
                    HorizontalOptions = LayoutOptions.Fill,
                    HeightRequest = 32,
                    Text = "OK",
                    ClickedCommand = new Command(() => CloseDialog()),
                });

                // The root layout children.
                layout_root.Children.Add(layout_daytime);
                layout_root.Children.Add(layout_bottom);
                // Replaces the placeholder label only after every child has been added.
                Content = layout_root;

                // Hooking Disappeared means Done fires on every kind of close, not just OK.
                Disappeared.Add(0, () => 
                { 
                    // The event carries the reference stored by Load, so handlers see any changes
                    // the layout made to that object; without a prior Load, Data is null.
                    this.Done?.Invoke(this, new DayTimeDialogEventArgs(data)); 
                });
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // The error goes to the user as a message box, built on the dialog's own window
                // context.
                Dialogs.OpenMessageBox(_window_context, ex);
            }
        }

        /// <summary>
        /// Loads the dialog with data.
        /// </summary>
        /// <param name="data">The data to load.</param>
        public void Load(DayTimeData data)
        {
            // The data is stored before it goes to the layout, so the Disappeared handler raises
            // Done with this same instance.
            this.data = data;
            // The layout gets the same object, so edits made in it are what Done later reports.
            this.layout_daytime.Load(data);
        }
    }
}

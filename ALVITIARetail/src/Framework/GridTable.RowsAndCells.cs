/*
 * Defines the row and cell objects a grid table is built from, plus a panel showing network
 * throughput. A row collects cells, or plain views it wraps into cells, in a queue. Once it has a
 * parent table, it drains them into that table, numbering columns left to right and raising the
 * table's column count as needed. Each cell reports a simplified width and height taken from its
 * content's explicit size request, falling back to the minimum request. NetworkSpeedControl polls
 * a transfer log service about once a second on a background task and posts text updates to the
 * main thread; generation counters let it stop that loop and its speed tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    /// <summary>
    /// The ContentProperty attribute sends child elements written inside a row in XAML to
    /// AutoDetect, so each markup child becomes a queued cell.
    /// </summary>
    [ContentProperty(nameof(AutoDetect))]
    public class GridRow
    {
        private readonly IWindowContext _window_context;

        /// <summary>
        /// Table this row feeds; while it is null, added cells stay in queue until it is set and
        /// PushToParent runs again.
        /// </summary>
        internal GridTable parent;

        /// <summary>
        /// Next column index to hand out; it grows by one per pushed cell and is never reset, so a
        /// later push continues after the last cell.
        /// </summary>
        internal int countColumns;

        public int RowIndex { get; set; }

        /// <summary>
        /// Cells waiting to be handed to parent, in the order they were added.
        /// </summary>
        internal Queue<GridCell> queue = new Queue<GridCell>();
        /// <summary>
        /// Every cell already handed to parent, in column order.
        /// </summary>
        internal List<GridCell> pushed = new List<GridCell>();

        public GridRow(IWindowContext window_context)
        {
            _window_context = window_context;
        }

        /// <summary>
        /// Children go through AutoDetect in order, so once pushed the first child gets column 0,
        /// the second column 1, and so on.
        /// </summary>
        public void SetContentFromXaml(params View[] children)
        {
            foreach (var child in children)
            {
                AutoDetect = child;
            }
        }

        /// <summary>
        /// Write-only: a GridCell is queued as it is, any other View is wrapped in a new GridCell
        /// as its Content, and any other value, null included, is ignored. A queued value is pushed
        /// straight away if a parent exists.
        /// </summary>
        public object AutoDetect
        {
            set
            {
                if (value is GridCell gridcell)
                {
                    queue.Enqueue(gridcell);
                    PushToParent();
                    return;
                }
                if (value is View view)
                {
                    var cell = new GridCell(_window_context) { Content = view };
                    queue.Enqueue(cell);
                    PushToParent();
                    return;
                }
            }
        }

        /// <summary>
        /// Does nothing without a parent, leaving cells queued. Example: a row with RowIndex 2 and
        /// three queued cells gives them columns 0, 1 and 2 and lifts parent.countColumns to at
        /// least 3. A cell with ColumnSpan 2 still advances countColumns by only one.
        /// </summary>
        public void PushToParent()
        {
            if (parent != null)
            {
                while (queue.Count > 0)
                {
                    var cell = queue.Dequeue();
                    // Overwrites any row index the cell already had, including one set from XAML.
                    cell.RowIndex = RowIndex;
                    cell.ColumnIndex = countColumns;

                    countColumns++;
                    // Keeps the table's column count at the widest row pushed so far.
                    parent.countColumns = Math.Max(parent.countColumns, countColumns);

                    parent.InternalAdd(cell);
                    pushed.Add(cell);
                }
            }
        }

        /// <summary>
        /// Takes the same path as XAML content, so cells added in code are numbered the same way.
        /// </summary>
        public void Add(GridCell cell)
        {
            AutoDetect = cell;
        }
    }

    public class GridCell : ContentView
    {
        private readonly IWindowContext _window_context;

        public int RowIndex { get; set; }

        public int ColumnIndex { get; set; }

        /// <summary>
        /// Spans default to one row and one column; nothing in this file reads them.
        /// </summary>
        public int RowSpan { get; set; } = 1;

        public int ColumnSpan { get; set; } = 1;

        /// <summary>
        /// Width for simplified layout: content implementing ISimplifiedMeasureControl decides;
        /// otherwise an explicit WidthRequest is used, then MinimumWidthRequest; no content gives
        /// 0.
        /// </summary>
        public virtual double SimplifiedMeasureWidth
        {
            get
            {
                if (Content != null)
                {
                    if (Content is ISimplifiedMeasureControl simplemeasure)
                    {
                        return simplemeasure.SimplifiedMeasureWidth;
                    }
                    // Xamarin.Forms uses -1 for an unset request, so only a value more than 1 away
                    // from -1 counts as explicit: 120 is returned, while -1 or -0.5 fall through
                    // to the minimum.
                    if (Math.Abs(Content.WidthRequest - -1) > 1.0)
                    {
                        return Content.WidthRequest;
                    }
                    return Content.MinimumWidthRequest;
                }
                return 0;
            }
        }

        /// <summary>
        /// Same order as the width: the content's own measure, then an explicit HeightRequest, then
        /// MinimumHeightRequest, then 0.
        /// </summary>
        public virtual double SimplifiedMeasureHeight
        {
            get
            {
                if (Content != null)
                {
                    if (Content is ISimplifiedMeasureControl simplemeasure)
                    {
                        return simplemeasure.SimplifiedMeasureHeight;
                    }
                    if (Math.Abs(Content.HeightRequest - -1) > 1.0)
                    {
                        return Content.HeightRequest;
                    }
                    return Content.MinimumHeightRequest;
                }
                return 0;
            }
        }

        public GridCell(IWindowContext window_context)
        {
            _window_context = window_context;
        }

        /// <summary>
        /// Plain setters for markup; RowIndex and ColumnIndex set here are overwritten when a row
        /// pushes the cell.
        /// </summary>
        public void SetRowIndexFromXaml(int value)
        {
            RowIndex = value;
        }

        public void SetColumnIndexFromXaml(int value)
        {
            ColumnIndex = value;
        }

        public void SetRowSpanFromXaml(int value)
        {
            RowSpan = value;
        }

        public void SetColumnSpanFromXaml(int value)
        {
            ColumnSpan = value;
        }
    }

    /// <summary>
    /// Data holder with only internal fields and no behaviour of its own: totals, sums and per-step
    /// sizes and offsets for one layout axis.
    /// </summary>
    internal class GridTableLayoutCache
    {
        internal double TotalAllocated;
        internal double TotalLayoutOffset;

        internal double SumAbsolute;
        internal double SumStar;

        internal double TotalLayout;
        internal double TotalRequest;

        internal double[] actualSteps;
        internal double[] actualOffsets;
    }

    /// <summary>
    /// Cell whose content is a vertically centred, word-wrapping TextControl in normal weight.
    /// </summary>
    public sealed class GridTextCell : GridCell
    {
        private readonly TextControl label;

        public GridTextCell(IWindowContext window_context)
            : base(window_context)
        {
            label = new TextControl(window_context)
            {
                FontAttributes = FontAttributes.None,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
            };
            Content = label;
        }

        public string Text
        {
            get
            {
                // Never returns null, and a null assignment is stored as an empty string.
                return label.Text ?? string.Empty;
            }
            set
            {
                label.Text = value ?? string.Empty;
            }
        }

        public void SetTextFromXaml(string value)
        {
            Text = value;
        }
    }

    /// <summary>
    /// Built like GridTextCell but with bold text.
    /// </summary>
    public sealed class GridHeaderCell : GridCell
    {
        private readonly TextControl label;

        public GridHeaderCell(IWindowContext window_context)
            : base(window_context)
        {
            label = new TextControl(window_context)
            {
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
            };
            Content = label;
        }

        public string Text
        {
            get
            {
                return label.Text ?? string.Empty;
            }
            set
            {
                label.Text = value ?? string.Empty;
            }
        }

        public void SetTextFromXaml(string value)
        {
            Text = value;
        }
    }

    /// <summary>
    /// Uses a plain Xamarin.Forms Label instead of a TextControl, with only vertical centring set.
    /// </summary>
    public sealed class GridLabelCell : GridCell
    {
        private readonly Label label;

        public GridLabelCell(IWindowContext window_context)
            : base(window_context)
        {
            label = new Label();
            label.VerticalTextAlignment = TextAlignment.Center;
            Content = label;
        }

        public string Text
        {
            get { return label.Text ?? string.Empty; }
            set { label.Text = value ?? string.Empty; }
        }

        public void SetTextFromXaml(string value)
        {
            Text = value;
        }
    }

    /// <summary>
    /// Cell with no content and a fixed 10 by 10 simplified size, whatever Content holds.
    /// </summary>
    public sealed class GridSpaceCell : GridCell
    {
        public override double SimplifiedMeasureHeight => 10;
        public override double SimplifiedMeasureWidth => 10;

        public GridSpaceCell(IWindowContext window_context)
            : base(window_context)
        {
        }
    }

    /// <summary>
    /// Cell whose content is a FormSeparator.
    /// </summary>
    public sealed class GridFormSeparatorCell : GridCell
    {
        private readonly FormSeparator separator;

        public GridFormSeparatorCell(IWindowContext window_context)
            : base(window_context)
        {
            separator = new FormSeparator();
            Content = separator;
        }
    }

    /// <summary>
    /// Row holding one separator cell, added in the constructor. No parent exists yet, so the cell
    /// waits in queue until a parent is set and PushToParent runs.
    /// </summary>
    public sealed class GridFormSeparatorRow : GridRow
    {
        private readonly GridFormSeparatorCell cell;

        public GridFormSeparatorRow(IWindowContext window_context)
            : base(window_context)
        {
            cell = new GridFormSeparatorCell(window_context);

            Add(cell);
        }

        /// <summary>
        /// Forwards to the single cell, so a change after the cell was pushed still applies to the
        /// same cell object.
        /// </summary>
        public int ColumnSpan
        {
            get { return cell.ColumnSpan; }
            set { cell.ColumnSpan = value; }
        }

        public void SetColumnSpanFromXaml(int value)
        {
            ColumnSpan = value;
        }
    }

    /// <summary>
    /// XAML child content goes into the inner frame, not straight into the cell.
    /// </summary>
    [ContentProperty(nameof(FrameContent))]
    public sealed class GridFrameCell : GridCell
    {
        private readonly Frame frame;

        /// <summary>
        /// Measures the frame's content rather than the frame, using GridCell's order of fallbacks.
        /// </summary>
        public override double SimplifiedMeasureWidth
        {
            get
            {
                if (frame.Content != null)
                {
                    if (frame.Content is ISimplifiedMeasureControl simplemeasure)
                    {
                        return simplemeasure.SimplifiedMeasureWidth;
                    }
                    if (Math.Abs(frame.Content.WidthRequest - -1) > 1.0)
                    {
                        return frame.Content.WidthRequest;
                    }
                    return frame.Content.MinimumWidthRequest;
                }
                return 0;
            }
        }

        public override double SimplifiedMeasureHeight
        {
            get
            {
                if (frame.Content != null)
                {
                    if (frame.Content is ISimplifiedMeasureControl simplemeasure)
                    {
                        return simplemeasure.SimplifiedMeasureHeight;
                    }
                    if (Math.Abs(frame.Content.HeightRequest - -1) > 1.0)
                    {
                        return frame.Content.HeightRequest;
                    }
                    return frame.Content.MinimumHeightRequest;
                }
                return 0;
            }
        }

        public GridFrameCell(IWindowContext window_context)
            : base(window_context)
        {
            // The frame has zero padding, so measuring its content alone leaves out no padding.
            frame = new Frame { HasShadow = true, Padding = new Thickness(0) };
            Content = frame;
        }

        public View FrameContent
        {
            get
            {
                return frame.Content;
            }
            set
            {
                frame.Content = value;
            }
        }
    }

    /// <summary>
    /// Lays out four bold row captions in the left 40% and eight value texts in two 30% columns, in
    /// a fixed height of two base element heights.
    /// </summary>
    public sealed class NetworkSpeedControl : Layout<TextControl>
    {
        private readonly IWindowContext _window_context;
        private readonly Wrapper _wrapper;
        private readonly ALVITIA.Network.Http.IHttpTransferLogService _svcHttpTransferLog;

        private readonly TextControl _label_downloaded;
        private readonly TextControl _label_uploaded;
        private readonly TextControl _label_download_speed;
        private readonly TextControl _label_upload_speed;

        /// <summary>
        /// Prefix texts are translated once, when the control is built.
        /// </summary>
        private readonly string _text_this_time = TranslationExtensions.Translate("#stats value sum this time: ");
        private readonly string _text_since_start = TranslationExtensions.Translate("#stats value sum since start: ");
        private readonly string _text_average = TranslationExtensions.Translate("#stats value average: ");
        private readonly string _text_currently = TranslationExtensions.Translate("#stats value currently: ");

        private readonly TextControl _data_downloaded_this_time;
        private readonly TextControl _data_uploaded_this_time;
        private readonly TextControl _data_downloaded_since_start;
        private readonly TextControl _data_uploaded_since_start;
        private readonly TextControl _data_download_speed_current;
        private readonly TextControl _data_upload_speed_current;
        private readonly TextControl _data_download_speed_average;
        private readonly TextControl _data_upload_speed_average;

        /// <summary>
        /// Raised to start or stop the polling loop; a loop runs only while the value it took at
        /// start is still current.
        /// </summary>
        private long _network_text_thread_generation;
        private object _network_text_thread_lock = new object();
        /// <summary>
        /// Byte totals at the last ResetCounter, subtracted to give the "this time" figures.
        /// </summary>
        private long _resetBytesDownloaded;
        private long _resetBytesUploaded;

        public NetworkSpeedControl(IWindowContext window_context)
        {
            _window_context = window_context;
            _wrapper = window_context.Wrapper;
            _svcHttpTransferLog = _wrapper.Get<ALVITIA.Network.Http.IHttpTransferLogService>();

            _label_downloaded = new TextControl(window_context)
            {
                Text = "#megabytes downloaded: ".Translate(),
                FontAttributes = FontAttributes.Bold,
                FontSize = AppStyle.DefaultFontSize - 1
            };
            _label_uploaded = new TextControl(window_context)
            {
                Text = "#megabytes uploaded: ".Translate(),
                FontAttributes = FontAttributes.Bold,
                FontSize = AppStyle.DefaultFontSize - 1
            };
            _label_download_speed = new TextControl(window_context)
            {
                Text = "#megabit per second download speed: ".Translate(),
                FontAttributes = FontAttributes.Bold,
                FontSize = AppStyle.DefaultFontSize - 1
            };
            _label_upload_speed = new TextControl(window_context)
            {
                Text = "#megabit per second upload speed: ".Translate(),
                FontAttributes = FontAttributes.Bold,
                FontSize = AppStyle.DefaultFontSize - 1
            };

            _data_downloaded_this_time = new TextControl(window_context)
            {
                FontSize = AppStyle.DefaultFontSize - 1
            };
            _data_uploaded_this_time = new TextControl(window_context)
            {
                FontSize = AppStyle.DefaultFontSize - 1
            };
            _data_downloaded_since_start = new TextControl(window_context)
            {
                FontSize = AppStyle.DefaultFontSize - 1
            };
            _data_uploaded_since_start = new TextControl(window_context)
            {
                FontSize = AppStyle.DefaultFontSize - 1
            };
            _data_download_speed_current = new TextControl(window_context)
            {
                FontSize = AppStyle.DefaultFontSize - 1
            };
            _data_upload_speed_current = new TextControl(window_context)
            {
                FontSize = AppStyle.DefaultFontSize - 1
            };
            _data_download_speed_average = new TextControl(window_context)
            {
                FontSize = AppStyle.DefaultFontSize - 1
            };
            _data_upload_speed_average = new TextControl(window_context)
            {
                FontSize = AppStyle.DefaultFontSize - 1
            };

            Children.Add(_label_downloaded);
            Children.Add(_label_uploaded);
            Children.Add(_label_download_speed);
            Children.Add(_label_upload_speed);

            Children.Add(_data_downloaded_this_time);
            Children.Add(_data_uploaded_this_time);
            Children.Add(_data_downloaded_since_start);
            Children.Add(_data_uploaded_since_start);
            Children.Add(_data_download_speed_current);
            Children.Add(_data_upload_speed_current);
            Children.Add(_data_download_speed_average);
            Children.Add(_data_upload_speed_average);

            HeightRequest = AppStyleBase.BaseElementHeight * 2;
        }

        /// <summary>
        /// Called from the background loop, so the texts are set inside BeginInvokeOnMainThread.
        /// Byte totals are divided by 1,000,000 for MB. Rates in bytes per second are divided by
        /// 1e6 and multiplied by 8 for Mbit/s, so 2,500,000 B/s shows as 20.0 Mbit/s.
        /// </summary>
        private void _updateNetworkText()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _data_downloaded_this_time.Text = $"{_text_this_time} {(_svcHttpTransferLog.BytesDownloaded - _resetBytesDownloaded) / 1000000.0:0.0} MB";
                _data_uploaded_this_time.Text = $"{_text_this_time} {(_svcHttpTransferLog.BytesUploaded - _resetBytesUploaded) / 1000000.0:0.0} MB";

                _data_downloaded_since_start.Text = $"{_text_since_start} {_svcHttpTransferLog.BytesDownloaded / 1000000.0:0.0} MB";
                _data_uploaded_since_start.Text = $"{_text_since_start} {_svcHttpTransferLog.BytesUploaded / 1000000.0:0.0} MB";

                _data_download_speed_current.Text = $"{_text_currently} {_svcHttpTransferLog.SpeedDownload.GetCurrentRate() / 1e6 * 8:0.0} Mbit/s";
                _data_upload_speed_current.Text = $"{_text_currently} {_svcHttpTransferLog.SpeedUpload.GetCurrentRate() / 1e6 * 8:0.0} Mbit/s";

                _data_download_speed_average.Text = $"{_text_average} {_calcAverageRate(_svcHttpTransferLog.SpeedDownload.GetRateHistory()) / 1e6 * 8:0.0} Mbit/s";
                _data_upload_speed_average.Text = $"{_text_average} {_calcAverageRate(_svcHttpTransferLog.SpeedUpload.GetRateHistory()) / 1e6 * 8:0.0} Mbit/s";
            });
        }

        /// <summary>
        /// First pass finds the lowest and highest BytesPerSecond in the history; an empty history
        /// gives 0 before any pass.
        /// </summary>
        private double _calcAverageRate(System.Collections.Immutable.ImmutableArray<ALVITIA.Network.Http.BandwidthSavedRate> queue)
        {
            if (queue.Length == 0)
            {
                return 0;
            }

            // find minimum and maximum total rates in queue
            double max = 0;
            double min = 0;
            var first = true;
            foreach (var item in queue)
            {
                if (first)
                {
                    first = false;
                    max = item.BytesPerSecond;
                    min = item.BytesPerSecond;
                }
                else
                {
                    if (item.BytesPerSecond > max)
                    {
                        max = item.BytesPerSecond;
                    }

                    if (item.BytesPerSecond < min)
                    {
                        min = item.BytesPerSecond;
                    }
                }
            }

            // calculate average of upper 75% of range, capped at a fixed maximum
            var marginLow = min + (max - min) * 0.25;
            var marginHigh = 200000000;  // 1600 Mbit/s

            double averageBytesPerSecond = 0;
            double averageCount = 0;
            // Example: rates 100, 200 and 500 give min 100, max 500 and marginLow 200, so 200 and
            // 500 are kept and the average is 350. Samples above marginHigh are left out.
            foreach (var item in queue)
            {
                if (item.BytesPerSecond >= marginLow && item.BytesPerSecond <= marginHigh)
                {
                    averageCount++;
                    averageBytesPerSecond += item.BytesPerSecond;
                }
            }

            return averageBytesPerSecond / averageCount;
        }

        /// <summary>
        /// Each call starts a new loop and raises the generation, so an older loop sees the
        /// mismatch after its current delay and ends; only the newest keeps updating, about once a
        /// second.
        /// </summary>
        public void StartThread()
        {
            Tasks.Forget(Task.Run(async () =>
            {
                long generation;
                lock (_network_text_thread_lock)
                {
                    _network_text_thread_generation++;
                    generation = _network_text_thread_generation;
                }

                while (generation == _network_text_thread_generation)
                {
                    _updateNetworkText();

                    await Task.Delay(1000);
                }
            }));
        }

        public void StopThread()
        {
            // Any running loop ends at its next check, up to about one second later.
            _network_text_thread_generation++;
        }

        /// <summary>
        /// Each row is a quarter of the height. Example, width 1000 and height 80: captions are 400
        /// wide, rows 20 high, "this time" and current-speed values start at x+400, and "since
        /// start" and average values start at x+700, each 300 wide.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _label_downloaded.Layout(new Rectangle(x, y, width * 40 / 100, height / 4));
            _label_uploaded.Layout(new Rectangle(x, y + (height / 4), width * 40 / 100, height / 4));
            _label_download_speed.Layout(new Rectangle(x, y + (2 * height / 4), width * 40 / 100, height / 4));
            _label_upload_speed.Layout(new Rectangle(x, y + (3 * height / 4), width * 40 / 100, height / 4));

            _data_downloaded_this_time.Layout(new Rectangle(x + width * 40 / 100, y, width * 30 / 100, height / 4));
            _data_uploaded_this_time.Layout(new Rectangle(x + width * 40 / 100, y + (height / 4), width * 30 / 100, height / 4));
            _data_downloaded_since_start.Layout(new Rectangle(x + width * 70 / 100, y, width * 30 / 100, height / 4));
            _data_uploaded_since_start.Layout(new Rectangle(x + width * 70 / 100, y + (height / 4), width * 30 / 100, height / 4));

            _data_download_speed_current.Layout(new Rectangle(x + width * 40 / 100, y + (2 * height / 4), width * 30 / 100, height / 4));
            _data_upload_speed_current.Layout(new Rectangle(x + width * 40 / 100, y + (3 * height / 4), width * 30 / 100, height / 4));
            _data_download_speed_average.Layout(new Rectangle(x + width * 70 / 100, y + (2 * height / 4), width * 30 / 100, height / 4));
            _data_upload_speed_average.Layout(new Rectangle(x + width * 70 / 100, y + (3 * height / 4), width * 30 / 100, height / 4));
        }

        /// <summary>
        /// Makes the current totals the new baseline, so the "this time" figures restart at 0.0.
        /// </summary>
        internal void ResetCounter()
        {
            _resetBytesDownloaded = _svcHttpTransferLog.BytesDownloaded;
            _resetBytesUploaded = _svcHttpTransferLog.BytesUploaded;
        }

        /// <summary>
        /// Raised by each DoSpeedTest and CancelSpeedTest; a test loop runs only while its
        /// generation is current.
        /// </summary>
        private long _speedTestGeneration;

        internal void CancelSpeedTest()
        {
            _speedTestGeneration++;
        }

        /// <summary>
        /// Runs on the caller's thread, upload first, then download, with the same generation. A
        /// later CancelSpeedTest or DoSpeedTest stops both loops before their next request.
        /// Exceptions are logged and shown in a message box.
        /// </summary>
        internal void DoSpeedTest()
        {
            try
            {
                _speedTestGeneration++;
                var generation = _speedTestGeneration;

                _doSpeedTestUpload(generation);
                _doSpeedTestDownload(generation);
            }
            catch (Exception e)
            {
                Log.Fatal($"Speed Test Error: {e}");
                Dialogs.OpenMessageBox(_window_context, e);
            }
        }

        /// <summary>
        /// Sends up to 15 POSTs with about 1,000,000 characters each and a 120-second timeout. It
        /// returns false when no ping server exists; otherwise the result reflects only whether the
        /// last response contained "success".
        /// </summary>
        private bool _doSpeedTestUpload(long g)
        {
            var serv = _wrapper.Get<ServerService>().GetDefaultServerForPing();
            if (serv == null)
            {
                return false;
            }

            var result = false;

            for (var i = 0; (i < 15) && (g == _speedTestGeneration); i++)
            {
                var http = ZendHelper.BuildRequest(_wrapper, serv, "app", "api", "speed-test-upload", false, false, false);
                http.TotalTimeoutMilliseconds = 120000;

                var bytes = new byte[1000000];
                var random = new Random();
                random.NextBytes(bytes);

                // Bytes outside printable ASCII (32 to 126) are replaced, so the ASCII string sent
                // holds only printable characters, one per byte.
                for (var k = 0; k < bytes.Length; k++)
                {
                    var b = bytes[k];

                    if ((b >= 32) && (b <= 126))
                    {
                    }
                    else
                    {
                        bytes[k] = 50;
                    }
                }

                http.AddParam("data", System.Text.Encoding.ASCII.GetString(bytes));

                using (var response = http.Post())
                {
                    var jsonString = response.ReadAsString();

                    Log.RemoveLater("got result: " + jsonString);

                    if (jsonString.Contains("success"))
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sends up to 10 POSTs passing a count of 4000000 and reads each whole response body as a
        /// string. It returns true whenever a server exists, whatever the responses held.
        /// </summary>
        private bool _doSpeedTestDownload(long g)
        {
            var serv = _wrapper.Get<ServerService>().GetDefaultServerForPing();
            if (serv == null)
            {
                return false;
            }

            for (var i = 0; (i < 10) && (g == _speedTestGeneration); i++)
            {
                var http = ZendHelper.BuildRequest(_wrapper, serv, "app", "api", "speed-test-download", false, false, false);
                http.TotalTimeoutMilliseconds = 120000;
                http.AddParam("count", "4000000");

                using (var response = http.Post())
                {
                    var jsonString = response.ReadAsString();

                    Log.RemoveLater($"got result length: {jsonString?.Length}");
                }
            }

            return true;
        }
    }
}

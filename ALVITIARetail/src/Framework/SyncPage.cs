using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// The sync page: starts a complete sync with all servers and shows its progress and message;
    /// the button is off while a sync runs.
    /// </summary>
    public sealed class SyncPage : PageControl
    {
        private readonly TextControl _text_progress;
        private readonly TextControl _text_message;
        private readonly TextButton _button_sync;

        public SyncPage(IWindowContext window_context) : base(window_context, "#sync")
        {
            _text_progress = new TextControl(window_context) { FontSize = AppStyle.DefaultFontSize + 4f };
            _text_message = new TextControl(window_context) { LineBreakMode = LineBreakMode.WordWrap };
            _button_sync = new TextButton(window_context)
            {
                ColorType = ColorType.Accent,
                Text = "#sync now".Translate(),
                ClickedCommand = new Command(async () => await SyncAsync()),
            };

            Content = new StackLayout
            {
                Padding = 20,
                Spacing = 10,
                Children = { _button_sync, _text_progress, _text_message },
            };
        }

        public static SyncPage Get(IWindowContext window_context) => new SyncPage(window_context);

        /// <summary>
        /// Runs a complete sync; true when every step succeeded.
        /// </summary>
        public async Task<bool> SyncAsync()
        {
            _button_sync.IsEnabled = false;
            try
            {
                var logger = new SyncLoggerCollection(_window_context, new SyncLoggerTarget(l =>
                {
                    var progress = l.GetProgress();
                    var message = l.GetMessage();
                    MainThread.Of(Wrapper).BeginInvokeOnMainThread(() =>
                    {
                        _text_progress.Text = $"{progress * 100:0} %";
                        _text_message.Text = message;
                    });
                }));
                var failures = new List<string>();
                var process = Wrapper.Get<SyncService>().GetCompleteProcess(logger);
                process.SetHandleFailure(failures.Add);
                await process.RunAsync();
                _text_message.Text = failures.Count == 0 ? "#sync done".Translate() : string.Join("\n", failures);
                return failures.Count == 0;
            }
            finally
            {
                _button_sync.IsEnabled = true;
            }
        }
    }
}

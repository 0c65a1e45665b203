using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    /// <summary>
    /// A step-by-step assistant: a title, the current page and the buttons back, next (finish on
    /// the last page) and cancel. The subclass adds its pages in _initPages (run when the
    /// assistant is first shown) and links each to the next; next is enabled while the current
    /// page validates (pages call Refresh when that may have changed). Completion ends with true
    /// when finished, false when cancelled.
    /// </summary>
    public abstract class AssistantControl<TAssistant> : ContentView where TAssistant : AssistantControl<TAssistant>
    {
        protected readonly IWindowContext _window_context;
        protected readonly Wrapper _wrapper;

        private readonly List<AssistantPageControl<TAssistant>> _pages = new List<AssistantPageControl<TAssistant>>();
        private readonly Stack<AssistantPageControl<TAssistant>> _history = new Stack<AssistantPageControl<TAssistant>>();
        private readonly TaskCompletionSource<bool> _completion = new TaskCompletionSource<bool>();
        private readonly TextControl _title;
        private readonly ContentView _page_host;
        private readonly TextButton _button_back;
        private readonly TextButton _button_next;
        private AssistantPageControl<TAssistant> _current;
        private bool _is_started;

        protected AssistantControl(IWindowContext window_context, string title)
        {
            _window_context = window_context;
            _wrapper = window_context.Wrapper;
            Title = title;

            _title = new TextControl(window_context) { FontSize = 16, FontAttributes = FontAttributes.Bold, Text = title };
            _page_host = new ContentView { VerticalOptions = LayoutOptions.FillAndExpand };
            _button_back = new TextButton(window_context) { Text = "#back".Translate(), ClickedCommand = new Command(() => _goBack()) };
            _button_next = new TextButton(window_context) { ClickedCommand = new Command(() => _goNext()) };
            var button_cancel = new TextButton(window_context) { Text = "#cancel".Translate(), ClickedCommand = new Command(() => Cancel()) };

            Content = new StackLayout
            {
                Padding = 10,
                Children =
                {
                    _title,
                    _page_host,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.End,
                        Children = { _button_back, _button_next, button_cancel },
                    },
                },
            };
        }

        public string Title { get; }

        /// <summary>
        /// Ends with true when the assistant finished, false when it was cancelled.
        /// </summary>
        public Task<bool> Completion => _completion.Task;

        public AssistantPageControl<TAssistant> CurrentPage => _current;

        protected abstract void _initPages();
        protected abstract void _handleCancel();
        protected abstract void _handleFinish();

        protected void AddPage(AssistantPageControl<TAssistant> page)
        {
            page._assistant = (TAssistant)this;
            _pages.Add(page);
        }

        /// <summary>
        /// Builds the pages and shows the first; showing the assistant does it once.
        /// </summary>
        public void Start()
        {
            if (_is_started)
            {
                return;
            }
            _is_started = true;
            _initPages();
            if (_pages.Count > 0)
            {
                _show(_pages[0]);
            }
        }

        /// <summary>
        /// Updates the title and the buttons from the current page.
        /// </summary>
        public void Refresh()
        {
            _title.Text = _current?.TitleText ?? Title;
            Properties.DeclarationScope.IsEnabled[_button_back] = _history.Count > 0;
            Properties.DeclarationScope.IsEnabled[_button_next] = _current != null && _current.Validate();
            _button_next.Text = (_current?.NextPage == null ? "#finish" : "#next").Translate();
        }

        public void Cancel()
        {
            if (_completion.Task.IsCompleted)
            {
                return;
            }
            _handleCancel();
            _completion.TrySetResult(false);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null)
            {
                Start();
            }
        }

        private void _show(AssistantPageControl<TAssistant> page)
        {
            _current = page;
            _page_host.Content = page;
            page.Load();
            Refresh();
        }

        private void _goNext()
        {
            if (_current == null || !_current.Validate() || _completion.Task.IsCompleted)
            {
                return;
            }
            if (_current.NextPage != null)
            {
                _history.Push(_current);
                _show(_current.NextPage);
            }
            else
            {
                _handleFinish();
                _completion.TrySetResult(true);
            }
        }

        private void _goBack()
        {
            if (_history.Count > 0)
            {
                _show(_history.Pop());
            }
        }
    }
}

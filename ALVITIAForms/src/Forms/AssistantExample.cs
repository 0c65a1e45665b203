using Xamarin.Forms;

namespace ALVITIA.Forms
{
    /// <summary>
    /// A two-page sample of an assistant (start page, then a page asking for a name), shown to
    /// demo users next to the other control samples.
    /// </summary>
    public sealed class AssistantExample : AssistantControl<AssistantExample>
    {
        public AssistantExample(IWindowContext window_context) : base(window_context, "Assistant example")
        {
        }

        public string Name { get; private set; }

        protected override void _initPages()
        {
            var start = new StartPage(_window_context);
            var name = new NamePage(_window_context);
            start.LinkNext(name);
            AddPage(start);
            AddPage(name);
        }

        protected override void _handleCancel()
        {
            Name = null;
        }

        protected override void _handleFinish()
        {
            Log.Information("Assistant example finished with name: " + Name);
        }

        private sealed class StartPage : AssistantStartPageControl<AssistantExample>
        {
            public StartPage(IWindowContext window_context) : base(window_context)
            {
                SetTitleText("Assistant example");
                SetContentText("Click \"Next\" to enter a name.");
            }
        }

        private sealed class NamePage : AssistantDataPageControl<AssistantExample>
        {
            private readonly Entry _entry_name = new Entry { Placeholder = "Name" };

            public NamePage(IWindowContext window_context) : base(window_context)
            {
                SetTitleText("Name");
                SetContentView(new StackLayout { Padding = 10, Children = { _entry_name } });
            }

            protected override bool _handleValidate()
            {
                if (string.IsNullOrWhiteSpace(_entry_name.Text))
                {
                    return false;
                }
                _assistant.Name = _entry_name.Text.Trim();
                return true;
            }
        }
    }
}

using Xamarin.Forms;

namespace ALVITIA.Forms
{
    /// <summary>
    /// One page of an assistant (AssistantControl): its title, its content, the page next to it,
    /// what it does when shown (_handleLoad) and whether the assistant may go on (_handleValidate).
    /// </summary>
    public abstract class AssistantPageControl<TAssistant> : ContentView where TAssistant : AssistantControl<TAssistant>
    {
        protected readonly IWindowContext _window_context;
        protected internal TAssistant _assistant;

        protected AssistantPageControl(IWindowContext window_context)
        {
            _window_context = window_context;
        }

        public Wrapper Wrapper => _window_context.Wrapper;

        public string TitleText { get; private set; }

        public AssistantPageControl<TAssistant> NextPage { get; private set; }

        public void LinkNext(AssistantPageControl<TAssistant> page) => NextPage = page;

        public void SetTitleText(string value)
        {
            TitleText = value;
            if (_assistant?.CurrentPage == this)
            {
                _assistant.Refresh();
            }
        }

        internal void Load() => _handleLoad();

        internal bool Validate() => _handleValidate();

        protected virtual void _handleLoad()
        {
        }

        protected virtual bool _handleValidate() => true;
    }
}

using Xamarin.Forms;

namespace ALVITIA.Forms
{
    /// <summary>
    /// The first page of an assistant: a text that says what the assistant will do.
    /// </summary>
    public abstract class AssistantStartPageControl<TAssistant> : AssistantPageControl<TAssistant> where TAssistant : AssistantControl<TAssistant>
    {
        private readonly TextControl _text;

        protected AssistantStartPageControl(IWindowContext window_context) : base(window_context)
        {
            _text = new TextControl(window_context) { LineBreakMode = LineBreakMode.WordWrap, Margin = 10 };
            Content = _text;
        }

        public void SetContentText(string value) => _text.Text = value;
    }
}

using Xamarin.Forms;

namespace ALVITIA.Forms
{
    /// <summary>
    /// An assistant page that shows its own view (input, progress, results).
    /// </summary>
    public abstract class AssistantDataPageControl<TAssistant> : AssistantPageControl<TAssistant> where TAssistant : AssistantControl<TAssistant>
    {
        protected AssistantDataPageControl(IWindowContext window_context) : base(window_context)
        {
        }

        public void SetContentView(View value) => Content = value;
    }
}

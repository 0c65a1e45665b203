using System.Threading.Tasks;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    /// <summary>
    /// Runs an assistant in a desktop window of its own, opened from the anchor's host; the
    /// window is hidden again when the assistant is finished or cancelled.
    /// </summary>
    public static class AssistantDesktopWindowHandler
    {
        /// <summary>
        /// True when the assistant was finished, false when it was cancelled.
        /// </summary>
        public static async Task<bool> StartAsync<TAssistant>(View anchor, AssistantControl<TAssistant> assistant) where TAssistant : AssistantControl<TAssistant>
        {
            var window = anchor.ToElementModel().AllocateDesktopWindow("assistant_" + typeof(TAssistant).Name);
            var page = (DesktopContentPage)await window.GetWindowContext().GetNavigation().NavigateToAsync(new DesktopContentPage(window.GetWindowContext()), NavigationFlags.Replace);
            page.SetContent(assistant);
            window.SetTitle(assistant.Title);
            window.SetSize(new Size(900, 600));
            window.ShowWindow();
            window.ActivateWindow();
            try
            {
                return await assistant.Completion;
            }
            finally
            {
                window.HideWindow();
            }
        }
    }
}

using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Shows a legal text the signed-in user has not consented to yet; agreeing stores the
    /// consent, and the next missing consent (if any) is asked for right after.
    /// </summary>
    public sealed class LegalConsentPage : PageControl
    {
        private readonly LegalModel _legal;

        public LegalConsentPage(IWindowContext window_context, LegalModel legal) : base(window_context, legal.GetPageTitle())
        {
            _legal = legal;
            var button_agree = new TextButton(window_context)
            {
                ColorType = ColorType.Accent,
                Text = "#agree".Translate(),
                ClickedCommand = new Command(Agree),
            };
            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = 20,
                    Spacing = 10,
                    Children =
                    {
                        new TextControl(window_context) { Text = legal.legal_body, LineBreakMode = LineBreakMode.WordWrap },
                        button_agree,
                    },
                },
            };
        }

        public void Agree()
        {
            _legal.AddCurrentUserConsent();
            Wrapper.Get<LegalService>().WriteConsentsToConfig();
            _window_context.GetNavigation().NavigateBack();
            Wrapper.Get<LegalService>().CheckIfConsentMissingThreaded(_window_context);
        }
    }
}

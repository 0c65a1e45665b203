using System;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Framework;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// First page of the partner launcher edition: one button per partner server of the edition;
    /// a button opens that partner's web app in the browser.
    /// </summary>
    public sealed class PartnerLauncherPage : PageControl
    {
        public PartnerLauncherPage(IWindowContext window_context)
            : base(window_context, global::BuildConfig.Instance.AppTitleShort)
        {
            var layout = new StackLayout { Padding = new Thickness(20), Spacing = 10 };
            foreach (var server in Wrapper.Get<ServerService>().GetAll().Where(s => s.ProjectName != "account"))
            {
                var url = server.GetServerBaseUrl();
                layout.Children.Add(new TextButton(window_context)
                {
                    Text = server.DisplayName,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ClickedCommand = new Command(() => Tasks.Forget(Xamarin.Essentials.Browser.OpenAsync(new Uri(url)))),
                });
            }
            Content = layout;
        }
    }
}

using System;
using System.Linq;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Shows the current version of every legal document of one type (e.g. privacy policies),
    /// each with its title and body.
    /// </summary>
    public class LegalListPage : PageControl, IPermissionsDisable
    {
        public LegalListPage(IWindowContext window_context, LegalType type) : base(window_context, "#" + type.ToString().ToLowerInvariant())
        {
            IsDeserializable = false;

            var stack = new StackLayout { Padding = new Thickness(10), Spacing = 10 };
            Content = new ScrollView { Content = stack };

            var legals = Wrapper.Get<LegalService>().GetCurrentLegals()
                .Where(l => string.Equals(l.legal_type, type.ToString(), StringComparison.OrdinalIgnoreCase))
                .ToList();

            if (legals.Count == 0)
            {
                stack.Children.Add(new TextControl(window_context) { Text = "#no documents found".Translate() });
            }

            foreach (var legal in legals)
            {
                stack.Children.Add(new TextControl(window_context) { Text = legal.GetPageTitle(), FontAttributes = FontAttributes.Bold });
                stack.Children.Add(new TextControl(window_context) { Text = legal.legal_body, LineBreakMode = LineBreakMode.WordWrap });
            }
        }
    }
}

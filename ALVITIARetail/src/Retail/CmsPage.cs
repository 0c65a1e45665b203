using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	/// <summary>
	/// The news (CMS) entries shown in the app, newest first, each as its tile.
	/// </summary>
	[DefaultPagePermissions("cms-appuser")]
	public sealed class CmsPage : PageControl
	{
		/// <summary>
		/// The home page lists the same number of entries.
		/// </summary>
		private const int MaxEntries = 50;

		public CmsPage(IWindowContext window_context)
			: base(window_context, "#cms button text")
		{
			var layout = new StackLayout { Padding = new Thickness(10), Spacing = 10 };
			var cmses = _wrapper.Get<CmsService>().GetBy<CmsModel>(query => query.Where(cms => cms.in_app == 1).OrderByDescending(cms => cms.cms_date))
				.DistinctBy(cms => cms.id)
				.Take(MaxEntries);
			foreach (var cms in cmses)
			{
				layout.Children.Add(new CmsControl(window_context, cms));
			}
			Content = new ScrollView { Content = layout };
		}
	}
}

using System.Threading.Tasks;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Waits for an NFC tag on a device (product or POS tool): the platform's NFC reader hands the
	/// code it read to HandleCodeAsync, which opens the device's shop like a search shortcut.
	/// </summary>
	[DefaultPagePermissions("product-appuser")]
	public sealed class ProductNfcScanPage : PageControl
	{
		public ProductNfcScanPage(IWindowContext window_context)
			: base(window_context, "#scan nfc tag")
		{
			Content = new StackLayout
			{
				Padding = new Thickness(20),
				Children =
				{
					new TextControl(window_context) { Text = "#hold nfc tag to device".Translate(), LineBreakMode = LineBreakMode.WordWrap },
				},
			};
		}

		/// <summary>
		/// False (with a message) when no product or POS tool has the code.
		/// </summary>
		public async Task<bool> HandleCodeAsync(string code)
		{
			if (await ShopSearchHelper.SearchShortcutAsync(_window_context, code, true))
			{
				return true;
			}
			Dialogs.OpenMessageBox(_window_context, "NFC", "#no product found for nfc tag".Translate() + "\n" + code);
			return false;
		}
	}
}

/*
 * A list entry with no table row behind it, sharing one static placeholder payload, that exposes a
 * translated option carrying itself under the "ITEM" parameter.
 */
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Forms;

namespace ALVITIA.Retail
{
	public sealed class ShopOwnedPostoolItem : NonTableItem<object>
	{
		public Option Option
		{
			get
			{
				return Option.From((OptionKey)"0", "#shop-owned postool".Translate()).WithParam((SettingsKey)"ITEM", this);
			}
		}

		public ShopOwnedPostoolItem() : base(_dummy_payload)
		{
		}

		static object _dummy_payload = new object();
	}
}

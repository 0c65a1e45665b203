/*
 * Builds a check-in page for one rollout's shop, showing its photo, an address block, a title
 * loaded after construction, navigate and check-in buttons, and a scrollable table of shop
 * details. The serialized-state constructor reads the rollout back from saved state and passes it
 * to the main constructor, which saves it again so the page can be rebuilt later. All positions
 * are computed by hand in InternalLayoutChildren, which the DelegateLayout calls. Checking in
 * stores the current time on the rollout, opens the action list page and then clears navigation
 * history.
 */
using System;
using System.Threading.Tasks;
using System.Text;
using Xamarin.Forms;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;
using ALVITIA.Crypto;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;
using FFImageLoading.Forms;
using ALVITIA.Barcode;
using System.Linq;

namespace ALVITIA.Retail
{
	public sealed class FormCheckinPage : DialogControl, IPermissionsDisable, IOnlineModeBlockingPage
	{
		/***************************************************************************************************/

		private readonly IRolloutViewModel _rollout;
		private readonly CachedImageControl _photo;
		private readonly TextControl _text_address;
		private readonly TextControl _text_title;
		private readonly TextButton _button_navigate;
		private readonly TextButton _button_checkin;
		private readonly ResponsiveTable _table;
		private readonly ScrollView _table_scrollview;

		/***************************************************************************************************/

		public FormCheckinPage(IWindowContext window_context, SerializedState state)
			: this(window_context, state.GetPart<IRolloutViewModel>((SettingsKey)"rollout", window_context) ?? throw new ArgumentNullException("rollout"))
		{
		}

		public FormCheckinPage(IWindowContext window_context, IRolloutViewModel rollout)
			: base(window_context, "#form checkin page title")
		{
			// The rollout is required; the restoring constructor throws the same exception when
			// the saved state has no rollout part.
			_rollout = rollout ?? throw new ArgumentNullException("rollout");

			// serialize

			_serializable_state.SetPart((SettingsKey)"rollout", rollout);

			// components

			_photo = new CachedImageControl(window_context)
			{
				DownsampleWidth = 300,
				BitmapOptimizations = true,
				ErrorPlaceholderResource = AssetsSyvonex.IMAGE_MISSING,
				Resource = _wrapper.Get<IndexedFileHelper>().GetImage(FileLookupMode.DefaultNull,
					(TableType: typeof(ShopAssetModel), GUID: rollout.GetShop().shop_asset_guid)
				),
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			_text_address = new TextControl(window_context)
			{
				Text = _makeShopAddressLabel(rollout.GetShop()),
				FontSize = AppStyleBase.DefaultFontSize,
				LineBreakMode = LineBreakMode.WordWrap,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center
			};

			_text_title = new TextControl(window_context)
			{
				FontSize = AppStyleBase.DefaultFontSize + 8,
				LineBreakMode = LineBreakMode.WordWrap,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};

			// The title comes from an async call, which a constructor cannot await, so it is
			// registered as an initialization step and the title label stays empty until that step
			// runs.
			Initialize.Add(0, async () =>
			{
				_text_title.Text = await rollout.GetTitleAsync();
			});

			// Both click commands start their handler with Tasks.Forget and return at once,
			// without waiting for the task to finish.
			_button_navigate = new TextButton(window_context)
			{
				ColorType = ColorType.Yellow,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = "#form checkin button navigate".Translate(),
				ClickedCommand = new Command(() => Tasks.Forget(_handleNavigateAsync()))
			};

			_button_checkin = new TextButton(window_context)
			{
				ColorType = ColorType.Green,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = "#form checkin button checkin".Translate(),
				ClickedCommand = new Command(() => Tasks.Forget(_handleCheckinAsync()))
			};

			_table = new ResponsiveTable(window_context)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(10, 10, 10, 10),
				Spacing = 5,
				DefaultRowHeight = 26
			};

			// This must run after _rollout and _table are assigned, because it reads both; the
			// table is filled before it is wrapped in the scroll view.
			_initializeTable();

			_table_scrollview = new ScrollView()
			{
				Content = _table
			};

			// The order children are added here does not decide where they go;
			// InternalLayoutChildren sets every child's rectangle directly.
			var layout = new DelegateLayout(window_context, this.InternalLayoutChildren);

			layout.Children.Add(_photo);
			layout.Children.Add(_text_address);
			layout.Children.Add(_text_title);
			layout.Children.Add(_button_navigate);
			layout.Children.Add(_button_checkin);
			layout.Children.Add(_table_scrollview);

			Content = layout;
		}

		public override async Task<MenuDefinition> GetMenuAsync()
		{
			// The menu is built from the same shop as the rest of the page.
			return await MenuDefinition_Shop.GetAsync(_window_context, _rollout.GetShop());
		}

		/***************************************************************************************************/

		private async Task _handleNavigateAsync()
		{
			// Hands the shop's name and stored latitude/longitude to the device's external maps
			// app and asks for driving directions.
			var shop = _rollout.GetShop();
			await CrossExternalMaps.Current.NavigateTo(
				shop.shop_name,
				shop.shop_geo_lat,
				shop.shop_geo_lng,
				NavigationType.Driving
			);
		}

		/// <summary>
		/// The order matters: the check-in time is saved before leaving the page, and history is
		/// cleared only after the action list page has been navigated to.
		/// </summary>
		private async Task _handleCheckinAsync()
		{
			// add checkin time to internal database

			await _rollout.SetCheckinTimeAsync(UnixTimestamp.Now);

			// navigate

			await _window_context.GetNavigation().NavigateToAsync(() =>
			{
				return new FormActionListPage(_window_context, _rollout);
			});

			await _window_context.GetNavigation().ClearHistoryAsync();
		}

		/***************************************************************************************************/

		private static string _makeShopAddressLabel(ShopModel shop)
		{
			// Produces lines for name, extra name, street, "zip city", a blank line and phone;
			// null fields append nothing.
			var builder = new StringBuilder();

			builder.Append(shop.shop_name);
			builder.Append("\n");
			builder.Append(shop.shop_name_more);
			builder.Append("\n");
			builder.Append(shop.shop_addr_street);
			builder.Append("\n");
			builder.Append(shop.shop_addr_zip);
			builder.Append(" ");
			builder.Append(shop.shop_addr_city);
			builder.Append("\n");
			builder.Append("\n");
			builder.Append(shop.shop_phone);
			builder.Append("\n");

			// Trim drops leading and trailing whitespace, for example the final newline, and also
			// the blank separator line when the phone is empty.
			return builder.ToString().Trim();
		}

		private void InternalLayoutChildren(double x, double y, double width, double height)
		{
			// In portrait (width < height) the photo height is half the width at a 16:10 ratio,
			// for example width 400 gives (int)(0.5*400*10/16) = 125; otherwise it is 30% of the
			// height, for example height 500 gives 150.
			double photo_height = width < height
				? (int)(0.5 * width * 10 / 16)
				: (int)(height * 0.3);

			// Keeps the 16:10 ratio: a height of 125 gives a width of 200, so in portrait the
			// photo fills the left half.
			var photo_width = photo_height * 16 / 10;

			// photo

			var photo_width_deflated = photo_width - 10; // leaving a some margin for text_address

			// The address is placed right of the photo, starting photo_width + 10 in and 10
			// narrower than the photo, and both share the photo's height.
			_photo.Layout(new Rectangle(x, y, photo_width, photo_height).Deflate(new Thickness(10).HalfRight()));

			// text

			Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(_text_address, new Rectangle(x + photo_width + 10, y, photo_width_deflated, photo_height).Deflate(new Thickness(10).HalfLeft()));

			// title

			var title_ypos = photo_height;
			// The title gets a fixed 80-unit band directly below the photo.
			var title_height = 80;

			_text_title.Layout(new Rectangle(x, y + title_ypos, width, title_height).Deflate(new Thickness(10, 0)));

			// buttons

			var buttons_ypos = (title_ypos + title_height);
			// The buttons sit in a 60-unit band under the title; each takes half the width, minus
			// half of the 10-unit gap, and is capped at 150 wide.
			var buttons_height = 60;

			_button_navigate.Layout( new Rectangle(x, y + buttons_ypos, width / 2, buttons_height).Deflate(new Thickness(10).HalfRight()).SetMaxWidth(150) );
			_button_checkin.Layout( new Rectangle(x + width / 2, y + buttons_ypos, width / 2, buttons_height).Deflate(new Thickness(10).HalfLeft()).SetMaxWidth(150) );

			// table

			var remaining_ypos = (buttons_ypos + buttons_height + 10);

			// The table gets all the height left below the buttons plus a 10-unit gap, for example
			// photo 125 + title 80 + buttons 60 + 10 = 275.
			_table_scrollview.Layout(new Rectangle(x, y + remaining_ypos, width, height - remaining_ypos));
		}

		/***************************************************************************************************/

		bool IOnlineModeBlockingPage.IsBlockingOnlineMode()
		{
			// Returns true in every case, so this page always reports that it blocks online mode.
			return true;
		}

		/***************************************************************************************************/

		private void _addRow(string header_text, Func<View> data_func)
		{
			// Header and data widths sum to 100 for each size (45 + 55, 40 + 60). The data view is
			// created right away, when data_func is called here.
			var header = new ResponsiveHeaderCell(_window_context)
			{
				S = 45,
				M = 40,
				Text = header_text
			};

			var data = new ResponsiveDataCell(_window_context)
			{
				S = 55,
				M = 60,
				Content = data_func(),
				IsMeasureContentAllowed = true
			};

			_table.Add(header);
			_table.Add(data);
		}

		/***************************************************************************************************/

		private void _initializeTable()
		{
			var shop = _rollout.GetShop();
			// Without a shop the table stays empty.
			if(shop == null) return;

			// The opening-hours row is always added; a null bitmask becomes an empty string, and
			// AlternativeText is set for the control to use.
			_addRow("#opening hours:", () =>
			{
				return new DayTimeRenderControl(_window_context)
				{
					AlternativeText = "#none available".Translate(),
					Data = new DayTimeData(shop.shop_openinghours_bitmask_hex ?? string.Empty)
				};
			});

			// Each external-id row is added only when its value is non-empty, so the number of
			// rows varies from shop to shop.
			if(!string.IsNullOrEmpty(shop.shop_ext_id1))
			{
				_addRow("#shop_ext_id1 label:", () =>
				{
					return new TextControl(_window_context)
					{
						Text = shop.shop_ext_id1?.NullIfEmpty() ?? "#none available"
					};
				});
			}

			if(!string.IsNullOrEmpty(shop.shop_ext_id2))
			{
				_addRow("#shop_ext_id2 label:", () =>
				{
					return new TextControl(_window_context)
					{
						Text = shop.shop_ext_id2?.NullIfEmpty() ?? "#none available"
					};
				});
			}

			if(!string.IsNullOrEmpty(shop.shop_ext_id3))
			{
				_addRow("#shop_ext_id3 label:", () =>
				{
					return new TextControl(_window_context)
					{
						Text = shop.shop_ext_id3?.NullIfEmpty() ?? "#none available"
					};
				});
			}

			if(!string.IsNullOrEmpty(shop.shop_delivery_comment))
			{
				// The delivery comment can be long, so its control wraps words rather than using
				// the default line break mode.
				_addRow("#shop_delivery_comment label:", () =>
				{
					return new TextControl(_window_context)
					{
						LineBreakMode = LineBreakMode.WordWrap,
						Text = shop.shop_delivery_comment
					};
				});
			}
		}
	}
}

/*
 * Counts barcodes, typed or scanned, as material types, then on save marks that many materials in
 * the shop as picked up. Each barcode is resolved to a type record, which comes from a per-control
 * cache, a database lookup or a newly created record. It is then merged into one MaterialItem per
 * type, shown as a MaterialItemControl row in the items stack. Rows open one at a time to show
 * plus, minus and delete buttons. Saving reuses delivered, not yet picked-up materials of each
 * type before creating new ones, then passes the item list to AfterSaved.
 */
namespace ALVITIA.Retail
{
	using DatabaseSchema;
	using Forms;
	using Forms.Properties;
	using Models;
	using Framework;
	using Standard;
	using Retail;
	using Standard.IO;
	using Network.Http;
	using System;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using System.Linq;
	using System.Threading.Tasks;
	using Expressions;
	using Xamarin.Forms;
	using ALVITIA.Diagnostics;
	using Framework.Services.Locking;

	public class MaterialMassPickupControl : Layout<View>, IBarcodeEventHandler
	{
		private readonly IWindowContext _window_context;
		private readonly Wrapper _wrapper;
		private readonly ShopModel _shop;
		private readonly FloatingActionButtonControl _button_new;

		/// <summary>
		/// Cache from uppercased barcode to its type record, so repeated scans of the same code
		/// skip the database lookup for this control's lifetime.
		/// </summary>
		private readonly Dictionary<string, ListTypeMaterialModel> _type_materials = new Dictionary<string, ListTypeMaterialModel>();
		/// <summary>
		/// Holds one entry per type, and Amount carries the count; the on-screen order lives
		/// separately in _items_layout.
		/// </summary>
		private readonly AtomicArray<MaterialItem> _items = new AtomicArray<MaterialItem>();

		private readonly StackLayout _items_layout;
		private readonly TextButton _button_save;

		/// <summary>
		/// Receives a snapshot of the items after the database work completes; it is skipped if
		/// that work throws.
		/// </summary>
		public Func<ImmutableArray<MaterialItem>, Task> AfterSaved;

		public MaterialMassPickupControl(IWindowContext window_context, ShopModel shop)
		{
			_window_context = window_context;
			_wrapper = window_context.Wrapper;
			_shop = shop;

			_items_layout = new StackLayout() { Padding = 0, Spacing = 0 };
			this.Children.Add(_items_layout);

			_button_save = new TextButton(_window_context)
			{
				Text = "#save".Translate(),
				ClickedCommand = new Command(async () =>
				{
					// The button stays disabled while a save runs, which blocks a second
					// concurrent save; finally re-enables it even when the save throws.
					try
					{
						_button_save.SetIsEnabled(false);
						await _handleSaveAsync();
					}
					finally
					{
						_button_save.SetIsEnabled(true);
					}
				}),
			};
			this.Children.Add(_button_save);

			// This button is not added to Children; the host gets it through
			// GetFloatingActionButtons and places it itself.
			_button_new = new FloatingActionButtonControl(_window_context)
			{
				AutomationId = "button-new-entry",
				StyleId = "button-new-entry",
				FontIcon = AssetsSyvonex.FONT_ICON_ADD_WHITE,
				ColorNormal = AppStyle.DefaultFloatingActionButtonColor,
				ColorPressed = Color.FromHex("#0086cc"),
				ColorRipple = Color.FromHex("#0086cc"),
				ClickedCommand = new Command(_ => _handleInputBarcode()),
				Size = Device.Idiom == TargetIdiom.Tablet ? FloatingActionButtonSize.Normal : FloatingActionButtonSize.Mini,
			};
		}

		public IEnumerable<FloatingActionButtonControl> GetFloatingActionButtons()
		{
			yield return _button_new;
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			// Items fill all but the bottom 46 units: 36 for the save button and a 10-unit gap.
			// With height 500, items get 454 and the button sits at y + 464.
			_items_layout.Layout(new Rectangle(x, y, width, height - 10 - 36));
			_button_save.Layout(new Rectangle(x, y + height - 36, width, 36));
		}

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			var layout_items_request = _items_layout.Measure(widthConstraint, heightConstraint);

			// The height adds 50 to the items' request, which covers the 36-unit button and
			// 10-unit gap with 4 to spare; the width request is fixed.
			return new SizeRequest(new Size(1000, layout_items_request.Request.Height + 50));
		}

		private void _handleInputBarcode()
		{
			EntryDialog dialog = new EntryDialog(_window_context, "#mass pickup barcode enter dialog title", "#mass pickup barcode enter dialog text", "", "#ok", "#cancel");
			dialog.Done += (s, e) =>
			{
				// A cancelled dialog adds nothing.
				if (!e.IsAccepted)
				{
					return;
				}
				string barcode = e.IsAccepted ? (e.Input ?? string.Empty) : string.Empty;
				AddMaterial(barcode, true);
			};
			_window_context.GetNavigation().OpenDialog(dialog);
		}

		private async Task _handleSaveAsync()
		{
			MaterialService svcMaterial = _wrapper.Get<MaterialService>();

			// The database work runs on a worker thread, and AfterSaved is invoked only after all
			// of it has completed.
			await Task.Run(async () =>
			{
				foreach (var item in _items)
				{
					// An item without a type record is saved under id 0.
					RowIdentifier type_material_id = item.TypeMaterial?.id ?? 0;

					// Candidates are this shop's materials of the same type with a delivery time,
					// no pickup time and amount 1. They are fetched once per item and removed as
					// used, so none is reused twice.
					var existing_materials_in_shop = svcMaterial.GetBy(o => o.material_shop_id == _shop.id && o.material_type_material_id == type_material_id && o.material_time_pickup.IsNull() && o.material_time_delivery.IsNotNull() && o.material_amount == 1).ToList();

					// With Amount 3 and two candidates, two are reused and one is created. A
					// created material is saved twice: once after shop assignment, once after
					// Pickup.
					for (int i = 0; i < item.Amount; ++i)
					{
						MaterialModel material = existing_materials_in_shop.FirstOrDefault();

						if (material != null)
						{
							existing_materials_in_shop.Remove(material);
						}
						else
						{
							material = new MaterialModel(TableInstance.Create(_wrapper, _shop.server_id)) { material_type_material_id = type_material_id };
							material.AssignToShop(_shop);
							await material.SaveAsync();
						}
						material.Pickup();
						await material.SaveAsync();
					}
				}
			});

			AfterSaved?.Invoke(_items.ImmutableArray);
		}

		public void AddMaterial(string barcode, bool move_up_and_focus)
		{
			// Uppercasing makes "ab12" and "AB12" share one cache key and one type.
			barcode = barcode.ToUpper();

			if (!_type_materials.TryGetValue(barcode, out ListTypeMaterialModel type_material))
			{
				// On a cache miss, the type is looked up on the shop's server by EAN, ignoring
				// case.
				type_material = _wrapper.Get<ListTypeMaterialService>().GetRow(o => o.server_id == _shop.server_id && o.type_material_ean.ToUpper() == barcode.ToUpper());
			}
			if (type_material == null)
			{
				// Unknown codes get a new saved type whose EAN is the barcode, so they are still
				// counted.
				type_material = new ListTypeMaterialModel(TableInstance.Create(_wrapper, _shop.server_id)) { type_material_ean = barcode };
				type_material.Save();
			}
			// Storing after lookup or creation lets the next scan of this code hit the cache.
			_type_materials[barcode] = type_material;

			AddMaterial(type_material, move_up_and_focus);
		}

		public void AddMaterial(ListTypeMaterialModel type_material, bool move_up_and_focus)
		{
			// Items match by record instance; the barcode cache keeps one instance per code, so
			// repeat scans land on the same item.
			var item = _items.FirstOrDefault(i => i.TypeMaterial == type_material);
			if (item == null)
			{
				item = new MaterialItem(type_material);
				AddItem(item);
			}
			// A new item starts at 0, so the first scan makes it 1.
			item.Amount++;
			UpdateItem(item, move_up_and_focus);
		}

		public void AddItem(MaterialItem item)
		{
			_items.Add(item);

			var control = new MaterialItemControl(_window_context, this, item);
			control.Update();
			// New rows go to the top of the stack.
			_items_layout.Children.Insert(0, control);

			this.RecalculateGridTable();
		}

		public void RemoveItem(MaterialItem item)
		{
			_items.Remove(item);

			// The children are copied first because rows are removed while iterating.
			foreach (MaterialItemControl control in _items_layout.Children.ToList())
			{
				if (control.Item == item)
				{
					_items_layout.Children.Remove(control);
				}
			}

			this.RecalculateGridTable();
		}

		public void UpdateItem(MaterialItem item, bool move_up_and_focus)
		{

			var control = _items_layout.Children.OfType<MaterialItemControl>().FirstOrDefault(i => i.Item == item);
			// If no row exists for the item, nothing is updated or recalculated.
			if (control != null)
			{
				if (move_up_and_focus)
				{
					_items_layout.Children.Remove(control);
					_items_layout.Children.Insert(0, control);
					// Open refreshes the row only when it was closed, so this Update keeps the
					// amount current when the row was already open.
					control.Update();
					control.Open();
				}
				else
				{
					control.Update();
				}
				this.RecalculateGridTable();
			}
		}

		public void ForEachItemControl(Action<MaterialItemControl> action)
		{
			foreach (MaterialItemControl control in _items_layout.Children)
			{
				action(control);
			}
		}

		/// <summary>
		/// The barcode arrives on a worker thread, so the add is queued to the main thread, where
		/// it touches the UI and item list. Handled is returned at once, whether or not the code
		/// matches a known type.
		/// </summary>
		BarcodeHandleResult IBarcodeEventHandler.TryHandleBarcodeOnWorkerThread(BluetoothDeviceDefinition device_definition, BluetoothDevice device, string code)
		{
			MainThread.Of(_wrapper).QueueInvokeOnMainThread(() => this.AddMaterial(code, true));

			return BarcodeHandleResult.Handled;
		}

		public class MaterialItem
		{
			private readonly ListTypeMaterialModel _type_material;
			/// <summary>
			/// This public field is changed both by the parent and by the row's plus and minus
			/// buttons.
			/// </summary>
			public int Amount;

			public ListTypeMaterialModel TypeMaterial => _type_material;

			public MaterialItem(ListTypeMaterialModel type_material)
			{
				_type_material = type_material;
			}
		}

		/// <summary>
		/// A tap toggles the row. An open row shows a second band of buttons and measures 80 high
		/// instead of 40.
		/// </summary>
		public class MaterialItemControl : FrameControl, ITouchEffectEvents
		{
			private readonly DelegateLayout _layout;
			private readonly MaterialMassPickupControl _parent;
			private readonly MaterialItem _item;
			private readonly TextControl _text_title, _text_amount;
			private readonly IconButton _button_plus, _button_minus, _button_delete;

			private bool _is_open;

			public MaterialItem Item => _item;

			public MaterialItemControl(IWindowContext window_context, MaterialMassPickupControl parent, MaterialItem item) : base(window_context)
			{
				_parent = parent;
				_item = item;

				_layout = new DelegateLayout(_window_context, InternalLayoutChildren);
				this.Margin = new Thickness(0, 5, 0, 5);
				this.Padding = new Thickness(10, 5, 10, 5);
				this.BorderColorType = FrameBorderColorType.OuterAndInner;
				this.BorderColor = Color.FromHex("#969696");
				this.BackgroundColor = Color.White;
				this.Effects.Add(Effect.Resolve("ALVITIA.TouchEffect"));

				_text_title = new TextControl(_window_context)
				{
					FontSize = AppStyleBase.DefaultFontSize + 2,
					Text = item.TypeMaterial?.type_material_title?.NullIfEmpty() ?? item.TypeMaterial?.type_material_ean?.NullIfEmpty() ?? "unknown",
					LineBreakMode = LineBreakMode.TailTruncation,
				};
				_layout.Children.Add(_text_title);

				_text_amount = new TextControl(_window_context)
				{
					FontSize = AppStyleBase.DefaultFontSize + 4,
					HorizontalTextAlignment = TextAlignment.End,
					LineBreakMode = LineBreakMode.TailTruncation,
				};
				_layout.Children.Add(_text_amount);

				_button_plus = new IconButton(_window_context, true)
				{
					SizeRequest = 28,
					FontIcon = AssetsSyvonex.FONT_ICON_ADD_BLACK,
					BackgroundColorNormal = Color.White,
					ClickedCommand = new Command(() =>
					{
						_item.Amount++;
						parent.UpdateItem(_item, move_up_and_focus: false);
					}),

				};
				_layout.Children.Add(_button_plus);

				_button_minus = new IconButton(_window_context, true)
				{
					SizeRequest = 28,
					FontIcon = AssetsSyvonex.FONT_ICON_REMOVE_BLACK,
					BackgroundColorNormal = Color.White,
					ClickedCommand = new Command(() =>
					{
						// Amount stops at 0; a row at 0 stays listed and save loops zero times for
						// it.
						if (_item.Amount > 0)
						{
							_item.Amount--;
						}
						parent.UpdateItem(_item, move_up_and_focus: false);
					}),
				};
				_layout.Children.Add(_button_minus);

				_button_delete = new IconButton(_window_context, true)
				{
					SizeRequest = 28,
					FontIcon = AssetsSyvonex.FONT_ICON_DELETE_RED,
					BackgroundColorNormal = Color.White,
					ClickedCommand = new Command(() =>
					{
						var parms = new ConfirmDialogParameters(_window_context)
						{
							Title = "#delete",
							Message = "#do you want to delete entry",
							ButtonConfirm = "#yes",
							ButtonCancel = "#no",
						};

						parms.HandleResult = (res)=>
						{
							// The item is removed only when the dialog is confirmed.
							if (res)
							{
								parent.RemoveItem(_item);
							}
						};
						Dialogs.OpenConfirmDialog(parms);
					}),
				};
				_layout.Children.Add(_button_delete);

				this.Content = _layout;
			}

			public void Update()
			{
				_text_amount.Text = _item.Amount.ToString();

				// The three buttons are visible only while the row is open.
				ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_button_plus, _button_minus, _button_delete] = _is_open;
			}

			bool ITouchEffectEvents.SendPressed(Point p)
			{
				// Accepting the press lets the matching release arrive, and the release toggles
				// the row.
				return true;
			}

			bool ITouchEffectEvents.SendReleased(Point p)
			{
				this._handleClicked();
				return true;
			}

			bool ITouchEffectEvents.SendCanceled(Point p)
			{
				return false;
			}

			private void _handleClicked()
			{
				if (_is_open)
				{
					this.Close();
				}
				else
				{
					this.Open();
				}
			}

			public void Open()
			{
				if (_is_open == false)
				{
					_is_open = true;
					// Opening one row closes every other row, compared by item, so at most one
					// stays open.
					_parent.ForEachItemControl((other_item_control) =>
					{
						if (other_item_control.Item != _item)
						{
							other_item_control.Close();
						}
					});
					this.Update();

					// Invalidating makes the row re-measure, switching between 40 and 80 high.
					this.InvalidateLayout();
					this.InvalidateMeasure();
				}
			}

			public void Close()
			{
				if (_is_open)
				{
					_is_open = false;
					this.Update();

					this.InvalidateLayout();
					this.InvalidateMeasure();
				}
			}

			internal void InternalLayoutChildren(double x, double y, double width, double height)
			{
				// The top band is 40 high, with the title leaving 100 on the right for the amount.
				// With width 300, the title gets 200 and the amount sits at x + 200.
				_text_title.Layout(new Rectangle(x, y, width - 100, 40));
				_text_amount.Layout(new Rectangle(x + width - 100, y, 100, 40));

				// The second band splits into three equal columns: delete, minus and plus from
				// left to right, each 100 wide at width 300.
				Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(_button_delete, new Rectangle(x + width / 3 * 0, y + 40, width / 3, 40));
				Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(_button_minus, new Rectangle(x + width / 3 * 1, y + 40, width / 3, 40));
				Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(_button_plus, new Rectangle(x + width / 3 * 2, y + 40, width / 3, 40));
			}

			protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
			{
				// The 80 and 40 heights match the open layout's two 40-unit bands and the closed
				// row's single band.
				if (_is_open)
				{
					return new SizeRequest(request: new Size(1000, 80));
				}
				return new SizeRequest(request: new Size(1000, 40));
			}
		}
	}
}

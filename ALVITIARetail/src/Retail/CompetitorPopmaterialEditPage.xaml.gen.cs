/*
 * Edits one competitor popmaterial record and the photos attached to it, on a page whose controls
 * are all built in code. The public constructor chains to the private one, which builds the
 * control tree, then attaches the record held in _row and the photo button commands. The base
 * EditPage calls InitializeEditModeAsync or InitializeCreateModeAsync; both set pickup visibility
 * and then call _loadControls, which fills the dropdowns and wires the date and pickup handlers.
 * Photos go through _savePhotoAsync into photo_control as COMPETITOR-POPMATERIAL shop assets, the
 * same type string used to reload them in edit mode. SaveAsync stores the record, leaves the page,
 * logs a shop time record, then links and saves the photo assets.
 */
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Xaml;
using ALVITIA.Xaml.Extensions;
using FFImageLoading.Forms;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using DateChangedEventArgs = ALVITIA.Forms.DateChangedEventArgs;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Seite: CompetitorPopmaterialEditPage
	/// </summary>
	[DefaultPagePermissions("competitor-appuser")]
	public class CompetitorPopmaterialEditPage : EditPage<CompetitorPopmaterialModel>
	{
		#region Felder

		/// <summary>
		/// Decides whether the pickup button may be shown in edit mode, and only while the record
		/// has no pickup time yet; create mode hides the button regardless of this value.
		/// </summary>
		private readonly bool _can_pickup;
		private readonly bool _can_deliver;
		/// <summary>
		/// All control fields are created in the private XAML constructor, which runs before the
		/// public constructor body, so they are non-null wherever the other members use them.
		/// </summary>
		private readonly ScrollView scrollview;
		private readonly ResponsiveTable gridtable;
		private readonly CollapseGroup collapsegroup_competitor;
		private readonly CollapseHeader headline_space;
		private readonly ResponsiveHeaderCell header_competitor_popmaterial_competitor_id;
		private readonly SelectBox dropdown_competitor_popmaterial_competitor_id;
		private readonly ResponsiveHeaderCell header_competitor_popmaterial_type_competitor_popmaterial_id;
		private readonly SelectBox dropdown_competitor_popmaterial_type_competitor_popmaterial_id;
		private readonly ResponsiveHeaderCell header_competitor_popmaterial_time_delivery;
		private readonly DateControl date_competitor_popmaterial_time_delivery;
		private readonly ResponsiveHeaderCell header_competitor_popmaterial_time_pickup;
		private readonly DateControl date_competitor_popmaterial_time_pickup;
		private readonly ResponsiveHeaderCell header_competitor_popmaterial_title;
		private readonly SelectBoxWithOther dropdown_competitor_popmaterial_title;
		private readonly ResponsiveHeaderCell header_competitor_popmaterial_comment;
		private readonly TextEditMultilineControl editor_competitor_popmaterial_comment;
		private readonly CollapseGroup collapsegroup_photos_edit;
		private readonly CollapseHeader headline_photos_edit;
		private readonly PhotoControl photo_control;
		private readonly TextButton button_take_picture;
		private readonly TextButton button_pick_picture;
		private readonly ValidationSubmitTextButton button_save;
		private readonly TextButton button_pickup;

		#endregion
		#region Konstruktor

		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="window_context">Der Fensterkontext.</param>
		/// <param name="mode">Der Modus, in der die Seite geöffnet wurde.</param>
		/// <param name="competitor_popmaterial">Der Datensatz, auf dem die Seite arbeiten soll.</param>
		public CompetitorPopmaterialEditPage(IWindowContext window_context, EditPageMode mode, CompetitorPopmaterialModel competitor_popmaterial, bool can_pickup = true, bool can_deliver = true)
			: this(new XamlParamaters(window_context), mode, mode == EditPageMode.Edit ? "#edit competitor_popmaterial" : "#new competitor_popmaterial")
		{
			// The record is assigned only after the chained constructor has built the controls, so
			// nothing in the control construction can read _row.
			_row = competitor_popmaterial;
			_can_pickup = can_pickup;
			_can_deliver = can_deliver;
			// The camera and gallery buttons get their commands here rather than in the layout
			// code, because the handlers need the page's window context and record.
			button_take_picture.ClickedCommand = new Command(() => _takePhoto());
			button_pick_picture.ClickedCommand = new Command(() => _pickPhoto());
			// The null-conditional passes a null shop to the photo control when no record is
			// given, instead of throwing.
			photo_control.SetShop(competitor_popmaterial?.GetShop());
		}
		#endregion
		#region Abgeleitete Member
		/// <summary>
		/// Hands the save button to the base EditPage, which owns the generic save handling.
		/// </summary>
		protected override TextButton base_button_save => button_save;

		#endregion
		/// <summary>
		/// Set by the caller before the page appears; WhenAppeared clears it after use, so the
		/// camera opens only on the first appearance.
		/// </summary>
		public bool TakePhotoOnLoad { get; set; }

		#region Abgeleitete Funktionen
		/// <summary>
		/// Wird aufgerufen, wenn die Seite im Bearbeitungsmodus geöffnet wurde.
		/// </summary>
		public override async Task InitializeEditModeAsync()
		{
			// A record that already has a pickup time shows that date read-only and hides the
			// pickup button, so a record cannot be booked out twice from this page.
			if (_row.competitor_popmaterial_time_pickup.IsNotNull())
			{
				DeclarationScope.IsVisible[date_competitor_popmaterial_time_pickup] = true;
				DeclarationScope.IsVisible[button_pickup] = false;
			}
			else
			{
				DeclarationScope.IsVisible[date_competitor_popmaterial_time_pickup] = false;
				// Without a pickup time the date field stays hidden, and the button appears only
				// when the constructor was given can_pickup true.
				DeclarationScope.IsVisible[button_pickup] = _can_pickup;
			}
			// Controls are filled before the photos are loaded; photo loading does not depend on
			// the dropdowns.
			_loadControls();
			// Loads only the assets whose type is COMPETITOR-POPMATERIAL and whose
			// competitor_popmaterial_id matches this record; _savePhotoAsync writes that type and
			// ApplyAsync in SaveAsync writes that id.
			photo_control.Load<ShopAssetModel, ShopAssetService>(shop_asset => shop_asset.shop_asset_type == "COMPETITOR-POPMATERIAL" && shop_asset.competitor_popmaterial_id == _row.id);
		}

		/// <summary>
		/// Wird aufgerufen, wenn die Seite im Erstellungsmodus geöffnet wurde.
		/// </summary>
		public override async Task InitializeCreateModeAsync()
		{
			// A new record has no pickup time and cannot be booked out yet, so the pickup date and
			// button are both hidden in create mode.
			DeclarationScope.IsVisible[date_competitor_popmaterial_time_pickup] = false;
			DeclarationScope.IsVisible[button_pickup] = false;
			_loadControls();
		}

		/// <summary>
		/// Speichert die Änderungen an den Datensätzen.
		/// </summary>
		public override async Task SaveAsync()
		{
			// The record is stored first, so everything after this step works with the saved row.
			await _row.SaveAsync();
			// Removes the type selection page from the navigation history, so navigating back
			// returns to the page before it rather than to that selection.
			await _window_context.GetNavigation().DeleteFromHistoryAsync<TypeCompetitorPopmaterialSelectPage>();
			await _window_context.GetNavigation().NavigateBackAsync();
			// The time record and the photo saving run after the navigation back, so they finish
			// while the page is already leaving the screen.
			await _createTimeRecordAsync();
			// Each pending asset is stamped with the saved record's shop, shop department,
			// competitor and id; a record without a resolvable competitor gets RowIdentifier.Zero
			// as the department.
			await photo_control.ApplyAsync<ShopAssetModel>((ShopAssetModel shop_asset) =>
			{
				shop_asset.shop_id = _row.competitor_popmaterial_shop_id;
				shop_asset.shop_department_id = _row.GetCompetitor()?.competitor_shop_department_id ?? RowIdentifier.Zero;
				shop_asset.competitor_id = _row.competitor_popmaterial_competitor_id;
				shop_asset.competitor_popmaterial_id = _row.id;
			});
			// Saves the assets only after ApplyAsync has filled in their links to the record.
			await photo_control.SaveAsync();
		}

		#endregion
		/// <summary>
		/// Runs each time the page appears, but the flag below limits the photo prompt to one time.
		/// </summary>
		protected override void WhenAppeared()
		{
			// When TakePhotoOnLoad is set, the camera is opened once, before the base appearance
			// handling runs.
			if (TakePhotoOnLoad)
			{
				// The flag is cleared before opening the camera, so a later appearance, for
				// example after returning from the camera, does not open it again.
				TakePhotoOnLoad = false;
				_takePhoto();
			}
			base.WhenAppeared();
		}

		#region Methoden

		/// <summary>
		/// Fills the three dropdowns, sets the date controls and wires their handlers; it is called
		/// once by whichever init method the base page runs.
		/// </summary>
		private void _loadControls()
		{
			// Any exception during setup is logged and shown to the user, and the steps after the
			// failing one are skipped, including the validation and grid recalculation at the end.
			try
			{
				// Offers only competitors of the record's own shop, preselecting the record's
				// current competitor id as the option key.
				dropdown_competitor_popmaterial_competitor_id.Source = OptionSource.Create<CompetitorModel>(
					() => Wrapper
						.Get<CompetitorService>()
						.GetBy(c => c.competitor_shop_id == _row.competitor_popmaterial_shop_id),
					() => (OptionKey)_row.competitor_popmaterial_competitor_id,
					DatabaseSchema.Table.ToOptionLong
				);
				// On selection the new key is written to the record and the title list is
				// refreshed, because its options depend on the competitor's list type.
				dropdown_competitor_popmaterial_competitor_id.OptionSelectedCommand = new Command<OptionSelectedEventArgs>((OptionSelectedEventArgs e) =>
				{
					_row.competitor_popmaterial_competitor_id = (RowIdentifier)e.NewOptionKey;
					Wrapper
						.Get<CompetitorPopmaterialService>();
					dropdown_competitor_popmaterial_title.Refresh();
				});
				// The competitor can be chosen only while the record has none resolved; once
				// GetCompetitor returns a value, the dropdown is locked.
				DeclarationScope.IsEnabled[dropdown_competitor_popmaterial_competitor_id] = _row.GetCompetitor() == null;
				// Offers every popmaterial type for the record's server, with the record's current
				// type preselected.
				dropdown_competitor_popmaterial_type_competitor_popmaterial_id.Source = OptionSource.Create<ListTypeCompetitorPopmaterialModel>(
					() => Wrapper
						.Get<ListTypeCompetitorPopmaterialService>()
						.GetAll(_row.server_id),
					() => (OptionKey)_row.competitor_popmaterial_type_competitor_popmaterial_id,
					DatabaseSchema.Table.ToOptionLong
				);
				// A new type changes the title options as well, so the title dropdown is refreshed
				// here too.
				dropdown_competitor_popmaterial_type_competitor_popmaterial_id.OptionSelectedCommand = new Command<OptionSelectedEventArgs>((OptionSelectedEventArgs e) =>
				{
					_row.competitor_popmaterial_type_competitor_popmaterial_id = (RowIdentifier)e.NewOptionKey;
					Wrapper
						.Get<CompetitorPopmaterialService>();
					dropdown_competitor_popmaterial_title.Refresh();
				});
				// Locked in the same way as the competitor dropdown: editable only while the
				// record has no resolvable type.
				DeclarationScope.IsEnabled[dropdown_competitor_popmaterial_type_competitor_popmaterial_id] = _row.GetListTypeCompetitorPopmaterial() == null;
				Wrapper
					.Get<ListService>();
				CompetitorPopmaterialService svcCompetitorPopmaterial = Wrapper
					.Get<CompetitorPopmaterialService>();
				// The title options are recomputed from the current type and the competitor's list
				// type each time the source is read; with no competitor, null is passed as the
				// list type.
				dropdown_competitor_popmaterial_title.Source = OptionSource.Create(() => svcCompetitorPopmaterial.GetListCompetitorPopmaterialTitle(_row.GetListTypeCompetitorPopmaterial(), _row.GetCompetitor()?.GetListTypeCompetitor()));
				// The control shows the date part of the record's stored timestamp.
				date_competitor_popmaterial_time_delivery.Date = _row.competitor_popmaterial_time_delivery.Date;
				date_competitor_popmaterial_time_delivery.DateSelected += (object sender, DateChangedEventArgs e) =>
				{
					// The chosen date is written back as a Unix timestamp, and validation is
					// triggered again because the date can affect whether save and pickup are
					// allowed.
					_row.competitor_popmaterial_time_delivery = e.NewDate.UnixTimestamp;
					TriggerValidation();
				};
				// The pickup date is only displayed; unlike the delivery date it has no handler,
				// so the page sets it solely through the pickup button.
				date_competitor_popmaterial_time_pickup.Date = _row.competitor_popmaterial_time_pickup.Date;
				// Booking out asks for confirmation first; only a yes answer stamps the pickup
				// time with the current time and triggers a save.
				button_pickup.Clicked += (object sender, EventArgs e) =>
				{
					ConfirmDialogParameters confirmDialogParameters = new ConfirmDialogParameters(_window_context);
					confirmDialogParameters.Title = "#book out".Translate();
					confirmDialogParameters.Message = "#competitor_popmaterial pickup".Translate();
					confirmDialogParameters.ButtonConfirm = "#yes";
					confirmDialogParameters.ButtonCancel = "#no";
					confirmDialogParameters.HandleResult = delegate (bool res)
					{
						if (res)
						{
							_row.competitor_popmaterial_time_pickup = UnixTimestamp.Now;
							// TriggerSave goes through the base page's save handling, which leads
							// to SaveAsync and so stores the new pickup time.
							TriggerSave();
						}
					};
					Dialogs.OpenConfirmDialog(confirmDialogParameters);
				};
				// Runs validation once after all sources are set, so the submit buttons start in
				// the right state.
				TriggerValidation();
				// The grid layout is recalculated after the visibility and content changes made
				// above.
				gridtable.RecalculateGridTable();
			}
			catch (Exception e2)
			{
				Log.Error(e2);
				Dialogs.OpenMessageBox(_window_context, e2);
			}
		}

		private void _takePhoto()
		{
			// Without an available camera the method returns silently and nothing is shown.
			if (!CameraHelper.IsCameraAvailable(_wrapper))
			{
				return;
			}
			CameraHelper.TakePhoto(_window_context, async delegate (PhotoSavedEventArgs photo_file)
			{
				// A null result means no photo was taken, so nothing is saved.
				if (photo_file != null)
				{
					await _savePhotoAsync((PhotoFile)photo_file);
				}
			});
		}

		private void _pickPhoto()
		{
			// Unlike _takePhoto there is no camera check here, since picking reads from the
			// gallery.
			CameraHelper.PickPhoto(_window_context, async delegate (PhotoSavedEventArgs photo_file)
			{
				if (photo_file != null)
				{
					await _savePhotoAsync((PhotoFile)photo_file);
				}
			});
		}

		private async Task _savePhotoAsync(PhotoFile photo_file)
		{
			// The first delegate sets the name and the COMPETITOR-POPMATERIAL type that the
			// edit-mode filter looks for; the second links the asset to the record.
			await photo_control.HandlePhotoAsync<ShopAssetModel>(_row.server_id, photo_file, delegate (ShopAssetModel shop_asset)
			{
				shop_asset.shop_asset_name = "competitor-popmaterial";
				shop_asset.shop_asset_type = "COMPETITOR-POPMATERIAL";
			}, async delegate (ShopAssetModel shop_asset)
			{
				// The record keeps the guid of the latest handled photo, so each new photo
				// replaces the previous link on the record.
				_row.competitor_popmaterial_shop_asset_guid = shop_asset.guid;
				// The asset's user is the current user's id for the record's server, looked up by
				// the record's server_id.
				shop_asset.user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _row.server_id];
			});
		}

		public override async Task<MenuDefinition> GetMenuAsync()
		{
			// Uses the shop menu of the record's shop.
			return await MenuDefinition_Shop.GetAsync(_window_context, _row.GetShop());
		}

		protected override System.Collections.Generic.IEnumerable<View> _getValidationSubmitElements()
		{
			// Both buttons are gated by validation, so booking out is blocked for the same inputs
			// that block saving.
			return new View[2] { button_save, button_pickup };
		}

		protected async Task _createTimeRecordAsync()
		{
			// Without a record there is nothing to log, so the method returns.
			if (_row == null)
			{
				return;
			}
			ShopModel shop = _row.GetShop();
			// A record whose shop cannot be resolved logs no activity.
			if (shop != null)
			{
				await shop.AddUserActivityAsync(_window_context, delegate (TimeRecordModel.JsonShop json)
				{
					// Adds one popmaterial entry to the shop's activity record; a missing
					// competitor or type gives an empty title instead of null.
					json.competitor_popmaterials.Add(new TimeRecordModel.JsonShop.CompetitorPopmaterialEntry
					{
						competitor_id = _row.competitor_popmaterial_competitor_id,
						competitor_title = _row.GetCompetitor()?._competitor_title ?? string.Empty,
						competitor_popmaterial_id = _row.id,
						competitor_popmaterial_title = _row.GetListTypeCompetitorPopmaterial()?.type_competitor_popmaterial_title ?? string.Empty
					});
				});
			}
		}
		#endregion
		/// <summary>
		/// Gives null when the binding context is not a CompetitorPopmaterialModel; the title
		/// binding below reads the model through this property.
		/// </summary>
		public CompetitorPopmaterialModel XamlBindingContext => BindingContext as CompetitorPopmaterialModel;

		#region Konstruktor (XAML)

		/// <summary>
		/// Konstruktor (XAML).
		/// </summary>
		/// <param name="xaml_parameters">Die XAML-Parameter.</param>
		/// <param name="mode">Parameter aus XAML.</param>
		/// <param name="title">Parameter aus XAML.</param>
		private CompetitorPopmaterialEditPage(XamlParamaters xaml_parameters, EditPageMode mode, string title)
			: base(xaml_parameters.GetWindowContext(), mode, title)
		{
			// Create XAML element instances.
			scrollview = new ScrollView();
			// Every control gets the same window context; the header and data cells are local
			// because only their content and sizes are set here.
			gridtable = new ResponsiveTable(xaml_parameters.GetWindowContext());
			collapsegroup_competitor = new CollapseGroup(xaml_parameters.GetWindowContext());
			headline_space = new CollapseHeader(xaml_parameters.GetWindowContext());
			CollapseBody collapsebody1 = new CollapseBody(xaml_parameters.GetWindowContext());
			header_competitor_popmaterial_competitor_id = new ResponsiveHeaderCell(xaml_parameters.GetWindowContext());
			ResponsiveDataCell cell_competitor_popmaterial_competitor_id = new ResponsiveDataCell(xaml_parameters.GetWindowContext());
			dropdown_competitor_popmaterial_competitor_id = new SelectBox(xaml_parameters.GetWindowContext());
			header_competitor_popmaterial_type_competitor_popmaterial_id = new ResponsiveHeaderCell(xaml_parameters.GetWindowContext());
			ResponsiveDataCell cell_competitor_popmaterial_type_competitor_popmaterial_id = new ResponsiveDataCell(xaml_parameters.GetWindowContext());
			dropdown_competitor_popmaterial_type_competitor_popmaterial_id = new SelectBox(xaml_parameters.GetWindowContext());
			header_competitor_popmaterial_time_delivery = new ResponsiveHeaderCell(xaml_parameters.GetWindowContext());
			ResponsiveDataCell cell_competitor_popmaterial_time_delivery = new ResponsiveDataCell(xaml_parameters.GetWindowContext());
			date_competitor_popmaterial_time_delivery = new DateControl(xaml_parameters.GetWindowContext());
			header_competitor_popmaterial_time_pickup = new ResponsiveHeaderCell(xaml_parameters.GetWindowContext());
			ResponsiveDataCell cell_competitor_popmaterial_time_pickup = new ResponsiveDataCell(xaml_parameters.GetWindowContext());
			date_competitor_popmaterial_time_pickup = new DateControl(xaml_parameters.GetWindowContext());
			header_competitor_popmaterial_title = new ResponsiveHeaderCell(xaml_parameters.GetWindowContext());
			ResponsiveDataCell cell_competitor_popmaterial_title = new ResponsiveDataCell(xaml_parameters.GetWindowContext());
			dropdown_competitor_popmaterial_title = new SelectBoxWithOther(xaml_parameters.GetWindowContext());
			header_competitor_popmaterial_comment = new ResponsiveHeaderCell(xaml_parameters.GetWindowContext());
			ResponsiveCell cell_competitor_popmaterial_comment = new ResponsiveCell(xaml_parameters.GetWindowContext());
			editor_competitor_popmaterial_comment = new TextEditMultilineControl(xaml_parameters.GetWindowContext());
			ResponsiveSpaceCell space_competitor = new ResponsiveSpaceCell(xaml_parameters.GetWindowContext());
			collapsegroup_photos_edit = new CollapseGroup(xaml_parameters.GetWindowContext());
			headline_photos_edit = new CollapseHeader(xaml_parameters.GetWindowContext());
			CollapseBody collapsebody2 = new CollapseBody(xaml_parameters.GetWindowContext());
			ResponsiveCell cell112 = new ResponsiveCell(xaml_parameters.GetWindowContext());
			photo_control = new PhotoControl(xaml_parameters.GetWindowContext());
			ResponsiveSpaceCell space_photo_control = new ResponsiveSpaceCell(xaml_parameters.GetWindowContext());
			ResponsiveCell cell122 = new ResponsiveCell(xaml_parameters.GetWindowContext());
			button_take_picture = new TextButton(xaml_parameters.GetWindowContext());
			ResponsiveCell responsivecell1 = new ResponsiveCell(xaml_parameters.GetWindowContext());
			button_pick_picture = new TextButton(xaml_parameters.GetWindowContext());
			ResponsiveSpaceCell space_photos_edit = new ResponsiveSpaceCell(xaml_parameters.GetWindowContext());
			ResponsiveSpaceCell space_head = new ResponsiveSpaceCell(xaml_parameters.GetWindowContext());
			ResponsiveSpaceCell space_bottom = new ResponsiveSpaceCell(xaml_parameters.GetWindowContext());
			ResponsiveCell cell131 = new ResponsiveCell(xaml_parameters.GetWindowContext());
			button_save = new ValidationSubmitTextButton(xaml_parameters.GetWindowContext());
			ResponsiveSpaceCell space_button_save = new ResponsiveSpaceCell(xaml_parameters.GetWindowContext());
			ResponsiveCell cell132 = new ResponsiveCell(xaml_parameters.GetWindowContext());
			button_pickup = new TextButton(xaml_parameters.GetWindowContext());

			// Set properties.
			this.SetUsingsFromXaml("System,ALVITIA.Framework,ALVITIA.Forms,ALVITIA.Forms.Properties,FFImageLoading.Forms,ALVITIA.Models,ALVITIA.Retail");
			// These calls record the page's XAML metadata (class, type argument, constructor
			// signature, binding context type) on the page.
			this.SetClassFromXaml("ALVITIA.Retail.CompetitorPopmaterialEditPage");
			this.SetTypeArgumentsFromXaml("m:CompetitorPopmaterial");
			this.SetConstructorArgumentsFromXaml("EditPageMode,string");
			this.SetXamlBindingContextTypeFromXaml(typeof(CompetitorPopmaterialModel));
			scrollview.SetNameFromXaml("scrollview");
			scrollview.SetOrientationFromXaml((ScrollOrientation)XamlEnumValues_Orientation.Vertical);
			scrollview.SetVerticalOptionsFromXaml(XamlEnumValues_VerticalOptions.FillAndExpand);
			scrollview.SetHorizontalOptionsFromXaml(XamlEnumValues_HorizontalOptions.FillAndExpand);
			// Padding is given as a XAML-style string of four values, 10 on each side.
			gridtable.SetPaddingFromXaml((Thickness)new XamlStringValue("10,10,10,10"));
			AppStyle.SetHasAutoBottomPadding(gridtable, true);
			gridtable.SetSpacingFromXaml(10L);
			gridtable.SetNameFromXaml("gridtable");
			collapsegroup_competitor.SetNameFromXaml("collapsegroup_competitor");
			// Both collapse groups start expanded.
			collapsegroup_competitor.SetIsCollapsedFromXaml(false);
			headline_space.SetNameFromXaml("headline_space");
			headline_space.SetLevelFromXaml(1);
			headline_space.SetTextFromXaml("#competitor_popmaterial short");
			header_competitor_popmaterial_competitor_id.SetNameFromXaml("header_competitor_popmaterial_competitor_id");
			// Header texts are keys beginning with #, in the same form the page uses for
			// translated texts.
			header_competitor_popmaterial_competitor_id.SetTextFromXaml("#competitor_popmaterial_competitor_id:");
			// Each header and its data cell get S 50, so a header and its field form a 50 and 50
			// pair on that size.
			header_competitor_popmaterial_competitor_id.SetSFromXaml(50);
			// Ties the header's width or height to its dropdown, so the label lines up with the
			// field.
			BindingProperties.SetMaster(header_competitor_popmaterial_competitor_id, dropdown_competitor_popmaterial_competitor_id, MasterSlaveRelationshipType.WidthOrHeight);
			cell_competitor_popmaterial_competitor_id.SetSFromXaml(50);
			dropdown_competitor_popmaterial_competitor_id.SetNameFromXaml("dropdown_competitor_popmaterial_competitor_id");
			cell_competitor_popmaterial_competitor_id.SetContentFromXaml(dropdown_competitor_popmaterial_competitor_id);
			header_competitor_popmaterial_type_competitor_popmaterial_id.SetNameFromXaml("header_competitor_popmaterial_type_competitor_popmaterial_id");
			header_competitor_popmaterial_type_competitor_popmaterial_id.SetTextFromXaml("#competitor_popmaterial_type_competitor_popmaterial_id:");
			header_competitor_popmaterial_type_competitor_popmaterial_id.SetSFromXaml(50);
			BindingProperties.SetMaster(header_competitor_popmaterial_type_competitor_popmaterial_id, dropdown_competitor_popmaterial_type_competitor_popmaterial_id, MasterSlaveRelationshipType.WidthOrHeight);
			cell_competitor_popmaterial_type_competitor_popmaterial_id.SetSFromXaml(50);
			dropdown_competitor_popmaterial_type_competitor_popmaterial_id.SetNameFromXaml("dropdown_competitor_popmaterial_type_competitor_popmaterial_id");
			cell_competitor_popmaterial_type_competitor_popmaterial_id.SetContentFromXaml(dropdown_competitor_popmaterial_type_competitor_popmaterial_id);
			header_competitor_popmaterial_time_delivery.SetNameFromXaml("header_competitor_popmaterial_time_delivery");
			header_competitor_popmaterial_time_delivery.SetTextFromXaml("#timestamp delivery:");
			header_competitor_popmaterial_time_delivery.SetSFromXaml(50);
			BindingProperties.SetMaster(header_competitor_popmaterial_time_delivery, date_competitor_popmaterial_time_delivery, MasterSlaveRelationshipType.WidthOrHeight);
			cell_competitor_popmaterial_time_delivery.SetSFromXaml(50);
			date_competitor_popmaterial_time_delivery.SetNameFromXaml("date_competitor_popmaterial_time_delivery");
			cell_competitor_popmaterial_time_delivery.SetContentFromXaml(date_competitor_popmaterial_time_delivery);
			header_competitor_popmaterial_time_pickup.SetNameFromXaml("header_competitor_popmaterial_time_pickup");
			header_competitor_popmaterial_time_pickup.SetTextFromXaml("#timestamp pickup:");
			header_competitor_popmaterial_time_pickup.SetSFromXaml(50);
			BindingProperties.SetMaster(header_competitor_popmaterial_time_pickup, date_competitor_popmaterial_time_pickup, MasterSlaveRelationshipType.WidthOrHeight);
			cell_competitor_popmaterial_time_pickup.SetSFromXaml(50);
			date_competitor_popmaterial_time_pickup.SetNameFromXaml("date_competitor_popmaterial_time_pickup");
			cell_competitor_popmaterial_time_pickup.SetContentFromXaml(date_competitor_popmaterial_time_pickup);
			header_competitor_popmaterial_title.SetTextFromXaml("#competitor_popmaterial_title:");
			header_competitor_popmaterial_title.SetNameFromXaml("header_competitor_popmaterial_title");
			header_competitor_popmaterial_title.SetSFromXaml(50);
			BindingProperties.SetMaster(header_competitor_popmaterial_title, dropdown_competitor_popmaterial_title, MasterSlaveRelationshipType.WidthOrHeight);
			cell_competitor_popmaterial_title.SetSFromXaml(50);
			dropdown_competitor_popmaterial_title.SetNameFromXaml("dropdown_competitor_popmaterial_title");
			try
			{
				// Two-way binding of the title: the getter wraps the model's title in a
				// XamlStringValue, the setter writes the new value back.
				XamlBinding.BindProperty<CompetitorPopmaterialModel>(() => XamlBindingContext, dropdown_competitor_popmaterial_title, (CompetitorPopmaterialModel model) => new XamlStringValue(model.competitor_popmaterial_title), delegate (CompetitorPopmaterialModel model, XamlValueChangedEventArgs<XamlStringValue> args) { model.competitor_popmaterial_title = (string)args.NewValue; });
			}
			catch (Exception ex)
			{
				// A failed title binding is logged as fatal, but the page is still built without
				// it.
				Log.Fatal(ex);
			}
			cell_competitor_popmaterial_title.SetContentFromXaml(dropdown_competitor_popmaterial_title);
			header_competitor_popmaterial_comment.SetTextFromXaml("#competitor_popmaterial_comment:");
			header_competitor_popmaterial_comment.SetNameFromXaml("header_competitor_popmaterial_comment");
			header_competitor_popmaterial_comment.SetSFromXaml(50);
			BindingProperties.SetMaster(header_competitor_popmaterial_comment, editor_competitor_popmaterial_comment, MasterSlaveRelationshipType.WidthOrHeight);
			// The comment cell takes the full width at every size, unlike the 50 and 50 pairs
			// above.
			cell_competitor_popmaterial_comment.SetAlwaysFromXaml(100);
			editor_competitor_popmaterial_comment.SetNameFromXaml("editor_competitor_popmaterial_comment");
			editor_competitor_popmaterial_comment.SetPlaceholderFromXaml("#competitor_popmaterial_comment placeholder");
			editor_competitor_popmaterial_comment.SetHeightRequestFromXaml(80);
			// A standard two-way binding to the model's competitor_popmaterial_comment, resolved
			// through the page's BindingContext.
			editor_competitor_popmaterial_comment.SetBinding(TextBoxBaseControl.TextProperty, new Binding { Path = "competitor_popmaterial_comment", Mode = BindingMode.TwoWay });
			cell_competitor_popmaterial_comment.SetContentFromXaml(editor_competitor_popmaterial_comment);
			// The thirteen children are the header and cell pairs in display order, ending with a
			// spacer.
			collapsebody1.SetContentFromXaml(new IResponsiveTableChild[13]
			{
				header_competitor_popmaterial_competitor_id,
				cell_competitor_popmaterial_competitor_id,
				header_competitor_popmaterial_type_competitor_popmaterial_id,
				cell_competitor_popmaterial_type_competitor_popmaterial_id,
				header_competitor_popmaterial_time_delivery,
				cell_competitor_popmaterial_time_delivery,
				header_competitor_popmaterial_time_pickup,
				cell_competitor_popmaterial_time_pickup,
				header_competitor_popmaterial_title,
				cell_competitor_popmaterial_title,
				header_competitor_popmaterial_comment,
				cell_competitor_popmaterial_comment,
				space_competitor
			});
			collapsegroup_competitor.SetContentFromXaml(new View[2] { headline_space, collapsebody1 });
			collapsegroup_photos_edit.SetIsCollapsedFromXaml(false);
			collapsegroup_photos_edit.SetNameFromXaml("collapsegroup_photos_edit");
			headline_photos_edit.SetNameFromXaml("headline_photos_edit");
			headline_photos_edit.SetLevelFromXaml(1);
			headline_photos_edit.SetTextFromXaml("#photos");
			cell112.SetAlwaysFromXaml(100);
			photo_control.SetNameFromXaml("photo_control");
			cell112.SetContentFromXaml(photo_control);
			cell122.SetClearFromXaml(true);
			// The take-photo and gallery buttons share one row, 70 and 30 of the width.
			cell122.SetAlwaysFromXaml(70);
			button_take_picture.SetNameFromXaml("button_take_picture");
			button_take_picture.SetColorTypeFromXaml(XamlEnumValues_ColorType.Primary);
			button_take_picture.SetHorizontalOptionsFromXaml(XamlEnumValues_HorizontalOptions.FillAndExpand);
			button_take_picture.SetTextFromXaml("#new photo");
			button_take_picture.SetHeightRequestFromXaml(30);
			cell122.SetContentFromXaml(button_take_picture);
			responsivecell1.SetAlwaysFromXaml(30);
			button_pick_picture.SetNameFromXaml("button_pick_picture");
			button_pick_picture.SetColorTypeFromXaml(XamlEnumValues_ColorType.Primary);
			button_pick_picture.SetHorizontalOptionsFromXaml(XamlEnumValues_HorizontalOptions.FillAndExpand);
			button_pick_picture.SetTextFromXaml("#gallery");
			button_pick_picture.SetHeightRequestFromXaml(30);
			responsivecell1.SetContentFromXaml(button_pick_picture);
			// Photos come first, then a spacer, the two photo buttons and a final spacer.
			collapsebody2.SetContentFromXaml(new IResponsiveTableChild[5] { cell112, space_photo_control, cell122, responsivecell1, space_photos_edit });
			collapsegroup_photos_edit.SetContentFromXaml(new View[2] { headline_photos_edit, collapsebody2 });
			cell131.SetAlwaysFromXaml(100);
			button_save.SetNameFromXaml("button_save");
			button_save.SetColorTypeFromXaml(XamlEnumValues_ColorType.Success);
			button_save.SetHorizontalOptionsFromXaml(XamlEnumValues_HorizontalOptions.FillAndExpand);
			button_save.SetTextFromXaml("#save");
			cell131.SetContentFromXaml(button_save);
			cell132.SetAlwaysFromXaml(100);
			button_pickup.SetNameFromXaml("button_pickup");
			// The pickup button gets the Warning color, setting it apart from the Success-colored
			// save button.
			button_pickup.SetColorTypeFromXaml(XamlEnumValues_ColorType.Warning);
			button_pickup.SetHorizontalOptionsFromXaml(XamlEnumValues_HorizontalOptions.FillAndExpand);
			button_pickup.SetTextFromXaml("#book out");
			cell132.SetContentFromXaml(button_pickup);
			// Top-level order: the record fields, the photos, two spacers, the save button, a
			// spacer and the pickup button last.
			gridtable.SetContentFromXaml(new IResponsiveTableChild[7] { collapsegroup_competitor, collapsegroup_photos_edit, space_head, space_bottom, cell131, space_button_save, cell132 });
			scrollview.SetContentFromXaml(gridtable);
			// The scroll view becomes the page content, so the whole table scrolls vertically.
			this.SetContentFromXaml(scrollview);
		}
		#endregion
	}
}

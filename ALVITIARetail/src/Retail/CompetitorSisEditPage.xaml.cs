/*
 * Edits a competitor SIS record for a shop, or creates one. The edit and create initializers each
 * call _loadControls, which connects the dropdowns, dates, the staff-presence dialog and the
 * pickup confirmation to _row. Photos come from the camera or the gallery and pass through
 * _savePhotoAsync, which tags them as shop assets and links them to the row. SaveAsync saves the
 * row first, navigates back, logs user activity and then stamps the row's shop, competitor and id
 * onto the photos before saving them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using Xamarin.Forms;
using static ALVITIA.Forms.Properties.ViewProperties;

namespace ALVITIA.Retail
{
	[DefaultPagePermissions( "competitor-appuser" )]
	public partial class CompetitorSisEditPage : EditPage<CompetitorSisModel>
	{
		private readonly bool _can_pickup;
		private readonly bool _can_deliver;

		/// <summary>
		///		If set to true, the camera is opened when the page appears.
		/// </summary>
		public bool TakePhotoOnLoad { get; set; }

		/// <summary>
		/// Chains to the XAML constructor, which gets an edit or new title key chosen by mode. A
		/// null record passes a null shop to the photo control.
		/// </summary>
		public CompetitorSisEditPage( IWindowContext window_context, EditPageMode mode, CompetitorSisModel competitor_sis, bool can_pickup = true, bool can_deliver = true )
			: this( new Xaml.XamlParamaters( window_context ), mode, mode == EditPageMode.Edit ? "#edit competitor_sis" : "#new competitor_sis" )
		{
			_row = competitor_sis;
			_can_pickup = can_pickup;
			_can_deliver = can_deliver;

			button_take_picture.ClickedCommand = new Command( () => _takePhoto() );
			button_pick_picture.ClickedCommand = new Command( () => _pickPhoto() );

			photo_control.SetShop( competitor_sis?.GetShop() );
		}

		protected override TextButton base_button_save => button_save;

		/// <inheritdoc />
		public override async Task InitializeEditModeAsync()
		{
			// Once a pickup time exists, the date is shown and the book-out button is hidden.
			// Otherwise the button is offered.
			if( _row.competitor_sis_time_pickup.IsNotNull() )
			{
				date_competitor_sis_time_pickup.SetIsVisible( true );
				button_pickup.SetIsVisible( false );
			}
			else
			{
				date_competitor_sis_time_pickup.SetIsVisible( false );
				button_pickup.SetIsVisible( true );
			}
			_loadControls();

			// Loads only assets of type COMPETITOR-SIS whose competitor_sis_id matches this row,
			// the same type that _savePhotoAsync assigns.
			photo_control.Load<ShopAssetModel, ShopAssetService>(shop_asset => shop_asset.shop_asset_type == "COMPETITOR-SIS" && shop_asset.competitor_sis_id.IsEqualTo( _row.id ) );
		}

		/// <inheritdoc />
		public override async Task InitializeCreateModeAsync()
		{
			// Both pickup controls are hidden, so a pickup can only be booked from edit mode.
			date_competitor_sis_time_pickup.SetIsVisible( false );
			button_pickup.SetIsVisible( false );
			_loadControls();
		}

		public override async Task SaveAsync()
		{
			// Saving the row first gives _row.id a value before the time record and the photos
			// read it. The remaining awaits run after navigation has already left the page.
			await _row.SaveAsync();
			await _window_context.GetNavigation().NavigateBackAsync();
			await _createTimeRecordAsync();

			await photo_control.ApplyAsync<ShopAssetModel>(
				shop_asset =>
				{
					shop_asset.shop_id = _row.competitor_sis_shop_id;
					// Falls back to RowIdentifier.Zero when the row resolves no competitor.
					shop_asset.shop_department_id = _row.GetCompetitor()?.competitor_shop_department_id ?? RowIdentifier.Zero;
					shop_asset.competitor_id = _row.competitor_sis_competitor_id;
                    shop_asset.competitor_sis_id = _row.id;
				} );

			await photo_control.SaveAsync();
		}

		protected override void WhenAppeared()
		{
			// The flag is cleared before the camera opens, so the photo is requested only on the
			// first appearance.
			if( TakePhotoOnLoad )
			{
				TakePhotoOnLoad = false;
				_takePhoto();
			}

			base.WhenAppeared();
		}

		private void _loadControls()
		{
			try
			{
				var model = _row;

				// Offers only the competitors of the row's own shop, and the selected key is read
				// back from the row.
				dropdown_competitor_sis_competitor_id.Source = OptionSource.Create( () => Wrapper.Get<CompetitorService>().GetBy( c => c.competitor_shop_id.IsEqualTo( _row.competitor_sis_shop_id ) ), () => _row.competitor_sis_competitor_id, Table.ToOptionLong );
				dropdown_competitor_sis_competitor_id.OptionSelectedCommand = new Command<OptionSelectedEventArgs>( e =>
				{
					// The campaign, innovation, pros and cons sources depend on the competitor's
					// list type, so they are refreshed after the competitor changes.
					_row.competitor_sis_competitor_id = (RowIdentifier) e.NewOptionKey;
					Wrapper.Get<CompetitorSisService>();
					dropdown_competitor_sis_current_campaign.Refresh();
					dropdown_competitor_sis_innovation.Refresh();
					dropdown_competitor_sis_pros.Refresh();
					dropdown_competitor_sis_cons.Refresh();
				} );
				// The competitor cannot be changed once the row already resolves one.
				dropdown_competitor_sis_competitor_id.SetIsEnabled( model.GetCompetitor() == null );
				date_competitor_sis_time_delivery.Date = _row.competitor_sis_time_delivery.Date;
				date_competitor_sis_time_delivery.DateSelected += ( sender, e ) =>
				{
					// Stores the picked date as a Unix timestamp and revalidates, since the save
					// and pickup buttons depend on validation.
					_row.competitor_sis_time_delivery = e.NewDate.UnixTimestamp;
					TriggerValidation();
				};
				date_competitor_sis_time_pickup.Date = _row.competitor_sis_time_pickup.Date;

				var svcList = Wrapper.Get<ListService>();
				var svcCompetitorSis = Wrapper.Get<CompetitorSisService>();

				// Each of these sources calls GetCompetitor when it is evaluated, so a refresh
				// picks up the new competitor. With no competitor, a null list type is passed.
				dropdown_competitor_sis_current_campaign.Source = OptionSource.Create( () => svcCompetitorSis.GetListCompetitorSisCurrentCampaign( _row.GetCompetitor()?.GetListTypeCompetitor() ) );
				dropdown_competitor_sis_customer_effect.Source = OptionSource.Create( () => svcList.ListCompetitorSisCustomerEffect );
				dropdown_competitor_sis_customer_magnet.Source = OptionSource.Create( () => svcList.ListCompetitorSisCustomerMagnet );
				dropdown_competitor_sis_visibility.Source = OptionSource.Create( () => svcList.ListCompetitorSisVisibility );
				dropdown_competitor_sis_innovation.Source = OptionSource.Create( () => svcCompetitorSis.GetListCompetitorSisInnovation( _row.GetCompetitor()?.GetListTypeCompetitor() ) );
				dropdown_competitor_sis_pros.Source = OptionSource.Create( () => svcCompetitorSis.GetListCompetitorSisPros( _row.GetCompetitor()?.GetListTypeCompetitor() ) );
				dropdown_competitor_sis_cons.Source = OptionSource.Create( () => svcCompetitorSis.GetListCompetitorSisCons( _row.GetCompetitor()?.GetListTypeCompetitor() ) );
				dropdown_competitor_sis_alarm.Source = OptionSource.Create( () => svcList.ListCompetitorSisAlarm );
				dropdown_competitor_sis_location_score.Source = OptionSource.Create( () => svcList.ListCompetitorLocationScore );
				dropdown_competitor_sis_location_from_entry.Source = OptionSource.Create( () => svcList.ListCompetitorSisLocationFromEntry );
			
				editor_competitor_sis_staff_presence.ClickedCommand = new Command( () =>
				{
					var dialog = new DayTimeDialog( _window_context, "#competitor_sis_staff_presence" );
					// A null hex string is treated as empty.
					dialog.Load( new DayTimeData( _row.competitor_sis_staff_presence_hex ?? string.Empty ) );
					dialog.OpenDialog();
					dialog.Done += ( _s, _e ) =>
					{
						// The row stores the hex form, while the editor shows the same data
						// formatted for the user's language.
						_row.competitor_sis_staff_presence_hex = _e.Data.ToHexString();
						editor_competitor_sis_staff_presence.Text = _e.Data.FormatLocal( _wrapper.GetLanguage() );
					};
				} );
				editor_competitor_sis_staff_presence.Text = new DayTimeData( _row.competitor_sis_staff_presence_hex ?? string.Empty ).FormatLocal( _wrapper.GetLanguage() );
				// Valid only when at least one day or time is set.
				editor_competitor_sis_staff_presence.SetValidationFunction( bindable => DayTimeData.IsAnythingSet( _row.competitor_sis_staff_presence_hex ?? string.Empty ) );
				
				button_pickup.Clicked += (sender, e) =>
				{
					var parameters = new ConfirmDialogParameters(_window_context)
					{
						Title = "#book out".Translate(),
						Message = "#competitor_sis pickup".Translate(),
						ButtonConfirm = "#yes",
						ButtonCancel = "#no",
						HandleResult = res =>
						{
							if (res)
							{
								// Confirming stamps the current time as the pickup and saves.
								// Answering no changes nothing.
								_row.competitor_sis_time_pickup = UnixTimestamp.Now;
                                TriggerSave();
							}
						}
					};
					Dialogs.OpenConfirmDialog(parameters);
				};

				// Validation runs once after all sources are set, so the buttons start in the
				// right state.
				TriggerValidation();
				gridtable.RecalculateGridTable();
			}

			catch( Exception ex )
			{
				// Any error while wiring the controls is logged and shown to the user rather than
				// thrown.
				Log.Error( ex );
				Dialogs.OpenMessageBox( _window_context, ex );
			}
		}

		private void _takePhoto()
		{
			// Returns silently when no camera is available.
			if( CameraHelper.IsCameraAvailable( _wrapper ) == false ) return;

			CameraHelper.TakePhoto( _window_context, async photo_file =>
			{
				// A null file is ignored.
				if( photo_file != null ) await _savePhotoAsync( photo_file );
			} );
		}

		private void _pickPhoto()
		{
			CameraHelper.PickPhoto( _window_context, async photo_file =>
			{
				if( photo_file != null ) await _savePhotoAsync( photo_file );
			} );
		}

		private async Task _savePhotoAsync( PhotoFile photo_file )
		{
			// The first callback tags the new asset's name and type. The second records the asset
			// guid on the row and sets user_id to the current user's id for the row's server_id.
			await photo_control.HandlePhotoAsync<ShopAssetModel>( _row.server_id, photo_file,
				shop_asset =>
				{
					shop_asset.shop_asset_name = "competitor-sis";
					shop_asset.shop_asset_type = "COMPETITOR-SIS";
				},
				async shop_asset =>
				{
					_row.competitor_sis_shop_asset_guid = shop_asset.guid;
					shop_asset.user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[ () => _row.server_id ];
				} );
		}

		/// <inheritdoc />
		public override async Task<MenuDefinition> GetMenuAsync() => await MenuDefinition_Shop.GetAsync( _window_context, _row.GetShop() );

		protected override IEnumerable<View> _getValidationSubmitElements()
		{
			// Both buttons are returned so that validation governs saving as well as booking a
			// pickup.
			return new View[] { button_save, button_pickup };
		}

		protected async Task _createTimeRecordAsync()
		{
			// Without a row or a resolvable shop, no activity is recorded.
			if (_row == null) {
				return;
			}

			var shop = _row.GetShop();

			if (shop == null) {
				return;
			}

			// Appends an entry with the competitor id, the competitor title (empty when no
			// competitor is found) and the row id.
			await shop.AddUserActivityAsync(_window_context, json => json.competitor_siss.Add(new TimeRecordModel.JsonShop.CompetitorSisEntry{competitor_id = _row.competitor_sis_competitor_id, competitor_title = _row.GetCompetitor()?._competitor_title ?? string.Empty, competitor_sis_id = _row.id}));
		}
	}
}

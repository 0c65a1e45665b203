/*
 * Shows and edits one ticket record (the TicketCe model), in create or edit mode, with three
 * separate photo sets. The constructor stores the row and wires the photo buttons. Either
 * initialize method then calls _loadControls, which binds every dropdown and entry to write
 * straight into _row and finishes with _updateControls, which rebuilds option lists and switches
 * groups by status. On save, _triggerPreventSavingHookAsync can stop the save when other tickets
 * share the postool. SaveAsync then persists the row, logs a shop activity, saves the photo
 * controls and navigates back. Photos are tied to the ticket through a tag in file_param_1 and the
 * row id in file_param_3.
 */
using ALVITIA.Barcode;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Network.Http;
using ALVITIA.Standard;
using ALVITIA.Xaml;
using ALVITIA.Models;
using ALVITIA.DatabaseSchema;
using System;
using System.Collections.Immutable;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using System.Linq;
using FFImageLoading.Forms;
using TicketCe = ALVITIA.Models.TicketCeModel;

namespace ALVITIA.Retail
{
	[DefaultPagePermissions(new string[] { "ticketim-appuser" })]
	public partial class TicketImEditPage
	{
	    // The title is the translated edit or new label, chosen by mode, with " (IM)" appended.
	    // Each take/pick pair calls a shared helper with a tag string ("PHOTO", "PROGRESS",
	    // "EVIDENCE"), and that tag later decides which files each photo control loads and saves.
	    // Any exception during wiring is logged and shown in a message box, so it never escapes
	    // the constructor.
	    public TicketImEditPage(IWindowContext window_context, EditPageMode mode, ALVITIA.Models.TicketCeModel ticket) : this(new XamlParamaters(window_context), mode, (mode == EditPageMode.Edit ? "#edit ticket".Translate():"#new ticket".Translate()) + " (IM)")
	    {
	        try  {

	            _row = ticket;

				this.button_take_picture.Clicked += (s, e) => _takePhoto("PHOTO", photo_control, button_take_picture);
				this.button_pick_picture.Clicked += (s, e) => _pickPhoto("PHOTO", photo_control, button_take_picture);
				// Progress handler
				this.button_take_picture_progress.Clicked += (s, e) => _takePhoto("PROGRESS", photo_control_progress, button_take_picture_progress);
				this.button_pick_picture_progress.Clicked += (s, e) => _pickPhoto("PROGRESS", photo_control_progress, button_take_picture_progress);
				// Evidence handler
				this.button_take_picture_evidence.Clicked += (s, e) => _takePhoto("EVIDENCE", photo_control_evidence, button_take_picture_evidence);
				this.button_pick_picture_evidence.Clicked += (s, e) => _pickPhoto("EVIDENCE", photo_control_evidence, button_take_picture_evidence);

		        // Only the main photo control receives the shop. A null ticket passes null here
		        // through the null-conditional call.
		        photo_control.SetShop(ticket?.GetShop());
				// The evidence photo control starts hidden. _updateControls later toggles the
				// evidence grid table, not this control itself.
				LayoutScope.IsVisible[this.photo_control_evidence] = false;
	        }
	        catch (Exception ex)  {

	            Log.Error(ex);

	            Dialogs.OpenMessageBox(_window_context, ex);

	        }

	    }

	    // Hands the page's own save button to the base page, which works with it through this
	    // override.
	    protected override ALVITIA.Forms.TextButton base_button_save { get => button_save; }

		// Edit mode loads existing files for each photo control. The filter uses the same fixed
		// base and group values, the control's tag and the row id that _savePhotoAsync writes, so
		// a file shows up only in the control it was saved from.
		public override async Task InitializeEditModeAsync()
		{
			this._loadControls();

			this.photo_control.Load<ALVITIA.Models.FileModel, ALVITIA.Framework.FileService>(file => file.file_base == "VALTERIA" && file.file_group == "TICKET-CE" && file.file_param_1 == "PHOTO" && file.file_param_3 == (long)_row.id);
			this.photo_control_progress.Load<ALVITIA.Models.FileModel, FileService>(file => file.file_base == "VALTERIA" && file.file_group == "TICKET-CE" && file.file_param_1 == "PROGRESS" && file.file_param_3 == (long)_row.id);
			this.photo_control_evidence.Load<ALVITIA.Models.FileModel, FileService>(file => file.file_base == "VALTERIA" && file.file_group == "TICKET-CE" && file.file_param_1 == "EVIDENCE" && file.file_param_3 == (long)_row.id);
		}

		// Create mode only wires and fills the controls; no stored files are queried for the photo
		// controls.
		public override async Task InitializeCreateModeAsync()
		{
			this._loadControls();
		}

		// Runs in a fixed order: set defaults, save the row, add the activity entry, save the
		// three photo sets, then navigate back. A zero division falls back to identifier 1, and
		// the cluster id always comes from _getDivisionCluster. If any awaited step throws, the
		// steps after it, including the navigation back, do not run.
		public override async Task SaveAsync()
		{
			// Skip division-selection if not set
			if (_row.ticket_ce_division_id == 0)
			{
				_row.ticket_ce_division_id = (RowIdentifier)1;
			}

			_row.ticket_ce_division_cluster_id = this._getDivisionCluster().division_cluster_id;

			// The row save runs on a thread-pool thread, and the method waits for it to finish
			// before moving on.
			await Task.Run(async () =>
			{
				await _row.SaveAsync();
			}
			);

			// Log all actions to order corresponding to time records to tickets
			await this._createTimeRecordAsync();

			await this.photo_control.SaveAsync();
			await this.photo_control_progress.SaveAsync();
			await this.photo_control_evidence.SaveAsync();
			
			await this._window_context.GetNavigation().NavigateBackAsync();
		}

		// Checks for other tickets of the same shop whose postool lies in the current postool's
		// family. When there are none, or the user confirms, the base hook decides. Otherwise the
		// save is prevented.
		protected override async Task<PreventSavingHookResult> _triggerPreventSavingHookAsync(TicketCe row)
		{
			var shop_id = this._row.ticket_ce_shop_id;
			var existing_tickets_same_shop = this._wrapper.Get<TicketCeService>().GetBy(q => q.ticket_ce_shop_id == shop_id);

			// Collects the family ids, dropping zeros. Example: postool 10 with parent 5, where 5
			// has children 10 and 11. The list becomes 10, then 10's children, then 5, 10 and 11.
			// Duplicates do no harm because the list is only used with Contains. With no postool
			// (0) the list holds only the parent's family, or is empty if that is 0 as well.
			var postool_ids = new RowIdentifier[] { this._row.postool_id, this._wrapper.Get<PostoolService>().GetById(_row.server_id, this._row.postool_id)?.parent_postool_id ?? 0 }
					.Where(postool_id => postool_id != 0).SelectMany(postool_id => new RowIdentifier[] { postool_id }.Concat(_wrapper.Get<PostoolService>().GetBy(q => q.parent_postool_id == postool_id).Select(p => p.id))).Where(postool_id => postool_id != 0).ToImmutableArray();
			// The row's own id is excluded, so editing a ticket never counts it as a conflict with
			// itself.
			var existing_tickets_same_postool = existing_tickets_same_shop
				.Where(q => q.id != this._row.id && postool_ids.Contains(q.postool_id)).ToImmutableArray();
			// If same postool
			if (existing_tickets_same_postool.Any())
			{
				// The completion source turns the dialog's callback into something this method can
				// await.
				var tcs = new TaskCompletionSource<PreventSavingHookResult>();
				string button_positive = "#yes".Translate();
				string button_neutral = "#ticket_im open existing tickets".Translate();
				string button_negative = "#cancel".Translate();
				var parameters = new ButtonDialogParameters(_window_context)
				{
					Title = "#tickets", Message = "#ticket_im there are open tickets for same postool"
					, ButtonPositive = button_positive, ButtonNeutral = button_neutral, ButtonNegative = button_negative
				}.WithHandleResult(res =>
				{
					// A null or empty result counts as "yes" and lets saving continue. The neutral
					// button prevents saving and opens a list of the conflicting tickets. Cancel,
					// or any unknown value, prevents saving.
					switch (res)
					{
						case null:
						case "":
						case var value when value == button_positive:
							tcs.SetResult(PreventSavingHookResult.OK);
							break;
						case var value when value == button_neutral:
							tcs.SetResult(PreventSavingHookResult.PREVENTED);
							// The result is set before navigating, so the awaiting hook finishes
							// independently of the list page.
							this._window_context.GetNavigation().NavigateTo(new TicketCeListPage(this._window_context, this._row.GetShop(), existing_tickets_same_postool));
							break;
						case var value when value == button_negative:
						default:
							tcs.SetResult(PreventSavingHookResult.PREVENTED);
							break;
					}
				});
				Dialogs.OpenButtonDialog(parameters);
				// Execution pauses here until the user picks a button or the dialog returns
				// another result.
				if (await tcs.Task == PreventSavingHookResult.PREVENTED)
				{
					return PreventSavingHookResult.PREVENTED;
				}
			}

			// The base hook still runs after a confirmed conflict, so its own checks can still
			// block the save.
			return await base._triggerPreventSavingHookAsync(row);
		}

		// Wires every input to write directly into _row, then calls _updateControls once to fill
		// the displays. A missing user is set to the current user's id for the row's server. That
		// change is saved at once only when the row already has an id above 0, so a new row is not
		// stored from here. Any exception is logged and shown, and in that case the benchmark is
		// neither stopped nor sent.
		private void _loadControls()
		{
			try
			{
				DK_Benchmark.Start("TicketImEditPage,_loadControls");

				if (_row.user_id <= 0)
				{
					_row.user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[this._row.server_id];
					if (this._row.id > 0)
					{
						this._row.Save();
					}
				}

				this.text_ticket_id.Text = _row.id.ToString();

				// todo (category)
				this.dropdown_ticket_ce_todo.OptionSelectedCommand = new Command<OptionSelectedEventArgs>(
				e =>
				{
					_row.ticket_ce_todo = (string)e.NewOptionKey;
					this._updateControls();
					this.gridtable_open.RecalculateGridTable();
					return;
				});

				// assigned to
				this.dropdown_ticket_ce_assigned_to.OptionSelectedCommand = new Command<OptionSelectedEventArgs>(
				e =>
				{
					_row.ticket_ce_assigned_to = (string)e.NewOptionKey;
					return;
				});

				// worktime planned
				this.header_ticket_ce_worktime_planned.Text += "# (estimated)".Translate();
				// A planned worktime of 0 appears as an empty entry rather than "0".
				this.entry_ticket_ce_worktime_planned.Text = _row.ticket_ce_worktime_planned == 0
					? string.Empty
					: _row.ticket_ce_worktime_planned.ToString();
				this.entry_ticket_ce_worktime_planned.TextChangedCommand = new Command<TextChangedEventArgs>(
				e =>
				{
					// Each text change overwrites the row value with the result of
					// ToIntegerUnsigned.
					_row.ticket_ce_worktime_planned = e.NewTextValue.ToIntegerUnsigned();
					return;
				});

				// Technicians planned defaults to 1, so on load the entry below shows at least
				// "1".
				if (_row.ticket_ce_technicians_planned <= 0)
				{
					_row.ticket_ce_technicians_planned = 1;
				}
				// technicians planned
				this.header_ticket_ce_technicians_planned.Text += "# (estimated)".Translate();
				this.entry_ticket_ce_technicians_planned.Text = _row.ticket_ce_technicians_planned == 0
					? string.Empty
					: _row.ticket_ce_technicians_planned.ToString();
				this.entry_ticket_ce_technicians_planned.TextChangedCommand = new Command<TextChangedEventArgs>(
				e =>
				{
					_row.ticket_ce_technicians_planned = e.NewTextValue.ToIntegerUnsigned();
					return;
				});

				// add new shop contact
				this.dropdown_shop_contact_id.NewSelectedCommand = new Command<OptionSelectedEventArgs>(
				e =>
				{
					// "New" on the contact dropdown opens a contact create page with the shop
					// preset. When that page saves a contact, the new id is put on the row and the
					// dropdown is refreshed. SavedCommand is then cleared, so the callback runs at
					// most once.
					var page = new ShopContactEditPage(this._window_context, EditPageMode.Create, new ShopContactModel(TableInstance.Create(this._wrapper, this._row.server_id)) { shop_id = this._row.ticket_ce_shop_id });
					page.SavedCommand = (AsyncCommand<EditPageSavedEventArgs<object>>)new Command<EditPageSavedEventArgs<object>>(
						 e2 =>
						 {
							 if (e2.SavedRow is ShopContactModel shop_contact)
							 {
								 this._row.shop_contact_id = shop_contact.id;
								 this._updateControls();
							 }
							page.SavedCommand = null;
						 });

					this._window_context.GetNavigation().NavigateTo(page);

					return;
				});
				this.dropdown_shop_contact_id.OptionSelectedCommand = new Command<OptionSelectedEventArgs>(
				e =>
				{
					_row.shop_contact_id = (RowIdentifier)e.NewOptionKey;
					return;
				});

				// postool
				this.dropdown_postool_id.OptionSelectedCommand = new Command<OptionSelectedEventArgs>(
				e =>
				{
					this._row.postool_id = (RowIdentifier)e.NewOptionKey;

					// Choosing a postool also replaces the division with that postool's division,
					// or 0 when the postool is not found. _updateControls then refreshes the lists
					// that depend on it.
					this._row.ticket_ce_division_id = this.Wrapper.Get<PostoolService>().GetById(this._row.server_id, this._row.postool_id)?.postool_division_id ?? 0;

					this._updateControls();
					return;
				});
				// The same rule is set on the postool and product dropdowns: at least one of them
				// must be chosen. Choosing either one satisfies both.
				ViewProperties.SetValidationFunction(this.dropdown_postool_id, bindable => this._row.postool_id != 0 || this._row.product_id != 0);

				this.dropdown_product_id.OptionSelectedCommand = new Command<OptionSelectedEventArgs>(
				e =>
				{
					this._row.product_id = (RowIdentifier)e.NewOptionKey;

					// A product choice overwrites the division in the same way a postool choice
					// does, so whichever was chosen last decides it.
					this._row.ticket_ce_division_id = this.Wrapper.Get<ProductService>().GetById(this._row.server_id, this._row.product_id)?.product_division_id ?? 0;

					this._updateControls();
					return;
				});
				ViewProperties.SetValidationFunction(this.dropdown_product_id, bindable => this._row.postool_id != 0 || this._row.product_id != 0);

				// todo categorie
				this.dropdown_ticket_ce_category.OptionSelectedCommand = new Command<OptionSelectedEventArgs>(
				e =>
				{
					_row.ticket_ce_category = (string)e.NewOptionKey;
					this.gridtable_open.RecalculateGridTable();
					return;
				});

				// todo subcategorie
				this.dropdown_ticket_ce_todo_description.OptionSelectedCommand = (AsyncCommand<OptionSelectedEventArgs>)new Command<OptionSelectedEventArgs>(
				e =>
				{
					_row.ticket_ce_todo_description = (string)e.NewOptionKey;
					this.gridtable_open.RecalculateGridTable();
					return;
				});
				// description
				this.editor_ticket_ce_todo_reason.TextChangedCommand = new Command<TextChangedEventArgs>(
				e =>
				{
					// Reads the editor's current text rather than the event value, and stores null
					// as an empty string.
					_row.ticket_ce_todo_reason = this.editor_ticket_ce_todo_reason.Text ?? string.Empty;
					return;
				});

				// pickup_date_desired
				this.entry_ticket_ce_pickup_date_desired.TextChangedCommand = new Command<TextChangedEventArgs>(
				e =>
				{
					_row.ticket_ce_pickup_date_desired = this.entry_ticket_ce_pickup_date_desired.Text ?? string.Empty;
					return;
				});

				// Progress data
				this.text_ticket_ce_comment2.Text = _row.ticket_ce_comment2.IfEmpty("Es wurde kein Arbeitsauftrag angegeben.");
				this.text_ticket_ce_comment4.Text = _row.ticket_ce_comment4.IfEmpty("Es wurde kein Angaben durch Pelritro angegeben.");
				this.text_ticket_ce_confirm_date.Text = _row.ticket_ce_confirm_date.NullIfEmpty() ?? "#agency has scheduled no implementation date.".Translate();
				// Marks the technician's work as done, stamps the technician done time, then saves
				// through TriggerSaveAsync.
				this.button_progress_done.ClickedCommand = new AsyncCommand(async () => {
					                        	_row.ticket_ce_status = "DONE-SELRONOR";
											    _row.ticket_ce_time_technician_done = UnixTimestamp.Now;
				
				                        	await this.TriggerSaveAsync();
				                        });

				// A cancellation request changes only the status; no timestamp is set.
				this.button_request_cancel.ClickedCommand = new AsyncCommand(async () => {
                			_row.ticket_ce_status = "CANCELATION-REQUESTED";

                        	await this.TriggerSaveAsync();
                		});

                    // Closing sets the status to DONE and stamps the done time before saving.
                    this.button_close_ticket.ClickedCommand = new AsyncCommand(async () => {
						_row.ticket_ce_status = "DONE";
						_row.ticket_ce_time_done = UnixTimestamp.Now;

                            await this.TriggerSaveAsync();
                        });
				// Follow up
				this.button_followup_ticket.ClickedCommand = new AsyncCommand(async () => {
					_row.ticket_ce_status = "DONE";
					this._row.ticket_ce_time_done = UnixTimestamp.Now;

					await this.TriggerSaveAsync();

					// Navigation takes a factory lambda, so the follow-up page is built when
					// navigation runs, not here.
					this._window_context.GetNavigation().NavigateTo(() => {
						return new TicketImEditPage(this._window_context, EditPageMode.Create, new TicketCe(TableInstance.Create(this._wrapper, this._row.server_id)) {
							ticket_ce_shop_id = this._row.ticket_ce_shop_id
							, user_id = this._wrapper.AuthenticationDetails.CurrentUser.user_ids[this._row.server_id]
							, ticket_ce_division_id = _row.ticket_ce_division_id
							, ticket_ce_status = "OPEN"
                            , postool_id = _row.postool_id
							, product_id = _row.product_id
							, ticket_ce_priority = "NORMAL"
							, ticket_ce_time_created = UnixTimestamp.Now
							, ticket_ce_comment = "(Folgeticket für #" + this._row.id.ToString() + ")"
							, ticket_ce_id_followup = _row.id
							, ticket_ce_category = "DEFAULT"
						});
					});
				});

				this._updateControls();

				DK_Benchmark.Stop("TicketImEditPage,_loadControls");

				DK_Benchmark.SendLog();
	        }
	        catch (Exception ex)  {

	            Log.Error(ex);

	            Dialogs.OpenMessageBox(_window_context, ex);

	        }

	    }

		// Rebuilds every display and option source from the current _row, and is called again
		// after selections that affect other fields. Visibility of the user, created time,
		// technician done time and technician company depends on whether those values are set. The
		// status block at the end decides which groups can be edited.
		private void _updateControls()
		{
			if (this._row.user_id > 0)
			{
				ValidationScope.IsVisible[this.text_user_id] = true;
				this.text_user_id.Text = this.Wrapper.Get<UserService>().GetById(this._row.server_id, this._row.user_id).ToLabelLong();
			}
			else
			{
				ValidationScope.IsVisible[this.text_user_id] = false;
			}
			var time_created = this._row.ticket_ce_time_created;
			if (time_created.IsNotNull())
			{
				ValidationScope.IsVisible[this.text_ticket_ce_time_created] = true;
				this.text_ticket_ce_time_created.Text = this._row.ticket_ce_time_created.FormatLocal("#no date", "");
			}
			else
			{
				ValidationScope.IsVisible[this.text_ticket_ce_time_created] = false;
			}

			var listTicketTodo = this.Wrapper.Get<ListService>().ListTicketImTodo.ToDictionarySafe(kvp => new OptionKey(kvp.Key.ToString()?.ToUpper()), kvp => kvp.Value);

			// remove pickup-components
			listTicketTodo.Remove("PICKUP");
			listTicketTodo.Remove("REALIGNPICK");

			this.dropdown_ticket_ce_todo.Source = OptionSource.Create(() => listTicketTodo, () => {
				return this._row.ticket_ce_todo;
			});

            // todo categorie
            this.header_ticket_ce_todo_description.Text = "#damage category:".Translate();

			this.entry_ticket_ce_pickup_date_desired.Text = this._row.ticket_ce_pickup_date_desired;
			this.editor_ticket_ce_todo_reason.Text = this._row.ticket_ce_todo_reason;

			// status
			this.entry_ticket_ce_status.Text = this._row.ticket_ce_status_readable;

			this.dropdown_ticket_ce_priority.Source = OptionSource.Create(() => this.Wrapper.Get<ListService>().ListTicketImPriority, () => (OptionKey)this._row.ticket_ce_priority);
			// The assigned-to list leaves out the INTERNAL key.
			this.dropdown_ticket_ce_assigned_to.Source = OptionSource.Create(() => this.Wrapper.Get<ListService>().ListTicketImAssignedTo.Where(t => !t.Key.IsAny<OptionKey>("INTERNAL")).ToDictionarySafe(t => t.Key, t => t.Value), () => (OptionKey)this._row.ticket_ce_assigned_to);
			// The contact dropdown gets its current selection set directly and its options limited
			// to the contacts of the row's shop.
			this.dropdown_shop_contact_id.SelectedOption = this.Wrapper.Get<ShopContactService>().GetById(this._row.server_id, this._row.shop_contact_id).ToOptionLong();
			this.dropdown_shop_contact_id.Source = OptionSource.Create(() => this.Wrapper.Get<ShopContactService>().GetByShopID(this._row.server_id, this._row.ticket_ce_shop_id).Select(DatabaseSchema.Table.ToOptionLong));
			this.dropdown_ticket_ce_email_cc_user_id.Source = OptionSource.Create(() => {
				var server_id = this._row.server_id;

                // The CC list holds users who have an entry for the row's server, have one of the
                // two named roles and do not have the promoter role. It is sorted by last name and
                // labelled "first last (company)". The option key is the user's id on that server.
                return ImmutableArray.ToImmutableArray(this._wrapper.Get<StandardUserService>().AllUsers
					.Where(u => u.ServerSpecificUsers.Any(su => su.server_id == server_id) && u.HasRole("PELRITRO", "DIALOGFELD") && !u.HasRole("promoter"))
					.OrderBy(u => u.user_last)
					.Select(u => Option.From((OptionKey)u.user_ids[server_id], u.user_first + " " + u.user_last + " (" + u.user_company_default + ")")));
				}
				, () => (OptionKey)this._row.ticket_ce_email_cc_user_id);

			var postool = (this._row.postool_id > 0 ? this.Wrapper.Get<PostoolService>().GetById(this._row.server_id, this._row.postool_id) : null);
			this.dropdown_postool_id.SelectedOption = (postool != null ? postool.ToOptionShort() : Option.EmptyOption);
			// Postools and products are limited to the row's shop and to the division cluster
			// returned by _getDivisionCluster.
			this.dropdown_postool_id.Source = OptionSource.Create(() => this.Wrapper.Get<PostoolService>().GetByShopID(this._row.server_id, this._row.ticket_ce_shop_id).Where(p => p.GetDivision().GetDivisionCluster() == this._getDivisionCluster()).Select(DatabaseSchema.Table.ToOptionShort));
			var product = (this._row.product_id > 0 ? this.Wrapper.Get<ProductService>().GetById(this._row.server_id, this._row.product_id) : null);
			this.dropdown_product_id.SelectedOption = (product != null ? product.ToOptionShort() : Option.EmptyOption);
			this.dropdown_product_id.Source = OptionSource.Create(() => this.Wrapper.Get<ProductService>().GetByShopID(this._row.server_id, this._row.ticket_ce_shop_id).Where(p => p.GetDivision().GetDivisionCluster() == this._getDivisionCluster() ).Select(DatabaseSchema.Table.ToOptionShort));
			// The postool detail group appears only when the postool was found, and empty values
			// show "-".
			if (postool != null)
			{
				group_details_postool.SetVisible(true);
				this.text_postool_ixdetra_order_id.Text = postool.ixdetra_order_id.NullIfEmpty() ?? "-";
				this.text_postool_time_delivery.Text = postool.postool_time_delivery.FormatLocal("");
				this.text_postool_adaption.Text = postool.postool_adaption.NullIfEmpty()?? "-";
			}
			else
			{
				group_details_postool.SetVisible(false);
			}
			this.dropdown_ticket_ce_category.Source = OptionSource.Create(() => this.Wrapper.Get<ListService>().ListTicketImCategory, () => (OptionKey)this._row.ticket_ce_category);
			this.dropdown_ticket_ce_todo_description.Source = OptionSource.Create(_getDatasourceTicketDescription, () => (OptionKey)this._row.ticket_ce_todo_description);

			var ticket_ce_time_technician_done = _row.ticket_ce_time_technician_done;
			if (ticket_ce_time_technician_done.IsNotNull())
			{
				ValidationScope.IsVisible[this.text_ticket_ce_time_technician_done] = true;
				this.text_ticket_ce_time_technician_done.Text = _row.ticket_ce_time_technician_done.FormatLocal("");
			}
			else
			{
				ValidationScope.IsVisible[this.text_ticket_ce_time_technician_done] = false;
			}

			if (!string.IsNullOrWhiteSpace(this._row.ticket_ce_user_company_technician))
			{
				ValidationScope.IsVisible[this.text_ticket_ce_user_company_technician] = true;
				this.text_ticket_ce_user_company_technician.Text = this._row.ticket_ce_user_company_technician;
			}
			else
			{
				ValidationScope.IsVisible[this.text_ticket_ce_user_company_technician] = false;
			}

			// Without a shop, the shop info text keeps whatever it showed before.
			var shop = this._row.GetShop();
			if (shop != null)
			{
				this.text_shop_info.Text = shop.shop_name + "\n" + shop.shop_addr_street + "\n" + shop.shop_addr_zip + " " + shop.shop_addr_city + "\nCC-ID: " + shop.shop_paceline_id;
			}

            // Progress statuses show only the progress grid and enable only the progress group.
            // The save button is disabled, and a blank technician company is filled from the
            // current user.
            if (this._row.ticket_ce_status.IsAny(this._getStatusesProgress()))
            {
                ValidationScope.IsVisible[this.gridtable_evidence] = false;
                ValidationScope.IsVisible[this.gridtable_progress] = true;
				
				this.group_status_progress.SetEnabled(true);
				this.group_status_open.SetEnabled(false);
                this.group_status_evidence.SetEnabled(false);
                this.group_status_followup.SetEnabled(false);

				DeclarationScope.IsEnabled[this.button_save] = false;
				if (string.IsNullOrWhiteSpace(this._row.ticket_ce_user_company_technician))
				{
					this._row.ticket_ce_user_company_technician = this._wrapper.AuthenticationDetails.CurrentUser?.user_company_default;
				}
            }
            else if (this._row.ticket_ce_status.IsAny(this._getStatusesEvidence()) || this._row.ticket_ce_status.IsAny(this._getStatusesDone()))
            {
                ValidationScope.IsVisible[this.gridtable_evidence] = true;
                ValidationScope.IsVisible[this.gridtable_progress] = true;
				
				this.group_status_progress.SetEnabled(false);
                this.group_status_open.SetEnabled(false);
                if (this._row.ticket_ce_status.IsAny(this._getStatusesDone()))
                {
					this.group_status_evidence.SetEnabled(false);
                    this.group_status_followup.SetEnabled(true);
                }
                else
                {
                    this.group_status_evidence.SetEnabled(true);
                    this.group_status_followup.SetEnabled(true);
                }

				DeclarationScope.IsEnabled[this.button_save] = false;
			}
            else
            {
                ValidationScope.IsVisible[this.gridtable_evidence] = false;
                ValidationScope.IsVisible[this.gridtable_progress] = false;

                this.group_status_open.SetEnabled(true);
            }
		}

		private LazyCommonList _getDatasourceTicketDescription()
		{
			return this.Wrapper.Get<ListService>().ListTicketTodoDescriptionAutotextIm;
		}

		// When no camera is available, the button passed in is hidden and nothing else happens.
		// Otherwise the callback stores the photo under the tag, and a null result (nothing taken)
		// is ignored.
		private void _takePhoto(string file_param_1, PhotoControl current_photo_control, TextButton current_button)
	    {
            if (!CameraHelper.IsCameraAvailable(_wrapper))
            {
				DeclarationScope.IsVisible[current_button] = false;
                return;
            }

            CameraHelper.TakePhoto(_window_context, async photo_file =>
            {
                if (photo_file != null)
                {
                                await _savePhotoAsync(file_param_1, current_photo_control, photo_file);
                }
            });
        }

		// Goes through the same camera check as taking a photo before the picker is shown.
		private void _pickPhoto(string file_param_1, PhotoControl current_photo_control, TextButton current_button)
	    {
            if (!CameraHelper.IsCameraAvailable(_wrapper))
            {
				DeclarationScope.IsVisible[current_button] = false;
                return;
            }

            CameraHelper.PickPhoto(_window_context,async photo_file =>
            {
                if (photo_file != null)
                {
                	await _savePhotoAsync(file_param_1, current_photo_control, photo_file);
                }
            });
        }

        // The first callback sets the fixed base and group values. The second saves the row first
        // and only then writes the tag and the row id. That way the id stored in file_param_3 is
        // the row's id after saving, which matters for a row that had no id yet.
        private async Task _savePhotoAsync(string file_param_1, PhotoControl current_photo_control, PhotoSavedEventArgs photo_file)
        {
            await current_photo_control.HandlePhotoAsync<ALVITIA.Models.FileModel>(_row.server_id, photo_file, (file) =>
            {
                file.file_base = "VALTERIA";
                file.file_group = "TICKET-CE";
            },
			async (file) =>
			{
				await _row.SaveAsync();
				file.file_param_1 = file_param_1;
				file.file_param_3 = (long)_row.id;
			});
        }

		protected override async Task<bool> _validatePageBeforeAsync()
		{
			ValidationScope.IsValidatable[this.entry_ticket_ce_label, this.dropdown_ticket_ce_todo] = Validatability.Always;
			ValidationScope.IsValidatable[this.dropdown_shop_contact_id] = Validatability.Last;

			if (this._row.ticket_ce_todo == "ENGINEER")
			{
				ValidationScope.IsValidatable[this.editor_ticket_ce_todo_reason] = Validatability.Last;
				ValidationScope.IsValidatable[this.dropdown_ticket_ce_todo_description] = Validatability.Last;
			}
			else
			{
				ValidationScope.IsValidatable[this.editor_ticket_ce_todo_reason] = Validatability.Last;
				ValidationScope.IsValidatable[this.dropdown_ticket_ce_todo_description] = Validatability.Last;
			}
            ValidationScope.IsEnabled[this.dropdown_ticket_ce_assigned_to] = string.IsNullOrEmpty(this._row.ticket_ce_assigned_to);
            ValidationScope.IsValidatable[this.dropdown_ticket_ce_assigned_to] = Validatability.Always;

			this.group_if_pickup.SetVisible(this._row.ticket_ce_todo.IsAny("PICKUP"));

			return true;
		}

		protected async Task _createTimeRecordAsync()
		{
			if (_row == null)
			{
				return;
			}

			var shop_row = this._row.GetShop();
			if (shop_row == null)
			{
				return;
			}

			await shop_row.AddUserActivityAsync(this._window_context, json => {
				json.ticket_ces.Add(new ALVITIA.Models.TimeRecordModel.JsonShop.TicketCeEntry()
				{
					ticket_ce_id = _row.id,
					ticket_ce_todo = _row.ticket_ce_todo,
					ticket_ce_status = _row.ticket_ce_status
				});
				return;
				});
		}

		// Always requests division cluster identifier 1 for the row's server, whatever the row's
		// division.
		private ALVITIA.Models.DivisionCluster _getDivisionCluster()
		{
            return this.Wrapper.Get<ListDivisionClusterService>().Get((RowIdentifier)1, this._row.server_id);
		}

		// Each status helper returns an empty array when there is no row. Otherwise it asks the
		// ticket service for the status list of the cluster from _getDivisionCluster.
		private string[] _getStatusesOpen()
		{
			if (this._row == null)
			{
				return new string[] {};
			}

			return this.Wrapper.Get<TicketCeService>().GetStatusesForOpen(this._getDivisionCluster());
		}

		private string[] _getStatusesProgress()
		{
			if (this._row == null)
			{
				return new string[] { };
			}

			return this.Wrapper.Get<TicketCeService>().GetStatusesForProgress(this._getDivisionCluster());
		}

		private string[] _getStatusesEvidence()
		{
			if (this._row == null)
			{
				return new string[] { };
			}

			return this.Wrapper.Get<TicketCeService>().GetStatusesForEvidence(this._getDivisionCluster());
		}

		private string[] _getStatusesDone()
		{
			if (this._row == null)
			{
				return new string[] { };
			}

			return this.Wrapper.Get<TicketCeService>().GetStatusesForDone(this._getDivisionCluster());
		}

		// Null whenever the binding context is not a TicketCe.
		public TicketCe XamlBindingContext { get => this.BindingContext as TicketCe; } 
	}
}

/*
 * Edits one user address row in a form. The constructor stores the row, and either init method
 * wires the pickers, checkbox and delete button so that each change is written straight back into
 * that row. Saving persists the row and then navigates back. Delete sets a flag and reuses the
 * same save path through TriggerSave. A post-validation hook relabels fields and shows or hides
 * the second street line, depending on whether the type is PACKSTATION.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;

using ALVITIA.DataSources;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Xaml;

using CheckedChangedEventArgs = ALVITIA.Forms.CheckedChangedEventArgs;

namespace ALVITIA.Retail
{
	[DefaultPagePermissions("user-appuser")]
	public partial class UserAddressEditPage : EditPage<UserAddressModel>
	{
		public UserAddressEditPage(IWindowContext window_context, EditPageMode mode, UserAddressModel user_address)
			: this(new XamlParamaters(window_context), mode, mode == EditPageMode.Edit ? "#edit user_address" : "#new user_address")
		{
			_row = user_address;
		}

		protected override TextButton base_button_save => button_save;

		public override async Task InitializeEditModeAsync()
		{
			_loadControls();
		}

		public override async Task InitializeCreateModeAsync()
		{
			_loadControls();

			// Only create mode hides the delete button.
			ValidationScope.IsVisible[button_delete] = false;
		}

		public override async Task SaveAsync()
		{
			await _row.SaveAsync();

			// Reached only if SaveAsync completes; an exception from it skips navigation and
			// leaves the page open.
			await _window_context.GetNavigation().NavigateBackAsync();
		}

		private void _loadControls()
		{
			// Exceptions while wiring controls are logged and shown, not rethrown, so the page may
			// stay open with some controls left unbound.
			try
			{
				entry_user_address_type.Source = OptionSource.Create(() => Wrapper.Get<ListService>().ListUserAddressType, () => _row.user_address_type);
				entry_user_address_type.OptionSelectedCommand = new Command<OptionSelectedEventArgs>(e =>
				{
					_row.user_address_type = e.NewOptionKey;
				});

				// Each picker reads its current key from the row through a lambda and writes the
				// picked key back to the same field.
				entry_user_address_addr_country_id.Source = OptionSource.Create(() => Wrapper.Get<ListCountryService>().GetAll().Sort(c => c.country_title), () => (OptionKey)_row.user_address_addr_country_id, DatabaseSchema.Table.ToOptionLong);
				entry_user_address_addr_country_id.OptionSelectedCommand = new Command<OptionSelectedEventArgs>(e =>
				{
					_row.user_address_addr_country_id = (RowIdentifier)e.NewOptionKey;
				});

				entry_user_address_addr_country_state_id.Source = OptionSource.Create(() => Wrapper.Get<ListCountryStateService>().GetAll().Sort(c => c.country_state_title), () => (OptionKey)_row.user_address_addr_country_state_id, DatabaseSchema.Table.ToOptionLong);
				entry_user_address_addr_country_state_id.OptionSelectedCommand = new Command<OptionSelectedEventArgs>(e =>
				{
					_row.user_address_addr_country_state_id = (RowIdentifier)e.NewOptionKey;
				});

				// Any nonzero stored value shows as checked. Toggling writes 1 or 0, so a stored 2
				// becomes 1 after two toggles.
				checkbox_user_address_is_current.Checked = _row.user_address_is_current.NullIfZero() != null;
				checkbox_user_address_is_current.CheckedChangedCommand = new Command<CheckedChangedEventArgs>(e =>
				{
					_row.user_address_is_current = e.NewValue ? 1u : 0u;
				});

				button_delete.Clicked += (s, e) =>
				{
					var parameters = new ConfirmDialogParameters(_window_context)
					{
						Title = "#delete",
						Message = "#do you really want to delete user_address",
						ButtonConfirm = "#yes",
						ButtonCancel = "#no",
						HandleResult = (res) =>
						{
							if (res)
							{
								// Soft delete: the flag is saved through the normal save, which
								// then also navigates back.
								_row.is_deleted = 1;
								TriggerSave();
							}
						}
					};

					Dialogs.OpenConfirmDialog(parameters);
				};
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				Dialogs.OpenMessageBox(_window_context, ex);
			}
		}

		protected override async Task<bool> _validatePageAfterAsync()
		{
			if (_row.user_address_type == "PACKSTATION")
			{
				// Defaults are written only when both fields are blank; if either has text,
				// neither is changed.
				if (string.IsNullOrWhiteSpace(_row.user_address_addr_street) && string.IsNullOrWhiteSpace(_row.user_address_name_more))
				{
					_row.user_address_addr_street = "PACKSTATION 000";
					// Each value goes to both the row and its entry so the two match.
					entry_user_address_addr_street.Text = _row.user_address_addr_street;

					_row.user_address_name_more = "12345";
					entry_user_address_name_more.Text = _row.user_address_name_more;
				}

				header_user_address_name.Text = "Vorname und Nachname:";
				header_user_address_name_more.Text = "Post-Nummer:";
				header_user_address_addr_street.Text = "Nummer der Packstation:";

				ValidationScope.IsVisible[entry_user_address_addr_street2] = false;
			}
			else
			{
				header_user_address_name.Text = "#user_address_name:".Translate();
				header_user_address_name_more.Text = "#user_address_name_more:".Translate();
				header_user_address_addr_street.Text = "#user_address_addr_street:".Translate();

				ValidationScope.IsVisible[entry_user_address_addr_street2] = true;
			}
			// Always returns true; this hook only adjusts labels and visibility and never blocks
			// submission.
			return true;
		}

		protected override IEnumerable<View> _getValidationSubmitElements()
		{
			return new[]
			{
				base_button_save,
				button_delete
			};
		}
	}
}

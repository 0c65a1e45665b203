/*
 * Text button that runs its click handlers only when the latest validation result delivered
 * through SetValidationResultAsync is valid. With no result yet, a click first triggers validation
 * and checks again. If a result is still missing, it warns debug users and runs the handlers
 * anyway. On an invalid result it reveals the info texts, scrolls to the first invalid control and
 * shows a message box instead.
 */
using System;
using System.Threading.Tasks;
using ALVITIA.Forms.Properties;

namespace ALVITIA.Forms
{
	public class ValidationSubmitTextButton : TextButton, IValidationSubmitElement
	{
		private ViewValidationResult? _validation_result;

		public ValidationSubmitTextButton(IWindowContext window_context) : base(window_context)
		{
		}

		protected override async Task _executeHandlersForClickedAsync()
		{
			// The second null check depends on the triggered validation having called
			// SetValidationResultAsync on this button.
			if (_validation_result == null)
			{
				await ViewValidation.TriggerValidationAsync(this, ValidationReason.CHANGED);
			}

			if (_validation_result == null)
			{
				if (_wrapper.AuthenticationDetails.CurrentUser.HasRole("app-debug"))
				{
					Dialogs.OpenMessageBox(_window_context, "Validation result is null, even after page validation was explicitly triggered. This should never happen.");
				}
				// Falling back to the handlers keeps the click working even without a validation
				// result.
				await base._executeHandlersForClickedAsync();
				return;
			}

			if (_validation_result.Result == true)
			{
				await base._executeHandlersForClickedAsync();
			}
			else
			{
				// Expanding the info texts first means the scroll target already has its final
				// layout before the dialog opens.
				await _validation_result.HandleSubmitAttemptedAsync();
				await _validation_result.ScrollToFirstInvalidControl();
				Dialogs.OpenMessageBox(_window_context, "#please fill in all required fields".Translate());
			}
		}

		/// <summary>
		/// Only the most recently delivered result is kept, and it decides the next click.
		/// </summary>
		Task IValidationSubmitElement.SetValidationResultAsync(ViewValidationResult validation_result)
		{
			_validation_result = validation_result;
			return Task.CompletedTask;
		}
	}
}

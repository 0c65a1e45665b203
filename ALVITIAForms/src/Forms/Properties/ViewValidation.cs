/*
 * Runs form validation when a view changes: the element's own trigger function takes over if set,
 * otherwise either a whole page is validated or just the element, and then expression hooks for
 * the element's "changed" event are run. A page pass calls the page's before callback, then for
 * each element computes visibility, enabled and validity into InternalValidationScope, then calls
 * the after callback. It then collects Required elements into a ViewValidationResult, applies that
 * to submit elements and hands it to the page's result callback. A function missing on an element
 * is taken from the first of its masters that has one. ViewValidationResult also handles submit
 * attempts and scrolling to the first invalid control.
 */
namespace ALVITIA.Forms.Properties
{
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using System.Linq;
	using System.Text;
	using System.Threading.Tasks;
	using ALVITIA.Expressions;
	using ALVITIA.Standard;
	using Xamarin.Forms;

	/// <summary>
	///  Provides helper methods for view validation.
	/// </summary>
	public static class ViewValidation
	{
		#region Internal Functions


		/// <summary>
		/// Last fallback in PerformElementValidation: only IValidatableView elements compute
		/// validity, and any other element counts as valid.
		/// </summary>
		public static bool DefaultValidationFunction(BindableObject bindable)
		{
			if (bindable is IValidatableView element)
				return element.ComputeIsValid();

			return true;
		}

		/// <summary>
		/// Checks every element for the visibility function having last set. And
		/// if so invoke it and set the internally managed is visible property to the result.
		/// </summary>
		/// <param name="bindable"></param>
		public static void PerformElementVisibilityCheck(VisualElement bindable)
		{
			var visibility_function = ViewProperties.GetVisibilityFunction(bindable);

			// With no own function, the first ReplicateVisible master that has one supplies it;
			// that function is still called with this element, not the master.
			if (visibility_function is null)
			{
				visibility_function = BindingProperties
					.GetMasters(bindable, MasterSlaveRelationshipType.ReplicateVisible)
					.Select(m => ViewProperties.GetVisibilityFunction(m))
					.Where(f => f != null)
					.FirstOrDefault();
			}

			if (visibility_function is not null)
			{
				var visibility_value = visibility_function(bindable) ? NullableBool.True : NullableBool.False;
				// The stored state is written only when it differs. With no function found at all,
				// the stored state is left as it was.
				if (InternalValidationScope.GetIsVisible(bindable) != visibility_value)
					InternalValidationScope.SetIsVisible(bindable, visibility_value);
			}
		}

		/// <summary>
		/// Same steps as the visibility check, but for the enabled function and ReplicateEnabled
		/// masters.
		/// </summary>
		public static void PerformElementEnabledCheck(VisualElement bindable)
		{
			var enabled_function = ViewProperties.GetEnabledFunction(bindable);

			if (enabled_function is null)
			{
				enabled_function = BindingProperties
					.GetMasters(bindable, MasterSlaveRelationshipType.ReplicateEnabled)
					.Select(m => ViewProperties.GetEnabledFunction(m))
					.Where(f => f != null)
					.FirstOrDefault();
			}

			if (enabled_function is not null)
			{
				var enabled_value = enabled_function(bindable) ? NullableBool.True : NullableBool.False;
				if (InternalValidationScope.GetIsEnabled(bindable) != enabled_value)
					InternalValidationScope.SetIsEnabled(bindable, enabled_value);
			}
		}

		public static void PerformElementValidation(VisualElement bindable)
		{
			// The pre-validation hook runs first and even for elements that do not support
			// validation.
			ViewProperties.GetPreValidationFunction(bindable)?.Invoke(bindable);

			NullableBool is_valid;
			// Three outcomes: Unknown when validation is not supported, True when the element is
			// not Validatable or Required, and otherwise the computed result.
			if (ViewProperties.GetSupportsElementValidation(bindable))
			{
				switch (ViewProperties.GetIsValidatable(bindable))
				{
					case Validatability.Validatable:
					case Validatability.Required:
						// Lookup order is own function, then any master's, then
						// DefaultValidationFunction, so the function is never null here.
						var validation_function = ViewProperties.GetValidationFunction(bindable)
							?? BindingProperties.GetMasters(bindable, MasterSlaveRelationshipType.Any).Select(m => ViewProperties.GetValidationFunction(m)).Where(f => f != null).FirstOrDefault()
								?? DefaultValidationFunction;
						is_valid = validation_function(bindable) ? NullableBool.True : NullableBool.False;
						break;

					default:
						is_valid = NullableBool.True;
						break;
				}
			}
			else
			{
				is_valid = NullableBool.Unknown;
			}
			if (InternalValidationScope.GetIsValid(bindable) != is_valid)
				InternalValidationScope.SetIsValid(bindable, is_valid);
		}

		/// <summary>
		/// Gets the visibility state, considering parent element
		/// visibilty (exept for the page or collapsable controls,
		/// because their visibility does not depend on validation).
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		public static bool IsVisibleForValidation(this VisualElement element)
		{
			// Walks from the element itself up its parents. It stops at the page control, so
			// ancestors above the page are ignored. Collapsible controls are skipped, so a hidden
			// collapsible ancestor does not hide its children. Example: Entry, then a hidden
			// ICollapsibleControl, then BasePageControl gives true.
			for (var parent = (Element)element; parent != null; parent = parent.Parent)
			{
				if (parent is BasePageControl)
					break;

				if (parent is VisualElement visual_element)
				{
					if (visual_element is ICollapsibleControl)
						continue;

					if (visual_element.IsVisible == false)
						return false;
				}
			}
			return true;
		}

		#endregion Internal Functions

		public static async Task PerformPageValidationAsync(IPageValidationController page, ValidationReason reason)
		{
			var window = page.WindowContext;
			// Any failure is logged and shown in a message box, so callers never see an exception
			// from this method.
			try
			{
				// Call page validation methods
				var elements = page.GetElementsForValidation();
				var submit_elements = page.GetValidationSubmitElements();
				CustomPageValidateFunction before = page.BeforeValidatePageAsync;
				CustomPageValidateFunction after = page.AfterValidatePageAsync;
				ResultPageValidateFunctionAsync result_func = page.ResultValidatePageAsync;
				// Collects the FUNC_BEFORE, FUNC_AFTER and ELEMENT entries, in that order, for one
				// pass.
				var window_result = new ViewValidationResult(window_context: window);
				var result = window_result;
				result.AddEntry(new ViewValidationResultEntry(
					result: await before(),
					control: null,
					type: ViewValidationResultEntryType.FUNC_BEFORE));
				result = null;
				// - Set validation states on all elements
				foreach (var element in elements)
				{
					PerformElementVisibilityCheck(element);
					PerformElementEnabledCheck(element);
					PerformElementValidation(element);
				}
				result = window_result;
				result.AddEntry(new ViewValidationResultEntry(
					result: await after(),
					control: null,
					type: ViewValidationResultEntryType.FUNC_AFTER));
				result = null;
				// - Collect result
				foreach (var element in elements)
				{
					// Disabled or hidden elements add no entry, so they cannot make the overall
					// result false.
					if (element.IsEnabled == false)
						continue;

					if (ViewValidation.IsVisibleForValidation(element) == false)
						continue;

					// Only Required elements are reported. Merely Validatable elements get their
					// state set above but do not affect the result.
					if (ViewProperties.GetIsValidatable(element) == Validatability.Required)
					{
						var isValid = ViewProperties.GetIsValid(element);

						window_result.AddEntry(new ViewValidationResultEntry(
							control: element,
							type: ViewValidationResultEntryType.ELEMENT,
							result: isValid));
						if (ViewProperties.IsDebugModeEnabled)
							Log.Debug($"isValid from child {element.StyleId}: {isValid}");
					}
				}
				Log.Information($"Validation Result: \n \n{window_result}");

				// - Apply Result to Submit Elements
				await window_result.ApplyToSubmitElementsAsync(submit_elements);

				// - Call Custom Page function to take over (Scroll to invalid, change state of buttons, etc...)
				await result_func(window_result);
			}
			catch (Exception ex)
			{
				Log.Fatal(ex);
				Dialogs.OpenMessageBox(window, $"Validation failure: \n \n{ex}");
			}
		}

		/// <summary>
		/// Triggers the validation.
		/// </summary>
		/// <param name="element"></param>
		public static async Task TriggerValidationAsync(this VisualElement element, ValidationReason reason = ValidationReason.UNKNOWN)
		{
			// A custom trigger function replaces the whole default path, including the on-change
			// check and the expression hooks.
			var function = ViewProperties.GetTriggerValidationFunction(element);
			if (function is not null)
				await function(element, reason);
			else
				await _performValidation(element: element, reason: reason);
		}

		private static async Task _performValidation(VisualElement element, ValidationReason reason)
		{
			// When change-triggering is off for the element, the method returns at once: no
			// validation and no hooks.
			if (ViewProperties.GetTriggersValidationOnChange(element))
			{
				Log.Information($"Validation: Trigger because element '{element.StyleId}' of type {element.GetType().FullName} was changed.");
			}
			else
			{
				Log.Information($"Validation: Do not trigger, because element '{element.StyleId}' of type {element.GetType().FullName} cannot trigger validation on change (disabled via properties).");
				return;
			}

			try
			{
				// - If element supports full page (view) validation then perform that validation
				var page = ViewProperties.GetPage(element)
					?? BindingProperties.GetMasters(element, MasterSlaveRelationshipType.Any)
						.Select(m => ViewProperties.GetPage(m))
						.Where(p => p != null)
						.FirstOrDefault();

				if (page is not null)
				{
					Log.Information($"Validation: Perform full page validation on page '{page.GetType().FullName}'.");
					await PerformPageValidationAsync(page: page, reason: reason);
				}
				else
				{
					Log.Information($"Validation: Perform self-contained element validation on element.");
					// Without a page, only the element's validity is computed; its visibility and
					// enabled checks are not run.
					PerformElementValidation(element);
				}
			}
			catch (Exception e1)
			{
				Log.Fatal(exception: e1);
				Dialogs.OpenMessageBox(WindowContext.Find(element, true), e1);
			}

			// Hooks run in a separate try block, so a validation failure above does not stop them.
			try
			{
				var element_name = element.StyleId;
				var event_name = "changed";
				var window_context = WindowContext.Find(element, false);
				if (window_context != null)
				{
					var wrapper = window_context.Wrapper;
					if (wrapper != null)
					{
						// Only hooks registered for the event name "changed" and this element's
						// StyleId match.
						if (wrapper.Get<ExpressionHookService>().TryGetHooks(
							out var hooks,
							("event_name", v => v == event_name),
							("element_name", v => v == element_name)
						))
						{
							foreach (var hook in hooks)
							{
								// Each hook receives the element, its name and the event name as
								// variables, and a caller source naming the window and the hook.
								var p = new ExpressionHookParameters()
								{
									ServerId = ServerIdentifier.Local,
									ContextFunc = c =>
									{
										c.SetVariable("element_name", element_name);
										c.SetVariable("element", element);
										c.SetVariable("event_name", event_name);
									},
									Caller = () => new ExpressionSource()
									{
										WindowContext = window_context,
										HookElementName = element_name,
										HookEventName = event_name,
									},
								};
								// Hooks are awaited one after another, in the order returned.
								await hook.ExecuteAsync(wrapper, p);
							}
						}
					}
				}
			}
			catch (Exception e2)
			{
				// Hook failures are only logged together with the current stack trace, with no
				// dialog.
				Log.Fatal($"{e2}\n\n{Environment.StackTrace}");
			}
		}
	}

	/// <summary>
	/// The result of one validation pass: the ordered entries plus handling for submit elements,
	/// submit attempts and scrolling.
	/// </summary>
	public sealed class ViewValidationResult
	{
		private readonly IWindowContext _window_context;
		private readonly Wrapper _wrapper;
		private readonly AtomicArray<ViewValidationResultEntry> _entries = new();

		public ViewValidationResult(IWindowContext window_context)
		{
			_window_context = window_context;
			_wrapper = window_context.Wrapper;
		}

		public ImmutableArray<ViewValidationResultEntry> EntriesSnapshot => _entries.ImmutableArray;

		/// <summary>
		/// True when no entry is false, so an empty result is true. Example: before true, one
		/// ELEMENT false and after true gives false.
		/// </summary>
		public bool Result => _entries.Count(e => e.Result == false) == 0;

		public void AddEntry(ViewValidationResultEntry entry) => _entries.Add(item: entry);

		/// <summary>
		/// Sets the validation result on all submit elements.
		/// </summary>
		/// <param name="submit_elements"></param>
		/// <returns></returns>
		public async Task ApplyToSubmitElementsAsync(
			IReadOnlyList<VisualElement> submit_elements)
		{
			// Read once, so every plain submit element gets the same value.
			var result_value = Result;
			foreach (var submit_element in submit_elements)
			{
				// Extended submit elements get the whole result and are always enabled, judging it
				// themselves. Other elements are enabled only when the result is true.
				if (submit_element is IValidationSubmitElement submit_element_extended)
				{
					await submit_element_extended.SetValidationResultAsync(validation_result: this);
					ValidationScope.IsEnabled[submit_element] = true;
				}
				else
				{
					try
					{
						// A failure here is logged and the loop moves on to the next submit
						// element.
						ValidationScope.IsEnabled[submit_element] = result_value;
					}
					catch (Exception e)
					{
						Log.Fatal(exception: e);
					}
				}
			}
		}

		/// <summary>
		/// Produces "Result: True", a blank line, "Details:" and then one entry per line, as logged
		/// after each page pass.
		/// </summary>
		public override string ToString()
		{
			var builder = new StringBuilder();
			builder.Append("Result: ");
			builder.Append(Result.ToString());
			builder.Append(" \n");
			builder.Append(" \n");
			builder.Append("Details:");
			foreach (var entry in _entries)
			{
				builder.Append(" \n");
				builder.Append(entry);
			}
			return builder.ToString();
		}

		internal async Task HandleSubmitAttemptedAsync()
		{
			Log.Information("HandleSubmitAttemptedAsync");

			// With the diagnostics setting on, the full text of the result is shown before the
			// entries are handled.
			if (_wrapper.Settings().Get(FormsSettings.DebugValidationDiagnostics))
			{
				Dialogs.OpenMessageBox(
					_window_context,
					title: "Validation",
					message: $"{this}");
			}

			// Each entry is passed to the nearest ValidatableElementLayout of its control, when
			// one is found.
			foreach (var entry in _entries)
			{
				var validation_layout = ValidatableElementLayout.Nearest(entry.Control);
				if (validation_layout is not null)
					await validation_layout.HandleSubmitAttemptedAsync(this, entry);
			}
		}

		public async Task ScrollToFirstInvalidControl()
		{
			Log.Information(message: "ScrollToFirstInvalidControl");

			// Only the first invalid entry that has a layout is scrolled to. If scrolling it
			// throws, the flag stays false and the next invalid entry is tried.
			bool scrolled_somewhere = false;
			foreach (var entry in _entries)
			{
				var validation_layout = ValidatableElementLayout.Nearest(entry.Control);
				if (validation_layout is not null && !entry.Result && !scrolled_somewhere)
				{
					try
					{
						// Collapsible ancestors are opened first, so the layout is expanded before
						// its scroll position is worked out.
						await _openCollapseParentsAsync(
							element: validation_layout);
						var scroll_view = _findScrollView(
							element: validation_layout);
						// Only the vertical offset is used, taken from centring the layout; x
						// stays 0.
						await scroll_view.ScrollToAsync(
							x: 0,
							y: scroll_view.GetScrollPositionForElement(
								validation_layout,
								ScrollToPosition.Center).Y,
							animated: true);
						scrolled_somewhere = true;
					}
					catch (Exception e)
					{
						Log.Fatal($"Scroll to first invalid control failed: {e}");
						Dialogs.OpenMessageBox(_window_context, $"Scroll to first invalid control failed: {e}");
					}
				}
			}
		}

		/// <summary>
		/// Returns the nearest ScrollView, starting with the element itself, or null if none is
		/// found.
		/// </summary>
		private static ScrollView _findScrollView(VisualElement element)
		{
			for (Element parent = element; parent != null; parent = parent.Parent)
			{
				if (parent is ScrollView scroll_view)
					return scroll_view;
			}

			return null;
		}

		/// <summary>
		/// Opens every collapsible control from the element itself upward, awaiting each one in
		/// turn, innermost first.
		/// </summary>
		private static async Task _openCollapseParentsAsync(VisualElement element)
		{
			Element parent = element;
			while (parent != null)
			{
				if (parent is ICollapsibleControl collapsible_control)
				{
					Log.Information(
						message: $"Ensure that collapse parent is open: {collapsible_control}");
					await collapsible_control.SetIsCollapsedAsync(
						false);
				}

				parent = parent.Parent;
			}
		}
	}

	/// <summary>
	/// An immutable entry. Control is null for the before and after callback entries.
	/// </summary>
	public sealed class ViewValidationResultEntry
	{
		public readonly VisualElement Control;
		public readonly ViewValidationResultEntryType Type;
		public readonly bool Result;

		public ViewValidationResultEntry(
			VisualElement control,
			ViewValidationResultEntryType type,
			bool result)
		{
			Control = control;
			Type = type;
			Result = result;
		}

		/// <summary>
		/// Formats "ELEMENT Entry 'name' =&gt; False", or "FUNC_BEFORE =&gt; True" when there is no
		/// control.
		/// </summary>
		public override string ToString()
		{
			var builder = new StringBuilder();
			builder.Append(Type);
			builder.Append(" ");
			if (Control is not null)
			{
				builder.Append(Control?.GetType().Name);
				builder.Append(" '");
				builder.Append(Control?.StyleId);
				builder.Append("' ");
			}
			builder.Append("=> ");
			builder.Append(Result);
			return builder.ToString();
		}
	}
}

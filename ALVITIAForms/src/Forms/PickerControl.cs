/*
 * Presents a choice among Option values as a text box whose text is the chosen option's title or a
 * placeholder. Options come from an OptionSource: setting Source merges the new source in,
 * refreshes ItemsArray and may apply a preselection. SelectedOption is coerced so that null and
 * empty options become the shared EmptyOption, and each change updates the text, runs
 * OptionSelectedCommand and starts validation.
 */
using System;
using System.Collections.Immutable;
using System.Windows.Input;
using Xamarin.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Logging;

namespace ALVITIA.Forms
{
	public sealed class PickerControl: TextBoxBaseControl
	{
		public static Action<PickerControl> DefaultStyle = Events.Empty<PickerControl>;
		public PickerControl(IWindowContext window_context)
			: base(window_context)
		{
			HorizontalOptions = LayoutOptions.FillAndExpand;
			VerticalOptions = LayoutOptions.Fill;
			HeightRequest = AppStyleBase.BaseElementHeight;
			ItemsArray = ImmutableArray.Create(Option.EmptyOption);
			// Called directly so the text is set before any selection is made.
			_onSelectedOptionChanged(null, Option.EmptyOption);
			// The static style hook runs last, so it can override the defaults set above.
			DefaultStyle(this);
		}
		#region Property backing fields
		public static readonly BindableProperty ItemsArrayProperty = BindableProperty.Create(nameof(ItemsArray), typeof(ImmutableArray<Option>), typeof(PickerControl), ImmutableArray<Option>.Empty, BindingMode.OneWay);
		public ImmutableArray<Option> ItemsArray {
			get {
				return (ImmutableArray<Option>)GetValue(ItemsArrayProperty);
			}
			set {
				SetValue(ItemsArrayProperty, value);
			}
		}
		public static readonly BindableProperty SelectedOptionProperty = BindableProperty.Create(nameof(SelectedOption), typeof(Option), typeof(PickerControl), null, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((PickerControl)bindable)._onSelectedOptionChanged((Option)oldValue, (Option)newValue), coerceValue: (bindable, value) => ((PickerControl)bindable)._coerceSelectedOption(value), defaultValueCreator: bindable => Option.EmptyOption);
		public Option SelectedOption {
			get {
				return (Option)GetValue(SelectedOptionProperty);
			}
			set {
				SetValue(SelectedOptionProperty, value);
			}
		}
		public static readonly BindableProperty OptionSelectedCommandProperty = BindableProperty.Create(nameof(OptionSelectedCommand), typeof(ICommand), typeof(PickerControl), null, BindingMode.OneWay);
		public ICommand OptionSelectedCommand {
			get {
				return (ICommand)GetValue(OptionSelectedCommandProperty);
			}
			set {
				SetValue(OptionSelectedCommandProperty, value);
			}
		}
		public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(PickerControl), false, BindingMode.OneWay);
		public bool IsBusy {
			get {
				return (bool)GetValue(IsBusyProperty);
			}
			set {
				SetValue(IsBusyProperty, value);
			}
		}
		#endregion Property backing fields

		private void _sendItemsArrayChanged()
		{
			// Refresh returns the option list and an optional preselection; a null preselection
			// leaves the current SelectedOption as it is.
			var (opts, pre_selection) = Source.Refresh(true);
			ItemsArray = opts;
			if(pre_selection != null)
				SelectedOption = pre_selection;
		}

		OptionSource _source_backingfield = OptionSource.Empty;
		public OptionSource Source {
			get { return _source_backingfield; }
			set {
				// Assigning merges the new source into the current one instead of replacing it,
				// then refreshes the items.
				_source_backingfield = _source_backingfield.MergeAndPrefer(value);
				_sendItemsArrayChanged();
			}
		}

		/// <summary>
		/// Runs before a new value is stored: null and any option with IsEmpty both map to
		/// Option.EmptyOption, so the change handler sees a single empty value.
		/// </summary>
		private object _coerceSelectedOption(object _value)
		{
			Option value = (Option)_value;
			if(value == null)
				value = Option.EmptyOption;
			if(value.IsEmpty)
				value = Option.EmptyOption;
			return value;
		}

		private void _onSelectedOptionChanged(Option oldValue,Option newValue)
		{
			Log.RemoveLater($"_onSelectedOptionChanged: {oldValue}, {newValue}: begin");
			if(oldValue == null)
				oldValue = Option.EmptyOption;
			if(newValue == null)
				newValue = Option.EmptyOption;
			// An empty selection shows the placeholder attached through TextProperties, or
			// Option.EmptyTitle when that placeholder is null or empty.
			var txt = newValue.IsEmpty ? (TextProperties.GetPlaceholder(this) ?.NullIfEmpty() ?? Option.EmptyTitle) : newValue.Title;
			if(Text != txt)
				Text = txt;
			try {
				OptionSelectedCommand?.Execute(new OptionSelectedEventArgs(oldValue, newValue));
			}
			catch(Exception ex) {
				// Command failures are logged and shown in a message box rather than thrown out of
				// the SelectedOption setter.
				Log.Fatal(ex);
				Dialogs.OpenMessageBox(_window_context, ex);
			}
			// Validation is started without being awaited.
			Tasks.Forget(ViewValidation.TriggerValidationAsync(this, ValidationReason.CHANGED));
			Log.RemoveLater($"_onSelectedOptionChanged: {oldValue}, {newValue}: end");
		}
	}
}

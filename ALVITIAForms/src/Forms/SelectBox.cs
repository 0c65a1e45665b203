using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Windows.Input;
using ALVITIA.Forms.Properties;
using ALVITIA.Standard.Services;
using ALVITIA.Xaml;
using ALVITIA.Xaml.Extensions;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// A box showing the selected option; a click opens the select dialog with the options of
	/// Source (plus "other" and "new" entries when OtherEntryText / NewEntryText are set).
	/// Choosing the new entry runs NewSelectedCommand, choosing the empty option runs
	/// NothingSelectedCommand, any other choice becomes SelectedOption and runs
	/// OptionSelectedCommand.
	/// </summary>
	public class SelectBox : TextBoxBaseControl, IButtonController, IOptionListControl, IXamlBindableControl<OptionKey>
	{
		/// <summary>
		/// Applied to every new SelectBox; the app's style sets it.
		/// </summary>
		public static Action<SelectBox> DefaultStyle = v => { };

		private OptionSource _source = OptionSource.Empty;

		public SelectBox(IWindowContext window_context) : base(window_context)
		{
			HorizontalOptions = LayoutOptions.FillAndExpand;
			HeightRequest = AppStyleBase.BaseElementHeight;
			DefaultStyle(this);
		}

		public static readonly BindableProperty OptionsProperty = BindableProperty.Create(nameof(Options), typeof(ImmutableArray<Option>), typeof(SelectBox), ImmutableArray<Option>.Empty,
			propertyChanged: (b, o, n) => ((SelectBox)b).Text = ((SelectBox)b).TextForDisplay);
		public static readonly BindableProperty SelectedOptionProperty = BindableProperty.Create(nameof(SelectedOption), typeof(Option), typeof(SelectBox), null, BindingMode.TwoWay,
			coerceValue: (b, v) => ((SelectBox)b)._coerce((Option)v),
			propertyChanged: (b, o, n) => ((SelectBox)b)._onSelectedOptionChanged((Option)o, (Option)n),
			defaultValueCreator: b => Option.EmptyOption);
		public static readonly BindableProperty CustomCommandProperty = BindableProperty.Create(nameof(CustomCommand), typeof(ICommand), typeof(SelectBox), null);

		/// <summary>
		/// True when the box has no option to choose but the empty one.
		/// </summary>
		public bool IsEmpty => Options.IsDefaultOrEmpty || Options.All(o => o.IsEmpty);

		public ImmutableArray<Option> Options
		{
			get => (ImmutableArray<Option>)GetValue(OptionsProperty);
			set => SetValue(OptionsProperty, value);
		}

		public Option SelectedOption
		{
			get => (Option)GetValue(SelectedOptionProperty);
			set => SetValue(SelectedOptionProperty, value);
		}

		/// <summary>
		/// Setting a key selects the option with that key (one showing the key itself when there is
		/// none yet: options set later show their title for it).
		/// </summary>
		public OptionKey SelectedOptionKey
		{
			get => SelectedOption.Key;
			set => SelectedOption = TryResolveOptionKey(value, out var option) ? option : Option.From(value, (string)value);
		}

		/// <summary>
		/// Runs instead of the select dialog when set.
		/// </summary>
		public ICommand CustomCommand
		{
			get => (ICommand)GetValue(CustomCommandProperty);
			set => SetValue(CustomCommandProperty, value);
		}

		public ICommand OptionSelectedCommand { get; set; }
		public ICommand NewSelectedCommand { get; set; }
		public ICommand NothingSelectedCommand { get; set; }

		public string Title { get; set; }
		public string OtherEntryText { get; set; }
		public string NewEntryText { get; set; }
		public bool SelectDialogEnabled { get; set; } = true;
		public bool? SelectDialogSearchBarEnabled { get; set; }

		/// <summary>
		/// Whether the key "0" counts as nothing selected.
		/// </summary>
		public bool ZeroIsEmpty { get; set; }

		/// <summary>
		/// Free values about the box (e.g. for UI tests).
		/// </summary>
		public Lazy<Dictionary<string, object>> Params { get; } = new Lazy<Dictionary<string, object>>();

		/// <summary>
		/// The new source is merged into the current one (its parts win) and read at once.
		/// </summary>
		public OptionSource Source
		{
			get => _source;
			set
			{
				_source = _source.MergeAndPrefer(value);
				Refresh();
			}
		}

		/// <summary>
		/// Reads the options from Source again; a value the source gives becomes the selection.
		/// </summary>
		public void Refresh()
		{
			var (options, value) = _source.Refresh(ZeroIsEmpty);
			Options = options;
			if (value != null)
			{
				SelectedOption = value;
			}
		}

		public bool TryResolveOptionKey(OptionKey key, out Option option)
		{
			if (key.IsEmpty || (ZeroIsEmpty && key == "0"))
			{
				option = Option.EmptyOption;
				return false;
			}
			option = Options.FirstOrDefault(o => o.Key == key);
			if (option != null)
			{
				return true;
			}
			return _source.TryResolveKey(key, out option);
		}

		public string TextForDisplay => SelectedOption.IsEmpty ? (Placeholder ?? string.Empty) : FormatText((Options.FirstOrDefault(o => o == SelectedOption) ?? SelectedOption).Title);

		public string Placeholder
		{
			get => TextProperties.GetPlaceholder(this);
			set => TextProperties.SetPlaceholder(this, value);
		}

		/// <summary>
		/// How the selected option's title is shown (upper case for serial numbers).
		/// </summary>
		public TextFormat TextFormat { get; set; }

		private string FormatText(string text) => TextFormat == TextFormat.OnlyUppercase ? text?.ToUpperInvariant() : text;

		private Option _coerce(Option value)
		{
			if (value == null || value.IsEmpty || (ZeroIsEmpty && value.Key == "0"))
			{
				return Option.EmptyOption;
			}
			return value;
		}

		private Action<XamlValueChangedEventArgs<OptionKey>> _xaml_value_changed_handler;
		private Func<XamlStringValue> _xaml_value_load_handler;

		void IXamlBindableSaveControl<OptionKey>.XamlSetValueChangedHandler(Action<XamlValueChangedEventArgs<OptionKey>> handler) => _xaml_value_changed_handler = handler;
		void IXamlBindableLoadControl<OptionKey>.XamlSetValueLoadHandler(Func<XamlStringValue> handler) => _xaml_value_load_handler = handler;

		/// <summary>
		/// Selects the key the binding's value gives (the empty option for none).
		/// </summary>
		void IXamlBindableLoadControl.XamlTriggerLoadValue()
		{
			if (_xaml_value_load_handler != null)
			{
				SelectedOptionKey = (OptionKey)(string)(_xaml_value_load_handler() ?? new XamlStringValue(string.Empty));
			}
		}

		private void _onSelectedOptionChanged(Option old_value, Option new_value)
		{
			Text = TextForDisplay;
			_xaml_value_changed_handler?.Invoke(new XamlValueChangedEventArgs<OptionKey>((old_value ?? Option.EmptyOption).Key, new_value.Key));
			OptionSelectedCommand.ExecuteCommandAsync(new OptionSelectedEventArgs(old_value, new_value)).Forget();
			ViewValidation.TriggerValidationAsync(this, ValidationReason.CHANGED).Forget();
		}

		/// <summary>
		/// The options the dialog offers: the source's, then "other" and "new" when asked for.
		/// </summary>
		public IReadOnlyList<Option> GetOptions(OptionConversionParameters p = default)
		{
			var options = Options.Where(o => !o.IsEmpty).ToList();
			if (!string.IsNullOrEmpty(OtherEntryText))
			{
				options.Add(Option.From(Option.SPECIAL_ID_OTHER, OtherEntryText));
			}
			if (!string.IsNullOrEmpty(NewEntryText))
			{
				options.Add(Option.From(Option.SPECIAL_ID_NEW, NewEntryText));
			}
			return options;
		}

		/// <summary>
		/// A choice from the dialog (or a test).
		/// </summary>
		public void SendOptionSelected(OptionKey key)
		{
			var option = GetOptions().FirstOrDefault(o => o.Key == key) ?? Option.EmptyOption;
			if (option.IsNewEntry)
			{
				NewSelectedCommand.ExecuteCommandAsync(new OptionSelectedEventArgs(SelectedOption, option)).Forget();
			}
			else if (option.IsEmpty)
			{
				var old_value = SelectedOption;
				SelectedOption = Option.EmptyOption;
				NothingSelectedCommand.ExecuteCommandAsync(new OptionSelectedEventArgs(old_value, Option.EmptyOption)).Forget();
			}
			else
			{
				SelectedOption = option;
			}
		}

		void IButtonController.SendClicked()
		{
			if (!IsEnabled)
			{
				return;
			}
			if (CustomCommand != null)
			{
				CustomCommand.ExecuteCommandAsync(this).Forget();
				return;
			}
			if (!SelectDialogEnabled)
			{
				return;
			}
			_wrapper.Get<BaseDialogService>().OpenSelectDialog(new SelectDialogParameters(_window_context)
			{
				Title = Title,
				Options = GetOptions().ToImmutableArray(),
				SearchBarEnabled = SelectDialogSearchBarEnabled,
				HandleResult = option => SendOptionSelected(option?.Key ?? OptionKey.Empty)
			});
		}

		void IButtonController.SendPressed()
		{
		}

		void IButtonController.SendReleased()
		{
		}
	}
}

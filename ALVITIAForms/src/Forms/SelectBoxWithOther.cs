using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ALVITIA;
using ALVITIA.Standard;
using System.Collections.Immutable;
using ALVITIA.Forms.Properties;
using ALVITIA.Xaml;
using ALVITIA.Xaml.Extensions;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ALVITIA.Forms
{
    /// <summary>
    /// Composite control: a SelectBox for known options plus a text entry that is shown only while
    /// the picker is on its "other" entry. SelectedOption holds either a resolved picker option or
    /// a free-text option built from the entry's text.
    /// </summary>
    public class SelectBoxWithOther : StackLayout, IXamlBindableControl<OptionKey>, IValidatableView, ISerializableControl, IPermissionsHasRequired
    {
        public Option SelectedOption
        {
            get { return (Option)GetValue(SelectedOptionProperty); }
            set { SetValue(SelectedOptionProperty, value); }
        }
        public OptionKey SelectedOptionKey
        {
            get { return SelectedOption.Key; }
            // Builds an option whose key and label are both the raw key; coercion then swaps in
            // the picker's own option when the key resolves.
            set { SelectedOption = Option.From(value, value); }
        }

        public AsyncCommand<OptionSelectedEventArgs> OptionSelectedCommand 
        {
            get { return (AsyncCommand<OptionSelectedEventArgs>)GetValue(OptionSelectedCommandProperty); }
            set { SetValue(OptionSelectedCommandProperty, value); }
        }
        public AsyncCommand<OptionSelectedEventArgs> NothingSelectedCommand
        {
            get { return (AsyncCommand<OptionSelectedEventArgs>)GetValue(NothingSelectedCommandProperty); }
            set { SetValue(NothingSelectedCommandProperty, value); }
        }
        public AsyncCommand<OptionSelectedEventArgs> NewSelectedCommand
        {
            get { return (AsyncCommand<OptionSelectedEventArgs>)GetValue(NewSelectedCommandProperty); }
            set { SetValue(NewSelectedCommandProperty, value); }
        }

        protected readonly IWindowContext _window_context;
        protected readonly Wrapper _wrapper;
        private readonly SelectBox _selectbox;
        private readonly TextEditControl _entry;

        // Avoid circular callbacks
        private bool _selectedoption_change_event_prevent_from_inner_controls = false;
        /// <summary>
        /// Set while an inner control writes SelectedOption, so the change handler does not push
        /// the same value back into the picker and entry.
        /// </summary>
        private bool _selectedoption_change_event_is_from_inner_controls = false;

        public SelectBoxWithOther(IWindowContext window_context)
        {
            _window_context = window_context;
            _wrapper = window_context.Wrapper;

            _selectbox = new SelectBox(window_context)
            {
                HeightRequest = AppStyleBase.BaseElementHeight,
                OtherEntryText = ("#selectbox other entry text").Translate(),

                NewSelectedCommand = new AsyncCommand<OptionSelectedEventArgs>(async (e) =>
                {
                    if (_selectedoption_change_event_prevent_from_inner_controls)
                        return;
                    // Yielding first lets the inner control finish its own change before this one
                    // reacts to it.
                    await Task.Yield();

                    await NewSelectedCommand.ExecuteCommandAsync(e);
                    Tasks.Forget(this.TriggerValidationAsync(ValidationReason.CHANGED));
                }),
                OptionSelectedCommand = new AsyncCommand<OptionSelectedEventArgs>(async (e) =>
                {
                    if (_selectedoption_change_event_prevent_from_inner_controls)
                        return;
                    await Task.Yield();

                    _selectedoption_change_event_is_from_inner_controls = true;
                    try
                    {
                        // Choosing "other" takes the entry's current text as the value, not the
                        // picker's placeholder option.
                        SelectedOption = e.NewOption.IsOtherEntry ? Option.From(_entry.Text, _entry.Text) : e.NewOption;

                        _updateInternalVisibility();
                        Tasks.Forget(this.TriggerValidationAsync(ValidationReason.CHANGED));
                    }
                    finally
                    {
                        _selectedoption_change_event_is_from_inner_controls = false;
                    }
                }),
                NothingSelectedCommand = new AsyncCommand<OptionSelectedEventArgs>(async (e) =>
                {
                    if (_selectedoption_change_event_prevent_from_inner_controls)
                        return;
                    await Task.Yield();

                    _selectedoption_change_event_is_from_inner_controls = true;
                    try
                    {
                        SelectedOption = e.NewOption;

                        _updateInternalVisibility();
                        Tasks.Forget(this.TriggerValidationAsync(ValidationReason.CHANGED));
                    }
                    finally
                    {
                        _selectedoption_change_event_is_from_inner_controls = false;
                    }
                })
            };
            // Validation runs on this control as a whole, so the inner controls neither validate
            // themselves nor trigger it on change.
            _selectbox.SetSupportsElementValidation(false);
            _selectbox.SetTriggersValidationOnChange(false);
            Children.Add(_selectbox);
            // Options that arrive after the value (an edit page loads its row before it sets the
            // sources) show the value's own option instead of "other" with the key typed in.
            _selectbox.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(_selectbox.Options) && _selectbox.SelectedOption.IsOtherEntry && _selectbox.TryResolveOptionKey(SelectedOption.Key, out Option resolved))
                {
                    _selectedoption_change_event_prevent_from_inner_controls = true;
                    _selectbox.SelectedOption = resolved;
                    _selectedoption_change_event_prevent_from_inner_controls = false;
                    _updateInternalVisibility();
                }
            };

            _entry = new TextEditControl(window_context)
            {
                HeightRequest = AppStyleBase.BaseElementHeight,
                TextChangedCommand = new AsyncCommand<TextChangedEventArgs>(async (e) =>
                {
                    if (_selectedoption_change_event_prevent_from_inner_controls)
                        return;
                    await Task.Yield();

                    _selectedoption_change_event_is_from_inner_controls = true;
                    try
                    {
                        SelectedOption = Option.From(e.NewTextValue, e.NewTextValue);

                        _updateInternalVisibility();
                        // Typing reports an incomplete change; the full CHANGED validation waits
                        // for CompletedCommand.
                        Tasks.Forget(this.TriggerValidationAsync(ValidationReason.CHANGED_INCOMPLETE));
                    }
                    finally
                    {
                        _selectedoption_change_event_is_from_inner_controls = false;
                    }

                }),
                CompletedCommand = new AsyncCommand(async () =>
                {
                    if (_selectedoption_change_event_prevent_from_inner_controls)
                        return;
                    await Task.Yield();

                    Tasks.Forget(this.TriggerValidationAsync(ValidationReason.CHANGED));
                })
            };
            _entry.SetSupportsElementValidation(false);
            _entry.SetTriggersValidationOnChange(false);
            // The entry's visibility changes the stack's height, so layout must be recomputed
            // whenever it toggles.
            _entry.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(_entry.IsVisible))
                {
                    InvalidateMeasure();
                    InvalidateLayout();
                    LayoutHelper.RecalculateLayout(this);
                }
            };
            Children.Add(_entry);

            Spacing = 10;

            // Goes through coercion, so the stored value becomes EmptyOption rather than null.
            SelectedOption = null;
            _updateInternalVisibility();
        }
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(this.StyleId))
                _updateStyleIds();

            if (propertyName == ViewProperties.IsValidProperty.PropertyName)
                _updateInternalVisibility();

            if (propertyName == ViewProperties.IsValidatableProperty.PropertyName)
                _updateInternalVisibility();
        }

        /// <summary>
        /// Mirrors this control's validity onto the children: when invalid and "other" is picked,
        /// only the entry is flagged, since the picker holds a valid choice.
        /// </summary>
        private void _updateInternalVisibility()
        {
            ViewProperties.SetIsVisibleScoped(_entry, "SelectBoxWithOther", _selectbox.SelectedOption.IsOtherEntry);

            ViewProperties.SetIsValidatableScoped(_selectbox, "SelectBoxWithOther", ViewProperties.GetIsValidatable(this));
            ViewProperties.SetIsValidatableScoped(_entry, "SelectBoxWithOther", ViewProperties.GetIsValidatable(this));

            if (ViewProperties.GetIsValid(this))
            {
                ViewProperties.SetIsValidScoped(_selectbox, "SelectBoxWithOther", true);
                ViewProperties.SetIsValidScoped(_entry, "SelectBoxWithOther", true);
            }
            else
            {
                if (_selectbox.SelectedOption.IsOtherEntry)
                {
                    ViewProperties.SetIsValidScoped(_selectbox, "SelectBoxWithOther", true);
                    ViewProperties.SetIsValidScoped(_entry, "SelectBoxWithOther", false);
                }
                else
                {
                    ViewProperties.SetIsValidScoped(_selectbox, "SelectBoxWithOther", false);
                    ViewProperties.SetIsValidScoped(_entry, "SelectBoxWithOther", false);
                }
            }
        }

        async Task _onSelectedOptionChangedAsync(Option old_value, Option new_value)
        {
            // Recorded before anything else so the serialized state always matches the latest
            // value, whatever source set it.
            _serializable_state.SetValue((SettingsKey)"SelectedOptionKey", new_value.Key.Value);

            if (!_selectedoption_change_event_is_from_inner_controls)
            {
                try
                {
                    _selectedoption_change_event_prevent_from_inner_controls = true;
                    // A key the picker cannot resolve is treated as custom text: the picker moves
                    // to "other" and the entry shows the key, so a restored custom value reappears
                    // in the text box.
                    if (_selectbox.TryResolveOptionKey(new_value.Key, out Option resolved_itemfrompicker))
                    {
                        _selectbox.SelectedOption = resolved_itemfrompicker;
                    }
                    else
                    {
                        _selectbox.SelectedOption = Option.From(Option.SPECIAL_ID_OTHER, this.OtherEntryText);
                        _entry.Text = new_value.Key;
                    }
                }
                finally
                {
                    _selectedoption_change_event_prevent_from_inner_controls = false;
                }
            }
            _updateInternalVisibility();

            try
            {
                // Exactly one command runs per change; the XAML change handler is told only about
                // ordinary selections, not empty or new entries.
                if (new_value.IsEmpty)
                {
                    await NothingSelectedCommand.ExecuteCommandAsync(new OptionSelectedEventArgs(old_value, new_value));
                }
                else if (new_value.IsNewEntry)
                {
                    await NewSelectedCommand.ExecuteCommandAsync(new OptionSelectedEventArgs(old_value, new_value));
                }
                else
                {
                    this._xamlValueChangedHandler?.Invoke(new XamlValueChangedEventArgs<OptionKey>(old_value.Key, new_value.Key));
                    await OptionSelectedCommand.ExecuteCommandAsync(new OptionSelectedEventArgs(old_value, new_value));
                }
            }
            catch(Exception ex)
            {
                Log.Fatal(ex);
                Dialogs.OpenMessageBox(_window_context, ex);
            }
        }

        /// <summary>
        /// Normalises every value to a non-null option: null, empty, and "0" when ZeroIsEmpty all
        /// become EmptyOption, and known keys become the picker's own option.
        /// </summary>
        private Object _coerceSelectedOption(Object _value)
        {
            var value = _value as Option ?? Option.EmptyOption;

            if (ZeroIsEmpty && value.Key == "0")
                value = Option.EmptyOption;

            if (value.IsEmpty)
                value = Option.EmptyOption;

            if (_selectbox.TryResolveOptionKey(value.Key, out Option resolved_value))
                value = resolved_value;

            return value;
        }

        private void _updateStyleIds()
        {            
            _selectbox.StyleId = StyleId + "_inner_selectbox";
            _entry.StyleId = StyleId + "_inner_entry";
        }

        public OptionSource Source
        {
            get { return _selectbox.Source; }
            set { _selectbox.Source = value; }
        }
        public bool ZeroIsEmpty
        {
            get { return _selectbox.ZeroIsEmpty; }
            set { _selectbox.ZeroIsEmpty = value; }
        }

        public void Refresh()
        {
            _selectbox.Refresh();
        }

        bool IValidatableView.ComputeIsValid()
        {
            // Any non-empty option is valid, including free text typed under "other".
            return !this.SelectedOption.IsEmpty;
        }

        public string OtherEntryText
        {
            get { return _selectbox.OtherEntryText; }
            set { _selectbox.OtherEntryText = value; }
        }
        public string Placeholder
        {
            get { return _entry.Placeholder; }
            set { _entry.Placeholder = value; }
        }

        public void SetOtherEntryTextFromXaml(String value)
        {
            this.OtherEntryText = value;
        }
        public void SetPlaceholderFromXaml(String value)
        {
            this.Placeholder = value;
        }

        Action<XamlValueChangedEventArgs<OptionKey>>? _xamlValueChangedHandler;
        void IXamlBindableSaveControl<OptionKey>.XamlSetValueChangedHandler(Action<XamlValueChangedEventArgs<OptionKey>>? handler) => _xamlValueChangedHandler = handler;

        Action? _xamlValueLoadHandler;
        /// <summary>
        /// A missing load handler or value loads as an empty key, which coercion turns into
        /// EmptyOption.
        /// </summary>
        void IXamlBindableLoadControl<OptionKey>.XamlSetValueLoadHandler(Func<XamlStringValue>? handler) => _xamlValueLoadHandler = () => { var v = handler?.Invoke() ?? new XamlStringValue(string.Empty); this.SelectedOptionKey = (OptionKey)(string)v; };
        void IXamlBindableLoadControl.XamlTriggerLoadValue() => _xamlValueLoadHandler?.Invoke();


        public static readonly BindableProperty SelectedOptionProperty = BindableProperty.Create
            (
                nameof(SelectedOption),
                typeof(Option),
                typeof(SelectBox),
                default(Option),
                BindingMode.TwoWay,
                null,
                (bindable, old_value, new_value) => Tasks.Forget(((SelectBoxWithOther)bindable)._onSelectedOptionChangedAsync((Option)old_value, (Option)new_value)),
                null,
                coerceValue: (bindable, value) => ((SelectBoxWithOther)bindable)._coerceSelectedOption(value),
                defaultValueCreator: (bindable) => Option.EmptyOption
            );

        public static readonly BindableProperty OptionSelectedCommandProperty = BindableProperty.Create
            (
                nameof(OptionSelectedCommand),
                typeof(AsyncCommand<OptionSelectedEventArgs>),
                typeof(SelectBoxWithOther), default(AsyncCommand<OptionSelectedEventArgs>)
            );

        public static readonly BindableProperty NothingSelectedCommandProperty = BindableProperty.Create
            (
                nameof(NothingSelectedCommand),
                typeof(AsyncCommand<OptionSelectedEventArgs>),
                typeof(SelectBoxWithOther), default(AsyncCommand<OptionSelectedEventArgs>)
            );

        public static readonly BindableProperty NewSelectedCommandProperty = BindableProperty.Create
            (
                nameof(NewSelectedCommand),
                typeof(AsyncCommand<OptionSelectedEventArgs>),
                typeof(SelectBoxWithOther), default(AsyncCommand<OptionSelectedEventArgs>)
            );


        #region Serialization
        private readonly SerializableState _serializable_state = new SerializableState();

        /// <summary>
        /// No name of its own, so the lookup helper falls back to StyleId.
        /// </summary>
        string ISerializableControl.GetSerializableName()
        {
            return null;
        }
        IEnumerable<object?> ISerializableControl.GetSerializableChildren()
        {
            // The inner controls are not serialized separately; the selected key alone restores
            // both of them.
            yield break;
        }
        SerializableState ISerializableControl.GetSerializableState()
        {
            return _serializable_state;
        }
        /// <summary>
        /// Setting the key runs the usual change path, so the picker and entry are re-synced from
        /// the stored key.
        /// </summary>
        Task ISerializableControl.RestoreSerializedStateAsync(SerializedState state)
        {
            var strv = state.GetValue((SettingsKey)"SelectedOptionKey");
            OptionKey ov = (OptionKey)(string)strv;
            this.SelectedOptionKey = ov;

            return Task.CompletedTask;
        }
        #endregion
    }
}

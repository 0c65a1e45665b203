using System;
using System.Windows.Input;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// Base of the editable text fields. The text editor of the renderer reads and writes the
	/// text through ITextEditorTextAdapter; changes raise TextChanged / TextChangedCommand and
	/// the end of an edit Completed / CompletedCommand.
	/// </summary>
	public abstract class TextEditBaseControl : TextBoxBaseControl, ITextEditorTextAdapter, IEntryController, ITextControl
	{
		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler Completed;

		protected TextEditBaseControl(IWindowContext window_context) : base(window_context)
		{
		}

		public string Placeholder
		{
			get => TextProperties.GetPlaceholder(this);
			set => TextProperties.SetPlaceholder(this, value);
		}

		public Keyboard Keyboard { get; set; } = Keyboard.Default;
		public AutoFillHint AutoFillHint { get; set; }
		public bool IsPassword { get; set; }

		public ICommand TextChangedCommand { get; set; }
		public ICommand CompletedCommand { get; set; }

		#region XAML support

		public void SetPlaceholderFromXaml(string value) => Placeholder = value;

		#endregion

		protected override void OnPropertyChanging(string propertyName = null)
		{
			if (propertyName == nameof(Text))
			{
				_text_before_change = Text;
			}
			base.OnPropertyChanging(propertyName);
		}

		private string _text_before_change;

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			if (propertyName == nameof(Text))
			{
				var e = new TextChangedEventArgs(_text_before_change, Text);
				TextChanged?.Invoke(this, e);
				TextChangedCommand.ExecuteCommandAsync(e).Forget();
			}
		}

		public void SendCompleted()
		{
			Completed?.Invoke(this, EventArgs.Empty);
			CompletedCommand.ExecuteCommandAsync(null).Forget();
			ViewValidation.TriggerValidationAsync(this, ValidationReason.Completed).Forget();
		}

		public void SetTextByUser(string value) => Text = value;

		string ITextEditorTextAdapter.GetTextByEditor() => Text;
		void ITextEditorTextAdapter.SetTextByEditor(string value) => Text = value;
		void ITextEditorTextAdapter.SendTextFinished() => SendCompleted();
		void ITextEditorTextAdapter.SendTextChanged() => ViewValidation.TriggerValidationAsync(this, ValidationReason.CHANGED_INCOMPLETE).Forget();
	}
}

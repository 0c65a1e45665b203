/*
 * Builds a composite control with a check box on the left and a word-wrapped, start-aligned text
 * label filling the rest. Text, Checked and CheckedChangedCommand pass straight through to the
 * inner controls, which are also exposed for direct styling. The static DefaultStyle hook runs at
 * the end of the constructor, after the children and zero spacing are set, so an app-wide style
 * can override them.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public class LabeledCheckBoxControl : CompositeControl, IPermissionsHasWritable
	{
		/// <summary>
		/// Defaults to a no-op. Replacing it affects only controls constructed afterwards.
		/// </summary>
		public static Action<LabeledCheckBoxControl> DefaultStyle = Events.Empty<LabeledCheckBoxControl>;
		private readonly CheckBoxControl _control_checkbox;
		private readonly TextControl _control_text;

		public CheckBoxControl CheckBoxControl => _control_checkbox;
		public TextControl TextControl => _control_text;

		public LabeledCheckBoxControl(IWindowContext window_context) : base(window_context)
		{
			LeftControl = _control_checkbox = new CheckBoxControl(window_context);
			FillControl = _control_text = new TextControl(window_context)
			{
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.WordWrap,
			};
			Spacing = 0;
			DefaultStyle(this);
		}

		public string Text
		{
			get => this.TextControl.Text;
			set => this.TextControl.Text = value;
		}

		public bool Checked
		{
			get => _control_checkbox.Checked;
			set => _control_checkbox.Checked = value;
		}

		public ICommand CheckedChangedCommand
		{
			get => _control_checkbox.CheckedChangedCommand;
			set => _control_checkbox.CheckedChangedCommand = value;
		}

		#region Xamarin.Forms: Must be called "Xaml" to avoid masking a superclass method!

		public void SetTextFromXaml(string value)
		{
			this.Text = value;
		}

		public void SetCheckedFromXaml(bool value)
		{
			this.Checked = value;
		}

		#endregion
	}
}

/*
 * Renders a multiline text editor on Android and keeps its text in sync with the Forms element in
 * both directions. OnElementChanged builds the native view, hooks the text watcher, focus and
 * back-key events, then applies text, keyboard, font and colors. OnElementPropertyChanged
 * reapplies only what a changed property touches. Native edits flow back through OnTextChanged,
 * element changes flow out through UpdateText, and each side skips the write when the values
 * already match, so the two paths do not loop. Losing focus raises the element's Completed event.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using ALVITIA.Forms;
using ALVITIA.Logging;
using ALVITIA.Forms.Properties;
using ALVITIA.Standard;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Log = ALVITIA.Logging.Log;

namespace ALVITIA.PlatformAndroid
{
    public class TextEditMultilineControlRenderer_Android : ViewRenderer<TextEditMultilineControl, TextEditView>, ITextWatcher
    {
        private bool _disposed;
        private readonly HardcodedDrawables drawables = new HardcodedDrawables();

        public TextEditMultilineControlRenderer_Android(Android.Content.Context context) : base(context)
        {
            this.AutoPackage = false;

            try
            {
                // Sets to true every field named HandleKeyboardOnFocus among those GetAllFields
                // returns for the runtime type. If none matches, nothing changes, and any
                // reflection error is logged rather than thrown, so construction still completes.
                foreach (FieldInfo field in this.GetType().GetAllFields())
                {
                    if (field.Name == "HandleKeyboardOnFocus")
                    {
                        field.SetValue(this, true);
                    }
                }
            }
            catch (Exception error)
            {
                Log.Fatal(error);
            }
        }

        void ITextWatcher.AfterTextChanged(IEditable s)
        {
        }

        void ITextWatcher.BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
        }

        void ITextWatcher.OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            // A null or empty element text and an empty native text count as equal, so clearing an
            // already empty editor writes nothing back.
            if (String.IsNullOrEmpty(this.Element.Text) && (s.Length() == 0))
            {
                return;
            }
            // Writing back only when the strings differ keeps the element's resulting Text change,
            // which runs UpdateText, from pushing the same value into the editor again.
            if (this.Element.Text != s.ToString())
            {
                ((IElementController) this.Element).SetValueFromRenderer(TextBoxBaseControl.TextProperty, s.ToString());
            }
        }

        protected override TextEditView CreateNativeControl()
        {
            return new TextEditView(this.Context);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TextEditMultilineControl> e)
        {
            base.OnElementChanged(e);

            TextEditView editText = this.Control;

            // The native view and its listeners are set up only when there is no control yet; a
            // later element reuses the view and only reapplies the settings below.
            if (editText == null)
            {
                editText = this.CreateNativeControl();
                editText.SetSingleLine(false);
                this.SetNativeControl(editText);
                editText.AddTextChangedListener(this);
                editText.FocusChange += this.OnFocusChange;
                editText.OnKeyboardBackPressed += this.OnKeyboardBackPressed;
            }

            // Top gravity and disabled horizontal scrolling make text start at the top and wrap
            // onto new lines instead of scrolling sideways.
            editText.Gravity = GravityFlags.Top;
            editText.SetHorizontallyScrolling(false);

            this.UpdateText();
            this._updateKeyboard();
            this._updateFont();
            this._updateColors();
            // UpdateTextStyle runs after _updateFont and sets the typeface again with a style, so
            // its italic or normal style is the one that stays.
            this.UpdateTextStyle();
        }

        private void OnFocusChange(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            if (!e.HasFocus)
            {
                this.Element.SendCompleted();
            }
        }

        /// <summary>
        /// Each case refreshes only what the named property affects; unlisted properties do nothing
        /// here, and the base renderer is called after the switch in every case.
        /// </summary>
        protected override void OnElementPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Text":
                    this.UpdateText();
                    this.UpdateTextStyle();
                    break;
                case "Placeholder":
                case "PlaceholderColorNormal":
                case "PlaceholderColorDisabled":
                    this.UpdateText();
                    this.UpdateTextStyle();
                    this._updateColors();
                    break;
                case "Keyboard":
                    this._updateKeyboard();
                    break;
                case "TextColorNormal":
                case "TextColorDisabled":
                    this._updateColors();
                    break;
                case "FontAttributes":
                case "FontFamily":
                case "FontSize":
                    this._updateFont();
                    break;
                case "RenderState":
                case "Transparency":
                    this.UpdateTextStyle();
                    this._updateColors();
                    break;
            }

            base.OnElementPropertyChanged(sender, e);
        }

        protected override void UpdateBackgroundColor()
        {
            this._updateColors();
        }

        protected override void Dispose(bool disposing)
        {
            // The _disposed guard makes repeated Dispose calls unsubscribe and dispose the base
            // only once.
            if (this._disposed)
            {
                return;
            }
            this._disposed = true;

            if (disposing && this.Control != null)
            {
                this.Control.OnKeyboardBackPressed -= this.OnKeyboardBackPressed;
                this.Control.FocusChange -= this.OnFocusChange;
            }

            base.Dispose(disposing);
        }

        protected virtual NumberKeyListener GetDigitsKeyListener(InputTypes inputTypes)
        {
            return LocalizedDigitsKeyListener.Create(inputTypes);
        }

        private void _updateFont()
        {
            this.Control.Typeface = this.Element.FontFamily.ToTypeface(this.Element.FontAttributes);
            // Size is set in scaled pixels, so the system font scale is applied on top of the
            // element's FontSize.
            this.Control.SetTextSize(ComplexUnitType.Sp, (float) this.Element.FontSize);
        }

        private void _updateKeyboard()
        {
            Keyboard keyboard = this.Element.Keyboard;
            // The multiline flag is ORed into whatever input type the keyboard maps to, so every
            // keyboard still accepts line breaks.
            this.Control.InputType = keyboard.ToInputType() | InputTypes.TextFlagMultiLine;
            if (keyboard == Keyboard.Numeric)
            {
                // The numeric key listener is built from the input type just set, which already
                // includes the multiline flag.
                this.Control.KeyListener = this.GetDigitsKeyListener(this.Control.InputType);
            }
        }

        private void UpdateText()
        {
            if (this.Control.Hint != this.Element.Placeholder)
            {
                this.Control.Hint = this.Element.Placeholder;
            }

            // A null element text is treated as empty, so the comparison and the cursor position
            // below have a defined length.
            string text = this.Element.Text ?? "";

            // Returning when the texts match leaves the cursor where the user put it and avoids
            // firing the text watcher again.
            if (this.Control.Text == text)
            {
                return;
            }
            
            this.Control.Text = text;
            // Places the cursor after the last character, for example at index 5 for the text
            // hello.
            this.Control.SetSelection(text.Length);
        }

        private void OnKeyboardBackPressed(object sender, EventArgs eventArgs)
        {
            // A focused editor completes through OnFocusChange when ClearFocus removes its focus.
            if (this.Control?.HasFocus != true)
            {
                this.Element?.SendCompleted();
            }
            this.Control?.ClearFocus();
        }

        protected virtual void _updateColors()
        {
            if ((this.Element == null) || (this.Control == null))
            {
                return;
            }

            this.drawables.Apply(this.Control, this.Element);

            // Padding and minimum height are scaled density units truncated to whole pixels. With
            // ScaledDensity 2.625 the padding is (int)26.25 = 26 px per side, and the minimum
            // height is (int)105 = 105 px.
            float scale = this.Resources.DisplayMetrics.ScaledDensity;
            this.Control.SetPadding((int) (scale * 10), (int) (scale * 10), (int) (scale * 10), (int) (scale * 10));
            this.Control.SetMinHeight((int) (scale * 40));
        }

        private void UpdateTextStyle()
        {
            // Empty text shows the placeholder, so the editor switches to italic then and back to
            // normal once text is present.
            this.Control.SetTypeface(this.Element.FontFamily.ToTypeface(this.Element.FontAttributes), String.IsNullOrEmpty(this.Element.Text) ? TypefaceStyle.Italic : TypefaceStyle.Normal);
        }
    }
}

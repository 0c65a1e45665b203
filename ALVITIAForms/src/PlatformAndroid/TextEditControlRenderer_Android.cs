/*
 * Android renderer that shows a TextEditControl as a single-line TextEditView and keeps the two in
 * sync both ways. OnElementChanged creates and wires the native view once, then runs every _update
 * method. OnElementPropertyChanged reruns only the updates that read the changed property. Typed
 * text returns to the element through OnTextChanged and SetValueFromRenderer. Done, Enter and
 * keyboard back all clear focus, and OnFocusChange turns that loss of focus into Completed.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using ALVITIA.Forms;
using ALVITIA.Standard;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

namespace ALVITIA.PlatformAndroid
{
    public class TextEditControlRenderer_Android : ViewRenderer<TextEditControl, TextEditView>, TextView.IOnEditorActionListener, ITextWatcher
    {
        /// <summary>
        /// Set by the first Dispose call; OnEditorAction checks it before touching Control.
        /// </summary>
        bool _disposed = false;
        readonly HardcodedDrawables drawables = new HardcodedDrawables();

        //
        // Constructors
        //
        public TextEditControlRenderer_Android(Context context) : base(context)
        {
            AutoPackage = false;

            try
            {
                // Reflection sets every field named HandleKeyboardOnFocus found on this type to
                // true; any exception is logged and construction goes on.
                var fields = this.GetType().GetAllFields();
                foreach (var field in fields)
                {
                    if (field.Name == "HandleKeyboardOnFocus")
                    {
                        field.SetValue(this, true);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Fatal(e);
            }
        }

        //
        // Methods
        //
        public override SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            // Width 200 and height AppStyleBase.BaseElementHeight are returned whatever
            // constraints are passed.
            return new SizeRequest(new Size(200, AppStyleBase.BaseElementHeight));
        }

        //
        // TextView.IOnEditorActionListener
        //
        bool TextView.IOnEditorActionListener.OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
        {
            if (!_disposed && Control.Handle != IntPtr.Zero)
            {
                // Accepts the IME Done action, or ImeNull paired with the Enter key as a hardware
                // keyboard sends it.
                if (actionId == ImeAction.Done || (actionId == ImeAction.ImeNull && e.KeyCode == Keycode.Enter))
                {
                    // Focus is read before ClearFocus. If the view had focus, ClearFocus fires
                    // OnFocusChange, which sends Completed; only when it had none is Completed
                    // sent here, so it goes out once either way.
                    bool hadFocus = Control.HasFocus;
                    Control.ClearFocus();
                    KeyboardManager.HideKeyboard(Control, false);
                    if (!hadFocus)
                    {
                        Element.SendCompleted();
                    }
                }
            }

            return true; // prevents default behavior (e.g. appending new line)
        }

        //
        // ITextWatcher
        //
        void ITextWatcher.AfterTextChanged(IEditable s)
        {
        }

        void ITextWatcher.BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
        }

        void ITextWatcher.OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            // The Text change raised by SetValueFromRenderer also reruns _updateTextStyle through
            // OnElementPropertyChanged.
            _updateTextStyle();
            
            // Skips the write-back when both sides are empty, so a null Element.Text is not
            // replaced by "". For example, Text null and s "" writes nothing.
            if (string.IsNullOrEmpty(Element.Text) == false || s.Length() > 0)
            {
                ((IElementController)Element).SetValueFromRenderer(TextBoxBaseControl.TextProperty, s.ToString());
            }
        }

        //
        // ViewRenderer
        //
        protected override TextEditView CreateNativeControl()
        {
            return new TextEditView(Context);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TextEditControl> e)
        {
            base.OnElementChanged(e);

            DK_Benchmark.StartMethod();

            TextEditView textView = Control;
            // Control is null only on the first call; later element changes keep the existing view
            // and its listeners.
            if (textView == null)
            {
                // Initialize textView
                textView = CreateNativeControl();

                textView.SetSingleLine(true);
                SetNativeControl(textView);
                
                // Single line plus ImeAction.Done makes the keyboard offer a Done key, which
                // OnEditorAction handles.
                textView.ImeOptions     = ImeAction.Done;
                textView.AddTextChangedListener(this);
                textView.SetOnEditorActionListener(this);
                textView.FocusChange += OnFocusChange;
                textView.OnKeyboardBackPressed += OnKeyboardBackPressed;
            }

            textView.Gravity = GravityFlags.CenterVertical | GravityFlags.Left;

            // Runs every update so a new element is applied in full. _updateTextStyle comes after
            // _updateFont because both set the typeface, and the later call fixes the style.
            _updateText();
            _updateKeyboard();
            _updateAutoFillHint();
            _updateColors();
            _updateFont();
            _updateTextStyle();

            DK_Benchmark.StopMethod();
        }

        void OnFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            // Losing focus also counts as completion; Done relies on this when ClearFocus removes
            // focus.
            if (!e.HasFocus)
            {
                Element.SendCompleted();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here.
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            if (disposing)
            {
                if (Control != null)
                {
                    Control.FocusChange -= OnFocusChange;
                    Control.OnKeyboardBackPressed -= OnKeyboardBackPressed;
                }
            }

            base.Dispose(disposing);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DK_Benchmark.StartMethod();

            // Each case reruns only the updates that read the named property. Placeholder changes
            // run _updateText because the hint is set there. Text changes rerun _updateTextStyle
            // so italics turn on or off as the text empties or fills. Other names go straight to
            // base.
            switch (e.PropertyName)
            {
                case nameof(TextEditControl.Text):
                    _updateText();
                    _updateTextStyle();
                    break;
                case nameof(TextEditControl.Placeholder):
                case nameof(TextEditControl.PlaceholderColorNormal):
                case "PlaceholderColorDisabled":
                    _updateText();
                    _updateTextStyle();
                    _updateColors();
                    break;
                case nameof(TextEditControl.Keyboard):
                case nameof(TextEditControl.IsPassword):
                    _updateKeyboard();
                    break;
                case nameof(TextEditControl.AutoFillHint):
                    _updateAutoFillHint();
                    break;
                case nameof(TextEditControl.TextColorNormal):
                case "TextColorDisabled":
                    _updateColors();
                    break;
                case nameof(TextEditControl.FontAttributes):
                case nameof(TextEditControl.FontFamily):
                case nameof(TextEditControl.FontSize):
                    _updateFont();
                    break;
                case "RenderState":
                case nameof(TextEditControl.Transparency):
                    _updateTextStyle();
                    _updateColors();
                    break;

                default:
                    break;
            }

            // Base handling runs after the renderer's own updates.
            base.OnElementPropertyChanged(sender, e);

            DK_Benchmark.StopMethod();
        }

        protected override void UpdateBackgroundColor()
        {
            // Background changes go through _updateColors, which applies the drawables and
            // padding.
            _updateColors();
        }

        //
        // Virtuals
        //
        protected virtual NumberKeyListener GetDigitsKeyListener(InputTypes inputTypes)
        {
            // Overridable; by default the listener is built from the input type that
            // _updateKeyboard has just set.
            return LocalizedDigitsKeyListener.Create(inputTypes);
        }

        //
        // Privates
        //    
        void _updateText()
        {
            // Assigning Control.Text fires OnTextChanged, which writes back to the element.
            // Changing text only when it differs ends that loop and leaves the caret alone when
            // nothing changed.
            bool updateText = Control.Text != Element.Text;
            bool updateHint = Control.Hint != Element.Placeholder;

            if (updateText == true)
            {
                Control.Text = Element.Text;
                // While focused, the caret goes after the last character and the keyboard is shown
                // again after the replacement.
                if (Control.IsFocused == true)
                {
                    Control.SetSelection(Control.Text.Length);
                    KeyboardManager.ShowKeyboard(Control);
                }
            }

            if (updateHint == true)
            {
                Control.Hint = Element.Placeholder;
            }
        }

        void _updateFont()
        {
            Control.Typeface = Element.FontFamily.ToTypeface(Element.FontAttributes);
            Control.SetTextSize(Android.Util.ComplexUnitType.Sp, (float)Element.FontSize);
        }

        void _updateAutoFillHint()
        {
            // Autofill hints exist from Android O; on older versions nothing is set.
            if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                try
                {
                    if (Element.AutoFillHint != AutoFillHint.Off)
                    {
                        switch (Element.AutoFillHint)
                        {
                            case AutoFillHint.User:
                                Control.SetAutofillHints(new[] { View.AutofillHintUsername });
                                break;
                            case AutoFillHint.Password:
                                Control.SetAutofillHints(new[] { View.AutofillHintPassword });
                                break;
                            case AutoFillHint.Telephone:
                                Control.SetAutofillHints(new[] { View.AutofillHintPhone });
                                break;
                            case AutoFillHint.Email:
                                Control.SetAutofillHints(new[] { View.AutofillHintEmailAddress });
                                break;
                        }

                        // Reached for any value other than Off, including values the switch does
                        // not list.
                        Control.ImportantForAutofill = ImportantForAutofill.Yes;
                    }
                }
                catch (Exception e)
                {
                    Log.Fatal(e);
                }
            }
        }

        void _updateKeyboard()
        {
            var keyboard = Element.Keyboard;

            // InputType is set before the checks below, which read its class bits.
            Control.InputType = keyboard.ToInputType();

            if (keyboard == Keyboard.Numeric)
            {
                Control.KeyListener = GetDigitsKeyListener(Control.InputType);
            }

            // The password variation is ORed in only for a matching class: text gets
            // TextVariationPassword, number gets NumberVariationPassword. Other classes get
            // neither.
            if (Element.IsPassword == true && (Control.InputType & InputTypes.ClassText) == InputTypes.ClassText)
            {
                Control.InputType = Control.InputType | InputTypes.TextVariationPassword;
            }

            if (Element.IsPassword == true && (Control.InputType & InputTypes.ClassNumber) == InputTypes.ClassNumber)
            {
                Control.InputType = Control.InputType | InputTypes.NumberVariationPassword;
            }
        }

        void OnKeyboardBackPressed(object sender, EventArgs eventArgs)
        {
            // Clearing focus lets OnFocusChange send Completed, as Done does.
            Control?.ClearFocus();
        }

        //
        // Virtuals
        //
        protected virtual void _updateColors()
        {
            // Returns when either element or view is not present yet.
            if (Element == null || Control == null)
                return;

            drawables.Apply(Control, Element);

            float density = Resources.DisplayMetrics.ScaledDensity;
            // Horizontal padding is 10 scaled pixels and vertical padding 0; at ScaledDensity 2.0
            // that gives 20 px left and right.
            Control.SetPadding((int)(density * 10), (int)(density * 0), (int)(density * 10), (int)(density * 0));
        }

        void _updateTextStyle()
        {
            // Empty text shows italics, which applies to the placeholder; typed text is normal. A
            // typeface from the element's font family is passed, so that family is kept.
            Control.SetTypeface(Element.FontFamily.ToTypeface(Element.FontAttributes), (string.IsNullOrEmpty(Element.Text) == true ? TypefaceStyle.Italic : TypefaceStyle.Normal));
        }
    }
}

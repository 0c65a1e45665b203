// Stand-in for Mono.Android's Android.Widget (text views, edits, images, layouts, pickers, video)
// and Android.Text (editable text, watchers, input types, key listeners, Html). Text and settings
// are kept in memory; there is no rendering.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        private readonly List<ITextWatcher> _watchers = new List<ITextWatcher>();
        private string _text = "";

        public TextView(Context context) : base(context) { }
        public TextView(Context context, Android.Util.IAttributeSet attrs) : base(context) { }
        protected TextView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual string Text
        {
            get => _text;
            set
            {
                var before = _text;
                _text = value ?? "";
                foreach (var w in _watchers.ToArray())
                    w.OnTextChanged(new Java.Lang.String(_text), 0, before.Length, _text.Length);
                TextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(_text), 0, before.Length, _text.Length));
                var editable = new Editable(_text);
                foreach (var w in _watchers.ToArray())
                    w.AfterTextChanged(editable);
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
            }
        }

        public Java.Lang.ICharSequence TextFormatted { get => new Java.Lang.String(_text); set => Text = value?.ToString(); }
        public string Hint { get; set; }
        public Java.Lang.ICharSequence HintFormatted { get => Hint == null ? null : new Java.Lang.String(Hint); set => Hint = value?.ToString(); }
        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;
        public float TextSize { get; private set; } = 14;
        public Color CurrentTextColor { get; private set; } = Color.Black;
        public Color CurrentHintTextColor { get; private set; } = Color.Gray;
        public Typeface Typeface { get; set; } = Typeface.Default;
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public IKeyListener KeyListener { get; set; }
        public Android.Views.InputMethods.ImeAction ImeOptions { get; set; }
        public Android.Text.Method.ITransformationMethod TransformationMethod { get; set; }
        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
        public int MaxLines { get; private set; } = int.MaxValue;
        public int LineCount => _text.Split('\n').Length;
        public int LineHeight => (int)(TextSize * 1.2f);
        public TextAlignment TextAlignment { get; set; }
        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }
        public Paint Paint { get; } = new Paint();
        public int CompoundDrawablePadding { get; set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetText(string text, BufferType type) => Text = text;
        public void SetText(Java.Lang.ICharSequence text, BufferType type) => Text = text?.ToString();
        public void SetTextSize(Android.Util.ComplexUnitType unit, float size) => TextSize = size;
        public void SetTextColor(Color color) => CurrentTextColor = color;
        public void SetTextColor(Android.Content.Res.ColorStateList colors) => CurrentTextColor = new Color(colors.DefaultColor);
        public void SetHintTextColor(Color color) => CurrentHintTextColor = color;
        public void SetTypeface(Typeface typeface, TypefaceStyle style) => Typeface = Typeface.Create(typeface, style);
        public void SetSingleLine(bool single_line) => MaxLines = single_line ? 1 : int.MaxValue;
        public void SetSingleLine() => SetSingleLine(true);
        public void SetMaxLines(int max_lines) => MaxLines = max_lines;
        public void SetMinLines(int min_lines) { }
        public void SetLines(int lines) => MaxLines = lines;
        public void SetMinHeight(int min_height) => SetMinimumHeight(min_height);
        public void SetMinWidth(int min_width) => SetMinimumWidth(min_width);
        public void SetMaxHeight(int max_height) { }
        public void SetWidth(int pixels) => LayoutParameters = new ViewGroup.LayoutParams(pixels, LayoutParameters?.Height ?? ViewGroup.LayoutParams.WrapContent);
        public void SetHeight(int pixels) => LayoutParameters = new ViewGroup.LayoutParams(LayoutParameters?.Width ?? ViewGroup.LayoutParams.WrapContent, pixels);
        public void SetHorizontallyScrolling(bool whether) { }
        public void SetIncludeFontPadding(bool include_pad) { }
        public void SetLineSpacing(float add, float mult) { }
        public void SetAllCaps(bool all_caps) { }
        public void SetRawInputType(InputTypes type) => InputType = type;
        public void SetImeActionLabel(string label, Android.Views.InputMethods.ImeAction action) { }
        public void SetCompoundDrawables(Android.Graphics.Drawables.Drawable l, Android.Graphics.Drawables.Drawable t, Android.Graphics.Drawables.Drawable r, Android.Graphics.Drawables.Drawable b) { }
        public void SetCompoundDrawablesWithIntrinsicBounds(Android.Graphics.Drawables.Drawable l, Android.Graphics.Drawables.Drawable t, Android.Graphics.Drawables.Drawable r, Android.Graphics.Drawables.Drawable b) { }
        public void SetCompoundDrawablesWithIntrinsicBounds(int l, int t, int r, int b) { }
        public void SetFilters(IInputFilter[] filters) { }
        public void AddTextChangedListener(ITextWatcher watcher) => _watchers.Add(watcher);
        public void RemoveTextChangedListener(ITextWatcher watcher) => _watchers.Remove(watcher);
        public void SetOnEditorActionListener(IOnEditorActionListener listener) => EditorAction += (s, e) => e.Handled = listener.OnEditorAction(this, e.ActionId, e.Event);
        public void OnEditorAction(Android.Views.InputMethods.ImeAction action) => EditorAction?.Invoke(this, new EditorActionEventArgs(false, action, null));
        public void SetSelection(int index) => SelectionStart = SelectionEnd = Math.Min(index, _text.Length);
        public void SetSelection(int start, int stop) { SelectionStart = start; SelectionEnd = stop; }
        public void SelectAll() { SelectionStart = 0; SelectionEnd = _text.Length; }
        public void SetCursorVisible(bool visible) { }
        public void Append(string text) => Text = _text + text;

        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

        public interface IOnEditorActionListener
        {
            bool OnEditorAction(TextView v, [Android.Runtime.GeneratedEnum] Android.Views.InputMethods.ImeAction actionId, KeyEvent e);
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction action_id, KeyEvent e)
            {
                Handled = handled;
                ActionId = action_id;
                Event = e;
            }

            public bool Handled { get; set; }
            public Android.Views.InputMethods.ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    public enum TextAlignment { Inherit = 0, Gravity = 1, TextStart = 2, TextEnd = 3, Center = 4, ViewStart = 5, ViewEnd = 6 }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, Android.Util.IAttributeSet attrs) : base(context) { }
        protected EditText(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public Android.Graphics.Drawables.Drawable Drawable { get; private set; }
        public ScaleType ScaleType_ { get; private set; } = ScaleType.FitCenter;
        public Matrix ImageMatrix { get; set; } = new Matrix();

        public void SetImageBitmap(Bitmap bitmap) => Drawable = bitmap == null ? null : new Android.Graphics.Drawables.BitmapDrawable(bitmap);
        public void SetImageDrawable(Android.Graphics.Drawables.Drawable drawable) => Drawable = drawable;
        public void SetImageResource(int res_id) { }
        public void SetScaleType(ScaleType scale_type) => ScaleType_ = scale_type;
        public void SetAdjustViewBounds(bool adjust) { }

        public enum ScaleType { Matrix = 0, FitXy = 1, FitStart = 2, FitCenter = 3, FitEnd = 4, Center = 5, CenterCrop = 6, CenterInside = 7 }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, Android.Util.IAttributeSet attrs) : base(context) { }
        protected FrameLayout(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) => Gravity = gravity;
            public GravityFlags Gravity { get; set; }
        }
    }

    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public Orientation Orientation { get; set; }
        public void SetGravity(GravityFlags gravity) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) => Weight = weight;
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    public enum LayoutRules { LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignLeft = 5, AlignTop = 6, AlignRight = 7, AlignBottom = 8, AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15, AlignParentStart = 20, AlignParentEnd = 21 }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, Android.Util.IAttributeSet attrs) : base(context) { }

        public void SetGravity(GravityFlags gravity) { }

        public new class LayoutParams : MarginLayoutParams
        {
            private readonly Dictionary<LayoutRules, int> _rules = new Dictionary<LayoutRules, int>();

            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }

            public void AddRule(LayoutRules verb) => _rules[verb] = -1;
            public void AddRule(LayoutRules verb, int subject) => _rules[verb] = subject;
            public void RemoveRule(LayoutRules verb) => _rules.Remove(verb);
            public int[] GetRules() { var r = new int[22]; foreach (var kv in _rules) r[(int)kv.Key] = kv.Value; return r; }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        public bool FullScroll(FocusSearchDirection direction) => true;
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
    }

    public abstract class AbsListView : ViewGroup
    {
        protected AbsListView(Context context) : base(context) { }
        public void SetFriction(float friction) { }
        public bool FastScrollEnabled { get; set; }
        public bool SmoothScrollbarEnabled { get; set; }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public int DividerHeight { get; set; }
        public bool ScrollingCacheEnabled { get; set; }
        public Android.Graphics.Drawables.Drawable Divider { get; set; }
        public IListAdapter Adapter { get; set; }
        public int FirstVisiblePosition => 0;
        public int LastVisiblePosition => (Adapter?.Count ?? 0) - 1;
        public void SetSelection(int position) { }
        public void SmoothScrollToPosition(int position) { }
        public void SetSelectionFromTop(int position, int y) { }

        /// <summary>What a tap on a row does (a dialog's list: its item handler); set by its owner.</summary>
        internal Action<int> ItemClickHandler { get; set; }

        /// <summary>A tap on the row at position; false when nothing handles it.</summary>
        public bool PerformItemClick(View view, int position, long id)
        {
            ItemClickHandler?.Invoke(position);
            return ItemClickHandler != null;
        }
    }

    public interface IListAdapter
    {
        int Count { get; }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public bool Indeterminate { get; set; }
        public int Max { get; set; } = 100;
        public int Progress { get; set; }
    }

    public class Toast : Java.Lang.Object
    {
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { Text = text };
        public string Text { get; private set; }
        public void Show() { }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }
        public int Year { get; private set; }
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }
        public DateTime DateTime => new DateTime(Year, Month + 1, DayOfMonth);
        public long MinDate { get; set; }
        public long MaxDate { get; set; }
        public void UpdateDate(int year, int month, int day_of_month) { Year = year; Month = month; DayOfMonth = day_of_month; }
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context) { }
        public int Hour { get; set; }
        public int Minute { get; set; }
    }

    public class VideoView : SurfaceView, IMediaPlayerControl
    {
        private string _path;

        public VideoView(Context context) : base(context) { }

        public int CurrentPosition { get; private set; }
        public int Duration => 0;
        public bool IsPlaying { get; private set; }
        public int BufferPercentage => 0;
        public bool CanPause() => true;
        public bool CanSeekBackward() => true;
        public bool CanSeekForward() => true;
        public int AudioSessionId => 0;

        public event EventHandler Prepared;
        public event EventHandler Completion;
        public event EventHandler<Android.Media.MediaPlayer.ErrorEventArgs> Error;

        public void SetVideoPath(string path)
        {
            _path = path;
            Prepared?.Invoke(this, EventArgs.Empty);
        }

        public void SetVideoURI(Android.Net.Uri uri) => SetVideoPath(uri.ToString());
        public void SetMediaController(MediaController controller) => controller?.SetMediaPlayer(this);
        public void Start() => IsPlaying = true;
        public void Pause() => IsPlaying = false;
        public void StopPlayback() { IsPlaying = false; CurrentPosition = 0; }
        public void SeekTo(int msec) => CurrentPosition = msec;
        public void Resume() { }
    }

    public interface IMediaPlayerControl
    {
        int CurrentPosition { get; }
        int Duration { get; }
        bool IsPlaying { get; }
        void Start();
        void Pause();
        void SeekTo(int pos);
    }

    public class MediaController : FrameLayout
    {
        public MediaController(Context context) : base(context) { }
        public IMediaPlayerControl Player { get; private set; }
        public void SetMediaPlayer(IMediaPlayerControl player) => Player = player;
        public void SetAnchorView(View view) { }
        public void Show() { }
        public void Show(int timeout) { }
        public void Hide() { }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4,
        TextFlagCapCharacters = 4096, TextFlagCapWords = 8192, TextFlagCapSentences = 16384, TextFlagAutoCorrect = 32768,
        TextFlagAutoComplete = 65536, TextFlagMultiLine = 131072, TextFlagImeMultiLine = 262144, TextFlagNoSuggestions = 524288,
        TextVariationUri = 16, TextVariationEmailAddress = 32, TextVariationPersonName = 96, TextVariationPassword = 128,
        TextVariationVisiblePassword = 144, TextVariationWebEditText = 160, TextVariationFilter = 176,
        NumberFlagSigned = 4096, NumberFlagDecimal = 8192, NumberVariationPassword = 16,
        DatetimeVariationDate = 16, DatetimeVariationTime = 32,
        MaskClass = 15, MaskFlags = 16773120, MaskVariation = 4080,
    }

    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    public interface IEditable : Java.Lang.ICharSequence
    {
        void Clear();
        IEditable Replace(int st, int en, Java.Lang.ICharSequence source);
        IEditable Append(Java.Lang.ICharSequence text);
        IEditable Append(string text);
    }

    public interface IInputFilter
    {
    }

    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    internal sealed class Editable : Java.Lang.String, IEditable, ISpanned
    {
        public Editable(string text) : base(text) { }
        public void Clear() { }
        public IEditable Replace(int st, int en, Java.Lang.ICharSequence source) => new Editable(ToString().Substring(0, st) + source + ToString().Substring(en));
        public IEditable Append(Java.Lang.ICharSequence text) => new Editable(ToString() + text);
        public IEditable Append(string text) => new Editable(ToString() + text);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(Java.Lang.ICharSequence text, int start, int before_count, int after_count)
        {
            Text = text;
            Start = start;
            BeforeCount = before_count;
            AfterCount = after_count;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) => Editable = editable;
        public IEditable Editable { get; }
    }

    public interface IKeyListener
    {
        InputTypes InputType { get; }
    }

    public static class TextUtils
    {
        /// <summary>Where a too long text is cut (a Java enum: a class with one instance a value).</summary>
        public sealed class TruncateAt : Java.Lang.Object
        {
            private readonly string _name;

            private TruncateAt(string name) => _name = name;

            public static TruncateAt Start { get; } = new TruncateAt("START");
            public static TruncateAt Middle { get; } = new TruncateAt("MIDDLE");
            public static TruncateAt End { get; } = new TruncateAt("END");
            public static TruncateAt Marquee { get; } = new TruncateAt("MARQUEE");

            public override string ToString() => _name;
        }

        public static bool IsEmpty(string text) => string.IsNullOrEmpty(text);
    }

    public static class Html
    {
        public static ISpanned FromHtml(string source) => new Editable(System.Text.RegularExpressions.Regex.Replace(source ?? "", "<[^>]*>", ""));
        public static ISpanned FromHtml(string source, FromHtmlOptions flags) => FromHtml(source);
        public static ISpanned FromHtml(string source, FromHtmlOptions flags, IImageGetter image_getter, ITagHandler tag_handler) => FromHtml(source);

        public interface IImageGetter
        {
            Android.Graphics.Drawables.Drawable GetDrawable(string source);
        }

        public interface ITagHandler
        {
            void HandleTag(bool opening, string tag, IEditable output, Org.Xml.Sax.IXMLReader xml_reader);
        }
    }

    public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod
    {
    }

    public interface IMovementMethod
    {
    }

    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }

    public abstract class NumberKeyListener : Java.Lang.Object, IKeyListener
    {
        public abstract InputTypes InputType { get; }
        protected abstract char[] GetAcceptedChars();
    }

    public class DigitsKeyListener : NumberKeyListener
    {
        private readonly bool _sign;
        private readonly bool _decimal;

        public DigitsKeyListener() { }
        public DigitsKeyListener(bool sign, bool @decimal) { _sign = sign; _decimal = @decimal; }

        public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener();
        public static DigitsKeyListener GetInstance(bool sign, bool @decimal) => new DigitsKeyListener(sign, @decimal);

        public override InputTypes InputType => InputTypes.ClassNumber | (_sign ? InputTypes.NumberFlagSigned : 0) | (_decimal ? InputTypes.NumberFlagDecimal : 0);
        protected override char[] GetAcceptedChars() => "0123456789".ToCharArray();
    }
}

namespace Org.Xml.Sax
{
    public interface IXMLReader
    {
    }
}

// Stand-in for Mono.Android's Android.Views (View, ViewGroup, touch and key events, windows,
// surfaces) and Android.Views.InputMethods. A view keeps its properties and measures to what it is
// told; nothing is drawn, as there is no screen. There is no touch screen either: the host hands a
// gesture's MotionEvents (down, moves, up) to a view's DispatchTouchEvent, and a view group passes
// them on to the child under the touch; a view's touch listener gets them before its OnTouchEvent,
// as Android does.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;

namespace Android.Views
{
    public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

    public enum Keycode
    {
        Unknown = 0, Back = 4, Num0 = 7, Num9 = 16, DpadUp = 19, DpadDown = 20, DpadLeft = 21, DpadRight = 22, DpadCenter = 23,
        VolumeUp = 24, VolumeDown = 25, Camera = 27, A = 29, Z = 54, Tab = 61, Space = 62, Enter = 66, Del = 67, Menu = 82,
        Escape = 111, ForwardDel = 112, F1 = 131, F12 = 142, NumpadEnter = 160,
    }

    [Flags]
    public enum MetaKeyStates { None = 0, ShiftOn = 1, AltOn = 2, CtrlOn = 4096 }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code, int unicode_char = 0)
        {
            Action = action;
            KeyCode = code;
            UnicodeChar = unicode_char;
        }

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
        public int UnicodeChar { get; }
        public int RepeatCount { get; set; }
        public MetaKeyStates MetaState { get; set; }
        public InputDevice Device { get; set; }
        public int DeviceId { get; set; }
        public InputSourceType Source { get; set; } = InputSourceType.Keyboard;
        public bool IsShiftPressed => MetaState.HasFlag(MetaKeyStates.ShiftOn);
        public bool IsCtrlPressed => MetaState.HasFlag(MetaKeyStates.CtrlOn);
        public bool IsAltPressed => MetaState.HasFlag(MetaKeyStates.AltOn);
        public long EventTime { get; set; }
        public string Characters => UnicodeChar == 0 ? null : ((char)UnicodeChar).ToString();
        public int GetUnicodeChar(MetaKeyStates meta_state) => UnicodeChar;
    }

    [Flags]
    public enum InputSourceType { Unknown = 0, Keyboard = 257, Dpad = 513, Touchscreen = 4098, Mouse = 8194 }

    public class InputDevice : Java.Lang.Object
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public InputSourceType Sources { get; set; }
        public static InputDevice GetDevice(int id) => null;
    }

    public enum MotionEventActions
    {
        Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6, HoverMove = 7, Scroll = 8,
        HoverEnter = 9, HoverExit = 10, Mask = 255, PointerIndexMask = 65280, PointerIndexShift = 8,
    }

    public class MotionEvent : Java.Lang.Object
    {
        private readonly float[] _x;
        private readonly float[] _y;

        public MotionEvent(MotionEventActions action, float x, float y) : this(action, new[] { x }, new[] { y })
        {
        }

        public MotionEvent(MotionEventActions action, float[] x, float[] y)
        {
            Action = action;
            _x = x;
            _y = y;
            RawX = x[0];
            RawY = y[0];
        }

        public static MotionEvent Obtain(long down_time, long event_time, MotionEventActions action, float x, float y, int meta_state) => new MotionEvent(action, x, y);

        public MotionEventActions Action { get; }
        public MotionEventActions ActionMasked => (MotionEventActions)((int)Action & (int)MotionEventActions.Mask);
        public int ActionIndex => ((int)Action & (int)MotionEventActions.PointerIndexMask) >> (int)MotionEventActions.PointerIndexShift;
        public int PointerCount => _x.Length;
        public float RawX { get; }
        public float Pressure { get; set; } = 1;
        public float GetPressure(int pointer_index) => Pressure;
        public float RawY { get; }
        public long EventTime { get; set; }
        public long DownTime { get; set; }
        public InputSourceType Source { get; set; } = InputSourceType.Touchscreen;

        public float GetX() => _x[0];
        public float GetY() => _y[0];
        public float GetX(int pointer_index) => _x[pointer_index];
        public float GetY(int pointer_index) => _y[pointer_index];
        public int GetPointerId(int pointer_index) => pointer_index;
        public int FindPointerIndex(int pointer_id) => pointer_id < _x.Length ? pointer_id : -1;
        public void Recycle() { }

        public void OffsetLocation(float delta_x, float delta_y)
        {
            for (int i = 0; i < _x.Length; i++)
            {
                _x[i] += delta_x;
                _y[i] += delta_y;
            }
        }
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0, Left = 3, Top = 48, Right = 5, Bottom = 80, CenterHorizontal = 1, CenterVertical = 16, Center = 17,
        FillHorizontal = 7, FillVertical = 112, Fill = 119, Start = 8388611, End = 8388613, ClipHorizontal = 8, ClipVertical = 128,
    }

    public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824, AtMost = -2147483648 }

    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum LayoutDirection { Ltr = 0, Rtl = 1, Inherit = 2, Locale = 3 }

    public enum ImportantForAccessibility { Auto = 0, Yes = 1, No = 2, NoHideDescendants = 4 }

    public enum DescendantFocusability { BeforeDescendants = 131072, AfterDescendants = 262144, BlockDescendants = 393216 }

    public enum SoundEffects { Click = 0, NavigationLeft = 1, NavigationUp = 2, NavigationRight = 3, NavigationDown = 4 }

    public enum FeedbackConstants { LongPress = 0, VirtualKey = 1, KeyboardTap = 3, ContextClick = 6 }

    [Flags]
    public enum FeedbackFlags { None = 0, IgnoreViewSetting = 1, IgnoreGlobalSetting = 2 }

    [Flags]
    public enum SystemUiFlags { Visible = 0, LowProfile = 1, HideNavigation = 2, Fullscreen = 4, LayoutStable = 256, LayoutHideNavigation = 512, LayoutFullscreen = 1024, Immersive = 2048, ImmersiveSticky = 4096, LightStatusBar = 8192 }

    [Flags]
    public enum StatusBarVisibility { Visible = 0, Hidden = 4 }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128, Fullscreen = 1024, ForceNotFullscreen = 2048, Secure = 8192, LayoutNoLimits = 512,
        TranslucentStatus = 67108864, TranslucentNavigation = 134217728, DrawsSystemBarBackgrounds = -2147483648, DimBehind = 2, NotFocusable = 8,
    }

    [Flags]
    public enum SoftInput { StateUnspecified = 0, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48 }

    public enum WindowFeatures { NoTitle = 1, ActionBar = 8, ActionBarOverlay = 9 }

    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

    public enum ImportantForAutofill { Auto = 0, Yes = 1, No = 2, YesExcludeDescendants = 4, NoExcludeDescendants = 8 }

    public static class MeasureSpec
    {
        private const int ModeMask = unchecked((int)0xC0000000);

        public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);
        public static int GetSize(int measure_spec) => measure_spec & ~ModeMask;
        public static MeasureSpecMode GetMode(int measure_spec) => (MeasureSpecMode)(measure_spec & ModeMask);
    }

    public class View : Java.Lang.Object
    {
        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => Android.Views.MeasureSpec.MakeMeasureSpec(size, mode);
            public static int GetSize(int measure_spec) => Android.Views.MeasureSpec.GetSize(measure_spec);
            public static MeasureSpecMode GetMode(int measure_spec) => Android.Views.MeasureSpec.GetMode(measure_spec);
        }

        /// <summary>The state a view keeps over an activity's recreation.</summary>
        public class BaseSavedState : AbsSavedState
        {
            public BaseSavedState(IParcelable super_state) : base(super_state) { }
            public BaseSavedState(Parcel source) : base(source) { }
        }

        protected virtual IParcelable OnSaveInstanceState() => AbsSavedState.EmptyState;
        protected virtual void OnRestoreInstanceState(IParcelable state) { }
        private readonly Dictionary<int, Java.Lang.Object> _tags = new Dictionary<int, Java.Lang.Object>();

        public View(Context context) => Context = context;

        public View(Context context, Android.Util.IAttributeSet attrs) : this(context)
        {
        }

        public View(Context context, Android.Util.IAttributeSet attrs, int def_style_attr) : this(context)
        {
        }

        protected View(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) => Handle = handle;

        public Context Context { get; }
        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent { get; internal set; }
        public int Id { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Focusable { get; set; } = true;
        public bool FocusableInTouchMode { get; set; }
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool Pressed { get; set; }
        public bool Selected { get; set; }
        public bool IsFocused { get; private set; }
        public bool HasFocus => IsFocused;
        public bool IsShown => Visibility == ViewStates.Visible;
        public bool IsAttachedToWindow => Parent != null;
        public bool IsLaidOut => Width > 0 || Height > 0;
        public bool IsInEditMode => false;
        public bool IsLayoutRequested { get; private set; }
        public bool HapticFeedbackEnabled { get; set; } = true;
        public bool SoundEffectsEnabled { get; set; } = true;
        public bool HorizontalScrollBarEnabled { get; set; }
        public bool VerticalScrollBarEnabled { get; set; }
        public bool ClipToOutline { get; set; }
        public string ContentDescription { get; set; }
        public ImportantForAutofill ImportantForAutofill { get; set; }
        public ImportantForAccessibility ImportantForAccessibility { get; set; }
        public LayoutDirection LayoutDirection { get; set; }
        public Android.Graphics.Drawables.Drawable Background { get; set; }
        public float Alpha { get; set; } = 1;
        public float Elevation { get; set; }
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public float TranslationZ { get; set; }
        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;
        public float Rotation { get; set; }
        public float PivotX { get; set; }
        public float PivotY { get; set; }
        public float GetX() => Left + TranslationX;
        public float GetY() => Top + TranslationY;
        public void SetX(float x) => TranslationX = x - Left;
        public void SetY(float y) => TranslationY = y - Top;
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public int MinimumHeight { get; private set; }
        public int MinimumWidth { get; private set; }
        public int ScrollX { get; set; }
        public int ScrollY { get; set; }
        public StatusBarVisibility SystemUiVisibility { get; set; }
        public ViewOutlineProvider OutlineProvider { get; set; }
        public Android.Animation.StateListAnimator StateListAnimator { get; set; }
        public View RootView => Parent is View v ? v.RootView : this;
        public Android.Content.Res.Resources Resources => Context?.Resources ?? Android.Content.Res.Resources.System;
        public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();
        public Handler Handler { get; } = new Handler();
        public IWindowToken WindowToken => null;

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<KeyEventArgs> KeyPress;
        public event EventHandler<LayoutChangeEventArgs> LayoutChange;
        public event EventHandler<ViewAttachedToWindowEventArgs> ViewAttachedToWindow;
        public event EventHandler<ViewDetachedFromWindowEventArgs> ViewDetachedFromWindow;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public virtual void SetMinimumHeight(int min_height) => MinimumHeight = min_height;
        public virtual void SetMinimumWidth(int min_width) => MinimumWidth = min_width;
        public virtual void SetBackgroundColor(Color color) => Background = new Android.Graphics.Drawables.ColorDrawable(color);
        public virtual void SetBackgroundResource(int res_id) { }
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable drawable) => Background = drawable;
        public void SetLayerType(LayerType type, Paint paint) { }
        private IOnTouchListener _touch_listener;
        /// <summary>As Android: the view's one touch listener (null takes it off), asked first for each touch.</summary>
        public void SetOnTouchListener(IOnTouchListener listener) => _touch_listener = listener;
        public void SetOnClickListener(IOnClickListener listener) => Click += (s, e) => listener.OnClick(this);
        public void SetOnKeyListener(IOnKeyListener listener) => KeyPress += (s, e) => e.Handled = listener.OnKey(this, e.KeyCode, e.Event);
        public void SetTag(int key, Java.Lang.Object tag) => _tags[key] = tag;
        public Java.Lang.Object GetTag(int key) => _tags.TryGetValue(key, out var t) ? t : null;
        public void SetAutofillHints(params string[] hints) { }
        public void SetClipToOutline(bool clip) => ClipToOutline = clip;

        public const string AutofillHintUsername = "username";
        public const string AutofillHintPassword = "password";
        public const string AutofillHintEmailAddress = "emailAddress";
        public const string AutofillHintPhone = "phone";

        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public virtual bool PerformLongClick()
        {
            var args = new LongClickEventArgs(true);
            LongClick?.Invoke(this, args);
            return LongClick != null && args.Handled;
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (_touch_listener != null && Enabled && _touch_listener.OnTouch(this, e))
                return true;
            if (Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled)
                    return true;
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;
        public virtual bool OnInterceptTouchEvent(MotionEvent e) => false;
        public virtual bool DispatchKeyEvent(KeyEvent e) => e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e);
        public virtual bool OnKeyDown([Android.Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e) => false;
        public virtual bool OnKeyUp([Android.Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e) => false;
        public virtual bool OnKeyPreIme([Android.Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e) => false;
        public virtual bool OnGenericMotionEvent(MotionEvent e) => false;

        public bool RequestFocus()
        {
            if (!Focusable)
                return false;
            IsFocused = true;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true, true));
            OnFocusChanged(true, FocusSearchDirection.Forward, null);
            return true;
        }

        public virtual void ClearFocus()
        {
            if (!IsFocused)
                return;
            IsFocused = false;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true, false));
            OnFocusChanged(false, FocusSearchDirection.Forward, null);
        }

        protected virtual void OnFocusChanged(bool gainFocus, [Android.Runtime.GeneratedEnum] FocusSearchDirection direction, Rect previouslyFocusedRect) { }

        public void Measure(int width_measure_spec, int height_measure_spec) => OnMeasure(width_measure_spec, height_measure_spec);

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
            => SetMeasuredDimension(GetDefaultSize(MinimumWidth, widthMeasureSpec), GetDefaultSize(MinimumHeight, heightMeasureSpec));

        public static int GetDefaultSize(int size, int measure_spec)
            => MeasureSpec.GetMode(measure_spec) == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize(measure_spec);

        protected void SetMeasuredDimension(int measured_width, int measured_height)
        {
            MeasuredWidth = measured_width;
            MeasuredHeight = measured_height;
        }

        public void Layout(int l, int t, int r, int b)
        {
            bool changed = l != Left || t != Top || r != Right || b != Bottom;
            int old_l = Left, old_t = Top, old_r = Right, old_b = Bottom;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            IsLayoutRequested = false;
            OnLayout(changed, l, t, r, b);
            if (changed)
            {
                OnSizeChanged(r - l, b - t, old_r - old_l, old_b - old_t);
                LayoutChange?.Invoke(this, new LayoutChangeEventArgs(l, t, r, b, old_l, old_t, old_r, old_b));
            }
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
        protected virtual void OnDraw(Canvas canvas) { }
        public virtual void Draw(Canvas canvas) => OnDraw(canvas);
        protected virtual void DispatchDraw(Canvas canvas) { }
        protected virtual void OnAttachedToWindow() => ViewAttachedToWindow?.Invoke(this, new ViewAttachedToWindowEventArgs(this));
        protected virtual void OnDetachedFromWindow() => ViewDetachedFromWindow?.Invoke(this, new ViewDetachedFromWindowEventArgs(this));
        protected virtual void OnVisibilityChanged(View changedView, [Android.Runtime.GeneratedEnum] ViewStates visibility) { }
        public virtual void OnWindowFocusChanged(bool hasWindowFocus) { }
        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt) { }

        internal void Attach(IViewParent parent)
        {
            Parent = parent;
            OnAttachedToWindow();
        }

        internal void Detach()
        {
            OnDetachedFromWindow();
            Parent = null;
        }

        public virtual void RequestLayout() => IsLayoutRequested = true;
        public void ForceLayout() => IsLayoutRequested = true;
        public virtual void Invalidate() { }
        public void Invalidate(Rect dirty) => Invalidate();
        public void PostInvalidate() => Invalidate();
        public bool Post(Action action) { action(); return true; }
        public bool PostDelayed(Action action, long delay_millis) => Handler.PostDelayed(action, delay_millis);
        public void ScrollTo(int x, int y) { int ox = ScrollX, oy = ScrollY; ScrollX = x; ScrollY = y; OnScrollChanged(x, y, ox, oy); }
        public void ScrollBy(int x, int y) => ScrollTo(ScrollX + x, ScrollY + y);
        public bool PerformHapticFeedback(FeedbackConstants feedback) => HapticFeedbackEnabled;
        public bool PerformHapticFeedback(FeedbackConstants feedback, FeedbackFlags flags) => HapticFeedbackEnabled;
        public void PlaySoundEffect(SoundEffects sound_constant) { }
        public void BringToFront() { }
        public void GetLocationOnScreen(int[] location) { location[0] = Left; location[1] = Top; }
        public void GetLocationInWindow(int[] location) => GetLocationOnScreen(location);
        public bool GetGlobalVisibleRect(Rect r) { r.Set(Left, Top, Right, Bottom); return IsShown; }
        public void GetDrawingRect(Rect r) => r.Set(ScrollX, ScrollY, ScrollX + Width, ScrollY + Height);
        public T FindViewById<T>(int id) where T : View => Id == id ? this as T : FindChild<T>(id);
        protected virtual T FindChild<T>(int id) where T : View => null;
        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);
        public void SetWillNotDraw(bool will_not_draw) { }
        public void CancelLongPress() { }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public interface IOnKeyListener
        {
            bool OnKey(View v, [Android.Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e);
        }

        public interface IOnFocusChangeListener
        {
            void OnFocusChange(View v, bool hasFocus);
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) => Handled = handled;

            public bool Handled { get; set; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool handled, bool has_focus)
            {
                Handled = handled;
                HasFocus = has_focus;
            }

            public bool Handled { get; set; }
            public bool HasFocus { get; }
        }

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode key_code, KeyEvent e)
            {
                Handled = handled;
                KeyCode = key_code;
                Event = e;
            }

            public bool Handled { get; set; }
            public Keycode KeyCode { get; }
            public KeyEvent Event { get; }
        }

        public class LayoutChangeEventArgs : EventArgs
        {
            public LayoutChangeEventArgs(int l, int t, int r, int b, int old_l, int old_t, int old_r, int old_b)
            {
                Left = l; Top = t; Right = r; Bottom = b; OldLeft = old_l; OldTop = old_t; OldRight = old_r; OldBottom = old_b;
            }

            public int Left { get; }
            public int Top { get; }
            public int Right { get; }
            public int Bottom { get; }
            public int OldLeft { get; }
            public int OldTop { get; }
            public int OldRight { get; }
            public int OldBottom { get; }
        }

        public class ViewAttachedToWindowEventArgs : EventArgs
        {
            public ViewAttachedToWindowEventArgs(View attached_view) => AttachedView = attached_view;

            public View AttachedView { get; }
        }

        public class ViewDetachedFromWindowEventArgs : EventArgs
        {
            public ViewDetachedFromWindowEventArgs(View detached_view) => DetachedView = detached_view;

            public View DetachedView { get; }
        }
    }

    public interface IWindowToken
    {
    }

    public enum LayerType { None = 0, Software = 1, Hardware = 2 }

    public enum FocusSearchDirection { Backward = 1, Forward = 2, Left = 17, Up = 33, Right = 66, Down = 130 }

    public interface IViewParent
    {
        void RequestDisallowInterceptTouchEvent(bool disallow);
    }

    public class ViewPropertyAnimator : Java.Lang.Object
    {
        private readonly View _view;

        public ViewPropertyAnimator(View view) => _view = view;

        public ViewPropertyAnimator Alpha(float value) { _view.Alpha = value; return this; }
        public ViewPropertyAnimator TranslationX(float value) { _view.TranslationX = value; return this; }
        public ViewPropertyAnimator TranslationY(float value) { _view.TranslationY = value; return this; }
        public ViewPropertyAnimator SetDuration(long duration) => this;
        public void Start() { }
    }

    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, Android.Util.IAttributeSet attrs) : base(context)
        {
        }

        protected ViewGroup(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public int ChildCount => _children.Count;
        public bool ClipChildren { get; private set; } = true;
        public bool ClipToPadding { get; private set; } = true;
        public DescendantFocusability DescendantFocusability { get; set; }
        public bool MotionEventSplittingEnabled { get; set; }

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        public int IndexOfChild(View child) => _children.IndexOf(child);
        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent));
        public virtual void AddView(View child, LayoutParams lp) => AddView(child, -1, lp);
        public virtual void AddView(View child, int width, int height) => AddView(child, -1, new LayoutParams(width, height));

        public virtual void AddView(View child, int index, LayoutParams lp)
        {
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent.");
            child.LayoutParameters = lp;
            if (index < 0 || index > _children.Count)
                _children.Add(child);
            else
                _children.Insert(index, child);
            child.Attach(this);
            RequestLayout();
        }

        public virtual void RemoveView(View child)
        {
            if (_children.Remove(child))
                child.Detach();
        }

        public void RemoveViewAt(int index) => RemoveView(_children[index]);

        public virtual void RemoveAllViews()
        {
            foreach (var child in _children.ToArray())
                RemoveView(child);
        }

        private View _touch_target;

        /// <summary>
        /// As Android: a touch that goes down on a child (the topmost under it) goes to that child,
        /// in its own coordinates, with every later event of the gesture; else to the group itself.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (e.ActionMasked == MotionEventActions.Down)
            {
                _touch_target = null;
                for (int i = _children.Count - 1; i >= 0 && _touch_target == null; i--)
                {
                    var child = _children[i];
                    if (child.Visibility == ViewStates.Visible && e.GetX() >= child.Left && e.GetX() < child.Right && e.GetY() >= child.Top && e.GetY() < child.Bottom
                        && _dispatchTo(child, e))
                        _touch_target = child;
                }
                return _touch_target != null || base.DispatchTouchEvent(e);
            }
            var target = _touch_target;
            if (e.ActionMasked == MotionEventActions.Up || e.ActionMasked == MotionEventActions.Cancel)
                _touch_target = null;
            return target != null ? _dispatchTo(target, e) : base.DispatchTouchEvent(e);
        }

        private static bool _dispatchTo(View child, MotionEvent e)
        {
            e.OffsetLocation(-child.Left, -child.Top);
            try
            {
                return child.DispatchTouchEvent(e);
            }
            finally
            {
                e.OffsetLocation(child.Left, child.Top);
            }
        }

        public void SetClipChildren(bool clip) => ClipChildren = clip;
        public void SetClipToPadding(bool clip) => ClipToPadding = clip;
        public virtual void RequestDisallowInterceptTouchEvent(bool disallow) { }

        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }

        protected override T FindChild<T>(int id)
        {
            foreach (var child in _children)
            {
                var found = child.FindViewById<T>(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height)
            {
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }

    public abstract class ViewOutlineProvider : Java.Lang.Object
    {
        public static ViewOutlineProvider Background { get; } = new BackgroundProvider();
        public static ViewOutlineProvider Bounds { get; } = new BackgroundProvider();

        public abstract void GetOutline(View view, Outline outline);

        private sealed class BackgroundProvider : ViewOutlineProvider
        {
            public override void GetOutline(View view, Outline outline) => outline.SetRect(0, 0, view.Width, view.Height);
        }
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        public event EventHandler GlobalLayout;
        public event EventHandler<PreDrawEventArgs> PreDraw;
        public bool IsAlive => true;

        public void DispatchOnGlobalLayout() => GlobalLayout?.Invoke(this, EventArgs.Empty);

        public class PreDrawEventArgs : EventArgs
        {
            public bool Handled { get; set; } = true;
        }
    }

    public abstract class AbsSavedState : Java.Lang.Object, IParcelable
    {
        public static readonly AbsSavedState EmptyState = new Empty();

        private AbsSavedState() { }
        protected AbsSavedState(IParcelable super_state) => SuperState = super_state;
        protected AbsSavedState(Parcel source) { }

        public IParcelable SuperState { get; }
        public virtual int DescribeContents() => 0;
        public virtual void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) { }

        private sealed class Empty : AbsSavedState
        {
        }
    }

    public class ViewConfiguration : Java.Lang.Object
    {
        public static float ScrollFriction => 0.015f;
        public static ViewConfiguration Get(Context context) => new ViewConfiguration();
        public static int LongPressTimeout => 500;
        public static int TapTimeout => 100;
        public static int DoubleTapTimeout => 300;
        public int ScaledTouchSlop => 8;
        public int ScaledMinimumFlingVelocity => 50;
        public int ScaledMaximumFlingVelocity => 8000;
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context _context;

        public LayoutInflater(Context context) => _context = context;

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => new Android.Widget.FrameLayout(_context);
        public View Inflate(int resource, ViewGroup root, bool attach_to_root) => Inflate(resource, root);
    }

    public class Window : Java.Lang.Object
    {
        public Window(Context context) => Context = context;

        public Context Context { get; }
        public WindowManagerFlags Flags { get; private set; }
        public SoftInput SoftInputMode { get; private set; }
        private View _decor_view;

        /// <summary>The window's top-level view; like Android, made (a frame layout) on first use.</summary>
        public View DecorView { get => _decor_view ??= new Android.Widget.FrameLayout(Context); set => _decor_view = value; }
        public Color StatusBarColor { get; private set; }
        public Color NavigationBarColor { get; private set; }
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
        public void SetStatusBarColor(Color color) => StatusBarColor = color;
        public void SetNavigationBarColor(Color color) => NavigationBarColor = color;
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable drawable) { }
        public void SetLayout(int width, int height) { }
        public void SetGravity(GravityFlags gravity) { }
        public void SetDimAmount(float amount) { }
        public bool RequestFeature(WindowFeatures feature) => true;
        public T FindViewById<T>(int id) where T : View => DecorView?.FindViewById<T>(id);
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }

        public float ScreenBrightness { get; set; } = -1;
        public GravityFlags Gravity { get; set; }
        public WindowManagerFlags Flags { get; set; }
        public float DimAmount { get; set; }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        public SurfaceOrientation Rotation { get; set; } = SurfaceOrientation.Rotation0;
        public int DisplayId => 0;
        public float RefreshRate => 60;

        public void GetMetrics(Android.Util.DisplayMetrics metrics) => metrics.SetTo(Android.Content.Res.Resources.System.DisplayMetrics);
        public void GetRealMetrics(Android.Util.DisplayMetrics metrics) => GetMetrics(metrics);
        public void GetSize(Point size) { var m = Android.Content.Res.Resources.System.DisplayMetrics; size.X = m.WidthPixels; size.Y = m.HeightPixels; }
    }

    public class Surface : Java.Lang.Object
    {
        public const int Rotation0 = 0;
        public const int Rotation90 = 1;
        public const int Rotation180 = 2;
        public const int Rotation270 = 3;

        public Surface(SurfaceTexture texture)
        {
        }

        public bool IsValid => true;
        public void Release() { }
    }

    public interface ISurfaceHolder
    {
        Surface Surface { get; }
        void AddCallback(ISurfaceHolderCallback callback);
        void RemoveCallback(ISurfaceHolderCallback callback);
        void SetFixedSize(int width, int height);
        void SetType(SurfaceType type);
    }

    public enum SurfaceType { Normal = 0, PushBuffers = 3 }

    public interface ISurfaceHolderCallback
    {
        void SurfaceCreated(ISurfaceHolder holder);
        void SurfaceChanged(ISurfaceHolder holder, [Android.Runtime.GeneratedEnum] Format format, int width, int height);
        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    public class SurfaceView : View
    {
        private sealed class Holder_ : Java.Lang.Object, ISurfaceHolder
        {
            private readonly List<ISurfaceHolderCallback> _callbacks = new List<ISurfaceHolderCallback>();

            public Surface Surface { get; } = new Surface(null);
            public void AddCallback(ISurfaceHolderCallback callback) => _callbacks.Add(callback);
            public void RemoveCallback(ISurfaceHolderCallback callback) => _callbacks.Remove(callback);
            public void SetFixedSize(int width, int height) { }
            public void SetType(SurfaceType type) { }
        }

        public SurfaceView(Context context) : base(context)
        {
        }

        public ISurfaceHolder Holder { get; } = new Holder_();
    }

    public class TextureView : View
    {
        public TextureView(Context context) : base(context)
        {
        }

        public ISurfaceTextureListener SurfaceTextureListener { get; set; }
        public SurfaceTexture SurfaceTexture { get; set; }
        public bool IsAvailable => SurfaceTexture != null;

        public void SetTransform(Matrix transform) { }
        public Bitmap GetBitmap(int width, int height) => Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);

        public interface ISurfaceTextureListener
        {
            void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height);
            bool OnSurfaceTextureDestroyed(SurfaceTexture surface);
            void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height);
            void OnSurfaceTextureUpdated(SurfaceTexture surface);
        }
    }

    public class OrientationEventListener : Java.Lang.Object
    {
        public const int OrientationUnknown = -1;

        public OrientationEventListener(Context context)
        {
        }

        public bool CanDetectOrientation() => false;
        public void Enable() { }
        public void Disable() { }
        public virtual void OnOrientationChanged(int orientation) { }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { ImeNull = 0, Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7 }

    [Flags]
    public enum ImeFlags { NoExtractUi = 268435456, NoFullscreen = 33554432 }

    [Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    [Flags]
    public enum ShowFlags { Implicit = 1, Forced = 2 }

    [Flags]
    public enum ShowSoftInputFlags { None = 0, Implicit = 1, Forced = 2 }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool IsActive => false;
        public bool IsAcceptingText => false;
        public bool HideSoftInputFromWindow(IWindowToken token, HideSoftInputFlags flags) => true;
        public bool ShowSoftInput(View view, ShowFlags flags) => true;
        public void ToggleSoftInput(ShowFlags show_flags, HideSoftInputFlags hide_flags) { }
    }
}

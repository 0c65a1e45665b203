// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, the activity that hosts a Forms
// application, renderer and effect base classes, image source handlers and colour/size extensions.
// A renderer keeps its element and native control and answers sizes from them, and the element's
// effects attach to it; Forms.Init gives Xamarin.Forms this host's platform services
// (AndroidPlatformServices) and the renderers and effects the app's assemblies export.
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AView = Android.Views.View;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.MasterDetailPage), typeof(Xamarin.Forms.Platform.Android.MasterDetailPageRenderer))]

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Raised when a renderer has made the native view of an element.</summary>
        public static event EventHandler<ViewInitializedEventArgs> ViewInitialized;

        private static void SendViewInitialized(VisualElement self, AView native_view)
            => ViewInitialized?.Invoke(self, new ViewInitializedEventArgs { View = self, NativeView = native_view });
        public static Context Context { get; private set; }
        public static string[] Flags { get; private set; } = Array.Empty<string>();
        public static AndroidTitleBarVisibility TitleBarVisibility { get; private set; }
        private static Context ApplicationContext { get; set; }

        public static void SetFlags(params string[] flags)
        {
            if (IsInitialized)
                throw new InvalidOperationException("SetFlags must be called before Init");
            Flags = flags;
        }

        public static void Init(Context activity, Bundle bundle) => Init(activity, bundle, null);

        public static void Init(Context activity, Bundle bundle, Assembly resource_assembly)
        {
            Context = activity;
            ApplicationContext = activity.ApplicationContext;
            // As Xamarin.Forms.Platform.Android's Init: each activity's Init gives Forms its platform,
            // and the system styles come from the platform.
            Device.PlatformServices = new Platform.Android.AndroidPlatformServices(activity);
            Device.Info = new Platform.Android.AndroidDeviceInfo(activity);
            DependencyService.Register<Platform.Android.ResourcesProvider>();
            // the renderers the app's assemblies export; the registrar takes their exported effects
            // (ExportEffect, under the assembly's ResolutionGroupName) with them
            Internals.Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms
{
    /// <summary>Names the renderer of an element type (read by Xamarin.Forms' registrar).</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public enum AndroidTitleBarVisibility { Default, Never }

    public class ViewInitializedEventArgs : EventArgs
    {
        public VisualElement View { get; internal set; }
        public AView NativeView { get; internal set; }
    }
}

namespace Xamarin.Essentials
{
    /// <summary>Stand-in for Xamarin.Essentials' Android platform hooks.</summary>
    public static class Platform
    {
        public static global::Android.App.Activity CurrentActivity { get; private set; }

        public static void Init(global::Android.App.Activity activity, Bundle bundle) => CurrentActivity = activity;
        public static void Init(global::Android.App.Application application) { }

        public static void OnRequestPermissionsResult(int request_code, string[] permissions, global::Android.Content.PM.Permission[] grant_results) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement old_element, TElement new_element)
        {
            OldElement = old_element;
            NewElement = new_element;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement old_element, VisualElement new_element) : base(old_element, new_element)
        {
        }
    }

    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }
        AView View { get; }
        ViewGroup ViewGroup { get; }
        event EventHandler<VisualElementChangedEventArgs> ElementChanged;
        SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint);
        void SetElement(VisualElement element);
        void UpdateLayout();
    }

    /// <summary>Renders a Forms element as an Android view group; the element's effects attach to it.</summary>
    public abstract class VisualElementRenderer<TElement> : ViewGroup, IVisualElementRenderer, IEffectControlProvider where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        AView IVisualElementRenderer.View => this;
        public ViewGroup ViewGroup => this;
        public bool AutoPackage { get; protected set; } = true;

        public event EventHandler<VisualElementChangedEventArgs> ElementChanged;
        public event EventHandler<PropertyChangedEventArgs> ElementPropertyChanged;

        public void SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null)
                old.PropertyChanged -= _onElementPropertyChanged;
            Element = element;
            if (element != null)
            {
                element.PropertyChanged += _onElementPropertyChanged;
                Platform.SetRenderer(element, this);
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
            ElementChanged?.Invoke(this, new VisualElementChangedEventArgs(old, element));
            Internals.EffectUtilities.RegisterEffectControlProvider(this, old, element);
        }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platform_effect)
                OnRegisterEffect(platform_effect);
        }

        protected virtual void OnRegisterEffect(PlatformEffect effect) => effect.SetContainer(this);

        private void _onElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnElementPropertyChanged(sender, e);
            ElementPropertyChanged?.Invoke(this, e);
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
                UpdateBackgroundColor();
        }

        protected virtual void UpdateBackgroundColor()
        {
            if (Element != null)
                SetBackgroundColor(Element.BackgroundColor.ToAndroid());
        }

        public virtual SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            Measure(widthConstraint, heightConstraint);
            return new SizeRequest(new Size(MeasuredWidth, MeasuredHeight), new Size(MinimumWidth, MinimumHeight));
        }

        public void UpdateLayout() => Layout(0, 0, (int)Context.ToPixels(Element?.Width ?? 0), (int)Context.ToPixels(Element?.Height ?? 0));

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            for (int i = 0; i < ChildCount; i++)
                GetChildAt(i).Layout(0, 0, r - l, b - t);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Internals.EffectUtilities.UnregisterEffectControlProvider(this, Element);
                Element.PropertyChanged -= _onElementPropertyChanged;
                Platform.SetRenderer(Element, null);
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>Renders a Forms view through one native control, the renderer's only child.</summary>
    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        [Obsolete("Use ViewRenderer(Context)")]
        protected ViewRenderer() : base(Xamarin.Forms.Forms.Context)
        {
        }

        public TNativeView Control { get; private set; }

        protected virtual TNativeView CreateNativeControl() => default;

        protected override void OnRegisterEffect(PlatformEffect effect)
        {
            base.OnRegisterEffect(effect);
            effect.SetControl(Control);
        }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
                RemoveView(Control);
            Control = control;
            if (control != null)
                AddView(control);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (Control == null)
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
                return;
            }
            Control.Measure(widthMeasureSpec, heightMeasureSpec);
            SetMeasuredDimension(Control.MeasuredWidth, Control.MeasuredHeight);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
            {
                RemoveView(Control);
                Control.Dispose();
                Control = null;
            }
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer : ViewRenderer<View, AView>
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }
    }

    /// <summary>The renderer of a view that has none of its own: a view group without a native control.</summary>
    public class DefaultRenderer : VisualElementRenderer<View>
    {
        public DefaultRenderer(Context context) : base(context)
        {
        }
    }

    public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
    {
        public ListViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
                SetNativeControl(new global::Android.Widget.ListView(Context));
        }
    }

    /// <summary>Lets ScrollViewRenderer make OnAttachedToWindow public, as Xamarin.Forms' renderer does.</summary>
    public abstract class ScrollViewRendererAttachment : global::Android.Widget.ScrollView
    {
        protected ScrollViewRendererAttachment(Context context) : base(context)
        {
        }

        protected override void OnAttachedToWindow() => AttachedToWindow();

        internal abstract void AttachedToWindow();

        internal void BaseAttachedToWindow() => base.OnAttachedToWindow();
    }

    public class ScrollViewRenderer : ScrollViewRendererAttachment, IVisualElementRenderer, IEffectControlProvider
    {
        public ScrollViewRenderer(Context context) : base(context)
        {
        }

        public new virtual void OnAttachedToWindow() => BaseAttachedToWindow();

        internal override void AttachedToWindow() => OnAttachedToWindow();

        protected IScrollViewController Controller => Element as IScrollViewController;

        public VisualElement Element { get; private set; }
        AView IVisualElementRenderer.View => this;
        ViewGroup IVisualElementRenderer.ViewGroup => this;

        public event EventHandler<VisualElementChangedEventArgs> ElementChanged;

        public virtual void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null)
                old.PropertyChanged -= HandlePropertyChanged;
            Element = element;
            if (element != null)
            {
                element.PropertyChanged += HandlePropertyChanged;
                Platform.SetRenderer(element, this);
            }
            OnElementChanged(new VisualElementChangedEventArgs(old, element));
            Internals.EffectUtilities.RegisterEffectControlProvider(this, old, element);
        }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platform_effect)
            {
                platform_effect.SetContainer(this);
                platform_effect.SetControl(this);
            }
        }

        protected virtual void OnElementChanged(VisualElementChangedEventArgs e) => ElementChanged?.Invoke(this, e);

        protected virtual void HandlePropertyChanged(object sender, PropertyChangedEventArgs e) { }

        public virtual SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            Measure(widthConstraint, heightConstraint);
            return new SizeRequest(new Size(MeasuredWidth, MeasuredHeight));
        }

        public void UpdateLayout() => Layout(0, 0, (int)Context.ToPixels(Element?.Width ?? 0), (int)Context.ToPixels(Element?.Height ?? 0));

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Internals.EffectUtilities.UnregisterEffectControlProvider(this, Element);
                Element.PropertyChanged -= HandlePropertyChanged;
                Platform.SetRenderer(Element, null);
            }
            base.Dispose(disposing);
        }
    }

    public class FrameRenderer : ViewRenderer<Frame, global::Android.Widget.FrameLayout>
    {
        public FrameRenderer(Context context) : base(context)
        {
        }
    }

    /// <summary>A master-detail page on a phone: the detail fills the page, the master is a drawer over it.</summary>
    public class MasterDetailPageRenderer : VisualElementRenderer<MasterDetailPage>
    {
        public MasterDetailPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<MasterDetailPage> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
                e.NewElement.SizeChanged += (sender, args) => _layoutPages();
            _layoutPages();
        }

        private void _layoutPages()
        {
            if (Element == null || Element.Width <= 0 || Element.Height <= 0)
                return;
            Element.Detail?.Layout(new Rectangle(0, 0, Element.Width, Element.Height));
            Element.Master?.Layout(new Rectangle(0, 0, Element.Width, Element.Height));
        }
    }

    public abstract class PlatformEffect : PlatformEffect<ViewGroup, AView>
    {
    }

    public class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(Context context) : base(context)
        {
        }

        public event EventHandler OnKeyboardBackPressed;

        public override bool OnKeyPreIme(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
                OnKeyboardBackPressed?.Invoke(this, EventArgs.Empty);
            return base.OnKeyPreIme(keyCode, e);
        }
    }

    public class FormsTextView : global::Android.Widget.TextView
    {
        public FormsTextView(Context context) : base(context)
        {
        }
    }

    public class PowerSaveModeBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent) { }
    }

    /// <summary>Which renderer draws which element.</summary>
    public static class Platform
    {
        private static readonly ConditionalWeakTable_ _renderers = new ConditionalWeakTable_();

        public static IVisualElementRenderer GetRenderer(VisualElement element) => element == null ? null : _renderers.Get(element);

        public static void SetRenderer(VisualElement element, IVisualElementRenderer renderer) => _renderers.Set(element, renderer);

        private sealed class ConditionalWeakTable_
        {
            private readonly System.Runtime.CompilerServices.ConditionalWeakTable<VisualElement, IVisualElementRenderer> _table = new System.Runtime.CompilerServices.ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

            public IVisualElementRenderer Get(VisualElement element) => _table.TryGetValue(element, out var r) ? r : null;

            public void Set(VisualElement element, IVisualElementRenderer renderer)
            {
                _table.Remove(element);
                if (renderer != null)
                    _table.Add(element, renderer);
            }
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) => self.IsDefault
            ? global::Android.Graphics.Color.Black
            : new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));

        public static global::Android.Graphics.Color ToAndroid(this Color self, Color default_color) => self.IsDefault ? default_color.ToAndroid() : self.ToAndroid();

        public static Color ToColor(this global::Android.Graphics.Color color) => Color.FromRgba(color.R, color.G, color.B, color.A);
    }

    public static class ContextExtensions
    {
        private static float _density(Context context) => (context?.Resources ?? global::Android.Content.Res.Resources.System).DisplayMetrics.Density;

        public static float ToPixels(this Context context, double dp) => (float)Math.Round(dp * _density(context));

        public static double FromPixels(this Context context, double pixels) => pixels / _density(context);
    }

    public static class KeyboardExtensions
    {
        /// <summary>The Android input type of a Forms keyboard.</summary>
        public static global::Android.Text.InputTypes ToInputType(this Keyboard self)
        {
            if (self == Keyboard.Numeric)
                return global::Android.Text.InputTypes.ClassNumber | global::Android.Text.InputTypes.NumberFlagDecimal | global::Android.Text.InputTypes.NumberFlagSigned;
            if (self == Keyboard.Telephone)
                return global::Android.Text.InputTypes.ClassPhone;
            if (self == Keyboard.Email)
                return global::Android.Text.InputTypes.ClassText | global::Android.Text.InputTypes.TextVariationEmailAddress;
            if (self == Keyboard.Url)
                return global::Android.Text.InputTypes.ClassText | global::Android.Text.InputTypes.TextVariationUri;
            if (self == Keyboard.Chat || self == Keyboard.Text)
                return global::Android.Text.InputTypes.ClassText | global::Android.Text.InputTypes.TextFlagCapSentences;
            return global::Android.Text.InputTypes.ClassText;
        }
    }

    /// <summary>Digits, with the sign and the current culture's decimal separator as the input type allows.</summary>
    public class LocalizedDigitsKeyListener : global::Android.Text.Method.NumberKeyListener
    {
        private readonly global::Android.Text.InputTypes _input_type;
        private readonly char[] _accepted;

        private LocalizedDigitsKeyListener(global::Android.Text.InputTypes input_type, char[] accepted)
        {
            _input_type = input_type;
            _accepted = accepted;
        }

        public static global::Android.Text.Method.NumberKeyListener Create(global::Android.Text.InputTypes input_type)
        {
            var accepted = "0123456789";
            if (input_type.HasFlag(global::Android.Text.InputTypes.NumberFlagSigned))
                accepted += "-";
            if (input_type.HasFlag(global::Android.Text.InputTypes.NumberFlagDecimal))
                accepted += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            return new LocalizedDigitsKeyListener(input_type, accepted.ToCharArray());
        }

        public override global::Android.Text.InputTypes InputType => _input_type;

        protected override char[] GetAcceptedChars() => _accepted;
    }

    public static class FontExtensions
    {
        public static global::Android.Graphics.Typeface ToTypeface(this string font_family, FontAttributes attributes = FontAttributes.None)
        {
            var style = (attributes.HasFlag(FontAttributes.Bold) ? global::Android.Graphics.TypefaceStyle.Bold : 0)
                | (attributes.HasFlag(FontAttributes.Italic) ? global::Android.Graphics.TypefaceStyle.Italic : 0);
            return global::Android.Graphics.Typeface.Create(string.IsNullOrEmpty(font_family) ? "sans-serif" : font_family, style);
        }
    }

    public static class ViewExtensions
    {
        public static void RemoveFromParent(this AView view) => (view.Parent as ViewGroup)?.RemoveView(view);
    }

    public interface IImageSourceHandler : IRegisterable
    {
        Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default);
    }

    /// <summary>Reads a file image source from disk.</summary>
    public sealed class FileImageSourceHandler : IImageSourceHandler
    {
        public Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
            => Task.FromResult(imagesource is FileImageSource f ? BitmapFactory.DecodeFile(f.File) : null);
    }

    /// <summary>Reads a stream image source.</summary>
    public sealed class StreamImagesourceHandler : IImageSourceHandler
    {
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            if (!(imagesource is StreamImageSource s) || s.Stream == null)
                return null;
            using var stream = await s.Stream(cancelationToken).ConfigureAwait(false);
            return stream == null ? null : BitmapFactory.DecodeStream(stream);
        }
    }

    /// <summary>Loads a URI image source: there is no network image loader here, so none is loaded.</summary>
    public sealed class ImageLoaderSourceHandler : IImageSourceHandler
    {
        public Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
            => Task.FromResult<Bitmap>(null);
    }

    public static class ResourceManager
    {
        public static Type DrawableClass { get; set; }

        /// <summary>A drawable resource by file name: the file itself, when it is on disk.</summary>
        public static Bitmap GetBitmap(global::Android.Content.Res.Resources resource, string name) => BitmapFactory.DecodeFile(name);

        public static int GetDrawableByName(string name) => 0;
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    /// <summary>A frame drawn by a card (here a frame layout), its native control.</summary>
    public class FrameRenderer : ViewRenderer<Frame, global::Android.Widget.FrameLayout>
    {
        public FrameRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
                SetNativeControl(new global::Android.Widget.FrameLayout(Context));
        }
    }
}

namespace Xamarin.Forms.Platform.Android.FastRenderers
{
    public interface IFastRenderer
    {
    }
}

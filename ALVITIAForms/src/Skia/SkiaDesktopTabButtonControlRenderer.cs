using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.FastRenderers;
using Android.Views;

#if WPF
using SEM = System.Windows;
using SEC = System.Windows.Controls;
using UIView = System.Windows.UIElement;
using Android.OS;
#elif __ANDROID__
using SEC = System.Object;
using SEM = Android.OS;
#elif __MACOS__
using SEC = System.Object;
using SEM = System.Object;
#elif __IOS__
using SEC = System.Object;
using SEM = System.Object;
#endif

#if __ANDROID__
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Annotation;
using Android.Content.Res;
using static Android.Views.View;
using static Android.Graphics.Drawables.GradientDrawable;
using static ALVITIA.Skia.SkiaTextEditControlRenderer;
using Android.Content.PM;
using Android.Provider;
using Java.IO;
using static Android.Views.ViewTreeObserver;
using static Android.Provider.DocumentsContract;
#endif

namespace ALVITIA.Skia
{
    /// <summary>
    /// Skia button control renderer.
    /// </summary>
    public sealed class SkiaDesktopTabButtonControlRenderer : SkiaLayoutButtonRenderer
    {
        #region Public Properties

        public new ALVITIA.Forms.DesktopTabButtonControl Element { get { return (ALVITIA.Forms.DesktopTabButtonControl)base.Element; } }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a SkiaDesktopTabButtonControlRenderer instance.
        /// </summary>
        /// <param name="platform">The platform.</param>
        /// <param name="element">The associated element.</param>
        public SkiaDesktopTabButtonControlRenderer(SkiaPlatform platform, ALVITIA.Forms.DesktopTabButtonControl element) : base(platform, element)
        {
        }

        #endregion

        #region Protected Methods

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
        }
       
        protected override void _drawBorder(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            base._drawBorder(canvas, draw_info, bounds);

            if (Element.IsActive)
            {
                
                canvas.DrawLineStroke(new DrawPoint(bounds.Left + 1, bounds.Bottom), new DrawPoint(bounds.Right - 1, bounds.Bottom),
                        _getBackgroundColor(), _getBorderLength());
            }
        }
        #endregion
    }
}

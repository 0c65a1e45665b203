/*
 * An Image subclass whose only state is three static delegates shared by every instance:
 * SetScrollingEnabled starts as Events.Empty, while Save and Clear stay null until assigned.
 */
using System;
using System.Timers;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Xamarin.Forms;
using ALVITIA.Diagnostics;
using SkiaSharp;
using SkiaSharp.Views.Android;
using Point = Xamarin.Forms.Point;

namespace ALVITIA.Retail
{
    public class SmtImageWithTouch : Image
    {
        public SmtImageWithTouch()
        {
        }

        public static Action<bool> SetScrollingEnabled = new Action<bool>(Events.Empty);
        public static Func<string> Save = null;
        public static Action Clear = null;
    }
}

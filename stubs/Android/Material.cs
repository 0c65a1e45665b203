// Stand-in for android.R (the platform's resource ids the code names) and Google.Android.Material's
// Snackbar: a short message at the bottom of a view with one action; here it keeps its text and
// whether it is shown (the shown ones in Snackbar.Shown, for the host or a test to read; no time
// takes them away), and runs the action when Click is called (as a tap would).
using System;
using System.Collections.Generic;
using Android.Views;

namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            /// <summary>android.R.id.content, the frame that holds an activity's content.</summary>
            public const int Content = 16908290;
        }
    }
}

namespace Google.Android.Material.Snackbar
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        /// <summary>The snackbars on the screen, the last one in front.</summary>
        public static List<Snackbar> Shown { get; } = new List<Snackbar>();

        private Action<View> _action;

        private Snackbar(View view, string text, int duration)
        {
            View = view;
            Text = text;
            Duration = duration;
        }

        public View View { get; }
        public string Text { get; }
        public int Duration { get; }
        public string ActionText { get; private set; }
        public bool IsShown { get; private set; }

        public static Snackbar Make(View view, string text, int duration) => new Snackbar(view, text, duration);

        public Snackbar SetAction(string text, Action<View> action)
        {
            ActionText = text;
            _action = action;
            return this;
        }

        public void Show()
        {
            IsShown = true;
            lock (Shown)
            {
                Shown.Remove(this);
                Shown.Add(this);
            }
            Console.WriteLine("Snackbar: " + Text);
        }

        public void Dismiss()
        {
            IsShown = false;
            lock (Shown)
                Shown.Remove(this);
        }

        public override string ToString() => Text;

        /// <summary>The user taps the action.</summary>
        public void Click() => _action?.Invoke(View);
    }
}

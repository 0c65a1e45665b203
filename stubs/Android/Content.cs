// Stand-in for Mono.Android's Android.Content.Context and Android.Views key events.
namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
    }
}

namespace Android.Views
{
    public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

    public enum Keycode { Unknown = 0, Enter = 66 }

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
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { Lollipop = 21, Q = 29 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Q;
        }
    }
}

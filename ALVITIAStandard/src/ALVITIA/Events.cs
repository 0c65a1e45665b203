namespace ALVITIA
{
    /// <summary>
    /// Handlers that do nothing, for delegates that must not be null (a default style, a
    /// callback nobody listens to yet): <c>Action&lt;T&gt; a = Events.Empty;</c>.
    /// </summary>
    public static class Events
    {
        public static void Empty()
        {
        }

        public static void Empty<T1>(T1 a)
        {
        }

        public static void Empty<T1, T2>(T1 a, T2 b)
        {
        }

        public static void Empty<T1, T2, T3>(T1 a, T2 b, T3 c)
        {
        }

        public static void Empty<T1, T2, T3, T4>(T1 a, T2 b, T3 c, T4 d)
        {
        }
    }
}

using System;

namespace ALVITIA.Standard
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Runs action on the value and returns the value, so an object can be set up inside an expression.
        /// </summary>
        public static T With<T>(this T that, Action<T> action)
        {
            action(that);
            return that;
        }

        /// <summary>
        /// An array holding just the value.
        /// </summary>
        public static T[] AsArray<T>(this T that) => new[] { that };
    }
}

using System;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// Exception that gets thrown when an exception occurs in PlatformAndroid.ShortcutBadge
    /// </summary>
    public sealed class ShortcutBadgeException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformAndroid.ShortcutBadgeException"/> class.
        /// </summary>
        /// <param name="message">Message.</param>
        public ShortcutBadgeException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformAndroid.ShortcutBadgeException"/> class.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="ex">Inner exception.</param>
        public ShortcutBadgeException(string message, Exception ex)
            : base(message, ex)
        {
        }
    }
}

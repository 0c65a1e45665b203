/*
 * Builds but does not throw the standard argument and operation exceptions, formatting messages
 * with string.Format and picking a constructor by whether a parameter name was supplied.
 */
using System;

namespace CryptSharp.Internal
{
    internal static class Exceptions
    {
        public static ArgumentException Argument(string valueName, string message, params object[] args)
        {
            // Formatting happens first, so ("must be {0}", 5) yields "must be 5"; placeholders
            // need matching args.
            message = string.Format(message, args);

            if (valueName != null)
            {
                return new ArgumentException(message, valueName);
            }
            else
            {
                return new ArgumentException(message);
            }
        }

        public static ArgumentNullException ArgumentNull(string valueName)
        {
            if (valueName != null)
            {
                return new ArgumentNullException(valueName);
            }
            else
            {
                return new ArgumentNullException();
            }
        }

        public static ArgumentOutOfRangeException ArgumentOutOfRange(string valueName, string message, params object[] args)
        {
            message = string.Format(message, args);

            if (valueName != null)
            {
                // ArgumentOutOfRangeException takes the parameter name before the message, the
                // reverse of ArgumentException's order.
                return new ArgumentOutOfRangeException(valueName, message);
            }
            else
            {
                // Naming innerException picks the (message, Exception) overload; a lone string
                // would be read as the parameter name.
                return new ArgumentOutOfRangeException(message, innerException: null);
            }
        }

        public static InvalidOperationException InvalidOperation()
        {
            return new InvalidOperationException();
        }

        public static NotSupportedException NotSupported()
        {
            return new NotSupportedException();
        }
    }
}

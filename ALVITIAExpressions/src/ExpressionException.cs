/*
 * An Exception subclass that carries only a message string.
 */
using System;

namespace ALVITIA.Expressions
{
    public sealed class ExpressionException : Exception
    {
        public ExpressionException(string message)
            : base(message)
        {
        }
    }
}

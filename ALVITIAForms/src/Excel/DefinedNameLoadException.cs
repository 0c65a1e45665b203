/*
 * Exception type that takes a message and an optional inner exception, which defaults to null.
 */
using System;

namespace ALVITIA.Excel
{
    public class DefinedNameLoadException : Exception
    {
        public DefinedNameLoadException(string message, Exception innerException = null) : base(message, innerException)
        {

        }
    }

}

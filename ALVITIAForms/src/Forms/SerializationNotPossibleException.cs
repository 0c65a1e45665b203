using System;

namespace ALVITIA.Forms
{
    /// <summary>
    /// Thrown when a control's state cannot be turned into a serializable form.
    /// </summary>
    public sealed class SerializationNotPossibleException : Exception
    {
        public SerializationNotPossibleException(string message) : base(message)
        {
        }
    }
}
